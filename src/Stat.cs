/*
 * Holds one numeric creature attribute: a base value, a best value it can be restored to, an
 * optional timed value that replaces the base until its timer runs out, and an equipment bonus
 * added on top. Value combines these and clamps the result, and the timed setters and TimePasses
 * show any visible change through WI.ShowChange.
 */
using System;
using P31RestKit;
using UnityEngine;
using UnityScript.Lang;

using Object = UnityEngine.Object;
using Array  = System.Array;

[System.Serializable]
public class Stat {
	
	public StatType type;
	
	public string name;
	
	public string adjectiveInc;
	
	public string adjectiveDec;
	
	public float valueBase;
	
	public float valueMax;
	
	public float valueMin;
	
	public float valueBest;
	
	public float timeRemaining;
	
	public float valueTimed;
	
	public int exercise;
	
	public int equipmentBonus;
	
	public Stat(StatType s)
	{
		type=s;
		name=string.Empty;
		adjectiveInc=string.Empty;
		adjectiveDec=string.Empty;
		valueMax=99999;
		valueMin=-99999;
	
	}
	
	public Stat(StatType s, float min, float max)
	{
		type=s;
		name=string.Empty;
		adjectiveInc=string.Empty;
		adjectiveDec=string.Empty;
		valueMax=max;
		valueMin=min;
		valueBase=min;
	
	}
	
	public Stat(StatType s, String n)
	{
		type=s;
		name=n;
		adjectiveInc=string.Empty;
		adjectiveDec=string.Empty;
		valueMax=99999;
		valueMin=-99999;
	
	}
	
	public Stat(StatType s, String n, String ai, String ad, float min, float max)
	{
		type=s;
		name=n;
		adjectiveInc=ai;
		adjectiveDec=ad;
		valueMax=max;
		valueMin=min;
		valueBase=min;
		valueBest=min;
	
	}
	
	/// <summary>
	/// Integer-range attributes start at 1 for minimum, base and best.
	/// </summary>
	public Stat(StatType s, String n, String ai, String ad, int max)
	{
		type=s;
		name=n;
		adjectiveInc=ai;
		adjectiveDec=ad;
		valueMax=max;
		valueMin=1;
		valueBase=1;
		valueBest=1;
	
	}
	
	/// <summary>
	/// Copies the lasting values but not the timer, timed value or equipment bonus.
	/// </summary>
	public virtual void CopyAcquiredFrom( Stat o) {
		valueBase = o.valueBase;
		valueMax = o.valueMax;
		valueMin = o.valueMin;
		valueBest = o.valueBest;
		exercise = o.exercise;
	}
	
	/// <summary>
	/// The range and labels are not saved; they come from the constructor.
	/// </summary>
	public virtual void SerializeTo( TextTree t) {
		t.Add("valueBase", valueBase);
		t.Add("valueBest", valueBest);
		t.Add("exercise", exercise);
		t.Add("equipmentBonus", equipmentBonus);
		t.Add("timeRemaining", timeRemaining);
		t.Add("valueTimed", valueTimed);
	}
	
	public virtual void Deserialize( TextTree t) {
		valueBase = t.GetFloat("valueBase");
		valueBest = t.GetFloat("valueBest");
		exercise = t.GetInt("exercise");
		equipmentBonus = t.GetInt("equipmentBonus");
		timeRemaining = t.GetFloat("timeRemaining");
		valueTimed = t.GetFloat("valueTimed");
	}
	
	public virtual String FloatText() {
		if (type == StatType.DamageBonus)      return "DMG";
		if (type == StatType.ToHit)            return "HIT";
		if (type == StatType.Regeneration)     return "HEAL";
		if (type == StatType.MagicRegeneration) return "MANA";
		return type.ToString();
	}
	
	public virtual void SetInitial( float v) {
		valueBase = v;
		valueBest = v;
	}
	
	/// <summary>
	/// The increase is applied to the base, not to a current timed value: base 10 with a timed 14
	/// and an increase of 2 gives a timed 12.
	/// </summary>
	public virtual void AddForTime( Creature c, float inc, float t)
		{ SetForTime(c, valueBase + inc, t); }
	
	public virtual void SetForTime( Creature c, float newvalue, float t) {
		float oldValue = Value();
		timeRemaining = t;
		valueTimed = newvalue;
		float changeInValue = Value() - oldValue;
		// The change is truncated to an integer, so 12 to 15.5 shows as 3.
		if (changeInValue != 0) WI.ShowChange(c, FloatText(), (int)changeInValue);
	}
	
	public virtual void TimePasses( Creature c, float t) {
		
		if (timeRemaining == 0) return;
		timeRemaining -= t;
		if (timeRemaining > 0) return;
		
		// The timer is briefly set positive so Value still reads the timed value, which the
		// leftover negative timer would otherwise hide, before both are cleared.
		timeRemaining = 1;
		float oldValue = Value();
		timeRemaining = 0;
		valueTimed = 0;
		float changeInValue = Value() - oldValue;
		if (changeInValue != 0) WI.ShowChange(c, FloatText(), (int)changeInValue);
	}
	
	public virtual float Value() {
		// Example: base 20 with equipment 8 gives 28, and types whose enum value is below 6 are
		// capped at 25, so the result is 25.
		float v = timeRemaining <= 0 ? valueBase : valueTimed;
		v += equipmentBonus;
		if (v < valueMin) return valueMin;
		float max = 25;
		if ((int)type < 6 && v > max) return max;
		return v;
	}
	
	public virtual SkillLevel SkillValue()
		{ return (SkillLevel)Mathf.FloorToInt(Value()); }
	
	/// <summary>
	/// Drops a timed value lower than base, then raises base toward best by one or fully: base 8,
	/// best 10 gives 9, or 10 when full, and base 9.5 gives 10. Returns false when base already
	/// reaches best.
	/// </summary>
	public virtual bool Restore( bool full) {
		if (valueTimed < valueBase) {
			timeRemaining = 0;
			valueTimed = 0;
		}
		if (valueBase >= valueBest) return false;
		valueBase = full || (valueBase + 1) > valueBest ? valueBest : valueBase + 1;
		return true;
	}
	
}
