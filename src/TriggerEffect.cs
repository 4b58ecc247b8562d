/*
 * Tracks which creatures are inside a trigger volume and plays one effect on entry and another on
 * exit. Physics trigger events from the player are handled one frame later. The parent Room can
 * also call CheckCreature, which tests a creature against the collider bounds captured at Start.
 * Effect prefabs are instantiated once in Awake and reused for every activation, and no effects
 * play while Dungeon.loadingGame is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class TriggerEffect : MonoBehaviour
{
	public GameObject onEnterEffect;
	public GameObject onExitEffect;
	
	public bool onlyIfPlayerSeesOrEntered = true;
	
	private Bounds bounds;
	private Room room;
	
	/// <summary>
	/// A slot emptied on exit is set to null and reused by the next entry, so the array grows only
	/// when no slot is free. For example, [A, null] plus B gives [A, B], and C then appends to give
	/// [A, B, C].
	/// </summary>
	private Creature[] inside = new Creature[0];
		
	public virtual void Awake()
	{
		// Replaces the prefab reference with a scene instance, so Activate receives that same
		// object every time.
		if(onEnterEffect)
			onEnterEffect = (GameObject)Instantiate(onEnterEffect);
			
		if(onExitEffect)
			onExitEffect = (GameObject)Instantiate(onExitEffect);
	}


	public virtual void Start()
	{
		room = (Room)GetComponentInParent(typeof(Room));
		
		Collider c = (Collider)GetComponent(typeof(Collider));
		
		// Registers with the room only when both a parent Room and a collider exist; otherwise
		// bounds keeps its default value.
		if(room && c)
		{
			bounds = c.bounds;
			room.AddTrigger(this);
		}
	}
	
	public virtual void OnDestroy()
	{
		// The room is fetched again here, so unregistering still works when Start never assigned
		// it.
		room = (Room)GetComponentInParent(typeof(Room));
		if(room)
			room.RemoveTrigger(this);
	}
		
	public virtual void TriggerEnter(Creature c)
	{
		int i = System.Array.IndexOf(inside,c);
		
		// A second entry by a creature already inside is ignored, so onEnterEffect plays once per
		// stay.
		if(i >= 0)
			return;
		
		// check open slots (in order)
		i = System.Array.IndexOf(inside,(Creature)null);
		if(i < 0)
			inside = (Creature[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Creature), inside, new Creature[] {c});
		else
			inside[i] = c;
					
		if(!Dungeon.loadingGame
				&& onEnterEffect) {
			
			new EffectInput(c).Activate(onEnterEffect);
		}
	}
	
	
	public virtual void TriggerExit(Creature c)
	{
		int i = System.Array.IndexOf(inside,c);
		
		// An exit by a creature not recorded inside is ignored, so onExitEffect plays only after a
		// matching entry.
		if(i < 0)
			return;
		
		inside[i] = null;
		
		if(!Dungeon.loadingGame
				&& onExitEffect) {
			
			new EffectInput(c).Activate(onExitEffect);
		}
	}
	
	
	public virtual bool Contains(Creature c)
	{
		int i = System.Array.IndexOf(inside,c);
		
		return (i >= 0);
	}

	
	public virtual IEnumerator OnTriggerEnter(Collider other)
	{
		Creature c = (Creature)other.GetComponent(typeof(Creature));
			
		// Only player creatures count, and their entry is applied one frame after the physics
		// event.
		if(c && c.IsPlayer()) {
			yield return null;
						
			TriggerEnter(c);
		}
	}
	
	public virtual IEnumerator OnTriggerExit(Collider other)
	{
		Creature c = (Creature)other.GetComponent(typeof(Creature));
			
		if(c && c.IsPlayer()) {
			yield return null;
			
			TriggerExit(c);
		}
	}
	
	public virtual void CheckCreature(Creature c)
	{
		// With this flag set, a creature that is off screen in a room never visited is skipped and
		// its inside state stays unchanged. This check needs room to have been set by Start.
		if(onlyIfPlayerSeesOrEntered
				&& !c.OnScreen()
				&& !room.EverVisited())
			return;
		
		float disp = c.DisplacementTo(bounds).sqrMagnitude;
		
		// A squared displacement of zero counts as inside. Any larger value calls TriggerExit,
		// which does nothing unless the creature was inside.
		if(disp <= 0)
			TriggerEnter(c);
		else
			TriggerExit(c);
	}
	
	public virtual void Main()
	{
	}
}
