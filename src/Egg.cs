using UnityEngine;
using System;
using Boo.Lang;

/// <summary>
/// An egg made from a monster hatches into it, goops or curses; an EE egg instead holds an
/// ingredient item, released on hatch or found when eaten.
/// </summary>
[System.Serializable]
public class Egg : Food
{
	// Whether the egg should hatch when time next passes.
	bool hatch;
  public Egg ()
  {
  }
  
	override public void SerializeTo(TextTree t,int n,bool equip)
	{
		base.SerializeTo (t,n,equip);
	}
	
	override public void Deserialize(TextTree t)
	{
		base.Deserialize(t);
	}

	/// <summary>
	/// EE eggs are the item types whose identified name starts with 'c'; they carry no hatchling
	/// and are tinted by SetRandomizedColors.
	/// </summary>
	public virtual bool IsEE() { return type.identifiedName[0] == 'c'; }

	override public void FirstCreated(Room room)
	{
		base.FirstCreated(room);

		if(!IsEE())
			SetFromMonster(Dungeon.RandomHatchlingForRoom(room));
	}

	override public void SetFromMonster(MonsterType mt)
	{
		if(mt != null)
		{
			// Make sure we're referencing an actual egg-laying species
			while(mt != null && mt.reproduction != Sprog.Egg)
				mt = mt.growUpTo;
			
			if(mt != null)
			{
				// Eggs always hold the youngest form, so hatching gives a hatchling even when the
				// chain was entered at an adult.
				mt = mt.YoungestForm();
				
				transform.localScale = Vector3.one * Dungeon.armourSizeEggScale[(int) mt.armourSize];
			}
		}

		base.SetFromMonster(mt);

		// SPECIAL: For bosses, assign an egg material
		if(mt != null && mt.eggMaterial != null)
		{
			Material mat = mt.eggMaterial;

			// Apply material to all renderers
			foreach(Renderer rd in GetComponentsInChildren<Renderer>(true))
			{
				// Renderers with one slot take the material there; multi-slot renderers take it in
				// slot 1, so slot 0 is left as it was.
				if(rd.sharedMaterials.Length == 1)
					rd.sharedMaterial = mat;
				else
				{
					Material[] mm = rd.sharedMaterials;
					mm[1] = mat;
					rd.sharedMaterials = mm;
				}
			}
		}
	}

	// Randomize the egg so it doesn't look wrong on the icon
	override public void PrepareForIcon()
	{
		transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360, new Vector3(0, 1, 0));

		base.PrepareForIcon();
    }

	// Handle the special icons
	override public Texture Icon()
	{
		MonsterType mt = FromMonster();
		if(IsEE() || mt == null)
			// If this egg is EE, then just use the default icon
			return SpecificIcon();
		else
		{

			// The icon is keyed by the material's index in eggMaterialsAll; a material missing
			// from that list falls back to the plain icon.
			int eggMatIndex = System.Array.IndexOf(Dungeon.instance.eggMaterialsAll, mt.eggMaterial);
			if(eggMatIndex < 0)
			{
				Debug.LogWarning("Egg Material not found", this);
				return SpecificIcon();
			}
			return Dungeon.AppearanceIcon(type.appearance,type.category,eggMatIndex,gameObject);
		}
	}

	// Copy any knowledge of the eggs' appearance to the monster types
	public override bool IngredientsKnown()
	{
		// Knowledge is kept on the monster type, so identifying one egg identifies every egg of
		// that species.
		MonsterType mt = FromMonster();

		if(IsEE() || mt == null)
			return base.IngredientsKnown();
		else
			return mt.eggAppearanceIdentified;
	}

	public override bool IdentifyDetail(bool giveMessage)
	{
		MonsterType mt = FromMonster();

		// If our monster type is already identified, no need
		if(mt != null && mt.eggAppearanceIdentified)
			return false;

		bool b = base.IdentifyDetail(giveMessage);

		if(mt != null)
			mt.eggAppearanceIdentified = true;

		return b;
	}

	override public string CompareLabel()
	{
		if(IsEE()) return "EE";

		// Add a color description for egg types
		MonsterType mt = FromMonster();
			
		if(IngredientsKnown() || mt == null)
			return base.CompareLabel();

		// Until identified, the label is only the material name plus a space, e.g. "blue ", or
		// empty when there is no egg material.
		return !mt.eggMaterial ? string.Empty : mt.eggMaterial.name + " ";
	}

	override public string TypeLabel(Possessive possession, bool plural)
	{
		MonsterType mt = FromMonster();

		if(IngredientsKnown() || mt == null)
			return base.TypeLabel(possession, plural);

		// Add a color description for egg types
		return (!mt.eggMaterial ? string.Empty : mt.eggMaterial.name + " ") + type.Label(true, plural, true);
	}
	
	// Update the eggs color display
	override public void SetRandomizedColors()
	{
		if(!IsEE()) return;

		// Instantiated so each egg gets its own colours instead of changing the shared material
		// asset.
		Material mat = (Material) GameObject.Instantiate(Dungeon.instance.eggColourfulMaterial);
		
		foreach(RandomColorSpec r in  randomizedColors)
			mat.SetColor(r.color, r.result);
		
		foreach(Renderer rd in GetComponentsInChildren<Renderer>(true))
		{
			Material[] mm = rd.sharedMaterials;
			
			if(mm.Length == 1)	mm[0] = mat;
			else				mm[1] = mat;
			
			rd.sharedMaterials = mm;
		}
	}
	
	public override void Start() {
    	base.Start();
	}
	public override bool SizeByMonster() { return false;}
	
	// Hatch an egg when it touches the ground with a certain force
	public override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
		
		// A squared speed above 50 means an impact above about 7.07 units per second; it only
		// counts while the player can see the egg.
		if(collision.relativeVelocity.sqrMagnitude > 50 && Player.CanSee(this))
		{
			hatch = true;
			// A hard drop takes away the blessing, so an egg hatched this way is never a
			// guaranteed pet.
			if(buc==BUC.Blessed) buc = BUC.Uncursed;
		}
	}
	
	public virtual void Hatch()
	{
		if(IsEE())
		{
			// release the ingredient instead
			Item egg = FromIngredient().GenerateInactive(CurrentRoom());
			if(egg)
			{
				egg.DropNear(HotSpot(), CurrentRoom().rnd);
				if(Player.CanSee(this)) WI.DoQuickMessage(egg.LabelA() + " falls from the egg");
			}
			UseUp();
		}
		else {
			Creature oldOwner = owner;
			if(owner)
				DropNear(owner);
			
			// Pop the hatchling out.  We simply disconnect it from the egg-shell, and
			// let it fall out: it will have been initially connected at rest anyway.
			// The point is, it is currently miniscule.
			Transform partsGroup = transform.Find("Parts");
			// The parts are detached before the egg is deactivated; if the order were reversed,
			// the parts would be deactivated along with it.
			partsGroup.parent = null;
			
			SetActive(false);
			partsGroup.gameObject.SetActive(true);
			
			// Give the hatchling some velocity (so they're not all dropping *exactly* on one-another
			foreach(Rigidbody r in partsGroup.GetComponentsInChildren<Rigidbody>())
				r.velocity = (r.transform.position - (partsGroup.position + partsGroup.up * 0.35f)) * 0.5f;
			
			float freshness = Freshness();
			
			MonsterType mt = FromMonster();
			// Hatching happens only in the freshness window 0.25 to 0.3; outside that window the
			// egg leaves goop or a cooked egg, or curses itself once rotten.
			if(freshness >= 0.25f && freshness <= 0.3f && !IsBurnt() && mt != null)
			{
				Creature creature = Dungeon.instance.GenerateMonster(partsGroup.position,mt, false);
				
				if(creature)
				{
					// Make pets
					if( oldOwner == Player.creature)
						creature.tame.Set(buc == BUC.Blessed || (buc == BUC.Uncursed && oldOwner.rnd.Next(4) <= Player.beastMastery.Value()));
					
					// Hack: give this a little extra time, to help establish things like pack hierarchy,
					// and prevents them all from immediately acting when they pop out with no Initiative.
					creature.time -= 0.05f;
					
					if(Player.CanSee(creature))
					{
						string s = null;
						// owner was cleared by the DropNear above, so the owner from before it is named.
						if(oldOwner == null) s = "the";
						else s = oldOwner.My();
						
						WI.DoQuickMessage(creature.LabelA() + " hatches from " + s + " egg!");
						
						creature.alert.Set(true);
					}
					
					creature.sleep.Set(false);
					UseUp();
					
					return;
				}
			}
			
			if(freshness < 0) { // curse things!
				buc = BUC.Cursed;
				UseUpForEffect();
			}
			else {
				// shell remains
				Vector3 p = HotSpot();
				Room r = CurrentRoom();
				Food f = Polymorph(Dungeon.ItemTypeNamed(IsBurnt() ? "cooked egg" : "egg goop", ItemCategory.Food)) as Food;
				if(f) f.DropNear(p,r.rnd);
			}
		}
	}
	
	public virtual void Incubate(float towardHatch)
	{
		float f = Freshness();
		// Sets the expiry so freshness becomes 0.3 + (f-0.3)*(1-towardHatch). For example, f=0.5
		// and towardHatch=0.5 gives 0.4, which moves the egg toward the hatch window.
		if(f > 0.3f && buc != BUC.Cursed)
		    // always incubate the egg, then extend the lifetime of the egg if it is close to hatching
			enchantment = (float)(
				(0.3f + (f-0.3f)*(1-towardHatch))
				* type.enchantmentExpect + Player.creature.time - type.enchantmentExpect
			);
	}
	
	public override bool TimePasses(float t)
	{
		// Cursed eggs, EE eggs and eggs with no monster never hatch from age alone; only a hard
		// landing can trigger it.
		if(t > 0 && buc != BUC.Cursed && !IsEE())
		{
			float freshness = Freshness();
			if(freshness >= 0.25f && freshness <= 0.3f && FromMonster() != null && !IsBurnt())
			{
				Hatch();
				return false;
			}
		}
		
		if(hatch)
		{
			hatch = false;
			Hatch();
			return false;
		}
		
		return base.TimePasses(t);
	}
	
	override public bool EatBy(Creature by, float time)
	{
		// Breaking the egg - different egg types give different contents
		if(IsEE())
		{
			Item fromItem = FromIngredient().GenerateInactive(by.CurrentRoom());
			if(by.IsPlayer())
				WI.DoQuickMessage("You find " + (!fromItem ? "nothing" : fromItem.LabelA()) + " inside the egg!");
			else if(Player.CanSee(this))
				WI.DoQuickMessage(by.I("eat") + " " + LabelA() + " and " + by.PluralVerb("find") + " " + (!fromItem ? "nothing" : fromItem.LabelA()) + " inside!");
			    
			if(fromItem)
				by.AddToInventory(fromItem);
			
			by.GainNutrition(this, NutritionalValue());
			if(by.belief != null)
				by.belief.AteFood(by, NutritionalValue());
			
			UseUp();
			return true;
		}
		else
		{
			// Items get used up...
			string message = by.I("break") + " " + LabelThe();
			
			bool isBurnt = IsBurnt();
			
			// Generate a goop-location.
			Food f = Polymorph(Dungeon.ItemTypeNamed(isBurnt ? "cooked egg" : "egg goop", ItemCategory.Food)) as Food;
			
			if(Player.CanSee(by)) WI.DoQuickMessage(message + (!f ? string.Empty : " revealing " + (!isBurnt ? "goop" : "a hard-boiled egg") ));
			
			if(f)
				if(by.IsPlayer()) Player.StartEating(f);
				else f.EatBy(by, f.TimeToEatBy(by));
			
			return true;
		}
	}
}
