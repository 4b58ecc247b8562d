using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// One entry of the bestiary (Dungeon.monsterTypes): what the type is, its body, its behaviour,
/// how it is generated and what it leaves behind, with the per-game counts that are saved.
/// </summary>
[Serializable]
public class MonsterType
{
	public string name;
	/// <summary>Plural of the name when adding "s" is wrong; empty means the usual rules.</summary>
	public string plural;
	public GameObject prefab;
	public Race race;
	public int level;
	public int difficulty;
	/// <summary>Relative chance among the types that suit a depth; 0 never appears at random.</summary>
	public int frequency;
	public int maxGenerated;
	public bool isUndead;
	public bool isManxome;
	public ArmourSize armourSize;
	public Alignment[] alignments = new Alignment[0];
	/// <summary>Index into Dungeon.classes when this type is a player class, else -1.</summary>
	public int classIndex = -1;
	public Intrinsic[] intrinsics = new Intrinsic[0];

	public float xSize = 0.5f, ySize = 1, zSize = 0.5f, zSpeed = 1;
	public EquipmentSlot[] equipmentSlots = new EquipmentSlot[0];
	public Attack[] attacks = new Attack[0];
	/// <summary>What it starts with when generated equipped.</summary>
	public InventorySpec[] inventory = new InventorySpec[0];
	public MonsterAIInfo ai = new MonsterAIInfo();
	public DoorBypass doorBypassType;
	public RiderRequirement riderRequirement;
	/// <summary>Names of the types this one can ride.</summary>
	public string[] canRide = new string[0];
	public int groupSize;
	public string[] groupWith = new string[0];

	public Sprog reproduction;
	public MonsterType growUpTo;
	public Material eggMaterial;

	public string deathSpawn;
	public string deathSpawnMessage;
	public ItemCategory[] deathSpawnTakeInventory = new ItemCategory[0];
	public InventorySpec[] deathDrops = new InventorySpec[0];
	public string meatItemType;
	public float meatSize = 1;
	public int meatCount = 1;
	public RatedEffect[] eatEffects = new RatedEffect[0];

	[NonSerialized] public int index;
	[NonSerialized] public int countGenerated;
	[NonSerialized] public int kills;
	[NonSerialized] public int playerKills;
	[NonSerialized] public bool eggAppearanceIdentified;
	[NonSerialized] public float tempFrequency;
	[NonSerialized] public Hashtable sweepPrefabs;

	public virtual string Label1()
	{
		return name;
	}

	public virtual string LabelA()
	{
		return ("aeiouAEIOU".IndexOf(name[0]) >= 0 ? "an " : "a ") + name;
	}

	public virtual string LabelPlural()
	{
		return LabelPlural(true);
	}

	public virtual string LabelPlural(bool isPlural)
	{
		if (!isPlural) return name;
		if (!string.IsNullOrEmpty(plural)) return plural;
		if (name.EndsWith("man")) return name.Substring(0, name.Length - 3) + "men";
		if (name.EndsWith("s") || name.EndsWith("x") || name.EndsWith("ch") || name.EndsWith("sh")) return name + "es";
		if (name.EndsWith("y") && name.Length > 1 && "aeiou".IndexOf(name[name.Length - 2]) < 0) return name.Substring(0, name.Length - 1) + "ies";
		if (name.EndsWith("f")) return name.Substring(0, name.Length - 1) + "ves";
		return name + "s";
	}

	public virtual GameObject GetPrefab()
	{
		return prefab;
	}

	/// <summary>
	/// A new creature of this type at pos with its own streams drawn from rnd, started at once so
	/// it can be equipped from its inventory list when equip is set.
	/// </summary>
	public virtual Creature Generate(Vector3 pos, RandomStream rnd, bool equip)
	{
		GameObject p = GetPrefab();
		if (!p) return null;
		GameObject g = (GameObject)UnityEngine.Object.Instantiate(p, pos, Quaternion.identity);
		Creature c = g.GetComponent<Creature>();
		c.monsterType = this;
		c.rnd = new RandomStream(rnd.Next());
		c.invrnd = new RandomStream(rnd.Next());
		c.Start();
		if (equip && inventory.Length > 0) c.AddInventory(inventory, true);
		return c;
	}

	/// <summary>Puts a new creature of this type on mount's back.</summary>
	public virtual void GenerateRider(Creature mount)
	{
		Creature rider = Generate(mount.transform.position, mount.rnd, true);
		if (!rider) return;
		countGenerated++;
		Dungeon.instance.SetCreatureAt(mount.transform.position, rider);
		rider.Mount(mount);
		MonsterAI ai = rider.GetComponent<MonsterAI>();
		if (ai) ai.InitNewCreature();
	}

	public virtual bool CanRide(MonsterType m)
	{
		return m != null && Array.IndexOf(canRide, m.name) >= 0;
	}

	/// <summary>The level shown and checked when the player picks an animal form; -1 for what is no animal.</summary>
	public virtual int LevelForPlayerAnimalForm()
	{
		switch (race)
		{
			case Race.Canine: case Race.Feline: case Race.Rodent: case Race.Bird: case Race.Bat: case Race.Quadruped: case Race.Primate: case Race.Snake: case Race.Aquator: case Race.Insect: case Race.Arachnid: return Mathf.Max(1, level);
		}
		return -1;
	}

	/// <summary>Gnomes follow the player once the player rules the Gnomish Mines.</summary>
	public virtual bool RuledByPlayer()
	{
		return race == Race.Gnome && Dungeon.instance.gnomishMines != null && Dungeon.instance.gnomishMines.ruledByPlayer;
	}

	public virtual ClassInfo PlayerClassInfo()
	{
		return classIndex < 0 ? null : Dungeon.Class(classIndex);
	}

	/// <summary>Experience for a kill: 1 + level² + difficulty.</summary>
	public virtual int XPValue(int xpLevel)
	{
		return 1 + xpLevel * xpLevel + difficulty;
	}

	public virtual int MaxEquip(ItemCategory category)
	{
		int n = 0;
		foreach (EquipmentSlot s in equipmentSlots) if (s.category == category) n++;
		return n;
	}

	/// <summary>The first stage of its growth chain: the type that grows up into this one, and so on.</summary>
	public virtual MonsterType YoungestForm()
	{
		MonsterType m = this;
		for (int steps = 0; steps < 10; steps++)
		{
			MonsterType younger = null;
			foreach (MonsterType t in Dungeon.instance.monsterTypes) if (t.growUpTo == m && t != m) younger = t;
			if (younger == null) break;
			m = younger;
		}
		return m;
	}

	public virtual bool IsVegetable()
	{
		return RacePhylum() == Phylum.Plant;
	}

	/// <summary>Vegetable matter that is not fungus or mould.</summary>
	public virtual bool IsPlant()
	{
		return IsVegetable() && race != Race.Fungus && race != Race.Mold;
	}

	Phylum RacePhylum()
	{
		RaceData[] races = Dungeon.instance.races;
		foreach (RaceData d in races) if (d != null && d.race == race) return d.phylum;
		return Phylum.Mammal;
	}

	public virtual bool Initially(Intrinsic i)
	{
		return Array.IndexOf(intrinsics, i) >= 0;
	}

	public virtual void SerializeTo(TextTree t)
	{
		t.Add("generated", countGenerated);
		t.Add("kills", kills);
		t.Add("playerKills", playerKills);
		t.Add("eggKnown", eggAppearanceIdentified);
	}

	public virtual void Deserialize(TextTree t)
	{
		countGenerated = t.GetInt("generated", 0);
		kills = t.GetInt("kills", 0);
		playerKills = t.GetInt("playerKills", 0);
		eggAppearanceIdentified = t.GetBoolean("eggKnown");
	}
}
