using UnityEngine;
using System;

/// <summary>
/// A tool applied to other items of certain categories; its type's effect gets the target item.
/// Its enchantment is the number of uses left.
/// </summary>
[Serializable]
public class ItemModificationTool : Item
{
	public ItemCategory[] appliesTo = new ItemCategory[0];

	public override string[] GetValidInventoryActions(bool userActionsOnly)
	{
		return (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), base.GetValidInventoryActions(userActionsOnly), new string[] { "Apply" });
	}

	public override bool DoAction(string action, bool giveNegativeFeedback = true)
	{
		if (action != "Apply") return base.DoAction(action, giveNegativeFeedback);
		Player.instance.StartCoroutine(new Player.ApplyToolGenerator(this).GetEnumerator());
		return true;
	}

	public virtual bool ItemApplicable(Item it) { return it != this && Array.IndexOf(appliesTo, it.type.category) >= 0; }

	/// <summary>
	/// False when the tool is used up, which ends a batch.
	/// </summary>
	public virtual bool ApplyTo(Item it)
	{
		if (enchantment <= 0)
		{
			WI.DoQuickMessage(LabelThe() + " is used up.");
			return false;
		}
		enchantment--;
		if (type.effects) new EffectInput(owner, this, it).Activate(type.effects);
		return true;
	}
}
