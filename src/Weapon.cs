using UnityEngine;
using System;

/// <summary>
/// A wielded weapon; a bow's own animation plays its ready clip while aiming.
/// </summary>
[Serializable]
public class Weapon : Equipment
{
	public Animation anim;

	public override void Awake()
	{
		base.Awake();
		if (!anim) anim = GetComponentInChildren<Animation>();
	}
}
