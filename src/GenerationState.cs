using UnityScript.Lang;

/// <summary>
/// Carried through the generation stages: every room in set order and every candidate link.
/// roomNumber is the next union-find set id, so it stays equal to allRoomsArray's length.
/// </summary>
public class GenerationState
{
	public Array allRoomsArray;
	public Array connectionsArray;
	public int roomNumber;
}
