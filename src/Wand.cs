/*
 * Adds a Zap action to equipment that starts the player's DoWandAttack coroutine with this wand;
 * ZapAt and ZapOwner then spend one charge and, only if one was left, activate the type's effects
 * at a point or on the owner.
 */
using UnityEngine;
using System;

/// <summary>
/// Zapped while wielded; each zap spends a charge (the enchantment).
/// </summary>
[Serializable]
public class Wand : Equipment
{
	public override string[] GetValidInventoryActions(bool userActionsOnly)
	{
		return (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), base.GetValidInventoryActions(userActionsOnly), new string[] { "Zap" });
	}

	public override bool DoAction(string action, bool giveNegativeFeedback = true)
	{
		if (action != "Zap") return base.DoAction(action, giveNegativeFeedback);
		Player.instance.StartCoroutine("DoWandAttack", this);
		return true;
	}

	public virtual void ZapAt(Vector3 target) { if (UseCharge()) new EffectInput(owner, this, target).Activate(type.effects); }
	public virtual void ZapOwner() { if (UseCharge()) new EffectInput(owner, this).Activate(type.effects); }

	bool UseCharge()
	{
		// Time is used before the charge check, so a zap with no charge left still costs the
		// attack duration and makes the charge count known.
		owner.UseTime(type.weaponAttack.duration);
		if (enchantment <= 0)
		{
			if (owner.IsPlayer()) WI.DoQuickMessage("Nothing happens.");
			enchantmentKnown = true;
			return false;
		}
		enchantment--;
		return true;
	}
}
