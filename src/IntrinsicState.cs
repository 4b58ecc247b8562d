/*
 * Tracks whether one intrinsic is active on a creature from three sources: a permanent flag, a
 * countdown timer and a count of item causes, and it is on while any of them holds. The notifying
 * methods tell the creature through GainedIntrinsic or LostIntrinsic with a Change reason. For the
 * magnitude intrinsics picked out by RelevantTotal, some of those calls also fire when strength
 * changes while the effect stays on. Deserialize restores state without notifying and only re-adds
 * the visual.
 */
using System;
using System.Linq;
using P31RestKit;
using UnityEngine;
using UnityScript.Lang;

using Object = UnityEngine.Object;
using Array  = System.Array;

[System.Serializable]
public class IntrinsicState : NoBoolean {
	
	private Creature creature;
	public  Intrinsic intrinsic;
	
	private bool   intrinsically;
	private int    extrinsicCauses;
	private float timeRemaining;
	
	public bool known;
	
	public bool isBad;
	public bool useIcon;
	public bool useVisual;
	public GameObject visual;
	
	
	public IntrinsicState( Creature who, Intrinsic i) {
		creature = who;
		intrinsic = i;
	}
	
	
	public override bool Off()
		{ return !On(); }
	
	
	public override bool On() {
		bool b = intrinsically;
		if (!b) b = timeRemaining>0;
		if (!b) b = extrinsicCauses>0;
		return b;
	}
	
	
	/// <summary>
	/// Counts active sources, e.g. permanent plus a running timer plus two items gives 4.
	/// </summary>
	public override int Total()
		{ return ( !intrinsically ? 0 : 1) + ( timeRemaining <= 0 ? 0 : 1) + extrinsicCauses; }
	
	
	/// <summary>
	/// The permanent flag and the timer each count 3 here, so permanent plus one item gives 4.
	/// </summary>
	public override int Total_Protection()
		{ return ( !intrinsically ? 0 : 3) + ( timeRemaining <= 0 ? 0 : 3) + extrinsicCauses; }
	
	
	/// <summary>
	/// A timer above 200 gives 3 outright; otherwise the total is capped at 2, e.g. permanent plus
	/// two items gives 2.
	/// </summary>
	public override int Total_Speed()
		{ return ( timeRemaining <= 200 ? Mathf.Min(2, Total()) : 3); }
	
	
	public override bool RelevantTotal()
		{ return intrinsic == Intrinsic.Speed || intrinsic == Intrinsic.Burden || intrinsic == Intrinsic.FoodConsumption || intrinsic == Intrinsic.Protection || intrinsic == Intrinsic.Stealth; }
	
	
	public override float TimeRemaining()
		{ return timeRemaining; }
	
	
	public override bool Intrinsically()
		{ return intrinsically; }
	
	
	public override bool Extrinsically()
		{ return (extrinsicCauses>0); }
	
	
	public override void AddTime( float t ) {
		if (t<0) { TimePasses(-t); return; }
		// For magnitude intrinsics only a running timer counts as already on, so a timed boost on
		// top of a permanent one still reports a gain. A negative amount is handled as time
		// passing.
		bool wasOn =  On() && (!RelevantTotal() || timeRemaining>0);
		timeRemaining +=t;
		if (!wasOn)
			creature.GainedIntrinsic( intrinsic, Change.Time );
	}
	
	
	public override void AddTime( float t, Item it ) {
		if (t<0) { TimePasses(-t); return; }
		bool wasOn =  On() && (!RelevantTotal() || timeRemaining>0);
		timeRemaining +=t;
		if (!wasOn)
			creature.GainedIntrinsic( intrinsic, it, Change.Time );
	}
	
	
	/// <summary>
	/// Goes through AddTime so a gain is reported, e.g. 5 left with a minimum of 20 adds 15;
	/// SetMaximumTime below trims without reporting.
	/// </summary>
	public override void SetMinimumTime( float m ) {
		if (timeRemaining<m)
			AddTime(m-timeRemaining);
	}
	
	
	public override void SetMaximumTime( float m ) {
		if (timeRemaining>m)
			timeRemaining = m;
	}
	
	
	public override void TimePasses( float t ) {
		if (timeRemaining>0) {
			timeRemaining -= t;
			if (timeRemaining<0) timeRemaining = 0; // We want this to be zero, not 0.3 or 0.5 or something
			// Loss is reported when nothing keeps the intrinsic on, or when a magnitude
			// intrinsic's timer has just run out even if other sources remain.
			if (Off() || (RelevantTotal() && timeRemaining==0)) creature.LostIntrinsic( intrinsic, Change.Time );
		}
	}
	
	
	public override void AddCause( Item it ) {
		bool wasOn =  On();
		++extrinsicCauses;
		// Magnitude intrinsics report every added item, since each one raises the total.
		if ((!wasOn && On()) || RelevantTotal()) creature.GainedIntrinsic( intrinsic, it, Change.Cause );
	}
	
	
	public override void RemoveCause( Item it ) {
		// A cause is removed only while one is counted, which keeps the count from going below
		// zero.
		if (extrinsicCauses>0) {
			--extrinsicCauses;
			if (Off() || RelevantTotal()) creature.LostIntrinsic( intrinsic, it, Change.Cause );
		}
	}
	
	
	
	public override void Set( bool i ) {
		bool wasOn = On();
		Change c = Change.Set;
		// Turning off an effect held only by its timer also clears the timer, and the change is
		// reported as Time. When the permanent flag was set the timer is kept, so the intrinsic
		// can stay on.
		if (!i && timeRemaining>0 && !intrinsically) { c = Change.Time; timeRemaining = 0; }
		intrinsically = i;
		if (On()) { if (!wasOn) creature.GainedIntrinsic( intrinsic, c ); }
		else  { if (wasOn) creature.LostIntrinsic( intrinsic, c ); }
	}
	
	
	public override void Set( bool i, Item cause ) {
		bool wasOn = On();
		Change c = Change.Set;
		if (!i && timeRemaining>0 && !intrinsically) { c = Change.Time; timeRemaining = 0; }
		intrinsically = i;
		if (On()) { if (!wasOn) creature.GainedIntrinsic( intrinsic, cause, c ); }
		else  { if (wasOn) creature.LostIntrinsic( intrinsic, cause, c ); }
	}
	
	
	/// <summary>
	/// Reports nothing; false also clears the timer whatever the permanent flag was.
	/// </summary>
	public override void SetSilently( bool i ) {
		intrinsically = i;
		if (!i) timeRemaining = 0;
	}
	
	
	/// <summary>
	/// Reports only a switch between on and off, even for magnitude intrinsics.
	/// </summary>
	public override void SetExtrinsicCauses( int i ) {
		bool wasOn = On();
		extrinsicCauses = i;
		if (On()) { if (!wasOn) creature.GainedIntrinsic( intrinsic, Change.Cause ); }
		else  { if (wasOn) creature.LostIntrinsic( intrinsic, Change.Cause ); }
	}
	
	
	public override void SetExtrinsicCausesSilently( int i ) {
		extrinsicCauses = i;
	}
	
	
	public override int CountExtrinsicCauses() { return extrinsicCauses; }
	
	
	
	public override string ToString() {
		return intrinsic+":"+intrinsically+"+"+extrinsicCauses+"@"+timeRemaining+"s";
	}
	
	
	public override void SerializeTo( TextTree t) {
		t.Add("intrinsically", intrinsically);
		t.Add("extrinsicCauses", extrinsicCauses );
		t.Add("timeRemaining", timeRemaining );
	}
	
	
	public override void Deserialize( TextTree t) {
		intrinsically = t.GetBoolean("intrinsically");
		extrinsicCauses = t.GetInt("extrinsicCauses");
		timeRemaining = t.GetFloat("timeRemaining");
		if (On()) creature.AddIntrinsicVisual(intrinsic);
	}
	
	
	
	[System.Serializable] public enum Change : int { None, Time, Cause, Set }
	
	
}
