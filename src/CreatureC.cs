/*
 * Movement, jumping, gravity, idle and attack animation choice, and pushing apart of overlapping
 * creatures for Creature. Each update, UpdateSmoothedMovementDirection turns control input into
 * moveDirection, moveSpeed, faceDirection and _characterState. ApplyJumping and Jump set
 * verticalSpeed, and ApplyGravity then brings it back down, so these methods share state through
 * _characterState, verticalSpeed, jumpInProgress and jumpReachedApex. DoAttack copies the control*
 * fields into the attack fields, picks an animation with fallbacks and times it to the attack
 * duration. It then looks up the child objects named "Sweep-<anim>" that CalculateAttackSweeps
 * creates.
 */
using UnityEngine;
using System;
using System.Collections;
using SpriteTileMap;

public partial class Creature : MonoBehaviour, SimpleIndexable
{
	/// <summary>
	/// Builds a ribbon mesh that traces the weapon transform through one attack animation, or
	/// reuses one cached per animation name in monsterType.sweepPrefabs, then adds an inactive copy
	/// as a child of this creature using sweepMaterial.
	/// </summary>
	public virtual void CalculateAttackSweeps (string animName) {
		if (noSweeps) {
			return;
		}

		GameObject sweepPrefab = null;
		// Without a monsterType there is no cache, so every call builds a fresh prefab.
		if (monsterType != null){
			if (monsterType.sweepPrefabs == null) {
				monsterType.sweepPrefabs = new Hashtable();
			}
			
			if (monsterType.sweepPrefabs.Contains(animName)) {
				sweepPrefab = monsterType.sweepPrefabs[animName] as GameObject;
			}
		}
		if (sweepPrefab == null)
		{
			// Rotation is reset while sampling so the recorded weapon offsets from
			// transform.position are in unrotated space; it is restored after sampling.
			var rot = transform.rotation;
			transform.rotation = Quaternion.identity;
			
			var animState = _animation[animName];
			var weaponXformName = "Weapon";
			// Animations whose name contains "2H" trace the transform named "Weapon2" instead of
			// "Weapon".
			if (animName.IndexOf("2H") >= 0) { weaponXformName += "2"; }
			
			var weaponXform = Util.FindRecursively(_animation.transform, weaponXformName);
			// This only logs, and execution continues into the sampling loop.
			if (!weaponXform) Debug.LogError("No " + weaponXformName + " in " + name + " for animation " + animName);
			
			var sweepWidth = 2.0f;
			var sweepCount = 32;
			// 32 samples give 64 vertices (outer and inner point per sample) and 31 quads of two
			// triangles each, so 31 * 6 = 186 indices.
			var sweepVertices = new Vector3[sweepCount * 2];
			var sweepUVs = new Vector2[sweepCount * 2];
			var sweepTriangles = new int[(sweepCount - 1) * 2 * 3];
			
			_animation.cullingType = AnimationCullingType.AlwaysAnimate; // temporary, otherwise sampling won't change the weapon transform
			
			_animation.Play(animName);
			for (var j = 0; j < sweepCount; j++)
			{
				// frac runs from 0 up to 31/32, so the sample at normalizedTime 1 is never taken;
				// for example j = 16 samples the pose halfway through.
				var frac = j * 1.0F / sweepCount;
				animState.normalizedTime = frac;
				_animation.Sample();
				
				sweepVertices[j * 2 + 0] = weaponXform.transform.position - transform.position; // outside point
				// The inner edge lies sweepWidth (2 units) along the weapon's negative up axis
				// from the outer point.
				sweepVertices[j * 2 + 1] = sweepVertices[j * 2 + 0] - weaponXform.up * sweepWidth; // inside point
				sweepUVs[j * 2 + 0] = new Vector2(frac, 1.0f); // top edge
				sweepUVs[j * 2 + 1] = new Vector2(frac, 0.0F); // bottom edge
			}
			
			for (var j = 0; j < sweepCount - 1; j++)
			{
				// Indices are filled back to front: for j = 0 the slots hold 3,1,0,2,3,0, giving
				// triangles (3,1,0) and (2,3,0) across the quad between samples 0 and 1.
				sweepTriangles[j * 6 + 2] = j * 2 + 0;
				sweepTriangles[j * 6 + 1] = j * 2 + 1;
				sweepTriangles[j * 6 + 0] = j * 2 + 3;
				sweepTriangles[j * 6 + 5] = j * 2 + 0;
				sweepTriangles[j * 6 + 4] = j * 2 + 3;
				sweepTriangles[j * 6 + 3] = j * 2 + 2;
			}
			// Disables the state that Play and Sample drove, so the sampled pose does not go on
			// playing.
			_animation[animName].enabled = false;
			
			var sweepMesh = new Mesh();
			
			sweepMesh.vertices = sweepVertices;
			sweepMesh.uv = sweepUVs;
			sweepMesh.triangles = sweepTriangles;
			
			// Normals follow the triangle winding chosen above.
			sweepMesh.RecalculateNormals();
			sweepMesh.RecalculateBounds();
			
			_animation.cullingType = AnimationCullingType.BasedOnRenderers;
			transform.rotation = rot;
			
			
			sweepPrefab = new GameObject("Sweep-" + animName);
			
			// The shared holder is created once and set inactive, so prefab templates parented
			// under it are never rendered; it goes under Dungeon.instance when one exists.
			if (!sweepParent) {
				var sweepHolder = new GameObject("Sweeps");
				sweepParent = sweepHolder.transform;
				if (Dungeon.instance) {
					sweepParent.parent = Dungeon.instance.transform;
				}
				sweepHolder.SetActive(false);
			}
			
			sweepPrefab.transform.parent = sweepParent;
			(sweepPrefab.AddComponent(typeof(MeshFilter)) as MeshFilter).mesh = sweepMesh;
			sweepPrefab.AddComponent(typeof(MeshRenderer));
			if (monsterType != null) monsterType.sweepPrefabs.Add(animName, sweepPrefab);
		}
		
		
		// The working copy sits at the creature's position and rotation as its child, named so
		// that DoAttack can find it with transform.Find, and stays inactive here.
		GameObject binst = Instantiate (sweepPrefab, transform.position, transform.rotation) as GameObject;
		binst.name = "Sweep-" + animName;
		binst.transform.parent = transform;
		binst.GetComponent<Renderer>().sharedMaterial = sweepMaterial;
		binst.SetActive(false);
	}
	
	/// <summary>
	/// True when the engulfing creature flies (checked up the engulfer chain), when gravity is
	/// below 1, or when levitation is on.
	/// </summary>
	public virtual bool Flying()
	{
		Creature e = Engulfer();
		return (e && e.Flying()) || gravity < 1 || levitation.On();
	}
	
	public virtual void UpdateSmoothedMovementDirection (float deltaT) {
		// propel is a countdown during which input is ignored and moveSpeed decays; with deltaT
		// 0.02 the lerp factor is 0.1, so speed drops by 10% per frame. When it runs out, motion
		// and control are zeroed.
		if (propel > 0) {
			propel -= deltaT;
			if (propel > 0) {
				moveSpeed = Mathf.Lerp(moveSpeed, 0, deltaT * 5);
			}
			else {
				propel = 0;
				moveSpeed = 0;
				moveDirection = Vector3.zero;
				control = (Vector2) Vector3.zero;
			}
			
		}
		else {
			// jump being true selects the ground-walking branch below. Non-fliers start true; the
			// player also needs IsGroundedWithTimeout, and other creatures must not be in the
			// Jumping state.
			bool jump = !Flying();
			if (IsPlayer()) {
				if (!IsGroundedWithTimeout()) jump = false;
			} else {
				// yeah, a bit ugly to put creature specific code here
				if (_characterState == CharacterState.Jumping)
					jump = false;
			}
			
			Vector3 forward = Vector3.forward;
			Vector3 right = Vector3.right;
			
			float horizontal = control.x;
			float vertical = control.y;
			
			// stunDirection scales each input axis, and each of its components flips sign at
			// random times via rnd.PerSecond(0.5f, deltaT), so stunned controls can come out
			// reversed.
			if (stun.On()) {
				horizontal *= stunDirection.x;
				vertical *= stunDirection.y;
				if (rnd.PerSecond(0.5f, deltaT)) stunDirection.x = -stunDirection.x;
				if (rnd.PerSecond(0.5f, deltaT)) stunDirection.y = -stunDirection.y;
			}
			
			// Only horizontal input forms the target direction; vertical input is used by the
			// flying, climbing and airborne branches.
			Vector3 m_CharacterTargetDirection = horizontal * right;
			
			if (IsPlayer() && climbSpeed == 0) {  }
			else if (climbZone) {
				if (climbSpeed != 0) {
					if ((vertical != 0 && horizontal == 0) || (!climbZoneTop && !climbZoneBottom)) jump = false;
				}
				else {
					if (climbZoneTop && horizontal == 0 && vertical < 0) jump = false;
				}
			}
			
			if (jump) {
				_characterState = CharacterState.Idle;
				if (m_CharacterTargetDirection != Vector3.zero) {
					_characterState = CharacterState.Walking;
					
					moveDirection = m_CharacterTargetDirection.normalized;
					
					// special case
					if (Mathf.Sign(m_CharacterTargetDirection.x) != Mathf.Sign(faceDirection.x))
					{
						// When input points opposite the facing, the target gets a large -z
						// component so the turn swings through -z. Movement is held at 1% until
						// the facing's x sign matches the input.
						faceDirection = Vector3.RotateTowards(faceDirection, m_CharacterTargetDirection - new Vector3(0, 0, 999), rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
						moveDirection = Vector3.zero;
						m_CharacterTargetDirection *= 0.01f;
					}
					else
					{
						faceDirection = Vector3.RotateTowards(faceDirection, m_CharacterTargetDirection, rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
					}
					
					faceDirection = faceDirection.normalized;
					faceDirectionTarget = Vector3.zero;
				}
				
				// The lerp factor is speedSmoothing * deltaT; for example 10 * 0.02 = 0.2, moving
				// speed 20% of the way to the target each frame.
				var curSmooth = speedSmoothing * deltaT;
				Log("curSmooth=" + curSmooth);
				
				// Their target speed is target vector length
				var targetSpeed = Mathf.Min(m_CharacterTargetDirection.magnitude, 1.0f);
				
				Log("targetSpeed=" + targetSpeed);
				Log("walkSpeed=" + walkSpeed);
				targetSpeed *= walkSpeed;
				
				// Smooth the speed based on the current target direction
				moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, curSmooth);
				Log("moveSpeed=" + moveSpeed);
			}
			else {
				Log("not grounded");
		
				// Non-player fliers and anything with gravity below 1 take this branch; a
				// levitating player with normal gravity does not.
				if (gravity < 1 || (Flying() && !IsPlayer())) { // flying
					// flying
					jumpReachedApex = true;
			    	// Vertical-only input in a climb zone gets a small sideways pull toward the
			    	// climb line.
			    	if (climbZone && horizontal == 0 && vertical != 0) horizontal = (climbZoneX - transform.position.x) * 0.1f;
					if (m_CharacterTargetDirection == Vector3.zero) _characterState = CharacterState.Idle;
					else _characterState = CharacterState.Walking;
			        // The direction is normalized, then x is scaled by walkSpeed and y by
			        // climbSpeed (or walkSpeed). For input (1,1), walkSpeed 4 and climbSpeed 2
			        // this gives (2.83,1.41), so moveSpeed is 3.16.
			        moveDirection = new Vector3(horizontal, vertical, 0);
			        moveDirection = moveDirection.normalized;
					moveDirection.x *= walkSpeed;
			        moveDirection.y *= climbSpeed > 0 ? climbSpeed : walkSpeed;
					moveSpeed = moveDirection.magnitude;
			        moveDirection = moveDirection.normalized;
					var ftarget = moveDirection;
					// Pure vertical motion keeps the current facing side, so it does not start a
					// turn.
					if (ftarget.x == 0) ftarget.x = faceDirection.x;
					if (Mathf.Sign(ftarget.x) != Mathf.Sign(faceDirection.x))
					{
						faceDirection = Vector3.RotateTowards(faceDirection, ftarget - new Vector3(0, 0, 999), rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
						moveDirection = Vector3.zero;
						// While turning to the other side, movement is stopped and moveSpeed is
						// held at 0.01.
						moveSpeed = 0.01f;
					}
					else faceDirection = Vector3.RotateTowards(faceDirection, ftarget, rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
					faceDirectionTarget = Vector3.zero;

				}
				else if (climbZone && climbSpeed != 0) {
					if (levitation.On()) verticalSpeed = 0;
					
					// Climbing starts when no jump is in progress, or mid-jump once vertical input
					// is given; climbDir keeps the last nonzero vertical input.
					if (_characterState != CharacterState.Climbing) {
						if (!jumpInProgress || vertical != 0) {
							_characterState = CharacterState.Climbing;
							climbDir = vertical;
						}
					}

					if (_characterState == CharacterState.Climbing) {
						jumpReachedApex = true;
						if (vertical != 0) climbDir = vertical;
						if (!zapping) {
							// Climbers turn toward +z, except when walkAnimationForLadderCrossing
							// is set and input is horizontal only.
							if (!walkAnimationForLadderCrossing || vertical != 0) {
								faceDirection = Vector3.RotateTowards(faceDirection, forward, rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
								faceDirectionTarget = Vector3.zero;
							}
							if (walkAnimationForLadderCrossing && horizontal != 0) {
								if (Mathf.Sign(m_CharacterTargetDirection.x) != Mathf.Sign(faceDirection.x))
								{
									faceDirection = Vector3.RotateTowards(faceDirection, m_CharacterTargetDirection - new Vector3(0, 0, 999), rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
									horizontal *= 0.01f;
								}
								else {
									faceDirection = Vector3.RotateTowards(faceDirection, m_CharacterTargetDirection, rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
								}
							}
							faceDirectionTarget = Vector3.zero;
						}
						// Pure vertical input adds the full horizontal offset to climbZoneX; an
						// offset of 0.3 with vertical 1 gives moveSpeed 1.044 * climbSpeed.
						if (horizontal == 0 && vertical != 0) horizontal = climbZoneX - transform.position.x;
				        moveDirection = new Vector3(horizontal, vertical, 0);
						// moveSpeed uses the unnormalized input length, so diagonal input climbs
						// faster than straight input.
						moveSpeed = moveDirection.magnitude * (climbSpeed != 0 ? climbSpeed : walkSpeed);
				        moveDirection = moveDirection.normalized;
					}
				}
				else {
					// jumping
					_characterState = CharacterState.Jumping;
					
					// Pressing down in the air stops horizontal motion for jumpers that don't
					// climb; bodies wider in x than in z also turn toward -z.
					if (climbSpeed == 0 && canJump && vertical < 0) {
						if (monsterType.xSize > monsterType.zSize)
							faceDirectionTarget = new Vector3(0, 0, -1);
						moveDirection.x = 0;
					}

					// Only the player reaches this with Flying() true, because other fliers took
					// the first branch.
					if (Flying()) {
						inAirVelocity = Vector3.zero;
						jumpInProgress = false;
						if (Stuck()) {
							horizontal = 0;
							vertical = 0;
						}
						if (horizontal != 0 || vertical != 0) {
							var curSmooth = speedSmoothing * deltaT;
							moveSpeed = Mathf.Lerp(moveSpeed, walkSpeed, curSmooth);

							moveDirection = m_CharacterTargetDirection.normalized;
							// Vertical speed is eased toward twice the vertical input.
							verticalSpeed = Mathf.Lerp(verticalSpeed, vertical * 2, curSmooth);

							_characterState = CharacterState.Walking;
						}
						else {
							moveSpeed = 0;
							verticalSpeed = 0;
							_characterState = CharacterState.Idle;
						}
						
						RaycastHit hit1;
						// An upward ray of ySize + 0.2 stops rising at ceilings. Otherwise a
						// downward ray from 1 unit above the position pushes up at 1.8 when ground
						// is closer than 0.7 below, and stops descent (ending stoppable
						// levitation) when it is 0.7 to 0.8 below.
						if (verticalSpeed > 0 && Physics.Raycast(transform.position, Vector3.up, out hit1, monsterType.ySize + 0.2f, Layers.AllWalls)) {
							verticalSpeed = 0;
						}else
						if (Physics.Raycast(transform.position + new Vector3(0, 1, 0), -Vector3.up, out hit1, 1.8f, Layers.AllWalls)) {
							if (hit1.distance < 1.7f) verticalSpeed = 1.8f;
							else if (verticalSpeed < 0) {
								verticalSpeed = 0;
								if (levitationStoppable) levitation.Set(false);
							}
						}
					}
					else {
						// In-air control adds acceleration only while inAirVelocity is below
						// walkSpeed * JumpSpeedMin().
						if (horizontal != 0 && inAirVelocity.magnitude < walkSpeed * JumpSpeedMin())
							inAirVelocity += m_CharacterTargetDirection.normalized * deltaT * inAirControlAcceleration;
					}
					
					// Turning in the air aims at z -1, a gentler swing than the -999 used on the
					// ground.
					if (moveDirection.x != 0) {
						if (Mathf.Sign(moveDirection.x) != Mathf.Sign(faceDirection.x))
							faceDirection = Vector3.RotateTowards(faceDirection, new Vector3(moveDirection.x, 0, -1), rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
						else faceDirection = Vector3.RotateTowards(faceDirection, new Vector3(moveDirection.x, 0, 0), rotateSpeed * IntrinsicSpeedMultiplier() * Mathf.Deg2Rad * deltaT, 1000);
						faceDirectionTarget = Vector3.zero;	
					}
					
					// Vertical motion while airborne comes from verticalSpeed, not moveDirection.
					moveDirection.y = 0;
					
					
				}
			}
		}
	}

	public virtual void Jump() {
		
		if (_characterState != CharacterState.Climbing) {
			// Non-players always leave with exactly walkSpeed * JumpSpeedMin(); the player only
			// has slower speeds raised to it. Climbing keeps its speed.
			if (moveSpeed < walkSpeed * JumpSpeedMin() || !IsPlayer()) moveSpeed = walkSpeed * JumpSpeedMin();
		}

		bool jump = jumping.On();
		if (IsPlayer() && Player.acrobatics.Value() > 0) {
			// The mana cost is read by acrobatics level and halved when the jumping effect is on,
			// e.g. 10 becomes 5; if affordable, it is paid and grants the bonus height.
			var req = Dungeon.acrobaticJumpMana[(int) Player.acrobatics.Value()];
			if (jump) req = (int)(req * 0.5f);
			if (req <= mana) {
				mana -= req;
				Player.manaSpentTotal += req;
				jump = true;
			}
		}

		// The extra unit of height needs zero burden. With jumpHeight 2 and gravity 20, speed is
		// sqrt(120) = 10.95 with the bonus and sqrt(80) = 8.94 without.
		verticalSpeed = CalculateJumpVerticalSpeed(jumpHeight + (burden.Total() == 0 && jump ? 1 : 0));
		if (IsPlayer()) verticalSpeed  += 0.2f;
		else {
			if (verticalSpeed < 7) verticalSpeed = 7;
		}
		jumpInProgress = true;
		jumpReachedApex = false;
		lastJumpTime = Time.time;
		lastJumpStartHeight = transform.position.y;
		// Moving the button time back consumes the buffered press, so ApplyJumping will not fire
		// again for it.
		lastJumpButtonTime = -10;
		_characterState = CharacterState.Jumping;
	}
	
	/// <summary>
	/// A press counts for jumpTimeout seconds after lastJumpButtonTime; it fires only if
	/// jumpRepeatTime has passed since the last jump, the creature is grounded (with timeout) or
	/// climbing, and canJump is set.
	/// </summary>
	public virtual void ApplyJumping () {
		// Prevent jumping too fast after each other
		if (lastJumpTime + jumpRepeatTime > Time.time)
			return;
		
		if (Time.time < lastJumpButtonTime + jumpTimeout) {
			
			if (IsGroundedWithTimeout() || _characterState == CharacterState.Climbing) {
				if (canJump) Jump();	
			}
		}
	}	
	
	public virtual void ApplyGravity (float deltaT) {
		if (Flying()) return; // flying
		
		// begin new code
		if (jumpInProgress && !jumpReachedApex && verticalSpeed <= 0) jumpReachedApex = true;
		
		// Climbing counts as grounded, and so does the top of a climb zone unless the creature is
		// jumping.
		Boolean grounded = IsGrounded() || _characterState == CharacterState.Climbing || (climbZoneTop && _characterState != CharacterState.Jumping);
		
		// Non-players falling get a probe 0.01 down; on contact they count as grounded and
		// horizontal air velocity becomes half walk speed with its sign kept. lastGroundedTime is
		// also refreshed whenever they are grounded or not falling.
		if (!IsPlayer()) {
			if (!grounded && verticalSpeed < 0) {
			// simple ground touching check: see if the creature can move .01 meters down at all
				ObstacleInfo hit = Dungeon.instance.IfMoveCreature(new Vector3(0, -0.01f, 0), this);
				if (hit.hit) {
					grounded = true; // that's good enough for us
					lastGroundedTime = Time.time;
					if (inAirVelocity.x > 0) inAirVelocity.x = walkSpeed * IntrinsicSpeedMultiplier() * 0.5f;
					else if (inAirVelocity.x < 0) inAirVelocity.x = -walkSpeed * IntrinsicSpeedMultiplier() * 0.5f;
				}
			} else lastGroundedTime = Time.time;
		}
		// end new code
		
		if (grounded) {
			verticalSpeed = 0;
			if (_characterState == CharacterState.Jumping) _characterState = CharacterState.Idle;
			
		}
		else {
			if (verticalSpeed < -2) _characterState = CharacterState.Jumping; // so that can't jump off levitation
				
			// With gravity 20 and deltaT 0.02 speed drops 0.4 per frame, capped at -30.
			verticalSpeed -= gravity * deltaT;
			if (verticalSpeed < -30) verticalSpeed = -30; // terminal velocity?
		}
	}

	public virtual float CalculateJumpVerticalSpeed (float targetJumpHeight){
		// From v = sqrt(2gh), constant deceleration by gravity in ApplyGravity brings the rise to
		// rest at height h.
		return Mathf.Sqrt(2 * targetJumpHeight * gravity);
	}

	/// <summary>
	/// Builds the suffix appended to attack animation names. A climber with no target gets "up",
	/// and when both are climbing the choice is by height. A climber whose target is not climbing
	/// falls through to the general test.
	/// </summary>
	private string AttackDirSuffix(Creature target) {
		if (_characterState == CharacterState.Climbing) {
			if (target) {
				if (target._characterState == CharacterState.Climbing) {
					return target.transform.position.y - transform.position.y > 0 ? "up" : "down";
				}
			} else return "up";
		}

		if (target) {
			
			// Being stuck to the target takes precedence over direction.
			if (target == stuckTo) return "stuckto";
			
			Vector3 delta = target.HotSpot() - HotSpot();
			delta.z = 0;
			delta = delta.normalized;
			// initial: one third cases (top, bottom & middle) should be addressable
			if (delta.y > 0.7f) return "up"; // otherwise use the regular sweeps
			if (delta.y < -0.7f) return "down";
		}
		return "";
	}
	
	public virtual string IdleAnim () {
		
		// A matching special weapon moves to idleSpecialPosition and uses the special idle when at
		// peace; otherwise the weapon is reset to the origin. Without a special weapon, peace
		// alone selects the special idle.
		if (!string.IsNullOrEmpty(monsterType.ai.idleSpecial)) {
		   if (!string.IsNullOrEmpty(monsterType.ai.idleSpecialWeapon) && equipmentSlots.Length > 0 && equipmentSlots[0] &&
			   equipmentSlots[0].type.identifiedName == monsterType.ai.idleSpecialWeapon) {
				if (peace.On()) {
					equipmentSlots[0].transform.localPosition = monsterType.ai.idleSpecialPosition;
					return monsterType.ai.idleSpecial;
				}
				else equipmentSlots[0].transform.localPosition = Vector3.zero;
			} else
		   if (peace.On()) {
				// special cases of idle specials
				
				if (monsterType.name == "baker" && Shop() && Shop().ShopKeeperPresent()) {
					// Within 4 units of an alert baker, the player is faced from -z, tilted 0.6
					// toward them, and the default idle is used. Farther away it faces +z and
					// plays the special idle; when not alert it falls through to the default
					// idles.
					var stopDist = 4f;
					var faceTo = new Vector3(0, 0, -1);
					var faceAway = new Vector3(0, 0, 1);
					var facePlayerOffset = 0.6f;
					
					if (alert.On() && !IsPlayer() && Player.creature && IsAlive()) {
						var playerHotSpot = Player.creature.HotSpot();
						var facePlayerTilt = (playerHotSpot.x < transform.position.x) ? - facePlayerOffset : facePlayerOffset;
						var faceVector = new Vector3(facePlayerTilt, 0, 0);
						if ((playerHotSpot - transform.position).sqrMagnitude < stopDist * stopDist) {
							FaceDirectionAnimated(faceTo + faceVector);
						}
						else {
							FaceDirectionAnimated(faceAway);
							return monsterType.ai.idleSpecial;
						}
					}					
				}
				// end special cases
				else 	return monsterType.ai.idleSpecial;
			}
 		}
		// Priority: levitation, then tame or player, then peaceful, then the plain idle.
		return levitation.On() ? flyAnim : ((tame.On() || IsPlayer()) ? idleTameAnim : (peace.On() ? idlePeacefulAnim : idleAnim));
	}

	public virtual Vector3 MaybeConfusedTarget (Vector3 t, Vector3 from) {
		// Three uniform angles summed give -90 to 90 degrees, clustered near 0, rotating the
		// target about the z axis around from.
		return confusion.On() ? from + Quaternion.AngleAxis(UnityEngine.Random.Range(-30.0f, 30.0f) + UnityEngine.Random.Range(-30.0f, 30.0f) + UnityEngine.Random.Range(-30.0f, 30.0f), Vector3.forward)*(t - from) : t;
	}
	
	public virtual string SleepAnim () {
		Throne throne = specialWalls as Throne;
		// The throne sleep animation is used only on a Throne that also has that clip.
		bool atThrone = throne && _animation["sleep-throne"];
		return atThrone ? "sleep-throne" : sleepAnim;
	}
	
	public virtual void CrossFadeAnimation (string a)
	{
		CrossFadeAnimation(a, 0.3f);
	}
	
	public virtual void CrossFadeAnimation (string a, float fadeLength)
	{
		// The player's fade is scaled by Time.timeScale; at 0.5, 0.3 becomes 0.15.
		if (_animation) _animation.CrossFade(a, IsPlayer() ? fadeLength * Time.timeScale : fadeLength);
	}
	
	public virtual void DoAttack ()
	{
		Creature c = this;
		attack = controlAttack;
		attackNumber = controlAttackNumber;
		attackItem = controlAttackItem;
		attackLauncher = controlAttackLauncher;
		var animName = attack.animationName;

		// custom thrown item animation selection
		if (attackItem && attackItem.type.category == ItemCategory.Weapon && !(attackItem is MusicalInstrument)) {
			if (animName == "swingT" && (!_animation[animName] || !HaveFreeOffhand(attackItem))) animName = "swing";
			if (animName == "thrustT" && (!_animation[animName] || !HaveFreeOffhand(attackItem))) animName = "thrust";

			if (!string.IsNullOrEmpty(animName) && !animName.EndsWith("T")) {
				// FindEquipmentIndex + 1 is 0 when the item isn't equipped; in slot 0, "swing"
				// becomes "swing1H1".
				var equipIndex = FindEquipmentIndex(attackItem) + 1;
				if (equipIndex != 0) {
					var numHands = 1;
					animName += equipIndex + "H" + numHands;
				}
			}
		}
		else if (animName == string.Empty && _animation) {
			animName = "swing1H1";
		}
		
		attackTarget = controlAttackTarget;
		
		currentAttackAnim = animName;
		var animState = (AnimationState) null;

		if (!string.IsNullOrEmpty(animName)) {
			var dirSuffix = c.AttackDirSuffix(attackTarget);
			if (animName == "swingT" && dirSuffix != string.Empty) {
				// temporary fix, have to add all throw down/up anims for all monsters, but that works for no swingT specific dir anims
				animName = "swing1H1";
			}
			
			// Fallbacks run from name plus suffix, to swing in place of thrust or pound with the
			// suffix, to the name without suffix, to "swing1H1". For example, a missing
			// "thrust1H1up" tries "swing1H1up", then "swing1H1".
			currentAttackAnim = animName + dirSuffix;
			animState = _animation[currentAttackAnim];
			
			if (!animState) {
				if (animName.StartsWith("thrust")) {
					animName = "swing" + animName.Substring(6);
					currentAttackAnim = "swing" + currentAttackAnim.Substring(6);
					animState = _animation[currentAttackAnim];
				}
				else if (animName.StartsWith("pound")) {
					animName = "swing" + animName.Substring(5);
					currentAttackAnim = "swing" + currentAttackAnim.Substring(5);
					animState = _animation[currentAttackAnim];
				}
				if (!animState) {
					currentAttackAnim = animName;
					animState = _animation[currentAttackAnim];
					if (!animState) {
						currentAttackAnim = "swing1H1";
						animState = _animation[currentAttackAnim];
					}
				}
			}
		}
		
		if (controlAttackNow) {
			attacking = true;
			if (sweepMaterial) sweepMaterial.mainTexture = !attackItem ? null : attackItem.type.weaponSweepTexture;
			var duration = attack.duration;
			// An improvised weapon's duration multiplies the monster's own attack duration; the
			// player wielding more than one weapon divides it by the dual-wield speed for their
			// skill.
			if (attack.type == AttackType.Weapon && attack != monsterType.attacks[attackNumber]){
				// improvised weapon
				duration = monsterType.attacks[attackNumber].duration * duration;
				if (IsPlayer() && CountEquipped(ItemCategory.Weapon) > 1) duration /= Dungeon.dualWieldSpeed[(int)Player.dualWielding.Value()];
			}
			var mult = IntrinsicSpeedMultiplier();
			// A zero speed multiplier cancels the attack.
			if (mult == 0) {
				if (IsPlayer()) WI.DoQuickMessage("You're too burdened to fight.");
				attacking = false;
			}
			else {
				duration /= mult;
				if (IsPlayer() && attack.type == AttackType.Weapon) Sound.swoosh.Play(transform.position, 1, 0.3f/duration - 0.9f); // 0.3/duration is relative to central speed constant, -0.9 gets from that to absolute offset of pitch
				attackTimeRemaining = duration;
				// For a 0.5 second attack, attackTimePoint is 0.3.
				attackTimePoint = attackTimeRemaining * 0.6f;
				
				if (animState) {
					// Speed is clip length over duration, so a 1.2 second clip in 0.4 seconds
					// plays at 3x and ends with the attack.
					attackAnimationSpeed = animState.speed = animState.length/attackTimeRemaining;
					// When controlAttackReady is set, the animation continues from the frozen
					// ready pose with no rewind or fade.
					if (!controlAttackReady) _animation.Rewind(currentAttackAnim);
					CrossFadeAnimation(currentAttackAnim, controlAttackReady ? 0 : 0.05f);
					if (sweep) sweep.SetActive(false);
					if (sweepMaterial && sweepMaterial.mainTexture) {
						// Without a textured sweep material, sweep keeps pointing at the object
						// just deactivated.
						var t = transform.Find("Sweep-"+currentAttackAnim);
						sweep = t ? t.gameObject : null;
					}
				} else if (_animation) Debug.LogError("No anim named " + currentAttackAnim + " or " + attack.animationName + c.AttackDirSuffix(attackTarget), this);
			}
		}
		else { 
			if (animState) {
				// Speed 0 holds the rewound first frame as a ready pose.
				attackAnimationSpeed = animState.speed = 0; // restore position at start
				_animation.Rewind(currentAttackAnim);
				CrossFadeAnimation(currentAttackAnim);
			}
		}
		if (!animState && !string.IsNullOrEmpty(currentAttackAnim)) { // no use above, but signals no animation on which to time the attacks
			Debug.LogError("No animation for = " + currentAttackAnim, this);
			currentAttackAnim = "";
		}
	}
	
	public virtual bool PushAround (Creature oc, float deltaT) { return PushAround(this, oc, deltaT); }
	
	/// <summary>
	/// Separates two creatures along z. After the swap c has the larger z and moves up by 2 *
	/// zSpeed * deltaT (0.04 for zSpeed 1 at deltaT 0.02), while oc moves down by the same amount.
	/// Climbing or jumping creatures are not pushed.
	/// </summary>
	private static bool PushAround (Creature c, Creature oc, float deltaT) {
		if (oc._characterState == CharacterState.Climbing || 
			oc._characterState == CharacterState.Jumping) return false;
		if (c._characterState == CharacterState.Climbing || 
			c._characterState == CharacterState.Jumping) return false;

		var myPos = c.transform.position.z; // swap if we're not the bigger
		var otherPos = oc.transform.position.z;
		if (myPos < otherPos) { // swap
			var cTemp = c;
			c = oc;
			oc = cTemp;
			var posTemp = myPos;
			myPos = otherPos;
			otherPos = posTemp;
		}
		
		// both push each other 1 shell zSpeed per sec
		var mdelta = c.monsterType.zSpeed * deltaT * 2; // positive delta
		var odelta = -mdelta; // and negative
		var maxPos = (c.CurrentRoom().isPassage ? maxCreatureZPassage : maxCreatureZ) - c.monsterType.zSize / 2;
		var minPos = minCreatureZ + oc.monsterType.zSize / 2;
		
		// If one side can't move, the other moves double (0.08 in the example); if both can't,
		// both deltas end at 0. Each side is otherwise clamped to its z limit.
		if (myPos >= maxPos || c.paralysis.On() || c.frozen.On() || c.sleep.On()) // paralyzed, frozen or sleeping creatures don't budge
		{
			odelta *= 2;
			mdelta = 0;
		}
		else
		{
			if (myPos + mdelta > maxPos) mdelta = maxPos - myPos;
		}
		
		if (otherPos <= minPos || oc.paralysis.On() || oc.frozen.On() || oc.sleep.On())
		{
			mdelta *= 2;
			odelta = 0;
		}
		else
		{
			if (otherPos + odelta < minPos) odelta = minPos - otherPos;
		}
		
		var free1 = !Dungeon.instance.TryMoveCreatureAt(c.transform.position, c.transform.position + new Vector3(0, 0, mdelta), c).hit;
		var free2  = !Dungeon.instance.TryMoveCreatureAt(oc.transform.position, oc.transform.position + new Vector3(0, 0, odelta), oc).hit;
		if (c.logger != null) c.Log(free1 || free2 ? "Pushed around " + mdelta + "," + odelta : "Cannot push around");
		// True when either move was not blocked.
		return free1 || free2;
	}
	
	//set new room when player changes room
	public virtual void SetNewPlayerRoom(Room newRoom)
	{
		if (newRoom != currentRoom)
		{
			// A section change counts when either room is null or the two lie in different
			// sections.
			bool changedSect = !newRoom || !currentRoom || !MapLayer.SameSection(newRoom, currentRoom);
			// Exit runs on the old room before the new room's enter and the room-change notice.
			if (currentRoom) currentRoom.PlayerExit();
			var oldRoom = currentRoom;
			currentRoom = newRoom;
			if (currentRoom) {
				currentRoom.PlayerEnter();
				Player.OnRoomChange(oldRoom, currentRoom);
			}
			if (changedSect || !currentRoom) Player.OnChangeSection();
		}
	}
	
	public virtual void DebugCreatureMovement (string label, ObstacleInfo hit)
	{
		if (logger != null) Log(label + " " + hit);
	}
	
	// called when player is not carrying any jumping equipment, but wants to jump
	public virtual bool TooLoadedToJump() {
		// The player with acrobatics tolerates a burden total up to 1. Anyone else is too loaded
		// with any burden while the jumping effect is off.
		return (this == Player.creature && Player.acrobatics.Value() > 0) ? burden.Total() > 1 : (jumping.Off() && burden.Total() > 0);
	}
}
