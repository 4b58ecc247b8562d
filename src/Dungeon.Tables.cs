/*
 * Holds the static lookup tables of the Dungeon class, along with a few helpers that read them.
 * IsEaster finds the current year's Easter Sunday in a date table and checks whether today falls
 * in the week that follows. The name-list methods turn the instance's monster, item, trap and
 * special-wall arrays into GUIContent arrays that start with a "None" entry. The remaining members
 * are parallel tables: per item category, per skill and per talent level. Other code reads them by
 * index, so the position of each entry is what ties one table to another.
 */
using UnityEngine;
using System;

public partial class Dungeon : MonoBehaviour {
	/// <summary>
	/// Easter Sunday for each year from 2014 to 2099, one entry per year in order, so a year's
	/// entry sits at year minus 2014.
	/// </summary>
	[NonSerialized]
	public static DateTime[] easterSundays = new [] {
		new DateTime(2014, 4, 20), new DateTime(2015, 4, 5), new DateTime(2016, 3, 27), new DateTime(2017, 4, 16), new DateTime(2018, 4, 1),
		new DateTime(2019, 4, 21), new DateTime(2020, 4, 12), new DateTime(2021, 4, 4), new DateTime(2022, 4, 17), new DateTime(2023, 4, 9),
		new DateTime(2024, 3, 31), new DateTime(2025, 4, 20), new DateTime(2026, 4, 5), new DateTime(2027, 3, 28), new DateTime(2028, 4, 16),
		new DateTime(2029, 4, 1), new DateTime(2030, 4, 21), new DateTime(2031, 4, 13), new DateTime(2032, 3, 28), new DateTime(2033, 4, 17),

		new DateTime(2034, 4, 9), new DateTime(2035, 3, 25), new DateTime(2036, 4, 13), new DateTime(2037, 4, 5), new DateTime(2038, 4, 25),
		new DateTime(2039, 4, 10), new DateTime(2040, 4, 1), new DateTime(2041, 4, 21), new DateTime(2042, 4, 6), new DateTime(2043, 3, 29),
		new DateTime(2044, 4, 17), new DateTime(2045, 4, 9), new DateTime(2046, 3, 25), new DateTime(2047, 4, 14), new DateTime(2048, 4, 5),
		new DateTime(2049, 4, 18), new DateTime(2050, 4, 10), new DateTime(2051, 4, 2), new DateTime(2052, 4, 21), new DateTime(2053, 4, 6),

		new DateTime(2054, 3, 29), new DateTime(2055, 4, 18), new DateTime(2056, 4, 2), new DateTime(2057, 4, 22), new DateTime(2058, 4, 14),
		new DateTime(2059, 3, 30), new DateTime(2060, 4, 18), new DateTime(2061, 4, 10), new DateTime(2062, 3, 26), new DateTime(2063, 4, 15),
		new DateTime(2064, 4, 6), new DateTime(2065, 3, 29), new DateTime(2066, 4, 11), new DateTime(2067, 4, 3), new DateTime(2068, 4, 22),
		new DateTime(2069, 4, 14), new DateTime(2070, 3, 30), new DateTime(2071, 4, 19), new DateTime(2072, 4, 10), new DateTime(2073, 3, 26),

		new DateTime(2074, 4, 15), new DateTime(2075, 4, 7), new DateTime(2076, 4, 19), new DateTime(2077, 4, 11), new DateTime(2078, 4, 3),
		new DateTime(2079, 4, 23), new DateTime(2080, 4, 7), new DateTime(2081, 3, 30), new DateTime(2082, 4, 19), new DateTime(2083, 4, 4),
		new DateTime(2084, 3, 26), new DateTime(2085, 4, 15), new DateTime(2086, 3, 31), new DateTime(2087, 4, 20), new DateTime(2088, 4, 11),
		new DateTime(2089, 4, 3), new DateTime(2090, 4, 16), new DateTime(2091, 4, 8), new DateTime(2092, 3, 30), new DateTime(2093, 4, 12),

		new DateTime(2094, 4, 4), new DateTime(2095, 4, 24), new DateTime(2096, 4, 15), new DateTime(2097, 3, 31), new DateTime(2098, 4, 20),
		new DateTime(2099, 4, 12)
	};
	/// <summary>
	/// Returns true when the current local date lies in the seven days starting on Easter Sunday,
	/// or when the debug flag forces Easter.
	/// </summary>
	public static bool IsEaster () {
		// The year is capped at 2099, the last entry; e.g. in 2025 the index is 2025 - 2014 = 11,
		// which gives 20 April 2025.
		var easter = easterSundays[Mathf.Min(2099, DateTime.Now.Year) - easterSundays[0].Year];
		// Date changing between times of check OK
		if (instance && instance.debugForceEaster) easter = DateTime.Now;
		// The table dates are at midnight, so the span counts time since the start of Easter
		// Sunday.
		var distance = DateTime.Now.Subtract(easter);
		// Days 0 to 6 cover Sunday through the following Saturday; e.g. Wednesday 23 April 2025 at
		// 10:00 gives 3 and returns true, while the next Sunday gives 7 and returns false.
		return (distance.Days >= 0 && distance.Days < 7);
	}

	/// <summary>
	/// Builds labels for the monster types with "None" at slot 0, so a chosen index i refers to
	/// monsterTypes[i - 1].
	/// </summary>
	public virtual GUIContent[] MonsterNameList () {
		var l = new GUIContent[1 + monsterTypes.Length];
		l[0] = new GUIContent("None");
		// Each label is the type's own Label1 text, shifted up by one to leave slot 0 for "None".
		for (var i = 0; i < monsterTypes.Length; i++) l[1+i] = new GUIContent(monsterTypes[i].Label1());
		return l;
	}

	/// <summary>
	/// Same layout as MonsterNameList, for item types: "None" at 0, then one label per entry of
	/// itemTypes.
	/// </summary>
	public virtual GUIContent[] ItemTypeNameList () {
		var l = new GUIContent[1 + itemTypes.Length];
		l[0] = new GUIContent("None");
		for (var i = 0; i < itemTypes.Length; i++) l[1+i] = new GUIContent(itemTypes[i].Label(true, false, true));
		return l;
	}

	/// <summary>
	/// Lists the trap labels held by the first special wall whose prefab carries a TrapWall
	/// component, with "None" at slot 0.
	/// </summary>
	public virtual GUIContent[] TrapsNameList () {
		TrapWall trapPrefab = null;
		foreach (SpecialWallsInfo w in specialWalls.specials) {
			trapPrefab = w.prefab.GetComponent<TrapWall>();
			// The loop stops at the first match, so traps on any later TrapWall prefab are not
			// listed.
			if (trapPrefab) break;
		}
		// The array is sized from that prefab's traps, one slot more than there are traps.
		var l = new GUIContent[1 + trapPrefab.traps.Length];
		l[0] = new GUIContent("None");
		for (var i = 0; i < trapPrefab.traps.Length; i++) l[1+i] = new GUIContent(trapPrefab.traps[i].trap.label);
		return l;
	}

	/// <summary>
	/// Labels each special wall as its prefab name followed by its map label in brackets, with
	/// "None" at slot 0.
	/// </summary>
	public virtual GUIContent[] SpecialWallsNameList () {
		var l = new GUIContent[1 + specialWalls.specials.Length];
		l[0] = new GUIContent("None");
		for (var i = 0; i < specialWalls.specials.Length; i++) l[1+i] = new GUIContent(specialWalls.specials[i].prefab.name + " (" + specialWalls.specials[i].mapLabel + ")");
		return l;
	}

	[NonSerialized]
	public static float[] armourSizeEggScale = new [] { 1.6f, 1f, 1.7f, 0.8f, 1.8f, 1f};
	/// <summary>
	/// Starts true; being static, it keeps its value across scene loads until code changes it.
	/// </summary>
	[NonSerialized]
	public static bool loadingGame = true;
	/// <summary>
	/// Index 0 is an empty string; entries such as "pass(es) through" carry both verb forms in one
	/// string.
	/// </summary>
	[NonSerialized]
	public static string[] doorBypassVerb = new[] { "", "open", "pass(es) through", "ooze(s) through", "slither(s) under"};
	/// <summary>
	/// Index 0 is empty, so the first real kind of meat is at 1.
	/// </summary>
	[NonSerialized]
	public static string[] meatTypes = new[] { "", "meat", "innards", "goo" };
	/// <summary>
	/// Heading for each category, in categoryName order; several categories share a heading, e.g.
	/// coin and gem both give "Coins &amp; Gems", and all six armour-type slots give "Armour &amp;
	/// Clothes".
	/// </summary>
	[NonSerialized]
	public static string[] inventoryCategoryHeading = new[] { "Coins & Gems", "Coins & Gems", "Potions", "Scrolls", "Books", "Wands", "Jewellery", "Jewellery", "Armour & Clothes", "Armour & Clothes", "Armour & Clothes", "Armour & Clothes", "Armour & Clothes", "Armour & Clothes", "Weaponry", "Armour & Clothes", "Containers & Tools", "Containers & Tools", "Food", "Armour & Clothes", "Armour & Clothes"};
	/// <summary>
	/// Singular category names, coin at 0 through eyewear at 20. The category tables in this file
	/// follow this order and hold 21 entries each, so adding a category means adding an entry at
	/// the same position in every one of them.
	/// </summary>
	[NonSerialized]
	public static string[] categoryName = new[] {"coin", "gem", "potion", "scroll", "spellbook", "wand", "ring", "amulet", "helm", "cloak", "boots", "gauntlets", "suit", "shield", "weapon", "robe", "container", "tool", "food", "clothes", "eyewear"};
	/// <summary>
	/// One-character symbol per category, e.g. "$" for coin, ")" for weapon and "%" for food.
	/// </summary>
	[NonSerialized]
	public static string[] categoryEditorSymbol = new[] {"$", "*", "!", "?", "+", "/", "=", "\"", "H", "C", "B", "G", "A", "S", ")", "R", "X", "(", "%", "c", "8"};
	/// <summary>
	/// A typical item name per category, e.g. "dagger" for weapon and "loaf of bread" for food.
	/// </summary>
	[NonSerialized]
	public static string[] categoryArchtype = new[] {"coin", "diamond", "water", "scroll of light", "spellbook of light", "magic missile", "ring of adornment", "amulet versus poison", "iron skullcap", "dwarvish cloak", "walking shoes", "hand warmers", "ringmail", "large shield", "dagger", "brown robe", "large chest", "key", "loaf of bread", "blue outfit", "lenses"};
	/// <summary>
	/// Offset of a check sphere per category. Most are zero, with raised centres such as 0.9 for
	/// suit, robe and clothes, and a sideways shift of -0.164 for gauntlets.
	/// </summary>
	[NonSerialized]
	public static Vector3[] categoryCheckSphereOffset = new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0.28f, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, -0.2f, 0), new Vector3(0, 0.03f, 0), new Vector3(0, 0, 0), new Vector3(0, 0.12f, 0.13f), new Vector3(-0.164f, 0.04f, 0), new Vector3(0, 0.9f, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0.9f, 0), new Vector3(0, 0.4f, 0), new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0), new Vector3(0, 0.9f, 0), new Vector3(0, 0, 0)};
	/// <summary>
	/// Radius of the check sphere per category, from 0.1 for weapon up to 0.8 for eyewear.
	/// </summary>
	[NonSerialized]
	public static float[] categoryCheckSphereRadius = new [] { 0.25f, 0.5f, 0.31f, 0.68f, 0.68f, 0.2f, 0.22f, 0.5f, 0.28f, 0.5f, 0.32f, 0.36f, 0.6f, 0.5f, 0.1f, 0.6f, 0.7f, 0.7f, 0.3f, 0.6f, 0.8f};
	/// <summary>
	/// Only wand (-1) and weapon (-1.5) are non-zero, so just those two categories pair a length
	/// with their sphere radius.
	/// </summary>
	[NonSerialized]
	public static float[] categoryCheckCapsuleLength = new [] { 0f, 0f, 0f, 0f, 0f, -1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, -1.5f, 0f, 0f, 0f, 0f, 0f, 0f};
	/// <summary>
	/// Axis per category, paired with the angle bounds in the two tables below; gem, potion, amulet
	/// and gauntlets have zero vectors.
	/// </summary>
	[NonSerialized]
	public static Vector3[] categoryRotationAxes = new[] {new Vector3(0, 1, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 5, 1), new Vector3(0.2F, 0.1F, 1), new Vector3(1, 2, 3), new Vector3(1, 1, 1), new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(1, 2, 3), new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 1), new Vector3(0, 1, 0), new Vector3(1, 1, 1)};
	/// <summary>
	/// Lower angle bound per category, read with categoryRotationMax at the same index; e.g. scroll
	/// runs from 70 to 110.
	/// </summary>
	[NonSerialized]
	public static int[] categoryRotationMin = new [] { 0, 0, 0, 70, 40, 0, 0, 0, 160, 40, 160, 0, 160, 0, 0, 160, -100, 0, -1000, 160, -1000};
	/// <summary>
	/// Upper angle bound. Equal bounds, as for coin or gauntlets (0 and 0), leave no range.
	/// Container's pair, -100 to -80, lies wholly below zero.
	/// </summary>
	[NonSerialized]
	public static int[] categoryRotationMax = new [] { 0, 360, 0, 110, 100, 720, 360, 360, 200, 50, 200, 0, 200, 360, 720, 200, -80, 0, 1000, 200, 1000};
	/// <summary>
	/// Only scroll, at index 3, has a non-zero rotation: 90 about z.
	/// </summary>
	[NonSerialized]
	public static Vector3[] categoryShopFormRotation = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 90), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0)};
	/// <summary>
	/// Icon rotation per category, e.g. (90, 90, 180) for scroll and zero for potion and gauntlets.
	/// </summary>
	[NonSerialized]
	public static Vector3[] categoryIconRotation = new[] {new Vector3(-80, 10, 0), new Vector3(85, 16, -10), Vector3.zero, new Vector3(90, 90, 180), new Vector3(0, -60, 90), new Vector3(20, 20, 130), new Vector3(45, 26, -46), new Vector3(0, 110, 90), new Vector3(0, 135, 0), new Vector3(0, 0, 0), new Vector3(0, 180, 0), Vector3.zero, new Vector3(0, 180, 0), new Vector3(0, 180, 0), new Vector3(0, 90, 108), new Vector3(0, 180, 0), new Vector3(0, 30, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 180, 0), new Vector3(10, 150, 0)};
	/// <summary>
	/// Vertical icon offset; only amulet (0.18) and container (0.05) are non-zero.
	/// </summary>
	[NonSerialized]
	public static float[] categoryIconOffsetY = new [] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0.18f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0.05f, 0f, 0f, 0f, 0f};
	/// <summary>
	/// Depth offset per category; weapon is the only positive value, 4.5, and all others are
	/// negative.
	/// </summary>
	[NonSerialized]
	public static float[] categoryIconOffsetZ = new [] { -1.5f, -3.6f, -2f, -3f, -3.4f, -0.55f, -2.1f, -3.4f, -1.3f, -0.8f, -1.2f, -2f, -2f, -1.2f, 4.5f, -0.9f, -2.1f, -3.5f, -1f, -2f, -5.5f};
	/// <summary>
	/// Icon scale per category, from 1 for weapon down to 0.4 for coin and gem.
	/// </summary>
	[NonSerialized]
	public static float[] categoryIconMagnification = new [] { 0.4f, 0.4f, 0.42f, 0.5f, 0.55f, 0.9f, 0.5f, 0.45f, 0.6f, 0.75f, 0.5f, 0.45f, 0.6f, 0.6f, 1f, 0.6f, 0.8f, 0.7f, 0.6f, 0.6f, 0.5f};
	/// <summary>
	/// True only for boots and gauntlets, at 10 and 11.
	/// </summary>
	[NonSerialized]
	public static bool[] categoryAlwaysPair = new[] { false, false, false, false, false, false, false, false, false, false, true, true, false, false, false, false, false, false, false, false, false};
	/// <summary>
	/// True for wand, shield, weapon and tool, at 5, 13, 14 and 17.
	/// </summary>
	[NonSerialized]
	public static bool[] categoryUnequipOnDeath = new[] { false, false, false, false, false, true, false, false, false, false, false, false, false, true, true, false, false, true, false, false, false};
	/// <summary>
	/// Status words per category: "wielded" for wand and weapon, "equipped" for tool, "being worn"
	/// for wearables, and empty for categories with no equipped state.
	/// </summary>
	[NonSerialized]
	public static string[] categoryEquipName = new[] { "", "", "", "", "", "wielded", "being worn", "being worn", "being worn", "being worn", "being worn", "being worn", "being worn", "being worn", "wielded", "being worn", "", "equipped", "", "being worn", "being worn"};
	/// <summary>
	/// True only for amulet, helm and eyewear.
	/// </summary>
	[NonSerialized]
	public static bool[] categoryScaleWhenEquipped = new[] { false, false, false, false, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, true};
	/// <summary>
	/// True for amulet, helm, cloak, gauntlets, suit, shield, weapon, robe and clothes.
	/// </summary>
	[NonSerialized]
	public static bool[] categoryShopFormKinematic = new[] {false, false, false, false, false, false, false, true, true, true, false, true, true, true, true, true, false, false, false, true, false};
	/// <summary>
	/// Player-facing hint text per category, in categoryName order.
	/// </summary>
	[NonSerialized]
	public static string[] categoryKnowledge = new[] {"the currency of the Dungeons of WazHack", "some gems are precious. Others are just junk", "drinking a potion can be good or bad. So can throwing one at a monster", "a scroll can only be read once", "read a spellbook to learn the spell it contains. Read it again if you ever forget it", "zap wands and monsters or at yourself. Has a limited number of charges", "you can wear a ring on each hand. Each has a different effect, but it can be hard to tell", "you can wear an amulet around your neck. Each has a different effect, but it can be hard to tell", "helmets protect your head. Some are magical", "cloaks protect you. Some are magical", "boots protect your feet. Some are magical", "gauntlets protect you. Some are magical. In a pinch, they help you punch", "suits of body armour protect you", "shields protect you", "each weapon is different. Some have a long range. Some are fast. Some deal more damage", "robes protect you. They usually help regenerate your mana", "containers can hold other items and keep them safe. Use one to hold all your inventory, but not a heavy one", "these all do different things", "eating food stops you from starving. It does not normally heal you, but some foods have effects when eaten", "clothes protect you. Armour is usually more effective", "eyewear helps you see... sometimes"};
	/// <summary>
	/// Counted from the ItemCategory enum when the class loads, so it follows that enum, not the
	/// lengths of the tables here.
	/// </summary>
	[NonSerialized]
	public static int nItemCategory = Enum.GetValues(typeof(ItemCategory)).Length;
	/// <summary>
	/// A single shared list, created once when the class loads.
	/// </summary>
	[NonSerialized]
	public static UnityScript.Lang.Array debuggery = new UnityScript.Lang.Array();

	/// <summary>
	/// Index 0 is empty, followed by four style words.
	/// </summary>
	[NonSerialized]
	public static string[] enchantStyleDescription = new[] { "", "time", "charge", "enchantment", "freshness"};
	/// <summary>
	/// Sixteen skill labels with empty strings at both ends. The same positions in skillDescription
	/// and skillItemName describe the same skill; e.g. index 6 holds "Swords", "swordsmanship" and
	/// "swords".
	/// </summary>
	[NonSerialized]
	public static string[] skillLabel = new[] { "", "Life", "Death", "Light", "Dark", "Knives", "Swords", "Greatswords", "Backswords", "Axes", "Clubs", "Polearms", "Bows", "Throwing", "Music", ""};
	[NonSerialized]
	public static string[] skillDescription = new[] { "", "life spell casting skill", "death spell casting skill", "light spell casting skill", "dark spell casting skill", "knife skills", "swordsmanship", "greatsword skills", "backsword skills", "axe skills", "clubbing skills", "polearm skills", "bowmanship", "throwing skills", "musical ability", ""};
	[NonSerialized]
	public static string[] skillItemName = new[] { "", "life spells", "death spells", "light spells", "dark spells", "knives", "swords", "greatswords", "backswords", "axes", "clubs", "polearms", "bows", "throwing", "musical instruments", ""};
	/// <summary>
	/// From here, the talent tables hold four entries, one per level 0 to 3. Level 0 holds the
	/// neutral value: 1 for a multiplier, 0 for a bonus or rate. E.g. level 3 here is 1.5, the "50%
	/// more flesh" of the matching talentDescription row.
	/// </summary>
	[NonSerialized]
	public static float[] gastronomyMeatMultiplier = new[] {1f, 1.1f, 1.2f, 1.5f};
	[NonSerialized]
	public static float[] battleMagePenaltyMultiplier = new[] {1f, 0.8f, 0.6f, 0.35f};
	/// <summary>
	/// Level 0 is 0.8, matching the text that wielding two weapons is normally 20% slower; level 1
	/// lifts it to 1.1.
	/// </summary>
	[NonSerialized]
	public static float[] dualWieldSpeed = new[] {0.8f, 1.1f, 1.2f, 1.4f};
	[NonSerialized]
	public static float[] firstAidMultiplier = new[] {1f, 1.1f, 1.2f, 1.3f};
	[NonSerialized]
	public static float[] magicCriticalMultiplier = new[] {1f, 1.5f, 2f, 3f};
	/// <summary>
	/// Read with the two-handed table below. Level 1 gives 1.5 here and 2 there, the "50% more, or
	/// 100% more" wording of the critical-hit text.
	/// </summary>
	[NonSerialized]
	public static float[] oneHandedWeaponCriticalMultiplier = new[] {1f, 1.5f, 2f, 2.5f};
	[NonSerialized]
	public static float[] twoHandedWeaponCriticalMultiplier = new[] {1f, 2f, 3f, 4f};
	/// <summary>
	/// Drops to 0 at level 3, matching the text that attackers land no critical hits.
	/// </summary>
	[NonSerialized]
	public static float[] shieldCriticalMultiplier = new[] {1f, 0.75f, 0.5f, 0f};
	/// <summary>
	/// Level 1's 0.75 is the "25% less profit" of the commerce text, and the service table below
	/// uses the same steps.
	/// </summary>
	[NonSerialized]
	public static float[] commerceMarginMultiplier = new[] {1f, 0.75f, 0.5f, 0.25f};
	[NonSerialized]
	public static float[] commerceServicePriceMultiplier = new[] {1f, 0.75f, 0.5f, 0.25f};
	[NonSerialized]
	public static float[] beastMasteryRate = new[] {0f, 0.25f, 0.5f, 1f};
	/// <summary>
	/// The denominators are 120, 60 and 30. These match, in seconds, the 2 minutes, one minute and
	/// 30 seconds in the dweomer text, and level 0 is 0.
	/// </summary>
	[NonSerialized]
	public static float[] dweomeryRate = new[] {0f, 1.0f/(60f*2), 1.0f/(60f*1), 1.0f/(60f*0.5f)};
	[NonSerialized]
	public static float[] wizardryManaRateMultiplier = new[] {1f, 1.25f, 1.5f, 2f};
	/// <summary>
	/// The 0.25 at levels 1 to 3 matches the "below quarter hit points" threshold in the courage
	/// text. The next table's 0.5 matches "half damage taken".
	/// </summary>
	[NonSerialized]
	public static float[] courageHitPointProportion = new[] {0, 0.25f, 0.25f, 0.25f};
	[NonSerialized]
	public static float[] courageDamageProportion = new[] {0, 0.5f, 0.5f, 0.5f};
	/// <summary>
	/// Reciprocals of the mana cost per hit point in the courage text: 0.3333 for 3 mana, 0.5 for
	/// 2, and 1 for 1.
	/// </summary>
	[NonSerialized]
	public static float[] courageManaValue = new[] {0, 0.3333f, 0.5f, 1};
	[NonSerialized]
	public static float[] furyHitPointProportion = new[] {0, 0.25f, 0.25f, 0.25f};
	[NonSerialized]
	public static int[] furyToHitBonus = new[] {0, 2, 2, 2};
	/// <summary>
	/// The fury damage bonus starts at level 2, and only level 3 sets furyCritical, in step with
	/// the three fury descriptions.
	/// </summary>
	[NonSerialized]
	public static int[] furyToDamageBonus = new[] {0, 0, 2, 2};
	[NonSerialized]
	public static bool[] furyCritical = new[] {false, false, false, true};
	/// <summary>
	/// One recipe array per level, empty at level 0. Each row holds just the potions that the
	/// mycology text names for that level.
	/// </summary>
	[NonSerialized]
	public static PotionRecipe[][] mycologyPotionRecipes = new[] {
		new PotionRecipe[]{},
		new[] {new PotionRecipe("healing", 2, 0)},
		new[] {new PotionRecipe("mana", 0, 2), new PotionRecipe("restore ability", 2, 2), new PotionRecipe("confusion", 1, 1)},
		new[] {new PotionRecipe("extra healing", 3, 1), new PotionRecipe("ink", 3, 3), new PotionRecipe("paralysis", 1, 4), new PotionRecipe("polymorph", 2, 2)}
	};
	[NonSerialized]
	public static float[] extraStealthAmount = new[] {0f, 0.2f, 0.4f, 0.7f};
	[NonSerialized]
	public static int[] acrobaticJumpSpeed = new[] {1, 1, 2, 4};
	[NonSerialized]
	public static int[] acrobaticJumpMana = new[] {0, 0, 5, 3};
	/// <summary>
	/// Level 0 holds -1; levels 1 to 3 rise through 3, 6 and 12.
	/// </summary>
	[NonSerialized]
	public static int[] animalFormsMaxLevel = new[] {-1, 3, 6, 12};
	[NonSerialized]
	public static bool[] animalFormsPolymorphControl = new[] {false, false, false, true};
	[NonSerialized]
	public static float[] mightyBlowsKnockback = new[] {0, 1.25f, 2.25f, 3.5f};
	/// <summary>
	/// A single rate shared by all levels, unlike the per-level knockback table above it.
	/// </summary>
	[NonSerialized]
	public static float mightyBlowsKnockbackRate = 0.3f;
	/// <summary>
	/// Holds the same 1, 3 and 9 as the damage table, matching the "+1", "+3" and "+9" in the
	/// inspiration text.
	/// </summary>
	[NonSerialized]
	public static int[] inspirationToHitBonus = new[] {0, 1, 3, 9};
	[NonSerialized]
	public static int[] inspirationDamageBonus = new[] {0, 1, 3, 9};
	[NonSerialized]
	public static float[] storytellingDelayTime = new[] {0f, 0.1f, 1f, 4f};
	/// <summary>
	/// Level 1 gives 1.5 here and 1.2 in the XP table: the "50% more damage" and "20% more
	/// experience" of the last talent description.
	/// </summary>
	[NonSerialized]
	public static float[] nightmareModeDamage = new[] {1f, 1.5f, 2f, 3f};
	[NonSerialized]
	public static float[] nightmareModeXP = new[] {1f, 1.2f, 1.5f, 2f};

	/// <summary>
	/// Thirty rows of three strings, one string each for levels 1 to 3. Row 0 and rows 25 to 28 are
	/// empty, and the text for the damage and XP tables above sits last, at row 29.
	/// </summary>
	[NonSerialized]
	public static string[][] talentDescription = new[] { 
		new [] {"", "", ""},
		new [] {"You find 10% more flesh on corpses. Food value is known to you.", "You find 20% more flesh. Food quality is known to you.", "You find 50% more flesh. Food never causes damage to you."},
		new [] {"Metal equipment has a 20% lower penalty on spell casting.", "Metal equipment has a 40% lower penalty on spell casting.", "Metal equipment has a 65% lower penalty on spell casting."},
		new [] {"When wielding two weapons, both are 10% faster (normally wielding 2 weapons is 20% slower).", "When wielding two weapons, both are 20% faster.", "When wielding two weapons, both are 40% faster."},
		new [] {"You recover health 10% faster.", "You recover health 20% faster.", "You recover health 30% faster."},
		new [] {"You deliver 50% more critical hits with wands and spells.", "You deliver twice as many critical hits with wands and spells.", "You deliver three times as many critical hits with wands and spells."},
		new [] {"When you are wearing a shield, attackers land 25% fewer critical hits.", "When you are wearing a shield, attackers land 50% fewer critical hits.", "When you are wearing a shield, attackers land no critical hits."},
		new [] {"You can sense the better weapon when dual wielding.", "You can identify the quality of a weapon by using it.", "You can appraise weapons like a dwarvish smith (choose a weapon from your inventory and select Knowledge)."},
		new [] {"You score 50% more critical hits, or 100% more when firing with a bow or wielding a two-handed weapons.", "You score 100% more critical hits, or 200% more with a bow/two-handed weapon.", "You score 150% more critical hits, or 300% more with a bow/two-handed weapon."},
		new [] {"Shopkeepers take 25% less profit. Services are 25% cheaper.", "Shopkeepers take 50% less profit. Services are half price.", "Shopkeepers take 75% less profit. Services are 75% cheaper. You know the value of items."},
		new [] {"25% of monsters you create will be tame. Charming is 25% more effective.", "50% of monsters you create will be tame. Charming is 50% more effective.", "Monsters you create are always tame, charming is twice as effective, and you and your pets gain XP from shared battles."},
		new [] {"You detect blessing/curse/enchantment of an item approximately every 2 minutes.", "You detect the dweomer of an item every minute or so.", "You detect the dweomer of an item every 30 seconds or so."},
		new [] {"Your mana recovers 25% faster.", "Your mana recovers 50% faster.", "Your mana recovers twice as fast."},
		new [] {"When you are below quarter hit points, half damage taken is absorbed by losing mana instead.", "It takes 2 mana for each hit points absorbed by courage (instead of 3).", "It takes 1 mana for each hit points absorbed by courage."},
		new [] {"You gain +2 to hit enemies when you are below quarter hit points.", "You gain +2 to hit and to damage when you are below quarter hit points.", "You always land a critical hit when you are below quarter hit points."},
		new [] {"You can make healing potions from red mushrooms.", "You can also make mana, restore ability, and confusion potions from mushrooms.", "You can also make extra healing, ink, and paralysis potions from mushrooms."},
		new [] {"All spellbooks are identified to you.", "You can read all spellbooks.", "All spellbooks and scrolls are identified to you."},
		new [] {"You are 20% more stealthy.", "You are 40% more stealthy.", "You are 70% more stealthy."},
		new [] {"All traps are revealed to you.", "You can craft traps from 3 daggers of the same type.", "You can craft traps from any 3 weapons of the same type."},
		new [] {"You can steal from creatures who have not noticed you, with 25% chance of success.", "You can steal from creatures who have not noticed you. Success depends on DEX.", "You can also steal from shops, with the chance of success depending on your DEX and CHA."},
		new [] {"You can jump higher.", "Your jumps are faster than walking, but use some mana.", "Your jumps are much faster than walking, and use a little less mana."},
		new [] {"You can polymorph into a low-level animal at will.", "You can polymorph into a wolf or similar animal.", "You can polymorph into any animal and some magical beasts, and control all other polymorphing."},
		new [] {"All weapons may cause a small knockback.", "All weapons may cause a moderate knockback.", "All weapons may cause a large knockback, heavy weapons will also stun the target."},
		new [] {"Your pets and minions gain +1 to hit and to damage dealt.", "Your pets and minions gain +3 to hit and to damage dealt.", "Your pets and minions gain +9 to hit and to damage dealt."},
		new [] {"You can tell a story, momentarily stopping all enemies from attacking anyone.", "Your stories are more interesting, enemies will stop and think about them a little.", "Your stories are legendary, enemies will stop and think about them for a while."},
		new [] {"", "", ""},
		new [] {"", "", ""},
		new [] {"", "", ""},
		new [] {"", "", ""},
		new [] {"You take 50% more damage, but gain 20% more experience from kills.", "You take 100% more damage, but gain 50% more experience from kills.", "You take 200% more damage, but gain 100% more experience from kills."},
	};

	/// <summary>
	/// Session-wide defaults: no item type limits, no preselected class and single mode. Being
	/// static, they keep any value set during play until code resets them.
	/// </summary>
	[NonSerialized]
	public static ItemTypeLimits itemTypeLimits = ItemTypeLimits.None;
	[NonSerialized]
	public static string prechooseClass = "";
	[NonSerialized]
	public static GameMode gameMode = GameMode.Single;
}
