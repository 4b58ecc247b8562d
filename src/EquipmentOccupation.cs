using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The gear shuffle after a launcher shot, done one item per step: the launcher moved or wielded for
/// the shot comes off, the items unequipped for it go back on, then a moved launcher returns.
/// </summary>
public class EquipmentOccupation
{
	public float timeScale = 1;
	public float stepTime = 0.5f;
	public bool stopped;
	Item[] steps;
	int off, next;

	public EquipmentOccupation(UnityScript.Lang.Array itemsToUnequip, UnityScript.Lang.Array itemsToReequip, UnityScript.Lang.Array tempEquipment)
	{
		var l = new List<Item>();
		foreach (var o in itemsToReequip) l.Add(o as Item);
		off = l.Count;
		foreach (var o in itemsToUnequip) l.Add(o as Item);
		foreach (var o in tempEquipment) l.Add(o as Item);
		steps = l.ToArray();
	}

	public virtual string Label() { return "Changing equipment"; }

	public virtual string Description()
	{
		return next < steps.Length && steps[next] ? (next < off ? "Putting away " : "Getting out ") + steps[next].LabelYour() + "." : "Done.";
	}

	public virtual void Interrupt(string reason) { stopped = true; }

	/// <summary>
	/// Does the next change for c, taking stepTime scaled by timeScale; false when nothing is left.
	/// </summary>
	public virtual bool Step(Creature c)
	{
		if (stopped || next >= steps.Length) return false;
		bool on = next >= off;
		var it = steps[next++];
		if (it && it.owner == c && it.equipped != on && it.DoAction(on ? "Equip" : "Unequip", false)) c.UseTime(stepTime * timeScale);
		return next < steps.Length;
	}
}
