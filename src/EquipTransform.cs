/*
 * Serializable body part name with position and rotation, both defaulting to zero.
 */
using UnityEngine;

[System.Serializable]
public class EquipTransform {
	public string bodyPart;
	public Vector3 position = Vector3.zero;
	public Vector3 rotation = Vector3.zero;
}
