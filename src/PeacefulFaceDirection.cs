/*
 * Each frame after animation runs, a living, alert, peaceful creature that is not the player faces
 * one direction when the player's hot spot is within range and another when it is not. Its
 * peaceful idle animation is swapped to match the chosen case.
 */
using UnityEngine;

/// Peaceful creature that will just sit at its peace node until you get near it. Then the creature will turn around to face you.
[System.Serializable]
public class PeacefulFaceDirection : MonoBehaviour {
	public float range=6;
	public Vector3 inRangeDirection=new Vector3(0,0,-1);
	public Vector3 outRangeDirection=new Vector3(0,0,1);
	// Facing position when you're in range and you're NOT to the left or right (use for potions, etc.)
	// Facing position when you're outside the range of the peaceful node.
	public string inIdleAnimation="";
	public string outIdleAnimation="";
	public float leftRightExtra=.1f;
	// Root idle animations when you're in range and out of range.
	private Creature creature;
 
	public virtual void Awake () {
		creature = (Creature)GetComponent(typeof(Creature));
	}
 
	public virtual void LateUpdate () {
		if (creature && creature.alert.On() && !creature.IsPlayer() && Player.creature && creature.IsAlive() && creature.peace.On()) { // If you're near the creature, flip
			Vector3 playerPosition=Player.creature.HotSpot();
 
			// Empty names are filled once from the creature's current idle animation, so both
			// cases keep that animation unless set.
			if (string.IsNullOrEmpty(inIdleAnimation)) {
				inIdleAnimation=creature.idlePeacefulAnim;
				outIdleAnimation=creature.idlePeacefulAnim;
			}
			// Tilts the in-range facing toward the player's side. For example, a player to the
			// right with leftRightExtra 0.1 gives a facing of (0.1,0,-1).
			float extra = playerPosition.x>=creature.transform.position.x ? leftRightExtra:-leftRightExtra;
			Vector3 extraLeftRight = new Vector3(extra,0,0);
			// Compares squared lengths to avoid a square root. With range 6, the player is in
			// range while the squared distance is under 36.
			if ((playerPosition-this.transform.position).sqrMagnitude < range*range) {
				creature.FaceDirectionAnimated(inRangeDirection+extraLeftRight);
				creature.idlePeacefulAnim=inIdleAnimation;
			} else {
				creature.FaceDirectionAnimated(outRangeDirection);
				creature.idlePeacefulAnim=outIdleAnimation;
			}
		}
	}
}
