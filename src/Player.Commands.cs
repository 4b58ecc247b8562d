/*
 * Runs the player's interactive commands as coroutines: reading, applying a tool, converting
 * belief, showing the current occupation, eating, throwing, choosing or casting a spell, and
 * stealing. Each command is a generator whose enumerator builds a C# iterator in Run on first use
 * and forwards every value it yields, so Unity waits on each dialog or coroutine in turn. Steps
 * communicate through shared static state. A dialog instruction is yielded first, and only then is
 * WI.messageAnswer or WI.inventorySelectedItem read, because before that they still hold an
 * earlier value.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

public partial class Player : MonoBehaviour
{
/// <summary>
/// Each call builds a new generator, so the read steps start over every time.
/// </summary>
public virtual IEnumerator<YieldInstruction> ReadSomething() { return new ReadSomethingGenerator(this).GetEnumerator(); }

internal sealed partial class ReadSomethingGenerator : GenericGenerator<YieldInstruction>
{
internal sealed partial class ReadSomethingEnumerator : GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
{
/// <summary>
/// Created on the first MoveNext; holds the Run iterator whose values this enumerator passes on.
/// </summary>
private IEnumerator<YieldInstruction> steps;

/// <summary>
/// Advances Run one step per call. A value that Run yields is passed on through Yield(2, ...). When
/// Run is exhausted, YieldDefault(1) marks the end and false stops the coroutine. Every enumerator
/// below repeats this pattern.
/// </summary>
public override bool MoveNext()
{
if (steps == null)
{
steps = Run();
}
if (steps.MoveNext())
{
return Yield(2, steps.Current);
}
YieldDefault(1);
return false;
}

private IEnumerator<YieldInstruction> Run()
{
// Reset on each run. The fallback message reads "You have nothing to read." unless graffiti was
// shown first, which makes it "You have nothing else to read."
elseWord = string.Empty;
// Graffiti text is shown before the inventory read is offered, but only when the current special
// wall is graffiti.
if (self.currentSpecialWalls as Graffiti)
{
// The wall's Interact runs as its own coroutine; this routine waits on WI.WaitForDialog rather
// than on that coroutine.
self.StartCoroutine_Auto(self.currentSpecialWalls.Interact());
yield return WI.WaitForDialog();
elseWord = "else ";
}
// Started without waiting, as the last step; it passes -1 where the eat command passes
// Player.eatTime.
self.StartCoroutine_Auto(self.OneActionOnSomething("Read", "Read", "You have nothing " + elseWord + "to read.", -1));
}
}
}

[Serializable]
internal sealed class ApplyToolGenerator : GenericGenerator<YieldInstruction>
{
internal ItemModificationTool tool;

public ApplyToolGenerator(ItemModificationTool tool)
{
this.tool = tool;
}

public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
{
return new Player.ApplyToolGenerator.ApplyToolEnumerator(tool);
}

[Serializable]
internal sealed class ApplyToolEnumerator : GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
{
/// <summary>
/// Multi-select instruction; null means no inventory item passed tool.ItemApplicable.
/// </summary>
internal YieldInstruction selection;

internal bool appliedAny;

internal int index;

internal ItemModificationTool tool;

private IEnumerator<YieldInstruction> steps;

public ApplyToolEnumerator(ItemModificationTool tool)
{
this.tool = tool;
}

public override bool MoveNext()
{
if (steps == null)
{
steps = Run();
}
if (steps.MoveNext())
{
return Yield(2, steps.Current);
}
YieldDefault(1);
return false;
}

private IEnumerator<YieldInstruction> Run()
{
selection = WI.DoInventorySelectMultipleFiltered(Player.creature.inventory, "Apply " + tool.LabelThe() + " to...", "Apply", tool.ItemApplicable);
if (selection == null)
{
WI.DoQuickMessage("You have nothing to which to apply " + tool.LabelThe());
yield break;
}
// The selection must close before the inventory's flags are read.
yield return selection;
// A non-zero flag at an index is treated as that item being chosen. With no flags array, nothing
// is applied and no time passes.
if (Player.creature.inventory.flags != null)
{
appliedAny = false;
for (index = 0; index < Player.creature.inventory.items.Length; index++)
{
if (Player.creature.inventory.flags[index] != 0)
{
// Items are processed in inventory order, and the loop stops at the first one ApplyTo rejects,
// leaving later chosen items untouched. For example, with items 2, 5 and 7 chosen and item 5
// rejected, only item 2 is changed.
if (!tool.ApplyTo(Player.creature.inventory.items[index]))
{
break;
}
Player.creature.inventory.items[index].MarkRecent();
appliedAny = true;
}
}
// Half a time unit is spent once for the whole batch, and only if at least one item changed.
if (appliedAny)
{
Player.creature.UseTime(0.5f);
}
}
}
}
}

[Serializable]
internal sealed class ConvertBeliefGenerator : GenericGenerator<YieldInstruction>
{
internal string title;

internal Belief newBelief;

public ConvertBeliefGenerator(string title, Belief newb)
{
this.title = title;
newBelief = newb;
}

public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
{
return new Player.ConvertBeliefGenerator.ConvertBeliefEnumerator(title, newBelief);
}

[Serializable]
internal sealed class ConvertBeliefEnumerator : GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
{
internal YieldInstruction dialog;

internal string title;

internal Belief newBelief;

private IEnumerator<YieldInstruction> steps;

public ConvertBeliefEnumerator(string title, Belief newb)
{
this.title = title;
newBelief = newb;
}

public override bool MoveNext()
{
if (steps == null)
{
steps = Run();
}
if (steps.MoveNext())
{
return Yield(2, steps.Current);
}
YieldDefault(1);
return false;
}

private IEnumerator<YieldInstruction> Run()
{
// Waits one frame before opening the dialog.
yield return null;
dialog = WI.DoModalInputDialog(title, string.Empty, null, null);
// The dialog body is drawn by the new belief's BookGUI, hooked in after the dialog is opened;
// input focus is then set to -1.
WI.guiFunction = newBelief.BookGUI;
WI.input.SetFocus(-1);
yield return dialog;
// Answer 1 is read as accepting. Both creature and originalCreature receive the belief, so it
// holds even when the two differ.
if (WI.messageAnswer == 1)
{
Player.creature.belief = newBelief;
Player.originalCreature.belief = newBelief;
WI.DoQuickMessage("You now believe in " + newBelief.deity);
}
}
}
}

[Serializable]
internal sealed class OccupationGenerator : GenericGenerator<YieldInstruction>
{
internal Player self;

public OccupationGenerator(Player player)
{
self = player;
}

public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
{
return new Player.OccupationGenerator.OccupationEnumerator(self);
}

[Serializable]
internal sealed class OccupationEnumerator : GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
{
internal YieldInstruction dialog;

internal Player self;

private IEnumerator<YieldInstruction> steps;

public OccupationEnumerator(Player player)
{
self = player;
}

public override bool MoveNext()
{
if (steps == null)
{
steps = Run();
}
if (steps.MoveNext())
{
return Yield(2, steps.Current);
}
YieldDefault(1);
return false;
}

private IEnumerator<YieldInstruction> Run()
{
// Does nothing when there is no occupation or when its stopped value converts to true through
// Boo's ToBool.
if (Player.occupation != null && !RuntimeServices.ToBool(Player.occupation.stopped))
{
// occupied stays true exactly while the dialog is open.
self.occupied = true;
dialog = WI.DoModalDialogNoInterrupt(Player.occupation.Label(), Player.occupation.Description(), new string[]
{
"Cancel"
});
// The occupation is attached to the dialog through messageExtra after the dialog is created.
WI.messageExtra = Player.occupation;
yield return dialog;
self.occupied = false;
// The only button is Cancel, so any close of the dialog interrupts the occupation, if one is still
// set, with an empty reason.
if (Player.occupation != null)
{
Player.occupation.Interrupt(string.Empty);
}
}
}
}
}

/// <summary>
/// With prompt true, the player is asked before anything is eaten; with false, the food list opens
/// directly.
/// </summary>
public virtual IEnumerator<YieldInstruction> TryEatNearby(bool prompt) { return new EatNearbyGenerator(prompt, this).GetEnumerator(); }

[Serializable]
internal sealed class EatNearbyGenerator : GenericGenerator<YieldInstruction>
{
internal bool prompt;

internal Player self;

public EatNearbyGenerator(bool prompt, Player player)
{
this.prompt = prompt;
self = player;
}

public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
{
return new Player.EatNearbyGenerator.EatNearbyEnumerator(prompt, self);
}

[Serializable]
internal sealed class EatNearbyEnumerator : GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
{
internal Inventory food;

internal bool prompt;

internal Player self;

private IEnumerator<YieldInstruction> steps;

public EatNearbyEnumerator(bool prompt, Player player)
{
this.prompt = prompt;
self = player;
}

public override bool MoveNext()
{
if (steps == null)
{
steps = Run();
}
if (steps.MoveNext())
{
return Yield(2, steps.Current);
}
YieldDefault(1);
return false;
}

private IEnumerator<YieldInstruction> Run()
{
// Reset first so that every early exit leaves answer 0 behind.
WI.messageAnswer = 0;
// A levitating creature outside a climb zone is offered nothing from the floor.
if (Player.creature.levitation.On() && !Player.creature.climbZone)
{
yield break;
}
// An item counts when it passes ItemIsFood and lies within pickUpRange plus half a unit of the
// creature.
food = Inventory.FilteredInRange(Player.creature.transform.position, self.pickUpRange + 0.5f, self.ItemIsFood);
if (food.items.Length <= 0)
{
yield break;
}
if (prompt)
{
WI.SkipTutorial("hunger");
// With one item, the dialog names it. Choosing Eat stores it in WI.inventorySelectedItem, and
// because prompt stays true, the list below is skipped.
if (food.items.Length == 1)
{
yield return WI.DoModalDialog(food.items[0].LabelX(), "Eat " + food.items[0].LabelThe() + "?", new string[]
{
"No",
"Eat"
});
if (WI.messageAnswer == 0)
{
yield break;
}
WI.inventorySelectedItem = food.items[0];
}
else
{
// With several items, the answer only opens the list. prompt becomes false so the selection below
// runs, and didInteract is set even if nothing is picked afterwards.
yield return WI.DoModalDialog("Eat", "Eat the things lying here?", new string[]
{
"No",
"Eat..."
});
if (WI.messageAnswer == 0)
{
yield break;
}
Player.didInteract = true;
prompt = false;
}
}
if (!prompt)
{
yield return WI.DoInventorySelectOne(food, "Eat nearby food");
}
// Food is eaten only if an item ended up selected; it is passed on cast as Food.
if (WI.inventorySelectedItem)
{
Player.didInteract = true;
Player.StartEating(WI.inventorySelectedItem as Food);
}
}
}
}

[Serializable]
internal sealed class EatGenerator : GenericGenerator<UnityEngine.Coroutine>
{
internal Player self;

public EatGenerator(Player player)
{
self = player;
}

public override System.Collections.Generic.IEnumerator<UnityEngine.Coroutine> GetEnumerator()
{
return new Player.EatGenerator.EatEnumerator(self);
}

[Serializable]
internal sealed class EatEnumerator : GenericGeneratorEnumerator<UnityEngine.Coroutine>, System.Collections.IEnumerator
{
internal Player self;

private IEnumerator<Coroutine> steps;

public EatEnumerator(Player player)
{
self = player;
}

public override bool MoveNext()
{
if (steps == null)
{
steps = Run();
}
if (steps.MoveNext())
{
return Yield(2, steps.Current);
}
YieldDefault(1);
return false;
}

private IEnumerator<Coroutine> Run()
{
// Cleared first because it is the only signal back from TryEatNearby. It turns true when nearby
// food is eaten or the multi-item prompt is accepted.
Player.didInteract = false;
// Waited on in full, with no prompt, before the fallback is decided.
yield return self.StartCoroutine_Auto(self.TryEatNearby(false));
// The inventory eat action runs only when nothing nearby was handled.
if (!Player.didInteract)
{
self.StartCoroutine_Auto(self.OneActionOnSomething("Eat", "Eat", "You have nothing to eat.", Player.eatTime));
}
}
}
}

[Serializable]
internal sealed class ThrowGenerator : GenericGenerator<YieldInstruction>
{
internal Player self;

public ThrowGenerator(Player player)
{
self = player;
}

public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
{
return new Player.ThrowGenerator.ThrowEnumerator(self);
}

[Serializable]
internal sealed class ThrowEnumerator : GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
{
internal YieldInstruction selection;

internal Player self;

private IEnumerator<YieldInstruction> steps;

public ThrowEnumerator(Player player)
{
self = player;
}

public override bool MoveNext()
{
if (steps == null)
{
steps = Run();
}
if (steps.MoveNext())
{
return Yield(2, steps.Current);
}
YieldDefault(1);
return false;
}

private IEnumerator<YieldInstruction> Run()
{
// Lists items that pass ItemCommonlyThrown, with an extra More... button. A null result means none
// qualify, and the command falls straight to ThrowAnything.
selection = WI.DoInventorySelectOneFilteredExtraButton(Player.creature.inventory, "Throw", self.ItemCommonlyThrown, "More...");
if (selection == null)
{
self.ThrowAnything();
yield break;
}
yield return selection;
// A picked item runs its own Throw action. With no pick, answer 1 is read as the More... button.
if (WI.inventorySelectedItem)
{
WI.inventorySelectedItem.DoAction("Throw");
}
else if (WI.messageAnswer == 1)
{
self.ThrowAnything();
}
}
}
}

/// <summary>
/// When a spell is chosen and may be cast, the coroutine ends with WI.messageAnswer as its index in
/// Player.creature.spells. A staff row leaves -1 minus its list position, and every other path
/// leaves a negative value.
/// </summary>
public virtual IEnumerator<YieldInstruction> ChooseSpell(string title, int def, bool includeStaff, bool includeSpecialAttacks) { return new CastGenerator(title, def, includeStaff, includeSpecialAttacks, this).GetEnumerator(); }

[Serializable]
internal sealed class CastGenerator : GenericGenerator<YieldInstruction>
{
internal string title;

internal int def;

internal bool includeStaff;

internal bool includeSpecialAttacks;

internal Player self;

public CastGenerator(string title, int def, bool includeStaff, bool includeSpecialAttacks, Player player)
{
this.title = title;
this.def = def;
this.includeStaff = includeStaff;
this.includeSpecialAttacks = includeSpecialAttacks;
self = player;
}

public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
{
return new Player.CastGenerator.CastEnumerator(title, def, includeStaff, includeSpecialAttacks, self);
}

[Serializable]
internal sealed class CastEnumerator : GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
{
/// <summary>
/// Number of list rows: staff slots, then special attacks, then one prayer row when there is a
/// belief and special attacks are included, then learned spells.
/// </summary>
internal int entryCount;

internal int[] staffSlots;

internal Attack[] specialAttacks;

internal int animalFormLevel;

internal LearnedSpell learnedSpell;

internal ItemType spellType;

internal string[] labels;

internal Texture[] icons;

internal int i;

internal Staff staff;

internal Attack attack;

internal bool canArrange;

internal YieldInstruction listDialog;

internal string[] prayers;

internal Texture[] prayerIcons;

internal string prayerDescription;

internal string[] prayerLines;

internal Attack chosenAttack;

internal float manaCost;

internal EffectFunctions effectFunctions;

internal int staffAnswer;

internal float castChance;

internal bool retry;

internal int savedAnswer;

internal Item spellbook;

internal string title;

internal int def;

internal bool includeStaff;

internal bool includeSpecialAttacks;

internal Player self;

private IEnumerator<YieldInstruction> steps;

public CastEnumerator(string title, int def, bool includeStaff, bool includeSpecialAttacks, Player player)
{
this.title = title;
this.def = def;
this.includeStaff = includeStaff;
this.includeSpecialAttacks = includeSpecialAttacks;
self = player;
}

public override bool MoveNext()
{
if (steps == null)
{
steps = Run();
}
if (steps.MoveNext())
{
return Yield(2, steps.Current);
}
YieldDefault(1);
return false;
}

private IEnumerator<YieldInstruction> Run()
{
entryCount = Player.creature.spells.Length;
// Imbued staves are listed first, and only when includeStaff is set.
staffSlots = (!includeStaff) ? new int[0] : Player.creature.SlotsOfImbuedStaves();
specialAttacks = new Attack[0];
if (includeSpecialAttacks)
{
if (Player.larceny.Value() > 0)
{
// The larceny row's chance comes from Player.LarcenyChance, written onto the shared attack before
// it is listed.
Dungeon.instance.larcenyAttack.effectRate = Player.LarcenyChance();
specialAttacks = (Attack[])RuntimeServices.AddArrays(typeof(Attack), specialAttacks, new Attack[]
{
Dungeon.instance.larcenyAttack
});
}
if (Player.storytelling.Value() > 0)
{
specialAttacks = (Attack[])RuntimeServices.AddArrays(typeof(Attack), specialAttacks, new Attack[]
{
Dungeon.instance.storytellingAttack
});
}
// A negative maximum level from this table, indexed by the animalForms value, means no form row is
// added.
animalFormLevel = Dungeon.animalFormsMaxLevel[(int)Player.animalForms.Value()];
if (animalFormLevel >= 0)
{
// In the original body, the transform row is offered. In another body, the undo row is offered
// only if AnimalFormSelector accepts the current monster type or the table grants polymorph
// control at this level.
if (Player.creature == Player.originalCreature)
{
specialAttacks = (Attack[])RuntimeServices.AddArrays(typeof(Attack), specialAttacks, new Attack[]
{
Dungeon.instance.animalFormAttack
});
}
else if (Player.AnimalFormSelector(Player.creature.monsterType) || Dungeon.animalFormsPolymorphControl[(int)Player.animalForms.Value()])
{
specialAttacks = (Attack[])RuntimeServices.AddArrays(typeof(Attack), specialAttacks, new Attack[]
{
Dungeon.instance.animalUnformAttack
});
}
}
// The creature's own special attacks go after the talent-based ones.
specialAttacks = (Attack[])RuntimeServices.AddArrays(typeof(Attack), specialAttacks, Player.creature.SpecialAttacks());
if (Player.creature.belief != null)
{
entryCount++;
}
}
// Example: 1 staff, 2 special attacks, a belief and 3 spells give 1 + 2 + 1 + 3 = 7 rows.
entryCount += staffSlots.Length + specialAttacks.Length;
if (entryCount > 0)
{
learnedSpell = null;
spellType = null;
// A valid def index skips the list and selects that spell at once; def 2, for example, sets
// messageAnswer to 2.
if (def >= 0 && def < Player.creature.spells.Length)
{
WI.messageAnswer = def;
learnedSpell = Player.creature.spells[def];
spellType = learnedSpell.type;
}
else
{
labels = new string[entryCount];
icons = new Texture[entryCount];
for (i = 0; i < labels.Length; i++)
{
if (i < staffSlots.Length)
{
staff = Player.creature.equipmentSlots[staffSlots[i]] as Staff;
labels[i] = staff.Label(1, false, true);
icons[i] = staff.Icon();
}
else if (i - staffSlots.Length < specialAttacks.Length)
{
attack = specialAttacks[i - staffSlots.Length];
labels[i] = attack.PluralVerb(false);
// Only rates of 1 or less get a chance suffix; 0.35, for example, shows "(35% chance)".
if (attack.effectRate <= 1)
{
labels[i] = labels[i] + ("\n(" + Mathf.FloorToInt(attack.effectRate * 100) + "% chance)");
}
icons[i] = (!attack.icon) ? WI.instance.beastAbilityIcon : attack.icon;
}
else if (includeSpecialAttacks && Player.creature.belief != null && i - staffSlots.Length == specialAttacks.Length)
{
labels[i] = Player.creature.belief.PrayVerb(Player.creature);
icons[i] = Player.creature.belief.PrayIcon(Player.creature);
}
else
{
// Row index minus staves, special attacks and the prayer row gives the spell index. With the
// counts above, row 5 gives 5 - 1 - 2 - 1 = 1.
learnedSpell = Player.creature.spells[i - staffSlots.Length - specialAttacks.Length - ((!(includeSpecialAttacks && Player.creature.belief != null)) ? 0 : 1)];
spellType = learnedSpell.type;
labels[i] = self.SpellLabel(learnedSpell);
icons[i] = spellType.Icon();
}
}
// Arrange is offered only when there are more than four spells.
canArrange = Player.creature.spells.Length > 4;
listDialog = WI.DoList(labels, icons, title, string.Empty, (!canArrange) ? new string[]
{
"Cancel",
"Read..."
} : new string[]
{
"Cancel",
"Arrange...",
"Read..."
});
// When staves are listed, WI.doubleDownInput is set to the cast-spell input one frame after the
// list opens.
if (staffSlots.Length > 0)
{
yield return null;
WI.doubleDownInput = WI.input.castSpell;
}
yield return listDialog;
// Negative answers are buttons. The code reads button k as -1-k, so Cancel is -1, the second
// button -2 and the third -3.
if (WI.messageAnswer < 0)
{
if (canArrange)
{
// With Arrange present, adding one maps Arrange from -2 to -1 and Read from -3 to -2, so the Read
// check below works in both layouts.
WI.messageAnswer++;
if (WI.messageAnswer == -1)
{
yield return null;
self.StartCoroutine_Auto(self.ArrangeSpells());
}
}
if (WI.messageAnswer == -2)
{
yield return self.StartCoroutine_Auto(self.ReadSomething());
}
// -99 marks that a button, not a row, was chosen.
WI.messageAnswer = -99;
yield break;
}
if (WI.messageAnswer < staffSlots.Length)
{
staff = Player.creature.equipmentSlots[staffSlots[WI.messageAnswer]] as Staff;
// Computed before the staff's Cast action runs and restored after it, so that action cannot change
// the reported value. Row 1, for example, reports -2.
staffAnswer = -1 - WI.messageAnswer;
staff.DoAction("Cast");
WI.messageAnswer = staffAnswer;
yield break;
}
// From here, the answer counts from the first special attack.
WI.messageAnswer -= staffSlots.Length;
// Rows past the special attacks and the prayer row are spells. With 2 special attacks and a prayer
// row, answer 5 becomes spell 5 - 3 = 2.
if (WI.messageAnswer >= specialAttacks.Length + ((!(includeSpecialAttacks && Player.creature.belief != null)) ? 0 : 1))
{
WI.messageAnswer -= specialAttacks.Length + ((!(includeSpecialAttacks && Player.creature.belief != null)) ? 0 : 1);
learnedSpell = Player.creature.spells[WI.messageAnswer];
spellType = learnedSpell.type;
}
else if (includeSpecialAttacks && Player.creature.belief != null && WI.messageAnswer == specialAttacks.Length)
{
prayers = Player.creature.belief.Prayers(Player.creature);
prayerIcons = null;
prayerDescription = Player.creature.belief.Description(Player.creature);
// A single prayer gets a two-button dialog. Its first line becomes the button, and any further
// lines are appended to the description.
if (prayers.Length == 1)
{
prayerLines = prayers[0].Split("\n"[0]);
if (prayerLines.Length > 1)
{
prayerDescription = prayerDescription + ("\n\n" + WI.Sentencify(string.Join("\n", prayerLines, 1, prayerLines.Length - 1)));
}
yield return WI.DoModalDialog(Player.creature.belief.PrayVerb(Player.creature), prayerDescription, new string[]
{
"Cancel",
prayerLines[0]
});
// Shifts the answer so the prayer button (1) becomes prayer index 0 and Cancel (0) becomes -1.
WI.messageAnswer--;
}
else
{
yield return WI.DoList(prayers, prayerIcons, Player.creature.belief.PrayVerb(Player.creature), prayerDescription, new string[]
{
"Cancel"
});
}
// A non-negative answer indexes prayers in both the single-prayer and list cases.
if (WI.messageAnswer >= 0)
{
Player.creature.belief.DoPrayer(Player.creature, prayers[WI.messageAnswer]);
}
WI.messageAnswer = -1;
yield break;
}
else
{
chosenAttack = specialAttacks[WI.messageAnswer];
manaCost = chosenAttack.manaCost;
// A cost of zero is treated as 5. Mana must exceed the cost strictly, so 5 mana cannot pay a cost
// of 5.
if (manaCost == 0)
{
manaCost = 5;
}
if (Player.creature.mana > manaCost)
{
effectFunctions = chosenAttack.effect.GetComponent<EffectFunctions>();
// Self-cast effects fire at once. Anything else, including an effect without EffectFunctions, asks
// for a target first.
if (effectFunctions && effectFunctions.CastStyle() == CastSty.Self)
{
Player.creature.mana = Player.creature.mana - manaCost;
Player.manaSpentTotal += manaCost;
// Succeeds when the roll is at most effectRate: with a rate of 0.6, a roll of 0.6 succeeds and
// 0.61 does not. Mana and time are spent either way.
if (!(Player.creature.rnd.NextSingle() > chosenAttack.effectRate))
{
new EffectInput(Player.creature).Activate(chosenAttack.effect);
}
else
{
Player.QuickNothingHappens();
}
Player.creature.UseTime(chosenAttack.duration);
}
else
{
yield return WI.DoModalChooseTarget("Special Ability", "Choose a target.", chosenAttack.PluralVerb(false), chosenAttack.range);
// Mana and time are spent only when the target is confirmed with answer 1; a cancel spends
// nothing.
if (WI.messageAnswer == 1)
{
Player.freezeCamera = false;
Player.creature.mana = Player.creature.mana - manaCost;
Player.manaSpentTotal += manaCost;
if (!(Player.creature.rnd.NextSingle() > chosenAttack.effectRate))
{
WI.chosenTarget.BeAttacked(chosenAttack, Player.creature, null, null);
}
else
{
Player.QuickNothingHappens();
}
Player.creature.UseTime(chosenAttack.duration);
WI.messageAnswer = -1;
}
else
{
Debug.Log("Cancelled");
}
}
}
else
{
WI.DoQuickMessage("You don't have enough mana to " + chosenAttack.PluralVerb(false));
}
WI.messageAnswer = -1;
yield break;
}
}
if (spellType == null)
{
yield break;
}
manaCost = spellType.ManaRequired();
// Spells need mana of at least their cost, unlike special attacks, which need more than it.
if (!(Player.creature.mana >= manaCost))
{
WI.DoQuickMessage("You do not have enough mana to cast that spell.");
WI.messageAnswer = -1;
yield break;
}
// A spell whose forgetTime the creature's clock has reached cannot be cast.
if (learnedSpell.forgetTime <= Player.creature.time)
{
yield return WI.DoModalMessage(spellType.identifiedName, "You don't remember that spell anymore.");
WI.messageAnswer = -1;
yield break;
}
castChance = Player.SkillCastChance(spellType);
// A zero cast chance blocks casting. Confusion is named as the reason when it is on; otherwise
// lack of skill is.
if (castChance == 0)
{
if (Player.creature.confusion.On())
{
WI.DoQuickMessage("You are too confused to cast that.");
}
else
{
WI.DoQuickMessage("You do not have sufficient skill with " + Player.SkillLabel(spellType) + " to cast that.");
}
WI.messageAnswer = -1;
yield break;
}
retry = true;
while (retry)
{
// A roll at or below castChance succeeds and ends the coroutine with the spell index still in
// messageAnswer.
if (!(Player.creature.rnd.NextDouble() > castChance))
{
yield break;
}
// Each failed attempt costs half the spell's attack duration and half its mana, for example 4 of a
// cost of 8.
Player.creature.UseTime(spellType.weaponAttack.duration * 0.5f);
Player.creature.mana = Player.creature.mana - manaCost * 0.5f;
Player.manaSpentTotal += manaCost * 0.5f;
// A retry is offered only if the full cost is still affordable and the screen is free. Try Again
// restores the saved spell index; anything else sets -1.
if (Player.creature.mana >= manaCost && !WI.ScreenBusy())
{
savedAnswer = WI.messageAnswer;
yield return WI.DoModalDialog(spellType.identifiedName, "You fail to cast the spell correctly.", new string[]
{
"Cancel",
"Try Again"
});
retry = WI.messageAnswer == 1;
WI.messageAnswer = (!retry) ? -1 : savedAnswer;
}
else
{
WI.DoQuickMessage("You fail to cast the spell correctly.");
retry = false;
WI.messageAnswer = -1;
}
}
}
else
{
// With no spells at all, a carried spellbook adds a Read... button that starts the read command.
spellbook = Player.creature.inventory.FindFirst(ItemCategory.Spellbook);
if (spellbook)
{
yield return WI.DoModalDialog("Spells", "You know no spells.", new string[]
{
"Cancel",
"Read..."
});
if (WI.messageAnswer == 1)
{
yield return self.StartCoroutine_Auto(self.ReadSomething());
}
}
else
{
yield return WI.DoModalMessage("Spells", "You know no spells.");
}
WI.messageAnswer = -1;
}
}
}
}

[Serializable]
internal sealed class StealGenerator : GenericGenerator<YieldInstruction>
{
internal Creature target;

internal Player self;

public StealGenerator(Creature target, Player player)
{
this.target = target;
self = player;
}

public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
{
return new Player.StealGenerator.StealEnumerator(target, self);
}

[Serializable]
internal sealed class StealEnumerator : GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
{
internal YieldInstruction selection;

internal Creature target;

internal Player self;

private IEnumerator<YieldInstruction> steps;

public StealEnumerator(Creature target, Player player)
{
this.target = target;
self = player;
}

public override bool MoveNext()
{
if (steps == null)
{
steps = Run();
}
if (steps.MoveNext())
{
return Yield(2, steps.Current);
}
YieldDefault(1);
return false;
}

private IEnumerator<YieldInstruction> Run()
{
// Waits one frame before opening the target's inventory.
yield return null;
// Only items passing CanSteal are listed. A null result means none do, and the failed attempt
// still wakes and angers the target one time in four.
selection = WI.DoInventorySelectOneFiltered(target.inventory, "Steal", self.CanSteal);
if (selection == null)
{
WI.DoQuickMessage(target.LabelThe() + " has nothing you can steal.");
if (Player.creature.rnd.Next(4) == 0)
{
target.Wake();
target.GetAngry();
target.alert.Set(true);
}
yield break;
}
yield return selection;
if (WI.inventorySelectedItem)
{
// An equipped cursed item cannot be taken, and its curse status becomes known. Any other pick
// moves into the player's inventory.
if (WI.inventorySelectedItem.equipped && WI.inventorySelectedItem.buc == BUC.Cursed)
{
WI.DoQuickMessage(WI.inventorySelectedItem.LabelYour() + " is cursed and won't come free!");
WI.inventorySelectedItem.bucKnown = true;
}
else
{
Player.creature.AddToInventory(WI.inventorySelectedItem);
}
// Taking an equipped item always alerts the target, even when a curse stopped the theft; otherwise
// the chance is one in four. An unnoticed theft is reported only when the target is not paralysed.
if (WI.inventorySelectedItem.equipped || Player.creature.rnd.Next(4) == 0)
{
target.Wake();
target.GetAngry();
target.alert.Set(true);
}
else if (target.paralysis.Off())
{
WI.DoQuickMessage(target.LabelThe() + " remains blissfully unaware.");
}
}
}
}
}

}
