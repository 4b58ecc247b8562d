/*
 * Extends a dungeon branch description with mine settings (train rate, tunnel wall settings) and
 * runtime-only state kept out of Unity serialization, and reports whether the wine cellar's beasts
 * are dead.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class BranchInfoGnomishMines : BranchInfo
{
	// Optional customization
	public float trainRate = 0.05f;
	public SpecialWallsSettings specialWallsTunnels;

	[NonSerialized]
	public int mineShaftX;
	[NonSerialized]
	public int townDepth;
	[NonSerialized]
	public Room nextTrainExit;
	[NonSerialized]
	public Material mineShaftBeltMaterial;
	[NonSerialized]
	public bool mineShaftOperational = false;
	[NonSerialized]
	public Room wineCellar;
	[NonSerialized]
	public Transform lift;

	public virtual bool IsBeast(Creature c)
	{
		return(c.TagBoolean("winecellarbeast") && c.IsAlive());
	}
	public virtual bool AllBeastsKilled()
	{
		// Walks from wineCellar through each PathLeft room and answers false at once if any was
		// never enabled.
		for (Room r = wineCellar; r; r = r.PathLeft()) {
			if (!r.EverEnabled()) return(false);
		}
		// Otherwise true only when no living creature carries the winecellarbeast tag.
		return(Creature.All( IsBeast ).Length == 0);
	}
}
