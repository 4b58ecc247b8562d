/*
 * Handles a creature's hit points, death, distance measurement and the text used to name it.
 * Damage enters through the LoseHP overloads, which pass loss on to hp and start the Die coroutine
 * once hp is exactly zero; AddHP heals, raises the maximum, or revives a dead creature. Die awards
 * experience and kill counts, then either ends early (a belief claims the body, a polymorphed
 * player form dies, life saving triggers) or handles drops, meat, ragdolls and, for the player,
 * co-op rescue, a debug reprieve or game over. The distance methods measure the gap between
 * bounding boxes instead of between centres, and the label methods choose articles and adjectives
 * from tame, dead, invisible and hallucinated state.
 */
using UnityEngine;
using System;
using Boo.Lang;
using System.Collections;
using System.Collections.Generic;

public partial class Creature : MonoBehaviour, SimpleIndexable
{
	
	/// <summary>
	/// Runs as a coroutine started by LoseHP or AddHP. hp is set to zero first, so anything it
	/// calls already sees the creature as dead. Every yield break below leaves the creature at
	/// whatever hp that branch set.
	/// </summary>
	public virtual IEnumerator Die(string cause,Creature attacker,Item item,Vector3 killforce)
	{
		var hpWas = hp;
		hp = 0;
		
		UnstickFromAll();
		
		var giveKillMessage = true;
		var wasInv = invisibility.On();
		invisibility.Set(false);
		// A creature that was invisible when it died, and is no longer invisible after the reset,
		// gets no kill message.
		if(wasInv && !invisibility.On()) giveKillMessage = false;
		
		if(sweep) sweep.SetActive(false);
		
		if(attacker)
		{
			if(attacker != this)
			{
				var xpv = XPValue();
				
				// If the attacker's belief claims the body, the coroutine ends here, before kill
				// counts, messages, drops or life saving.
				if(attacker.belief != null && attacker.belief.TakeTheDead(attacker,this,killforce)) yield break;
				
				if(attacker.IsPlayer())
				{
					Player.achieve.killCreatures.Add(monsterType.name);
					
					var nightmare = Player.nightmareMode.Value();
					if(nightmare != 0) xpv = (int)(xpv * Dungeon.nightmareModeXP[(int)nightmare]);
				}
				
				var bm3 = Player.beastMastery.Value() > 2;
				if(attacker.IsPlayer())
				{
					// Worked example: with xpv 20 each nearby tame creature gets 20/8 = 2 plus
					// min(20,2) = 2, so 4 XP. xpv/8 is integer division before the floor.
					if(bm3) foreach(var other in OthersInRange(8,IsTameCreature)) if(other.CanSee(this) || other.targetCreature == this) other.GainXP(Mathf.FloorToInt(xpv/8) + Mathf.Min(xpv,2));
				}
				else if(attacker.tame.On() && Player.creature.CanSee(this))
				if(attacker.monsterType.race == Race.Construct)
				{
					// The branches below run only when a tame non-player attacker kills something
					// the player can see, because the else binds to this inner if. A construct's
					// kill splits xpv: the player gets half and the attacker keeps the other half.
					WI.GiveTutorial("constructtame","You gain experience when you see your constructs kill your enemies.");
					Player.creature.GainXP(xpv/2);
					xpv /= 2;
				}
				else if(attacker.IsMesmerized() && tame.Off() && peace.Off())
				{
					// Applies only when the victim is neither tame nor peaceful. With xpv 20 the
					// player gets 20/4 + 2 = 7.
					WI.GiveTutorial("temptame","You gain some experience when you see mesmerized monsters kill your enemies.");
					Player.creature.GainXP(Mathf.FloorToInt(xpv/4) + Mathf.Min(xpv,2));
				}
				else if(bm3) Player.creature.GainXP(Mathf.FloorToInt(xpv/4) + Mathf.Min(xpv,2));
				
				attacker.GainXP(xpv);
			}
			
			if(attacker.IsPlayer()) monsterType.playerKills++;
		}
		// Counted for every death, with or without an attacker. The polymorph branch below takes
		// it back.
		monsterType.kills++;
		
		var fenrir = TagBoolean("Fenrir");
		
		if(this == Player.creature)
		{
			// A polymorphed player with polymorph prevention stays in the form and falls through
			// to "You die."; otherwise the form dies, the kill is uncounted, and the player
			// returns to the original creature.
			if(this != Player.originalCreature)
			if(polymorphPrevention.On() && !DiesToNothing()) WI.DoQuickMessage("You stay $!".Replace("$",monsterType.LabelA()));
			else
			{
				WI.DoQuickMessage("Your $ form dies.".Replace("$",hallucinatedForm ? hallucinatedForm.name : monsterType.Label1()));
				monsterType.kills--;
				Unpolymorph();
				yield break;
			}
			
			WI.DoQuickMessage("You die.");
		}
		else if(attacker)
		{
			var kill = "kill";
			// Non-living races are "destroyed". A plural creature gets "eradicate" whatever its
			// race, because that check comes second.
			if(monsterType.race == Race.Construct || monsterType.race == Race.Elemental || monsterType.race == Race.Machine || monsterType.race == Race.Vortex || monsterType.race == Race.Gargoyle || monsterType.isUndead) kill = "destroy";
			if(sex == Sex.Plural) kill = "eradicate";
			
			if(attacker == this) { if(Player.CanSee(this)) { if(giveKillMessage) WI.DoQuickMessage(attacker.I(kill)+" "+Myself()); } }
			else if(Player.CanSee(this)) { if(giveKillMessage) WI.DoQuickMessage(attacker.I(kill)+" "+Me()); }
		}
		else if(Player.CanSee(this)) { if(giveKillMessage) WI.DoQuickMessage(I()+" "+Is()+" killed."); }
		
		if(lifeSaving.On())
		{
			// If the amulet is compounded with another item, that item is the one used up and
			// named in the messages.
			var saver = FirstEquippedOrCompounded(Dungeon.ItemTypeOnlyNamed("amulet of life saving"));
			var label = "amulet";
			if(saver.compoundedWith)
			{
				label = saver.compoundedWith.type.Label();
				saver = saver.compoundedWith;
			}
			
			if(IsPlayer())
			{
				WI.DoMessage("But wait!",My()+" "+label+" begins to glow!");
				saver.IdentifyType();
			}
			else if(Player.CanSee(this)) WI.DoQuickMessage("But wait! "+My()+" "+label+" begins to glow!");
			
			saver.UseUp();
			hp = hpMax;
			CureAllDeadly();
			
			if(IsPlayer()) WI.DoMessage("Saved!",IFeel("much better")+"! The "+label+" crumbles to dust.");
			else if(Player.CanSee(this)) WI.DoQuickMessage(IFeel("much better")+"! The "+label+" crumbles to dust.");
			yield break;
		}
		
		// Worked example: "a hit from a goblin" first becomes "You died from a hit from a goblin."
		// and then "You were killed by a goblin.". If the player was starving this becomes "You
		// were killed while starving, by a goblin.".
		cause = "You died from "+cause+".";
		cause = cause.Replace("You died from a hit from","You were killed by");
		cause = cause.Replace("You died from a bite from","You were killed by");
		var contributing = string.Empty;
		if(hungerStatus >= Hunger.Starved) contributing = "starving";
		else if(paralysis.On()) contributing = "paralysed";
		if(!string.IsNullOrEmpty(contributing))
		{
			cause = cause.Replace("died from ","died while "+contributing+", from ");
			cause = cause.Replace("killed by ","killed while "+contributing+", by ");
		}
		// Collapses a "possessed weapon wielding a/an X" killer into "a possessed X". The wording
		// matches the " wielding " suffix that LabelKiller builds.
		cause = cause.Replace("a possessed weapon wielding a ","a possessed ");
		cause = cause.Replace("a possessed weapon wielding an ","a possessed ");
		
		foreach(var i in intrinsic) if(i.useVisual) { var vis = i.visual; if(vis) Destroy(vis); }
		
		if(this != Player.creature)
		{
			// Death drops are added only when no revives remain.
			if(revives <= 0) AddInventory(monsterType.deathDrops,false);
			// The room is kept before the creature is removed from the dungeon, so generated meat
			// still has a room to belong to.
			var room = currentRoom;
			Dungeon.instance.RemoveCreatureAt(transform.position,this);
			if(!String.IsNullOrEmpty(monsterType.deathSpawn))
			{
				var spawn = Dungeon.instance.GenerateMonster(transform.position,Dungeon.MonsterTypeNamed(monsterType.deathSpawn));
				if(spawn)
				{
					if(Player.CanSee(spawn)) WI.DoQuickMessage(monsterType.deathSpawnMessage);
					var totake = new Item[0];
					// Only items whose category is in the type's deathSpawnTakeInventory list go
					// to the spawned creature.
					foreach(var i in inventory.items) if(Array.IndexOf(monsterType.deathSpawnTakeInventory,i.type.category) >= 0)
					{
						Array.Resize(ref totake,totake.Length+1);
						totake[totake.Length-1] = i;
						if(Player.CanSee(spawn)) WI.DoQuickMessage(spawn.I("collect")+" "+i.LabelYour());
					}
					spawn.AddToInventory(totake,true,false);
				}
			}
			
			if(!tame.On()) DropAllUnworn();
			
			if(!String.IsNullOrEmpty(monsterType.meatItemType) && meatCount > 0)
			{
				var gastronomy = Dungeon.gastronomyMeatMultiplier[(int)Player.gastronomy.Value()];
				// Worked example: with gastronomy multiplier 1 and meatCount 2,
				// (meatCount+0.95)/2.95 is exactly 1, so max is floor(r1 + 1.5·r2). That gives 0
				// to 2 pieces, and 1 when both rolls are 0.5.
				var max = Mathf.FloorToInt((float)((rnd.NextDouble()+rnd.NextDouble()*gastronomy*1.5f)*(meatCount+0.95f)/2.95f));
				for(var i = 0;i < max;i++)
				{
					var meat = Dungeon.ItemTypeNamed(monsterType.meatItemType,rnd).GenerateInactive(room) as Food;
					meat.SetFromMonster(monsterType);
					meat.IdentifyDetail(false);
					AddToInventory(meat);
				}
			}
			
			// Fenrir leaves no ragdoll. The object is destroyed after drops and meat have been
			// added.
			if(fenrir)
			{
				WI.DoQuickMessage("Fenrir returns to Valhalla.");
				SpawnVisual("ToValhalla");
				DestroyGameObject();
				yield break;
			}
			
			StartCoroutine(Ragdollize(killforce));
			CleanUpExcessiveNearbyRagdolls();
			
			if(tame.On() && tame.Intrinsically())
			{
				var cansee = Player.CanSee(this);
				var sadmsg = "You have a sad feeling as "+LabelThe()+" dies.";
				if(monsterType.race == Race.Construct) sadmsg = "You have a disappointed feeling as "+LabelThe()+" "+Is()+" destroyed.";
				if(!cansee) sadmsg = "You have a sad feeling for a moment, then it passes.";
				
				// Only the first intrinsic pet death gets a full titled dialog; later ones get a
				// quick message.
				if(firstDeadPet)
				{
					firstDeadPet = false;
					WI.DoMessage(cansee ? LabelThe() : "R.I.P.",sadmsg);
				}
				else WI.DoQuickMessage(sadmsg);
			}
		}
		else
		{
			if(Dungeon.gameMode == GameMode.CoOp)
			{
				// The single option has index 0, so messageAnswer 0 means the player chose to die.
				var wait = WI.DoModalDialog("You Die","The thread through the elsespace pulls life force from your friends! They're coming to save you!",new string[]{"\"Leave me! Save yourselves!\" (die)"});
				var wasStarved = HungerStatus() == Hunger.Starved;
				
				// Polls once per frame. Friends' healing reaches hp through AddHP, which in co-op
				// lets a dead player's hp rise without reviving. If starvation was the cause, hp
				// returns to its value before death as soon as hunger clears.
				while(hp <= 0 || HungerStatus() == Hunger.Starved)
				{
					if(_animation)
					{
						_animation[paralysisAnim].speed = 0;
						CrossFadeAnimation(paralysisAnim,5f);
					}
					
					if(wasStarved && HungerStatus() != Hunger.Starved) hp = hpWas;
					
					if(WI.messageAnswer == 0) break;
					
					// The wait ends if every player is dead or dying, except in debug mode.
					if(PlayerInfo.AllDeadOrDying() && !Player.InDebugMode())
					{
						StartCoroutine(WI.instance.EndMode());
						break;
					}
					
					yield return null;
				}
				
				// A positive hp means the player was rescued. Otherwise control falls through to
				// the debug prompt and game over.
				if(hp > 0)
				{
					StartCoroutine(WI.instance.EndMode());
					WI.DoQuickMessage("You recover!");
					yield break;
				}
			}
			if(Player.InDebugMode())
			{
				yield return WI.DoModalDialog("Cheat","Die?",new string[]{"No","Die"});
				// "No" is index 0. It cures deadly conditions and restores up to 20 hp.
				if(WI.messageAnswer == 0)
				{
					if(Player.CanSee(this)) WI.DoQuickMessage("But wait!");
					
					CureAllDeadly();
					
					hp = Mathf.Min(20,hpMax);
					
					if(Player.CanSee(this)) WI.DoQuickMessage(IFeel("much better")+"!");
					yield break;
				}
			}
			
			StartCoroutine(Ragdollize(killforce));
			
			Player.GameOver(cause);
		}
	}

	/// <summary>
	/// Raises hpMax by the amount healing would overshoot it, capped at overToMax. Worked example:
	/// hp 18, hpMax 20, add 5, overToMax 2 gives an overshoot of 3, so hpMax becomes 22 and hp is
	/// clamped to 22.
	/// </summary>
	public virtual void AddHP(float add,int overToMax)
	{
		if(NonHealing()) return;
		
		var hpmax = hp+add - hpMax;
		if(hpmax > 0) hpMax += Mathf.FloorToInt(Mathf.Min(hpmax,overToMax));
		
		AddHP(add);
	}
	
	public virtual void AddHP(float add)
	{
		if(NonHealing()) return;
		
		var hpWas = hp;
		// Healing a dead creature never changes its hp here; it either revives it or does nothing.
		// A co-op player whose game is not over skips this branch, so healing can bring them back
		// to positive hp.
		if(hpWas <= 0 && hp+add > 0 && (!IsPlayer() || Dungeon.gameMode != GameMode.CoOp || Player.gameOver))
		{
			// Only heals above 1 revive, and only non-players.
			if(add > 1)
			{
				if(IsPlayer()) return;
				
				var canseeHPAdd = Player.CanSee(this);
				if(Revive()) { if(canseeHPAdd) WI.DoQuickMessage(LabelThe()+" recovers!"); }
			}
			return;
		}
		
		hp += add;
		if(hp <= 0) StartCoroutine(Die("a strange loss of hitpoints",null,null,Vector3.zero));
		else if(hp > hpMax) hp = hpMax;
		
		// The change is shown as a truncated integer.
		if(hpWas != hp) WI.ShowChange(this,"HP",(int)(hp - hpWas));
	}
	
	public static bool IsTameCreature(Creature c){return c.tame.On();}
	
	public virtual void LoseHP(float loss,string causeIfDeath){LoseHP(loss,causeIfDeath,null,null,Vector3.zero);}
	public virtual void LoseHP(float loss,string causeIfDeath,Creature attacker){LoseHP(loss,causeIfDeath,attacker,null,Vector3.zero);}
	public virtual void LoseHP(float loss,string causeIfDeath,Creature attacker,Item item){LoseHP(loss,causeIfDeath,attacker,item,Vector3.zero);}
	public virtual void LoseHP(float loss,string causeIfDeath,Creature attacker,Item item,Vector3 killforce)
	{
		if(hp <= 0 || loss <= 0) return;
		
		if(IsPlayer())
		{
			var c = Player.courage.Value();
			// Courage applies only when this hit would leave hp below the table's proportion of
			// hpMax.
			if(c > 0 && !(hp - loss >= hpMax * Dungeon.courageHitPointProportion[(int)c]))
			{
				var courageReduction = Dungeon.courageDamageProportion[(int)c];
				// Part of the loss is moved to mana. The mana cost is computed from the already
				// reduced loss. Worked example: if the tables give 0.5 and 2, loss 10 becomes 5
				// and costs 0.5·5/2 = 1.25 mana. With only 1 mana, the missing 0.25 is turned back
				// into 0.5 extra hp loss, giving 5.5.
				loss *= (1 - courageReduction);
				courageReduction *= loss / Dungeon.courageManaValue[(int)c];
				if(courageReduction > mana)
				{
					loss += (courageReduction - mana) * Dungeon.courageManaValue[(int)c];
					courageReduction = mana;
				}
				if(courageReduction > 0) mana -= courageReduction;
			}
		}
		
		// Clamping makes hp land on exactly zero, which the hp == 0 death check below depends on.
		if(loss > hp) loss = hp;
		
		if(attacker && attacker.IsPlayer()) Player.damageOutTotal += loss;
		
		// Fractional hits still show as at least -1.
		WI.ShowChange(this,"HP",(int)((loss > 1) ? -loss : -1));
		hp -= loss;
		// A loss of the whole hpMax gives 5; a tiny loss gives about 1.
		hitJiggle = 1 + 4 * loss / hpMax;
		
		if(IsPlayer())
		{
			Player.damageInTotal += loss;
			var soundLevel = 2;
			// Compared with hp after the hit. With 70 hp left, a loss under 10 plays the quiet
			// sound.
			if(loss < hp/7) soundLevel = 0;
			else if(loss < hp/4 || (hp > 0 && hpMax < 30)) soundLevel = 1;
			var sound = (sex != Sex.Female) ? Sound.malePlayerHit : Sound.femalePlayerHit;
			sound[soundLevel].Play(transform.position);
			
			Player.Interrupt(!attacker ? "the pain" : "the attack");
			
			if(hp < hpMax * 0.25f) WI.GiveTutorialInventory("rest","Sorry, I should have mentioned that you could have rested and recovered",WI.input.rest,"Rest");
			else if(hp < hpMax * 0.75f)
			{
				WI.GiveTutorial("permadeath","Be careful. Death in WazHack is permanent.");
				WI.GiveTutorial("permadeath2","You don't want to end up like me.");
			}
		}
		
		if(hp == 0)
		{
			if(killedEffect && cancellation.Off()) new EffectInput(attacker,string.Empty,this).ActivateOnce(killedEffect);
			
			StartCoroutine(Die(causeIfDeath,attacker,item,killforce));
		}
		else
		if(!attacker)
		{
			// An unprovoked loss of hp makes a peaceful creature angry, unless it already has a
			// target it will attack.
			if(targetCreature && WillAttack(targetCreature)){}
			else if(peace.On()) GetAngry();
		}
	}

	public virtual int XPValue()
	{
		var mult = IsMesmerized() ? 2 : 1;
		// Integer division, so a mesmerized creature is worth half, rounded down.
		return monsterType.XPValue(xpLevel) / mult;
	}

	public virtual float DistanceTo(Creature other)
	{
		// A dead creature is measured from its hot spot, using its type's sizes.
		if(other.IsDead()) return DistanceTo(other.HotSpot(),other.monsterType);
		
		if(IsStuckTo(other)) return 0;
		
		var r = DisplacementTo(other.transform.position,other.monsterType);
		r.z = 0;
		var d = r.magnitude;
		
		// Freezing either side reaches 30% of the other's width further, never below zero.
		if(frozen.On() || other.frozen.On())
		{
			d -= other.monsterType.xSize*0.3f;
			if(d < 0) d = 0;
		}
		
		return d;
	}
	
	public virtual float DistanceTo(Item item)
	{
		if(item.owner)
		{
			// A carried item is as far away as its owner, ignoring height.
			var r = item.owner.IsDead() ? DisplacementTo(item.owner.HotSpot(),0,0,0) : DisplacementTo(item.owner);
			r.z = 0;
			return r.magnitude;
		}
		
		var hotSpot = item.HotSpot();
		// The hot spot is given this creature's z, so depth never adds to the distance.
		hotSpot.z = this.transform.position.z;
		return DistanceTo(hotSpot,0,0,Mathf.Infinity);
	}
	
	public virtual float DistanceTo(Vector3 pos){return DistanceTo(pos,0,0,Mathf.Infinity);}

	public virtual Vector3 DisplacementTo(Creature other){return DisplacementTo(other.transform.position,other.monsterType);}
	public virtual Vector3 DisplacementTo(Vector3 pos,MonsterType otherMT)
	{
		// Vortices measure from centre to centre and ignore both sizes.
		if(monsterType.race == Race.Vortex) return pos - transform.position;
		
		return DisplacementTo(pos,otherMT.xSize,otherMT.ySize,otherMT.zSize);
	}
	public virtual float DistanceTo(Vector3 pos,MonsterType otherMT){return DisplacementTo(pos,otherMT).magnitude;}
	
	public virtual Vector3 DisplacementTo(Vector3 pos,float otherXSize,float otherYSize,float otherZSize)
	{
		var p = IsDead() ? HotSpot() : transform.position;
		var r = pos - p;
		
		// Horizontal gap between box edges: |dx| minus half of each width, never negative.
		r.x = Mathf.Max(0,Mathf.Abs(r.x) - (monsterType.xSize + otherXSize)/2);
		
		// Positions are treated as bottoms on y. Worked example: this creature at y 0 with height
		// 2 and the other at y 3 gives r.y = 3 - 2 = 1.
		if(p.y > pos.y) r.y = Mathf.Max(0,Mathf.Abs(r.y) - otherYSize);
		else r.y = Mathf.Max(0,Mathf.Abs(r.y) - monsterType.ySize);
		
		r.z = Mathf.Max(0,Mathf.Abs(r.z) - (monsterType.zSize + otherZSize)/2);
		
		return r;
	}
	
	/// <summary>
	/// Uses the bottom of the bounds for y, matching the bottom-based rule above.
	/// </summary>
	public virtual Vector3 DisplacementTo(Bounds b){return DisplacementTo(new Vector3(b.center.x,b.min.y,b.center.z),b.size.x,b.size.y,b.size.z);}
	
	public virtual float DistanceTo(Vector3 pos,float otherXSize,float otherYSize,float otherZSize){return DisplacementTo(pos,otherXSize,otherYSize,otherZSize).magnitude;}
	
	/// <summary>
	/// Non-humans use the lower-cased race name; humans use "man" or "woman".
	/// </summary>
	public virtual string RaceLabel(){return (monsterType.race != Race.Human) ? monsterType.race.ToString().ToLower() : ((sex != Sex.Female) ? "man" : "woman");}
	
	public virtual string RaceHonorLabel(){return (monsterType.race != Race.Human) ? monsterType.race.ToString().ToLower() : ((sex != Sex.Female) ? "sir" : "your ladyship");}
	
	public virtual string SecondLineLabel()
	{
		// A wielded weapon takes precedence over a helm.
		var wep = FirstEquipped(ItemCategory.Weapon);
		if(wep) return "(wielding "+wep.LabelA()+")";
		
		var helm = FirstEquipped(ItemCategory.Helm);
		return (helm) ? "(wearing "+helm.LabelA()+")" : string.Empty;
	}
	
	public virtual string LabelKiller()
	{
		var label = string.Empty;
		
		var wepKiller = FirstEquipped(ItemCategory.Weapon);
		if(wepKiller) label += " wielding "+wepKiller.LabelAFullyIdentifiedNoBuc();
		
		var invLabel = string.Empty;
		var artLabel = string.Empty;
		if(invisibility.On() && Player.creature.seeInvisible.Off())
		{
			invLabel = "invisible ";
			// "invisible" begins with a vowel, so an invisible killer always takes "an".
			artLabel = "an ";
		}
		if(hallucinatedForm)
		{
			// The article follows only the first letter of the hallucinated name, checked against
			// lower-case vowels.
			if(!IsDead()) return ("aeiou".IndexOf(hallucinatedForm.name[0]) >= 0 ? "an " : "a ")+hallucinatedForm.name+"-shaped "+invLabel+monsterType.Label1()+label;
			return string.IsNullOrEmpty(characterName) ?
				"a dying "+hallucinatedForm.name+"-shaped "+invLabel+monsterType.Label1()+label
			:
				"the "+hallucinatedForm.name+"-shaped "+invLabel+characterName+label;
		}
		
		if(!string.IsNullOrEmpty(characterName)) return (!IsDead()) ? characterName+" the "+invLabel+monsterType.Label1()+label : characterName+" the dying "+invLabel+monsterType.Label1()+label;
		
		if(IsDead()) return "a dying "+invLabel+monsterType.Label1()+label;
		
		return string.IsNullOrEmpty(invLabel) ? monsterType.LabelA()+label : artLabel+invLabel+monsterType.Label1()+label;
	}
	
	public virtual string Pet(bool labelConstructs)
	{
		// Intrinsically tame humans are "friendly", other races "pet", constructs "obedient" only
		// when labelConstructs is set. Creatures tame without it are "mesmerized" while alive.
		return tame.On() ? (tame.Intrinsically() ? (monsterType.race != Race.Human ? (monsterType.race != Race.Construct ? "pet " : (labelConstructs ? "obedient " : string.Empty)) : "friendly ") : (IsDead() ? string.Empty : "mesmerized ")) : string.Empty;
	}
	
	public virtual string LabelX()
	{
		var label = string.Empty;
		
		// Gives the name without an article. Invisibility hides everything, then hallucination, a
		// character name and the type name take precedence in that order.
		if(invisibility.On() && Player.creature.seeInvisible.Off()) label = "something";
		else if(hallucinatedForm) label = IsDead() ? (string.IsNullOrEmpty(characterName) ? "motionless "+hallucinatedForm.name : ""+characterName+" the motionless "+hallucinatedForm.name) : Pet(true)+hallucinatedForm.name;
		else if(!string.IsNullOrEmpty(characterName)) label = IsDead() ? ((monsterType.race != Race.Human) ? "body of "+characterName : "remains of "+characterName) : characterName;
		else
		{
			var monsterTypeLabel = monsterType.Label1();
			if(randomizedRenderer) monsterTypeLabel = randomizedMaterials[randomMaterialIndex].newMonsterName;
			// A peaceful creature with a hideAs form is named by that form.
			label = !IsDead() ? (!string.IsNullOrEmpty(monsterType.ai.hideAs) && peace.On() ? monsterType.ai.hideAs : (!tame.On() ? (monsterType.maxGenerated != 1 ? monsterTypeLabel : monsterTypeLabel) : Pet(true)+monsterTypeLabel)) : "dead "+Pet(false)+monsterTypeLabel;
		}
		
		return label;
	}
	
	public virtual string LabelA()
	{
		var label = string.Empty;
		
		// Same order of precedence as LabelX, but with an article or "your".
		if(invisibility.On() && Player.creature.seeInvisible.Off()) label = "something";
		else if(hallucinatedForm) label = (IsDead()) ? (string.IsNullOrEmpty(characterName) ? "a motionless "+hallucinatedForm.name : ""+characterName+" the motionless "+hallucinatedForm.name) : (!tame.On() ? ("aeiou".IndexOf(hallucinatedForm.name[0]) >= 0 ? "an " : "a ")+hallucinatedForm.name : (monsterType.race != Race.Human ? "your pet " : "your friend the ")+hallucinatedForm.name);
		else if(!string.IsNullOrEmpty(characterName)) label = !IsDead() ? characterName : ((monsterType.race != Race.Human) ? "the body of "+characterName : "the remains of "+characterName);
		else
		{
			var monsterTypeLabel = monsterType.Label1();
			if(randomizedRenderer) monsterTypeLabel = randomizedMaterials[randomMaterialIndex].newMonsterName;
			// Worked example: a type generated at most once is "the X"; a plural creature gets no
			// article; otherwise "a" or "an" follows the first letter, as in "an orc".
			label = (IsDead()) ? ((tame.On()) ? "your dead "+Pet(false)+monsterTypeLabel : (monsterType.maxGenerated != 1 ? "a dead "+monsterTypeLabel : "the dead "+monsterTypeLabel)) : (!string.IsNullOrEmpty(monsterType.ai.hideAs) && peace.On() ? "a "+monsterType.ai.hideAs : ((!tame.On() ? (monsterType.maxGenerated != 1 ? ((sex != Sex.Plural) ? ((("aeiou".IndexOf(monsterTypeLabel[0]) >= 0) ? "an " : "a ")+monsterTypeLabel) : monsterTypeLabel) : "the "+monsterTypeLabel) : "your "+Pet(false)+monsterTypeLabel)));
		}
		
		return label;
	}
}
