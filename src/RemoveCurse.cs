using UnityEngine;

/// <summary>
/// Lifting curses from carried items.
/// </summary>
public class RemoveCurse : MonoBehaviour
{
	/// <summary>
	/// Makes up to count cursed items uncursed, worn ones first, the rest in random order; the
	/// cause (if any) becomes known. Returns how many were uncursed.
	/// </summary>
	public static int Uncurse(int count, Item[] items, RandomStream rnd, Item cause)
	{
		var cursed = System.Array.FindAll(items, it => it && it.buc == BUC.Cursed);
		Util.Shuffle(cursed, rnd);
		System.Array.Sort(cursed, (a, b) => b.equipped.CompareTo(a.equipped));
		int n = 0;
		for (; n < cursed.Length && n < count; n++)
		{
			cursed[n].buc = BUC.Uncursed;
			if (cursed[n].owner && cursed[n].owner.IsPlayer()) cursed[n].bucKnown = true;
		}
		if (n > 0 && cause) cause.IdentifyType();
		return n;
	}
}
