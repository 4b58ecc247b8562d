/*
 * Adds Quaff and Pour to a potion's actions and shows its calories to players with gastronomy
 * skill. Pouring on an item applies an effect chosen by the potion's identified name, and drinking
 * feeds the owner before the potion is used up for its effect.
 */
using UnityEngine;
using System;

[Serializable]
public class Potion : Item
{
    override public string[] GetValidInventoryActions(bool userActionsOnly)
    {
        return (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), new string[][] { base.GetValidInventoryActions(userActionsOnly), (new string[] { "Quaff", "Pour" }) });
    }

    override public bool IsTrappable()
    {
        return true;
    }

    override public string SecondLineDetails(int n)
    {
        string returnString = string.Empty;
        // Gastronomy above 2 shows exact calories; any lower positive level shows an
        // approximation.
        float gast = Player.gastronomy.Value();
        if (gast > 0)
        {
            returnString = string.IsNullOrEmpty(returnString) ? string.Empty : returnString + ", ";
            if (gast > 2)
                returnString += Mathf.Ceil(type.nutrition);
            else
                returnString += "about " + Util.NumberApproximate((int)(type.nutrition));
            returnString += " calories";
            // For a stack, the figure is per potion.
            if (n > 1) returnString += " each";
        }
        return returnString;
    }

    override public void PourOn(Item it)
    {

        // A trap that has no compounded item yet absorbs the potion before any other pour effect
        // is tried.
        if (IsTrappable())
        {
            TrapPlaced trp = it as TrapPlaced;
            if (trp && !trp.compoundedItem)
            {
                trp.AddPotion(this);
                return;
            }
        }

        if (type.identifiedName == "water")
        {
            // Pouring non-uncursed water, or pouring onto an item whose status is already known,
            // reveals this water's status. If blessing or cursing changes nothing, the target's
            // own status is revealed instead. Uncursed water falls through to "Nothing happens."
            if (buc != BUC.Uncursed || it.bucKnown) bucKnown = true;
            if (buc == BUC.Blessed)
            {
                if (it.Bless()) return;
                else if (bucKnown && !it.bucKnown)
                {
                    it.bucKnown = true;
                    return;
                }
            }
            else if (buc == BUC.Cursed)
            {
                if (it.Curse()) return;
                else if (bucKnown && !it.bucKnown)
                {
                    it.bucKnown = true;
                    return;
                }
            }
        }
        else if (type.identifiedName == "acid")
        {
            if (it.CorrodeOrRot())
            {
                IdentifyType();
                return;
            }
        }
        else if (type.identifiedName == "fireproofing")
        {
            if (buc != BUC.Cursed && it.MakeFireproof())
            {
                IdentifyType();
                return;
            }
        }
        else if (type.identifiedName == "sickness" && it as Weapon)
        {
            WI.DoQuickMessage(it.LabelThe() + " " + (it.count <= 1 ? "is" : "are") + " now covered in a " + (it.buffPoisoned == 0 ? string.Empty : "thicker ") + "layer of poison");
            // Poison added is 21 if blessed, 14 if uncursed and 7 if cursed. The message says
            // "thicker" when the weapon was already poisoned.
            it.buffPoisoned += (buc == BUC.Blessed ? 14 : buc == BUC.Cursed ? 0 : 7) + 7;
            IdentifyType();
            return;
        }
        else if (type.identifiedName == "oil")
        {
            bool actuallyFixed = false;
            if (it.FixRust(false)) actuallyFixed = true;
            // Grease is raised to at least 2. Either this or removing rust counts as an effect
            // that identifies the oil.
            if (it.greased < 2)
            {
                it.greased = 2;
                actuallyFixed = true;
            }
            if (actuallyFixed)
            {
                IdentifyType();
                return;
            }
        }
        else if (type.identifiedName == "restore ability" || type.identifiedName == "healing" || type.identifiedName == "full healing" || type.identifiedName == "extra healing")
            if (buc != BUC.Cursed)
                if (it.FixErosion(false) || it.FixDecay(false))
                {
                    IdentifyType();
                    return;
                }
        // Every branch that has an effect returns early, so reaching this line means the pour did
        // nothing.
        WI.DoQuickMessage("Nothing happens.");
    }

    override public void DrinkBy(Creature c)
    {
        // The potion is moved into c's inventory before being consumed, so c is its owner at that
        // point.
        c.AddToInventory(this); UseUpForEffect();
    }

    override public bool DoAction(string action, bool giveNegativeFeedback)
    {
        if (action == "Quaff")
        {
            if (owner)
            {
                // A strangled owner cannot drink; the potion is kept and the action fails.
                if (owner.strangulation.On())
                {
                    if (giveNegativeFeedback) WI.DoQuickMessage(owner.I() + " can't get anything down " + owner.MyP() + " constricted throat!");
                    return false;
                }
                if (Player.CanSee(owner))
                {
                    // Visible drinking makes a sound; the message is shown only for living
                    // creatures other than the player.
                    if (!owner.IsPlayer() && !owner.IsDead()) WI.DoQuickMessage(owner.I() + " drinks " + LabelA());
                    Sound.potionDrink.Play(owner.HotSpot("Head"));
                }
                owner.GainNutrition(this, type.nutrition);
            }
            // A potion with no owner is still used up.
            UseUpForEffect();
            return true;
        }
        else if (action == "Pour")
        {
            Player.DoPourPotion(this);
            return true;
        }
        else
            return base.DoAction(action, giveNegativeFeedback);
    }
}
