using UnityEngine;
using System;

/// <summary>
/// Worn protection, sized for a body; Same fits anyone.
/// </summary>
[Serializable]
public class Armour : Equipment
{
	public ArmourSize size = ArmourSize.Same;

	// Sizes from smallest: Tiny, Small, Regular, Large, Huge (indexed by ArmourSize).
	static readonly int[] rank = { 2, 1, 3, 0, 4 };

	public virtual bool WillFit(MonsterType mt) { return size == ArmourSize.Same || mt.armourSize == ArmourSize.Same || size == mt.armourSize; }

	/// <summary>
	/// As in "the boots are too small to fit you".
	/// </summary>
	public virtual string FitProblem(MonsterType mt) { return rank[(int)size] < rank[(int)mt.armourSize] ? "too small" : "too big"; }

	public virtual void ResizeForCreature(MonsterType mt) { size = mt.armourSize; }

	public override void SerializeTo(TextTree t, int n, bool equip)
	{
		base.SerializeTo(t, n, equip);
		t.Add("size", (int)size, (int)ArmourSize.Same);
	}

	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		size = (ArmourSize)t.GetInt("size", (int)ArmourSize.Same);
	}
}
