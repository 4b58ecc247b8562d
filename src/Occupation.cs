using System;
using UnityEngine;

/// <summary>
/// A long action of the player (eating, reading, changing gear) done a step per frame until it
/// finishes or is interrupted; shown under its cancel dialog as the message extra.
/// </summary>
public class Occupation : MessageExtra
{
	public bool stopped;
	string label;
	Func<string> describe;
	Func<Creature, bool> step;
	Action<string> onInterrupt;

	public Occupation(string label, Func<string> describe, Func<Creature, bool> step, Action<string> onInterrupt = null)
	{
		this.label = label;
		this.describe = describe;
		this.step = step;
		this.onInterrupt = onInterrupt;
	}

	public virtual string Label() { return label; }
	public virtual string Description() { return describe(); }

	public virtual void Interrupt(string reason)
	{
		stopped = true;
		if (onInterrupt != null) onInterrupt(reason);
	}

	/// <summary>
	/// Does one step for c; false when there is nothing left to do.
	/// </summary>
	public virtual bool Step(Creature c) { return !stopped && step(c); }

	public virtual void DoGUI() { GUILayout.Label(Description(), WI.labelCenterWrapStyle); }
}
