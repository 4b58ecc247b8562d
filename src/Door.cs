/*
 * Models a door between two rooms: its open, locked, broken and lockBroken state is saved to and
 * loaded from a TextTree, mirrored into flags on the RoomPositionInfo of each side, and shown by a
 * door object animated by the AnimateDoor coroutine. Visual parts are touched only while built is
 * true. SetBroken, SetMagicallyLocked and SetClosed build on SetOpen and SetLocked, so the rules
 * in those two govern every state change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class Door : MonoBehaviour
{
	/// <summary>
	/// Destroys each child GameObject and clears built, so later state changes skip the visuals.
	/// </summary>
	public virtual void Unbuild()
	{
		foreach (var t in this.transform)
			Destroy((t as Transform).gameObject);
		built = false;
	}

	/// <summary>
	/// When built, the visuals snap straight to the copied state with no animation.
	/// </summary>
	public virtual void CopyFrom(Door d)
	{
		isOpen = d.isOpen;
		locked = d.locked;
		broken = d.broken;
		lockBroken = d.lockBroken;
		openLeft = d.openLeft;
		positionInfoL = d.positionInfoL;
		positionInfoR = d.positionInfoR;
		if (built) {
			this.door.transform.localPosition = DoorPosition();
			this.door.transform.localRotation = DoorRotation();
			this.lockRenderer.enabled = locked;
			UpdatePositionInfo();
			this.door.GetComponent<Collider>().isTrigger = isOpen;
		}
	}

	/// <summary>
	/// Locked is checked first, so a door that is locked and open still reads "locked door".
	/// </summary>
	public virtual string Label()
	{
		if (locked) return("locked door");
		if (broken) return("broken door");
		if (isOpen) return("door");
		return("closed door");
	}

	/// <summary>
	/// openLeft is written only for an open door, and Deserialize reads it only in that case, so
	/// the two must stay in step.
	/// </summary>
	public virtual void SerializeTo(TextTree t)
	{
		t.Add("open", isOpen);
		t.Add("locked", locked);
		t.Add("broken", broken);
		t.Add("lockBroken", lockBroken);
		if (isOpen) t.Add("openLeft", openLeft);
	}

	public virtual void Deserialize(TextTree t)
	{
		isOpen = t.GetBoolean("open");
		locked = t.GetBoolean("locked");
		broken = t.GetBoolean("broken");
		lockBroken = t.GetBoolean("lockBroken");
		if (isOpen) openLeft = t.GetBoolean("openLeft");
		if (built) {
			this.door.transform.localPosition = DoorPosition();
			this.door.transform.localRotation = DoorRotation();
			this.lockRenderer.enabled = locked;
			UpdatePositionInfo();
			this.door.GetComponent<Collider>().isTrigger = isOpen;
		}
	}

	/// <summary>
	/// Both position infos must be set before these or CreatureBlockingClose are called.
	/// </summary>
	public virtual Room RoomLeft()
	{
		return(positionInfoL.room);
	}
	public virtual Room RoomRight()
	{
		return(positionInfoR.room);
	}

	public virtual void UpdatePositionInfo()
	{
		// Each side's flag is set while the door is closed and cleared when open; either side may
		// be null.
		if (positionInfoL != null) positionInfoL.SetFlag(16, !isOpen);
		if (positionInfoR != null) positionInfoR.SetFlag(8, !isOpen);
	}

	/// <summary>
	/// With a particle emitter the door object is removed and the door left open; without one it
	/// falls back to SetBroken.
	/// </summary>
	public virtual void SetDestroyed(Vector3 from)
	{
		if (this.destroyParticleEmitter) {
			SetLocked(false);
			isOpen = true;
			StopCoroutine("AnimateDoor");
			// Flips the sign of the emitter's x velocity when from lies right of the door.
			if (from.x > this.transform.position.x) {
				destroyParticleEmitter.worldVelocity =
				new Vector3( -destroyParticleEmitter.worldVelocity.x,
								destroyParticleEmitter.worldVelocity.y, destroyParticleEmitter.worldVelocity.z);
			}
			this.destroyParticleEmitter.emit = true;
			Destroy(this.door);
			// With door null, later SetOpen and PositionDoorImmediate calls do nothing.
			this.door = null;
			Player.creature.CurrentRoom().PlayerEnter();
			UpdatePositionInfo();
		}
		else
			SetBroken(true, from);
	}
	public virtual void SetBroken(bool yes, Vector3 from)
	{
		// A repeat call with the same value returns early.
		if (broken == yes) return;
		broken = yes;
		if (yes) {
			SetLocked(false);
			// SetOpen does nothing to a door already open, so it takes its broken pose here.
			if (isOpen && this.gameObject.activeInHierarchy) { StopCoroutine("AnimateDoor"); StartCoroutine("AnimateDoor"); }
			else if (isOpen) PositionDoorImmediate();
			SetOpen(true, from);
		}
		else
			SetMagicallyLocked();
	}

	/// <summary>
	/// Clears the damage flags but leaves isOpen; restarting AnimateDoor moves the door out of its
	/// broken pose.
	/// </summary>
	public virtual void Repair()
	{
		lockBroken = false;
		broken = false;
		StopCoroutine("AnimateDoor");
		StartCoroutine("AnimateDoor");
	}

	/// <summary>
	/// Closes first because SetLocked ignores an open door; if a creature blocks the close, the
	/// lock request is ignored too.
	/// </summary>
	public virtual void SetMagicallyLocked()
	{
		SetClosed();
		lockBroken = false;
		SetLocked(true);
	}

	public virtual void SetLocked(bool yes)
	{
		// The lock renderer is hidden but the locked field is left as it was.
		if (isOpen || lockBroken) {
			if (built) this.lockRenderer.enabled = false;
			// keep locked flag
		}
		else {
			this.locked = yes;
			if (built) this.lockRenderer.enabled = this.locked;
		}
	}

	/// <summary>
	/// First checks both rooms within Room.creatureMinDoorDistance of the door's x, then a 0.3
	/// radius just to the open side: a door at x=10 opened left checks 9.7 ± 0.3.
	/// </summary>
	public virtual Creature CreatureBlockingClose()
	{
		Creature c = positionInfoL.AnyCreatureAtX(this.transform.position.x, Room.creatureMinDoorDistance);
		if (!c)
			c = positionInfoR.AnyCreatureAtX(this.transform.position.x, Room.creatureMinDoorDistance);
		if (!c) {
			if (openLeft)
				c = positionInfoL.AnyCreatureAtX(this.transform.position.x-0.3f, 0.3f);
			else										// In case openLeft is wrong -- small radius, just can't close on a creature's head
				c = positionInfoR.AnyCreatureAtX(this.transform.position.x+0.3f, 0.3f);
		}
		return(c);
	}

	public virtual void SetClosed()
	{
		SetOpen(false, Vector3.zero);
	}
	/// <summary>
	/// Does nothing when already in the requested state or when the door object is gone; a close is
	/// refused while a creature blocks it.
	/// </summary>
	public virtual void SetOpen(bool yes, Vector3 from)
	{
		if (isOpen != yes && this.door) {
			if (!yes && CreatureBlockingClose())
				return;
			isOpen = yes;
			UpdatePositionInfo();
			if (built) this.door.GetComponent<Collider>().isTrigger = yes;
			// from to the right of the door gives openLeft true and a +90 degree swing; SetClosed
			// passes zero, harmless since closed rotation is identity.
			this.openLeft = from.x > this.transform.position.x;
			if (Player.CanHear(this))
				(yes ? Sound.openDoor : Sound.closeDoor).Play(this.transform.position);
			Player.creature.CurrentRoom().PlayerEnter();
			// Coroutines can't start on an inactive object, so it snaps straight to its pose.
			if (this.gameObject.activeInHierarchy) {
				StopCoroutine("AnimateDoor");
				StartCoroutine("AnimateDoor");
			}
			else
				PositionDoorImmediate();
		}
	}

	/// <summary>
	/// Tuning shared by every door: seconds per 90 degrees of swing, plus the broken pose's lift
	/// and tilt.
	/// </summary>
	[NonSerialized]
	public static float openTime = 0.5f;
	[NonSerialized]
	public static float breakTime = 0.25f;
	[NonSerialized]
	public static float brokenYOffset = 0.3f;
	[NonSerialized]
	public static float brokenXAngle = -10;

	public virtual IEnumerator AnimateDoor()
	{
		if (!built) yield break;
		Quaternion startRot = this.door.transform.localRotation;
		Quaternion targetRot = DoorRotation();
		Vector3 startPos = this.door.transform.localPosition, targetPos = DoorPosition();
		float startTime = Time.time;
		// Duration scales with angle: a 90-degree swing takes 0.5 s, or 0.25 s when broken; 45
		// degrees takes half that.
		float totalTime = (Quaternion.Angle(targetRot,startRot))/90 * (broken?breakTime:openTime);
		while (true) {
			yield return null;
			float f = (Time.time-startTime) / totalTime;
			this.door.transform.localPosition = Easing.InOutQuad(startPos, targetPos, f);
			// Broken doors ease out quartically; others ease in and out.
			this.door.transform.localRotation = Quaternion.Slerp(startRot, targetRot, broken? Easing.OutQuart(0,1,f) : Easing.InOutQuad(0,1,f));
			if (f >= 1) break;
		}
	}

	public virtual void OnDisable()
	{
		PositionDoorImmediate();
	}
	public virtual void PositionDoorImmediate()
	{
		if (!this.built || !this.door) return;
		this.door.transform.localPosition = DoorPosition();
		this.door.transform.localRotation = DoorRotation();
	}

	/// <summary>
	/// Open doors turn 90 degrees about y, sign set by openLeft, tilted by brokenXAngle when
	/// broken.
	/// </summary>
	Quaternion DoorRotation()
	{
		return(isOpen ? Quaternion.Euler(new Vector3(broken?brokenXAngle:0, openLeft?90:-90, 0)) : Quaternion.identity);
	}
	/// <summary>
	/// Keeps the current local z and lifts a broken door by brokenYOffset.
	/// </summary>
	Vector3 DoorPosition()
	{
		return(broken ? new Vector3(0,brokenYOffset,door.transform.localPosition.z) : new Vector3(0,0,door.transform.localPosition.z));
	}

	/// <summary>
	/// Runtime state, saved through SerializeTo and Deserialize instead of Unity serialization.
	/// </summary>
	[NonSerialized]
	public bool isOpen = false, locked = false, lockBroken = false, broken = false;
	/// <summary>
	/// Chooses the +90 degree swing; it shapes the pose only while open.
	/// </summary>
	bool openLeft;

	// Optional customization
	public bool built = false;
	public string keyType;
	public GameObject door;
	public Renderer lockRenderer;
	public ParticleEmitter destroyParticleEmitter;

	// Cached bookkeeping: links between rooms on either side of this door
	[NonSerialized]
	public RoomPositionInfo positionInfoL, positionInfoR;
}
