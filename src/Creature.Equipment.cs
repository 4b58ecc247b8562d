/*
 * Handles what a creature wears and carries. It picks an equipment slot for an item and applies
 * the rules that can refuse it, takes items off again, keeps each slot's skinned-mesh materials in
 * step with what the slot holds, answers lookups over equipped and inventory items, and drops
 * items. The creature's equipmentSlots array is read in parallel with monsterType.equipmentSlots,
 * whose entry at the same index gives that slot's category, special role, weight limit, body part
 * and cover list. Projectiles and tool-slot items do not use this slot table; they go through
 * EquipToSlot with index -1, and Unequip clears them from equippedProjectiles or the tool array.
 */
using UnityEngine;
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

public partial class Creature : MonoBehaviour, SimpleIndexable
{
  /// <summary>
  /// Returns at once when slot i has no skinned renderer. For a filled slot it picks the item's
  /// material, and for an empty slot it restores the slot's default materials. Whenever
  /// specialMaterial is set, it overrides every material entry.
  /// </summary>
  private void UpdateEquipmentSlotMaterial(int i)
  {
    Item item;
    Material[] sharedMaterials;
    Renderer[] newRenderers = default(Renderer[]);
    if (equipmentSlotSMR[i])
    {
      item = equipmentSlots[i];
      sharedMaterials = equipmentSlotSMR[i].sharedMaterials;
      Material[] newMaterials;
      int k;
      if (item)
      {
        // Renderers are looked up only when the type has no cached material or the slot mesh uses
        // several materials. An item with randomized colours reads its own renderers so its
        // per-instance colours show. Otherwise the prefab is read, and its first renderer's
        // material is cached on the type for later calls.
        if (!item.type.appearance.equippedMaterial || sharedMaterials.Length > 1)
        {
          newRenderers = null;
          if (item.randomizedColors.Length > 0) newRenderers = item.GetComponentsInChildren<Renderer>(true);
          else
          {
            newRenderers = item.type.appearance.prefab.GetComponentsInChildren<Renderer>(true);
            if (newRenderers.Length < 1) Debug.LogError("No Renderer on " + item.type.appearance.prefab, item.type.appearance.prefab);
            else item.type.appearance.equippedMaterial = newRenderers[0].sharedMaterial;
          }
        }
        // A multi-material mesh, or a type with still no cached material, is filled entry by
        // entry. With specialMaterial, a 3-entry mesh gets three copies of it. Without it, the
        // mesh copies the whole material list of the first renderer found above.
        if (sharedMaterials.Length > 1 || !item.type.appearance.equippedMaterial) if (specialMaterial)
          {
            newMaterials = new Material[sharedMaterials.Length];
            k = 0;
            for (; k < newMaterials.Length; k++) newMaterials[k] = specialMaterial;
            equipmentSlotSMR[i].sharedMaterials = newMaterials;
          }
          else equipmentSlotSMR[i].sharedMaterials = newRenderers[0].sharedMaterials;
        else if (specialMaterial) equipmentSlotSMR[i].sharedMaterial = specialMaterial;
        else equipmentSlotSMR[i].sharedMaterial = item.type.appearance.equippedMaterial;
      }
      else if (!equipmentSlotMesh[i] || equipmentSlotSMR[i].sharedMesh == equipmentSlotMesh[i])
      {
        if (specialMaterial && sharedMaterials.Length > 1)
        {
          newMaterials = new Material[sharedMaterials.Length];
          k = 0;
          for (; k < newMaterials.Length; k++) newMaterials[k] = specialMaterial;
          equipmentSlotSMR[i].sharedMaterials = newMaterials;
        }
        else if (specialMaterial)
        {
          equipmentSlotSMR[i].sharedMaterial = specialMaterial;
        }
        else
        {
          // Setting sharedMaterial replaces only entry 0. Entry 1 needs the array read, edited and
          // assigned back, because the getter returns a copy.
          equipmentSlotSMR[i].sharedMaterial = equipmentSlotMaterial0[i];
          if (equipmentSlotSMR[i].sharedMaterials.Length > 1)
          {
            Material[] slotMaterials = equipmentSlotSMR[i].sharedMaterials;
            slotMaterials[1] = equipmentSlotMaterial1[i];
            equipmentSlotSMR[i].sharedMaterials = slotMaterials;
          }
        }
      }
    }
  }
  /// <summary>
  /// Uses no special slot role.
  /// </summary>
  public virtual EquipResult TryEquip(Item item) { return TryEquip(item, EquipmentSlotSpecial.NotSpecial); }
  /// <summary>
  /// Returns at the first slot that accepts the item. Otherwise it returns the last reason
  /// recorded. On each slot of the item's category, res rises to FullSlot if it ranks below it in
  /// enum order, and a later matching slot turns FullSlot into FullSlots. Later failures overwrite
  /// res with a more specific code such as TooHeavy or RobeTangle.
  /// </summary>
  public virtual EquipResult TryEquip(Item item, EquipmentSlotSpecial special)
  {
    if (item.IsProjectile() || item.ToolSlot() != ToolSlotType.None)
    {
      EquipToSlot(item, -1);
      return EquipResult.Success;
    }
    if (item.owner != this) Debug.LogError("Item not mine!", item);
    ItemCategory category = item.type.category;
    EquipResult res = EquipResult.NoSlot;
    for (int i = 0; i < equipmentSlots.Length; i++)
    {
      // When a secondary slot is requested, every slot without that role is skipped and counted as
      // FullSlot.
      if (special == EquipmentSlotSpecial.Secondary)
      {
        if (monsterType.equipmentSlots[i].special != special)
        {
          res = EquipResult.FullSlot;
          continue;
        }
      }
      bool isMatchingSlot = true;
      // With AnyHand, a weapon slot qualifies whatever the item's category, but only if its body
      // part name ends in "hand". Such slots also skip the checks under the AnyHand test below.
      if (special == EquipmentSlotSpecial.AnyHand && monsterType.equipmentSlots[i].category == ItemCategory.Weapon)
      {
        if (!monsterType.equipmentSlots[i].bodyPart.EndsWith("hand"))
        {
          continue;
        }
      }
      else
      {
        if (monsterType.equipmentSlots[i].category == category)
        {
          if (res < EquipResult.FullSlot) res = EquipResult.FullSlot; else if (res == EquipResult.FullSlot) res = EquipResult.FullSlots;
          // An occupied slot of the same category that already holds a Greatswords item ends the
          // search at once.
          if (equipmentSlots[i])
          {
            if (equipmentSlots[i].type.skillRequired == Skill.Greatswords)
            {
              return EquipResult.TwoHanded;
            }
          }
        }
        else isMatchingSlot = false;

      }
      if (!equipmentSlots[i] && isMatchingSlot)
      {
        // A non-negative value is the index of a slot that blocks slot i. The only blocker allowed
        // through is a robe with a light shield, in either order. Any other blocker skips the slot
        // without changing res.
        int b = EquipmentSlotIsBlocker(i);
        if (b >= 0)
        {
          if (monsterType.equipmentSlots[b].category == ItemCategory.Robe && category == ItemCategory.Shield)
          {
            if (item.type.Weight() <= 30) /* small shield is OK to equip with robe */
              ;
            else
            {
              res = EquipResult.RobeTangle;
              continue;
            }

          }
          else if (monsterType.equipmentSlots[b].category == ItemCategory.Shield && category == ItemCategory.Robe)
          {
            if (equipmentSlots[b].type.Weight() <= 30) /* small shield is OK to equip with robe */
              ;
            else
            {
              res = EquipResult.RobeTangle;
              continue;
            }
          }
          else
          {
            continue;
          }
        }
        if (special != EquipmentSlotSpecial.AnyHand)
        {
          // Outside secondary slots, a launcher or instrument needs an odd slot whose partner
          // below it is empty. For example, slot 3 is allowed only if slot 2 is empty, and slot 2
          // is always refused.
          if (item.IsLauncher() || item is MusicalInstrument)
            if (monsterType.equipmentSlots[i].special != EquipmentSlotSpecial.Secondary)
              if ((i & 1) == 0 || equipmentSlots[i - 1])
              {
                res = EquipResult.LauncherBlocked;
                continue;
              }
          if (monsterType.equipmentSlots[i].special == EquipmentSlotSpecial.Secondary && !item.CanSecondary())
          {
            continue;
          }
          // The comparison is negated, so a NaN weight also counts as too heavy.
          if (!(monsterType.equipmentSlots[i].weightLimit >= item.type.Weight()))
          {
            res = EquipResult.TooHeavy;
            continue;
          }
          // A greatsword cannot join another equipped weapon, unless it goes into a secondary
          // slot.
          if (item.type.skillRequired == Skill.Greatswords && CountEquipped(ItemCategory.Weapon) > 0 && monsterType.equipmentSlots[i].special != EquipmentSlotSpecial.Secondary)
          {
            return EquipResult.TwoHanded;
          }
          Armour iarmor = item as Armour;
          // Armour that does not fit this monster type ends the whole search, and no other slot is
          // tried.
          if (iarmor && !iarmor.WillFit(monsterType)) return EquipResult.OnlyForCustoff;
        }
        // Only one unit of a stack is worn. For a stack of 5, Unmerge is passed 4, the returned
        // item goes back into the inventory, and the original is equipped.
        if (item.count > 1)
        {
          Item item2 = item.Unmerge(item.count - 1);
          EquipToSlot(item, i);
          AddToInventory(item2);
        }
        else
        {
          EquipToSlot(item, i);
        }
        return EquipResult.Success;
      }
    }
    return res;
  }
  /// <summary>
  /// Answers with the same codes as TryEquip but changes nothing. It applies a narrower rule set:
  /// it has no special-role or AnyHand handling, no Greatswords or CanSecondary checks, and ignores
  /// the stack count. Its launcher rule applies whatever the slot's role and leaves musical
  /// instruments out.
  /// </summary>
  public virtual EquipResult IfEquip(Item item)
  {
    if (item.IsProjectile() || item.ToolSlot() != ToolSlotType.None) return EquipResult.Success;
    if (item.owner != this) Debug.LogError("Item not mine!", item);
    ItemCategory category = item.type.category;
    EquipResult res = EquipResult.NoSlot;
    for (int i = 0; i < equipmentSlots.Length; i++)
    {
      if (monsterType.equipmentSlots[i].category == category)
      {
        if (res < EquipResult.FullSlot) res = EquipResult.FullSlot; else if (res == EquipResult.FullSlot) res = EquipResult.FullSlots;
      }
      if (!equipmentSlots[i] && monsterType.equipmentSlots[i].category == category)
      {
        int b = EquipmentSlotIsBlocker(i);
        if (b >= 0)
        {
          if (monsterType.equipmentSlots[b].category == ItemCategory.Robe && category == ItemCategory.Shield)
          {
            if (item.type.Weight() <= 30) /* small shield is OK to equip with robe */
              ;
            else
            {
              res = EquipResult.RobeTangle;
              continue;
            }
          }
          else if (monsterType.equipmentSlots[b].category == ItemCategory.Shield && category == ItemCategory.Robe)
          {
            if (equipmentSlots[b].type.Weight() <= 30) /* small shield is OK to equip with robe */
              ;
            else
            {
              res = EquipResult.RobeTangle;
              continue;
            }
          }
          else
          {
            continue;
          }
        }
        if (item.IsLauncher())
          if ((i & 1) == 0 || equipmentSlots[i - 1])
          {
            res = EquipResult.LauncherBlocked;
            continue;
          }
        if (!(monsterType.equipmentSlots[i].weightLimit >= item.type.Weight()))
        {
          res = EquipResult.TooHeavy;
          continue;
        }
        Armour iarmor = item as Armour;
        if (iarmor && !iarmor.WillFit(monsterType)) return EquipResult.OnlyForCustoff;
        return EquipResult.Success;

      }
    }
    return res;
  }
  /// <summary>
  /// Uses the slot renderer's bounds when the item sits in a slot drawn by one. Otherwise it uses
  /// the first MeshRenderer in the item's own hierarchy.
  /// </summary>
  public virtual Bounds EquippedBounds(Item item)
  {
    for (int i = 0; i < equipmentSlots.Length; i++)
    {
      if (equipmentSlots[i] == item && equipmentSlotSMR[i]) return equipmentSlotSMR[i].bounds;
    }
    MeshRenderer mr = item.GetComponentInChildren(typeof(MeshRenderer)) as MeshRenderer;
    return mr.bounds;
  }
  /// <summary>
  /// coveredBy lists the slot indices that can cover slot i. The first occupied one in list order
  /// wins, and the result is null when none is occupied.
  /// </summary>
  public virtual Item EquipmentCoveringSlot(int i)
  {
    int j = 0;
    int[] coveredBy = monsterType.equipmentSlots[i].coveredBy;
    int n = coveredBy.Length;
    for (; j < n; j++)
    {
      if (equipmentSlots[coveredBy[j]])
      {
        return equipmentSlots[coveredBy[j]];
      }
    }
    return null;
  }
  public virtual Item EquipmentCovering(Item it)
  {
    // A negative index means the item is not in any slot, so nothing can cover it.
    int i = FindEquipmentIndex(it);
    return (i >= 0) ? EquipmentCoveringSlot(i) : null;
  }
  /// <summary>
  /// Returns false when off is not in any slot or the slot array is null.
  /// </summary>
  public virtual bool HaveFreeOffhand(Item off)
  {
    if (equipmentSlots != null)
    {
      for (int i = 0; i < equipmentSlots.Length; i++)
      {
        if (equipmentSlots[i] == off)
        {
          // Slots are paired by index (0 with 1, 2 with 3), so i ^ 1 is the other hand; it must
          // be both empty and not blocked.
          return ((equipmentSlots[i ^ 1] == null) && EquipmentSlotIsBlocker(i ^ 1) == -1);
        }
      }
    }
    return false;
  }
  public virtual bool MakesNotNaked(ItemCategory category)
  {
    // Relies on the enum order: every category from Helm through Suit counts as clothing.
    return category >= ItemCategory.Helm && category <= ItemCategory.Suit ||
                  category == ItemCategory.Robe ||
                  category == ItemCategory.Clothes;
  }
  /// <summary>
  /// A monster type named "barbarian" never counts as naked. A creature with a null slot array
  /// always counts as naked.
  /// </summary>
  public virtual bool IsNaked()
  {
    if (equipmentSlots != null)
    {
      if (monsterType.name == "barbarian") return false;
      for (int i = 0; i < equipmentSlots.Length; i++) if (equipmentSlots[i] && MakesNotNaked(equipmentSlots[i].type.category))
        {
          return false;
        }
    }
    return true;
  }
  /// <summary>
  /// Matches on the slot's category, not the item's. A non-weapon placed in a hand slot through
  /// AnyHand therefore counts as a Weapon here.
  /// </summary>
  public virtual Item FirstEquipped(ItemCategory cat)
  {
    if (equipmentSlots != null)
    {
      for (int i = 0; i < equipmentSlots.Length; i++)
      {
        if (equipmentSlots[i] && monsterType.equipmentSlots[i].category == cat)
        {
          return equipmentSlots[i];
        }
      }
    }
    return null;
  }
  /// <summary>
  /// Skips other, for example to find a second item of the same category.
  /// </summary>
  public virtual Item FirstEquippedExcept(ItemCategory cat, Item other)
  {
    if (equipmentSlots != null)
    {
      for (int i = 0; i < equipmentSlots.Length; i++)
      {
        if (equipmentSlots[i] && equipmentSlots[i] != other && monsterType.equipmentSlots[i].category == cat)
        {
          return equipmentSlots[i];
        }
      }
    }
    return null;
  }
  /// <summary>
  /// The slot's special role must also match exactly.
  /// </summary>
  public virtual Item FirstEquipped(ItemCategory cat, EquipmentSlotSpecial special)
  {
    if (equipmentSlots != null)
    {
      for (int i = 0; i < equipmentSlots.Length; i++)
      {
        if (equipmentSlots[i] && monsterType.equipmentSlots[i].category == cat && special == monsterType.equipmentSlots[i].special)
        {
          return equipmentSlots[i];
        }
      }
    }
    return null;
  }
  public virtual Item FirstEquippedExcept(ItemCategory cat, EquipmentSlotSpecial special, Item other)
  {
    if (equipmentSlots != null)
    {
      for (int i = 0; i < equipmentSlots.Length; i++)
      {
        if (equipmentSlots[i] && equipmentSlots[i] != other && monsterType.equipmentSlots[i].category == cat && special == monsterType.equipmentSlots[i].special)
        {
          return equipmentSlots[i];
        }
      }
    }
    return null;
  }
  /// <summary>
  /// Appends one match at a time, in slot order, building a new array each time. It returns an
  /// empty array when nothing matches or the slot array is null.
  /// </summary>
  public virtual Item[] AllEquipped(ItemCategory cat)
  {
    Item[] items = new Item[0];
    if (equipmentSlots != null)
    {
      for (int i = 0; i < equipmentSlots.Length; i++)
        if (equipmentSlots[i] && monsterType.equipmentSlots[i].category == cat)
          items = RuntimeServices.AddArrays(typeof(Item), items, new Item[] { equipmentSlots[i] }) as Item[];
    }
    return items;
  }
  /// <summary>
  /// Returns the index of the first occupied slot of the category, or -1.
  /// </summary>
  public virtual int FirstEquippedIndex(ItemCategory cat)
  {
    int i = 0;
    for (; i < equipmentSlots.Length; i++)
    {
      if (equipmentSlots[i] && monsterType.equipmentSlots[i].category == cat)
      {
        return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// Filters on the item's own category, unlike the slot-category lookups. It collects the slot
  /// indices of staves that hold an imbued spell.
  /// </summary>
  public virtual int[] SlotsOfImbuedStaves()
  {
    var slots = new int[0];
    for (int i = 0; i < equipmentSlots.Length; i++)
    {
      if (equipmentSlots[i])
      {
        if (equipmentSlots[i].type.category == ItemCategory.Weapon)
        {
          Staff imbued = equipmentSlots[i] as Staff;
          if (imbued && imbued.imbuedSpell != null)
            slots = RuntimeServices.AddArrays(typeof(int), slots, new int[] { i }) as int[];
        }
      }
    }
    return slots;
  }

  public virtual Item FirstEquipped(ItemType type)
  {
    int i = 0;
    for (; i < equipmentSlots.Length; i++)
    {
      // Compares with Boo's runtime equality operator, not by reference.
      if (equipmentSlots[i] && RuntimeServices.EqualityOperator(equipmentSlots[i].type, type))
      {
        return equipmentSlots[i];
      }
    }
    return null;
  }
  /// <summary>
  /// When the match is an item compounded into an equipped item, the inner item is returned, not
  /// its holder.
  /// </summary>
  public virtual Item FirstEquippedOrCompounded(ItemType type)
  {
    int i = 0;
    for (; i < equipmentSlots.Length; i++)
    {
      Item e = equipmentSlots[i];
      if (e)
      {
        if (RuntimeServices.EqualityOperator(e.type, type))
        {
          return e;
        }
        if (e.compoundedItem && RuntimeServices.EqualityOperator(e.compoundedItem.type, type))
        {
          return e.compoundedItem;
        }
      }
    }
    return null;
  }
  /// <summary>
  /// Finds the slot definition of the category whether or not anything is equipped there, and
  /// returns null when the body has no such slot.
  /// </summary>
  public virtual EquipmentSlot FirstEquipmentSlot(ItemCategory cat)
  {
    int i = 0;
    for (; i < equipmentSlots.Length; i++)
    {
      if (monsterType.equipmentSlots[i].category == cat)
      {
        return monsterType.equipmentSlots[i];
      }
    }
    return null;
  }
  /// <summary>
  /// Sums the weight of equipped items whose type is metal. The result is 0 when none are.
  /// </summary>
  public virtual float WeightOfMetalEquipment()
  {
    float weight = 0;
    int i = 0;
    Item[] arr = equipmentSlots;
    for (int n = arr.Length; i < n; i++)
    {
      if (arr[i] && arr[i].type.IsMetal())
      {
        weight += arr[i].type.Weight();
      }
    }
    return weight;
  }
  /// <summary>
  /// Gives the index of the first slot defined for the category, occupied or not, or -1.
  /// </summary>
  public virtual int FirstEquipmentSlotIndex(ItemCategory cat)
  {
    int i = 0;
    for (; i < equipmentSlots.Length; i++)
    {
      if (monsterType.equipmentSlots[i].category == cat)
      {
        return i;
      }
    }
    return -1;
  }
  public virtual Item FirstInventoryItem(System.Type T)
  {
    // A type that is not an Item subclass is only logged, and the search still runs.
    if (!T.IsSubclassOf(typeof(Item))) Debug.LogError(T + " is not an Item subclass");
    int i = 0;
    for (; i < inventory.items.Length; i++)
    {
      if (inventory.items[i].GetComponent(T))
      {
        return inventory.items[i];
      }
    }
    return null;
  }
  public virtual Item FirstInventoryItem(ItemType type)
  {
    int i = 0;
    for (; i < inventory.items.Length; i++)
    {
      if (RuntimeServices.EqualityOperator(inventory.items[i].type, type))
      {
        return inventory.items[i];
      }
    }
    return null;
  }
  /// <summary>
  /// The identified name must match exactly.
  /// </summary>
  public virtual Item FirstInventoryItem(string idname)
  {
    int i = 0;
    for (; i < inventory.items.Length; i++)
    {
      if (inventory.items[i].type.identifiedName == idname)
      {
        return inventory.items[i];
      }
    }
    return null;
  }
  /// <summary>
  /// With no key name, a generic key wins wherever it sits. Otherwise the last lock pick seen is
  /// used. For example, [pick A, pick B, key] gives the key, and [pick A, pick B] gives pick B.
  /// With a name, the item whose identified name equals it is used.
  /// </summary>
  public virtual Item UnlockingTool(string keyName)
  {
    if (string.IsNullOrEmpty(keyName))
    {
      Item ret = null;
      for (int i = 0; i < inventory.items.Length; i++)
      {
        Item e = inventory.items[i];
        if (RuntimeServices.EqualityOperator(e.type, Dungeon.instance.keyItemType))
        {
          return e;
        }
        if (RuntimeServices.EqualityOperator(e.type, Dungeon.instance.lockPickItemType))
          ret = e;
      }
      return ret;
    }
    return FirstInventoryItem(keyName);
  }
  /// <summary>
  /// The tool array holds the lamp at 0, the bag at 1 and the instrument at 2. The as-casts give
  /// null for an item of another type.
  /// </summary>
  public virtual Container EquippedBag() { return tool[1] as Container; }
  public virtual Item EquippedMusicalInstrument() { return tool[2]; }
  public virtual Lamp EquippedLamp() { return tool[0] as Lamp; }
  /// <summary>
  /// Counts occupied slots by slot category. TryEquip uses this to stop a greatsword joining
  /// another weapon.
  /// </summary>
  public virtual int CountEquipped(ItemCategory cat)
  {
    int count = 0;
    for (int i = 0; i < equipmentSlots.Length; i++)
    {
      if (equipmentSlots[i] && monsterType.equipmentSlots[i].category == cat)
        count++;
    }
    return count;
  }
  /// <summary>
  /// Checks projectiles first, then the tool array, then the body slots. It returns false when the
  /// item is found in none of them.
  /// </summary>
  public virtual bool Unequip(Item item)
  {
    if (item.owner != this) Debug.LogError("Item not mine!", item);
    if (item == equippedProjectiles)
    {
      item.SetEquipped(false, false);
      equippedProjectiles = null;
      return true;
    }
    if (item.ToolSlot() != ToolSlotType.None && tool[(int)item.ToolSlot()] == item)
    {
      item.SetEquipped(false, true);
      tool[(int)item.ToolSlot()] = null;
      return true;
    }
    int i = 0;
    for (; i < equipmentSlots.Length; i++)
    {
      if (equipmentSlots[i] == item)
      {
        // The "none" node is the body part shown while the slot is empty. For a helm it may be
        // hair: either its mesh is swapped back with cloth set to follow WI.animateCloth, or its
        // renderer is shown and the "WhenCovered" child, cached in helmedHairT, is hidden.
        if (monsterType.equipmentSlots[i].noneName != null && monsterType.equipmentSlots[i].noneName.Length > 0)
        {
          Transform nonNode = Util.FindRecursively(this.transform, monsterType.equipmentSlots[i].noneName);
          if (nonNode)
            if (monsterType.equipmentSlots[i].category == ItemCategory.Helm)
              if (unhelmedHair)
              {
                (nonNode.GetComponent<Renderer>() as SkinnedMeshRenderer).sharedMesh = unhelmedHair;
                Cloth cl = nonNode.GetComponent<Cloth>();
                if (cl) cl.enabled = WI.animateCloth;
              }
              else
              {
                nonNode.GetComponent<Renderer>().enabled = true;
                if (!helmedHairT) helmedHairT = nonNode.Find("WhenCovered");
                if (helmedHairT)
                {
                  helmedHairT.GetComponent<Cloth>().enabled = false;
                  helmedHairT.GetComponent<Renderer>().enabled = false;
                }
              }
            else nonNode.GetComponent<Renderer>().enabled = true;
        }
        // Several slots can share one extra node. It is hidden only when no other slot with the
        // same extra name is still occupied.
        if (monsterType.equipmentSlots[i].extraName != null && monsterType.equipmentSlots[i].extraName.Length > 0)
        {
          bool someEqp = false;
          for (int eqi = 0; eqi < equipmentSlots.Length; ++eqi)
          {
            if (eqi == i || monsterType.equipmentSlots[i].extraName != monsterType.equipmentSlots[eqi].extraName || equipmentSlots[eqi] == null) continue;
            someEqp = true;
            break;
          }
          if (!someEqp)
          {
            Transform extraNode = Util.FindRecursively(this.transform, monsterType.equipmentSlots[i].extraName);
            if (extraNode) extraNode.GetComponent<Renderer>().enabled = false;
          }
        }
        // The slot is cleared before SetEquipped. The second argument is true only when the item's
        // category matches the slot's.
        equipmentSlots[i] = null;
        item.SetEquipped(false, monsterType.equipmentSlots[i].category == item.type.category);
        // A slot drawn by a skinned renderer gets its default mesh back, or is hidden when it has
        // none. It is then re-materialed, which now takes the empty-slot branch.
        if (equipmentSlotSMR[i])
        {
          if (equipmentSlotMesh[i])
          {
            equipmentSlotSMR[i].sharedMesh = equipmentSlotMesh[i];
            equipmentSlotSMR[i].enabled = true;
          }
          else equipmentSlotSMR[i].enabled = false;
          UpdateEquipmentSlotMaterial(i);
        }
        else if (equipmentSlotTransform[i])
        {
          // An item attached to a bone is detached. Its scale is restored if its category scales
          // when worn, physics is re-enabled on its primary rigidbody or its own, its collider
          // layers are remapped, and it is deactivated.
          item.transform.parent = null;
          if (Dungeon.categoryScaleWhenEquipped[(int)item.type.category])
          {
            item.transform.localScale = Vector3.one;
            item.ScaleToSize();
          }
          Component[] primRbArray = item.GetComponentsInChildren(typeof(PrimaryRigidbody), true);
          Rigidbody rb = primRbArray.Length > 0 ? (primRbArray[0] as PrimaryRigidbody).primaryRigidbody : item.GetComponent<Rigidbody>();
          if (rb)
          {
            rb.isKinematic = false;
            rb.detectCollisions = true;
          }
          var colA = item.GetComponentsInChildren<Collider>(true);
          GameObject[] processed = new GameObject[0];
          System.Array.ForEach(colA, col =>
          {
            // Each GameObject is remapped once even if it has several colliders. Without this, a
            // layer 19 object with two colliders would go 19 to 17 and then 17 to 12.
            if (System.Array.IndexOf(processed, col.gameObject) >= 0) return;
            processed = RuntimeServices.AddArrays(typeof(GameObject), processed, new GameObject[] { col.gameObject }) as GameObject[];
            if (col.gameObject.layer == 19)
              col.gameObject.layer = 17;
            else if (col.gameObject.layer == 17)
              col.gameObject.layer = 12;
            col.gameObject.SendMessage("OnColliderEquip", false, SendMessageOptions.DontRequireReceiver);
          }
          );
          item.SetActive(false);
        }
        // The item is placed at the slot's bone, or at the creature when the slot has none.
        if (equipmentSlotTransform[i])
        {
          item.transform.position = equipmentSlotTransform[i].transform.position;
          item.transform.rotation = equipmentSlotTransform[i].transform.rotation;
        }
        else
        {
          item.transform.position = this.transform.position;
          item.transform.rotation = this.transform.rotation;
        }
        // Changing the player's look redraws the portrait and marks the avatar for network sync.
        if (this == Player.creature)
        {
          WI.RedrawPlayerPortrait();
          Player.avatarChangedForNet = true;
        }
        if (item == lastSkillMessageItem) lastSkillMessageItem = null;
        return true;
      }
    }
    return false;
  }
  public virtual void DropAllUnworn()
  {
    // Each flag holds the count to drop. An unworn item, or a worn one whose category comes off on
    // death, is flagged with its whole stack. Items that are part of the owner are never flagged.
    inventory.SetFlags(0);
    for (int i = 0; i < inventory.items.Length; i++)
    {
      Item item = inventory.items[i];
      if (!item.equipped || Dungeon.categoryUnequipOnDeath[(int)item.type.category])
      {
        if (item.type.weaponClass == WeaponClass.PartOfOwner)
        {
          continue;
        }
        inventory.flags[i] = inventory.items[i].count;
      }
    }
    inventory.DropFlagged();
  }
  public virtual void DropAll()
  {
    // Every flag starts at 1, and only items that are part of the owner are set back to 0.
    inventory.SetFlags(1);
    for (int i = 0; i < inventory.items.Length; i++)
    {
      Item item = inventory.items[i];
      if (item.type.weaponClass == WeaponClass.PartOfOwner)
        inventory.flags[i] = 0;
    }
    inventory.DropFlagged();
  }

  /// <summary>
  /// Refuses a missing, unequipped, cursed or projectile weapon, one not in a body slot, or a
  /// target beyond the generic throw effect's range. The aim starts at the Neck bone, and confusion
  /// may shift the target.
  /// </summary>
  public virtual bool ThrowWeapon(Weapon w, Vector3 target)
  {
    if (!w) return false;
    if (!w.equipped) return false;
    if (w.buc == BUC.Cursed) return false;
    if (w.IsProjectile()) return false;
    int i = FindEquipmentIndex(w);
    if (i < 0) return false;
    RangedAttack ra = Dungeon.instance.genericCreatureThrowEffect.GetComponent<RangedAttack>();
    if (!(DistanceTo(target) <= ra.Range(w))) return false;
    Vector3 pos = Util.FindRecursively(this.transform, "Neck").position;
    Vector3 useTarget = MaybeConfusedTarget(target, pos);
    Vector3 arrow = (useTarget - pos).normalized;
    // Converts the aim to degrees and adds 90. A rightward aim (1,0) gives 90, and an upward one
    // (0,1) gives 180.
    float dir = Mathf.Atan2(arrow.y, arrow.x) * 180 / Mathf.PI + 90;
    if (!string.IsNullOrEmpty(bowCircleAnim))
    {
      _animation.Play(bowCircleAnim);
      SetBowAngle(dir, i);
      _animation.Sample();
    }
    else Debug.Log("NO BOW ANIM");
    w.ThrowAt(useTarget);
    return true;
  }
  /// <summary>
  /// Starts at a random spell and tries each one once, wrapping around. With 3 spells and start 2,
  /// the order is 2, 0, 1. It returns false on the first full failure or when there are no spells.
  /// </summary>
  public virtual bool CastSpell()
  {
    if (spells.Length > 0)
    {
      int start = rnd.Next(spells.Length);
      for (int i = 0; i < spells.Length; i++)
      {
        if (CastSpell((i + start) % spells.Length))
        {
          return true;
        }
      }
    }
    return false;
  }
  /// <summary>
  /// Casts by the type of the spell at index n.
  /// </summary>
  public virtual bool CastSpell(int n)
  {
    return CastSpell(spells[n].type);
  }
}
