using UnityEngine;
using System.Collections;

/// <summary>
/// A fountain to drink from or dip things into. Each use takes a charge; at 0 it is dry, and a
/// negative count never runs dry. The effects are effect prefabs run with ActivateOnce.
/// </summary>
public class FountainWall : SpecialWalls
{
	public int charges = 5;
	public GameObject[] quaffEffects = new GameObject[0];
	public GameObject[] dipEffects = new GameObject[0];

	public override bool Quaffable() { return charges != 0; }

	public override IEnumerator Interact()
	{
		return new Player.OnActionAsFountainGenerator(this, Player.instance).GetEnumerator();
	}

	public override void QuaffBy(Creature c)
	{
		if (charges == 0)
		{
			if (c.IsPlayer()) WI.DoQuickMessage("The fountain is dry.");
			return;
		}
		if (charges > 0) charges--;
		if (Player.CanSee(c)) WI.DoQuickMessage(c.IsPlayer() ? "You drink from the fountain." : c.LabelThe() + " drinks from the fountain.");
		if (quaffEffects.Length > 0) new EffectInput(c).ActivateOnce(c.rnd.Next(quaffEffects));
		c.UseTime(1);
	}

	/// <summary>Dips count of item into the water, with one of the dip effects on it.</summary>
	public virtual void Activate(Item item, int count)
	{
		if (charges == 0) return;
		if (charges > 0) charges--;
		if (dipEffects.Length > 0) new EffectInput(Player.creature, null, item).ActivateOnce(Player.creature.rnd.Next(dipEffects));
		else WI.DoQuickMessage(item.LabelThe(count) + " " + (count > 1 ? "get" : "gets") + " wet.");
	}

	public override void SerializeTo(TextTree t)
	{
		base.SerializeTo(t);
		t.Add("charges", charges, 5);
	}

	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		charges = t.GetInt("charges", 5);
	}
}
