using UnityEngine;
using System;

/// <summary>
/// The generic throw; how fast an item can be thrown depends on strength and weight.
/// </summary>
[Serializable]
public class ThrownAttack : RangedAttack
{
	public float maxSpeed = 20;

	/// <summary>
	/// Strength 10 throws an item weighing 10 at half the top speed.
	/// </summary>
	public virtual float MaxThrowSpeed(Item it, Creature c)
	{
		float s = c.Strength();
		return maxSpeed * s / (s + it.Weight() / Mathf.Max(1, it.count));
	}
}
