/*
 * Holds a vertical link: the destination room, the hole position and whether a ladder is there.
 */
using UnityEngine;
using System;

[Serializable]
public class RoomVerticalConnection
{
	public Room room;
	public int holePos;
	public bool ladder;

	public RoomVerticalConnection(Room destination, int pos, bool hasLadder)
	{
		room = destination;
		holePos = pos;
		ladder = hasLadder;
	}
}
