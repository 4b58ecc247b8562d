/*
 * Serializable texture-generation settings: model, size defaulting to 32 by 32, projection,
 * materials and bloom.
 */
using UnityEngine;

[System.Serializable]
public class ExtraGeneratedTextures {
	public GameObject model;
	public int width = 32;
	public int height = 32;
	public bool orthographic;
	public Material[] materials;
	public float bloom = 0;
}
