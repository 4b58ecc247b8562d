using UnityEngine;
using System;

/// <summary>
/// An attack effect that takes a random item the target is not wearing and gives it to the attacker.
/// </summary>
[Serializable]
public class Steal : EffectFunctions
{
	public virtual void ActivateEffect(EffectInput input)
	{
		var t = input.target;
		var a = input.activator;
		if (!t || !a || t == a) return;
		var loose = Array.FindAll(t.inventory.items, it => !it.equipped && it.type.weaponClass != WeaponClass.PartOfOwner);
		if (loose.Length == 0) return;
		var got = loose[a.rnd.Next(loose.Length)];
		a.AddToInventory(got);
		if (Player.CanSee(a)) WI.DoQuickMessage(a.I("steal") + " " + got.LabelA() + "!");
	}
}
