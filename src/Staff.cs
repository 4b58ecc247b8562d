using UnityEngine;
using System;

/// <summary>
/// A wielded staff with its own mana; a gem can be bound into it and a learned spell stored in it,
/// which is then cast with the staff paying the mana.
/// </summary>
[Serializable]
public class Staff : Weapon
{
	public static Color neutralColor = Color.white;

	public float mana;
	public ParticleSystem chargeParticles;
	[NonSerialized] public ItemType imbuedSpell;

	/// <summary>
	/// Binds one gem into the staff, adding n mana.
	/// </summary>
	public virtual void CompoundWith(Item gem, int n)
	{
		if (gem.count > 1) gem = gem.Unmerge(1);
		gem.Detach();
		compoundedItem = gem;
		gem.compoundedWith = this;
		mana += n;
	}

	/// <summary>
	/// Shows the bound gem at the staff's head and tints the charge particles with its colour.
	/// </summary>
	public virtual void FixCompoundedGem()
	{
		var gem = compoundedItem;
		if (!gem) { if (chargeParticles) chargeParticles.startColor = neutralColor; return; }
		var head = transform.Find("Gem");
		gem.transform.parent = head ? head : transform;
		gem.transform.localPosition = Vector3.zero;
		gem.SetActive(true);
		var rb = gem.GetComponent<Rigidbody>();
		if (rb) { rb.isKinematic = true; rb.detectCollisions = false; }
		var r = gem.GetComponentInChildren<Renderer>();
		if (chargeParticles && r) chargeParticles.startColor = r.sharedMaterial.color;
	}

	public override string[] GetValidInventoryActions(bool userActionsOnly)
	{
		var a = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), base.GetValidInventoryActions(userActionsOnly), new string[] { "Store Spell", compoundedItem ? "Smash Gem" : "Bind Gem" });
		return imbuedSpell == null ? a : (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), a, new string[] { "Cast" });
	}

	/// <summary>
	/// Cast the stored spell, store one of the owner's spells, or bind or smash the gem.
	/// </summary>
	public override bool DoAction(string action, bool giveNegativeFeedback = true)
	{
		var p = Player.instance;
		switch (action)
		{
			case "Cast":
				if (imbuedSpell == null) return false;
				p.StartCoroutine(p.CastSpell(imbuedSpell, this));
				return true;
			case "Store Spell": p.StartCoroutine(new Player.StoreSpellGenerator(this, p).GetEnumerator()); return true;
			case "Bind Gem": p.StartCoroutine(p.BindGem(this)); return true;
			case "Smash Gem": p.StartCoroutine(new Player.SmashGemGenerator(this, p).GetEnumerator()); return true;
		}
		return base.DoAction(action, giveNegativeFeedback);
	}

	public override void SerializeTo(TextTree t, int n, bool equip)
	{
		base.SerializeTo(t, n, equip);
		t.Add("mana", mana);
		t.Add("imbuedSpell", imbuedSpell);
	}

	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		mana = t.GetFloat("mana");
		imbuedSpell = t.GetItemType("imbuedSpell");
		FixCompoundedGem();
	}
}
