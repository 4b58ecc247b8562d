/*
 * Mushroom food items stick where they land on a wall, take a bone shape from a saved seed, and
 * can turn a patch of same-type mushrooms into a monster. A wall landing in a room whose
 * visibility is known fills a static blue or red pending slot, due 0.1 s later. That mushroom's
 * LateUpdate then gathers nearby unspawned mushrooms, sparkles over them and, with enough of them,
 * generates a monster and marks them all spawned. MakePatch scatters one cluster of a single
 * mushroom type in a room. The file also holds a seeded colour picker and a bundle of effect
 * arguments sent to effect objects by message.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class Mushroom : Food
{

    /// <summary>
    /// Seed for the bone tweaks in Start, saved so a reloaded mushroom keeps its shape; the
    /// constructor's 8 is replaced in FirstCreated.
    /// </summary>
    int shapeSeed;
    /// <summary>
    /// Set once this mushroom has fed a monster spawn; it then joins no later patch and may become
    /// unbuildable.
    /// </summary>
    bool spawned;


	public Mushroom()
	{
		shapeSeed = 8;
	}
	
	public override void SerializeTo(TextTree t, int n, bool equip)
	{
		base.SerializeTo(t, n, equip);
		t.Add("shapeSeed", shapeSeed);
		t.Add("spawned", spawned);
	}
	
	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		shapeSeed = t.GetInt("shapeSeed");
		spawned = t.GetBoolean("spawned");
		// Loaded mushrooms are kinematic, so they stay where they were saved instead of falling.
		GetComponent<Rigidbody>().isKinematic = true;
	}
	
	
	public override Texture Icon()
	{
		return type.Icon();
	}

	public override string EnchantmentLabel()
	{
		// Labels end in a space so they can prefix the name; e.g. -3 gives "extremely toxic ", -1
		// "toxic ", 0 "nutritious ", 2 "tasty ", 3 "powerful ".
		if(!enchantmentKnown) return string.Empty;
		if(enchantment < -2) return "extremely toxic ";
		if(enchantment < 0) return "toxic ";
		if(enchantment == 0) return "nutritious ";
		if(enchantment <= 2) return "tasty ";
		return "powerful ";
	}

	public override bool IsUnbuildable() {
		return spawned && (!owner && !container && !shopOwner && type.category != ItemCategory.Container && !type.neverUnbuild);
	}
	
	public override void FirstCreated(Room room)
	{
		base.FirstCreated(room);
		// Each generated mushroom gets its own shape seed from the room's stream.
		shapeSeed = room.rnd.Next();
	}

	public override void Start()
	{
		base.Start();
		Transform bone1 = transform.Find("MushroomArmature/Bone/1");
		Transform bone2 = bone1.Find("2");
		Transform bone3 = bone2.Find("3");
		// The shape depends on the exact sequence of draws below; adding or reordering a draw
		// changes the look of every saved mushroom.
		RandomStream rnd = new RandomStream(shapeSeed);
		bone1.localRotation = bone1.localRotation * Quaternion.Euler(0, rnd.Next(15), rnd.Next(15));
		bone2.localRotation = bone2.localRotation * Quaternion.Euler(0, rnd.Next(15), rnd.Next(15));
		bone3.localRotation = bone3.localRotation * Quaternion.Euler(0, rnd.Next(15), rnd.Next(15));

		// With spread 1.9 each bone can shift up to 0.38 units toward negative x.
		float spread = rnd.NextSingle(0.3f, 1.9f);
		bone1.localPosition = bone1.localPosition.WithX((float)(bone1.localPosition.x - rnd.NextDouble() * 0.2f * spread));
		bone2.localPosition = bone2.localPosition.WithX((float)(bone2.localPosition.x - rnd.NextDouble() * 0.2f * spread));
		bone3.localPosition = bone3.localPosition.WithX((float)(bone3.localPosition.x - rnd.NextDouble() * 0.2f * spread));

		bone3.localScale = bone3.localScale * rnd.NextSingle(0.7f, 1.3f);
		bone1.localScale = bone1.localScale * rnd.NextSingle(0.8f, 1.2f);
	}

	public override void DropInPosition(Vector3 pos, Quaternion rot, Vector3 velocity)
	{
		// Dropping releases the wall lock; the requested rotation is ignored in favour of a fixed
		// upright one.
		GetComponent<Rigidbody>().isKinematic = false;
		base.DropInPosition(pos, Quaternion.LookRotation(Vector3.forward, Vector3.up), velocity);
	}

	public override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
		if(collision.gameObject.layer == Layers.Wall) {
			foreach(ContactPoint contact in collision.contacts) {
				// Only contacts within about 0.22 units of the pivot (squared 0.05) count; the
				// mushroom snaps onto that point facing along the wall normal, and a later
				// qualifying contact overrides an earlier one.
				if((contact.point - transform.position).sqrMagnitude < 0.05f) {
					GetComponent<Rigidbody>().isKinematic = true;
					transform.rotation = Quaternion.LookRotation(contact.normal, transform.up);
					transform.position = contact.point;
					// The latest wall-landing mushroom of each colour claims its slot, replacing
					// any earlier one.
					if(!spawned && CurrentRoom() && CurrentRoom().visibility != Visibility.Unknown) {
						if(IsBlue()) {
							GameObject.Instantiate(Dungeon.instance.mushrooms.blueSparkler, transform.position, transform.rotation);
							checkBluePatchTime = Time.time + 0.1f;
							checkBluePatch = this;
						} else {
							GameObject.Instantiate(Dungeon.instance.mushrooms.redSparkler, transform.position, transform.rotation);
							checkRedPatchTime = Time.time + 0.1f;
							checkRedPatch = this;
						}
					}
				}
			}
		}
	}

	public virtual bool IsBlue()
	{
		// Colour comes from the first letter of the identified name alone.
		return type.identifiedName[0] == 'b';
	}

	/// <summary>
	/// A candidate must be an unspawned Mushroom of the same type, within 1 unit vertically and 20
	/// horizontally, in a visibly x-connected room; this mushroom itself qualifies while unspawned.
	/// </summary>
	public virtual bool IsNearbyUnspawnedMushroom(Item i) {
		if(i.type.category != ItemCategory.Food)
			return false;
		Mushroom other = i as Mushroom;
		return other && !other.spawned && Mathf.Abs(other.transform.position.y - transform.position.y) <= 1 && Mathf.Abs(other.transform.position.x - transform.position.x) <= 20 && 
			other.type == type && other.CurrentRoom() && CurrentRoom() && other.CurrentRoom().IsVisiblyXConnectedTo(CurrentRoom());
	}
	
	/// <summary>
	/// One pending patch check per colour, shared by all mushrooms.
	/// </summary>
	public static Mushroom checkBluePatch;
	public static float checkBluePatchTime;
	public static Mushroom checkRedPatch;
	public static float checkRedPatchTime;
	public override void LateUpdate()
	{
		// Only the mushroom held in its colour's slot acts, once its time is reached; clearing the
		// slot first makes the check run once.
		if((checkBluePatch || checkRedPatch) && (IsBlue() ? checkBluePatch : checkRedPatch) == this && Time.time >= (IsBlue() ? checkBluePatchTime : checkRedPatchTime)) {
			if(IsBlue()) checkBluePatch = null; else checkRedPatch = null;
			Item[] nearbyMushrooms = Item.All(IsNearbyUnspawnedMushroom);
			if(nearbyMushrooms.Length > 0) {
				string[] monsters = IsBlue() ? Dungeon.instance.mushrooms.blueMonsters : Dungeon.instance.mushrooms.redMonsters;
				ParticleSystem particles = IsBlue() ? Dungeon.instance.mushrooms.blueSparkler : Dungeon.instance.mushrooms.redSparkler;
				int minimum = IsBlue() ? Dungeon.instance.mushrooms.blueMinimum : Dungeon.instance.mushrooms.redMinimum;
				bool tame = IsBlue() ? Dungeon.instance.mushrooms.blueTame : Dungeon.instance.mushrooms.redTame;
				if(monsters != null) {
					ParticleSystem extra = (ParticleSystem)GameObject.Instantiate(particles);
					extra.enableEmission = false;
					Vector3 average = Vector3.zero;
					foreach(var item in nearbyMushrooms) {
						average += item.transform.position;
						extra.transform.position = item.transform.position + new Vector3(0, 0.2f, 0);
						// One copied particle system is moved to each mushroom and emits 5 + n/4
						// particles there; 12 mushrooms give 8 each.
						extra.Emit(5 + nearbyMushrooms.Length/4);
					}
					average /= nearbyMushrooms.Length;
					// Below the minimum only sparkles appear and the mushrooms stay unspawned, so
					// a later landing can try again.
					if(nearbyMushrooms.Length >= minimum) {
						Creature monster = null;
						int i = 0;
						// Names are tried in order until one generates; i ends one past the
						// success, so i == 1 means the first choice. Fliers start 1 unit above the
						// patch centre.
						for(; i < monsters.Length && !monster; i++) {
							MonsterType type = Dungeon.MonsterTypeNamed(monsters[i]);
							monster = Dungeon.instance.GenerateMonster(average + new Vector3(0, type.ai.fly ? 1 : 0), type);
						}
						if(monster) {
							StartCoroutine(monster.SuckParticles(extra, 5f));
							monster.sleep.Set(false);
							// Only a first-choice monster can be tame and "appears"; fallbacks
							// "form".
							if(i == 1) {
								if(tame) {
									WI.DoMessage(LabelX() + " patch", "A friendly " + monster.LabelX() + " appears in the huge mushroom patch!");
									monster.tame.Set(true);
								} else
									WI.DoMessage(LabelX() + " patch", monster.LabelA() + " appears in the huge mushroom patch!");
							}
							else
								WI.DoMessage(LabelX() + " patch", monster.LabelA() + " forms in the huge mushroom patch!");
							foreach(var item in nearbyMushrooms)
								(item as Mushroom).spawned = true;
						}
					}
				}
			}
		}
		base.LateUpdate();
	}
	

	public override string[] GetValidInventoryActions(bool userActionsOnly)
	{
		string[] res = base.GetValidInventoryActions(userActionsOnly);
		// The extra action appears only while a player with some mycology skill holds the
		// mushroom; DoAction handles it.
		if (owner && owner.IsPlayer() && Player.mycology.Value() > 0) {
			res = (string[])res.Concat(new[] { "Make..." }).ToArray();
		}
		return res;
	}
	
	public override bool DoAction(string action, bool giveNegativeFeedback)
	{
		switch(action) {
		case "Make...":
			Player.DoMakePotionsFromMushrooms();
			return true;
		}
		return base.DoAction(action, giveNegativeFeedback);
	}

	public static void MakePatch(Room room) {
		// No patches in the Fort Ludios branch.
		if(room.branch == Branch.FortLudios) return;
		ItemType[] types = Dungeon.ItemTypesNamed("mushroom");
		ItemType type = room.rnd.Next(types);
		float depth = room.depth * Dungeon.instance.spacing.y;
		float vert = 0.5f;
		// At most two tries: a hole under the chosen x moves to the next try, otherwise the break
		// after one cluster ends the loop.
		for(int attempts = 1; attempts < 3; attempts++) {
			// Centre x snaps to room.x + 4 plus a multiple of 4; for width 20, Next(16) values
			// 0..15 give offsets 4, 8, 12 or 16.
			Vector3 pos = new Vector3(room.x + room.rnd.Next((int)(room.width - 4))/4*4 + 4, depth, vert);
			if(room.HoleDownAt(pos.x))
				continue;
			// Mushrooms spread over ±0.12·ct in x (±1.2 for ct 10) and 0 to 0.7 in z.
			int ct = room.rnd.Next(4, 12);
			var items = new Item[ct];
			for(int i = 0; i < ct; i++) {
				Quaternion rot = Quaternion.Euler(0, room.rnd.Next(360), 0);
				// Each mushroom gets up to 10 tries for a spot at least 0.1 units from earlier
				// ones; if all fail its slot stays null, which the null check above skips.
				for(int attempts2 = 0; attempts2 < 10; attempts2++) {
					Vector3 pos2 = pos + new Vector3((float)(room.rnd.NextDouble() * ct*0.24f - ct*0.12f), 0, (float)(room.rnd.NextDouble()*0.7f));
					int other = 0;
					for(; other < i; other++)
						if(items[other] && (items[other].transform.position - pos2).sqrMagnitude < 0.01f)
							break;
					if(other == i) {
						items[i] = type.Generate(pos2, rot, room);
						break;
					}
				}
			}
			break;
		}
	}

}

[Serializable]
public class RandomColorSpec {
	public Renderer renderer;
	public string color;
	public Color[] colorRanges;

	[NonSerialized]
	public Color result;

	public RandomColorSpec() {
		color = "_Color";
		colorRanges = new Color[0];
	}

	/// <summary>
	/// No ranges gives a random RGB; one range tints a random RGB by multiplying; more ranges pick
	/// a point along the gradient, e.g. three colours with t = 1.25 give 25% of the way from the
	/// second to the third.
	/// </summary>
	public virtual void Randomize(RandomStream rnd) {
		if(colorRanges.Length == 0)
			result = new Color((float)rnd.NextDouble(), (float)rnd.NextDouble(), (float)rnd.NextDouble());
		else if(colorRanges.Length == 1)
			result = new Color((float)rnd.NextDouble(), (float)rnd.NextDouble(), (float)rnd.NextDouble()) * colorRanges[0];
		else {
			float t = rnd.NextSingle() * (colorRanges.Length-1);
			int p = Mathf.FloorToInt(t);
			result = Color.Lerp(colorRanges[p], colorRanges[p+1], t - p);
		}
	}
}
[Serializable]
public class EffectInput {
	public Creature activator;
	public string activatorHotSpot;
	public Creature target;
	public Item item;
	public Item targetItem;
	public ItemType itemType;
	public Vector3 targetLocation;
	public int[] amounts;
	
	public EffectInput(Creature t, Item i) {
		activator = t;
		activatorHotSpot = string.Empty;
		target = t;
		item = i;
		itemType = i.type;
	}
	
	public EffectInput(Creature t) {
		activator = t;
		activatorHotSpot = string.Empty;
		target = t;
		item = null;
		itemType = null;
	}

	public EffectInput(Creature a, string hs, ItemType t) {
		activator = a;
		activatorHotSpot = hs;
		target = a;
		item = null;
		itemType = t;
	}
	
	public EffectInput(Creature a, string hs, Creature t, Item i) {
		activator = a;
		activatorHotSpot = hs;
		target = t;
		item = i;
		itemType = i.type;
	}
	
	public EffectInput(Creature a, string hs, Creature t) {
		activator = a;
		activatorHotSpot = hs;
		target = t;
		item = null;
		itemType = null;
	}
	
	public EffectInput(Creature a, Item i, Vector3 loc) {
		activator = a;
		activatorHotSpot = string.Empty;
		target = null;
		item = i;
		itemType = i ? i.type : null;
		targetLocation = loc;
	}

	public EffectInput(Creature a, Item i, Item ti) {
		activator = a;
		activatorHotSpot = string.Empty;
		target = null;
		item = i;
		itemType = i ? i.type : null;
		targetItem = ti;
		// The location is copied from the target item's hot spot now and does not follow the item
		// later.
		targetLocation = ti.HotSpot();
	}
	
	public EffectInput(Creature a, string hs, ItemType it, Vector3 loc) {
		activator = a;
		activatorHotSpot = hs;
		target = null;
		item = null;
		itemType = it;
		targetLocation = loc;
	}

	public EffectInput(Creature a, string hs, ItemType it, Creature t) {
		activator = a;
		activatorHotSpot = hs;
		target = t;
		item = null;
		itemType = it;
	}

	public EffectInput(Creature a, string hs, Item i, Vector3 loc) {
		activator = a;
		activatorHotSpot = hs;
		target = null;
		item = i;
		itemType = i ? i.type : null;
		targetLocation = loc;
	}

	public EffectInput(Creature t, Item i, int[] a) {
		activator = t;
		activatorHotSpot = string.Empty;
		target = t;
		item = i;
		itemType = i.type;
		amounts = a;
	}
	
	/// <summary>
	/// Skill scaling comes from the activator's skill with the item type; without either it is 1.
	/// </summary>
	public virtual float SkillPower() {
		if(activator && itemType != null)
			return activator.SkillPower(itemType);
		return 1;
	}

	public virtual void Activate(GameObject effects) {
		// An inactive object only logs an error; the message is still sent.
		if(!effects.activeSelf) Debug.LogError("Use ActivateOnce");
		Do("ActivateEffect", effects, SendMessageOptions.RequireReceiver);
	}

	public virtual void ActivateOnce(GameObject effects) {
		// The effect runs on a copy, which is destroyed afterwards, leaving the passed object as
		// it was.
		var clone = GameObject.Instantiate(effects);
		Do("ActivateEffect", clone, SendMessageOptions.RequireReceiver);
		GameObject.Destroy(clone);
	}

	public virtual void Do(string op, GameObject effects, SendMessageOptions opt) {
		// Every component on the object with a method named op receives this input;
		// RequireReceiver makes Unity report an error when none does.
		effects.SendMessage(op, this, opt);
	}
}
