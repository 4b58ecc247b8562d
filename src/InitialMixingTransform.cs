using UnityEngine;

/// <summary>
/// Restricts a clip of AnimationInitial to the bones under transform, on the given layer.
/// </summary>
[System.Serializable]
public class InitialMixingTransform {
	public AnimationClip clip;
	public Transform transform;
	public int layer;
}
