/*
 * Rings are worn and taken off through the base equip actions, each costing 0.5 time. Charging a
 * ring changes its enchantment and may make it explode.
 */
using UnityEngine;
using System;

[Serializable]
public class Ring : Equipment
{

    override public void Awake()
    {
        base.Awake();
        equipVerb = "wear";
        unequipVerb = "take off";
    }

    override public string[] GetValidInventoryActions(bool userActionsOnly)
    {
        string[] actions = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), new string[][] { base.GetValidInventoryActions(userActionsOnly), (new string[] { (equipped ? "Take off" : "Wear") }) });
        // Internal callers also get the plain Equip or Unequip action and Charge.
        if (!userActionsOnly) actions = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), new string[][] { actions, (new string[] { (equipped ? "Unequip" : "Equip"), "Charge" }) });
        return actions;
    }

    override public void ChargeBy(Item cause)
    {
        int val = 1;
        int chance = 0;
        // Blessed charging adds d3, uncursed adds 1 and cursed subtracts d2. The ring explodes
        // when rnd.Next(7) is below chance. For example, a ring at +5 charged uncursed has chance
        // 2; a ring at -3 charged cursed has chance 3.
        if (cause.buc == BUC.Blessed)
        {
            val = Player.creature.rnd.d(3);
            chance = (int)(enchantment - 3);
        }
        else if (cause.buc == BUC.Cursed)
        {
            val = -Player.creature.rnd.d(2);
            chance = (int)(-enchantment * 2 - 3);
        }
        else //uncursed
        {
            chance = (int)(enchantment - 3);
        }
        if (chance > 0 && Player.creature.rnd.Next(7) < chance) Explode(cause, false); else Enchant(val);
    }

    override public bool DoAction(string action, bool giveNegativeFeedback)
    {
        float time = 0;
        if (action == "Wear")
        {
            time = 0.5f;
            action = "Equip";
        }
        else if (action == "Take off")
        {
            time = 0.5f;
            action = "Unequip";
        }
        bool result = base.DoAction(action, giveNegativeFeedback);
        // Time is charged only for a successful Wear or Take off, not for a direct Equip or
        // Unequip.
        if (result && time > 0) owner.UseTime(time);
        return result;
    }
}
