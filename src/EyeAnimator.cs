/*
 * Every frame the eye is turned by a wandering rotation built from simplex noise over creature
 * time and the eye's position. When the creature has an attack target, that rotation is blended
 * toward looking at it by the stare ratio. A dead creature leaves the eye as it is.
 */
using UnityEngine;

/// iris controller which should move around at all times, and is also able to target controlAttackTarget if it is set.
[System.Serializable]
public class EyeAnimator : MonoBehaviour {
	public float stare;            // how strongly it targets the attackable as a ratio 0..1. If you leave at 1, the eye will just stare at the target.

	public float wanderSpeed=0.1f;       // how quickly it moves around by itself
	public float wanderSpeedMoving=0.1f;
	public float upDownWander=60;  // how far it looks up and down.

	private Creature creature;

	public virtual void Awake () {
		// Searches this object and its parents, so the eye may sit anywhere under the creature.
		creature = Util.GetComponentInParent(this.transform, typeof(Creature)) as Creature;
		if (!creature) Debug.LogError("Eye has no Creature (including parents)", this);
	}

	public virtual void Update () {
		if (creature.IsDead())
			return;
		double t = creature.time*wanderSpeed;
		// With upDownWander 60, squash is about 3.33, so the up-down noise is sampled at a finer
		// scale and a faster rate than the sideways noise.
		float squash=200/upDownWander; // Down is smaller number
			// Sideways turn is noise times 100 plus 180 degrees about up. The added 1234 shifts
			// the second sample's time so pitch does not follow yaw.
			Quaternion wander = Quaternion.AngleAxis( SimplexNoise.Noise(this.transform.position*wanderSpeedMoving, t)*100+180, Vector3.up)
						* Quaternion.AngleAxis( SimplexNoise.Noise(this.transform.position*wanderSpeedMoving*squash, t*squash+1234)*upDownWander, Vector3.right);
			if (creature.controlAttackTarget) {
				Quaternion stareQ = Quaternion.LookRotation(creature.controlAttackTarget.transform.position-this.transform.position);
				this.transform.rotation = Quaternion.Slerp(wander, stareQ, stare);
			} else {
				this.transform.rotation = wander;
			}
	}
}
