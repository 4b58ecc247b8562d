using UnityEngine;

/// <summary>
/// A branch of the dungeon: its room parts, where it may start (depth) and its size, the layer it
/// was placed at (top), the monster rate of its rooms and its special-room prefabs, found by name.
/// </summary>
[System.Serializable]
public class BranchInfo
{
	public string theName;
	public DungeonParts customParts;
	public int depth;
	public int width;
	public int height;
	public float monsterRate = 10;
	public Room[] specialRooms = new Room[0];
	[System.NonSerialized]
	public int top;
	[System.NonSerialized]
	public bool ruledByPlayer;

	public virtual Room SpecialRoomNamed(string name)
	{
		foreach (Room r in specialRooms)
			if (r && r.name == name) return r;
		Debug.LogError("No special room " + name + " in " + theName);
		return null;
	}

	public virtual void SerializeTo(TextTree t)
	{
		t.Add("ruledByPlayer", ruledByPlayer);
	}

	public virtual void Deserialize(TextTree t)
	{
		ruledByPlayer = t != null && t.GetBoolean("ruledByPlayer");
	}
}
