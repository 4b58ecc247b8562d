/*
 * Blank scrolls offer Write when the owner carries a writing implement, and other scrolls offer
 * Read. Reading checks blindness, reports misread words, and uses the scroll up for its effect.
 */
using UnityEngine;
using System;

[Serializable]
public class Scroll : Item
{
    public bool isBlank;

    override public string[] GetValidInventoryActions(bool userActionsOnly)
    {
        string[] actions = base.GetValidInventoryActions(userActionsOnly);
        if (isBlank)
        {
            if (owner && owner.FirstInventoryItem(typeof(WritingImplement)))
                actions = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), new string[][] { actions, (new string[] { "Write" }) });
        }
        else
            actions = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), new string[][] { actions, (new string[] { "Read" }) });
        return actions;
    }

    override public bool DoAction(string action, bool giveNegativeFeedback)
    {
        if (action == "Read")
        {
            if (owner)
            {
                // A blind player can still recite an identified scroll if INT is above 16. A blind
                // non-player always fails.
                if (owner.blindness.On())
                {
                    if (owner.IsPlayer())
                    {
                        if (type.identified && owner.INT.Value() > 16)
                        {
                            WI.DoQuickMessage("You recite the scroll from memory...");
                        }
                        else
                        {
                            WI.DoQuickMessage("Your vision is too poor to read the scroll...");
                            return false;
                        }
                    }
                    else
                        return false;
                }
                if (Player.CanSee(owner))
                {
                    // The confused or burnt message is shown only for scroll types that have
                    // confused effects and for owners the player can see.
                    if (type.confusedEffects.Length > 0)
                    {
                        if (owner.confusion.On() || IsBurnt())
                            WI.DoQuickMessage(!IsBurnt() ?
                                "Being confused, " + owner.I("mispronounce") + " the magic words..." :
                                owner.I("misread") + " the burnt magic words...");
                    }
                }
            }
            // A scroll with no owner is still used up when read.
            UseUpForEffect();
            return true;
        }
        else if (action == "Write")
        {
            Potion ink = Player.FindInk();
            // Write relies on the owner holding a writing implement, as checked when the action
            // was offered.
            Player.DoWrite(owner.FirstInventoryItem(typeof(WritingImplement)).GetComponent<WritingImplement>(), this, ink);
            return true;
        }
        else
            return base.DoAction(action, giveNegativeFeedback);
    }
}
