using UnityEngine;

/// <summary>
/// On the main camera: switches its image effects (the SSAO ones listed here) to match the
/// graphics options whenever WI.UpdateQuality runs.
/// </summary>
public class CameraVisualControls : MonoBehaviour {
	public Behaviour[] ssaoEffects;

	public virtual void Apply() {
		foreach (var effect in ssaoEffects) if (effect) effect.enabled = WI.ssaoChoice;
	}
}
