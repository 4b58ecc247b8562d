using UnityEngine;
using System;

/// <summary>
/// Ammunition, fired from a launcher through its type's ranged effect.
/// </summary>
[Serializable]
public class Projectile : Weapon
{
	public virtual void FireAt(Vector3 target) { new EffectInput(owner, this, target).Activate(type.effects); }
}
