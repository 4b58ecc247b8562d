using UnityEngine;
using System;

/// <summary>
/// Played from the hand like a launcher; an instrument that is no weapon goes in its tool slot.
/// </summary>
[Serializable]
public class MusicalInstrument : Weapon
{
	public override ToolSlotType ToolSlot() { return type.category == ItemCategory.Weapon ? ToolSlotType.None : ToolSlotType.MusicalInstrument; }
}
