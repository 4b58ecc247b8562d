/*
 * Casts a charm (taming by default, or another intrinsic) on creatures near a target or location.
 * ActivateEffect takes either the single target or the creatures in range, using a filter that
 * depends on whether the player cast it. It sorts them, caps the count by skill power and runs
 * magic and level resistance on each. Casts by the player or a tame creature make monsters allies,
 * while other casters turn them against the player. The result then identifies the item, records a
 * resistance hint, or reports that nothing happens.
 */
using UnityEngine;
using System.Linq;
using Boo.Lang;

[System.Serializable]
public class Charming : MonoBehaviour 

{
    public int maxCreatures = 1;
    public float range = 2f;
    public string timeDice = string.Empty;
    public Intrinsic effect = Intrinsic.Tameness;
    public Intrinsic otherEffect = Intrinsic.Tameness;
    public bool showFailureMessage = true;
    public bool verboseResistance;
    public bool allowMagicResistance = true;
    public bool onlyTarget;
    public string replacementMessage = string.Empty;
    public Skill skillExercise = Skill.None;
    [DynamicTooltip(typeof(Charming),"Tip")]
    public float levelResistanceRate;

    /// <summary>
    /// Builds the inspector tooltip from sample levels. For a rate of 0.5, lvl1 is 1, lvl2 is
    /// raised to 10 and lvl3 to 30, giving resists of 50%, 75%, 50%, 95% and 98%.
    /// </summary>
    public virtual string Tip () {
		if (levelResistanceRate==0) return "0 = no extra resistance by level";
		int lvl1 = Mathf.RoundToInt(2*levelResistanceRate);
		int lvl2 = lvl1*2;
		if (lvl2 < 10) lvl2 = 10;
		int lvl3 = lvl1*4;
		if (lvl3 < 30) lvl3 = 30;
		return levelResistanceRate+" = lvl1 "+Mathf.Max(0,100-Mathf.RoundToInt(levelResistanceRate*100/1))+"% resist,  lvl2 "+Mathf.Max(0,100-Mathf.RoundToInt(levelResistanceRate*100/2))+"% resist,  lvl"+lvl1+" "+Mathf.Max(0,100-Mathf.RoundToInt(levelResistanceRate*100/lvl1))+"% resist,  lvl"+lvl2+" "+Mathf.Max(0,100-Mathf.RoundToInt(levelResistanceRate*100/lvl2))+"% resist,  lvl"+lvl3+" "+Mathf.Max(0,100-Mathf.RoundToInt(levelResistanceRate*100/lvl3))+"% resist, etc.";
	}
    /// <summary>
    /// Returns true when the creature resists. The chance to be affected is rate/xpLevel*power, and
    /// a weapon adds half its net enchantment to power. With rate 2, level 8 and power 1 the chance
    /// is 0.25, so a random draw of 0.25 or more resists.
    /// </summary>
    public virtual bool LevelResist ( Creature c , EffectInput input ) {
    	if (levelResistanceRate == 0) return false; //no level resistance
    	if (c.xpLevel < 1) return false; //monster not initialized? We don't know its xpLevel yet
		float effectivePower = input.SkillPower();
		if (input.item && input.item.type.category == ItemCategory.Weapon) effectivePower += input.item.NetEnchantment()*0.5f;
		return levelResistanceRate/c.xpLevel*effectivePower < c.rnd.NextDouble();
	}
    private bool IsTameOrPeaceful(Creature c){
		return (c.IsAlive() && (c.tame.On() || c.peace.On()));
	}

    //This function finds targets for non-targeted charms.  If the Player is the activator, a number of additional criteria are imposed
    private bool PlayerShouldAffect(Creature c){
        if (c.IsPlayer()) return false;
        if (c.IsDead()) return false;
        if (c.peace.On()) return false;
        if (effect == Intrinsic.Tameness || !IsTameOrPeaceful(c)) return true;
        return false;
    }
		
		

    public virtual void ActivateEffect(EffectInput input)    {
    	Creature[] ourCreatures = null;
    	if (onlyTarget){
    		if (!input.target) return;
    		ourCreatures = new Creature[] {input.target};
    	}
    	else if (input.target){
    		 if (input.activator==Player.creature)
     			ourCreatures = input.target.OthersInRange(range, PlayerShouldAffect);
     		else
     			ourCreatures = input.target.OthersInRange(range, IsTameOrPeaceful);
     	}else{
     		if (input.activator==Player.creature)
     			ourCreatures = Creature.AllInRange(input.targetLocation, range, PlayerShouldAffect);
     		else
     			ourCreatures = Creature.AllInRange(input.targetLocation, range, IsTameOrPeaceful);
     	}
    	bool success = false;
    	bool resist = false;
    	// Ordering by a bool puts untamed creatures first, so they are handled before tame ones
    	// when the cap below cuts the list.
    	ourCreatures = (from c in ourCreatures orderby (c.tame.On()) select c).ToArray();
    	// With maxCreatures 2 and skill power 1.6, j is 3.2, so indexes 0 to 3 run and four
    	// creatures are affected.
    	float j = maxCreatures*input.SkillPower();
    	if (j<maxCreatures) j=maxCreatures;
    	for (int i=0; i < ourCreatures.Length && i < j;i++){
    		Creature mon = ourCreatures[i];
			if (effect==Intrinsic.Tameness && mon.conflict.On() && !string.IsNullOrEmpty(timeDice)) 
				WI.DoQuickMessage(mon.LabelThe()+mon.PluralVerb(" seem(s) aggravated by ")+ (input.item ? input.item.LabelYour(): string.Empty));
			else{
				// Monster types with maxGenerated below 10 always count as resisting, whatever
				// allowMagicResistance says.
				bool magicResisted = mon.monsterType.maxGenerated < 10 || (allowMagicResistance && mon.TryResistMagic(input.item,input.activator));
				if (!magicResisted && !LevelResist(mon,input)) {
					IntrinsicState intrinsic = mon.intrinsic[(int)effect];
					if (intrinsic.Off() && skillExercise != Skill.None && input.activator.IsPlayer()) Player.ExerciseSkill(skillExercise, 1);
					// The replacement message appears only when the intrinsic was off and the
					// monster is visible. Later messages stay silenced until the PopSilence after
					// success.
					if (!string.IsNullOrEmpty(replacementMessage)){
						if (intrinsic.Off() && Player.CanSee(mon)) WI.DoQuickMessage(mon.LabelThe()+" "+mon.PluralVerb(replacementMessage));
						WI.PushSilence();
					}
					if (input.activator.IsPlayer() || input.activator.tame.On()){
						if (!mon.IsPlayer()){
							//make target an ally
							if (!string.IsNullOrEmpty(timeDice)){
								int time = input.activator.rnd.Dice(timeDice);
								intrinsic.SetMinimumTime(time);
								if (otherEffect != effect)
									mon.intrinsic[(int)otherEffect].SetMinimumTime(time);

							}else if (effect==Intrinsic.Tameness){
								// Humans are only made peaceful and drop their target, while
								// others tame at once if INT is at most CHA-6.
								if (mon.monsterType.race==Race.Human){
									if (!mon.tame.On()){
										mon.peace.Set(true,input.item);
										if (Player.CanSee(mon)) WI.DoQuickMessage(mon.IAm()+" mollified!");
										mon.targetCreature = null;
									}
								}
								else if (mon.INT.Value() <= input.activator.CHA.Value()-6)
									mon.tame.Set(true,input.item);
								else{
									// Otherwise tameness gains time. With mastery 0.5, a roll of
									// 40, CHA 12 and INT 10, that is max(10, 40+120-80)=80, times
									// 1.5, for 120.
									float mastery = Dungeon.beastMasteryRate[(int)Player.beastMastery.Value()];
									mon.tame.AddTime((1+mastery)*Mathf.Max(10, mon.rnd.Next(100)+input.activator.CHA.Value()*10 - mon.INT.Value()*8));
								}
								mon.conflict.Set(false);
							}
							else{
								intrinsic.Set(true,input.item);
							}
							if (otherEffect != effect)
								mon.intrinsic[(int)otherEffect].Set(true);
						}
					}else{
						// From a hostile caster, a taming charm strips tameness and peace and aims
						// the monster at the player.
						if (effect==Intrinsic.Tameness){
							mon.tame.Set(false,input.item);
							mon.peace.Set(false,input.item);
							mon.targetCreature = Player.creature;
						}
						else
							intrinsic.Set(true,input.item);
						if (otherEffect != effect)
							mon.intrinsic[(int)otherEffect].Set(true);
					}
					success = true;
					if (!string.IsNullOrEmpty(replacementMessage)) WI.PopSilence();
				}
				else if (Player.CanSee(input.activator)){
					resist = true;
					if (magicResisted && verboseResistance)
						WI.DoQuickMessage(mon.LabelThe()+mon.PluralVerb(" resist")+" "+ (input.item ? input.item.LabelYour(): "the charming effect"));
				}
			}
		}
		if (success) { if (input.item) input.item.IdentifyType(); }
		else if (resist){
			// Only an unidentified type gets this knowledge hint.
			if (input.item && !input.item.type.identified) input.item.type.knowledge = "a monster resisted it";
		}
		else if (showFailureMessage) Player.NothingHappens(input.item);
	}
}
