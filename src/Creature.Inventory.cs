using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Taking items into the inventory, putting them into equipment slots, and load.
/// </summary>
public partial class Creature : MonoBehaviour, SimpleIndexable
{
	/// <summary>
	/// Takes the item from wherever it is (another owner, a container or the floor) and keeps it
	/// hidden in this creature's inventory.
	/// </summary>
	public virtual void AddToInventory(Item item)
	{
		if (!item || item.owner == this) return;
		var old = item.owner;
		if (old)
		{
			if (item.equipped) old.Unequip(item);
			old.inventory.items = Without(old.inventory.items, item);
			old.inventory.flags = null;
			old.inventory.RecalculateWeight();
			old.RecalculateBurden();
		}
		if (item.container)
		{
			item.container.inventory.items = Without(item.container.inventory.items, item);
			item.container = null;
		}
		var items = inventory.items;
		Array.Resize(ref items, items.Length + 1);
		items[items.Length - 1] = item;
		inventory.items = items;
		inventory.flags = null;
		item.owner = this;
		item.transform.parent = transform;
		item.transform.localPosition = Vector3.zero;
		item.SetActive(false);
		inventory.RecalculateWeight();
		RecalculateBurden();
	}

	/// <summary>
	/// Adds several items; fromOwner only says they may come from someone else. With equip each
	/// is also put on where it fits.
	/// </summary>
	public virtual void AddToInventory(Item[] items, bool fromOwner, bool equip)
	{
		if (items == null) return;
		foreach (var it in items)
		{
			if (!it) continue;
			AddToInventory(it);
			if (equip && !it.equipped && (it.type.category != ItemCategory.Weapon || !FirstEquipped(ItemCategory.Weapon) || it.type.unique)) TryEquip(it);
		}
	}

	/// <summary>
	/// Generates items from inventory specs (death drops, starting kit) straight into the inventory.
	/// </summary>
	public virtual void AddInventory(InventorySpec[] specs, bool equip)
	{
		if (specs == null || specs.Length == 0) return;
		AddToInventory(InventorySpec.Generate(specs, invrnd != null ? invrnd : rnd, CurrentRoom()), false, equip);
	}

	static Item[] Without(Item[] items, Item it)
	{
		int i = Array.IndexOf(items, it);
		if (i < 0) return items;
		var r = new Item[items.Length - 1];
		Array.Copy(items, 0, r, 0, i);
		Array.Copy(items, i + 1, r, i, r.Length - i);
		return r;
	}

	public virtual int FindEquipmentIndex(Item item)
	{
		if (equipmentSlots == null || !item) return -1;
		return Array.IndexOf(equipmentSlots, item);
	}

	/// <summary>
	/// The index of a filled slot that rules out slot i, from either slot's incompatibilities, or -1.
	/// </summary>
	public virtual int EquipmentSlotIsBlocker(int i)
	{
		var slots = monsterType.equipmentSlots;
		if (slots[i].incompatibilities != null)
			foreach (var j in slots[i].incompatibilities) if (j >= 0 && j < equipmentSlots.Length && equipmentSlots[j]) return j;
		for (int k = 0; k < equipmentSlots.Length; k++)
			if (k != i && equipmentSlots[k] && slots[k].incompatibilities != null && Array.IndexOf(slots[k].incompatibilities, i) >= 0) return k;
		return -1;
	}

	/// <summary>
	/// The slot whose item must come off before an item of the category can go on: a blocker of
	/// the first free slot, or the first slot of the category when all are full. -1 if none.
	/// </summary>
	public virtual int EquipmentSlotBlocking(ItemCategory cat)
	{
		int first = -1;
		for (int i = 0; i < equipmentSlots.Length; i++)
		{
			if (monsterType.equipmentSlots[i].category != cat) continue;
			if (first < 0) first = i;
			if (!equipmentSlots[i]) return EquipmentSlotIsBlocker(i);
		}
		return first;
	}

	/// <summary>
	/// Puts an item the creature carries into slot i, or with -1 into the projectile or tool slot,
	/// showing it on the body: as the slot's mesh, or held at the slot's transform.
	/// </summary>
	public virtual void EquipToSlot(Item item, int i)
	{
		if (item.owner != this) AddToInventory(item);
		if (i < 0)
		{
			if (item.IsProjectile())
			{
				if (equippedProjectiles && equippedProjectiles != item) Unequip(equippedProjectiles);
				equippedProjectiles = item;
				item.SetEquipped(true, false);
			}
			else
			{
				var ts = (int)item.ToolSlot();
				if (tool[ts] && tool[ts] != item) Unequip(tool[ts]);
				tool[ts] = item;
				item.SetEquipped(true, true);
			}
			return;
		}
		if (equipmentSlots[i] && equipmentSlots[i] != item) Unequip(equipmentSlots[i]);
		equipmentSlots[i] = item;
		var slot = monsterType.equipmentSlots[i];
		if (!string.IsNullOrEmpty(slot.noneName))
		{
			var node = Util.FindRecursively(transform, slot.noneName);
			if (node && node.GetComponent<Renderer>())
			{
				var smr = node.GetComponent<Renderer>() as SkinnedMeshRenderer;
				if (slot.category == ItemCategory.Helm && helmedHair && smr)
				{
					if (!unhelmedHair) unhelmedHair = smr.sharedMesh;
					smr.sharedMesh = helmedHair;
				}
				else node.GetComponent<Renderer>().enabled = false;
			}
		}
		if (!string.IsNullOrEmpty(slot.extraName))
		{
			var extra = Util.FindRecursively(transform, slot.extraName);
			if (extra && extra.GetComponent<Renderer>()) extra.GetComponent<Renderer>().enabled = true;
		}
		item.SetEquipped(true, slot.category == item.type.category);
		if (equipmentSlotSMR[i])
		{
			var skinned = item.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			var filters = item.GetComponentsInChildren<MeshFilter>(true);
			var mesh = skinned.Length > 0 ? skinned[0].sharedMesh : filters.Length > 0 ? filters[0].sharedMesh : null;
			if (mesh) equipmentSlotSMR[i].sharedMesh = mesh;
			equipmentSlotSMR[i].enabled = true;
			UpdateEquipmentSlotMaterial(i);
			item.SetActive(false);
		}
		else if (equipmentSlotTransform[i])
		{
			item.SetActive(true);
			item.transform.parent = equipmentSlotTransform[i];
			item.transform.localPosition = Vector3.zero;
			item.transform.localRotation = Quaternion.identity;
			var rb = item.GetComponent<Rigidbody>();
			if (rb)
			{
				rb.isKinematic = true;
				rb.detectCollisions = false;
			}
			var done = new List<GameObject>();
			foreach (var col in item.GetComponentsInChildren<Collider>(true))
			{
				if (done.Contains(col.gameObject)) continue;
				done.Add(col.gameObject);
				if (col.gameObject.layer == 17) col.gameObject.layer = 19;
				else if (col.gameObject.layer == 12) col.gameObject.layer = 17;
				col.gameObject.SendMessage("OnColliderEquip", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		else item.SetActive(false);
		if (this == Player.creature)
		{
			WI.RedrawPlayerPortrait();
			Player.avatarChangedForNet = true;
		}
	}

	// --- load ---

	/// <summary>
	/// Carrying capacity in weight units from strength and constitution.
	/// </summary>
	float CarryCapacity() { return Mathf.Clamp(25 * (STR.Value() + CON.Value()) + 50, 50, 1000); }

	float CarriedWeight()
	{
		float w = 0;
		foreach (var it in inventory.items) if (it) w += it.Weight();
		return w;
	}

	/// <summary>
	/// Sets the burden level 0..5 from the carried weight and tells the player of a change.
	/// </summary>
	public virtual void RecalculateBurden()
	{
		var cap = CarryCapacity();
		var w = CarriedWeight();
		int level = w <= cap ? 0 : Mathf.Min(5, Mathf.FloorToInt((w - cap) * 2 / cap) + 1);
		int was = burden.CountExtrinsicCauses();
		if (level == was) return;
		burden.SetExtrinsicCausesSilently(level);
		if (IsPlayer()) WI.DoQuickMessage(level > was ? burdenInc[level] : burdenDec[level]);
	}

	public virtual bool CanPickupWithoutBurden(Item item) { return CarriedWeight() + item.Weight() <= CarryCapacity(); }

	/// <summary>
	/// Potions can always be poured in; food must suit the diet, and a tame creature must not be full.
	/// </summary>
	public virtual bool WillEatOrCanBeMadeToDrink(Item item)
	{
		if (item.type.category == ItemCategory.Potion) return true;
		if (item.type.category != ItemCategory.Food) return false;
		if (tame.On() && HungerStatus() <= Hunger.Satiated) return false;
		var v = item.VoreType();
		var race = monsterType.race;
		var carnivore = race == Race.Canine || race == Race.Feline || race == Race.Snake || race == Race.Arachnid || race == Race.Dragon;
		return carnivore ? (v == Item.Vore.Carni || v == Item.Vore.Processed || v == Item.Vore.MeatOrProcessed) : v != Item.Vore.None;
	}

	public virtual bool WillTake(Item item)
	{
		if (item.type.weaponClass == WeaponClass.PartOfOwner) return false;
		if (item.equipped && item.buc == BUC.Cursed) return false;
		return CanPickupWithoutBurden(item);
	}
}
