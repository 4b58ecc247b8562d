using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The up or down button of the mine lift. Stepping onto it switches it on; while on, the player's
/// lift routine runs each frame until it moves the cage or refuses and turns the button off. The
/// cage holds a creature that fits within cageHalfWidth of the lift's centre.
/// </summary>
public class LiftControl : MonoBehaviour
{
	public bool up;
	public GameObject lift;
	public static float cageHalfWidth = 2;
	[NonSerialized] public bool on;
	bool running;

	public virtual IEnumerator OnTriggerEnter(Collider other)
	{
		Creature c = other.GetComponent<Creature>();
		if (c && c.IsPlayer())
		{
			yield return null;
			on = true;
		}
	}

	public virtual void Update()
	{
		if (on && !running && Player.instance) StartCoroutine(Run());
	}

	IEnumerator Run()
	{
		running = true;
		yield return Player.instance.StartCoroutine_Auto(new Player.UseLiftGenerator(this, Player.instance).GetEnumerator());
		running = false;
	}

	public virtual void TurnOff()
	{
		on = false;
	}

	/// <summary>Partly in the cage, so the moving cage would cut through it.</summary>
	public virtual bool BlockingLift(Creature c)
	{
		Transform cage = Dungeon.instance.gnomishMines.lift;
		if (!cage || !c.IsAlive() || InLift(c)) return false;
		float half = c.monsterType != null ? c.monsterType.xSize / 2 : 0.25f;
		return Mathf.Abs(c.transform.position.x - cage.position.x) - half < cageHalfWidth;
	}

	public static bool InLift(Creature c)
	{
		Transform cage = Dungeon.instance.gnomishMines.lift;
		if (!cage) return false;
		Vector3 d = c.transform.position - cage.position;
		float half = c.monsterType != null ? c.monsterType.xSize / 2 : 0.25f;
		return Mathf.Abs(d.x) + half <= cageHalfWidth && d.y >= -0.5f && d.y <= 2;
	}
}
