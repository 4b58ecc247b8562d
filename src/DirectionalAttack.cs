using UnityEngine;
using System;

/// <summary>
/// An effect aimed in a direction. As the aiming visualizer it shows the throwing pose, with power
/// growing with the distance aimed, and a line to the target.
/// </summary>
[Serializable]
public class DirectionalAttack : EffectFunctions
{
	public float range = 10;
	public LineRenderer line;

	public DirectionalAttack() { castStyle = CastSty.Direction; }

	/// <summary>
	/// The longer of this effect's range and the item's own attack range.
	/// </summary>
	public virtual float Range(Item it) { return it && it.type.weaponAttack != null && it.type.weaponAttack.range > range ? it.type.weaponAttack.range : range; }

	public virtual void VisualizeTarget(Creature c, int equipIndex, Item item, Vector3 target)
	{
		var from = c.HotSpot();
		var d = target - from;
		c.SetThrowAngle(Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg + 90, Mathf.Clamp01(d.magnitude / Range(item)), equipIndex);
		if (!line) return;
		line.gameObject.SetActive(true);
		line.SetVertexCount(2);
		line.SetPosition(0, from);
		line.SetPosition(1, target);
	}

	/// <summary>
	/// Aiming at oneself is a drop at the feet: straight down, no power.
	/// </summary>
	public virtual void VisualizeTargetSelf(Creature c, int equipIndex)
	{
		c.SetThrowAngle(0, 0, equipIndex);
		if (line) line.gameObject.SetActive(false);
	}

	/// <summary>
	/// A confirmed aim plays the release before the pose ends.
	/// </summary>
	public virtual void VisualizeOff(Creature c, int equipIndex, bool confirmed)
	{
		if (line) line.gameObject.SetActive(false);
		c.StartCoroutine(c.ClearThrowAngle(equipIndex, confirmed));
	}
}
