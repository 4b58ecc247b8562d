using UnityEngine;

/// <summary>
/// A room's side of its doors: flag 8 is set while the door on its left is closed, flag 16 while
/// the one on its right is closed (Door.UpdatePositionInfo).
/// </summary>
public class RoomPositionInfo
{
	public Room room;
	public int flags;

	public RoomPositionInfo(Room r)
	{
		room = r;
	}

	public virtual void SetFlag(int flag, bool on)
	{
		if (on) flags |= flag;
		else flags &= ~flag;
	}

	/// <summary>
	/// A living creature in the room whose body comes within radius of x, or null.
	/// </summary>
	public virtual Creature AnyCreatureAtX(float x, float radius)
	{
		foreach (Creature c in room.Occupants())
			if (c.IsAlive() && Mathf.Abs(c.transform.position.x - x) < radius + (c.monsterType != null ? c.monsterType.xSize / 2 : 0))
				return c;
		return null;
	}
}
