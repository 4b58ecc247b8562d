using UnityEngine;
using System;

/// <summary>
/// One kind of item (an entry of Dungeon.itemTypes): its names, look, effects and data. Only
/// identified and knowledge change in a game; they are saved with the dungeon.
/// </summary>
[Serializable]
public class ItemType
{
	/// <summary>
	/// Names starting with '-' head a group in menus and are never generated.
	/// </summary>
	public string identifiedName;
	public ItemCategory category;
	public Appearance appearance;
	public GameObject effects;
	public GameObject blessedEffects;
	public GameObject[] confusedEffects = new GameObject[0];
	public Attack weaponAttack;
	public WeaponClass weaponClass;
	public Skill skillRequired;
	public Texture weaponSweepTexture;
	public float nutrition;
	public float weight;
	public EnchantStyle enchantStyle;
	/// <summary>
	/// The usual enchantment, charges or oil; for freshness, the lifetime in time units.
	/// </summary>
	public float enchantmentExpect;
	public bool unique;
	public bool neverUnbuild;
	public bool notImplemented;
	public bool identified;
	[NonSerialized] public string knowledge;
	[NonSerialized] public int index = -1;

	// Nouns that name the category around a bare identified name, e.g. "potion of healing".
	static readonly string[] categoryNoun = { null, null, "potion", "scroll", "spellbook", "wand", "ring", "amulet" };

	/// <summary>
	/// Numbers the types for saves and shuffles the looks of the types that start unidentified,
	/// within each category, so every game looks different.
	/// </summary>
	public static void Init(RandomStream rnd)
	{
		var types = Dungeon.instance.itemTypes;
		for (int i = 0; i < types.Length; i++) types[i].index = i;
		foreach (ItemCategory cat in Enum.GetValues(typeof(ItemCategory)))
		{
			var pool = Array.FindAll(types, t => t.category == cat && !t.identified && !t.unique && t.appearance != null);
			for (int i = pool.Length - 1; i > 0; i--)
			{
				int j = rnd.Next(i + 1);
				var a = pool[i].appearance;
				pool[i].appearance = pool[j].appearance;
				pool[j].appearance = a;
			}
		}
	}

	/// <summary>
	/// generic drops the %i and %c ingredient placeholders; asKnown shows the look of an
	/// unidentified type instead of its name.
	/// </summary>
	public virtual string Label(bool generic, bool plural, bool asKnown)
	{
		string noun = (int)category < categoryNoun.Length ? categoryNoun[(int)category] : null;
		string s;
		if (asKnown && !identified && appearance != null && !string.IsNullOrEmpty(appearance.name))
			s = noun == null ? Plural(appearance.name, plural) : appearance.name + " " + Plural(noun, plural);
		else if (noun != null && !identifiedName.StartsWith(noun, StringComparison.OrdinalIgnoreCase))
			s = Plural(noun, plural) + " of " + identifiedName;
		else s = Plural(identifiedName, plural);
		if (generic) s = s.Replace("%i ", string.Empty).Replace(" %i", string.Empty).Replace("%c ", string.Empty).Replace(" %c", string.Empty);
		return s;
	}

	public virtual string Label() { return Label(true, false, true); }
	public virtual string LabelPlural() { return Label(true, true, true); }

	public virtual string LabelA()
	{
		var s = Label();
		return ("aeiouAEIOU".IndexOf(s[0]) >= 0 ? "an " : "a ") + s;
	}

	/// <summary>
	/// Plural of the head noun: "loaf of bread" gives "loaves of bread".
	/// </summary>
	static string Plural(string s, bool plural)
	{
		if (!plural) return s;
		int of = s.IndexOf(" of ");
		string head = of >= 0 ? s.Substring(0, of) : s, rest = of >= 0 ? s.Substring(of) : string.Empty;
		if (head.EndsWith("f")) head = head.Substring(0, head.Length - 1) + "ve";
		else if (head.EndsWith("y") && !"aeiou".Contains(head[head.Length - 2].ToString())) head = head.Substring(0, head.Length - 1) + "ie";
		else if (head.EndsWith("s") || head.EndsWith("x") || head.EndsWith("ch") || head.EndsWith("sh")) head += "e";
		return head + "s" + rest;
	}

	public virtual float Weight() { return weight + appearance.weightAdjust; }

	public virtual bool IsMetal() { return appearance.mainMaterial >= ItemMaterialType.Iron && appearance.mainMaterial <= ItemMaterialType.___Metal8; }

	public virtual float ManaRequired() { return weaponAttack != null ? weaponAttack.manaCost : 0; }

	public virtual Texture Icon() { return Dungeon.AppearanceIcon(appearance, category, 0, null); }

	/// <summary>
	/// A bare, inactive item of this type, with nothing rolled yet.
	/// </summary>
	internal Item Make()
	{
		var go = (GameObject)UnityEngine.Object.Instantiate(appearance.prefab);
		// Waking it registers the item even if the prefab was saved inactive.
		go.SetActive(true);
		var it = go.GetComponent<Item>();
		it.type = this;
		it.SetActive(false);
		return it;
	}

	/// <summary>
	/// A new item of this type for the room, not yet placed in the world.
	/// </summary>
	public virtual Item GenerateInactive(Room room)
	{
		var it = Make();
		it.FirstCreated(room);
		return it;
	}

	public virtual Item Generate(Vector3 pos, Quaternion rot, Room room)
	{
		var it = GenerateInactive(room);
		it.DropInPosition(pos, rot, Vector3.zero);
		return it;
	}

	public virtual void SerializeTo(TextTree t)
	{
		t.Add("identified", identified);
		if (!string.IsNullOrEmpty(knowledge)) t.AddText("knowledge", knowledge);
	}

	public virtual void Deserialize(TextTree t)
	{
		identified = t.GetBoolean("identified");
		knowledge = t.GetBoolean("knowledge") ? t.GetText("knowledge") : null;
	}
}
