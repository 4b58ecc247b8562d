using UnityEngine;
using System;

/// <summary>
/// A wielded weapon; a bow's own animation plays its ready clip while aiming.
/// </summary>
[Serializable]
public class Weapon : Equipment
{
	public Animation anim;

	public override void Awake()
	{
		base.Awake();
		if (!anim) anim = GetComponentInChildren<Animation>();
	}

	/// <summary>With the Trapping talent, three weapons of a kind make a trap (Player.MakeTrap).</summary>
	public override string[] GetValidInventoryActions(bool userActionsOnly)
	{
		string[] a = base.GetValidInventoryActions(userActionsOnly);
		if (owner && owner.IsPlayer() && Player.talents[(int)Talent.Trapping].Value() > 0) a = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), a, new string[] { "Make Trap" });
		return a;
	}

	public override bool DoAction(string action, bool giveNegativeFeedback = true)
	{
		if (action != "Make Trap") return base.DoAction(action, giveNegativeFeedback);
		Player.DoMakeTrap(this);
		return true;
	}
}
