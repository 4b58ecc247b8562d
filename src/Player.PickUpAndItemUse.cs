/*
 * Coroutines on the player that run inventory actions through modal dialogs: picking up nearby
 * items, equipping a pet's or the player's gear, recharging, pouring potions, reading identify
 * scrolls, choosing a polymorph form and creating monsters from typed text. Most of them start a
 * WI dialog, yield until it closes, then read shared WI state such as messageAnswer,
 * inventorySelectedItem, inputText or the inventory's flags array. Those values only hold the
 * player's choice after the yield, so the methods must run as coroutines. Several charge game time
 * to the creatures involved through UseTime or a direct time change.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class Player : MonoBehaviour
{
    /// <summary>
    /// Instant mode never opens a selection dialog: it quits wherever one would be needed, so it
    /// only finishes through the single-item automatic path. Modes other than Full stay silent when
    /// nothing is in reach and skip looting containers.
    /// </summary>
    public IEnumerator PickUp(PickUpMode mode)
    {
        // Cleared first so the check after looting only sees an answer given to a dialog raised
        // during this call.
        WI.messageAnswer = 0;
        // Instant mode skips WakeHiders; in other modes a true result ends the pickup.
        if (mode != PickUpMode.Instant && WakeHiders())
            yield break;
        //	16.03.2010	PickUp Range Apply Penalty
        Inventory inventory = Inventory.AllInRange(Player.creature, pickUpRange, false, this.currentSpecialWalls as Shop);

        if (inventory.items.Length == 0)
        {
            if (mode == PickUpMode.Full)
                WI.DoQuickMessage("There are no items nearby.");
            yield break;
        }
        WI.SkipTutorial("pickup");

        // While levitating outside a climb zone, the list is rebuilt around the hotspot with a
        // range 2 units larger and the ItemIsNotOnFloor filter, which replaces the first list
        // entirely.
        if (Player.creature.levitation.On() && !Player.creature.climbZone)
        {
            inventory = Inventory.FilteredInRange(Player.creature.HotSpot(), pickUpRange + 2.0f, ItemIsNotOnFloor);

            if (inventory.items.Length == 0)
            {
                if (mode == PickUpMode.Full)
                    WI.DoMessage("Pick up", "You can't reach the floor!");
                yield break;
            }
        }
        // On mobile, containers are only looted when exactly one item is in range.
        if (mode == PickUpMode.Full && (!WI.mobile || inventory.items.Length == 1))
        {
            //	loot nearby containers first
            for (int i = 0; i < inventory.items.Length; i++)
            {
                Item item = inventory.items[i];
                if (item.type.category == ItemCategory.Container && Player.creature.DistanceTo(item) < LootDistance())
                {
                    yield return StartCoroutine(Loot(item as Container, null));
                    // If looting counted as an interaction or any dialog answer was nonzero, the
                    // whole pickup ends there and is recorded as an interaction.
                    if (Player.didInteract || WI.messageAnswer != 0)
                    {
                        Player.didInteract = true;
                        yield break;
                    }
                    //	inventory can be invalid now
                }
            }
        }
        // Passed to ApplySpecialKnowledge; false only on the path that takes the item without
        // asking.
        bool flagQuery = true;
        YieldInstruction wait = null;

        // Callback for MoveFlaggedTo; set only on the automatic single-item path so that pickup is
        // reported.
        CloseCallback mc = null;
        Shop shop = this.currentSpecialWalls as Shop;
        // Shop pickups always use the dialog with the AnyItem and NotOwnsItem predicates, and set
        // WI's shop fields to Take mode for that dialog.
        if (shop)
        {
            if (mode == PickUpMode.Instant)
                yield break;
            wait = WI.DoInventorySelectMultipleFilteredInitialized(inventory, "Nearby items", "Pick up", WI.AnyItem, shop.NotOwnsItem);
            WI.inventoryShop = shop;
            WI.inventoryShopMode = ShopMode.Take;
        }
        else
        {
            // Taking an item without asking needs exactly one item, no joystick mode, and an item
            // that is not attached to a living creature: no attachment, an attachment without a
            // creature, or a dead one.
            if (inventory.items.Length == 1 && !WI.input.JoystickMode()
                && (inventory.items[0].attach == null || !inventory.items[0].attach.creature || inventory.items[0].attach.creature.IsDead()))
            {
                // Containers, and items the creature can't carry without a burden, still get the
                // dialog unless the mode is Instant.
                if (inventory.items[0].type.category != ItemCategory.Container && Player.creature.CanPickupWithoutBurden(inventory.items[0]))
                {
                    //	do it and tell them about it
                    flagQuery = false;			//	without this, we need a popup box
                    // Flags the whole stack count, so the item moves without the flags being set
                    // by a dialog.
                    inventory.SetFlags(inventory.items[0].count);
                    mc = VerbosePickup;
                }
                else
                {
                    if (mode == PickUpMode.Instant)
                        yield break;
                    wait = WI.DoInventorySelectMultipleFilteredInitialized(inventory, "Nearby items", "Pick up", WI.AnyItemNonShop, ProbablyWantToPickUp);
                }
            }
            else
            {
                if (mode == PickUpMode.Instant)
                    yield break;
                wait = WI.DoInventorySelectMultipleFilteredInitialized(inventory, "Nearby items", "Pick up", WI.AnyItemNonShop, ProbablyWantToPickUp);
            }
        }
        ApplySpecialKnowledge(inventory, flagQuery);
        //	13.06.2010	72 If an item has not been interacted with then we have
        //			no previous state. Setting the interaction time to 1
        //			gives a pseudo 'first' session interaction
        for (int i = 0; i < inventory.items.Length; i++)
            //	26.July.2010	Projectile bits start hidden
            if (inventory.items[i].lastInteractTime == 0 || inventory.items[i].IsProjectile())
                inventory.items[i].lastInteractTime = 1;

        // Wait is null only on the automatic path, where the flags are already set.
        if (wait != null)
            yield return wait;
        // Nothing moves and no time is spent unless a flags array exists.
        if (inventory.flags != null)
        {
            //	tell her where things are, if possible.
            bool invTutorialDone = false;
            for (int i = 0; i < inventory.items.Length; i++)
                if (inventory.flags[i] != 0)
                {
                    Item item = inventory.items[i];
                    // A flagged item that can't be picked up is unflagged here, but it can still
                    // trigger the tutorial below.
                    if (!item.Pickupable(Player.creature))
                        inventory.flags[i] = 0;
                    // Only the first flagged item of a listed kind triggers a tutorial; any other
                    // kind resets the marker so a later item can try.
                    if (!invTutorialDone)
                    {
                        invTutorialDone = true;
                        if (item.type.category == ItemCategory.Wand)
                            WI.GiveTutorialInventory("zap", "You can zap wands", WI.input.zap, "Zap");
                        else if (item.type.category == ItemCategory.Spellbook || item.type.category == ItemCategory.Scroll)
                            WI.GiveTutorialInventory("read", "You can read scrolls and spellbooks", WI.input.read, "Read");
                        else if (item as Equipment)
                            WI.GiveTutorialInventory("equip", "You can change what you are wearing or wielding", WI.input.equip, "Equip");
                        else if (item as TrapPlaced)				//	tutorial on setting off traps?
                            WI.GiveTutorial("trapskillpickup", "You can't pickup traps without the right talent");
                        else
                            invTutorialDone = false;
                    }
                }
            if (!invTutorialDone)
                WI.GiveTutorialInventory("inventory", "Use your inventory", WI.input.inventory, "Inventory");
            // Half a time unit is spent whenever flags exist, even if every flag was cleared
            // above.
            Player.creature.UseTime(0.5f);
            if (inventory.TotalCoins() > 0)
                Sound.coins.Play(Player.creature.HotSpot());
            inventory.MoveFlaggedTo(Player.creature, mc);
            Player.didInteract = true;
        }
    }

    /// <summary>
    /// A nonzero flag means the item should end up equipped; after OK, only items whose state
    /// differs from their flag are equipped or removed.
    /// </summary>
    public IEnumerator EquipPet(Creature pet)
    {
        Inventory inv = pet.inventory;
        YieldInstruction wait = WI.DoInventorySelectMultipleFilteredInitialized(inv,
            pet.My() + " Equipment", "OK",
            ItemIsEquipable,
            ItemIsEquipped);
        // A null wait means no dialog was opened, which is reported as having nothing to equip.
        if (wait != null)
        {
            yield return wait;
            if (WI.messageAnswer == 1) //	OK
            {
                for (int i = 0; i < inv.items.Length; i++)
                {
                    bool wasEquipped = inv.items[i].equipped;
                    // Equipped with flag 0 gives true == true, so the item is unequipped;
                    // unequipped with a nonzero flag gives false == false, so it is equipped;
                    // matching states are left alone.
                    if (wasEquipped == (inv.flags[i] == 0))
                    {
                        if (inv.items[i].DoAction(wasEquipped ? "Unequip" : "Equip", true))
                        {
                            if (wasEquipped)
                                WI.DoQuickMessage("You remove " + inv.items[i].LabelYour());
                            else
                                WI.DoQuickMessage("You equip " + inv.items[i].LabelYour());
                            // Each successful change costs 0.05 time for both the pet and the
                            // player; a refused action costs nothing.
                            pet.UseTime(0.05f);
                            Player.creature.UseTime(0.05f);
                        }
                        else
                            WI.DoQuickMessage("Something prevents " + pet.Me() + " from wearing " + inv.items[i].LabelThe());
                    }
                }
            }
        }
        else
            WI.DoMessage("Equipment", pet.LabelThe() + " has nothing to equip.");
    }

    /// <summary>
    /// Same flag rule as EquipPet, but the result is saved through equipment sets, and every set is
    /// restored if the dialog is not answered with OK.
    /// </summary>
    private IEnumerator EquipItem()
    {
        WI.SkipTutorial("equip");
        if (WI.input.JoystickMode())
            WI.GiveTutorial("equipsets", "You can define 3 buttons to choose whole sets of equipment in Options/Controls.");
        else
            WI.GiveTutorial("equipsets", "The 3 buttons " + (WI.mobile ? string.Empty : "(H/J/K) ") + "at the bottom choose whole sets of equipment.");
        Inventory inv = creature.inventory;
        YieldInstruction wait = WI.DoInventorySelectMultipleFilteredInitialized(inv,
            "Equipment", "OK",
            ItemIsEquipable,
            ItemIsEquipped);
        // Adds the equipment-set buttons to the open inventory dialog.
        WI.SetInventoryButtons(SpecialButtons.EquipSets);
        if (wait != null)
        {
            // Starts at the first stored set whose contents match the inventory as it is before
            // the dialog, or -1 when none matches.
            proposedEquipSet = -1;
            // Deep copies through CopyFrom, so a cancelled dialog can put back any set that was
            // changed while it was open.
            EquipSet[] before = new EquipSet[this.equipSets.Length];
            for (int i = 0; i < this.equipSets.Length; i++)
            {
                before[i] = new EquipSet();
                before[i].CopyFrom(this.equipSets[i]);
                if (proposedEquipSet < 0 && this.equipSets[i].Matches(inv))
                    proposedEquipSet = i;
            }
            yield return wait;
            if (WI.messageAnswer == 1) //	OK
            {
                // With a set index, that set is overwritten by the chosen equipment and made
                // current; otherwise a new set built from the choice is applied without being
                // stored in equipSets.
                if (proposedEquipSet >= 0)
                {
                    EquipSet es = this.equipSets[proposedEquipSet];
                    es.SetFrom(inv);
                    this.ChangeEquipmentSet(proposedEquipSet);
                }
                else
                {
                    EquipSet es = new EquipSet();
                    es.SetFrom(inv);
                    this.ChangeEquipmentSet(es);
                }
            }
            else
                for (int i = 0; i < before.Length; i++)
                    this.equipSets[i].CopyFrom(before[i]);
        }
        else
            WI.DoMessage("Equipment", "You have nothing to equip. Watch out.");
    }

    /// <summary>
    /// Waits on a selection the caller has already started; with no item selected nothing is
    /// charged.
    /// </summary>
    public IEnumerator Charge(Item itemCausingRecharge, YieldInstruction selection)
    {
        yield return selection;
        if (WI.inventorySelectedItem)
            WI.inventorySelectedItem.ChargeBy(itemCausingRecharge);
    }

    public IEnumerator Pour(Potion potion)
    {
        yield return WI.DoModalDialog("Pour Potion", "You pour " + potion.LabelThe(), new string[] { "Cancel", "Onto..." });
        // Answer 0 is the first button, Cancel.
        if (WI.messageAnswer == 0)
            yield break;
        BUC buc = potion.buc;
        // Two pours, plus one for each of two 1-in-8 rolls, so 2 to 4; both rolls hitting 0 gives
        // 4.
        int poursToGo = 2;
        if (Player.creature.rnd.Next(8) == 0) poursToGo++;
        if (Player.creature.rnd.Next(8) == 0) poursToGo++;
        int poursDone = 0;
        while (poursDone < poursToGo)
        {
            string msg = "Pour " + (poursDone > 0 ? "more of " : "") + potion.LabelA() + " on...";
            yield return WI.DoInventorySelectOneFiltered(creature.inventory, msg, potion.NotThis);
            // Choosing nothing ends pouring early; the potion is only used up if at least one pour
            // happened.
            if (!WI.inventorySelectedItem)
                break;
            potion.PourOn(WI.inventorySelectedItem);
            poursDone++;
        }
        if (poursDone > 0)
            potion.UseUp();
    }

    public IEnumerator UseScroll(Item cause)
    {
        // A confused reader only identifies the scroll itself and gets no choices.
        if (creature.confusion.On() && cause)
        {
            //	read it in confusion to identify
            cause.IdentifySilently();
            WI.DoMessage("Confused", "That is identified as a scroll of identify!");
            yield break;
        }
        //	cover us for performing when we have a cause or not
        int causeToGo = 1;
        // With no cause the BUC stays None, which matches no branch below, so one item is
        // identified.
        BUC causeBUC = BUC.None;
        if (cause)
        {
            causeBUC = cause.buc;
            //	identified the scroll?
            if (cause.type.identified)
                cause.IdentifyAfterUse();
            else
            {
                cause.IdentifySilently();
                causeToGo = 2;		//	bootstrapping identify
                yield return null;
                WI.DoMessage("Identify", "That was a scroll of identify!\nYou can now choose items to identify...");
            }
            yield return WI.WaitForDialog();
        }
        //
        //	usage
        //
        int itemsMax = 1;
        bool applyBUC = true;
        if (causeBUC == BUC.Blessed)
        {
            // Next(3) + 2 gives 2 to 4; a separate 1-in-25 roll turns it into 5, which identifies
            // everything.
            itemsMax = Player.creature.rnd.Next(3) + 2; //	2,3,4
            if (Player.creature.rnd.Next(25) == 0)
                itemsMax = 5;
        }
        else if (causeBUC == BUC.Uncursed)
        {
            //	s.Next(25) is uniform but trust me
            itemsMax = Player.creature.rnd.Next(25) + 1;
            // The roll gives 1 to 25: 25 becomes 5, 5 to 24 become 1, and 1 to 4 are kept, so a
            // roll of 10 gives 11 and then 1, and a roll of 24 gives 25 and then 5.
            if (itemsMax == 25) itemsMax = 5;
            else if (itemsMax > 4) itemsMax = 1;
        }
        else if (causeBUC == BUC.Cursed)
            itemsMax = 1;
        // An unidentified scroll guarantees at least two picks, so an uncursed roll of 1 becomes
        // 2.
        if (itemsMax < causeToGo)
            itemsMax = causeToGo;
        //	before we prompt about how many, see if there's anything to identify

        bool unknowns = false;		//	something to identify
        // An item counts as unknown if its type, BUC or enchantment is unknown; applyBUC is always
        // true here.
        foreach (Item it in Player.creature.inventory.items)
            if (!it.type.identified ||
                (applyBUC && !it.bucKnown) ||
                !it.enchantmentKnown)
                unknowns = true;
        //
        //	review & identification
        //
        if (!unknowns)
        {
            WI.DoMessage("Identify", "All your possessions have been identified.");
            yield break;
        }
        // Five or more picks identify everything at once, except in CoOp mode, where they become
        // five separate picks.
        if (itemsMax >= 5 && Dungeon.gameMode != GameMode.CoOp)       //	identify EVERYTHING
        {
            foreach (Item it in Player.creature.inventory.items)
                it.IdentifyQuick(applyBUC, true);
            WI.DoMessage("Identify", "All your possessions have been identified!");
        }
        else
        {
            //	loop over max items and present the identify dialogs
            for (int i = 0; i < itemsMax;)
            {
                //	e.g. first it's greeting, subsequent ones are helping
                string msg = "Identify an item...";
                if (i > 0) msg = "Identify another item!";
                //	present choices until
                //		you pick one or
                //		nothing else is identifiable
                yield return WI.DoInventorySelectAlwaysOneFiltered(Player.creature.inventory, msg, ItemIsUnidentified);
                if (WI.inventorySelectedItem)
                    //	review and identify item
                    yield return WI.inventorySelectedItem.ModalIdentify(applyBUC, true);
                // The count advances even when nothing was selected, so a dialog that returns no
                // item still uses up a pick.
                i++;
            }
        }
        if (applyBUC)
            WI.GiveTutorial("buc", "Blessed items tend to have better effects. Cursed items can have negative effects.");
    }

    public IEnumerator UsePolymorph(EvaluateMonsterType selector)
    {
        if (creature.polymorphPrevention.On())
        {
            WI.DoQuickMessage("You don't change.");
            yield break;
        }
        // The time is spent before the form is chosen, so turning the list down with a negative
        // answer still costs it.
        creature.time -= quaffTime;
        MonsterType[] types = new MonsterType[0];
        // Collects every monster type that passes the selector.
        foreach (MonsterType monsterType in Dungeon.instance.monsterTypes)
        {
            if (selector(monsterType))
            {
                System.Array.Resize(ref types, types.Length + 1);
                types[types.Length - 1] = monsterType;
            }
        }
        // The list is sorted with ByAnimalFormLevel, and the indices shown to the player map back through the
        // same sorted array.
        System.Array.Sort(types, ByAnimalFormLevel);
        // The labels share the sorted array's order, so the list answer indexes types directly.
        string[] strings = new string[types.Length];
        for (int i = 0; i < strings.Length; i++)
        {
            MonsterType monsterType = types[i];
            strings[i] = "Level " + monsterType.LevelForPlayerAnimalForm() + " " + monsterType.Label1();
        }
        yield return WI.DoList(strings, null, "Polymorph", "Choose your form...");
        // A negative answer means no form was chosen and nothing changes.
        if (WI.messageAnswer >= 0)
            creature.BecomeMonster(types[WI.messageAnswer]);
    }

    public IEnumerator CreateMonster(bool admin, Item cause)
    {
        if (cause)
        {
            cause.IdentifyAfterUse();
            yield return WI.WaitForDialog();
        }
        if (creature.IsDead())
            yield break;
        //	1.June.2010		Reset WI.inputText Each Time
        WI.inputText = string.Empty;
        // Counts down from 3 to 0, so the player gets four tries.
        for (int attemptsAllowed = 3; attemptsAllowed >= 0; attemptsAllowed--)
        {
            // Admins get a Cancel button; other players get an empty label in that first slot.
            IEnumerator y = WI.DoModalInputDialog("Create Monster", "What creature do you wish to create?", WI.inputText, admin ? "Cancel" : String.Empty, "Create!");
            WI.guiFunction = CreateMonsterGUI;
            WI.input.SetFocus(-1);
            yield return y;

            // Answer 0 is the first button, which cancels the whole creation.
            if (WI.messageAnswer == 0)  //	cancel
                break;
            else if (!string.IsNullOrEmpty(WI.inputText))
            {
                //	WHAT TO GENERATE?
                if (string.Compare(WI.inputText, "nothing", true) == 0)  //	cancel
                    break;
                // For "a 2 jackal", stripping "a " leaves "2 jackal", the digits give qty 2, the
                // spaces are skipped and the name is "jackal". A leading article is removed before
                // the number, and the checks are case-sensitive.
                string what = WI.inputText.Trim();
                if (what.StartsWith("a ")) what = what.Substring(2);
                if (what.StartsWith("an ")) what = what.Substring(3);
                //	qty ["N"] - from the start of the text string
                int p = 0;
                int qty = 0;
                while (p < what.Length && Char.IsDigit(what[p]))
                    qty = (int)(qty * 10 + Char.GetNumericValue(what[p++]));
                while (p < what.Length && Char.IsWhiteSpace(what[p])) p++;
                // A missing or zero count means 1; non-admins are capped at 3.
                if (qty == 0) qty = 1;
                if (!admin && qty > 3)
                    qty = 3;		//	players can't raise mobs
                what = what.Substring(p);
                //	08.Feb.2010		Let admins make "any"
                if (admin && what == "any")
                {
                    // Admin "any" spawns qty random types 4 units ahead on the side the player
                    // faces, skips SetupCreatedMonster and ends the coroutine.
                    for (int j = 1; j <= qty; j++)
                        Dungeon.instance.GenerateCreature(Player.creature.transform.position + new Vector3(Player.creature.IsFacingLeft() ? -4 : 4, 0, 0),
                                                          Player.creature.rnd.Next(Dungeon.instance.monsterTypes), Player.creature.rnd,
                                                          false, true, true, null, 8.0f);
                    yield break;
                }
                //	mount?
                int ri = what.IndexOf(" riding ");
                // For "X riding a Y", the text before " riding " names the mount and the text
                // after it, skipping those 8 characters and an optional article, names the
                // creature.
                MonsterType mount = null;
                if (ri >= 0)
                {
                    mount = Dungeon.MonsterTypeNamedApprox(what.Substring(0, ri));
                    what = what.Substring(ri + 8);
                    if (what.StartsWith("a ")) what = what.Substring(2);
                    if (what.StartsWith("an ")) what = what.Substring(3);
                }
                if (what.ToLower() == "waz")
                    what = "hacker";
                MonsterType mt = Dungeon.MonsterTypeNamedApprox(what);
                // Creation only goes ahead when NotAllowSpecial returns true for the type or its
                // name is samurai or hacker; any other known type just gets the "No ... appears"
                // message.
                if (mt != null && !Dungeon.NotAllowSpecial(mt) && mt.name != "samurai" && mt.name != "hacker")
                    WI.DoQuickMessage("No " + mt.Label1() + " appears");
                else if (mt != null)
                {
                    bool valid = false;
                    Creature c = null;
                    // The first creature appears 4 units ahead of the player; each later one
                    // appears where the previous one was created, or back at that offset if the
                    // previous creation failed.
                    for (int j = 1; j <= qty; j++)
                    {
                        //	spawn loc
                        c = Dungeon.instance.GenerateCreature(c ? c.transform.position :
                                                            Player.creature.transform.position +
                                              new Vector3(Player.creature.IsFacingLeft() ? -4 : 4, 0, 0),
                                                        mt, Player.creature.rnd,
                                                        false, true, true, null, 8.0f);
                        if (c)
                        {
                            global::CreateMonster.SetupCreatedMonster(Player.creature, c, false);
                            // A mount is only applied if it can carry the created type; any rider
                            // the creature already has is destroyed first, and the new rider is
                            // set up tame only if the creature is tame.
                            if (mount != null && mount.CanRide(mt))
                            {
                                if (c.rider)
                                    c.rider.UtterlyDestroy();
                                mount.GenerateRider(c);
                            }
                            if (c.rider)
                                global::CreateMonster.SetupCreatedMonster(Player.creature, c.rider, c.tame.On());
                            valid = true;
                        }
                    }
                    if (valid)
                    {
                        // The last three inputs are kept in PlayerPrefs keys CM0 to CM2, newest in
                        // CM2. For CM0=a, CM1=b, CM2=c, entering b gives old=1, then CM1=c and
                        // CM2=b; entering d gives old=0, then CM0=b, CM1=c and CM2=d.
                        if (!IsFixedCreature(WI.inputText))
                        {
                            int old = 0;
                            for (int i = 0; i < 3; i++)
                                if (PlayerPrefs.GetString("CM" + i, string.Empty) == WI.inputText)
                                    old = i;
                            for (int i = old; i + 1 < 3; i++)
                                PlayerPrefs.SetString("CM" + i, PlayerPrefs.GetString("CM" + (i + 1), string.Empty));
                            PlayerPrefs.SetString("CM2", WI.inputText);
                        }
                        yield break;
                    }
                    WI.DoQuickMessage("Hmm... there seems to be a problem with the " + mt.Label1() + " supply");
                }
                else
                    WI.DoQuickMessage("Never heard of " + ((what.Length > 0 && "aeiouAEIOU".IndexOf(what[0]) >= 0) ? "an " : "a ") + what + "...");
                // The warning appears on the second-to-last try.
                if (attemptsAllowed == 1)
                    WI.DoQuickMessage("One last chance, butter-fingers...");
            }

        }
        // A non-admin who cancels, enters "nothing" or uses up every try gets a random creature
        // generated in the current room; admins get nothing.
        if (!admin)
            Dungeon.instance.GenerateCreature(Player.creature.CurrentRoom(), false);
    }
}
