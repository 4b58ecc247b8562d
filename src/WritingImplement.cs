using UnityEngine;
using System;

/// <summary>
/// Writes a copy of a scroll type on a blank scroll, using up one ink potion, whose BUC it takes.
/// </summary>
[Serializable]
public class WritingImplement : Item
{
	public virtual void WriteOn(Scroll s, ItemType what, Potion ink)
	{
		if (!ink)
		{
			WI.DoQuickMessage("You have no ink to write with.");
			return;
		}
		var b = ink.buc;
		ink.UseUp();
		if (s.count > 1) s = s.Unmerge(1) as Scroll;
		var written = s.Polymorph(what);
		written.buc = b;
		WI.DoQuickMessage("You write " + written.LabelA() + ".");
	}
}
