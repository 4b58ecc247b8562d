using System;

/// <summary>
/// Inspector data of one equipment slot of a monster type; the creature's equipmentSlots array runs
/// beside the type's. Slot indices name other slots of the same type.
/// </summary>
[Serializable]
public class EquipmentSlot
{
	public ItemCategory category;
	public EquipmentSlotSpecial special;
	/// <summary>
	/// Body node holding the item, e.g. "Hand_R"; hands end in "hand".
	/// </summary>
	public string bodyPart;
	public string preposition = "in";
	/// <summary>
	/// Node hidden while the slot is filled (e.g. hair under a helm) and node shown with it.
	/// </summary>
	public string noneName;
	public string extraName;
	public int[] incompatibilities = new int[0];
	public int[] coveredBy = new int[0];
	public float weightLimit = 1000;
}
