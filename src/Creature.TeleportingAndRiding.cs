using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Teleporting, riding, being stuck, facing and the ground and threat checks of movement.
/// </summary>
public partial class Creature : MonoBehaviour, SimpleIndexable
{
	bool threatening;

	// --- teleport ---

	bool TeleportBlocked()
	{
		var r = CurrentRoom();
		return r && r.teleportPrevention != TeleportPrevention.None;
	}

	/// <summary>
	/// Moves the creature to a floor spot and plays the teleport visual. The player leaves the old
	/// room here; the visual then enters the new one.
	/// </summary>
	bool Relocate(Room room, Vector3 pos, bool suspendOrigin)
	{
		if (!room) return false;
		var origin = HotSpot();
		pos.x = Mathf.Clamp(pos.x, room.x + 0.5f, room.x + room.width - 0.5f);
		pos.y = room.FloorY();
		pos.z = fixedZ;
		if (mount) Mount(null);
		Unstick();
		UnstickFromAll();
		if (!IsPlayer()) Dungeon.instance.RemoveCreatureAt(transform.position, this);
		transform.position = pos;
		verticalSpeed = 0;
		if (IsPlayer())
		{
			Player.freezeCamera = true;
			var old = currentRoom;
			var changedSect = !old || !MapLayer.SameSection(old, room);
			if (old && old != room) old.PlayerExit();
			currentRoom = room;
			if (old != room) Player.OnRoomChange(old, room);
			if (changedSect) Player.OnChangeSection();
		}
		else
		{
			currentRoom = room;
			Dungeon.instance.SetCreatureAt(pos, this);
		}
		if (rider) rider.DoRiding(0);
		StartCoroutine(TeleportVisual(origin, suspendOrigin));
		return true;
	}

	public virtual bool TeleportTo(Vector3 pos)
	{
		if (TeleportBlocked()) return false;
		return Relocate(Dungeon.instance.RoomAt(pos), pos, true);
	}

	public virtual bool TeleportTo(Room room)
	{
		if (!room || TeleportBlocked() || room.teleportPrevention == TeleportPrevention.This) return false;
		return Relocate(room, room.Center(), true);
	}

	/// <summary>
	/// The player with teleport control chooses where to go; otherwise a random spot of the room.
	/// </summary>
	public virtual void Teleport()
	{
		if (IsPlayer() && teleportControl.On()) Player.instance.StartCoroutine("DoChooseTeleport");
		else TeleportTo(CurrentRoom().Center() + new Vector3((float)(rnd.NextDouble() - 0.5) * CurrentRoom().width, 0, 0));
	}

	/// <summary>
	/// Teleports to the best scoring room within a few connections; a score of 0 or less never wins.
	/// </summary>
	public virtual bool TeleportTo(Func<Room, float> score)
	{
		if (TeleportBlocked()) return false;
		Room best = null;
		float bestScore = 0;
		foreach (var r in NearbyRooms(CurrentRoom(), 12))
		{
			var s = score(r);
			if (s > bestScore) { bestScore = s; best = r; }
		}
		return best && Relocate(best, best.Center(), true);
	}

	/// <summary>
	/// Rooms reachable by paths and holes from start, nearest first, up to max rooms.
	/// </summary>
	static List<Room> NearbyRooms(Room start, int max)
	{
		var found = new List<Room>();
		if (!start) return found;
		found.Add(start);
		for (int i = 0; i < found.Count && found.Count < max; i++)
		{
			var r = found[i];
			var next = new List<Room>();
			if (r.HasPathLeft()) next.Add(r.PathLeft());
			if (r.HasPathRight()) next.Add(r.PathRight());
			foreach (var v in new[] { r.up, r.down })
				if (v != null) foreach (var c in v) { if (c == null) break; next.Add(c.room); }
			foreach (var n in next) if (n && !found.Contains(n)) found.Add(n);
		}
		return found;
	}

	/// <summary>
	/// How good a room is for the Darkness to hide the creature in: dark, and far from enemies.
	/// </summary>
	public virtual float DarkSafetyToMe(Room r)
	{
		if (r == CurrentRoom()) return 0;
		float s = r.IsLit() ? 1 : 3;
		foreach (var c in AllInRange(r.Center(), r.width, WillAttack)) s -= 1;
		return s;
	}

	public virtual bool TeleportForcedTo(Room room, bool suspendOrigin)
	{
		if (!room) return false;
		return Relocate(room, room.Center(), suspendOrigin);
	}

	public virtual void EndTeleport()
	{
		doingTeleportVisual = false;
		if (_animation) _animation.gameObject.SetActive(true);
		if (IsPlayer() && WI.activeVisualEffects > 0) WI.activeVisualEffects--;
	}

	/// <summary>
	/// A short controlled hop through the floor or ceiling to the room joined there.
	/// </summary>
	public virtual bool Jaunt(Vector2 direction)
	{
		var room = CurrentRoom();
		if (!room || direction.y == 0) return false;
		var links = direction.y > 0 ? room.up : room.down;
		if (links == null) return false;
		RoomVerticalConnection best = null;
		foreach (var c in links)
		{
			if (c == null) break;
			if (best == null || Mathf.Abs(c.holePos - transform.position.x) < Mathf.Abs(best.holePos - transform.position.x)) best = c;
		}
		if (best == null || !best.room) return false;
		if (best.room.teleportPrevention == TeleportPrevention.This) return false;
		return Relocate(best.room, new Vector3(best.holePos, 0, 0), false);
	}

	// --- riding ---

	public virtual bool CanRide(Creature c)
	{
		if (!c || c == this || c.IsDead() || c.rider || mount || rider) return false;
		if ((c.tame.On() || c.IsPlayer()) != (tame.On() || IsPlayer())) return false;
		return monsterType.CanRide(c.monsterType);
	}

	/// <summary>
	/// Climbs onto c, or with null gets down beside the mount.
	/// </summary>
	public virtual void Mount(Creature c)
	{
		if (mount)
		{
			var m = mount;
			m.rider = null;
			mount = null;
			var p = m.transform.position + new Vector3(m.IsFacingLeft() ? 0.6f : -0.6f, 0, 0);
			p.z = fixedZ;
			transform.position = p;
			if (IsPlayer()) WI.DoQuickMessage("You get off " + m.LabelThe() + ".");
			else if (Dungeon.instance) Dungeon.instance.SetCreatureAt(p, this);
		}
		if (!c) return;
		mount = c;
		c.rider = this;
		if (!IsPlayer()) Dungeon.instance.RemoveCreatureAt(transform.position, this);
		DoRiding(0);
		if (IsPlayer()) WI.DoQuickMessage("You ride " + c.LabelThe() + ".");
	}

	/// <summary>
	/// Keeps the rider in the saddle and in step with the mount; a rider of a dead mount falls off.
	/// </summary>
	public virtual void DoRiding(float deltaT)
	{
		if (!mount) return;
		if (mount.IsDead() || !mount.gameObject.activeInHierarchy)
		{
			Mount(null);
			return;
		}
		var seat = mount.saddle ? mount.saddle.position : mount.transform.position + new Vector3(0, mount.monsterType.ySize * mount.riderHeightAdjust, 0);
		transform.position = seat;
		faceDirection = mount.faceDirection;
		if (faceDirection != Vector3.zero) transform.rotation = Quaternion.LookRotation(new Vector3(faceDirection.x, 0, faceDirection.z) == Vector3.zero ? transform.forward : new Vector3(faceDirection.x, 0, faceDirection.z));
		if (_animation && !string.IsNullOrEmpty(mountAnim) && _animation[mountAnim]) CrossFadeAnimation(mountAnim);
		if (!IsPlayer() && tame.Off())
		{
			if (targetCreature) mount.targetCreature = targetCreature;
			if (time < mount.time) time = mount.time;
		}
	}

	// --- sticking ---

	public virtual bool Stuck()
	{
		if (stuckTo && (stuckTo.IsDead() || !stuckTo.gameObject.activeInHierarchy || (stickReleaseTime > 0 && time > stickReleaseTime))) Unstick();
		if (stuckTo) return true;
		if (stickers != null) foreach (var s in stickers) if (s && s.IsAlive() && s.stuckTo == this) return true;
		return false;
	}

	public virtual void Unstick()
	{
		if (!stuckTo) return;
		var from = stuckTo;
		if (from.stickers != null) from.stickers = Array.FindAll(from.stickers, s => s != this);
		stuckTo = null;
		gaveStuckMessage = false;
		if (Player.CanSee(this) && !string.IsNullOrEmpty(stickReleaseVerb)) WI.DoQuickMessage(I() + " " + PluralVerb(stickReleaseVerb) + " " + from.Me() + ".");
	}

	public virtual void UnstickFromAll()
	{
		Unstick();
		if (stickers == null) return;
		foreach (var s in stickers) if (s && s.stuckTo == this) { s.stuckTo = null; s.gaveStuckMessage = false; }
		stickers = new Creature[0];
	}

	public virtual bool IsStuckTo(Creature c)
	{
		return c && (stuckTo == c || c.stuckTo == this);
	}

	/// <summary>
	/// Tells the player what holds him: always when he tried to move, otherwise once.
	/// </summary>
	public virtual void GiveStuckMessage(bool tried)
	{
		if (!IsPlayer() || (!tried && gaveStuckMessage)) return;
		gaveStuckMessage = true;
		Creature holder = stuckTo;
		if (!holder && stickers != null) foreach (var s in stickers) if (s && s.stuckTo == this) { holder = s; break; }
		WI.DoQuickMessage(holder ? "You are " + (string.IsNullOrEmpty(stuckVerb) ? "stuck to" : stuckVerb) + " " + holder.Me() + "!" : "You are stuck!");
	}

	/// <summary>
	/// The creature whose body this one is inside of, if any.
	/// </summary>
	public virtual Creature Engulfer()
	{
		return stuckTo && (stuckTo.monsterType.race == Race.Vortex || stuckTo.monsterType.race == Race.Amoeboid) ? stuckTo : null;
	}

	/// <summary>
	/// A creature fleeing into a wall gives up fleeing.
	/// </summary>
	public virtual void FleeNoFurther()
	{
		if (flee.On() && !flee.Intrinsically() && !flee.Extrinsically()) flee.Set(false);
	}

	// --- ground, jumping, facing ---

	public virtual bool IsGrounded()
	{
		if (IsPlayer() && controller) return (collisionFlags & CollisionFlags.Below) != 0;
		var r = CurrentRoom();
		return standingOnObject || (r && transform.position.y <= r.FloorY() + 0.02f);
	}

	public virtual bool IsGroundedWithTimeout() { return IsGrounded() || Time.time < lastGroundedTime + groundedTimeout; }
	public virtual bool IsJumping() { return jumpInProgress || _characterState == CharacterState.Jumping; }
	public virtual bool IsClimbing() { return _characterState == CharacterState.Climbing; }

	/// <summary>
	/// Run speed needed to take off, as a fraction of walkSpeed; acrobatics lets the player take off slower.
	/// </summary>
	public virtual float JumpSpeedMin() { return IsPlayer() ? 1 - 0.1f * Player.acrobatics.Value() : 1; }

	/// <summary>
	/// Throws the creature along v for half a second; input is ignored meanwhile.
	/// </summary>
	public virtual void Propel(Vector3 v)
	{
		if (v == Vector3.zero || mount) return;
		moveDirection = new Vector3(v.x, 0, v.z).normalized;
		moveSpeed = new Vector3(v.x, 0, v.z).magnitude * 2;
		if (v.y > 0) verticalSpeed = v.y;
		propel = 0.5f;
		attacking = false;
	}

	public virtual void FaceDirection(Vector3 d)
	{
		d.y = 0;
		if (d == Vector3.zero) return;
		faceDirection = d.normalized;
		faceDirectionTarget = Vector3.zero;
		transform.localRotation = Quaternion.LookRotation(faceDirection);
	}

	/// <summary>
	/// Turns toward d over the following frames.
	/// </summary>
	public virtual void FaceDirectionAnimated(Vector3 d)
	{
		if (d == Vector3.zero || rotateSpeed <= 0) return;
		faceDirectionTarget = d.normalized;
	}

	public virtual bool IsFacing(Vector3 pos) { return (pos.x - transform.position.x) * faceDirection.x >= 0; }
	public virtual bool IsFacingLeft() { return faceDirection.x < 0; }

	/// <summary>
	/// Holds every playing clip still while the creature waits for the player's time to catch up.
	/// </summary>
	public virtual void FreezeActiveAnimation()
	{
		if (!_animation) return;
		foreach (AnimationState s in _animation) if (s.enabled) s.speed = 0;
	}

	/// <summary>
	/// The strip this hostile creature can strike in; when it first covers a player who can see
	/// it, the player's resting or long action is interrupted.
	/// </summary>
	public virtual void UpdateThreatRect()
	{
		var hostile = hp > 0 && alert.On() && Player.creature && WillAttack(Player.creature);
		if (!hostile) { threatening = false; return; }
		var reach = AttackRange(Player.creature) + 3;
		threatRect = new Rect(transform.position.x - reach, transform.position.y - reach, reach * 2, reach * 2 + monsterType.ySize);
		var p = Player.creature.transform.position;
		var now = threatRect.Contains(new Vector2(p.x, p.y)) && Player.CanSee(this);
		if (now && !threatening) Player.Interrupt(LabelA());
		threatening = now;
	}

	[NonSerialized] public Rect threatRect;

	/// <summary>
	/// A door of the creature's room within two units, nearest first.
	/// </summary>
	public virtual Door NearbyDoor()
	{
		var r = CurrentRoom();
		if (!r) return null;
		Door best = null;
		foreach (var d in new[] { r.DoorLeft(), r.DoorRight() })
			if (d && Mathf.Abs(d.transform.position.x - transform.position.x) < 2 && (!best || Mathf.Abs(d.transform.position.x - transform.position.x) < Mathf.Abs(best.transform.position.x - transform.position.x))) best = d;
		return best;
	}
}
