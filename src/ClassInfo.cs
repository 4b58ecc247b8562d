using UnityEngine;

/// <summary>
/// Start-room animations of a player class: the step up when chosen and the step back.
/// </summary>
[System.Serializable]
public class ClassInfo
{
	public AnimationClip stepUpAnimation;
	public string stepUpAnimationMixingTransform;
	public int stepUpAnimationLayer;
	public AnimationClip stepBackAnimation;
	public string stepBackAnimationMixingTransform;
	public int stepBackAnimationLayer;
}
