/*
 * Each physics step binds every child capsule collider to one live creature within
 * maxTrackDistance, trying the player first. It then moves and sizes that capsule to the
 * creature's body. A binding persists in colliderCreatures until the creature dies or leaves
 * range, and capsules with no creature are disabled.
 */
using UnityEngine;

[System.Serializable]
public class ClothCreatureColliders : MonoBehaviour
{
	public float maxTrackDistance = 2;
	
	CapsuleCollider[] colliders;
	Creature[] colliderCreatures;
	Room room;
	
	public void Start()
	{
		colliders = GetComponentsInChildren<CapsuleCollider>(true);
		colliderCreatures = new Creature[colliders.Length];
		room = GetComponentInParent<Room>();
		if (!room) Debug.LogError("Must be in a Room", this);
	}
	
	public bool InterestingUnknownCreature(Creature c)
	{
		// A creature already held by any slot is rejected, so no two capsules track the same one.
		return System.Array.IndexOf(colliderCreatures, c) < 0 ? InterestingCreature(c) : false;
	}
	
	public bool InterestingCreature(Creature c)
	{
		return !c.IsDead() && c.DistanceTo(transform.position) <= maxTrackDistance;
	}
	
	public void FixedUpdate()
	{
		if (!Player.creature) return;
		
		for (int i = 0; i < colliders.Length; i++)
		{
			Creature creature = colliderCreatures[i];
			if (creature && !InterestingCreature(creature)) creature = null;
			if (!creature)
			{
				// use Player is possible for more predictable AI timing
				if (InterestingUnknownCreature(Player.creature))
					creature = Player.creature;
				else
					creature = room.CreatureNearest(transform.position, null, InterestingUnknownCreature);
				colliderCreatures[i] = creature;
			}
			if (creature)
			{
				var type = creature.monsterType;
				// The capsule centre sits half the creature's height above its position, and the
				// radius pads half the width by 10% plus 0.1, so xSize 1 gives 0.65.
				colliders[i].GetComponent<Rigidbody>().MovePosition(creature.transform.position + new Vector3(0, type.ySize/2));
				colliders[i].height = type.ySize;
				colliders[i].radius = type.xSize/2 * 1.1f + 0.1f;
				colliders[i].enabled = true;
			}
			else colliders[i].enabled = false;
		}
	}
}
