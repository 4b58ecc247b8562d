/// <summary>
/// Holds the data types that describe attacks. AttackWeakness pairs an attack type with a form.
/// AttackSpecials adds bonuses that apply only against a chosen kind of target. Attack holds one
/// attack's range, timing, damage dice and effect, plus helpers for verb text and average damage
/// per second. EffectAttack builds an irresistible attack with unlimited range and zero duration.
/// </summary>
[System.Serializable]
public class AttackWeakness {
	public AttackType type;
	public AttackForm form;

	public AttackWeakness ()
	{
		type = AttackType.None;
		form = AttackForm.None;
	}
}

[System.Serializable]
public class AttackSpecials {
	public VersusChoice versus;
	public int toHitBonus;
	public int damageBonus;
	public int meatBonus;
	public System.String rename;
	public float rateMultiplier;
	public UnityEngine.GameObject effectReplacement;

	public AttackSpecials ()
	{
		versus = VersusChoice.None;
		rateMultiplier = 1f;
	}

	/// <summary>
	/// Picks one test according to versus; None, or any choice not listed, gives false. Golems are
	/// matched by a name ending in "golem".
	/// </summary>
	public virtual bool AppliesToTarget (Creature c)
	{
		var yes = true;
		return versus==VersusChoice.Plants ? c.monsterType.IsPlant() :
		versus==VersusChoice.Amoeboids ? c.monsterType.race==Race.Amoeboid :
		versus==VersusChoice.Rodents ? c.monsterType.race==Race.Rodent :
		versus==VersusChoice.Gnomes ? c.monsterType.race==Race.Gnome :
		versus==VersusChoice.Undead ? c.monsterType.isUndead==yes :
		versus==VersusChoice.Manxome ? c.monsterType.isManxome :
		versus==VersusChoice.TheConfused ? c.confusion.On() :
		versus==VersusChoice.Golems ? c.monsterType.name.EndsWith("golem") :
		false;
	}
}

[System.Serializable]
public class Attack {
	public System.String name;
	public System.String animationName;
	public UnityEngine.Texture2D icon;
	public float range;
	public float duration;
	public float manaCost;
	public AttackType type;
	public System.String toHitBonus;
	public AttackForm form;
	public System.String damageDice;
	public System.String damageDiceVsLarge;
	public UnityEngine.GameObject effect;
	public float effectRate;
	public System.String visualHotSpot;
	public AttackSpecials[] specials;

	public Attack ()
	{
		range = 2f;
		duration = 0.5f;
		toHitBonus = System.String.Empty;
		damageDice = "2d4";
		damageDiceVsLarge = System.String.Empty;
		effectRate = 1f;
	}

	public virtual bool IsCut ()
	{
		return name=="cut" || name=="chop" || name=="cleave";
	}

	/// <summary>
	/// An empty name gives "hit". Otherwise "%nyou" is removed, or "%you" becomes "something", or "
	/// something" is appended; so "bite" becomes "bite something" before Util.Plural.
	/// </summary>
	public virtual System.String PluralVerb (bool plural)
	{
		if (name==System.String.Empty) return "hit";
		var n = name;
		if (n.IndexOf("%nyou")>=0) n = n.Replace("%nyou", System.String.Empty);
		else if (n.IndexOf("%you")>=0) n = n.Replace("%you", "something");
		else n += " something";
		return Util.Plural(n, plural);
	}

	/// <summary>
	/// Average of the dice plus the bonus, spread over the duration; if "2d4" averages 5, a bonus
	/// of 1 with duration 0.5 gives 12.
	/// </summary>
	public virtual float DPS (int bonus)
	{
		return (RandomStream.DiceAverage(damageDice) + bonus) / duration;
	}

	/// <summary>
	/// The same calculation, using the dice rolled against large targets.
	/// </summary>
	public virtual float DPSL (int bonus)
	{
		return (RandomStream.DiceAverage(damageDiceVsLarge) + bonus) / duration;
	}

	public static Attack EffectAttack (System.String n, AttackForm f)
	{
		var a = new Attack();
		a.name = n;
		// Unlimited range and zero duration.
		a.range = System.Single.PositiveInfinity;
		a.duration = 0;
		a.type = AttackType.Irresistable;
		a.form = f;
		return a;
	}
}
