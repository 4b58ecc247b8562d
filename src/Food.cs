using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]
public class Food : Item
{
	MonsterType fromMonster;
	ItemType fromItem;
	bool ingredientsKnown;
	float partiallyEaten;

	public Food ()
	{
	}
	
	// Eat up foods at a sustained rate of 300 per second.
  
	[System.NonSerialized]
	static float nutritionPerSecond = 300.0f;

	public override bool PartiallyEaten() { return partiallyEaten > 0; }
	
	public override bool IngredientsKnown() { return ingredientsKnown; }
	
	public override bool IdentifyDetail(bool giveMessage)
	{
		if(!ingredientsKnown)
		{
			if(fromMonster != null || fromItem != null)
			{
				ingredientsKnown = true;
				if(giveMessage) WI.DoQuickMessage("That is " + LabelA());
				return true;
			}
		}
		
		return false;
	}

	public override bool IsFullyIdentified()
	{
		return base.IsFullyIdentified() && IngredientsKnown();
	}

	override public void SerializeTo(TextTree t,int n,bool equip)
	{
		base.SerializeTo (t,n,equip);
		
		t.Add("fromMonster",fromMonster);
		t.Add("fromItem",fromItem);
		
		t.Add("ingredientsKnown",ingredientsKnown);
		t.Add("partiallyEaten", partiallyEaten);
	}

	override public void Deserialize(TextTree t)
	{
		base.Deserialize(t);
	
		// Goes through SetFromMonster, not a plain field write, so the scale and any %i ingredient
		// are restored too.
		SetFromMonster( t.GetMonsterType("fromMonster"));
		fromItem = t.GetItemType("fromItem");
		
		ingredientsKnown = t.GetBoolean("ingredientsKnown");
		partiallyEaten = t.GetFloat("partiallyEaten");
	}
	
	public override Item Polymorph(ItemType to)
	{
		// Preserve our data if we can become another food.
		MonsterType fromMonster = FromMonster();
		ItemType fromItem = FromIngredient();
		bool ingredients = IngredientsKnown();
		float partiallyEaten = this.partiallyEaten;
		
		Food food = base.Polymorph(to) as Food;
		
		if(food)
		{
			food.SetFromMonster(fromMonster);
			food.fromItem = fromItem;
			food.ingredientsKnown = ingredients;
			food.partiallyEaten = partiallyEaten;
		}
		
		return food;
	}
	
	override public void Burn(Creature attacker)
	{
		// we can't burn ourselves too badly otherwise, if we are cooked or a special monster piece
		MonsterType mt = FromMonster();
		if(mt != null)
		{			
			if(mt.Initially(Intrinsic.FireResistance))
			{
				if(Player.CanSee(this))
				{
					WI.DoQuickMessage(LabelThe() + " is unaffected.");
					// The fire-proof flag is only set when the player sees the attempt, so an
					// unseen burn leaves the food unprotected.
					erosionProof = true;
				}

				return;
			}
			
			if(type.identifiedName=="meat" || type.identifiedName=="innards")
			{
				if(Player.CanSee(this)) WI.DoQuickMessage(LabelThe() + " is roasted");
				Polymorph(Dungeon.ItemTypeNamed("cooked " + type.identifiedName,ItemCategory.Food));
				
				return;
			}

			if(type.identifiedName == "goo")
			{
				if(Player.CanSee(this)) WI.DoQuickMessage(LabelThe() + " evaporates");
				UseUp();

				return;
			}
		}
		
		base.Burn(attacker);
	}
	
	public override bool SizeByMonster() { return true; }
	
	public override MonsterType FromMonster()
	{
		return fromMonster;
	}
	
	public override void SetFromMonster(MonsterType mt)
	{
		fromMonster = mt;
		
		if(mt != null)
		{
			if(SizeByMonster())
				transform.localScale = Vector3.one * 0.5f * mt.meatSize;
			
			// Now apply a type of food from this monster, so it can be watched
			// (mostly relevant for eggs, or types where a key is stored in the meat)
			// but only if we're not associated with one already, and our icon requires this.
			if(type.appearance.name.IndexOf("%i") >= 0)
				if(fromItem == null || fromItem.identifiedName.IndexOf("egg") < 0)
					fromItem = Dungeon.ItemTypeNamed(mt.meatItemType, ItemCategory.Food);
		}
		else
		{
			if(SizeByMonster())
				transform.localScale = Vector3.one;
		}
	}
	
	public override ItemType FromIngredient() { return fromItem; }
	public override void SetFromIngredient(Food f)
	{
		fromItem = f.type;
		SetFromMonster(f.fromMonster);
	}
	public override void SetFromIngredient(ItemType f)
	{
		fromItem = f;
		SetFromMonster(null);
	}
	
	public override bool IsCarnivoreFood()
	{
		return VoreType() == Item.Vore.Carni;
	}
	
	public override bool IsVegetarianFood()
	{
		Vore v = VoreType();
		return v == Vore.Herbi || v == Vore.Processed;
	}
	
	public override Vore VoreType()
	{
		// No monster and no ingredient gives the base type; an ingredient alone counts as
		// processed; otherwise the type comes from whether the monster is a vegetable.
		return fromMonster == null ?
			(fromItem == null ? base.VoreType() : Vore.Processed) :
			(fromMonster.IsVegetable() ? Vore.Herbi : Vore.Carni);
	}
	
	override public string CompareLabel()
	{
		if(IngredientsKnown() || partiallyEaten > 0)
		{
			// Compare the partial food status
			string monsterDesc = fromMonster == null ? string.Empty : "_" + fromMonster.name;
			
			// Compare against the unique status
			return monsterDesc + (fromItem == null ? type.identifiedName : "_" + fromItem.Label(false,false,true)) + partiallyEaten;			
		}
		
		return base.CompareLabel();
	}

	public override string SecondLineDetails(int n)
	{
		string s = string.Empty;

		if(partiallyEaten > 0) s += "partially eaten";

		float g = Player.gastronomy.Value();
		if(g > 0)
		{
			s = String.IsNullOrEmpty(s) ? string.Empty : s + ", ";
			if(g>2) s += Mathf.Ceil(NutritionalValue());
			else s += "about " + Util.NumberApproximate((int) NutritionalValue());
			
			s += " calories";

			if(partiallyEaten > 0) s += " left";
			if(n > 1) s += " each";
		}

		return s;
	}
	
	private string MonsterSimpleLabel()
	{
		string monsterLabel = fromMonster.Label1();
		if (monsterLabel.EndsWith(" hatchling"))
			monsterLabel = monsterLabel.Replace(" hatchling", string.Empty);
		if (monsterLabel.StartsWith("giant "))
			monsterLabel = monsterLabel.Replace("giant ", string.Empty);
		if (monsterLabel.StartsWith("baby "))
			monsterLabel = monsterLabel.Replace("baby ", string.Empty);
		
		if(fromItem != null && fromItem.identifiedName.IndexOf("egg") >=0)
			monsterLabel += " egg";
		
		return monsterLabel;
	}
	
	override public string TypeLabel(Possessive possession, bool plural)
	{
		// If we tell tell what its made of
		if(IngredientsKnown() && fromItem != null)
			return fromMonster == null ?
				type.Label(false,plural,true).Replace("%i",fromItem.Label(false,false,true)) : // secondary specified?
				type.Label(false,plural,true).Replace("%i",MonsterSimpleLabel()); // primary
		else if(IngredientsKnown() && fromMonster != null)
			// Don't show it off if we own it
			return possession != Possessive.None && owner != null && owner.monsterType == fromMonster ?
				type.Label(true,plural,true) :
				type.Label(false,plural,true).Replace("%c",MonsterSimpleLabel());
		else
			return type.Label(true,plural,true);
	}
	
	public override string[] GetValidInventoryActions(bool userActionsOnly)
	{
		string[] actions = base.GetValidInventoryActions(userActionsOnly);
		
		actions = (string[])(Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), actions, new string[] {
			"Eat"
		}));
		
		return actions;
	}
	
	override public bool DoAction(string action, bool giveNegativeFeedback)
	{
		if(action == "Eat")
		{
			// We have control when eating internally
			if( owner.IsPlayer() )
			{
				Player.StartEating(this);
			}
			else
			{
				float eatingTime = TimeToEatBy(owner);
				Creature eater = owner;
				EatBy(owner, eatingTime);
				
				// Cap eating time at 2s
				if(eatingTime > 2.0f) eatingTime = 2.0f;
				
				eater.UseTime(eatingTime);
			}
			
			return true;
		}
		else
		{
			return base.DoAction(action,giveNegativeFeedback);
		}
	}
	
	// Calculate the nutritional value of meat drops
	public static float MeatNutrition(MonsterType mt, ItemType it)
	{
		// The meat size is squared because nutrition scales with area. For example, count 2, size
		// 2 and item nutrition 100 gives 2*4*0.25*100=200.
		return mt.meatCount * mt.meatSize*mt.meatSize * 0.5f * 0.5f * it.nutrition;
	}

	public override float NutritionalValue()
	{
		// Freshness adjusts the nutrition (for example cookedness)
		float freshness = Freshness();
		
		float totalNutrition = type.nutrition;
		
		// If we have a monster base, all foods get inherit their nutrition from that.
		// We only need to do nutrition calculations at runtime,
		// because we need to be able to randomize the monster type in case we
		// want to make aberrant skeletal parts or something
		if(fromMonster != null)
			totalNutrition *= transform.localScale.x * transform.localScale.y;

		// Roting food has lower nutrition
		if(freshness < -0.1f)
			totalNutrition *= 0.25f;
		
		return totalNutrition * (1 - partiallyEaten);
	}
	
	public override float Weight()
	{
		return base.Weight() * transform.localScale.x * transform.localScale.y * transform.localScale.z * (1 - partiallyEaten);
	}
	
	// How long does it take to eat us?
	public override float TimeToEatBy(Creature by)
	{
		// 300 nutrition takes one second of eating, before the belief multiplier is applied.
		float nutrition = NutritionalValue() / nutritionPerSecond;

		if(by && by.belief != null)
			nutrition *= by.belief.EatTimeMultiplier();
		
		return nutrition;
	}
	
	// Update a creature based on the amount of nutrition we give for *some* length
	// of time.  We might eat the creature up entirely, or leave them on the verge of starvation.
	override public bool EatBy(Creature by,float time)
	{
		if(by.strangulation.On())
		{
			if(Player.CanSee(by)) WI.DoQuickMessage( by.My() + " throat is too constricted to eat!");
			return false;
		}

		// If this is the first bite, or the player
		// havn't experimented with it yet, let the player
		// know whether it is good food or not
		bool messageRequired = partiallyEaten == 0 || (by.IsPlayer() && !enchantmentKnown);
		
		float freshness = Freshness();
		if(messageRequired && Player.CanSee(by))
		{
			Sound.eat.Play(by.HotSpot("Head"));
			if(!by.IsPlayer())
				WI.DoQuickMessage(by.I() + by.PluralVerb(" eat "," eats ") + LabelA());
		}
		
		bool eatenUp = false;
		bool poisonousFliesMadeUs = false;
		
		float nutritionalValue = NutritionalValue();
		float nutritionToGive = time * nutritionPerSecond;

		bool silent = false;
		if(nutritionalValue <= 0)
		{
			silent = partiallyEaten == 0;
			partiallyEaten = 1.0f;
			
			// HACK: We over-report our nutrition when we are finished. That's okay,
			// it just means that the .eaten is set to true at 100%.
			nutritionToGive = nutritionalValue;
		}
		else
		{
			silent = partiallyEaten == 0;
			// Increase partiallyEaten according to new nutrition value.
			partiallyEaten += nutritionToGive / (nutritionalValue / (1-partiallyEaten));

			// Anything from 99% is treated as finished, and the remaining value is given in full.
			if(partiallyEaten >= 0.99f)
			{
				// lil hack - some items say 'partially eaten' when they are maybe 99.99% eaten
				partiallyEaten = 1.0f;
			
				// HACK: We over-report our nutrition when we are finished. That's okay,
				// it just means that the .eaten is set to true at 100%.
				nutritionToGive = nutritionalValue;
			}
			else
				silent = false;
		}
		
		// Rotten food, below -0.1, skips the eat effects, and its GainNutrition result does not
		// count as eaten up.
		if(freshness >= -0.1f)
		{
			// The food has just been eaten fully,
			// apply a certain effect function (i.e. by this TYPE of monster/item only)
			if(partiallyEaten == 1) {
				if(fromMonster != null)
				{
					foreach(RatedEffect re in fromMonster.eatEffects)
						if(by.rnd.NextDouble() < re.rate)
							new EffectInput(by, this).Activate(re.effect);
				}
				else if(fromItem != null)
				{
					GameObject eef = fromItem.blessedEffects;
					if(!eef) eef = fromItem.effects;
					if(eef) new EffectInput(by, this).Activate(eef);
				}
			}
			eatenUp = by.GainNutrition(this, nutritionToGive);
			poisonousFliesMadeUs = eatenUp;
		}
		else	// Ew, rotten food
		{
			by.GainNutrition(this, nutritionToGive);
			
			if(by.IsPlayer())
			{
				if(Player.gastronomy.Value() == 3)
				{
					eatenUp = true;
					poisonousFliesMadeUs = true;
				}
				
				// If we have ate this before, we know what it is/do
				if(enchantmentKnown)
					poisonousFliesMadeUs = true;
			}
		}
		
		if(by.belief!=null)
			by.belief.AteFood(by, nutritionToGive);
		
		// If rotten food, cause sickness even if we ate a little
		if(by.IsAlive() && freshness < -0.3f)
		{
			if(!by.IsPlayer() || Player.gastronomy.Value() != 3)
			{
				// 1% as sickening as normal
				by.sickness.AddTime(nutritionToGive*0.01f);
				by.sickness.SetMinimumTime(5.0f);
			}
		}
		
		// Only give details if we ate the food
		if(messageRequired)
		{
			// Rotten food makes us gag
			if(freshness < 0)
			{
				if(by.IsPlayer() && Player.gastronomy.Value() == 3)
					WI.DoQuickMessage("A bit gamey.");
				else if(freshness < 0)
				{
					// Gag if we didn't know it (because the message is specific),
					// and if we aren't a brave player
					if(!enchantmentKnown)
					{
						if(by.IsPlayer())
							WI.DoQuickMessage("Yuck! Rotten food!");
						else if(Player.CanSee(by)){
							WI.DoQuickMessage(by.I("gag") + " on the rotten food.");
							enchantmentKnown = true;
						}
					}
					
					// Lose some health
					if(messageRequired)	by.LoseHP(2-freshness*4, "eating rotten food");
				}
			}
			
			// Now we know what it did, marker food as identified
			if(by.IsPlayer())	enchantmentKnown = true;
			
			// Add messages about foods only relevant to the player, i.e. noting when they gain hatred for a food type
			if(by.IsPlayer())
			{
				if(!IsCarnivoreFood() && !Player.creature.TagBoolean("non-carnivore")) {
					WI.DoQuickMessage("Not very meaty...");
					Player.originalCreature.AddTag("non-carnivore");
				}
				if(!IsVegetarianFood() && !Player.creature.TagBoolean("non-vegetarian")) {
					WI.DoQuickMessage("A bit meaty...");
					Player.originalCreature.AddTag("non-vegetarian");
				}
			}
		}
		
		if(partiallyEaten == 1)
		{
			if(Player.CanSee(by) && !silent) WI.DoQuickMessage(by.I() + by.PluralVerb(" finish(es)") + " eating " + LabelThe());
			if(eatenUp) {
				// Put into the eater's inventory first so that UseUpForEffect applies its effect
				// to the eater.
				if(owner != by) by.AddToInventory(this);
				UseUpForEffect();
				// Effects will uselessly be applied to corpses on the floor
			}
			else UseUp();
			
			return true;
		}
		else
		{
			// encumberance
			if(owner) owner.inventory.RecalculateWeight();
			
			// A partial bite returns true only when the nutrition gain reports the food as eaten
			// up.
			return poisonousFliesMadeUs;
		}
	}
}
