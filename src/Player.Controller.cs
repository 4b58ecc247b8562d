using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's state and the per-frame controller: keys and world clicks become the creature's
/// controls and commands, and the player's clock runs the creature the way MonsterAI runs monsters.
/// </summary>
public partial class Player : MonoBehaviour
{
	[NonSerialized] public static Player instance;
	[NonSerialized] public static Creature creature;
	[NonSerialized] public static Creature originalCreature;
	[NonSerialized] public static Creature waz;

	[NonSerialized] public static Stat[] skills;
	[NonSerialized] public static Stat[] talents;
	[NonSerialized] public static Stat gastronomy, dualWielding, weaponKnowledge, beastMastery, courage, mycology, larceny, acrobatics, animalForms, storytelling, nightmareMode;
	[NonSerialized] public static Achievements achieve = new Achievements();

	[NonSerialized] public static int score;
	[NonSerialized] public static string scoreText = string.Empty;
	[NonSerialized] public static bool gameOver;
	[NonSerialized] public static bool didInteract;
	[NonSerialized] public static bool freezeCamera;
	[NonSerialized] public static bool avatarChangedForNet;
	[NonSerialized] public static float manaSpentTotal, damageInTotal, damageOutTotal;
	[NonSerialized] public static int skillUpgradesAvailable, talentUpgradesAvailable;
	[NonSerialized] public static Occupation occupation;
	[NonSerialized] public static ItemType wineCellarKey;

	/// <summary>
	/// Eating goes through StartEating, so the menu itself costs nothing; a negative quaff time
	/// means each potion's own duration.
	/// </summary>
	public static float eatTime = 0;
	public static float quaffTime = -1;

	public float pickUpRange = 1.5f;
	public float maxFiringRange = 8;
	public float minThrowSpeed = 2;
	public Vector3 viewOffset = new Vector3(0, 2, -12);
	[NonSerialized] public EquipSet[] equipSets;
	[NonSerialized] public int proposedEquipSet = -1;
	[NonSerialized] public SpecialWalls currentSpecialWalls;
	[NonSerialized] public int greenBottlesDrunk;
	[NonSerialized] public bool busy, occupied, escapedWithAmulet, gaveUp;
	[NonSerialized] public GameObject goingObject;

	bool resting;
	bool going;
	Vector3 goingLocation;
	string goingCommand;

	public virtual void Awake()
	{
		instance = this;
		freezeCamera = false;
		if (equipSets == null) equipSets = new[] { new EquipSet(), new EquipSet(), new EquipSet() };
		if (skills == null || talents == null) ResetCharacterStats();
	}

	/// <summary>
	/// Fresh skill and talent scores for a new character: skills start unskilled, talents at 0.
	/// </summary>
	static void ResetCharacterStats()
	{
		skills = new Stat[Enum.GetValues(typeof(Skill)).Length];
		for (int i = 0; i < skills.Length; i++) skills[i] = new Stat(StatType.Skill, Dungeon.skillLabel.Length > i ? Dungeon.skillLabel[i] : string.Empty, "better", "worse", (float)SkillLevel.Unskilled, (float)SkillLevel.GrandMaster);
		talents = new Stat[Enum.GetValues(typeof(Talent)).Length];
		for (int i = 0; i < talents.Length; i++) talents[i] = new Stat(StatType.Talent, 0, (float)TalentLevel.Expert);
		gastronomy = talents[(int)Talent.Gastronomy];
		dualWielding = talents[(int)Talent.DualWielding];
		weaponKnowledge = talents[(int)Talent.WeaponKnowledge];
		beastMastery = talents[(int)Talent.BeastMastery];
		courage = talents[(int)Talent.Courage];
		mycology = talents[(int)Talent.Mycology];
		larceny = talents[(int)Talent.Larceny];
		acrobatics = talents[(int)Talent.Acrobatics];
		animalForms = talents[(int)Talent.AnimalForms];
		storytelling = talents[(int)Talent.Storytelling];
		nightmareMode = talents[(int)Talent.NightmareMode];
		score = 0;
		scoreText = string.Empty;
		gameOver = false;
		manaSpentTotal = damageInTotal = damageOutTotal = 0;
		skillUpgradesAvailable = talentUpgradesAvailable = 0;
		occupation = null;
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	// --- the per-frame controller ---

	HashSet<GameInputKey> heldKeys = new HashSet<GameInputKey>(), pressedKeys = new HashSet<GameInputKey>();
	bool[] heldDigits = new bool[10];

	/// <summary>
	/// Notes which keys went down since the last frame.
	/// </summary>
	void UpdatePressedKeys()
	{
		pressedKeys.Clear();
		foreach (var k in WI.input.keys)
		{
			if (!k.Held()) heldKeys.Remove(k);
			else if (heldKeys.Add(k)) pressedKeys.Add(k);
		}
	}

	bool Pressed(GameInputKey k) { return pressedKeys.Contains(k); }

	bool DigitPressed(int i)
	{
		var h = Input.GetKey(KeyCode.Alpha0 + i);
		var was = heldDigits[i];
		heldDigits[i] = h;
		return h && !was;
	}

	public virtual void Update()
	{
		if (!creature || !creature.gameObject.activeInHierarchy) return;
		if (gameOver)
		{
			creature.control = Vector2.zero;
			return;
		}
		var room = creature.CurrentRoom();
		currentSpecialWalls = room ? room.SpecialWallsAt(creature.transform.position.x) : null;
		if (WI.input != null && WI.mode == UIMode.None && !WI.ScreenBusy() && !occupied && creature.IsAlive()) ReadControls();
		else creature.control = Vector2.zero;
		if (occupation != null && WI.mode == UIMode.None)
		{
			if (occupation.stopped || !occupation.Step(creature)) occupation = null;
		}
		creature.controlRest = resting || occupation != null;
		float dt = Time.deltaTime;
		for (; dt > 0.1f; dt -= 0.1f) creature.Proceed(0.1f);
		if (dt > 0) creature.Proceed(dt);
	}

	/// <summary>
	/// The view follows the player, but while a location or target is chosen in another room it shows
	/// the middle of that room (the room last reentered); while freezeCamera holds it stays where it is.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (freezeCamera || !creature) return;
		var r = Room.viewed;
		var looking = (WI.mode == UIMode.Location || WI.mode == UIMode.Target) && r != creature.CurrentRoom();
		Camera.main.transform.position = (looking ? r.Center() : creature.transform.position) + viewOffset;
	}

	/// <summary>
	/// Turns held direction keys into movement and the command keys into actions; with no keys a
	/// pending click walks the player to its target. During a long action any key offers to stop it.
	/// </summary>
	void ReadControls()
	{
		var input = WI.input;
		UpdatePressedKeys();
		var h = input.GetAxisH();
		var v = input.GetAxisV();
		if (occupation != null)
		{
			creature.control = Vector2.zero;
			if (pressedKeys.Count > 0) StartCoroutine_Auto(new OccupationGenerator(this).GetEnumerator());
			return;
		}
		if (h != 0 || v != 0)
		{
			CancelClick();
			resting = false;
			creature.control = new Vector2(h, v);
			if (Pressed(input.up) && !creature.climbZone && !creature.Flying() && !creature.mount) creature.controlJump = true;
			AttackInTheWay(h);
		}
		else if (going) FollowClick();
		else creature.control = Vector2.zero;

		if (Pressed(input.rest))
		{
			resting = !resting;
			if (resting) WI.SkipTutorial("rest");
		}
		else if (Pressed(input.castSpell)) StartCoroutine_Auto(ChooseAndCastSpell(0));
		else if (Pressed(input.read)) StartCoroutine_Auto(ReadSomething());
		else if (Pressed(input.zap)) StartCoroutine_Auto(OneActionOnSomething("Zap", "Zap", "You have nothing to zap.", -1));
		else if (Pressed(input.equip)) StartCoroutine_Auto(EquipItem());
		else if (Pressed(input.inventory)) StartCoroutine_Auto(UseInventory());
		else if (Pressed(input.select))
		{
			input.select.pressTaken = true;
			DoCommand("Use");
		}
		else if (Pressed(input.back)) CancelClick();
		else if (Pressed(input.equipSet1)) ChangeEquipmentSet(0);
		else if (Pressed(input.equipSet2)) ChangeEquipmentSet(1);
		else if (Pressed(input.equipSet3)) ChangeEquipmentSet(2);
		else
			for (int i = 1; i <= 9; i++)
				if (DigitPressed(i) && i <= creature.spells.Length) { StartCoroutine_Auto(ChooseAndCastSpell(i)); break; }
	}

	/// <summary>
	/// Walking into an enemy that is within reach on that side attacks it instead.
	/// </summary>
	void AttackInTheWay(float h)
	{
		if (h == 0 || creature.attacking) return;
		foreach (var c in creature.OthersInRange(3, creature.WillAttack))
		{
			if ((c.transform.position.x - creature.transform.position.x) * h <= 0 || !creature.CanSee(c)) continue;
			var a = creature.NextAttack(c, false);
			if (a == null) continue;
			AttackCreature(c);
			return;
		}
	}

	void AttackCreature(Creature c)
	{
		var a = creature.NextAttack(c, true);
		if (a == null) return;
		creature.controlAttack = a;
		creature.controlAttackTarget = c;
		if (creature.controlAttackLauncher)
		{
			var launcher = creature.controlAttackLauncher as Weapon;
			var proj = creature.equippedProjectiles as Projectile;
			creature.controlAttackLauncher = null;
			if (launcher && proj) StartCoroutine(DoLaunch(launcher, proj, false));
			return;
		}
		creature.controlAttackNow = true;
		creature.control = Vector2.zero;
		resting = false;
	}

	// --- clicks ---

	/// <summary>
	/// A click in the world: a location command runs at once; a creature is attacked or talked to,
	/// an item picked up and a place walked to, once the player gets there. Holding repeats it.
	/// </summary>
	public static void DoClick(GameObject obj, Vector3 location, string command, float holdTime)
	{
		var p = instance;
		if (!p || !creature || creature.IsDead()) return;
		if (holdTime > 0 && p.going) return;
		p.going = true;
		p.goingObject = obj;
		p.goingLocation = location;
		p.goingCommand = command;
		p.resting = false;
		WI.SkipTutorial("click");
	}

	public static void CancelClick()
	{
		var p = instance;
		if (!p) return;
		p.going = false;
		p.goingObject = null;
		p.goingCommand = null;
		if (creature) creature.control = Vector2.zero;
	}

	/// <summary>
	/// Steers toward the clicked thing and acts on it once in reach (a creature not to be attacked
	/// is walked up to, to be talked to): clicking oneself uses what is around, a door is opened or
	/// closed.
	/// </summary>
	void FollowClick()
	{
		if (goingObject && !goingObject.activeInHierarchy) { CancelClick(); return; }
		var target = goingObject ? goingObject.transform.position : goingLocation;
		var c = goingObject ? goingObject.GetComponent<Creature>() : null;
		var item = goingObject ? goingObject.GetComponent<Item>() : null;
		var door = goingObject && !c && !item ? Util.GetComponentInParent(goingObject.transform, typeof(Door)) as Door : null;
		float reach = c ? (creature.WillAttack(c) ? Mathf.Max(creature.AttackRange(c), 1) : 0) : item ? pickUpRange : door ? 1.5f : 0.2f;
		float d = c ? creature.DistanceTo(c) : item ? creature.DistanceTo(item) : Mathf.Abs(target.x - creature.transform.position.x);
		if (d > reach)
		{
			var dx = target.x - creature.transform.position.x;
			var dy = target.y - creature.transform.position.y;
			creature.control = new Vector2(Mathf.Abs(dx) > 0.1f ? Mathf.Sign(dx) : 0, creature.climbZone && Mathf.Abs(dy) > 0.3f ? Mathf.Sign(dy) : 0);
			return;
		}
		creature.control = Vector2.zero;
		var command = goingCommand;
		CancelClick();
		if (!string.IsNullOrEmpty(command)) DoCommand(command);
		else if (c == creature) DoCommand("Use");
		else if (c)
		{
			if (creature.WillAttack(c)) AttackCreature(c);
			else StartCoroutine_Auto(InteractCreature(true, c));
		}
		else if (item) StartCoroutine_Auto(PickUp(PickUpMode.Full));
		else if (door) StartCoroutine_Auto(HandleDoor(door));
	}

	// --- commands ---

	public static void DoCommand(string command) { DoCommand(command, null); }

	/// <summary>
	/// Runs a named player command (from triggers, shops and the controls). Unknown names are
	/// reported once in the log.
	/// </summary>
	public static void DoCommand(string command, string arg)
	{
		var p = instance;
		if (!p || !creature || string.IsNullOrEmpty(command)) return;
		switch (command.Replace(" ", string.Empty).ToLower())
		{
			case "pickup": p.StartCoroutine_Auto(p.PickUp(PickUpMode.Full)); break;
			case "use": p.StartCoroutine_Auto(p.UseAround()); break;
			case "eat": p.StartCoroutine_Auto(new EatGenerator(p).GetEnumerator()); break;
			case "quaff": case "drink": p.StartCoroutine_Auto(new OnActionSpecialGenerator(p).GetEnumerator()); break;
			case "read": p.StartCoroutine_Auto(p.ReadSomething()); break;
			case "zap": p.StartCoroutine_Auto(p.OneActionOnSomething("Zap", "Zap", "You have nothing to zap.", -1)); break;
			case "throw": p.StartCoroutine_Auto(new ThrowGenerator(p).GetEnumerator()); break;
			case "cast": p.StartCoroutine_Auto(p.ChooseAndCastSpell(0)); break;
			case "equip": p.StartCoroutine_Auto(p.EquipItem()); break;
			case "inventory": p.StartCoroutine_Auto(p.UseInventory()); break;
			case "interact": case "talk": p.StartCoroutine_Auto(p.InteractNearby()); break;
			case "door": p.StartCoroutine_Auto(p.UseDoorsAround()); break;
			case "rest": p.resting = true; break;
			case "escape": case "win": Escape(); break;
			case "occupation": p.StartCoroutine_Auto(new OccupationGenerator(p).GetEnumerator()); break;
			case "message": if (!string.IsNullOrEmpty(arg)) WI.DoQuickMessage(arg); break;
			case "tutorial": if (!string.IsNullOrEmpty(arg)) WI.GiveTutorial(arg, arg); break;
			case "teleport": creature.TeleportTo(Dungeon.instance.RoomAt(creature.transform.position + new Vector3(string.IsNullOrEmpty(arg) ? 0 : float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture), 0, 0))); break;
			case "equipset": int n; if (int.TryParse(arg, out n)) p.ChangeEquipmentSet(n); break;
			default: Debug.LogWarning("Unknown player command " + command); break;
		}
	}

	/// <summary>
	/// The select key: a special wall first, then containers and doors, then picking up.
	/// </summary>
	IEnumerator UseAround()
	{
		didInteract = false;
		if (currentSpecialWalls && currentSpecialWalls.InteractIcon() != null)
		{
			didInteract = true;
			yield return StartCoroutine_Auto(currentSpecialWalls.Interact());
			yield break;
		}
		yield return StartCoroutine_Auto(UseEverythingAround());
		if (didInteract) yield break;
		if (creature.NearbyDoor())
		{
			yield return StartCoroutine_Auto(UseDoorsAround());
			yield break;
		}
		yield return StartCoroutine_Auto(PickUp(PickUpMode.Full));
	}

	/// <summary>
	/// The inventory key: choose an item, then one of its actions.
	/// </summary>
	IEnumerator UseInventory()
	{
		var wait = WI.DoInventorySelectOne(creature.inventory, "Inventory");
		if (wait == null) { WI.DoQuickMessage("You are carrying nothing."); yield break; }
		yield return wait;
		var item = WI.inventorySelectedItem;
		if (!item) yield break;
		var actions = item.GetValidInventoryActions(true);
		if (actions.Length == 0) yield break;
		yield return WI.DoList(actions, null, item.LabelX(), string.Empty, new[] { "Cancel" });
		if (WI.messageAnswer >= 0 && WI.messageAnswer < actions.Length && item) item.DoAction(actions[WI.messageAnswer]);
	}

	// --- interruption and the player's senses ---

	public static bool IsResting() { return instance && instance.resting; }

	/// <summary>
	/// Stops resting, walking to a click and any long action.
	/// </summary>
	public static void Interrupt() { Interrupt(null); }

	public static void Interrupt(string reason)
	{
		if (instance)
		{
			if (instance.resting && !string.IsNullOrEmpty(reason)) WI.DoQuickMessage("You stop resting because of " + reason + ".");
			instance.resting = false;
			instance.going = false;
		}
		if (occupation != null && !occupation.stopped)
		{
			occupation.Interrupt(reason);
			if (!string.IsNullOrEmpty(reason)) WI.DoQuickMessage("You stop " + occupation.Label().ToLower() + (string.IsNullOrEmpty(reason) ? "." : " because of " + reason + "."));
		}
	}

	public static bool CanSee(Creature c) { return creature && c && (c == creature || creature.CanSee(c)); }

	public static bool CanSee(Item it)
	{
		if (!creature || !it) return false;
		if (it.owner) return CanSee(it.owner);
		return creature.blindness.Off() && CanSee(it.CurrentRoom()) && creature.DistanceTo(it) < 30;
	}

	public static bool CanSee(Room r)
	{
		if (!creature || !r || creature.blindness.On()) return false;
		var mine = creature.CurrentRoom();
		return r == mine || (mine && mine.IsDirectlyVisiblyConnectedTo(r));
	}

	public static bool CanSeeLocation(Creature c) { return creature && creature.CanSeeLocation(c); }

	/// <summary>
	/// Sounds carry twelve units, further than the player can see in the dark.
	/// </summary>
	public static bool CanHear(Component c) { return creature && c && (creature.transform.position - c.transform.position).magnitude < 12; }

	public static void DoBumped()
	{
		if (instance) instance.going = false;
	}

	public static void OnRoomChange(Room from, Room to)
	{
		if (to && to.depth > deepest) deepest = to.depth;
		CancelClick();
	}

	public static void OnChangeSection()
	{
		Interrupt();
	}

	/// <summary>
	/// Answers to multi-button dialogs count as something done, so an interrupted rest ends.
	/// </summary>
	public static void MessageAnswered(int answer)
	{
		if (answer > 0) didInteract = true;
		if (instance) instance.resting = false;
	}

	/// <summary>
	/// Cheats are open in the editor and to the cheater's name that also fixes the seed.
	/// </summary>
	public static bool InDebugMode() { return Application.isEditor || (WI.defaultPlayerName ?? string.Empty).StartsWith("Waz the Cheater"); }
}
