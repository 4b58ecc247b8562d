using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A feature built into a room's back wall (shop, fountain, throne, ...). It covers
/// type.widthInWalls floor tiles from its position. The player interacts with the one under them
/// (Player.currentSpecialWalls); creatures walking past it call OnMonsterMoving.
/// </summary>
[Serializable]
public class SpecialWalls : MonoBehaviour
{
	public string label;
	public string interactText;
	/// <summary>Shown in the interaction list; none means the wall offers no interaction.</summary>
	public Texture interactIcon;
	public Color mapColor = Color.white;
	[NonSerialized] public Room room;
	[NonSerialized] public SpecialWallsInfo type;
	[NonSerialized] public bool magicMapped;

	public virtual float Width()
	{
		return (type != null ? Mathf.Max(1, type.widthInWalls) : 1) * 2 * Dungeon.instance.spacing.x;
	}

	public virtual string Label()
	{
		if (!string.IsNullOrEmpty(label)) return label;
		return type != null && !string.IsNullOrEmpty(type.mapLabel) ? type.mapLabel : name;
	}

	public virtual Texture InteractIcon() { return interactIcon; }

	public virtual IEnumerator Interact()
	{
		WI.DoMessage(Label(), interactText);
		yield return WI.WaitForDialog();
	}

	public virtual bool Quaffable() { return false; }

	public virtual void QuaffBy(Creature c)
	{
		if (c.IsPlayer()) WI.DoQuickMessage("There is nothing to drink from the " + Label() + ".");
	}

	/// <summary>
	/// A wall that takes over the quaff command sets Player.didInteract here; a plain wall leaves
	/// it clear, so quaffing falls through to the player's own potions.
	/// </summary>
	public virtual IEnumerator TriggerQuaff(Creature c)
	{
		yield break;
	}

	public virtual bool ShowOnMap() { return magicMapped || (room && room.EverVisited()); }
	public virtual Color MapColor() { return mapColor; }
	public virtual Texture MapIcon() { return type != null ? type.mapIcon : null; }
	public virtual void MagicMap() { magicMapped = true; }

	/// <summary>The creature now stands at this wall.</summary>
	public virtual void OnMonsterMoving(Creature c)
	{
		c.specialWalls = this;
	}

	/// <summary>Called when its room is first filled, outside a load.</summary>
	public virtual void Populate()
	{
	}

	/// <summary>A point on the floor in front of the wall.</summary>
	public virtual Vector3 FrontPosition()
	{
		return new Vector3(transform.position.x + Width() / 2, room ? room.FloorY() + 0.05f : transform.position.y, Dungeon.instance.creatureZ);
	}

	public virtual void SerializeTo(TextTree t)
	{
		t.Add("mapped", magicMapped);
	}

	public virtual void Deserialize(TextTree t)
	{
		magicMapped = t.GetBoolean("mapped");
	}

	/// <summary>Restores links to creatures and items, which exist only after the early pass.</summary>
	public virtual void DeserializeLate(TextTree t)
	{
	}
}
