using UnityEngine;
using System;

/// <summary>
/// Base of the effect scripts on effect prefabs: how the effect is aimed and whether another cast
/// is worth offering.
/// </summary>
[Serializable]
public class EffectFunctions : MonoBehaviour
{
	public CastSty castStyle = CastSty.Self;
	public bool recastable;

	public virtual CastSty CastStyle() { return castStyle; }

	/// <summary>
	/// Offered for recastable effects while the caster lives and can pay for another cast.
	/// </summary>
	public virtual bool WorthRecasting(EffectInput input)
	{
		return recastable && input.activator && input.activator.IsAlive() && (input.itemType == null || input.activator.mana >= input.itemType.ManaRequired());
	}
}
