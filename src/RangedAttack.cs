using UnityEngine;
using System;

/// <summary>
/// An attack sent along a line from the activator to the target: the first creature in the way takes
/// it. An item that flies (anything but the wand that fires) lands where it stopped, and a weapon
/// hits with its own attack.
/// </summary>
[Serializable]
public class RangedAttack : DirectionalAttack
{
	public Attack attack = new Attack();

	public virtual void ActivateEffect(EffectInput input)
	{
		var a = input.activator;
		var it = input.item;
		bool lands = it && it.type.category != ItemCategory.Wand;
		var from = a ? a.HotSpot() : it.transform.position;
		var to = input.target ? input.target.HotSpot() : input.targetLocation;
		var hits = Equipment.GetHitsTowards(a, from, to, false, Range(it), false);
		var end = hits[hits.Length - 1].point;
		var atk = lands && it.type.category == ItemCategory.Weapon && it.type.weaponAttack != null ? it.type.weaponAttack : attack;
		foreach (var h in hits)
			if (h.creature)
			{
				h.creature.BeAttacked(atk, a, it);
				end = h.point;
				break;
			}
		if (lands) it.DropNear(end, a ? a.rnd : it.CurrentRoom().rnd);
	}
}
