/*
 * Serializable settings for one item appearance: prefab, material, icons, placement offsets and
 * weight adjustment.
 */
using UnityEngine;

[System.Serializable]
public class Appearance {
	public string name;
	public GameObject prefab;
	public ItemMaterialType mainMaterial;
	public Texture[] prerenderedIcons;
	/// <summary>
	/// Not serialized, so icons is left out of saved data.
	/// </summary>
	[System.NonSerialized]
	public Texture[] icons;
	public Material equippedMaterial;
	public string meshStyle;
	public Vector3 customIconOffset = Vector3.zero;
	public Vector3 customIconRotation = Vector3.zero;
	public Vector3 customDropRotation = Vector3.zero;
	public float weightAdjust;
}
