/*
 * Spellbooks offer Read and give blank and belief books their own labels. A worn book only reveals
 * its enchantment and blindness stops reading. A belief book starts the player's conversion, while
 * other books start the player's reading or teach a non-player directly.
 */
using UnityEngine;
using System;

[Serializable]
public class Spellbook : Item
{
    override public string[] GetValidInventoryActions(bool userActionsOnly)
    {
        return (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), new string[][] { base.GetValidInventoryActions(userActionsOnly), (new string[] { "Read" }) });
    }

    override public Vector3 IconCenter()
    {
        return new Vector3(0.4f, 0, 0);
    }

    override public string TypeLabel(Item.Possessive possession, bool plural)
    {
        // Blank-paper books are labelled as blank spellbooks and belief books as holy books; every
        // other type keeps the base label.
        return type.identifiedName == "blank paper" ?
            plural ? "blank spellbooks" : "blank spellbook" :
            type.identifiedName == "belief" ?
            plural ? "holy books" : "holy book" :
            base.TypeLabel(possession, plural);
    }

    override public bool DoAction(string action, bool giveNegativeFeedback)
    {
        if (action == "Read")
        {
            // A worn book still counts as read: the action returns true and reveals the
            // enchantment.
            if (enchantment <= 0)
            {
                if (owner.IsPlayer()) WI.DoQuickMessage(LabelThe() + " is too worn for you to read.");
            }
            else
            {
                if (owner.blindness.On())
                {
                    if (owner.IsPlayer()) WI.DoQuickMessage("Your vision is too poor to read the book...");
                    return false;
                }
                // A holy book promotes the belief its type's attack names.
                if (owner.IsPlayer() && type.identifiedName == "belief")
                {
                    // If no belief matches the name, nothing starts, but the read still succeeds.
                    Belief b = Belief.Named(type.weaponAttack.name);
                    if (b != null) Player.instance.StartCoroutine(new Player.ConvertBeliefGenerator(b.HolyBookTitle(), b).GetEnumerator());
                }
                else if (owner.IsPlayer())
                {
                    Player.StartReadingSpellbook(this);
                }
                else
                {
                    // A non-player learns directly, and whether it succeeds does not change the
                    // result.
                    if (owner.LearnSpell(this))
                    {
                    }
                }
            }
            // Any read that blindness does not stop reveals the enchantment.
            enchantmentKnown = true;
            return true;
        }
        else
            return base.DoAction(action, giveNegativeFeedback);
    }
}
