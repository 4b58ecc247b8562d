using System;

/// <summary>
/// Inspector data of a kind of trap placed in the map (TrapSpec, TrapWall); the placed trap item
/// carries it.
/// </summary>
[Serializable]
public class Trap
{
	public string label;
	/// <summary>What the trap does to the creature that sets it off (TrapPlaced.SpringOn).</summary>
	public Attack attack;
}
