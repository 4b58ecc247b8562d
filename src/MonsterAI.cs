/*
 * Drives a non-player creature. InitNewCreature rolls its starting alert, sleep and peace states.
 * Each frame, Update works out how much game time the creature may simulate and checks alertness
 * through CheckAlerted. It then picks a target (an item, a creature or a bare location) and writes
 * a movement vector into creature.control. The vector is either steered straight at a directly
 * connected target or taken from room.FindConnectedRoom, and reversed while fleeing. The creature
 * is then advanced in 0.1-second slices. Every method reads the creature cached by Awake, so Awake
 * must run before them.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class MonsterAI : MonoBehaviour
{
    /// <summary>
    /// Filled by Awake from the same GameObject. No method checks it for null before use.
    /// </summary>
    [NonSerialized]
    public Creature creature;

    private PeacefulFaceDirection peacefulFaceDirection;

    /// <summary>
    /// peacefulFaceDirection may be absent. The code only tests it before the face-out-of-screen turn.
    /// </summary>
    public virtual void Awake()
    {
        creature = GetComponent<Creature>();
        peacefulFaceDirection = GetComponent<PeacefulFaceDirection>();
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Assumes Awake has run and that CurrentRoom returns a room, since room.branch is read without
    /// a check.
    /// </summary>
    public virtual void InitNewCreature()
    {
        // Paired with PopSilence at the end. The method has no early return, so the pair stays
        // balanced unless a call in between throws.
        WI.PushSilence();
        var monsterType = creature.monsterType;
        var room = creature.CurrentRoom();
        // Fort Ludios rooms skip the roll, so the creature keeps whatever alert state it already
        // had.
        if (room.branch != Branch.FortLudios)
        {
            var alert = creature.alert;
            var nearLadder = room.HasLadderWithin(transform.position, 0.3f);
            // Standing within 0.3 of a ladder always alerts. Otherwise a roll above 0.8 (depth
            // under 5) or above 0.6 (deeper) does, which gives about a 20% or 40% chance.
            var alerted = nearLadder || creature.rnd.NextDouble() > ((room.depth < 5) ? 0.8f : 0.6f);
            alert.Set(alerted);
        }
        // Outside the debug switch, sleep needs all of these: not alert, no rider, a roll below
        // startSleepingRate, and sleepResistance off. With a rate of 0.3, a roll of 0.2 sleeps and
        // 0.5 does not.
        if (Dungeon.instance.debugAllSleep || (!creature.alert.On() && !creature.rider && !(monsterType.ai.startSleepingRate <= creature.rnd.NextDouble()) && creature.sleepResistance.Off()))
        {
            creature.sleep.Set(true);
            // An egg-laying sleeper that the player cannot see calls Reproduce once. If its type
            // is not its own youngest form, it calls it a second time and, on a coin flip, a
            // third, giving 1, 2 or 3 calls.
            if (creature.monsterType.reproduction == Sprog.Egg && !Player.CanSee(creature))
            {
                creature.Reproduce();
                if (!RuntimeServices.EqualityOperator(creature.monsterType.YoungestForm(), creature.monsterType))
                {
                    creature.Reproduce();
                    if (creature.rnd.Next(2) == 0) creature.Reproduce();
                }
            }
        }
        // Ruled-by-player types are always peaceful. Others are peaceful when the roll falls below
        // startPeacefulRate.
        if (monsterType.ai.startPeacefulRate > creature.rnd.NextDouble() || monsterType.RuledByPlayer())
        {
            // Only the z of the position changes, to 1.2; x and y stay as they are.
            if (!string.IsNullOrEmpty(monsterType.ai.hideAs))
            {
                Vector3 position = transform.position;
                position.z = 1.2f;
                transform.position = position;
            }
            creature.peace.Set(true);
            // A rider is made peaceful along with its mount.
            if (creature.rider) creature.rider.peace.Set(true);
        }
        // A zero vector means the type sets no starting facing.
        if (monsterType.ai.startFaceDirection != Vector3.zero) creature.FaceDirection(monsterType.ai.startFaceDirection);
        WI.PopSilence();
    }

    /// <summary>
    /// Returns true when the creature should act this frame. Sleepers return false and
    /// already-alert creatures return true. Otherwise the player can be noticed only when the rooms
    /// are visibly X-connected: by sight (CanSee plus facing the player) or by hearing (a
    /// 2-per-second roll). Both ranges shrink as the player's stealth rises.
    /// </summary>
    private bool CheckAlerted(float deltaT)
    {
        if (creature.sleep.On()) return false;
        if (creature.alert.On()) return true;
        if (creature.CurrentRoom().IsVisiblyXConnectedTo(Player.creature.CurrentRoom()))
        {
            var distance = creature.DistanceTo(Player.creature);
            // Stealth 0 gives hearing 10 and sight 30. Stealth 0.5 gives hearing 10/(1+5) ≈ 1.67
            // and sight 60/(2+5) ≈ 8.6.
            var hearRange = 10f / (1 + (20 * Player.creature.StealthRate() * Player.creature.StealthRate()));
            var sightRange = creature.CanSee(Player.creature) ? (60f / (2 + (10 * Player.creature.StealthRate()))) : 0;
            if ((!(distance > sightRange) && creature.IsFacing(Player.creature.transform.position)) || (!(distance > hearRange) && creature.rnd.PerSecond(2f, deltaT)))
            {
                creature.alert.Set(true);
                // Peaceful creatures and creatures with a rotateSpeed of 0 or less become alert
                // without turning. Others turn along x only, toward the player.
                if (creature.peace.Off() && !(creature.rotateSpeed <= 0)) creature.FaceDirectionAnimated(new Vector3(Player.creature.transform.position.x - transform.position.x, 0f, 0f));
                return true;
            }
        }
        // Reached only by awake creatures that are still not alert. An egg-layer with meat
        // reproduces at about 0.01 times per second, and each time it spends one meat.
        if (creature.monsterType.reproduction == Sprog.Egg && creature.meatCount > 0 && creature.rnd.PerSecond(0.01f, deltaT))
        {
            creature.Reproduce();
            creature.meatCount = creature.meatCount - 1;
        }
        return false;
    }

    /// <summary>
    /// Has an empty body, so the Log calls in Update produce nothing unless a subclass overrides
    /// it.
    /// </summary>
    public virtual void Log(string s)
    {
    }

    public virtual void Update()
    {
        // Does nothing until a player creature exists and this creature has started.
        if (!Player.creature || !creature.started) return;
        var room = creature.CurrentRoom();
        if (!room)
        {
            // A creature with no room is destroyed. The error log is written only inside the
            // editor.
            if (Application.isEditor) Debug.LogError("No Room", gameObject);
            creature.DestroyGameObject();
        }
        else
        {
            // Dead creatures in a suspended room rot away and stop here. Dead creatures in an
            // active room go on to the time and regeneration handling below.
            if (creature.IsDead())
            {
                if (room.suspended)
                {
                    creature.CorpseRotAway();
                    return;
                }
            }
            else if (room.suspended)
            {
                // Living creatures in a suspended room catch up their time and register with it. A
                // mounted creature is not registered itself, while a rider is registered in the
                // rider's own room. The frame then ends.
                creature.CatchUpTime();
                if (!creature.mount) room.AddSuspendedObject(creature);
                if (creature.rider) creature.rider.CurrentRoom().AddSuspendedObject(creature.rider);
                return;
            }

            float deltaT = 0;
            // Attacking, jumping or propelled creatures, and creatures whose time is negative,
            // take the full frame time. Otherwise time passes only while the player's clock is
            // ahead, and deltaT stays 0 when it is not.
            if (creature.attacking || creature.IsJumping() || creature.propel != 0) deltaT = Time.deltaTime;
            else if (creature.time < 0) deltaT = Time.deltaTime;
            else if (!(Player.creature.time <= creature.time))
            {
                // The step is at least one frame and at most 1.5 frames, capped by the lag. With a
                // frame of 0.02: a lag of 0.5 gives max(0.02, min(0.03, 0.5)) = 0.03, and a lag of
                // 0.01 gives max(0.02, 0.01) = 0.02.
                deltaT = Mathf.Max(Time.deltaTime, Mathf.Min(Time.deltaTime * 1.5f, (float)(Player.creature.time - creature.time)));
                creature.ClearZapAngle(-1);
            }
            var rider = creature.rider;
            // Captured before the AI runs, because the AI can mount a creature or change the
            // rider, and the riding step at the end must use the state at the start of the frame.
            var playerRiding = rider && rider.IsPlayer();
            if (creature.mount) creature.DoRiding(deltaT);
            creature.UpdateThreatRect();
            if (creature.logger != null) creature.logger.ClearLog();
            // With hp at 0 or below, the creature is stopped. It returns when no time passes or
            // when CheckRegeneration returns true, and otherwise still reaches the rider handling
            // and Proceed.
            if (creature.hp <= 0)
            {
                creature.control = Vector2.zero;
                if (deltaT <= 0 || creature.CheckRegeneration(deltaT)) return;
            }
            else if (!creature.attacking && creature.propel == 0)
            {
                // A deltaT of 0 means the creature is waiting for the player's clock, so its
                // animation is frozen.
                if (deltaT <= 0)
                {
                    creature.FreezeActiveAnimation();
                }
                else if (creature.monsterType.riderRequirement == RiderRequirement.InactiveWithout &&
                         (!creature.rider || creature.rider.Immobilized()))
                {
                    // A type that is inactive without a rider drops both targets and stands still
                    // while it has no rider or its rider is immobilized.
                    creature.targetCreature = null;
                    creature.targetItem = null;
                    creature.control = Vector2.zero;
                }
                else if (CheckAlerted(deltaT))
                {
                    // Peaceful creatures with no target face the player.
                    creature.faceEnemy = creature.targetCreature;
                    if (!creature.faceEnemy && creature.peace.On()) creature.faceEnemy = Player.creature;
                    if (creature.attacking || creature.frozen.On() || creature.paralysis.On() || creature.IsJumping() ||
                        creature.propel != 0)
                        creature.control = Vector2.zero;
                    else
                    {
                        // Tops up peace by 3 seconds whenever less than 2 remain, so a
                        // ruled-by-player creature's peace never runs out while it is acting here.
                        if (creature.peace.TimeRemaining() < 2 && creature.monsterType.RuledByPlayer()) creature.peace.AddTime(3.0f);
                        // Everything after this reads targetItem, targetCreature and
                        // targetLocation as they stand once this call returns.
                        creature.DoBasicIntelligence(deltaT);
                        var position = transform.position;
                        var canClimb = creature.climbSpeed != 0 || creature.Flying();
                        // targetRoom stays null unless a target below supplies one. The local
                        // targetLocation starts as the stored location and is replaced by the
                        // target's position.
                        Room targetRoom = null;
                        var targetLocation = creature.targetLocation;
                        var targetJumping = false;
                        var followingFriend = false;
                        // An item target takes priority over a creature target, and a creature
                        // target over a bare location.
                        if (creature.targetItem)
                        {
                            // A held item is sought in its owner's room.
                            if (creature.targetItem.owner) targetRoom = creature.targetItem.owner.CurrentRoom();
                            else targetRoom = creature.targetItem.CurrentRoom();
                            if (creature.monsterType.ai.stayInRoom && targetRoom != room)
                            {
                                // A stay-in-room creature whose item is elsewhere falls back to
                                // the room of its stored location and drops both its item and
                                // creature targets.
                                targetRoom = Dungeon.instance.RoomAt(creature.targetLocation);
                                creature.targetItem = null;
                                if (creature.targetCreature)
                                    if (Dungeon.instance.debugCreatureTargeting)
                                        Debug.Log(
                                            RuntimeServices.op_Addition(creature.LabelThe(),
                                                " fallback to nothing to stay in room."), this);
                                creature.targetCreature = null;
                            }
                            else
                            {
                                // A loose item is sought at its position. A held item is sought at
                                // its owner's HotSpot, and the owner becomes the creature target
                                // unless the owner is this creature.
                                if (!creature.targetItem.owner) targetLocation = creature.targetItem.transform.position;
                                else
                                {
                                    targetLocation = creature.targetItem.owner.HotSpot();
                                    if (creature.targetItem.owner == creature) creature.targetItem = null;
                                    else
                                    {
                                        creature.targetCreature = creature.targetItem.owner;
                                        if (Dungeon.instance.debugCreatureTargeting)
                                            Debug.Log(
                                                RuntimeServices.op_Addition(
                                                    RuntimeServices.op_Addition(
                                                        RuntimeServices.op_Addition(creature.LabelThe(), " targets "),
                                                        creature.targetCreature.LabelThe()), " to get item."), this);
                                    }
                                }
                            }
                        }
                        else if (creature.targetCreature)
                        {
                            targetRoom = creature.targetCreature.CurrentRoom();
                            if (creature.monsterType.ai.stayInRoom && targetRoom != room)
                            {
                                // A stay-in-room creature whose target creature has left the room
                                // falls back to its stored location.
                                targetRoom = Dungeon.instance.RoomAt(creature.targetLocation);
                                if (Dungeon.instance.debugCreatureTargeting)
                                    Debug.Log(RuntimeServices.op_Addition(creature.LabelThe(), " stays in room."),
                                        this);
                                creature.targetCreature = null;
                            }
                            else
                            {
                                targetLocation = creature.targetCreature.transform.position;
                                // Friends are not approached exactly. The x offset is twice a
                                // noise value of the creature's time. A y offset (noise × 1.5 + 1)
                                // is added only when gravity is below 1. followingFriend later
                                // keeps the creature moving even inside stopRange.
                                if (creature.IsMyFriend(creature.targetCreature))
                                {
                                    followingFriend = true;
                                    targetLocation += new Vector3(
                                        SimplexNoise.Noise(0.345f, (float)creature.time) * 2,
                                        creature.gravity >= 1 ? 0 : SimplexNoise.Noise(0.123f, (float)creature.time) * 1.5f + 1,
                                        0.0f);
                                }

                                // A jumping target suppresses the height-based flee check below.
                                targetJumping = creature.targetCreature.IsJumping();
                            }
                        }
                        else if (creature.targetLocation != Vector3.zero)
                            targetRoom = Dungeon.instance.RoomAt(creature.targetLocation);
                        var xDistance = Mathf.Abs(targetLocation.x - position.x);
                        // A zero location means there is no target. A location that maps to no
                        // room is logged as unreachable, and the creature stops in both cases.
                        if (targetLocation == Vector3.zero || !targetRoom)
                        {
                            if (!targetRoom && creature.targetLocation != Vector3.zero)
                                Log("Cannot reach " + creature.targetLocation);
                            creature.control = Vector2.zero;
                        }
                        else if ((!(xDistance >= 0.2f) && creature.climbZone)
                                     ? (int)creature.monsterType.doorBypassType < ((!creature.tame.On()) ? 1 : 2) ? targetRoom.IsDirectlyVisiblyConnectedTo(room)
                                     : targetRoom.IsDirectlyConnectedTo(room)
                                     : (int)creature.monsterType.doorBypassType < ((!creature.tame.On()) ? 1 : 2) ? targetRoom.IsDirectlyVisiblyXConnectedTo(room)
                                     : targetRoom.IsDirectlyXConnectedTo(room))
                        {
                            var fleeing = creature.flee.On();
                            var distance = 0f;
                            var castSpell = false;
                            // Ground-bound, untamed creatures that are not already fleeing start
                            // to flee when the target is out of reach. Without that, they would
                            // stand under a target they cannot reach.
                            if (!fleeing && !canClimb && !targetJumping && !creature.tame.On())
                            {
                                float yDistance = targetLocation.y - position.y;
                                // Flees if the target is above by more than 1.25 × ySize but less
                                // than 10, within 20 across, or if it is below by more than 0.1
                                // within 5 across. A jumper never flees from a target below. With
                                // a ySize of 1, a target 2 up and 5 across triggers it.
                                if (!(!(yDistance >= 0) && creature.canJump) &&
                                    ((!(xDistance >= 20) && !(yDistance >= 10f) && yDistance > creature.monsterType.ySize * 1.25f) ||
                                     (!(yDistance >= -0.1f) && !(xDistance >= 5))))
                                {
                                    WI.PushSilence();
                                    // The flee lasts 2 to 4 seconds.
                                    creature.flee.AddTime((float)((creature.rnd.NextDouble() * 2) + 2));
                                    WI.PopSilence();
                                    fleeing = true;
                                }
                            }

                            // A fleeing creature that is not after a loose item gets a distance of
                            // 99.9, so the distance test further down keeps it moving, and it
                            // stops attacking.
                            if (fleeing && (!creature.targetItem || creature.targetItem.owner))
                            {
                                distance = 99.9f;
                                creature.controlAttackNow = false;
                            }
                            else
                            {
                                var wantsAttack = false;
                                if (creature.targetItem)
                                {
                                    distance = creature.DistanceTo(creature.targetItem);
                                }
                                else if (creature.targetCreature)
                                {
                                    distance = creature.DistanceTo(creature.targetCreature);
                                    if (creature.CanRide(creature.targetCreature))
                                    {
                                        // A rideable target closer than 0.6 is mounted, with a
                                        // message only if the player can see it. Riding always
                                        // replaces attacking.
                                        if (!(distance >= 0.6f))
                                        {
                                            if (Player.CanSee(creature))
                                                WI.DoQuickMessage(RuntimeServices.op_Addition(
                                                    RuntimeServices.op_Addition(creature.LabelThe(), " mounts "),
                                                    creature.targetCreature.LabelThe()));
                                            creature.Mount(creature.targetCreature);
                                            creature.targetCreature = null;
                                        }

                                        wantsAttack = false;
                                    }
                                    else if (creature.tame.On()) wantsAttack = creature.WillAttack(creature.targetCreature);
                                    else wantsAttack = true;
                                }
                                else distance = creature.DistanceTo(creature.targetLocation);

                                if (wantsAttack && creature.monsterType.attacks != null &&
                                    creature.monsterType.attacks.Length > 0)
                                {
                                    var attack = creature.NextAttack(creature.targetCreature, true);
                                    Log("attack with " + attack);
                                    if (attack != null)
                                    {
                                        // Weapon, bodily and gaze attacks need sight of the
                                        // target, and any attack waits while the creature is
                                        // jumping. A blocked attack leaves controlAttackNow as it
                                        // already was.
                                        var blocked = ((attack.type == AttackType.Weapon || attack.type == AttackType.Bodily ||
                                                        attack.type == AttackType.Gaze) &&
                                                       !creature.CanSeeLocation(creature.targetCreature)) || creature.IsJumping();
                                        if (!blocked)
                                        {
                                            // A launcher fires at once. Any other attack is queued
                                            // and the creature stops so it can be performed.
                                            if (creature.controlAttackLauncher) creature.FireWeapon();
                                            else
                                            {
                                                creature.controlAttackNow = true;
                                                creature.controlAttackTarget = creature.targetCreature;
                                                creature.controlAttack = attack;
                                                creature.control = Vector2.zero;
                                            }
                                        }
                                    }
                                    else creature.controlAttackNow = false;
                                }

                                // Only without a queued attack does the creature try a spell.
                                // Without a spell, and unless it is tame and targeting the player,
                                // it handles the flying-target and riding cases below.
                                if (!creature.controlAttackNow)
                                {
                                    castSpell = creature.CastSpell();
                                    if (!castSpell)
                                        if (!creature.tame.On() || !creature.targetCreature ||
                                            !creature.targetCreature.IsPlayer())
                                            if (creature.targetCreature && creature.targetCreature.Flying() &&
                                                !creature.Flying())
                                            {
                                                // A ground creature under a flying target (within
                                                // half its own xSize across) throws its weapon. If
                                                // the throw fails and it holds a weapon or cannot
                                                // find one to target, it flees for 6 to 9 seconds,
                                                // unless it is already fleeing.
                                                if (!(Mathf.Abs(
                                                    creature.targetCreature.transform.position.x - transform.position.x)
                                                    >= creature.monsterType.xSize / 2))
                                                {
                                                    var myWeapon = creature.FirstEquipped(ItemCategory.Weapon);
                                                    if (!creature.ThrowWeapon(myWeapon as Weapon,
                                                        creature.targetCreature.HotSpot()))
                                                    {
                                                        if ((myWeapon || !creature.TryTargetItem(ItemCategory.Weapon)) &&
                                                            creature.flee.Off())
                                                            creature.flee.AddTime(6 + creature.rnd.Next(4));
                                                    }
                                                }
                                            }
                                            else if (creature.mount)
                                            {
                                                var wand = creature.FirstEquipped(ItemCategory.Wand);
                                                // A rider whose first wand has an enchantment of 0,
                                                // on a mount without attacks, makes the mount flee
                                                // for 6 to 9 seconds. The roll succeeds about 0.5
                                                // times per second, and only while the mount is not
                                                // already fleeing.
                                                if (wand && wand.enchantment == 0 && creature.mount.flee.Off() &&
                                                    creature.rnd.PerSecond(0.5f, deltaT) &&
                                                    creature.mount.monsterType.attacks.Length == 0)
                                                    creature.mount.flee.AddTime(6 + creature.rnd.Next(4));
                                            }
                                }

                                // Jumps about 1.5 times per second while the target is farther
                                // than 1 + jumpHeight, the jumping state is on and the creature is
                                // neither jumping nor climbing.
                                if (!(distance <= 1 + creature.jumpHeight) && creature.canJump && !creature.IsJumping() &&
                                    !creature.IsClimbing() && creature.jumping.On() &&
                                    creature.rnd.PerSecond(1.5f, deltaT)) creature.controlJump = true;
                            }

                            var followingPlayer = creature.tame.On() && !creature.targetItem &&
                                                  creature.targetCreature && creature.targetCreature.IsPlayer();
                            float stopRange;
                            // stopRange is 0.2 for items and 0 while fleeing. For an attack target
                            // it is the attack range. Anything else (following the player, a
                            // rideable target, a bare location) gets 0.1.
                            if (creature.targetItem) stopRange = 0.2f;
                            else if (creature.flee.On()) stopRange = 0;
                            else if (!followingPlayer && creature.targetCreature != null && !creature.CanRide(creature.targetCreature))
                                stopRange = creature.AttackRange(creature.targetCreature);
                            else stopRange = 0.1f;
                            // Creatures with gravity above 1 stop when they come within 0.8 of the
                            // player they follow.
                            if (followingPlayer && !(distance >= 0.8f) && creature.gravity > 1) creature.control = Vector2.zero;
                            else if (!castSpell && !creature.controlAttackNow)
                            {
                                if (distance >= stopRange || followingFriend)
                                {
                                    // A ±0.1 dead zone stops the creature from jittering across
                                    // the target's x.
                                    if (targetLocation.x < position.x - 0.1f)
                                        creature.control = new Vector2(-1, 0);
                                    else if (targetLocation.x >= position.x + 0.1f)
                                        creature.control = new Vector2(1, 0);
                                    else creature.control = Vector2.zero;
                                    if (creature.Flying())
                                    {
                                        // With only a location target, 0.1 is used as the flying
                                        // height.
                                        var flyY = 0.1f;
                                        if (creature.targetItem) flyY = targetLocation.y;
                                        else if (creature.targetCreature)
                                        {
                                            // Aims at a point that is flyAttackPoint of the way up
                                            // the target. The creature's top is kept under floor+3
                                            // (in another room or a passage) or floor+6. Example:
                                            // floor 0, same room, ySize 1 and a wanted flyY of 7
                                            // gives a top of 8, which is over 6, so flyY becomes
                                            // 5.
                                            flyY = targetLocation.y + (creature.targetCreature.monsterType.ySize *
                                                                       creature.monsterType.ai.flyAttackPoint);
                                            if (!(flyY + creature.monsterType.ySize <= room.FloorY() + ((targetRoom != room || room.isPassage) ? 3f : 6f)))
                                                flyY = room.FloorY() + ((targetRoom != room || room.isPassage) ? 3f : 6f) - creature.monsterType.ySize;
                                        }

                                        // The vertical dead band is half of stopRange each way.
                                        if (flyY < position.y - (stopRange / 2))
                                            creature.control.y = -1;
                                        else if (flyY > position.y + (stopRange / 2))
                                            creature.control.y = 1;
                                        else creature.control.y = 0;
                                    }
                                    else if (creature.climbZone)
                                        if (!(Mathf.Abs(targetLocation.x - position.x) >= 1f))
                                        {
                                            if (targetLocation.y < position.y - 0.01f)
                                            {
                                                if (canClimb || creature.canJump)
                                                    creature.control.y = -1;
                                                else creature.control.x = 0;
                                            }
                                            else if (targetLocation.y > position.y + 0.01f)
                                                if (canClimb) creature.control.y = 1;
                                                else creature.control.x = 0;

                                            // On the ladder but not at its top, it drops
                                            // horizontal input until within 0.1 vertically. At the
                                            // top, it stops vertical input once within 0.05.
                                            if (!creature.climbZoneTop && creature.control.y != 0 &&
                                                !(Mathf.Abs(targetLocation.y - position.y) <= 0.1f))
                                                creature.control.x = 0;
                                            else if (creature.climbZoneTop &&
                                                     !(Mathf.Abs(targetLocation.y - position.y) >= 0.05f))
                                                creature.control.y = 0;
                                        }
                                        else if (!(targetLocation.y <= position.y))
                                        {
                                            // For a target higher up, a creature that can climb
                                            // goes straight up until it reaches the top of the
                                            // zone.
                                            if (!creature.climbZoneTop)
                                            {
                                                if (canClimb)
                                                {
                                                    creature.control.y = 1;
                                                    creature.control.x = 0;
                                                }
                                            }
                                        }
                                        else if (creature.climbZoneRoomBelow == targetRoom)
                                        {
                                            // For a target in the room below the zone, it goes
                                            // straight down until it reaches the bottom, if it can
                                            // climb or jump.
                                            if (!creature.climbZoneBottom)
                                                if (canClimb || creature.canJump)
                                                {
                                                    creature.control.y = -1;
                                                    creature.control.x = 0;
                                                }
                                        }
                                        else if (creature.climbZoneTop || creature.climbZoneBottom)
                                            creature.control.y = 0;
                                        else
                                        {
                                            // Otherwise it moves toward the room's floor height
                                            // and drops horizontal input once within 0.1 of it.
                                            if (!(Mathf.Abs(Dungeon.instance.FloorY(room) - position.y) >= 0.1f))
                                                creature.control.x = 0;
                                            creature.control.y = (Dungeon.instance.FloorY(room) >= position.y) ? 1 : -1;
                                        }
                                }
                                else
                                {
                                    // Runs before the target-facing calls below and before the
                                    // creature stops.
                                    if (!peacefulFaceDirection && !(creature.targetLocation.z <= 1.1f))
                                        creature.FaceDirectionAnimated(new Vector3(0f, 0f, -1f));
                                    if (creature.targetCreature) creature.FaceDirectionAnimated(creature.targetCreature.HotSpot());
                                    else if (creature.targetItem) creature.FaceDirectionAnimated(creature.targetItem.HotSpot());
                                    creature.control = Vector2.zero;
                                }
                            }
                        }
                        else
                        {
                            // The final argument is a bit set built with OR: 3 when the creature
                            // can climb, has teleport control, or is tame in a room with
                            // visibility under 3; 2 when it can jump; 4 and 8 always. The door
                            // flag uses the same threshold as the connection test above.
                            var direction = room.FindConnectedRoom(targetRoom, position.x,
                                !creature.tame.On() ? !creature.peace.On() ? 6 : 12 : 7,
                                (int)creature.monsterType.doorBypassType >= ((!creature.tame.On()) ? 1 : 2),
                                ((canClimb || creature.teleportControl.On() || (creature.tame.On() && (int)creature.CurrentRoom().visibility < 3)) ? 3 : 0) | ((!creature.canJump)
                                    ? 0
                                    : 2) | 4 | 8);
                            if (creature.Flying())
                            {
                                creature.control = direction;
                                // A flyer with no vertical direction descends while its top is
                                // above floor+3.
                                if (creature.control.y == 0 && !(position.y + creature.monsterType.ySize <= room.FloorY() + 3f))
                                    creature.control.y = -1;
                            }
                            else
                            {
                                // With teleport control and a vertical step, the creature tries to
                                // Jaunt. On success it spends 0.5 time, and a tame, visible
                                // creature identifies the item that grants the control.
                                if (creature.teleportControl.On() && direction.y != 0 && creature.Jaunt(direction))
                                {
                                    if (creature.tame.On() && Player.CanSee(creature))
                                    {
                                        Item extrinsicItem = null;
                                        if (creature.teleportControl.Extrinsically())
                                        {
                                            extrinsicItem = creature.ExtrinsicCauseItem(Intrinsic.TeleportControl);
                                            if (extrinsicItem) extrinsicItem.IdentifyQuick(false, false);
                                        }
                                    }

                                    creature.UseTime(0.5f);
                                    // Zeroing direction also makes the check after this clear the
                                    // current target.
                                    direction = Vector2.zero;
                                }
                                else
                                {
                                    if (creature.climbZone && direction.y == 0)
                                    {
                                        // In a climb zone with a purely horizontal path, it goes
                                        // down when more than 0.5 above the floor, if able, and up
                                        // when below the floor, if able to climb.
                                        if (!(room.FloorY() + 0.5f >= position.y) && (canClimb || creature.canJump))
                                            direction.y = -1;
                                        else if (!(room.FloorY() <= position.y) && canClimb)
                                            direction.y = 1;
                                    }

                                    if (direction.y != 0 && creature.climbZone && !creature.climbZoneTop && !creature.climbZoneBottom)
                                        direction.x = 0;
                                    // A tame creature climbing toward a room other than the
                                    // player's stops moving sideways. If neither it nor the room
                                    // above is seen, and the player's room is not directly
                                    // Y-connected, it is moved into the room above and stops.
                                    if (creature.climbZone && !(direction.y <= 0) && creature.tame.On() && room != Player.creature.CurrentRoom())
                                    {
                                        direction.x = 0;
                                        if (!Player.CanSeeLocation(creature) && creature.climbZoneRoomAbove &&
                                            !Player.CanSee(creature.climbZoneRoomAbove) &&
                                            !Player.creature.CurrentRoom().IsDirectlyYConnectedTo(room) &&
                                            creature.TeleportForcedTo(creature.climbZoneRoomAbove,
                                                false)) direction = Vector2.zero;
                                    }
                                }

                                creature.control = direction;
                            }

                            if (direction == Vector2.zero)
                            {
                                // Without a route, the item target is dropped first. The creature
                                // target is dropped only on a later frame when there is no item.
                                if (creature.targetItem) creature.targetItem = null;
                                else
                                {
                                    if (creature.targetCreature && Dungeon.instance.debugCreatureTargeting && Player.CanSee(creature))
                                        Debug.Log(
                                            RuntimeServices.op_Addition(
                                                RuntimeServices.op_Addition(creature.LabelThe(), " targets nothing, no way to get to "),
                                                creature.targetCreature.LabelThe()), this);
                                    // An untamed creature that loses its route to the player also
                                    // stops being alert.
                                    if (creature.targetCreature == Player.creature && creature.tame.Off())
                                        creature.alert.Set(false);
                                    creature.targetCreature = null;
                                }
                            }
                        }

                        if (creature.flee.On())
                        {
                            // Fleeing reverses the chosen direction. The corrections below keep it
                            // from running into the end of a ladder.
                            creature.control = -creature.control;
                            if (creature.targetCreature)
                            {
                                // At the bottom moving down, or unable to climb, and likewise at
                                // the top moving up, it runs horizontally away from the target's
                                // x.
                                if (creature.climbZoneBottom &&
                                    (creature.control == new Vector2(0, -1) || !canClimb))
                                    creature.control = new Vector2(
                                        position.x >= creature.targetCreature.transform.position.x ? 1 : -1, 0);
                                else if (creature.climbZoneTop && creature.control == new Vector2(0, 1))
                                    creature.control = new Vector2(
                                        position.x >= creature.targetCreature.transform.position.x ? 1 : -1, 0);
                                else if (creature.climbZone)
                                    if (creature.IsClimbing() || creature.rnd.PerSecond(5f, deltaT))
                                        if (!(position.y >= creature.targetCreature.transform.position.y))
                                        {
                                            if (!creature.climbZoneBottom) creature.control = new Vector2(0, -1);
                                        }
                                        else if (!creature.climbZoneTop && room.depth > 0)
                                            creature.control = new Vector2(0, 1);
                            }
                        }
                    }
                }
            }

            if (playerRiding)
            {
                creature.rider.DoRiding(deltaT);
                // A mount ridden by the player copies the player's control. It rests when the
                // player rests or when more than a second is being simulated.
                creature.control = Player.creature.control;
                creature.controlRest = Player.creature.controlRest || deltaT > 1.0f;
            }
            else creature.controlRest = true;

            // A deltaT of 0.25 runs Proceed(0.1) twice and then about 0.05. Exactly 0.1 runs once
            // through the line below.
            for (; deltaT > 0.1f; deltaT -= 0.1f) creature.Proceed(0.1f); // Break every 0.1 seconds
            if (!(deltaT <= 0)) creature.Proceed(deltaT); // Remaining time
        }
    }

    public virtual void Main()
    {
    }
}
