/*
 * Handles a creature's death as a coroutine, and animates creatures in the start room and the
 * final appearance. Die sets hp to zero, shares experience among the attacker, the player and
 * nearby tame creatures, and reports the kill. It then either lets an amulet of life saving
 * restore the creature, or scatters a monster's loot, meat and spawn and ragdolls it, or ends the
 * player's game after optional co-op and debug waits. StartRoomBehavior runs every frame for as
 * long as the creature exists, reading startRoomMode and startRoomForwardness, which other code
 * can change, to step the creature forward or back, walk it away or jump it down the stairs.
 * AppearEffect swings the creature along a fixed arc and then floats its amulet with particles.
 */
using UnityEngine;
using System.Collections;
public partial class Creature : MonoBehaviour, SimpleIndexable {
	public IEnumerator Die (string cause, Creature attacker, Vector3 from) {
		// Kept so that a co-op player who died of starvation gets this hp back if the hunger is
		// cured while waiting.
		float oldHP = hp;
		hp = 0;
		
		UnstickFromAll();
		
		// When invisibility was on and turning it off succeeds, the creature was unseen until now,
		// so kill messages are suppressed; if it stays on, only Player.CanSee decides.
		bool youSeeMe = true;
		bool oldInvis = invisibility.On();
		invisibility.Set (false);
		if (oldInvis && !invisibility.On()) {
			youSeeMe = false;
		}
		
		if (sweep) {
			sweep.SetActive (false);
		}
		
		// Only the branch for an attacker other than this creature reads this value, so -1 never
		// reaches GainXP.
		int xpGain = -1;
		if (attacker) {
			if (attacker != this) {
				xpGain = XPValue();
				// If the attacker's belief claims the body, death stops here with hp at 0,
				// skipping kill counters, messages, drops and ragdoll.
				if (attacker.belief != null && attacker.belief.TakeTheDead (attacker, this, from)) {
					yield break;
				}
				if (attacker.IsPlayer()) {
					Player.achieve.killCreatures.Add (monsterType.name);
					float modeScale = Player.nightmareMode.Value();
					if (modeScale != 0) {
						// A nightmare mode value of 0 means off and leaves xpGain as is; any other
						// value is truncated and used as an index into the XP table.
						xpGain = (int) (xpGain * Dungeon.nightmareModeXP[(int) modeScale]);
					}
				}
				
				bool bm = Player.beastMastery.Value() > 2;
				
				if (attacker.IsPlayer()) {
					if (bm) {
						Creature[] others = OthersInRange (8, IsTameCreature);
						for (int i = 0; i < others.Length; i++) {
							if (others[i].CanSee (this) || others[i].targetCreature == this)
								others[i].GainXP (Mathf.FloorToInt(xpGain / 8) + Mathf.Min (xpGain, 2));
						}
					}
				} else {
					if (attacker.tame.On() && Player.creature.CanSee (this)) {
						if (attacker.monsterType.race == Race.Construct) {
							WI.GiveTutorial ("constructtame", "You gain experience when you see your constructs kill your enemies.");
							
							// The construct and the player split the experience: for xpGain 15 the
							// player gets 7 and the construct keeps 7 through the GainXP call
							// below.
							Player.creature.GainXP (xpGain / 2);
							xpGain /= 2;
						} else if (attacker.IsMesmerized() && tame.Off() && peace.Off()) {
							WI.GiveTutorial ("temptame", "You gain some experience when you see mesmerized monsters kill your enemies.");
							
							// For xpGain 20 the player gains 20/4 + 2 = 7, and the mesmerized
							// attacker still receives the full 20 below.
							Player.creature.GainXP (Mathf.FloorToInt(xpGain / 4) + Mathf.Min (xpGain, 2));
						} else if (bm) {
							Player.creature.GainXP (Mathf.FloorToInt(xpGain / 4) + Mathf.Min (xpGain, 2));
						}
					}
				}
				// Receives whatever is left after the construct split, and the nightmare scaling
				// when the attacker is the player.
				attacker.GainXP (xpGain);
			}
			
			if (attacker.IsPlayer())
				monsterType.playerKills++;
		}
		
		// Counted for every death, including self-kills and deaths with no attacker; a dying
		// polymorph form undoes it below.
		monsterType.kills++;
		
		bool fenrir = TagBoolean ("Fenrir");
		
		// A polymorphed player loses only the form and returns to the original body, unless
		// polymorph prevention holds (and DiesToNothing is false), in which case real death
		// follows.
		if (this == Player.creature) {
			if (this != Player.originalCreature) {
				if (polymorphPrevention.On() && !DiesToNothing()) {
					WI.DoQuickMessage ("You stay " + monsterType.LabelA() + "!");
				} else {
					WI.DoQuickMessage ("Your " + (!hallucinatedForm ? monsterType.Label1() : hallucinatedForm.name) + " form dies.");
					monsterType.kills--;
					Unpolymorph();
					yield break;
				}							
			}
			
			WI.DoQuickMessage ("You die.");
		} else {
			if (attacker) {
				string action = "kill";
				
				// Picks the verb used in the kill message; a plural sex overrides the race-based
				// "destroy".
				if (monsterType.race == Race.Construct || monsterType.race == Race.Elemental || monsterType.race == Race.Machine || monsterType.race == Race.Vortex || monsterType.race == Race.Gargoyle || monsterType.isUndead)
					action = "destroy";
					
				if (sex == Sex.Plural) 
					action = "eradicate";
				
				if (attacker == this) {
					if (Player.CanSee (this) && youSeeMe)
						WI.DoQuickMessage (attacker.I (action) + " " + Myself());
				} else {
					if (Player.CanSee (this) && youSeeMe)
						WI.DoQuickMessage (attacker.I (action) + " " + Me());
				}
			} else {
				if (Player.CanSee (this) && youSeeMe)
					WI.DoQuickMessage (I() + " " + Is() + " killed.");
			}
		}
		
		// The amulet may be compounded with another item; in that case the compounded item
		// supplies the label and is the one used up. The creature returns to full hp and the
		// coroutine ends.
		if (lifeSaving.On()) {
			Item amuletSavesOurLives = FirstEquippedOrCompounded (Dungeon.ItemTypeOnlyNamed ("amulet of life saving"));
			
			string label = "amulet";
			
			if (amuletSavesOurLives.compoundedWith) {
				label = amuletSavesOurLives.compoundedWith.type.Label();
				amuletSavesOurLives = amuletSavesOurLives.compoundedWith;
			}
			
			if (IsPlayer()) {
				WI.DoMessage ("But wait!", My() + " " + label + " begins to glow!");
				amuletSavesOurLives.IdentifyType();
			} else {
				if (Player.CanSee (this))
					WI.DoQuickMessage ("But wait! " + My() + " " + label + " begins to glow!");
			}
			
			amuletSavesOurLives.UseUp();
			
			hp = hpMax;
			CureAllDeadly();
			
			if (IsPlayer()) {
				WI.DoMessage ("Saved!", IFeel ("much better") + "! The " + label + " crumbles to dust.");
			} else {
				if (Player.CanSee (this))
					WI.DoQuickMessage (IFeel ("much better") + "! The " + label + " crumbles to dust.");
			}
			
			yield break;
		}
		
		{
			// Built for every death but used only for the player's GameOver; for example "You died
			// from a hit from a goblin." becomes "You were killed by a goblin.", and when
			// starving, "You were killed while starving, by a goblin."
			string m = "You died from " + cause + ".";
			m = m.Replace ("You died from a hit from", "You were killed by");
			m = m.Replace ("You died from a bite from", "You were killed by");
			string condition = string.Empty;
			if (hungerStatus >= Hunger.Starved)
				condition = "starving";
			else if (paralysis.On()) 
				condition = "paralysed";
				
			if (!string.IsNullOrEmpty (condition)) {
				m = m.Replace ("died from ", "died while " + condition + ", from ");
				m = m.Replace ("killed by ", "killed while " + condition + ", by ");
			}
			
			m = m.Replace ("a possessed weapon wielding a ", "a possessed ");
			m = m.Replace ("a possessed weapon wielding an ", "a possessed ");
			
			for (int i = 0; i < intrinsic.Length; i++) {
				if (intrinsic[i].useVisual) {
					GameObject going = intrinsic[i].visual;
					if (going)
						Destroy (going);
				}
			}
			
			if (this != Player.creature) {
				// Fixed death drops are added only when the creature has no revives left.
				if (revives <= 0)
					AddInventory (monsterType.deathDrops, false);
				
				// Captured before the creature is removed from the dungeon, so the meat below can
				// still be generated in this room.
				Room lastRoom = currentRoom;
				Dungeon.instance.RemoveCreatureAt (transform.position, this);
				
				if (!string.IsNullOrEmpty (monsterType.deathSpawn)) {
					Creature newFish = Dungeon.instance.GenerateMonster (transform.position, Dungeon.MonsterTypeNamed (monsterType.deathSpawn));
					if (newFish) {
						if (Player.CanSee (newFish))
							WI.DoQuickMessage (monsterType.deathSpawnMessage);
						
						Item[] addToTheirInventory = new Item[0];
						
						foreach (Item item in inventory.items) {
							// Only items whose category appears in deathSpawnTakeInventory pass to
							// the spawned creature, collected into an array that grows by one per
							// item.
							if (System.Array.IndexOf (monsterType.deathSpawnTakeInventory, item.type.category) >= 0) {
								addToTheirInventory = (Item[]) Boo.Lang.Runtime.RuntimeServices.AddArrays (typeof (Item), addToTheirInventory, new Item [] {item});
								if (Player.CanSee (newFish))
									WI.DoQuickMessage (newFish.I ("collect") + " " + item.LabelYour());
							}
						}
						
						newFish.AddToInventory (addToTheirInventory, true, false);
					}
				}
				
				// Tame creatures keep their unworn items instead of dropping them here.
				if (!tame.On())
					DropAllUnworn();
				
				if (!string.IsNullOrEmpty (monsterType.meatItemType) && meatCount > 0) {
					float multiplyItAll = Dungeon.gastronomyMeatMultiplier[(int) Player.gastronomy.Value()];
					// With both random draws at 0.5, a multiplier of 1 and meatCount 2: (0.5 + 0.5
					// × 1 × 1.5) × 2.95 / 2.95 = 1.25, floored to 1 piece.
					int amount = Mathf.FloorToInt ((float) ((rnd.NextDouble() + rnd.NextDouble() * multiplyItAll * 1.5f) * (meatCount + 0.95f) / 2.95f));
	
					for (int i = 0; i < amount; i++) {
						Item meat = Dungeon.ItemTypeNamed (monsterType.meatItemType, rnd).GenerateInactive (lastRoom);
						(meat as Food).SetFromMonster (monsterType);
						meat.IdentifyDetail (false);
						AddToInventory (meat);
					}
				}
				
				// Fenrir's object is destroyed outright, so it gets no ragdoll and no pet-death
				// message.
				if (fenrir) {
					WI.DoQuickMessage ("Fenrir returns to Valhalla.");
					SpawnVisual( "ToValhalla" );
					DestroyGameObject ();
					yield break;
				}
				
				StartCoroutine (Ragdollize (from));
				
				CleanUpExcessiveNearbyRagdolls();
				
				// Only intrinsically tame pets are mourned; the first such death in the session
				// gets a full dialog, and later ones get a quick message.
				if (tame.On() && tame.Intrinsically()) {
					bool canSeeIt = Player.CanSee (this);
					string message = "You have a sad feeling as " + LabelThe() + " dies.";
					if (monsterType.race == Race.Construct) {
						message = "You have a disappointed feeling as " + LabelThe() + " " + Is() + " destroyed.";
					}
					if (!canSeeIt) {
						message = "You have a sad feeling for a moment, then it passes.";
					}
					if (firstDeadPet) {
						firstDeadPet = false;
						WI.DoMessage (canSeeIt ? LabelThe() : "R.I.P.", message);
					} else {
						WI.DoQuickMessage (message);
					}
				}
			} else {
				// The player lingers at 0 hp each frame until something raises hp, the player
				// picks the only option (answer 0, to die), or every player is dead or dying.
				if (Dungeon.gameMode == GameMode.CoOp) {
					WI.DoModalDialog ("You Die", "The thread through the elsespace pulls life force from your friends! They're coming to save you!", new string[]{"\"Leave me! Save yourselves!\" (die)"});
					
					// When the death came from starvation, curing the hunger during the wait
					// restores the saved hp, which lets the loop end.
					bool starvedSmart = HungerStatus() == Hunger.Starved;									
										
					while (hp <= 0 || HungerStatus() == Hunger.Starved) {
						if (_animation) {
							_animation [paralysisAnim].speed = 0;
							CrossFadeAnimation (paralysisAnim, 5f);
						}
						
						if (starvedSmart && HungerStatus() != Hunger.Starved) {
							hp = oldHP;
						}	
						
						if (WI.messageAnswer == 0)
							break;
						
						if (PlayerInfo.AllDeadOrDying() && !Player.InDebugMode()) {
							StartCoroutine (WI.instance.EndMode());
							break;
						}
						yield return null;
					}
					// hp above 0 means the player was rescued during the wait, so the game ends
					// the waiting mode and resumes instead of ending.
					if (hp > 0) {
						StartCoroutine (WI.instance.EndMode());
						WI.DoQuickMessage ("You recover!");
						yield break;
					}
				}
				
				if (Player.InDebugMode()) {
					// Answer 0 is "No": the player is cured of deadly effects, given 20 hp and
					// survives.
					yield return WI.DoModalDialog ("Cheat", "Die?", new string [] {"No", "Die"});
					if (WI.messageAnswer == 0) {
						if (Player.CanSee (this))
							WI.DoQuickMessage ("But wait!");
						CureAllDeadly();
						AddHP (20, 0);
						if (Player.CanSee (this))
							WI.DoQuickMessage (IFeel ("much better") + "!");
						yield break;
					}
				}
															
				StartCoroutine (Ragdollize (from));
				
				Player.GameOver (m);
			}
		}
	}

	/// <summary>
	/// Static, so it is shared by every creature: only the first mourned pet death uses the full
	/// dialog.
	/// </summary>
	static public bool firstDeadPet = true;
	
	[System.NonSerialized]
	public bool noSweeps = false;
	
	[System.NonSerialized]
	public StartRoomMode startRoomMode = StartRoomMode.NotVisible;
	[System.NonSerialized]
	public float startRoomForwardness = 0;
	[System.NonSerialized]
	static public Vector3 petStartOffset = new Vector3 (0, 2.5f, -0.5f);
	public IEnumerator StartRoomBehavior (Vector3 startRoomLadderPos, bool alreadySelected, bool inVisibleSet) {
		noSweeps = true;
		ProcessAnimations();
		
		_animation.Stop();
		_animation [IdleAnim()].speed = idleAnimationSpeed;
		CrossFadeAnimation (IdleAnim());
		
		// A creature that is visible but not selected on desktop starts between -2.1 and -3.6
		// (e.g. -2.85 for a random 0.5) and walks in at speed 4 until it reaches 0.
		if (!inVisibleSet) {
			startRoomForwardness = -2.3f;
			startRoomMode = Creature.StartRoomMode.NotVisible;	
		} else {
			if (alreadySelected) {
				startRoomMode = Creature.StartRoomMode.StepUp;
				startRoomForwardness = 1;
			} else if (WI.mobile) {
				startRoomMode = Creature.StartRoomMode.Wait;
				startRoomForwardness = 0;
			} else {
				startRoomMode = Creature.StartRoomMode.Wait;
				startRoomForwardness = -2.1f - Random.value * 1.5f;
			}
		}
		
		// Stored locally and converted through the parent every frame, so the staging follows the
		// parent if it moves.
		Vector3 originalForwardness = transform.forward;
		Vector3 originalPosition = transform.localPosition;
		
		string idleState = IdleAnim();
		if (!WI.mobile && _animation["idlestaff"])
			idleState = "idlestaff";

		// xSize 1 gives 1.4; any xSize under 0.5 gives the 0.7 minimum.
		float stepDistance = Mathf.Max (1.4f * monsterType.xSize, 0.7f);
		
		ClassInfo pci = monsterType.PlayerClassInfo();
		string stepUpState = null;
		string stepBackState = null;
		// Class-specific step clips become extra animation states on their own layer, limited to
		// one named transform when one is given.
		if (pci != null) {
			if (pci.stepUpAnimation) {
				stepUpState = "stepup";
				_animation.AddClip (pci.stepUpAnimation, stepUpState);
	
				if (!string.IsNullOrEmpty (pci.stepUpAnimationMixingTransform)) {
					_animation [stepUpState].AddMixingTransform (Util.FindRecursively (_animation.transform, pci.stepUpAnimationMixingTransform));
				}
				
				_animation [stepUpState].layer = pci.stepUpAnimationLayer;
			}
			if (pci.stepBackAnimation) {
				stepBackState = "stepback";
				_animation.AddClip (pci.stepBackAnimation, stepBackState);
				
				if (!string.IsNullOrEmpty (pci.stepBackAnimationMixingTransform)) {
					_animation [stepBackState].AddMixingTransform (Util.FindRecursively (_animation.transform, pci.stepBackAnimationMixingTransform));
				}
				
				_animation [stepBackState].layer = pci.stepBackAnimationLayer;
			}
		}
		
		// Runs until the creature is destroyed; nothing inside ends the loop.
		while (this) {			
			Vector3 basePos = transform.parent.TransformPoint (originalPosition);
			
			var mode = startRoomMode;
			if (mode == StartRoomMode.StepUp) {
				if (!gameObject.activeSelf)
					SetActive(true);
					
				// Moving from 0, stepping up takes half a second, and the value is then held at
				// exactly 1.
				if (startRoomForwardness < 1) {
					_animation [walkAnim].speed = 0.5f;
					startRoomForwardness += Time.deltaTime * 2;
					CrossFadeAnimation (walkAnim);
				} else {
					startRoomForwardness = 1;
					if (!_animation.IsPlaying (idleState))
						CrossFadeAnimation (idleState);
				}
				
				if (!string.IsNullOrEmpty (stepUpState)) {
					if (!_animation.IsPlaying (stepUpState))
						CrossFadeAnimation (stepUpState);
				}
			} else if (mode == StartRoomMode.Wait || mode == StartRoomMode.NotVisible) {
				// Waiting targets 0 and hiding targets -2.3; the creature backs off at 1 unit per
				// second, comes forward at 4, and both directions are clamped to the target.
				float fBack = startRoomMode == StartRoomMode.Wait ? 0 : -2.3f;
				if (startRoomForwardness > fBack) {
					_animation [walkAnim].speed = -0.25f;
					startRoomForwardness -= Time.deltaTime;
					if (startRoomForwardness < fBack) startRoomForwardness = fBack;
					CrossFadeAnimation (walkAnim);
				} else if (startRoomForwardness < fBack) {
					if (startRoomMode == StartRoomMode.Wait && !gameObject.activeSelf) {
						SetActive (true);
					}
					
					_animation [walkAnim].speed = 1.1f;
					startRoomForwardness += Time.deltaTime * 4;
					if (startRoomForwardness > fBack) startRoomForwardness = fBack;
					CrossFadeAnimation (walkAnim);
				} else {
					CrossFadeAnimation (idleState);
					
					// Only on arrival does active state follow the mode: shown when waiting,
					// hidden when not visible.
					bool shouldBeActive = startRoomMode == StartRoomMode.Wait;
					if (shouldBeActive != gameObject.activeSelf)
						SetActive (shouldBeActive);
				}
				
				if (!string.IsNullOrEmpty (stepBackState)) {
					if (!_animation.IsPlaying (stepBackState))
						CrossFadeAnimation (stepBackState);
				}
			} else if (mode == StartRoomMode.WalkAway) {
				// Unclamped, so forwardness keeps falling for as long as this mode lasts.
				_animation [walkAnim].speed = -0.5f;
				startRoomForwardness -= Time.deltaTime * 2;
				CrossFadeAnimation (walkAnim);
				// Off stage it leaves the game, as NotVisible does at the same depth.
				if (startRoomForwardness < -2.3f) SetActive (false);
				
				if (!string.IsNullOrEmpty (stepBackState)) {
					CrossFadeAnimation (stepBackState);
				}
			} else if (mode == StartRoomMode.GoDownStairs || mode == StartRoomMode.PetGoDownStairs) {
				startRoomForwardness += Time.deltaTime * 1.9f;
				CrossFadeAnimation (jumpAnim);
	
				// Counting from forwardness 1, the hop height 2.5 × (0.36 − n²) is 0 at 1, peaks
				// at 0.9 at 1.6 and is back to 0 at 2.2, where the Hermite blend toward the ladder
				// has reached 0.96.
				float normalTime = startRoomForwardness - 1 - 0.6f;
				
				Vector3 otherPos = startRoomLadderPos;
				if (startRoomMode == StartRoomMode.PetGoDownStairs)
					otherPos += petStartOffset;
					
				Vector3 newPos = Easing.Hermite (basePos + originalForwardness * stepDistance, transform.parent.TransformPoint (otherPos), (startRoomForwardness - 1) * 0.8f);
					
				newPos.y += 2.5f * (0.36f - normalTime * normalTime);
				transform.position = newPos;
								
				if (startRoomMode == StartRoomMode.PetGoDownStairs) {
					// The pet turns to face the side of the room below that has the path.
					var desiredRotation = Quaternion.LookRotation (new Vector3 (Dungeon.instance.startRoomBelow.HasPathLeft() ? -1 : 1, 0, 0));
					transform.rotation = Quaternion.RotateTowards (transform.rotation, desiredRotation, Time.deltaTime * 200);	
				} else {
					transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.LookRotation (new Vector3 (0, 0, 1)), Time.deltaTime * 200);				
				}
				
				yield return null;
				// Skips the shared placement below, which would overwrite the jump position.
				continue;
			}
			
			// Outside 0..1 the motion is linear, so walking off stage keeps going; inside it is
			// eased, and both pieces meet at 0 and at stepDistance.
			if (startRoomForwardness < 0 || startRoomForwardness > 1) {
				transform.position = basePos + originalForwardness * startRoomForwardness * stepDistance;
			} else {
				transform.position = basePos + originalForwardness * Easing.InOutQuad (0, stepDistance, startRoomForwardness);
			}
	
			yield return null;
		}
	}

	
	public IEnumerator AppearEffect () {
		Vector3 movefrom = transform.position;
		
		Quaternion rotationfrom = transform.rotation;
		Quaternion rotationto = Quaternion.Euler (0, 180, 0);
		
		if (_animation) {
			_animation.Stop();
			_animation [IdleAnim()].speed = idleAnimationSpeed;
			_animation.Play (jumpAnim);
		}
		
		float speed = 1.5f;
		float particleSpeed = 0.7f;
		
		// t is clamped to 1 so the last frame lands exactly on the end pose before the loop
		// breaks.
		for (float t = 0; ; t += Time.deltaTime * speed) {
			if (t > 1f) t = 1f;
			// Absolute coordinates: height climbs from 9 to 12 over the first half and falls back
			// to 10 by the end; both branches give 12 at t = 0.5.
			movefrom.y = t > 0.5f ? 10 + 2 * Mathf.Sqrt (2 - t * 2) : 9 + 3 * Mathf.Sqrt (t * 2);
			movefrom.z = Mathf.Lerp (0.5f, 3, t);
			transform.position = movefrom;
			transform.rotation = Quaternion.Lerp (rotationfrom, rotationto, t);
			
			if (t > 0.5f && _animation)
				CrossFadeAnimation (idleAnim);
			
			yield return null;
			
			if (t >= 1f) break;
		}
		
		Item amulet = FirstInventoryItem (Dungeon.ItemTypeNamed ("Amulet of Zaw", ItemCategory.Amulet));
		
		// The particles are created even when no amulet is found, but are attached and animated
		// only when it is.
		GameObject particles = Instantiate (Dungeon.instance.winAmuletParticles);	
		
		if (amulet) {
			particles.transform.parent = Util.FindRecursively (amulet.transform, "Point light");
			particles.transform.localPosition = Vector3.zero;
			
			if (!amulet.equipped) {
				amulet.transform.position = transform.position + new Vector3 (0, 2, 0);
				amulet.SetActive (true);
			}
			
			Light particleLight = particles.GetComponentInChildren<Light>();
			
			// Made kinematic so physics does not fight the scripted floating.
			Rigidbody [] rs = amulet.gameObject.GetComponentsInChildren<Rigidbody>(true);
			foreach (Rigidbody r in rs)
				r.isKinematic = true;
			
			movefrom = amulet.transform.position;
	
			// Ends when t reaches 20 (about 28.6 seconds at 0.7) or when the amulet is destroyed;
			// Lerp clamps t, so the noise wobble reaches its full size of 2 after about 1.4
			// seconds while the rise and the light keep growing.
			for (float t = 0; t < 20f && amulet; t += Time.deltaTime * particleSpeed) {
				float useT = Mathf.Lerp (0, 2, t);
				amulet.transform.position = movefrom + new Vector3 (SimplexNoise.Noise (movefrom, Time.time / 3) * useT, t, SimplexNoise.Noise (movefrom, Time.time / 3 + 100f) * useT);
				particleLight.intensity = t * 0.7f;
				
				yield return null;
			}
		}
	}
}
