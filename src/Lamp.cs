using UnityEngine;
using System;

/// <summary>
/// A light carried in the lamp tool slot; its enchantment is the oil, burnt while it is in use.
/// </summary>
[Serializable]
public class Lamp : Equipment
{
	public override ToolSlotType ToolSlot() { return ToolSlotType.Lamp; }

	public override string[] GetValidInventoryActions(bool userActionsOnly)
	{
		return (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), base.GetValidInventoryActions(userActionsOnly), new string[] { "Fill" });
	}

	/// <summary>
	/// Fill asks for an oil potion to pour in.
	/// </summary>
	public override bool DoAction(string action, bool giveNegativeFeedback = true)
	{
		if (action != "Fill") return base.DoAction(action, giveNegativeFeedback);
		Player.instance.StartCoroutine("LampFillMenu", this);
		return true;
	}
}
