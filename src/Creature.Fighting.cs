using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Fighting, choosing targets and the sorting and range queries the AI and the gods use.
/// </summary>
public partial class Creature : MonoBehaviour, SimpleIndexable
{
	public virtual bool BeAttacked(Attack attack, Creature attacker, Item weapon) { return BeAttacked(attack, attacker, weapon, null); }

	/// <summary>
	/// Resolves one blow: the to-hit roll (0..100 against a chance from levels, skill, DEX, armour
	/// and burden), damage with criticals and resistances, the attack's effect and knockback.
	/// Returns whether it hit.
	/// </summary>
	public virtual bool BeAttacked(Attack attack, Creature attacker, Item weapon, Item launcher)
	{
		if (hp <= 0 || attack == null) return false;
		var see = Player.CanSee(this) || (attacker && Player.CanSee(attacker));
		var a = attacker ? attacker : this;
		// With no attacker (a trap that springs), the messages name the weapon as the one that attacks.
		bool byWeapon = !attacker && weapon;
		var by = byWeapon ? weapon.LabelThe() : a.I();
		var third = byWeapon || !(a.IsPlayer() || a.sex == Sex.Plural);
		var helpless = sleep.On() || paralysis.On() || frozen.On();
		Wake();
		if (attacker && attacker != this && !IsPlayer())
		{
			if (attacker.IsPlayer() && peace.On() && tame.Off()) GetAngry();
			if (tame.Off() && !targetCreature) targetCreature = attacker;
		}
		AttackSpecials special = null;
		if (attack.specials != null) foreach (var sp in attack.specials) if (sp != null && sp.AppliesToTarget(this)) { special = sp; break; }

		var verb = attack.PluralVerb(third);
		if (attack.type != AttackType.Irresistable)
		{
			var chance = 60 + 5 * (a.xpLevel - xpLevel) + 5 * a.toHit.Value() + 3 * (a.DEX.Value() - 10)
				- 5 * armour.Value() - 5 * protection.Total_Protection() + a.burdenToHit[a.BurdenLevel()];
			if (!string.IsNullOrEmpty(attack.toHitBonus)) chance += 5 * a.rnd.Dice(attack.toHitBonus);
			if (special != null) chance += 5 * special.toHitBonus;
			if (weapon) chance += 5 * weapon.NetEnchantment();
			if (a.IsPlayer())
			{
				if (weapon && weapon.type.skillRequired != Skill.None) chance += 5 * ((int)Player.SkillWith(weapon.type) - (int)SkillLevel.Basic);
				if (a.hp < a.hpMax * Dungeon.furyHitPointProportion[(int)Player.talents[(int)Talent.Fury].Value()]) chance += 5 * Dungeon.furyToHitBonus[(int)Player.talents[(int)Talent.Fury].Value()];
			}
			if (helpless) chance += 30;
			var missed = a.rnd.Next(100) >= Mathf.Clamp(chance, 5, 95);
			if (!missed && displacement.On() && a.rnd.Next(3) == 0)
			{
				if (see) WI.DoQuickMessage(by + " " + verb.Replace("something", "the displaced image of " + Me()) + ".");
				return false;
			}
			if (missed)
			{
				if (see) WI.DoQuickMessage(by + " " + Util.Plural("miss", third) + " " + Me() + ".");
				return false;
			}
		}

		var large = monsterType.armourSize == ArmourSize.Large || monsterType.armourSize == ArmourSize.Huge;
		var dice = large && !string.IsNullOrEmpty(attack.damageDiceVsLarge) ? attack.damageDiceVsLarge : attack.damageDice;
		float damage = string.IsNullOrEmpty(dice) ? 0 : a.rnd.Dice(dice);
		damage += a.damageBonus.Value();
		if (special != null) damage += special.damageBonus;
		if (weapon) damage += weapon.NetEnchantment();
		var critical = false;
		if (a.IsPlayer())
		{
			var fury = (int)Player.talents[(int)Talent.Fury].Value();
			if (a.hp < a.hpMax * Dungeon.furyHitPointProportion[fury]) { damage += Dungeon.furyToDamageBonus[fury]; critical = Dungeon.furyCritical[fury]; }
			var precision = (int)Player.talents[(int)(attack.type == AttackType.Magic ? Talent.MagicPrecision : Talent.WeaponPrecision)].Value();
			var mult = attack.type == AttackType.Magic ? Dungeon.magicCriticalMultiplier[precision]
				: weapon && (weapon.type.skillRequired == Skill.Greatswords || launcher) ? Dungeon.twoHandedWeaponCriticalMultiplier[precision]
				: Dungeon.oneHandedWeaponCriticalMultiplier[precision];
			if (a.rnd.NextDouble() < 0.05f * mult) critical = true;
			if (weapon) Player.ExerciseSkill(weapon.type);
		}
		if (IsPlayer())
		{
			damage *= Dungeon.nightmareModeDamage[(int)Player.nightmareMode.Value()];
			if (critical && FirstEquipped(ItemCategory.Shield)) critical = a.rnd.NextDouble() < Dungeon.shieldCriticalMultiplier[(int)Player.talents[(int)Talent.ShieldParry].Value()];
		}
		if (critical) damage *= 2;
		if (see) WI.DoQuickMessage(by + " " + verb.Replace("something", Me()) + (critical ? "!" : "."));
		var form = (int)attack.form;
		if (form >= 0 && form < attackFormResistance.Length && attackFormResistance[form] != null && attackFormResistance[form].On())
		{
			damage *= 0.25f;
			if (see && attackFormResistanceDescription[form] != null) WI.DoQuickMessage(I() + " " + PluralVerb(attackFormResistanceDescription[form]) + ".");
		}
		if (invulnerability.On())
		{
			if (see) WI.DoQuickMessage(I("(are|is)") + " unharmed.");
			damage = 0;
		}
		var push = (transform.position - a.transform.position);
		push.z = 0;
		var killforce = push.normalized * Mathf.Max(1, damage * 0.5f);
		if (damage > 0)
		{
			var cause = (attack.name == "bite" ? "a bite from " : "a hit from ") + (byWeapon ? weapon.LabelA() : a == this ? "yourself" : a.LabelKiller());
			LoseHP(Mathf.Max(1, damage), cause, attacker, weapon, killforce);
		}
		if (attack.effect && hp > 0)
		{
			var rate = attack.effectRate * (special != null ? special.rateMultiplier : 1);
			if (a.rnd.NextDouble() < rate)
			{
				var fx = special != null && special.effectReplacement ? special.effectReplacement : attack.effect;
				var input = weapon ? new EffectInput(a, attack.visualHotSpot ?? string.Empty, this, weapon) : new EffectInput(a, attack.visualHotSpot ?? string.Empty, this);
				input.targetLocation = HotSpot();
				input.ActivateOnce(fx);
			}
		}
		if (hp > 0 && a.IsPlayer() && attack.type == AttackType.Weapon)
		{
			var mighty = (int)Player.talents[(int)Talent.MightyBlows].Value();
			if (Dungeon.mightyBlowsKnockback[mighty] > 0 && a.rnd.NextDouble() < Dungeon.mightyBlowsKnockbackRate) Propel(push.normalized * Dungeon.mightyBlowsKnockback[mighty]);
		}
		return true;
	}

	/// <summary>
	/// Whether this creature fights c: everyone under conflict; the player fights hostiles; tame
	/// creatures fight hostiles too; peaceful ones nobody; hostiles the player and his pets.
	/// </summary>
	public virtual bool WillAttack(Creature c)
	{
		if (!c || c == this || c.IsDead() || c == mount || c == rider) return false;
		if (conflict.On()) return true;
		if (IsPlayer()) return c.tame.Off() && c.peace.Off();
		if (tame.On()) return !c.IsPlayer() && c.tame.Off() && c.peace.Off();
		if (peace.On()) return false;
		return c.IsPlayer() || c.tame.On();
	}

	public virtual bool IsMyFriend(Creature c) { return c && c != this && !WillAttack(c) && !c.WillAttack(this); }

	public virtual void GetAngry()
	{
		if (IsPlayer()) return;
		var was = peace.On() || tame.On();
		peace.Set(false);
		if (IsMesmerized()) tame.Set(false);
		alert.Set(true);
		if (tame.Off()) targetCreature = Player.creature;
		if (was && Player.CanSee(this)) WI.DoQuickMessage(I("get") + " angry!");
	}

	/// <summary>
	/// Wakes creatures of the same race within range and turns them against the player.
	/// </summary>
	public virtual void AlertFriends(float range)
	{
		foreach (var c in OthersInRange(range))
		{
			if (c.IsDead() || c.tame.On() || c.monsterType.race != monsterType.race) continue;
			c.Wake();
			c.peace.Set(false);
			if (!c.targetCreature) c.targetCreature = Player.creature;
		}
	}

	public virtual void ForceTarget(Creature c, float t)
	{
		targetCreature = c;
		targetItem = null;
		holdTargetUntil = (float)time + t;
	}

	public virtual void ForceTarget(Item i, float t)
	{
		targetItem = i;
		targetCreature = null;
		holdTargetUntil = (float)time + t;
	}

	public virtual void ForceNoTarget(float t)
	{
		targetItem = null;
		targetCreature = null;
		targetLocation = transform.position;
		holdTargetUntil = (float)time + t;
	}

	/// <summary>
	/// Makes the nearest loose item of the category the target. Returns whether one was found.
	/// </summary>
	public virtual bool TryTargetItem(ItemCategory cat)
	{
		var inv = Inventory.FilteredInRange(transform.position, 10, it => it.type.category == cat && !it.owner && !it.shopOwner);
		if (inv.items.Length == 0) return false;
		inv.Sort(ByItemDistance);
		targetItem = inv.items[0];
		return true;
	}

	/// <summary>
	/// Picks what to go for unless a forced target still holds: the pets go after visible enemies
	/// or follow the player; hostiles go for the player or a pet; peaceful creatures keep still.
	/// </summary>
	public virtual void DoBasicIntelligence(float deltaT)
	{
		if (targetCreature && (targetCreature.IsDead() || !targetCreature.gameObject.activeInHierarchy)) targetCreature = null;
		if (targetItem && (!targetItem.gameObject.activeInHierarchy || targetItem.owner == this)) targetItem = null;
		if (time < holdTargetUntil) return;
		if (hp < hpMax * 0.2f && flee.Off() && tame.Off() && rnd.PerSecond(0.2f, deltaT)) flee.AddTime(3 + rnd.Next(3));
		if (tame.On())
		{
			if (!targetCreature || targetCreature.IsPlayer() || !WillAttack(targetCreature))
			{
				Creature best = null;
				foreach (var c in OthersInRange(8, WillAttack)) if (CanSee(c) && (!best || DistanceTo(c) < DistanceTo(best))) best = c;
				targetCreature = best ? best : (rider == Player.creature ? null : Player.creature);
			}
		}
		else if (peace.On())
		{
			if (targetCreature && !WillAttack(targetCreature)) targetCreature = null;
		}
		else if (!targetCreature || !WillAttack(targetCreature))
		{
			if (Player.creature && WillAttack(Player.creature) && CanSee(Player.creature)) targetCreature = Player.creature;
			else foreach (var c in OthersInRange(6, WillAttack)) if (CanSee(c)) { targetCreature = c; break; }
		}
		if (!targetCreature && !targetItem && targetLocation == Vector3.zero) targetLocation = transform.position;
	}

	Item CurrentWeapon()
	{
		var weapons = AllEquipped(ItemCategory.Weapon);
		return weapons.Length == 0 ? null : weapons[attackCycle % weapons.Length];
	}

	float RangeOf(Attack a, Item weapon)
	{
		if (weapon && weapon.IsLauncher() && equippedProjectiles)
		{
			var ra = equippedProjectiles.type.effects ? equippedProjectiles.type.effects.GetComponent<RangedAttack>() : null;
			if (ra) return ra.Range(equippedProjectiles);
		}
		return a.range;
	}

	/// <summary>
	/// The next attack in turn that reaches the target. A weapon attack uses the wielded weapon's
	/// own attack, or its launcher and projectiles. With forReal the choice is handed to the
	/// control fields and the cycle moves on.
	/// </summary>
	public virtual Attack NextAttack(Creature target, bool forReal)
	{
		var attacks = monsterType.attacks;
		if (attacks == null || attacks.Length == 0) return null;
		var d = target ? DistanceTo(target) : 0;
		for (int k = 0; k < attacks.Length; k++)
		{
			int n = (attackCycle + k) % attacks.Length;
			var a = attacks[n];
			Item item = null, launcher = null;
			if (a.type == AttackType.Weapon)
			{
				item = CurrentWeapon();
				if (item && item.IsLauncher())
				{
					launcher = equippedProjectiles ? item : null;
					item = launcher ? equippedProjectiles : null;
				}
				else if (item && item.type.weaponAttack != null && !string.IsNullOrEmpty(item.type.weaponAttack.damageDice)) a = item.type.weaponAttack;
			}
			if (d > RangeOf(a, launcher ? launcher : item) || mana < a.manaCost) continue;
			if (forReal)
			{
				attackCycle = n + 1;
				controlAttackNumber = n;
				controlAttackItem = item;
				controlAttackLauncher = launcher;
			}
			return a;
		}
		return null;
	}

	/// <summary>
	/// The reach of the longest attack this creature could make on c.
	/// </summary>
	public virtual float AttackRange(Creature c)
	{
		float best = 0;
		if (monsterType.attacks == null) return best;
		foreach (var typeAttack in monsterType.attacks)
		{
			var a = typeAttack;
			Item item = null;
			if (a.type == AttackType.Weapon)
			{
				item = CurrentWeapon();
				if (item && !item.IsLauncher() && item.type.weaponAttack != null) a = item.type.weaponAttack;
			}
			if (mana >= a.manaCost) best = Mathf.Max(best, RangeOf(a, item));
		}
		return best;
	}

	/// <summary>
	/// Shoots one projectile from the launcher chosen by NextAttack at the target.
	/// </summary>
	public virtual void FireWeapon()
	{
		var launcher = controlAttackLauncher;
		controlAttackLauncher = null;
		var proj = equippedProjectiles as Projectile;
		if (!launcher || !proj || !targetCreature) return;
		if (proj.count > 1) proj = proj.Unmerge(1) as Projectile;
		var neck = Util.FindRecursively(transform, "Neck");
		var from = neck ? neck.position : HotSpot();
		int slot = FindEquipmentIndex(launcher);
		var aim = MaybeConfusedTarget(targetCreature.HotSpot(), from);
		if (_animation && slot >= 0) SetBowAngle(Mathf.Atan2(aim.y - from.y, aim.x - from.x) * Mathf.Rad2Deg + 90, slot);
		proj.FireAt(aim);
		if (slot >= 0) ClearBowAngle(slot);
		UseTime(monsterType.attacks.Length > controlAttackNumber ? monsterType.attacks[controlAttackNumber].duration : 0.5f);
	}

	/// <summary>
	/// Starts the player's attack on a spot if one reaches it within the extra range.
	/// </summary>
	public virtual bool DoAttackThatCanReach(Vector3 pos, float extra)
	{
		var d = DistanceTo(pos);
		var attacks = monsterType.attacks;
		if (attacks == null) return false;
		for (int n = 0; n < attacks.Length; n++)
		{
			var a = attacks[n];
			var item = a.type == AttackType.Weapon ? CurrentWeapon() : null;
			if (item && item.IsLauncher()) continue;
			if (item && item.type.weaponAttack != null) a = item.type.weaponAttack;
			if (d > a.range + extra) continue;
			controlAttack = a;
			controlAttackNumber = n;
			controlAttackItem = item;
			controlAttackLauncher = null;
			controlAttackTarget = null;
			controlAttackNow = true;
			FaceDirectionAnimated(pos - transform.position);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The current form's abilities: attacks with an effect that are not plain weapon or body blows.
	/// </summary>
	public virtual Attack[] SpecialAttacks()
	{
		var r = new List<Attack>();
		if (monsterType.attacks != null)
			foreach (var a in monsterType.attacks)
				if (a.effect && (a.type == AttackType.Magic || a.type == AttackType.Gaze || a.manaCost > 0)) r.Add(a);
		return r.ToArray();
	}

	// --- range queries and orderings ---

	public static Creature[] All(Func<Creature, bool> filter) { return AllInRange(Vector3.zero, Mathf.Infinity, filter); }

	public static Creature[] AllInRange(Vector3 pos, float range) { return AllInRange(pos, range, null); }

	public static Creature[] AllInRange(Vector3 pos, float range, Func<Creature, bool> filter)
	{
		var r = new List<Creature>();
		foreach (var c in creatureIndex.All())
		{
			if (!c || !c.gameObject.activeInHierarchy || c.monsterType == null) continue;
			if (c.DistanceTo(pos) > range) continue;
			if (filter == null || filter(c)) r.Add(c);
		}
		return r.ToArray();
	}

	public virtual Creature[] OthersInRange(float range) { return OthersInRange(range, null); }

	public virtual Creature[] OthersInRange(float range, Func<Creature, bool> filter)
	{
		var r = new List<Creature>();
		foreach (var c in creatureIndex.All())
		{
			if (!c || c == this || !c.gameObject.activeInHierarchy || c.monsterType == null) continue;
			if (DistanceTo(c) > range) continue;
			if (filter == null || filter(c)) r.Add(c);
		}
		return r.ToArray();
	}

	public virtual int ByDistance(Creature a, Creature b) { return DistanceTo(a).CompareTo(DistanceTo(b)); }
	public virtual int ByItemDistance(Item a, Item b) { return DistanceTo(a).CompareTo(DistanceTo(b)); }

	/// <summary>
	/// Most worth killing first: the greatest threat, by XP value, among those nearly dead first.
	/// </summary>
	public virtual int ByBestToDamage(Creature a, Creature b)
	{
		var ka = a.hp <= a.hpMax * 0.25f;
		var kb = b.hp <= b.hpMax * 0.25f;
		if (ka != kb) return ka ? -1 : 1;
		return b.XPValue().CompareTo(a.XPValue());
	}

	/// <summary>
	/// Whoever attacks the player first, then by value over distance.
	/// </summary>
	public virtual int ByTargetValue(Creature a, Creature b)
	{
		var pa = a.targetCreature && a.targetCreature.IsPlayer();
		var pb = b.targetCreature && b.targetCreature.IsPlayer();
		if (pa != pb) return pa ? -1 : 1;
		return (b.XPValue() / (1 + DistanceTo(b))).CompareTo(a.XPValue() / (1 + DistanceTo(a)));
	}
}
