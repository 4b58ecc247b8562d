using UnityEngine;
using System;

/// <summary>
/// An effect that starts one of the player's own functions (identify, charge, teleport, map, animal
/// form, create monster) with the item that caused it. Wish has no function of its own and does nothing.
/// </summary>
[Serializable]
public class PlayerFunction : EffectFunctions
{
	public SelectedPlayerFunctions function;

	public virtual void ActivateEffect(EffectInput input)
	{
		var c = input.activator;
		var p = Player.instance;
		if (!c.IsPlayer()) return;
		switch (function)
		{
			case SelectedPlayerFunctions.Identify: p.StartCoroutine(p.UseScroll(input.item)); break;
			case SelectedPlayerFunctions.Charge: p.StartCoroutine(p.Charge(input.item, WI.DoInventorySelectOne(c.inventory, "Charge what?"))); break;
			case SelectedPlayerFunctions.ControlledTeleport: c.Teleport(); break;
			case SelectedPlayerFunctions.RevealMap: Minimap.RevealCurrentWalls(); break;
			case SelectedPlayerFunctions.ForgetMap: Minimap.ForgetCurrentWalls(); break;
			case SelectedPlayerFunctions.AnimalForm: p.StartCoroutine(p.UsePolymorph(Player.AnimalFormSelector)); break;
			case SelectedPlayerFunctions.AnimalUnform: c.Unpolymorph(); break;
			case SelectedPlayerFunctions.ReapplySpecialKnowledge: p.ApplySpecialKnowledge(c.inventory, false); break;
			case SelectedPlayerFunctions.ControlledCreateMonster: p.StartCoroutine(p.CreateMonster(false, input.item)); break;
		}
	}
}
