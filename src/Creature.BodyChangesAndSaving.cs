using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Changes of body (polymorph, revival, corpses and ragdolls), spells, eggs, visuals, and saving
/// and loading all creatures.
/// </summary>
public partial class Creature : MonoBehaviour, SimpleIndexable
{
	[NonSerialized] public Creature originalForm;
	float unpolymorphTime;
	float nextCastTime;

	partial class RagdollInfo
	{
		/// <summary>
		/// Gives a bone its own physics body: a rigidbody spun by the random vector and a collider.
		/// </summary>
		public virtual void AddComponents(GameObject go, Vector3 spin)
		{
			gameObject = go;
			rigidbody = go.GetComponent<Rigidbody>();
			if (!rigidbody) rigidbody = (Rigidbody)go.AddComponent(typeof(Rigidbody));
			rigidbody.isKinematic = false;
			rigidbody.detectCollisions = true;
			rigidbody.angularVelocity = spin;
			collider = go.GetComponent<Collider>();
			if (!collider || go.layer == 14) collider = (Collider)go.AddComponent(typeof(CapsuleCollider));
		}
	}

	public partial struct NameAndMaterial
	{
		public string newMonsterName;
	}

	static string[] ragdollBoneNames = { "hips", "pelvis", "spine", "chest", "neck", "head", "upperarm", "forearm", "thigh", "calf", "shin", "upperleg", "lowerleg", "tail" };

	/// <summary>
	/// Finds the skeleton's parts: the first matching bone is the root entry, then its matching
	/// descendants.
	/// </summary>
	void BuildRagdollInfo()
	{
		var parts = new List<RagdollInfo>();
		foreach (var t in GetComponentsInChildren<Transform>(true))
		{
			if (t == transform) continue;
			var n = t.name.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty);
			foreach (var b in ragdollBoneNames)
				if (n.EndsWith(b) || n.Contains(b + "l") || n.Contains(b + "r") || n.Contains("." + b))
				{
					if (parts.Count == 0 || t.IsChildOf(parts[0].gameObject.transform)) parts.Add(new RagdollInfo { gameObject = t.gameObject });
					break;
				}
		}
		ragdollInfo = parts.ToArray();
	}

	// --- polymorph ---

	public virtual bool IsPolymorphed() { return originalForm; }

	/// <summary>
	/// A form that leaves no body: vortices and elementals just disperse.
	/// </summary>
	public virtual bool DiesToNothing() { return monsterType.race == Race.Vortex || monsterType.race == Race.Elemental; }

	/// <summary>
	/// Turns into a new creature of type mt that carries everything; the original body waits,
	/// hidden, to be returned to by Unpolymorph.
	/// </summary>
	public virtual Creature BecomeMonster(MonsterType mt)
	{
		if (mt == null || mt == monsterType) return this;
		if (originalForm && mt == originalForm.monsterType)
		{
			var back = originalForm;
			Unpolymorph();
			return back;
		}
		var orig = originalForm ? originalForm : this;
		var see = Player.CanSee(this);
		var was = LabelThe();
		var form = mt.Generate(transform.position, rnd, false);
		if (!form) return this;
		form.originalForm = orig;
		form.characterName = characterName;
		form.alignment = alignment;
		form.belief = belief;
		form.time = time;
		form.nutrition = nutrition;
		form.mana = mana;
		form.manaMax = manaMax;
		if (tame.Intrinsically()) form.tame.Set(true);
		if (peace.On()) form.peace.Set(true);
		form.unpolymorphTime = (float)time + 500 + rnd.Next(500);
		foreach (var it in (Item[])inventory.items.Clone())
		{
			if (it.equipped) Unequip(it);
			form.AddToInventory(it);
		}
		var player = IsPlayer();
		if (Dungeon.instance) Dungeon.instance.RemoveCreatureAt(transform.position, this);
		if (player)
		{
			form.BecomePlayerBody();
			Player.creature = form;
			form.currentRoom = currentRoom;
		}
		else if (Dungeon.instance) Dungeon.instance.SetCreatureAt(form.transform.position, form);
		if (this == orig) gameObject.SetActive(false);
		else DestroyGameObject();
		if (player) WI.DoQuickMessage("You turn into " + mt.LabelA() + "!");
		else if (see) WI.DoQuickMessage(was + " turns into " + mt.LabelA() + "!");
		return form;
	}

	/// <summary>
	/// A random new form, or the were-form (and back) for a lycanthrope. Polymorph prevention stops it.
	/// </summary>
	public virtual void UncontrolledPolymorph()
	{
		if (polymorphPrevention.On())
		{
			if (IsPlayer()) WI.DoQuickMessage("You shudder for a moment.");
			return;
		}
		if (lycanthropeType != null)
		{
			if (originalForm && monsterType == lycanthropeType) Unpolymorph();
			else BecomeMonster(lycanthropeType);
			return;
		}
		var types = Dungeon.instance.monsterTypes;
		for (int tries = 0; tries < 20; tries++)
		{
			var mt = types[rnd.Next(types.Length)];
			if (mt == monsterType || mt.maxGenerated == 0 || mt.name.StartsWith("_") || !mt.GetPrefab()) continue;
			BecomeMonster(mt);
			return;
		}
	}

	/// <summary>
	/// Returns to the original body, which takes back the items, the time, the food and the mana.
	/// </summary>
	public virtual void Unpolymorph()
	{
		var orig = originalForm;
		if (!orig) return;
		originalForm = null;
		var player = IsPlayer();
		orig.transform.position = transform.position;
		orig.gameObject.SetActive(true);
		orig.time = time;
		orig.nutrition = nutrition;
		orig.mana = mana;
		foreach (var it in (Item[])inventory.items.Clone())
		{
			if (it.equipped) Unequip(it);
			orig.AddToInventory(it);
		}
		if (player)
		{
			orig.BecomePlayerBody();
			Player.creature = orig;
			orig.currentRoom = currentRoom;
			WI.DoQuickMessage("You return to " + orig.monsterType.LabelA() + " form!");
		}
		else
		{
			if (Player.CanSee(this)) WI.DoQuickMessage(LabelThe() + " turns back into " + orig.monsterType.LabelA() + "!");
			if (Dungeon.instance) Dungeon.instance.SetCreatureAt(orig.transform.position, orig);
		}
		DestroyGameObject();
	}

	// --- bodies ---

	/// <summary>
	/// Brings a dead creature back as a fresh body of its type at half health, with its items,
	/// name and loyalty. Returns false when that is not possible.
	/// </summary>
	public virtual bool Revive()
	{
		if (IsPlayer() || hp > 0 || monsterType == null || DiesToNothing()) return false;
		var p = HotSpot();
		var room = CurrentRoom();
		if (room) p.y = room.FloorY();
		var c = monsterType.Generate(p, rnd, false);
		if (!c) return false;
		c.characterName = characterName;
		if (tame.Intrinsically()) c.tame.Set(true);
		c.revives = Mathf.Max(0, revives - 1);
		c.time = time;
		foreach (var it in (Item[])inventory.items.Clone()) c.AddToInventory(it);
		c.hp = Mathf.Max(1, c.hpMax / 2);
		if (Dungeon.instance) Dungeon.instance.SetCreatureAt(c.transform.position, c);
		Destroy(gameObject);
		return true;
	}

	/// <summary>
	/// Once the ragdoll has come to rest, its parts stop simulating.
	/// </summary>
	public virtual void SettleRagdoll()
	{
		if (ragdollKinematicized || ragdollInfo == null || ragdollInfo.Length == 0 || Time.time - ragdolledTime < 3) return;
		foreach (var r in ragdollInfo) if (r != null && r.rigidbody && !r.rigidbody.isKinematic && r.rigidbody.velocity.sqrMagnitude > 0.01f) return;
		foreach (var r in ragdollInfo) if (r != null && r.rigidbody) r.rigidbody.isKinematic = true;
		ragdollKinematicized = true;
	}

	/// <summary>
	/// Keeps at most five bodies within ten units; the oldest go first.
	/// </summary>
	public virtual void CleanUpExcessiveNearbyRagdolls()
	{
		var dead = new List<Creature>();
		foreach (var c in AllInRange(HotSpot(), 10)) if (c.IsDead() && !c.IsPlayer() && c != Player.originalCreature) dead.Add(c);
		if (dead.Count <= 5) return;
		dead.Sort((a, b) => a.ragdolledTime.CompareTo(b.ragdolledTime));
		for (int i = 0; i < dead.Count - 5; i++) if (dead[i] != this) dead[i].CorpseRotAway();
	}

	/// <summary>
	/// A body left behind rots away; what it carried stays on the floor.
	/// </summary>
	public virtual void CorpseRotAway()
	{
		DropAll();
		DestroyGameObject();
	}

	/// <summary>
	/// Breaks the body into its parts, which fly apart (or fall out of the screen) and vanish.
	/// </summary>
	public virtual IEnumerator FallToPieces(Vector3 force, bool fallAway)
	{
		if (ragdollInfo == null || ragdollInfo.Length == 0) BuildRagdollInfo();
		if (_animation) _animation.Stop();
		if (controller) Destroy(controller);
		controller = null;
		var pieces = new List<GameObject>();
		foreach (var r in ragdollInfo)
		{
			if (r == null || !r.gameObject) continue;
			r.AddComponents(r.gameObject, new Vector3((float)rnd.NextDouble(), (float)rnd.NextDouble(), (float)rnd.NextDouble()) * 5);
			r.gameObject.transform.parent = null;
			r.gameObject.layer = 15;
			r.rigidbody.velocity = force * UnityEngine.Random.Range(1f, 2f) + (fallAway ? new Vector3(0, 0, -10) : Vector3.zero);
			pieces.Add(r.gameObject);
		}
		ragdolledTime = Time.time;
		yield return new WaitForSeconds(fallAway ? 2 : 8);
		foreach (var p in pieces) if (p) Destroy(p);
		DestroyGameObject();
	}

	// --- visuals ---

	/// <summary>
	/// Plays the named effect prefab from Resources/Visuals at the creature.
	/// </summary>
	public virtual void SpawnVisual(string name)
	{
		var prefab = Resources.Load("Visuals/" + name) as GameObject;
		if (!prefab) return;
		var v = (GameObject)Instantiate(prefab, HotSpot(), Quaternion.identity);
		Destroy(v, 5);
	}

	/// <summary>
	/// Draws the particles into the creature over the given time, then removes them.
	/// </summary>
	public virtual IEnumerator SuckParticles(ParticleSystem ps, float duration)
	{
		if (!ps) yield break;
		var from = ps.transform.position;
		for (float t = 0; t < duration && ps; t += Time.deltaTime)
		{
			ps.transform.position = Vector3.Lerp(from, HotSpot(), t / duration);
			yield return null;
		}
		if (ps) Destroy(ps.gameObject);
	}

	/// <summary>
	/// The winner turns to the camera and rises with the amulet.
	/// </summary>
	public virtual IEnumerator DoWinBehaviour()
	{
		control = Vector2.zero;
		attacking = false;
		FaceDirection(new Vector3(0, 0, -1));
		return AppearEffect();
	}

	public static void EnableClothAndHair(bool on)
	{
		foreach (var c in creatureIndex.All())
			if (c) foreach (var cl in c.GetComponentsInChildren<Cloth>(true)) cl.enabled = on;
	}

	/// <summary>
	/// Finds the animation and sets its clips to loop or to hold the last frame.
	/// </summary>
	public virtual void ProcessAnimations()
	{
		if (!_animation) _animation = GetComponentInChildren<Animation>();
		if (!_animation) return;
		foreach (var a in new[] { idleAnim, idleTameAnim, idlePeacefulAnim, walkAnim, climbUpAnim, climbDownAnim, flyAnim, sleepAnim })
			if (!string.IsNullOrEmpty(a) && _animation[a]) _animation[a].wrapMode = WrapMode.Loop;
		foreach (var a in new[] { jumpAnim, fallAnim, landAnim, dieAnim, paralysisAnim })
			if (!string.IsNullOrEmpty(a) && _animation[a]) _animation[a].wrapMode = WrapMode.ClampForever;
	}

	// --- spells and young ---

	LearnedSpell FindSpell(ItemType t)
	{
		foreach (var s in spells) if (s.type == t) return s;
		return null;
	}

	/// <summary>
	/// How long the spell is still remembered, or 0.
	/// </summary>
	public virtual float SpellKnowledge(ItemType t)
	{
		var s = FindSpell(t);
		return s == null ? 0 : Mathf.Max(0, (float)(s.forgetTime - time));
	}

	/// <summary>
	/// Learns or refreshes a spell for the given time, announcing it with the message (titled by
	/// the teacher for the player). False when it is already known for longer.
	/// </summary>
	public virtual bool LearnSpell(ItemType t, float duration, string teacher, string message)
	{
		var forget = (float)time + Mathf.Min(duration, maxSpellKnowledgeTime);
		var s = FindSpell(t);
		if (s != null && s.forgetTime >= forget) return false;
		if (s == null)
		{
			s = new LearnedSpell();
			s.type = t;
			Array.Resize(ref spells, spells.Length + 1);
			spells[spells.Length - 1] = s;
		}
		s.forgetTime = forget;
		if (!string.IsNullOrEmpty(message))
		{
			if (IsPlayer()) WI.DoMessage(string.IsNullOrEmpty(teacher) ? t.identifiedName : teacher, message);
			else if (Player.CanSee(this)) WI.DoQuickMessage(message);
		}
		return true;
	}

	/// <summary>
	/// Reading a book adds spellKnowledgeIncrement to what is remembered, up to
	/// maxSpellKnowledgeTime ahead. Success needs INT against the roll, and wears the book.
	/// </summary>
	public virtual bool LearnSpell(Spellbook book)
	{
		book.enchantment--;
		if (rnd.Next(20) >= INT.Value() + 2)
		{
			if (Player.CanSee(this)) WI.DoQuickMessage(I("fail") + " to understand " + book.LabelThe() + ".");
			return false;
		}
		var known = SpellKnowledge(book.type);
		var msg = IsPlayer() ? (known > 0 ? "Your knowledge of " + book.type.identifiedName + " is refreshed." : "You learn the " + book.type.identifiedName + " spell.") : (Player.CanSee(this) ? I("learn") + " something from " + book.LabelThe() + "." : null);
		return LearnSpell(book.type, known + spellKnowledgeIncrement, null, msg);
	}

	/// <summary>
	/// A monster casts the spell at its enemy, or on itself when hurt, at most every few seconds.
	/// </summary>
	public virtual bool CastSpell(ItemType t)
	{
		if (t == null || !t.effects || time < nextCastTime || mana < t.ManaRequired()) return false;
		var fn = t.effects.GetComponent<EffectFunctions>();
		var style = fn ? fn.CastStyle() : CastSty.Self;
		var range = t.weaponAttack != null ? t.weaponAttack.range : 5;
		EffectInput input;
		if (style == CastSty.Self)
		{
			if (hp > hpMax * 0.5f) return false;
			input = new EffectInput(this, "Fingers_L", t);
		}
		else
		{
			var target = targetCreature;
			if (!target || !WillAttack(target) || !CanSee(target) || DistanceTo(target) > range) return false;
			input = style == CastSty.Target ? new EffectInput(this, "Fingers_L", t, target) : new EffectInput(this, "Fingers_L", t, target.HotSpot());
			input.target = target;
			FaceDirectionAnimated(target.transform.position - transform.position);
		}
		mana -= t.ManaRequired();
		nextCastTime = (float)time + 2 + rnd.Next(3);
		if (Player.CanSee(this)) WI.DoQuickMessage(I("cast") + " a spell!");
		input.ActivateOnce(t.effects);
		UseTime(t.weaponAttack != null ? t.weaponAttack.duration : 1);
		return true;
	}

	/// <summary>
	/// Egg layers lay an egg of their youngest form; splitters divide their health with a copy.
	/// </summary>
	public virtual void Reproduce()
	{
		if (monsterType.reproduction == Sprog.Egg)
		{
			var eggType = Dungeon.ItemTypeNamed("egg", ItemCategory.Food);
			var egg = eggType != null ? eggType.GenerateInactive(CurrentRoom()) : null;
			if (!egg) return;
			egg.SetFromMonster(monsterType);
			if (!egg.DropNear(transform.position, rnd)) egg.UseUp();
			else if (Player.CanSee(this)) WI.DoQuickMessage(I("lay") + " an egg.");
		}
		else if (monsterType.reproduction == Sprog.Split && hp >= 2)
		{
			var c = Dungeon.instance.GenerateMonster(transform.position, monsterType, false);
			if (!c) return;
			hp = Mathf.Ceil(hp / 2);
			c.hp = hp;
			if (tame.On()) c.tame.Set(true);
			if (peace.On()) c.peace.Set(true);
			if (Player.CanSee(this)) WI.DoQuickMessage(I("divide") + "!");
		}
	}

	// --- saving ---

	/// <summary>
	/// Writes every creature under its index, with its equipment and polymorph link.
	/// </summary>
	public static void SerializeAllTo(TextTree t)
	{
		foreach (var c in creatureIndex.All())
		{
			if (!c || c.monsterType == null || !c.started) continue;
			if (Dungeon.instance && Dungeon.instance.startRoom && c.transform.IsChildOf(Dungeon.instance.startRoom.transform)) continue;
			var sub = c.SerializeTo(t.Add(c.GetIndex().ToString()));
			sub.Add("active", c.gameObject.activeSelf);
			sub.Add("originalForm", c.originalForm);
			sub.Add("unpolymorphTime", c.unpolymorphTime);
			sub.Add("projectiles", c.equippedProjectiles);
			for (int i = 0; i < c.equipmentSlots.Length; i++) if (c.equipmentSlots[i]) sub.Add("equip" + i, c.equipmentSlots[i]);
			for (int i = 0; i < c.tool.Length; i++) if (c.tool[i]) sub.Add("tool" + i, c.tool[i]);
		}
	}

	/// <summary>
	/// Maps saved indices to the creatures made from them while a game loads.
	/// </summary>
	static Dictionary<int, Creature> loading;

	public static void EndLoading() { loading = null; }

	/// <summary>
	/// Makes every saved creature from its type's prefab and restores its own state.
	/// </summary>
	public static void DeserializeAllEarly(TextTree t)
	{
		loading = new Dictionary<int, Creature>();
		if (t == null) return;
		foreach (var kv in t)
		{
			int key;
			if (!int.TryParse(kv.Key, out key)) continue;
			var mt = kv.Value.GetMonsterType("monsterType");
			if (mt == null || !mt.GetPrefab()) continue;
			var go = (GameObject)Instantiate(mt.GetPrefab());
			var c = go.GetComponent<Creature>();
			if (!c) { Destroy(go); continue; }
			c.monsterType = mt;
			c.DeserializeEarly(kv.Value);
			loading[key] = c;
		}
	}

	void InitEquipmentSlots()
	{
		var n = monsterType.equipmentSlots.Length;
		if (equipmentSlots != null && equipmentSlots.Length == n) return;
		equipmentSlots = new Item[n];
		equipmentSlotTransform = new Transform[n];
		equipmentSlotSMR = new SkinnedMeshRenderer[n];
		equipmentSlotMesh = new Mesh[n];
		equipmentSlotMaterial0 = new Material[n];
		equipmentSlotMaterial1 = new Material[n];
		for (int i = 0; i < n; i++)
		{
			var node = Util.FindRecursively(transform, monsterType.equipmentSlots[i].bodyPart);
			if (!node) continue;
			equipmentSlotTransform[i] = node;
			equipmentSlotSMR[i] = node.GetComponent<SkinnedMeshRenderer>();
			if (!equipmentSlotSMR[i]) continue;
			equipmentSlotMesh[i] = equipmentSlotSMR[i].sharedMesh;
			var mats = equipmentSlotSMR[i].sharedMaterials;
			if (mats.Length > 0) equipmentSlotMaterial0[i] = mats[0];
			if (mats.Length > 1) equipmentSlotMaterial1[i] = mats[1];
		}
	}

	void DeserializeEarly(TextTree t)
	{
		t.GetTo("transform", transform);
		attackCycle = t.GetInt("attackCycle", 0);
		faceDirection = t.GetVector3("faceDirection");
		nextPolymorphTime = t.GetFloat("nextPolymorphTime", float.PositiveInfinity);
		nextTeleportTime = t.GetFloat("nextTeleportTime", float.PositiveInfinity);
		nextLycanthropicTime = t.GetFloat("nextLycanthropicTime", float.PositiveInfinity);
		specialWallTriggerState = t.GetInt("specialWallTriggerState", -1);
		characterName = t.GetString("characterName", null);
		sex = (Sex)t.GetInt("sex", 0);
		alignment = (Alignment)t.GetInt("alignment", (int)Alignment.Neutral);
		var b = t.GetInt("belief", -1);
		belief = b >= 0 && b < Belief.beliefs.Length ? Belief.beliefs[b] : null;
		tags = t.GetCommaList("tags") ?? new string[0];
		levitationStoppable = t.GetBoolean("levitationStoppable");
		lycanthropeType = t.GetMonsterType("lycanthropeType");
		time = t.GetDouble("time");
		xp = t.GetInt("xp", 0);
		xpBest = t.GetInt("xpBest", 0);
		xpLevel = t.GetInt("xpLevel", 1);
		xpLevelBest = t.GetInt("xpLevelBest", 1);
		var u = t.Subtree("intrinsics");
		if (u != null) for (int i = 0; i < intrinsic.Length; i++) { var c = u.Subtree(i.ToString()); if (c != null) intrinsic[i].Deserialize(c); }
		u = t.Subtree("stats");
		if (u != null) for (int i = 0; i < stats.Length; i++) { var c = u.Subtree(i.ToString()); if (c != null && stats[i] != null) stats[i].Deserialize(c); }
		hp = t.GetFloat("hp");
		hpMax = t.GetInt("hpMax", 0);
		mana = t.GetFloat("mana");
		manaMax = t.GetInt("manaMax", 0);
		u = t.Subtree("spells");
		spells = new LearnedSpell[u != null ? u.GetInt("count", 0) : 0];
		for (int i = 0; i < spells.Length; i++)
		{
			spells[i] = new LearnedSpell();
			spells[i].Deserialize(u.Subtree(i.ToString()));
		}
		nutrition = t.GetFloat("nutrition");
		hungerStatus = HungerStatus();
		meatCount = t.GetInt("meatCount", 0);
		revives = t.GetInt("revives", 0);
		rnd = t.GetRandomStream("rnd") ?? new RandomStream(UnityEngine.Random.Range(1, int.MaxValue));
		invrnd = t.GetRandomStream("invrnd") ?? new RandomStream(rnd.Next());
		targetLocation = t.GetVector3("targetLocation");
		holdTargetUntil = t.GetFloat("holdTargetUntil", 0);
		stuckVerb = t.GetString("stuckVerb", null);
		stickReleaseVerb = t.GetString("stickReleaseVerb", null);
		stickReleaseTime = t.GetFloat("stickReleaseTime", 0);
		u = t.Subtree("randomizedColors");
		if (u != null && randomizedColors != null) for (int i = 0; i < randomizedColors.Length; i++)
		{
			var spec = randomizedColors[i];
			spec.result = u.GetColor(i.ToString());
			if (spec.renderer) spec.renderer.material.SetColor(spec.color, spec.result);
		}
		randomMaterialIndex = t.GetInt("randomMaterialIndex", 0);
		if (randomizedRenderer && randomizedMaterials != null && randomMaterialIndex < randomizedMaterials.Length) randomizedRenderer.sharedMaterial = randomizedMaterials[randomMaterialIndex].material;
		detectionType = (DetectionType)t.GetInt("detectionType", (int)DetectionType.None);
		unpolymorphTime = t.GetFloat("unpolymorphTime", 0);
		InitEquipmentSlots();
		if (tags == null) tags = new string[0];
		BuildRagdollInfo();
		started = true;
		if (!t.GetBoolean("active")) gameObject.SetActive(false);
		if (hp <= 0)
		{
			StartCoroutine(Ragdollize(Vector3.zero));
			var rb = t.Subtree("rigidbodies");
			if (rb != null) StartCoroutine(RestoreRagdoll(rb));
		}
	}

	IEnumerator RestoreRagdoll(TextTree rb)
	{
		yield return null;
		foreach (var tf in GetComponentsInChildren<Transform>(true))
		{
			var key = Util.TransformPath(transform, tf).Replace(" ", "_");
			if (rb.Subtree(key) != null || !string.IsNullOrEmpty(rb.Get(key))) rb.GetTo(key, tf);
		}
		if (!rb.GetBoolean("awake"))
		{
			foreach (var r in ragdollInfo) if (r != null && r.rigidbody) r.rigidbody.isKinematic = true;
			ragdollKinematicized = true;
		}
	}

	/// <summary>
	/// Restores the links between creatures and items once all of them exist again.
	/// </summary>
	public static void DeserializeAllLate(TextTree t)
	{
		if (t == null || loading == null) return;
		foreach (var kv in t)
		{
			int key;
			Creature c;
			if (!int.TryParse(kv.Key, out key) || !loading.TryGetValue(key, out c) || !c) continue;
			var s = kv.Value;
			c.stuckTo = s.GetCreature("stuckTo");
			if (c.stuckTo)
			{
				var st = c.stuckTo.stickers ?? new Creature[0];
				Array.Resize(ref st, st.Length + 1);
				st[st.Length - 1] = c;
				c.stuckTo.stickers = st;
			}
			var m = s.GetCreature("mount");
			if (m) { c.mount = m; m.rider = c; }
			c.targetItem = s.GetItem("targetItem");
			c.targetCreature = s.GetCreature("targetCreature");
			c.originalForm = s.GetCreature("originalForm");
			for (int i = 0; i < c.equipmentSlots.Length; i++) { var it = s.GetItem("equip" + i); if (it && !it.equipped) c.EquipToSlot(it, i); }
			for (int i = 0; i < c.tool.Length; i++) { var it = s.GetItem("tool" + i); if (it && !it.equipped) c.EquipToSlot(it, -1); }
			var p = s.GetItem("projectiles");
			if (p && !p.equipped) c.EquipToSlot(p, -1);
			if (c.IsAlive() && !c.mount && c.gameObject.activeSelf && Dungeon.instance) Dungeon.instance.SetCreatureAt(c.transform.position, c);
		}
	}
}
