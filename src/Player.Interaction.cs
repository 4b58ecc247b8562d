/*
 * Builds a list of things the player can interact with nearby, lets the player pick one, and hands
 * the pick to the code that handles it. The list can hold a special wall, nearby creatures, one
 * entry for a group of pets and, in co-op, other players, and the pick comes from the cursor or
 * from a list dialog. Pet commands run as a generator that builds a modal menu for one pet or a
 * group, waits for the answer, then feeds, gives, takes, names, rides or issues orders. Two more
 * generators handle a guard's challenge and an angry shopkeeper's demand for gold. They share
 * state through static members of Player and WI, above all the last message answer and the
 * selected inventory item.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Player : MonoBehaviour
{
    /// <summary>
    /// Returns a new array holding array's elements followed by items, leaving both inputs
    /// unchanged; for example [a] with (b, c) gives [a, b, c]. Each call allocates and copies, so
    /// building a list by repeated appends copies the earlier entries again each time.
    /// </summary>
    private static T[] Appended<T>(T[] array, params T[] items)
    {
        T[] result = new T[array.Length + items.Length];
        array.CopyTo(result, 0);
        items.CopyTo(result, array.Length);
        return result;
    }

    internal sealed partial class InteractNearbyGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
    {
        internal sealed partial class InteractNearbyEnumerator : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
        {
            /// <summary>
            /// Works as a resumable state machine driven by _state: the numbers passed to Yield
            /// become the state seen on the next call. State 2 resumes after the "Interact with
            /// what?" list, 4 resumes after the feed-a-friend inventory dialog, and 1 and 3 just
            /// finish. Any other state is the first call and falls through to build the list.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                    case 3:
                        return false;
                    case 2:
                        // The list answer is an index into labels, which ActOnChoice maps back to
                        // the wall, creature, pet-group or player it came from.
                        choice = WI.messageAnswer;
                        return ActOnChoice();
                    case 4:
                        // If the player picked an item for the dying friend, it is sent to them
                        // and used up locally; if nothing was picked, the enumerator ends without
                        // sending anything.
                        if (WI.inventorySelectedItem != null)
                        {
                            WI.instance.networkPlayerInfo.SendFedItems(friend, new Item[] { WI.inventorySelectedItem });
                            WI.inventorySelectedItem.UseUp();
                        }
                        return false;
                }

                // labels and icons grow in step, one entry each per option, so the same index
                // names and pictures the same target in the list dialog.
                labels = new string[0];
                icons = new Texture[0];
                // -1 means the cursor is on none of the listed targets; it is overwritten by any
                // later match.
                cursoredIndex = -1;
                cursored = cursor ? WI.GetCursoredObject() : null;
                // When present, the special wall entry is always first (index 0), and ActOnChoice
                // depends on that position.
                if (self.currentSpecialWalls != null && self.currentSpecialWalls.InteractIcon() != null)
                {
                    labels = Appended(labels, self.currentSpecialWalls.Label());
                    icons = Appended(icons, self.currentSpecialWalls.InteractIcon());
                    cursoredCreature = cursored != null ? cursored.GetComponent<Creature>() : null;
                    // Pointing at the wall itself, or at a creature whose Shop() is that wall,
                    // preselects the wall entry.
                    if (self.currentSpecialWalls.gameObject == cursored || (cursoredCreature != null && cursoredCreature.Shop() == self.currentSpecialWalls))
                        cursoredIndex = labels.Length - 1;
                }

                goingCreature = self.goingObject != null ? self.goingObject.GetComponent<Creature>() : null;
                // Wide mode searches 15 units with IsInteractableCreature; narrow mode searches
                // only 4 units and uses the not-pet test.
                if (wide)
                    nearby = Player.creature.OthersInRange(15f, self.IsInteractableCreature);
                else
                    nearby = Player.creature.OthersInRange(4f, self.IsInteractableCreatureNotPet);

                // pets collects the nearby creatures that are tame, alive, have no mount and are
                // not carrying the player; these can be commanded together.
                pets = new Creature[0];
                creatureArray = nearby;
                creatureCount = creatureArray.Length;
                for (creatureIndex = 0; creatureIndex < creatureCount; creatureIndex++)
                {
                    labels = Appended(labels, creatureArray[creatureIndex].LabelThe() + "\n" + creatureArray[creatureIndex].SecondLineLabel());
                    icons = Appended(icons, WI.instance.beastAbilityIcon);
                    if (creatureArray[creatureIndex].tame.On() && creatureArray[creatureIndex].IsAlive() && creatureArray[creatureIndex].mount == null && creatureArray[creatureIndex].rider != Player.creature)
                        pets = Appended(pets, creatureArray[creatureIndex]);
                    if (creatureArray[creatureIndex].gameObject == cursored)
                        cursoredIndex = labels.Length - 1;
                }

                // The group entry is added only for two or more such pets and sits right after the
                // creatures; with exactly two it names both, otherwise it reads "Entire
                // entourage...".
                minGroupPets = 2;
                if (pets.Length >= minGroupPets)
                {
                    if (pets.Length == 2)
                        labels = Appended(labels, pets[0].LabelThe() + " and " + pets[1].LabelThe());
                    else
                        labels = Appended(labels, "Entire entourage...");
                    icons = Appended(icons, WI.instance.beastAbilityIcon);
                }

                players = null;
                // Players are listed only in wide mode during co-op with network info present;
                // otherwise players is set to an empty array so ActOnChoice can still use its
                // Length.
                if (wide && Dungeon.gameMode == GameMode.CoOp && WI.instance.networkPlayerInfo != null)
                {
                    players = PlayerInfo.AllOthers();
                    for (playerIndex = 0; playerIndex < players.Length; playerIndex++)
                    {
                        playerLabel = players[playerIndex].playerName;
                        // A player who is in range and not dead is offered saving if dying, or
                        // chat and trade otherwise; any player out of range or dead gets the
                        // chat-only label.
                        if (WI.instance.networkPlayerInfo.InRange(players[playerIndex]) && !players[playerIndex].IsDead())
                        {
                            if (players[playerIndex].IsDying())
                                playerLabel = playerLabel + "\nSave!";
                            else
                                playerLabel = playerLabel + "\nChat and Trade";
                        }
                        else
                        {
                            playerLabel = playerLabel + "\nChat only - too far to trade";
                        }
                        labels = Appended(labels, playerLabel);
                        // The icon is the player's image cast with as, which gives null if the
                        // image is not a Texture.
                        icons = Appended(icons, players[playerIndex].Image() as Texture);
                    }
                }
                else
                {
                    players = new PlayerInfo[0];
                }

                // With nothing to list, the enumerator ends without opening any dialog.
                if (labels.Length == 0)
                    return false;

                // A single entry is chosen directly. With several entries, a cursor match picks
                // one without asking; otherwise the list dialog opens. Example: wall plus two
                // creatures with the cursor on the second creature gives cursoredIndex 2, so
                // choice is 2.
                choice = 0;
                if (labels.Length > 1)
                {
                    if (cursoredIndex >= 0)
                    {
                        choice = cursoredIndex;
                    }
                    else
                    {
                        dialog = WI.DoList(labels, icons, "Interact with what?");
                        return Yield(2, dialog);
                    }
                }
                return ActOnChoice();
            }

            /// <summary>
            /// Maps the flat index back through the sections in the order they were built: wall,
            /// creatures, pet group, players, subtracting each section's size in turn. Example with
            /// a wall, 3 nearby, a pet group and 1 player: choice 5 becomes 4 after the wall, then
            /// 3 because it is past the group slot (4 &gt; 3), then 0 after the creatures, which is
            /// players[0].
            /// </summary>
            private bool ActOnChoice()
            {
                // A negative choice ends the interaction with no action.
                if (choice < 0)
                    return false;

                if (self.currentSpecialWalls != null && self.currentSpecialWalls.InteractIcon() != null)
                {
                    if (choice == 0)
                    {
                        // The wall's interaction runs as its own coroutine and this enumerator
                        // ends straight away.
                        self.StartCoroutine_Auto(self.currentSpecialWalls.Interact());
                        return false;
                    }
                    choice--;
                }

                // The group slot sits at index nearby.Length once the wall is removed, so indices
                // after it shift down by one.
                if (pets.Length >= minGroupPets)
                {
                    if (choice == nearby.Length)
                    {
                        self.StartCoroutine_Auto(self.PetInteraction(pets));
                        return false;
                    }
                    if (choice > nearby.Length)
                        choice--;
                }

                // The creature interaction is started and its coroutine is yielded with state 3,
                // so the caller waits for it and the next MoveNext ends.
                if (choice < nearby.Length)
                    return Yield(3, self.StartCoroutine_Auto(self.InteractCreature(true, nearby[choice])));

                choice -= nearby.Length;
                if (choice < players.Length)
                {
                    friend = players[choice];
                    if (friend != null)
                    {
                        // A dying friend in range gets a feed dialog filtered by IsFriendFeedable;
                        // a null dialog means nothing suitable was found, so a message is shown
                        // instead.
                        if (WI.instance.networkPlayerInfo.InRange(friend) && friend.IsDying())
                        {
                            dialog = WI.DoInventorySelectOneFiltered(Player.creature.inventory, "Feed " + friend.playerName, self.IsFriendFeedable);
                            if (dialog != null)
                                return Yield(4, dialog);
                            WI.DoQuickMessage("You have nothing to feed them.");
                        }
                        else
                        {
                            // Any other friend, including one out of range, gets the general
                            // friend interaction.
                            WI.InteractWithFriend(friend);
                        }
                        return false;
                    }
                }
                else
                {
                    choice -= players.Length;
                }

                // An index past every section, or a null friend, ends here; state 1 makes any
                // further MoveNext return false.
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Runs the pet command menu for cs, which must hold at least one creature because pets[0] is
    /// read unconditionally.
    /// </summary>
    public virtual IEnumerator<YieldInstruction> PetInteraction(Creature[] cs) { return new PetInteractionGenerator(cs, this).GetEnumerator(); }

    [System.Serializable]
    internal sealed class PetInteractionGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
    {
        /// <summary>
        /// A single pet gets the full menu; with more than one, only the orders are offered, and
        /// which orders appear depends on the first pet.
        /// </summary>
        internal Creature[] pets;
        internal Player player;

        public PetInteractionGenerator(Creature[] cs, Player player)
        {
            pets = cs;
            this.player = player;
        }

        /// <summary>
        /// Waits until no UI mode is active, for example until the list dialog has closed, before
        /// opening this menu.
        /// </summary>
        public override IEnumerator<YieldInstruction> GetEnumerator()
        {
            while (WI.mode != UIMode.None)
                yield return null;

            Creature pet = pets[0];
            bool single = pets.Length == 1;
            // "Cancel" is always index 0, so a message answer of 0 means cancel; the final
            // didInteract check relies on that.
            string[] choices = new string[] { "Cancel" };
            if (single)
                choices = Appended(choices, "Feed", "Give");
            if (pet.tame.On())
            {
                if (single)
                {
                    choices = Appended(choices, "Take", "Equip");
                    // A mesmerized pet offers "Free" in place of naming; otherwise it offers
                    // "Name" or "Rename" depending on whether it already has a name.
                    choices = Appended(choices, pet.IsMesmerized() ? "Free" : (string.IsNullOrEmpty(pet.characterName) ? "Name" : "Rename"), "Stats");
                }
                if (pet.IsAlive())
                {
                    if (single)
                    {
                        // "Dismount" appears when the player rides this pet; otherwise "Ride"
                        // appears only if CanRide allows it.
                        if (Player.creature.mount == pet)
                            choices = Appended(choices, "Dismount");
                        else if (Player.creature.CanRide(pet))
                            choices = Appended(choices, "Ride");
                    }
                    // The movement orders appear only if the first pet has no mount and is not
                    // carrying the player.
                    if (pet.mount == null && pet.rider != Player.creature)
                        choices = Appended(choices, "\"Come here!\"", "\"Run!\"", "\"Stay!\"");
                    // A single pet that has an attack whose effect carries a Steal component gets
                    // "Steal!" in place of "Fetch!"; groups always get "Fetch!".
                    bool canFetch = true;
                    if (single)
                    {
                        foreach (Attack attack in pet.monsterType.attacks)
                        {
                            if (attack.effect != null && attack.effect.GetComponent<Steal>() != null)
                            {
                                choices = Appended(choices, "\"Steal!\"");
                                canFetch = false;
                                break;
                            }
                        }
                    }
                    if (canFetch)
                        choices = Appended(choices, "\"Fetch!\"");
                    choices = Appended(choices, "\"Attack!\"");
                }
            }

            string status = null;
            if (single)
            {
                status = pet.BasicStatus();
            }
            else
            {
                string[] names = new string[pets.Length];
                for (int i = 0; i < names.Length; i++)
                    names[i] = pets[i].LabelThe();
                status = Util.ListAsWords(names);
                // A list of names longer than 100 characters is replaced by "them" to keep the
                // dialog short.
                if (status.Length > 100)
                    status = "them";
                status = "Command " + status + " all at once.";
            }
            // A newline is added only to a non-empty status, since BasicStatus may return nothing.
            if (!string.IsNullOrEmpty(status))
                status = status + "\n";

            YieldInstruction wait = WI.DoModalDialog(single ? pet.LabelThe() : "Command", status, choices);
            WI.messageAnswersColumns = 4;
            yield return wait;

            // The answer is matched by its text rather than its position, so the menu can vary in
            // length and order without breaking the branches below.
            string answer = choices[WI.messageAnswer];
            if (answer == "Feed")
            {
                // Feeding needs the player within 2 units; otherwise a message is shown and the
                // menu closes.
                if (Player.creature.DistanceTo(pet) > 2)
                {
                    Player.didInteract = true;
                    WI.DoQuickMessage(pet.It() + " " + pet.Is() + " too far away.");
                    yield break;
                }
                wait = WI.DoInventorySelectOneFiltered(Player.creature.inventory, "Feed " + pet.LabelThe(), pet.WillEatOrCanBeMadeToDrink);
                // The "too full" text replaces the dialog message for a tame pet whose hunger
                // status is 1 or lower, but the pet can still be fed.
                if (pet.tame.On() && (int)pet.HungerStatus() <= 1)
                    WI.SetCurrentMessageText(pet.LabelThe() + " is too full to eat.");
                if (wait != null)
                {
                    yield return wait;
                    if (WI.inventorySelectedItem != null)
                    {
                        // The item is put into the pet's inventory before its Quaff or Eat action
                        // runs.
                        pet.AddToInventory(WI.inventorySelectedItem);
                        bool tamed = false;
                        // A potion tames the pet if the pet is dead, or if it is untamed and the
                        // potion's nutrition is over 100, which also zeroes the pet's nutrition.
                        // Any food zeroes an untamed pet's nutrition and always counts as taming.
                        if (WI.inventorySelectedItem.type.category == ItemCategory.Potion)
                        {
                            if (pet.IsDead())
                            {
                                WI.DoQuickMessage("You pour " + WI.inventorySelectedItem.LabelThe() + " into " + pet.MyP() + " mouth.");
                                tamed = true;
                            }
                            if (pet.tame.Off() && WI.inventorySelectedItem.type.nutrition > 100)
                            {
                                pet.nutrition = 0;
                                tamed = true;
                            }
                            WI.inventorySelectedItem.DoAction("Quaff");
                        }
                        else
                        {
                            if (pet.tame.Off())
                                pet.nutrition = 0;
                            WI.inventorySelectedItem.DoAction("Eat");
                            tamed = true;
                        }
                        // Taming takes effect only if the pet is alive after the item's action, so
                        // a potion given to a dead pet tames it only if the potion leaves it
                        // alive.
                        if (tamed && pet.IsAlive())
                            pet.tame.Set(true);
                    }
                }
                else
                {
                    WI.DoQuickMessage("You have nothing " + pet.LabelThe() + " will eat or drink.");
                }
            }
            else if (answer == "Give")
            {
                if (Player.creature.DistanceTo(pet) > 2)
                {
                    Player.didInteract = true;
                    WI.DoQuickMessage(pet.It() + " is too far away.");
                    yield break;
                }
                wait = WI.DoInventorySelectMultipleFiltered(Player.creature.inventory, "Give to " + pet.LabelThe(), "Give", pet.WillTake);
                if (wait != null)
                {
                    yield return wait;
                    // Non-null flags means the player marked items. Both sides then spend half a
                    // time unit, and only the flagged items move to the pet.
                    if (Player.creature.inventory.flags != null)
                    {
                        Player.creature.UseTime(0.5f);
                        pet.UseTime(0.5f);
                        Player.creature.inventory.MoveFlaggedTo(pet);
                    }
                    if (pet.burden.On())
                        WI.DoQuickMessage(pet.LabelThe() + " looks " + Creature.burdenAdjPet[pet.burden.Total()]);
                }
                else
                {
                    WI.DoQuickMessage("You have nothing " + pet.LabelThe() + " will take.");
                }
            }
            else if (answer == "Take")
            {
                if (Player.creature.DistanceTo(pet) > 2)
                {
                    Player.didInteract = true;
                    WI.DoQuickMessage(pet.It() + " is too far away.");
                    yield break;
                }
                wait = WI.DoInventorySelectMultiple(pet.inventory, pet.LabelThe(), "Take");
                if (wait != null)
                {
                    yield return wait;
                    if (pet.inventory.flags != null)
                    {
                        // Equipped items the player marked are checked first. A cursed one stays
                        // with the pet and is unflagged, and its curse becomes known after the
                        // message, so the first attempt says "it's cursed!" and later ones say it
                        // is stuck. Any other equipped item is unequipped so it can move.
                        for (int i = 0; i < pet.inventory.items.Length; i++)
                        {
                            if (pet.inventory.flags[i] != 0)
                            {
                                Item item = pet.inventory.items[i];
                                if (item.equipped)
                                {
                                    if (item.buc == BUC.Cursed)
                                    {
                                        WI.DoQuickMessage("You can't take " + item.LabelThe() + (item.bucKnown ? " - it's stuck to " + pet.LabelThe() + "!" : " - it's cursed!"));
                                        item.bucKnown = true;
                                        pet.inventory.flags[i] = 0;
                                    }
                                    else
                                    {
                                        item.owner.Unequip(item);
                                    }
                                }
                            }
                        }
                        Player.creature.UseTime(0.5f);
                        pet.UseTime(0.5f);
                        pet.inventory.MoveFlaggedTo(Player.creature);
                    }
                }
                else
                {
                    WI.DoQuickMessage(pet.LabelThe() + " has nothing.");
                }
            }
            else if (answer == "Equip")
            {
                if (Player.creature.DistanceTo(pet) > 2)
                {
                    Player.didInteract = true;
                    WI.DoQuickMessage(pet.It() + " is too far away.");
                    yield break;
                }
                // Equipment changes run as a separate coroutine on the owning player.
                player.StartCoroutine_Auto(player.ChangePetEquipment(pet));
            }
            else if (answer == "Free")
            {
                // Freeing untames the pet, adds confusion time and uses a quarter time unit of the
                // pet's time.
                pet.tame.Set(false);
                pet.confusion.AddTime(0.3f);
                pet.UseTime(0.25f);
            }
            else if (answer == "Name" || answer == "Rename")
            {
                // Answer 0 is the first button, "Later" or the current name, and keeps the name;
                // any other answer sets the typed text as the name.
                yield return WI.DoModalInputDialog("Name " + pet.LabelThe(), "What do you want to name " + pet.MeP() + "?", string.IsNullOrEmpty(pet.characterName) ? "Later" : "\"" + pet.characterName + "\"", "Name");
                if (WI.messageAnswer != 0)
                    pet.characterName = WI.inputText;
            }
            else if (answer == "Stats")
            {
                WI.DoMessage(pet.LabelThe(), string.Empty, pet);
                Player.didInteract = true;
            }
            else if (answer == "Ride")
            {
                // Riding needs the player within 1 unit, closer than the 2 units the item actions
                // need; mounting also wakes and alerts the pet.
                if (Player.creature.DistanceTo(pet) > 1)
                {
                    WI.DoQuickMessage("You are too far away.");
                }
                else
                {
                    pet.sleep.Set(false);
                    pet.alert.Set(true);
                    Player.creature.Mount(pet);
                    Player.creature.UseTime(0.5f);
                }
            }
            else if (answer == "Dismount")
            {
                Player.creature.Mount(null);
                Player.creature.UseTime(0.5f);
                // Dismounting uses half a time unit and sets controlRest.
                Player.creature.controlRest = true;
            }
            else if (answer.StartsWith("\""))
            {
                bool anyObeyed = false;
                answer = answer.Substring(1);
                foreach (Creature follower in pets)
                {
                    follower.sleep.Set(false);
                    follower.alert.Set(true);
                    bool confused = false;
                    if (answer.StartsWith("Come"))
                    {
                        follower.ForceTarget(Player.creature, 4f);
                    }
                    else if (answer.StartsWith("Run"))
                    {
                        follower.flee.SetMinimumTime(5f);
                    }
                    else if (answer.StartsWith("Stay"))
                    {
                        follower.ForceNoTarget(60f);
                    }
                    else if (answer.StartsWith("Fetch") || answer.StartsWith("Steal"))
                    {
                        bool steal = answer.StartsWith("Steal");
                        Inventory loot = null;
                        // Steal searches 20 units with PetStealable and fetch searches 10 units
                        // with PetFetchable. Items are sorted by distance from each pet and the
                        // first one is targeted; none found leaves the pet confused.
                        if (steal)
                            loot = Inventory.FilteredInRange(Player.creature.transform.position, 20, player.PetStealable);
                        else
                            loot = Inventory.FilteredInRange(Player.creature.transform.position, 10, player.PetFetchable);
                        loot.Sort(follower.ByItemDistance);
                        if (loot.items.Length > 0)
                        {
                            follower.ForceTarget(loot.items[0], 6f);
                            WI.DoQuickMessage(follower.LabelThe() + " goes after " + (Player.CanSee(follower.targetItem) ? follower.targetItem.LabelYour() : "something"));
                        }
                        else
                        {
                            confused = true;
                        }
                    }
                    else if (answer.StartsWith("Attack"))
                    {
                        // Attack looks for creatures within 20 units the pet will attack and
                        // clears its flee state. It sorts them by ByTargetValue and targets the
                        // first one it can see; if it sees none, it stays confused.
                        Creature[] enemies = follower.OthersInRange(20, follower.WillAttack);
                        follower.flee.Set(false);
                        confused = true;
                        if (enemies.Length > 0)
                        {
                            System.Array.Sort<Creature>(enemies, follower.ByTargetValue);
                            foreach (Creature enemy in enemies)
                            {
                                if (follower.CanSee(enemy))
                                {
                                    follower.ForceTarget(enemy, 6f);
                                    confused = false;
                                    break;
                                }
                            }
                            if (!confused && follower.targetCreature != null)
                                WI.DoQuickMessage(follower.LabelThe() + " goes after " + (Player.CanSee(follower.targetCreature) ? follower.targetCreature.LabelThe() : "something"));
                        }
                    }
                    if (confused)
                        WI.DoQuickMessage(follower.LabelThe() + " looks confused.");
                    else
                        anyObeyed = true;
                }
                // Obeying costs the player 0.2 time units once, however many pets obeyed.
                if (anyObeyed)
                    Player.creature.UseTime(0.2f);
            }

            // Every answer except Cancel counts as an interaction, including ones that ended early
            // above.
            if (WI.messageAnswer != 0)
                Player.didInteract = true;
        }
    }

    [System.Serializable]
    internal sealed class TalkToWazGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
    {
        public TalkToWazGenerator()
        {
        }

        /// <summary>
        /// A logged-in player waits one frame and then the guard object is destroyed and cleared.
        /// Otherwise the challenge opens only when no UI mode is active, and its second line
        /// depends on the guard's peace flag.
        /// </summary>
        public override IEnumerator<YieldInstruction> GetEnumerator()
        {
            if (WI.LoggedIn())
            {
                yield return null;
                if (Player.waz != null)
                {
                    Object.Destroy(Player.waz.gameObject);
                    Player.waz = null;
                }
            }
            else if (WI.mode == UIMode.None)
            {
                string speech = "\"Only members of the Hackers Guild are allowed down here!\n";
                if (Player.waz.peace.Off())
                    speech = speech + "Time to pay the piper... or the sword-wielding manic!";
                else
                    speech = speech + "Will you join the Guild?";
                speech = speech + "\"";
                yield return WI.DoModalDialog(Player.waz.LabelThe(), speech, new string[] { "\"No!\"", "I'm a member...", "Join..." });
                // Answers 1 and 2 hand off to login or joining; answer 0 ("No!") turns the guard
                // hostile and adds three units of cancellation time.
                if (WI.messageAnswer == 1)
                {
                    WI.OfferLoginGuild();
                    yield break;
                }
                if (WI.messageAnswer == 2)
                {
                    WI.OfferJoinGuild();
                    yield break;
                }
                WI.DoQuickMessage("\"Then die, trespasser!\"\n(chat if you change your mind...)");
                Player.waz.peace.Set(false);
                Player.waz.cancellation.AddTime(3f);
            }
        }
    }

    [System.Serializable]
    internal sealed class AngryShopkeeperGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
    {
        internal Creature shopkeeper;

        public AngryShopkeeperGenerator(Creature sk)
        {
            shopkeeper = sk;
        }

        public override IEnumerator<YieldInstruction> GetEnumerator()
        {
            // The shop is read before the mode check, so a shopkeeper with no shop fails even when
            // no dialog would open.
            Shop shop = shopkeeper.Shop();
            if (WI.mode != UIMode.None)
                yield break;

            // The price rounds 100 minus store credit up to whole hundreds, with a minimum of 100,
            // plus 100 for a bad customer. Example: credit -150 gives ceil(2.5) × 100 = 300;
            // credit 40 gives 100; credit 300 gives -200, which is raised to 100.
            int price = Mathf.CeilToInt((100 - shop.storeCredit) / 100f) * 100;
            if (price < 100)
                price = 100;
            if (shop.customerStatus == CustomerStatus.Bad)
                price += 100;
            int coins = Player.creature.inventory.TotalCoins();
            yield return WI.DoModalDialog(shopkeeper.characterName, "\"Pay me " + price + " gold, or die!", new string[] { "\"No!\"", coins >= price ? "Pay" : "\"I don't have it!\"" });

            if (WI.messageAnswer > 0)
            {
                Player.didInteract = true;
                string reply = "Just as well.";
                int shortfall = 0;
                // A good customer holding at least a quarter of the price pays what they have, and
                // the shortfall is charged against store credit. Example: credit -50, price 200,
                // coins 60: credit ends at -140.
                if (coins < price && shop.customerStatus == CustomerStatus.Good && coins >= price / 4)
                {
                    shortfall = price - coins;
                    price = coins;
                    reply = "Okay, I'll take what you've got.";
                }
                // If the player still cannot cover the (possibly lowered) price, no coins move and
                // the shopkeeper stays hostile.
                if (coins < price)
                {
                    reply = "Too bad! Die, pauper!";
                }
                else
                {
                    // Coins move from the player to the shopkeeper, and the shopkeeper becomes
                    // peaceful.
                    Player.creature.inventory.RemoveCoins(price);
                    shopkeeper.inventory.AddCoins(price);
                    // The price covers a debt, which is cleared once paid; a shortfall is then
                    // owed.
                    if (shop.storeCredit < 0)
                        shop.storeCredit = 0;
                    shop.storeCredit -= shortfall;
                    shopkeeper.peace.Set(true);
                }
                WI.DoQuickMessage("\"" + reply + "\"");
            }
            // The customer is marked bad whatever the answer, even after paying, so the next
            // demand is 100 higher.
            shop.customerStatus = CustomerStatus.Bad;
        }
    }

    [System.Serializable]
    internal sealed partial class OneActionOnSomethingGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
    {
        internal string title;

        internal string action;

        internal string noneMessage;

        internal float time;
    }
}
