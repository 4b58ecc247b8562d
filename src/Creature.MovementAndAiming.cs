/*
 * Advances one creature by one tick and drives the aiming poses used for zapping, throwing,
 * shooting and casting. Proceed reads the control flags, starts and resolves attacks, turns jump
 * requests into jump timestamps, and builds a velocity from gravity and jumping. It then moves the
 * player through the CharacterController and every other creature through
 * Dungeon.TryMoveCreatureAt with fallback axes, chooses an animation clip, and turns the body. The
 * game time spent is totalled in timeCharged and passed to UseTime once at the end; the early
 * returns skip that call or charge deltaT themselves. The aiming methods set zapping and freeze a
 * circle clip at a frame chosen from the angle; the matching Clear methods reset zapping.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

public partial class Creature : MonoBehaviour, SimpleIndexable
{
	/// <summary>
	/// Runs once per tick with the elapsed game time; the order matters because later steps read
	/// flags such as attacking, blocked and _characterState that earlier steps set.
	/// </summary>
	public virtual void Proceed(float deltaT)
	{
		Vector3 toTarget;
		Vector3 movement = Vector3.zero;
		bool blocked = false;
		// The debug GUI is created on first need, reused afterwards, and hidden whenever the
		// creature is off screen or the debug flag is off.
		if (Dungeon.instance.debugCreatureGUI) if (OnScreen())
		{
			if (!gui)
			{
				gui = ((GameObject)UnityEngine.Object.Instantiate(WI.instance.creatureGuiPrefab)).GetComponent<CreatureGUI>();
				gui.creature = this;
			}
			
			gui.gameObject.SetActive(true);
		}
		else if (gui) gui.gameObject.SetActive(false);
		// The negated comparison also treats NaN hit points as dead. The dead branch never calls
		// UseTime; only a co-op player, before game over, is held in a frozen paralysis pose.
		if (!(hp > 0))
		{
			attacking = false;
			control = Vector2.zero;
			if (IsPlayer())
			{
				if (Dungeon.gameMode == GameMode.CoOp && !Player.gameOver && _animation)
				{
					_animation[paralysisAnim].speed = 0;
					CrossFadeAnimation(paralysisAnim, 5f);
				}
			}
			else SettleRagdoll();
		}
		else
		{
			// timeCharged is the game time this creature is charged this tick, passed to UseTime at the end.
			float timeCharged = 0;
			// Paralysis, freezing and sleep wipe every input this tick; they still cost time,
			// except for the player while a UI mode is open.
			if (paralysis.On() || frozen.On() || sleep.On())
			{
				if (!IsPlayer() || WI.mode == UIMode.None) timeCharged += deltaT;
				control = Vector2.zero;
				controlJump = false;
				controlAttackNow = false;
				controlAttackReady = false;
			}
			
			if (!attacking)
			{
				if (!jumpInProgress && !(propel > 0))
				{
					// A stationary ready attack (controlAttackReady with no steering) fires just
					// like an explicit attack, but never mid-jump or while propelled.
					if (controlAttackNow || (controlAttackReady && control ==(Vector2) Vector3.zero))
					{
						Log("Attack");
						DoAttack();
						// DoAttack can kill this creature; returning here skips movement,
						// animation and UseTime for the tick.
						if (!(hp > 0)) return;
					}
				}
				else if (logger != null) Log(RuntimeServices.op_Addition("jumpInProgress = ", jumpInProgress));
				// Cleared even when no attack started, so a press made mid-jump does not fire
				// later.
				controlAttackNow = false;
			}
			else
			{
				// While an attack runs, steering is ignored and the body turns toward the target
				// at full rotateSpeed. Clearing faceDirectionTarget stops the quarter-speed turn
				// further down from pulling the facing elsewhere.
				control = Vector2.zero;
				if (attackTarget)
				{
					toTarget = attackTarget.transform.position - transform.position;
					toTarget.y = 0;
					faceDirection = Vector3.RotateTowards(faceDirection, toTarget, rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
					faceDirectionTarget = Vector3.zero;
				}
			}
			
			// && binds tighter than ||: the creature's own jump counts only when it is not
			// mounted, while a mount also answers its rider's jump request.
			if (controlJump && !mount || rider && rider.controlJump)
			{
				if (Stuck()) GiveStuckMessage(true);
				else if (TooLoadedToJump())
				{
					WI.DoQuickMessage("You cannot jump with your heavy load.");
					Player.Interrupt();
				}
				else
				{
					lastJumpButtonTime = Time.time;
					// Backdating lastGroundedTime by more than groundedTimeout is the same pair of
					// writes used before Jump() when a creature jumps over a blocker further down.
					lastGroundedTime = Time.time - 100 - groundedTimeout;
				}
				
				// Both flags are consumed here whether or not the jump was refused, so a refused
				// jump is not retried next tick.
				controlJump = false;
				if (rider) rider.controlJump = false;
			}
			
			if (logger != null) Log(RuntimeServices.op_Addition("Time ", deltaT));
			UpdateSmoothedMovementDirection(deltaT);
			if (attacking)
			{
				// The hit lands on the one tick whose interval crosses attackTimePoint. For
				// example, remaining 0.5, point 0.3, deltaT 0.25: 0.5 >= 0.3 and 0.25 < 0.3, so it
				// hits; next tick 0.25 is already below the point.
				if (!(attackTimeRemaining < attackTimePoint) && !(attackTimeRemaining - deltaT >= attackTimePoint) && attackTarget)
				{
					attackTarget.BeAttacked(attack, this, attackItem, attackLauncher);
					// If this creature has no current room after dealing the hit, the attack ends,
					// a full deltaT is charged, and movement and animation are skipped.
					if (!currentRoom)
					{
						attacking = false;
						UseTime(deltaT);
						return;
					}
				}
				
				attackTimeRemaining -= deltaT;
				if (!(attackTimeRemaining > 0))
				{
					attacking = false;
					controlAttackNow = false;
					// Only the overshoot past zero is charged here. For example, remaining 0.05
					// minus deltaT 0.1 gives -0.05, so timeCharged grows by 0.05.
					timeCharged += -attackTimeRemaining;
					attackTimeRemaining = 0;
				}
				else timeCharged += deltaT;
			}
			
			float mountLead;
			if (mount)
			{
				// mountLead is how far the mount's time is ahead of the rider's. A riding player is
				// charged deltaT only when not ahead of the mount, idle of attack, and steering.
				mountLead = (float)(mount.time - time);
				if (
					IsPlayer() && 
					!(mountLead < 0) && 
					!attacking && control != (Vector2) Vector3.zero
				) timeCharged += deltaT;
			}
			else
			{
				// Gravity and jumping update verticalSpeed before the velocity is built. Vertical
				// speed skips the speed multiplier while jumping. For example, moveSpeed 4,
				// multiplier 1 and deltaT 0.05 move 0.2 units.
				ApplyGravity(deltaT);
				ApplyJumping();
				movement = moveDirection * moveSpeed * IntrinsicSpeedMultiplier() + new Vector3(0, verticalSpeed * ((_characterState == CharacterState.Jumping) ? 1f : IntrinsicSpeedMultiplier()), 0) + inAirVelocity;
				movement *= deltaT;
				// Z is removed from the velocity because it is steered toward the lane value laneZ
				// below.
				movement.z = 0;
				// The lane starts at fixedZ. Tame or peaceful non-players not ridden by the player
				// sit one third of the way from a creature-Z edge toward the player's lane; player
				// fixedZ 0 and minCreatureZ -3 give (0 - 6) / 3 = -2. Small creatures (zSize <
				// 0.4) take the min side, larger ones the max side.
				float laneZ = fixedZ;
				if (climbZone) laneZ = fixedZ + climbZOffset;
				else if (tame.On() || peace.On()) if (!IsPlayer() && rider != Player.creature)
				{
					if (!(monsterType.zSize >= 0.4f)) laneZ = ((Player.creature.fixedZ + 2 * minCreatureZ) / 3);
					else laneZ = (Player.creature.fixedZ + 2 * (!currentRoom.isPassage ? maxCreatureZ : maxCreatureZPassage)) / 3;
				}
				// A plain location target within 3 units overrides the lane, so the creature steps
				// right onto that depth.
				if (
					targetLocation != Vector3.zero && 
					!targetItem && 
					!targetCreature && 
					!(DistanceTo(targetLocation) >= 3f)
				) laneZ = targetLocation.z;
				// Z steps toward laneZ by at most zSpeed·deltaT, with a 0.01 dead band. For
				// example, z 1, laneZ 0, zSpeed 2, deltaT 0.1: max(-1, -0.2) gives -0.2.
				if (!(transform.position.z <= laneZ + 0.01f)) movement.z = Mathf.Max(laneZ - transform.position.z, -monsterType.zSpeed * deltaT);
				else if (!(transform.position.z >= laneZ - 0.01f)) movement.z = Mathf.Min(laneZ - transform.position.z, monsterType.zSpeed * deltaT);
				blocked = false;
				if (!(movement == Vector3.zero))
				{
					// Any attempted movement drops standingOnObject, even when the move then
					// fails.
					standingOnObject = null;
					float moveTime = deltaT;
					// A stuck player is charged no movement time and, if stuckTo is set, is
					// released with a message. A stuck non-player does not move but keeps moveTime
					// at deltaT.
					if (Stuck())
					{
						if (IsPlayer())
						{
							moveTime = 0;
							if (stuckTo)
							{
								Unstick();
								GiveStuckMessage(true);
								Player.Interrupt();
							}
						}
					}
					else
					{
						Vector3 destination = transform.position + movement;
						// Only the player moves through the CharacterController; every other
						// creature is checked against the dungeon with TryMoveCreatureAt.
						if (this == Player.creature)
						{
							Vector3 position = transform.position;
							// hitNormal is zeroed before Move and read after it, so only a value
							// written during this Move counts.
							hitNormal = Vector3.zero;
							collisionFlags = controller.Move(movement);
							// The else pairs with the inner Flying test. A side hit stops a
							// flyer's horizontal speed; a walker also has verticalSpeed clamped to
							// [-5, 5] and is bumped.
							if ((collisionFlags & CollisionFlags.Sides) != 0) if (Flying()) moveSpeed = 0;
							else
							{
								verticalSpeed = Mathf.Min(verticalSpeed, 5);
								verticalSpeed = Mathf.Max(verticalSpeed, -5);
								moveSpeed = 0;
								Player.DoBumped();
							}
							
							if ((collisionFlags & CollisionFlags.Below) != 0)
							{
								if (!(verticalSpeed >= 0))
								{
									// Landing faster than 15 costs floor(-v/6) hp unless the
									// jumping effect is on. For example, v = -20 costs 3 hp and
									// plays the thud at volume 400 · 0.01 = 4.
									if (!(verticalSpeed >= -15f))
									{
										if (jumping.Off()) LoseHP(Mathf.FloorToInt(-verticalSpeed / 6), "falling");
										Sound.hitGround.Play(transform.position, verticalSpeed * verticalSpeed * 0.01f, 0.2f);
									}
									
									verticalSpeed = 0;
								}
								
								// Pressing down with no sideways input at the bottom of a climb
								// zone interrupts the player.
								if (climbZoneBottom && !(control.y >= 0) && control.x == 0) Player.Interrupt();
							}
							
							if (!(verticalSpeed <= 0) && (collisionFlags & CollisionFlags.Above) != 0)
							{
								verticalSpeed = 0;
								moveDirection.y = Mathf.Min(moveDirection.y, 0);
							}
							
							// Move can leave the player off its lane depth, so Z is snapped to
							// laneZ.
							if (!Mathf.Approximately(transform.position.z, laneZ))
							{
								var tempPosition = transform.position;
								tempPosition.z = laneZ;
								transform.position = tempPosition;
							}
							
							// A contact that is not near-flat ground (normal y ≤ 0.9) pushes the
							// player back along the normal's XZ by half the step length and stops
							// both speeds.
							if (hitNormal != Vector3.zero && !(hitNormal.y > 0.9f))
							{
								controller.Move(new Vector3(hitNormal.x, 0, hitNormal.z) * movement.magnitude * 0.5f);
								moveSpeed = 0;
								verticalSpeed = 0;
								var tempPosition = transform.position;
								tempPosition.z = laneZ;
								transform.position = tempPosition;
							}
							
							// No displacement means no time charged. A jump divides the cost by
							// the Dungeon.acrobaticJumpSpeed entry indexed by the player's
							// acrobatics value.
							if (position == transform.position) moveTime = 0;
							Room room = Dungeon.instance.RoomAt(transform.position);
							SetNewPlayerRoom(room);
							currentRoom.UpdateClimbZoneInfo(this);
							if (_characterState == CharacterState.Jumping) moveTime /= Dungeon.acrobaticJumpSpeed[(int)Player.acrobatics.Value()];
						}
						else
						{
							// Fallbacks: with both x and y nonzero it tries XZ, then YZ, then Y
							// alone; with only z plus one of x or y it tries XY, then Z. When a
							// later probe hits a creature but the first did not, that creature
							// replaces the reported obstacle.
							ObstacleInfo obstacleInfo = Dungeon.instance.TryMoveCreatureAt(transform.position, destination, this);
							DebugCreatureMovement(RuntimeServices.op_Addition("Try move ", movement), obstacleInfo);
							if (obstacleInfo.hit)
							{
								if (movement.x != 0 && movement.y != 0)
								{
									destination = transform.position + new Vector3(movement.x, 0, movement.z);
									obstacleInfo = Dungeon.instance.TryMoveCreatureAt(transform.position, destination, this);
									DebugCreatureMovement("  try XZ", obstacleInfo);
									if (obstacleInfo.hit)
									{
										destination = transform.position + new Vector3(0, movement.y, movement.z);
										ObstacleInfo obstacleInfo2 = Dungeon.instance.TryMoveCreatureAt(transform.position, destination, this);
										DebugCreatureMovement("  try YZ", obstacleInfo2);
										if (obstacleInfo2.hit)
										{
											if (obstacleInfo2.creature && !obstacleInfo.creature) obstacleInfo = obstacleInfo2;
											destination = transform.position + new Vector3(0, movement.y, 0);
											ObstacleInfo obstacleInfo3 = Dungeon.instance.TryMoveCreatureAt(transform.position, destination, this);
											DebugCreatureMovement("  try Y", obstacleInfo3);
											if (obstacleInfo3.hit)
											{
												if (obstacleInfo3.creature && !obstacleInfo.creature) obstacleInfo = obstacleInfo3;
												blocked = true;
											}
										}
									}
									else
									{
										// Succeeding without the vertical part means the creature
										// rests on something: a jump that is no longer rising ends
										// and vertical motion is dropped.
										if (!(verticalSpeed > 0)) if (_characterState == CharacterState.Jumping || jumpInProgress)
										{
											jumpInProgress = false;
											moveSpeed = 0;
											_characterState = CharacterState.Idle;
										}
										
										verticalSpeed = 0;
										movement.y = 0;
									}
								}
								else if (movement.z != 0)
								{
									if (movement.x != 0 || movement.y != 0)
									{
										destination = transform.position + new Vector3(movement.x, movement.y, 0);
										ObstacleInfo obstacleInfo4 = Dungeon.instance.TryMoveCreatureAt(transform.position, destination, this);
										DebugCreatureMovement("  try XY", obstacleInfo4);
										if (obstacleInfo4.hit)
										{
											if (obstacleInfo4.creature && !obstacleInfo.creature) obstacleInfo = obstacleInfo4;
											blocked = true;
										}
									}
									
									// A pure Z step is tried when the move has no x or y, or XY
									// failed, but not when the first blocker was a creature.
									if ((movement.x == 0 && movement.y == 0 || blocked) && !obstacleInfo.creature)
									{
										destination = transform.position + new Vector3(0, 0, movement.z);
										ObstacleInfo obstacleInfo5 = Dungeon.instance.TryMoveCreatureAt(transform.position, destination, this);
										DebugCreatureMovement("  try Z", obstacleInfo5);
										if (obstacleInfo5.hit)
										{
											if (obstacleInfo5.creature && !obstacleInfo.creature) obstacleInfo = obstacleInfo5;
											blocked = true;
										}
										else blocked = false;
									}
								}
								else
								{
									DebugCreatureMovement("stopped", null);
									blocked = true;
								}
								
								// A wall that blocks sideways or upward movement is probed by
								// sidestepping ±d along x, d = 0.05, 0.15 and so on while below
								// sizeDifference + 0.151; a difference of 0.3 gives up to ten
								// probes. A square footprint (difference 0) skips this.
								if (blocked && !obstacleInfo.creature && (movement.x != 0 || !(movement.y <= 0)))
								{
									float sizeDifference = Mathf.Abs(monsterType.xSize - monsterType.zSize);
									if (!(sizeDifference <= 0))
									{
										FleeNoFurther();
										for (var d = 0.05f; d < sizeDifference + 0.151f; d += 0.1f)
										{
											destination = transform.position + new Vector3(d, 0, 0);
											obstacleInfo = Dungeon.instance.TryMoveCreatureAt(transform.position, destination, this);
											DebugCreatureMovement("  try +wdiff", obstacleInfo);
											if (!obstacleInfo.hit)
											{
												blocked = false;
												break;
											}
											
											destination = transform.position + new Vector3(-d, 0, 0);
											obstacleInfo = Dungeon.instance.TryMoveCreatureAt(transform.position, destination, this);
											DebugCreatureMovement("  try -wdiff", obstacleInfo);
											if (!obstacleInfo.hit)
											{
												blocked = false;
												break;
											}
										}
										
										if (!blocked) moveSpeed = 0;
									}
								}
							}
							
							if (blocked)
							{
								// Blocked sideways or upward, the item target is dropped; a tame
								// creature blocked by scenery also gives up its creature target.
								if (movement.x != 0 || !(movement.y <= 0))
								{
									targetItem = null;
									if (tame.On() && !obstacleInfo.creature && targetCreature)
									{
										if (Dungeon.instance.debugCreatureTargeting) Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(LabelThe(), " can't get to "), targetCreature.LabelThe()), " because "), obstacleInfo), ", so gives up."));
										targetCreature = null;
									}
								}
								
								if (obstacleInfo.creature)
								{
									// A blocker faster than 0.5 that can move is pushed around; if
									// that fails, a non-tame creature turns on a tame blocker and
									// then stops as at a wall.
									if (!(obstacleInfo.creature.walkSpeed <= 0.5f) && !obstacleInfo.creature.Immobilized())
									{
										if (!PushAround(obstacleInfo.creature, deltaT))
										{
											if (obstacleInfo.creature.tame.On() && tame.Off())
											{
												if (Dungeon.instance.debugCreatureTargeting) Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(LabelThe(), " can't get around "), obstacleInfo.creature.LabelThe()), ", so fights."));
												targetCreature = obstacleInfo.creature;
											}
											
											moveTime = 0;
											if (!(verticalSpeed > 0)) jumpInProgress = false;
											verticalSpeed = 0;
											_characterState = CharacterState.Idle;
											lastGroundedTime = Time.time + 0.5f;
											if (movement.x != 0 || !(movement.y <= 0)) flee.Set(false);
										}
									}
									else if (obstacleInfo.creature.sleep.On() && IsMyFriend(obstacleInfo.creature))
									{
										if (Player.CanSee(obstacleInfo.creature)) WI.DoQuickMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(LabelThe(), " alerts "), MyP()), " friend."));
										obstacleInfo.creature.Wake();
									}
									else
									{
										if (
											OnScreen() && 
											(obstacleInfo.creature.sleep.On() || obstacleInfo.creature.walkSpeed == 0) && 
											!IsMyFriend(obstacleInfo.creature) && 
											rnd.PerSecond(0.5f, deltaT)
										)
										{
											targetCreature = obstacleInfo.creature;
										}
										else if (
											canJump && 
											jumping.Off() && 
											movement.x != 0 && 
											!(movement.y <= -2f) && 
											!(time > Player.creature.time)
										)
										{
											lastJumpButtonTime = Time.time;
											lastGroundedTime = Time.time - 100 - groundedTimeout;
											Jump();
										}
										else
										{
											moveTime = 0;
											_characterState = CharacterState.Idle;
										}
									}
								}
								else
								{
									// A wall stop charges no time and moves lastGroundedTime 0.5 s
									// into the future; a sideways or upward block also ends
									// fleeing.
									moveTime = 0;
									if (!(verticalSpeed > 0)) jumpInProgress = false;
									verticalSpeed = 0;
									_characterState = CharacterState.Idle;
									lastGroundedTime = Time.time + 0.5f;
									if (movement.x != 0 || !(movement.y <= 0)) flee.Set(false);
								}
							}
							else
							{
								// On a clear move, special walls under the new x react, or the
								// trigger state resets to -1. A hostile creature seen by a resting
								// player interrupts the rest.
								SpecialWalls specialWalls = currentRoom.SpecialWallsAt(transform.position.x);
								if (specialWalls) specialWalls.OnMonsterMoving(this);
								else specialWallTriggerState = -1;
								currentRoom.UpdateClimbZoneInfo(this);
								if (
									Player.IsResting() && 
									tame.Off() && 
									peace.Off() && 
									OnScreen() && 
									Player.CanSee(this)
								) Player.Interrupt();
							}
						}
					}
					
					// Invulnerability drains at ten times the movement time spent.
					timeCharged += moveTime;
					if (invulnerability.On())
					{
						invulnerability.TimePasses(moveTime * 10);
						if (IsPlayer() && invulnerability.Off()) WI.DoQuickMessage("Your movement dissipates the magic shield");
					}
				}
				else if (Stuck())
				{
					GiveStuckMessage(false);
					if (IsPlayer()) Player.Interrupt();
				}
			}
			
			// Clips are chosen by priority: sleep, paralysis or freeze, attack, blocked or idle,
			// jumping, walking, climbing. Sleep also plays at speed 0 when paralysed or frozen.
			if (!speciallyAnimated && IsAlive())
			{
				if (_animation && !zapping && !stuckTo)
				{
					if (sleep.On())
					{
						_animation[SleepAnim()].speed = !(paralysis.On() || frozen.On()) ?
							sleepAnimSpeed :
							0;
						CrossFadeAnimation(SleepAnim(), 0.2f);
					}
					else if (paralysis.On() || frozen.On())
					{
						_animation[paralysisAnim].speed = 0;
						CrossFadeAnimation(paralysisAnim, 0.1f);
					}
					else if (attacking || (controlAttackReady && control ==(Vector2) Vector3.zero))
					{
						// An attack clip still within its first pass keeps playing at attack
						// speed; otherwise the idle or fly clip fills the pose.
						if (!string.IsNullOrEmpty(currentAttackAnim) &&
						    _animation.IsPlaying(currentAttackAnim) &&
						    !(_animation[currentAttackAnim].normalizedTime > 1f))
							_animation[currentAttackAnim].speed = attackAnimationSpeed;
						else if (Flying())
						{
							_animation[flyAnim].speed = flyAnimationSpeed;
							CrossFadeAnimation(flyAnim);
						}
						else
						{
							_animation[IdleAnim()].speed = idleAnimationSpeed;
							CrossFadeAnimation(IdleAnim());
						}
					}
					else if (
						(blocked && _characterState != CharacterState.Climbing) || 
						_characterState == CharacterState.Idle
					)
					{
						if (Flying())
						{
							_animation[flyAnim].speed = flyAnimationSpeed;
							CrossFadeAnimation(flyAnim);
						}
						else
						{
							_animation[IdleAnim()].speed = idleAnimationSpeed;
							CrossFadeAnimation(IdleAnim(), 0.3f);
						}
					}
					else if (_characterState == CharacterState.Jumping)
					{
						// Rising faster than 2.5 shows the jump clip. Otherwise, when separate
						// clips exist, falling between 2 and 5 shows the landing clip, and any
						// other speed runs the fall clip backwards.
						if (!(verticalSpeed > 2.5f) && jumpAnim != landAnim)
						{
							if (!(verticalSpeed >= -2) && !(verticalSpeed <= -5))
							{
								_animation[landAnim].speed = landAnimationSpeed;
								CrossFadeAnimation(landAnim);
							}
							else
							{
								_animation[fallAnim].speed = -landAnimationSpeed;
								CrossFadeAnimation(fallAnim);
							}
						}
						else
						{
							_animation[jumpAnim].speed = jumpAnimationSpeed;
							CrossFadeAnimation(jumpAnim, 0.15f);
						}
					}
					else if (_characterState == CharacterState.Walking)
					{
						if (Flying())
						{
							// If no game time was charged (timeCharged <= 0), the movement clip stands still
							// instead of walking in place.
							_animation[flyAnim].speed = (timeCharged <= 0 ? 0 : moveSpeed) * flyAnimationSpeed * IntrinsicSpeedMultiplier();
							CrossFadeAnimation(flyAnim);
						}
						else
						{
							_animation[walkAnim].speed = (timeCharged <= 0 ? 0 : moveSpeed) * walkAnimationSpeed * IntrinsicSpeedMultiplier();
							CrossFadeAnimation(walkAnim, 0.18f);
						}
					}
					else if (_characterState == CharacterState.Climbing)
					{
						if (climbDir == 0 && walkAnimationForLadderCrossing)
						{
							_animation[walkAnim].speed = (timeCharged <= 0 ? 0 : moveSpeed) * walkAnimationSpeed * IntrinsicSpeedMultiplier();
							CrossFadeAnimation(walkAnim);
						}
						else if (!(climbDir >= 0))
						{
							// Climb clips run at the real displacement per second: 0.1 units in
							// 0.05 s gives 2 × climbAnimationSpeed.
							_animation[climbDownAnim].speed = timeCharged <= 0 ?
								0 :
								movement.magnitude / deltaT * climbAnimationSpeed;
							
							CrossFadeAnimation(climbDownAnim);
						}
						else
						{
							_animation[climbUpAnim].speed = timeCharged <= 0 ?
								0 :
								movement.magnitude / deltaT * climbAnimationSpeed;
							
							CrossFadeAnimation(climbUpAnim);
						}
					}
					
					// The sweep shows while an attack clip plays and no ready stance is held.
					// Vertex-lit tint alpha rises to 0.25 at mid-clip and falls back; t = 0.25
					// gives 0.125. Otherwise _AlphaAdd is 1 − 6t, so t = 0.1 gives 0.4.
					if (sweep)
						if (
							!string.IsNullOrEmpty(currentAttackAnim) && 
							_animation.IsPlaying(currentAttackAnim) && 
							!controlAttackReady
						)
						{
							sweep.SetActive(true);
							var normalizedTime = _animation[currentAttackAnim].normalizedTime;
							if (Camera.main.actualRenderingPath == RenderingPath.VertexLit) 
								sweepMaterial.SetColor(
									"_TintColor", 
									normalizedTime >= 0.5f ? 
										Color.Lerp(
											new Color(1, 1, 1, 0.25f), 
											new Color(0, 0, 0, 0), 
											normalizedTime * 2 - 1
										) : 
										Color.Lerp(
											new Color(0, 0, 0, 0), 
											new Color(1, 1, 1, 0.25f), 
											normalizedTime * 2
										)
								);
							else sweepMaterial.SetFloat("_AlphaAdd", normalizedTime * -6 + 1);
						}
						else
						{
							sweep.SetActive(false);
							// The reference is dropped after hiding, so later ticks skip the sweep
							// until it is assigned again.
							sweep = null;
						}
				}
				
				if (!mount)
				{
					// The turn toward the face target runs at a quarter of rotateSpeed.
					if (faceDirectionTarget != Vector3.zero) faceDirection = Vector3.RotateTowards(
						faceDirection, 
						faceDirectionTarget, 
						rotateSpeed * IntrinsicSpeedMultiplier() * 0.25f * Mathf.Deg2Rad * deltaT, 
						1000
					);
					if (!speciallyAnimated)
					{
						// Position is saved before rotating and written back only if rotating
						// changed it.
						var position = transform.position;
						// A vertical facing component tilts the animation parent by -50° per unit
						// y, and the body turns only by the horizontal part.
						if (faceDirection.y != 0)
						{
							var facing = faceDirection;
							if (_animation) _animation.transform.parent.localRotation = Quaternion.Euler(facing.y * -50f, 0, 0);
							facing.y = 0;
							if (facing != Vector3.zero) transform.localRotation = Quaternion.LookRotation(facing);
						}
						else if (faceDirection != Vector3.zero)
						{
							var q = Quaternion.LookRotation(faceDirection);
							if (transform.localRotation != q) transform.localRotation = q;
						}
						
						if (transform.position != position) transform.position = position;
					}
				}
			}
			
			// Ground or a climb clears carried air velocity and ends a jump that is no longer
			// rising.
			if (IsGrounded() || _characterState == CharacterState.Climbing)
			{
				if (IsGrounded()) lastGroundedTime = Time.time;
				inAirVelocity = Vector3.zero;
				if (jumpInProgress || _characterState == CharacterState.Jumping) if (!(verticalSpeed > 0))
				{
					jumpInProgress = false;
					_characterState = CharacterState.Idle;
					verticalSpeed = 0;
				}
			}
			
			// Resting charges a full tick when nothing else did, so time still passes while idle.
			if (timeCharged == 0 && controlRest) timeCharged = deltaT;
			UseTime(timeCharged);
		}
	}

	public virtual void SetZapSelf(int equipmentIndex)
	{
		zapping = true;
		// The wand number counts from the first wand slot, and the first wand uses the unsuffixed
		// clip: the slot after it plays "zapself2".
		var wandNumber = equipmentIndex - FirstEquipmentSlotIndex(ItemCategory.Wand) + 1;
		CrossFadeAnimation("zapself" + (wandNumber != 1 ? wandNumber.ToString() : string.Empty));
	}

	/// <summary>
	/// The zap circle clip is frozen and used as a pose table: angle/360 picks the frame. For
	/// example, -90 normalises to 270, giving 0.75; facing -x mirrors it to 90, giving 0.25.
	/// </summary>
	public virtual void SetZapAngle(float angle, int equipmentIndex)
	{
		zapping = true;
		var wandNumber = equipmentIndex - FirstEquipmentSlotIndex(ItemCategory.Wand) + 1;
		CrossFadeAnimation("zapcircle" + (wandNumber != 1 ? wandNumber.ToString() : string.Empty));
		_animation["zapcircle" + (wandNumber != 1 ? wandNumber.ToString() : string.Empty)].speed = 0;
		// These loops bring the angle into [0, 360]; exactly 360 stays and maps to the last frame.
		for (; angle < 0; angle += 360)
		{
		}

		for (; angle > 360; angle -= 360)
		{
		}

		// The body turns toward the sign of moveDirection.x, or +x when it is zero, by one frame's
		// worth of rotateSpeed.
		faceDirection = Vector3.RotateTowards(faceDirection,
			new Vector3(moveDirection.x != 0 ? moveDirection.x : 1, 0, 0),
			rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * Time.deltaTime, 1000);
		if (!(faceDirection.x >= 0)) angle = 360 - angle;
		_animation["zapcircle" + (wandNumber != 1 ? wandNumber.ToString() : string.Empty)].normalizedTime = angle / 360;
		// Sample applies the frozen pose at once instead of waiting for the animation update.
		_animation.Sample();
	}

	public virtual void ClearZapAngle(int equipmentIndex) => zapping = false;

	public virtual void SetThrowAngle(float angle, float power, int equipmentIndex)
	{
		// Unlike zapping, the suffix is the raw equipment index, so index 0 uses the unsuffixed
		// clips.
		var suffix = equipmentIndex != 0 ? equipmentIndex.ToString() : string.Empty;
		var circleState = _animation["throwcircle" + suffix];
		var doneState = _animation["throwcircledone" + suffix];
		// Missing clips return before zapping is set, leaving the current pose alone.
		if (!circleState || !doneState) return;
		zapping = true;
		// All other clips stop; the two frozen throw clips are blended so their weights sum to 1,
		// with power itself on the circle clip.
		_animation.Stop();
		circleState.enabled = true;
		doneState.enabled = true;
		circleState.speed = 0;
		doneState.speed = 0;
		circleState.weight = power * 2 / 2;
		doneState.weight = 1 - power * 2 / 2;
		for (; angle < 0; angle += 360)
		{
		}

		for (; angle > 360; angle -= 360)
		{
		}

		faceDirection = Vector3.RotateTowards(faceDirection,
			new Vector3(moveDirection.x != 0 ? moveDirection.x : 1, 0, 0),
			rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * Time.deltaTime, 1000);
		if (!(faceDirection.x >= 0)) angle = 360 - angle;
		circleState.normalizedTime = angle / 360;
		doneState.normalizedTime = angle / 360;
		_animation.Sample();
	}

	/// <summary>
	/// Coroutine that blends to the done pose after a throw, then ends the aiming state. If the
	/// clips are missing, yield break leaves zapping unchanged.
	/// </summary>
	public virtual IEnumerator ClearThrowAngle(int equipmentIndex, bool fire)
	{
		if (fire)
		{
			var suffix = equipmentIndex != 0 ? equipmentIndex.ToString() : string.Empty;
			var circleState = _animation["throwcircle" + suffix];
			var doneState = _animation["throwcircledone" + suffix];
			if (!circleState || !doneState) yield break;
			const float throwSpeed = 4f;

			// After a throw, weight moves to the done clip at 4 per second. For example, power 0.6
			// starts doneState at 0.4, which takes about 0.15 s.
			while (doneState.weight < 1)
			{
				yield return null;

				circleState.weight = circleState.weight - Time.deltaTime * throwSpeed;
				doneState.weight = doneState.weight + Time.deltaTime * throwSpeed;
			}
		}

		zapping = false;
	}

	public virtual void SetBowAngle(float angle, int equipmentIndex)
	{
		zapping = true;
		faceDirection = Vector3.RotateTowards(faceDirection,
			new Vector3(moveDirection.x != 0 ? moveDirection.x : 1, 0, 0),
			rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * Time.deltaTime, 1000);
		// Without a bow clip this returns after turning, leaving zapping set.
		if (string.IsNullOrEmpty(bowCircleAnim)) return;
		CrossFadeAnimation(bowCircleAnim);
		if (equipmentIndex >= 0)
		{
			// The weapon's own animation readies alongside the body pose; a negative index means
			// no weapon slot.
			var weapon = equipmentSlots[equipmentIndex] as Weapon;
			if (weapon.anim) weapon.anim.CrossFade("ready");
		}

		_animation[bowCircleAnim].speed = 0;
		for (; angle < 0; angle += 360)
		{
		}

		for (; angle > 360; angle -= 360)
		{
		}

		if (!(faceDirection.x >= 0)) angle = 360 - angle;
		_animation[bowCircleAnim].normalizedTime = angle / 360;
		_animation.Sample();
	}

	/// <summary>
	/// Puts the weapon's animation back to idleAnim.
	/// </summary>
	public virtual void ClearBowAngle(int equipmentIndex)
	{
		zapping = false;
		if (equipmentIndex >= 0)
		{
			var weapon = equipmentSlots[equipmentIndex] as Weapon;
			if (weapon.anim) weapon.anim.CrossFade(idleAnim);
		}
	}

	public virtual void SetCastSelf()
	{
		zapping = true;
		// zapping is set even when no self-cast clip exists.
		if (string.IsNullOrEmpty(zapSelfAnim)) return;
		CrossFadeAnimation(zapSelfAnim);
	}

	/// <summary>
	/// Same frozen-clip scrubbing as SetZapAngle, using zapCircleAnim; it returns after turning
	/// when no clip exists.
	/// </summary>
	public virtual void SetCastAngle(float angle)
	{
		zapping = true;
		faceDirection = Vector3.RotateTowards(faceDirection,
			new Vector3(moveDirection.x != 0 ? moveDirection.x : 1, 0, 0),
			rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * Time.deltaTime, 1000);
		if (string.IsNullOrEmpty(zapCircleAnim)) return;
		for (; angle < 0; angle += 360)
		{
		}

		for (; angle > 360; angle -= 360)
		{
		}

		CrossFadeAnimation(zapCircleAnim);
		_animation[zapCircleAnim].speed = 0;
		if (!(faceDirection.x >= 0)) angle = 360 - angle;
		_animation[zapCircleAnim].normalizedTime = angle / 360;
		_animation.Sample();
	}

	public virtual void ClearCastAngle() => zapping = false;
	
	/// <summary>
	/// Reports true only when the recovery rate clamps to zero.
	/// </summary>
	public virtual bool NonHealing() => !(MonsterRecover(xpLevel, (int)regeneration.Value()) > 0);

	/// <summary>
	/// Rate is (level + 2.5·regeneration + 1) / 30, clamped to [0, 0.5]. For example, level 4 and
	/// regeneration 2 give 10/30 ≈ 0.33; level 14 and regeneration 0 give exactly 0.5.
	/// </summary>
	public static float MonsterRecover(int xpLvl, int regenerationValue)
	{
		var rate = (xpLvl + regenerationValue * 2.5f + 1f) / 30f;
		if (!(rate >= 0)) rate = 0;
		if (!(rate <= 0.5f)) rate = 0.5f;
		return rate;
	}
}
