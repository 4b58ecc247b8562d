/*
 * All pickers go through InventoryDialog, which opens the Inventory dialog, resets the static
 * state that PopupInventory reads, fills the starting flags and returns WaitForClose.
 * PopupInventory then redraws from that state every GUI frame. It ends through EndInventory, which
 * sets messageAnswer, may clear the picks, plays a sound and starts EndMode. Wrappers that need
 * filter arguments or action callbacks must set them after InventoryDialog returns, because it
 * clears them. The state is static, so opening a second picker overwrites the first one's state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The inventory pickers. Each fills inventory.flags (the count picked per slot, in the order of
/// items) and returns what the caller yields on, or null when no item passes the filter. Cancelling
/// leaves flags null; a single pick also sets inventorySelectedItem. messageAnswer is 1 for the
/// confirm or extra button and 0 for cancel.
/// </summary>
public partial class WI : MonoBehaviour {
	/// <summary>
	/// Prices are added to labels only when inventoryShop is set and this mode is neither None nor
	/// NoShopKeeper. InventoryDialog resets it to None.
	/// </summary>
	[NonSerialized]
	public static ShopMode inventoryShopMode = ShopMode.None;

	[NonSerialized]
	public static bool fastInventoryView = false;

	private static YieldInstruction InventoryDialog(Inventory inv, string title, string button, SelectionType selection, Func<Item,bool> filter, Func<Item,bool> initially, bool allowNotAny) {
		var any = false;
		// If no item passes the filter, nothing is opened and null is returned.
		foreach (var item in inv.items) if (filter == null || filter(item)) any = true;
		if (!any) return null;
		// The cancel slot is null when the dialog must not be cancelled.
		OpenDialog(UIMode.Inventory, title, null, new[] { allowNotAny ? "Cancel" : null, button });
		inventory = inv;
		inventoryTitle = title;
		inventoryButton = button;
		inventoryCancelButton = allowNotAny ? "Cancel" : null;
		inventorySelectionType = selection;
		inventoryFilter = filter;
		inventoryFilterArgs = null;
		inventoryAllowNotAny = allowNotAny;
		inventorySelectedItem = null;
		inventoryCallBackGetActions = null;
		inventoryCallBackDoAction = null;
		inventoryShop = null;
		inventoryShopMode = ShopMode.None;
		// Clearing the cache makes PopupInventory build labels for this inventory on its first
		// frame.
		inventoryLabelCache = null;
		menuActions = null;
		if (instance) instance.menuActionItem = null;
		// A fresh array, so picks from an earlier dialog never carry over. Only items passing both
		// the filter and initially start picked, at their full count.
		inv.flags = new int[inv.items.Length];
		for (var i = 0; i < inv.items.Length; i++)
			if (initially != null && (filter == null || filter(inv.items[i])) && initially(inv.items[i])) inv.flags[i] = inv.items[i].count;
		popupScroll.ScrollToTop();
		return WaitForClose();
	}

	/// <summary>
	/// The closure keeps args, so the two-argument filters fit the one-argument slot.
	/// </summary>
	private static Func<Item,bool> Filter(Func<Item, string[], bool> filter, string[] args) {
		return item => filter(item, args);
	}

	public static YieldInstruction DoInventorySelectOne(Inventory inv, string title) {
		return InventoryDialog(inv, title, null, SelectionType.Single, null, null, true);
	}

	public static YieldInstruction DoInventorySelectOneFiltered(Inventory inv, string title, Func<Item, bool> filter) {
		return InventoryDialog(inv, title, null, SelectionType.Single, filter, null, true);
	}

	/// <summary>
	/// A single pick that cannot be cancelled.
	/// </summary>
	public static YieldInstruction DoInventorySelectAlwaysOneFiltered(Inventory inv, string title, Func<Item, bool> filter) {
		return InventoryDialog(inv, title, null, SelectionType.Single, filter, null, false);
	}

	/// <summary>
	/// A single pick with one more button: pressing it picks nothing and answers 1.
	/// </summary>
	public static YieldInstruction DoInventorySelectOneFilteredExtraButton(Inventory inv, string title, Func<Item, bool> filter, string extraButton) {
		return InventoryDialog(inv, title, extraButton, SelectionType.Single, filter, null, true);
	}

	/// <summary>
	/// A single pick among the items that have one of the actions; each item also offers a menu of
	/// its other actions, and running one of those through doAction picks nothing.
	/// </summary>
	public static YieldInstruction DoInventorySelectOneFilteredOptionalMenu(Inventory inv, string title, Func<Item, string[], bool> filter, string[] actions, Func<Item, string, bool> doAction) {
		var wait = InventoryDialog(inv, title, null, SelectionType.Single, Filter(filter, actions), null, true);
		inventoryFilterArgs = actions;
		inventoryCallBackGetActions = item => item.GetValidInventoryActions(true);
		// The index is the menu button PopupInventory drew, so menuActions[index] is the chosen
		// action's name for the item whose menu is open.
		inventoryCallBackDoAction = (c, index, items) => doAction(items[0], menuActions[index]);
		return wait;
	}

	public static YieldInstruction DoInventorySelectMultiple(Inventory inv, string title, string button) {
		return InventoryDialog(inv, title, button, SelectionType.Multiple, null, null, true);
	}

	public static YieldInstruction DoInventorySelectMultipleFiltered(Inventory inv, string title, string button, Func<Item, bool> filter) {
		return InventoryDialog(inv, title, button, SelectionType.Multiple, filter, null, true);
	}

	public static YieldInstruction DoInventorySelectMultipleFiltered(Inventory inv, string title, string button, Func<Item, string[], bool> filter, string[] args = null) {
		var wait = InventoryDialog(inv, title, button, SelectionType.Multiple, Filter(filter, args), null, true);
		inventoryFilterArgs = args;
		return wait;
	}

	/// <summary>
	/// A multiple pick that starts with the items passing initially already picked.
	/// </summary>
	public static YieldInstruction DoInventorySelectMultipleFilteredInitialized(Inventory inv, string title, string button, Func<Item, bool> filter, Func<Item, bool> initially) {
		return InventoryDialog(inv, title, button, SelectionType.Multiple, filter, initially, true);
	}

	/// <summary>
	/// A multiple pick with every item picked to begin with.
	/// </summary>
	public static YieldInstruction DoInventorySelectAll(Inventory inv, string title, string button) {
		// Every item starts fully picked, because no filter is set.
		return InventoryDialog(inv, title, button, SelectionType.Multiple, null, item => true, true);
	}

	/// <summary>
	/// Shows the items without picking any.
	/// </summary>
	public static YieldInstruction DoInventoryNoSelection(Inventory inv, string title) {
		// There is no cancel button, and the back key ends with answer 0 but keeps the flags.
		return InventoryDialog(inv, title, "OK", SelectionType.None, null, null, false);
	}

	/// <summary>
	/// InventoryDialog does not reset this, so the buttons stay for later dialogs until set again.
	/// </summary>
	public static void SetInventoryButtons(SpecialButtons buttons) {
		inventorySpecialButtons = buttons;
	}

	/// <summary>
	/// Filter for pickers that offer every item.
	/// </summary>
	public static bool AnyItem(Item item) {
		// Relies on Item's conversion to bool, so a null item is left out.
		return item;
	}

	/// <summary>
	/// Filter for the items that no shop owns.
	/// </summary>
	public static bool AnyItemNonShop(Item item) {
		return item && !item.shopOwner;
	}

	private static void EndInventory(int answer, bool keepFlags) {
		messageAnswer = answer;
		// Cancelling and an action run from a menu pass false, so callers see null flags. A single
		// pick passes true.
		if (!keepFlags) {
			inventory.flags = null;
			inventorySelectedItem = null;
		}
		(answer == 0 ? Sound.UIcancel : Sound.UIconfirm).PlayUI();
		// The mode is left through a coroutine, so the dialog can still be drawn for the rest of
		// this frame.
		instance.StartCoroutine(instance.EndMode());
	}

	private string InventoryLabel(int i) {
		var item = inventory.items[i];
		var label = Capitalize(item.LabelA()) + (item.equipped ? " (in use)" : string.Empty);
		// A shop price is shown only in modes that have a shopkeeper.
		if (inventoryShop && inventoryShopMode != ShopMode.None && inventoryShopMode != ShopMode.NoShopKeeper) label += ", " + inventoryShop.Price(item) + " gold";
		return label;
	}

	/// <summary>
	/// The inventory screen opened by the pickers, drawn by OnGUI in the Inventory mode.
	/// </summary>
	private void PopupInventory(Flickable sv) {
		var items = inventory.items;
		// If the item count changed while open, the picks are dropped and restarted at zero.
		if (inventory.flags == null || inventory.flags.Length != items.Length) inventory.flags = new int[items.Length];
		// Labels are built once per dialog, or again when the item count changes, not on every
		// frame.
		if (inventoryLabelCache == null || inventoryLabelCache.Length != items.Length) {
			inventoryLabelCache = new string[items.Length];
			for (var i = 0; i < items.Length; i++) inventoryLabelCache[i] = InventoryLabel(i);
		}
		// Rows are drawn in sorted order, but flags and labels stay indexed by each item's place
		// in items.
		var order = new int[items.Length];
		for (var i = 0; i < order.Length; i++) order[i] = i;
		if (inventorySort != null) Array.Sort(order, (a, b) => inventorySort(items[a], items[b]));

		BeginPopup(inventoryTitle, mobile ? popupAreaMobileInventory : popupArea);
		if (inventoryShop && inventoryShopMode != ShopMode.None) GUILayout.Label(Util.Uncamel(inventoryShopMode.ToString()), labelCenterStyle);
		if (inventorySpecialButtons != 0) {
			GUILayout.BeginHorizontal();
			// If any offered item is unticked, all offered items are set to their full counts.
			// Otherwise all are cleared. For example, with flags {2, 0}, pressing it gives the
			// full counts, and pressing again gives {0, 0}.
			if ((inventorySpecialButtons & SpecialButtons.ToggleAll) != 0 && input.Button("All / None", inventorySpecialButtonStyle)) {
				var all = false;
				for (var i = 0; i < items.Length; i++) if (Offered(items[i]) && inventory.flags[i] == 0) all = true;
				for (var i = 0; i < items.Length; i++) if (Offered(items[i])) inventory.flags[i] = all ? items[i].count : 0;
			}
			// The toggle only acts when its state differs from whether a sort is set. Turning it
			// on sorts heaviest first. InventoryDialog does not reset inventorySort, so the choice
			// carries over to later dialogs.
			if ((inventorySpecialButtons & SpecialButtons.WeightSort) != 0 && input.Toggle(inventorySort != null, "By weight", inventorySpecialButtonStyle) != (inventorySort != null))
				inventorySort = inventorySort == null ? (Comparison<Item>)((a, b) => b.Weight().CompareTo(a.Weight())) : null;
			if ((inventorySpecialButtons & SpecialButtons.EquipSets) != 0)
				for (var s = 0; s < 3; s++) if (input.Toggle(Player.instance.proposedEquipSet == s, "Set " + (s + 1), inventorySpecialButtonStyle) && Player.instance.proposedEquipSet != s) {
					// Picking a set ticks its items, so that OK wears it.
					Player.instance.proposedEquipSet = s;
					var set = Player.instance.equipSets[s].items;
					// An empty set leaves the current picks unchanged.
					if (set.Length > 0) for (var i = 0; i < items.Length; i++) if (Offered(items[i])) inventory.flags[i] = Array.IndexOf(set, items[i]) >= 0 ? items[i].count : 0;
				}
			GUILayout.EndHorizontal();
		}
		sv.Begin();
		foreach (var i in order) {
			var item = items[i];
			if (!Offered(item)) continue;
			var content = new GUIContent(inventoryLabelCache[i], item.Icon());
			GUILayout.BeginHorizontal();
			if (inventorySelectionType == SelectionType.None) GUILayout.Label(content, itemMenuNoSelectStyle);
			else if (inventorySelectionType == SelectionType.Single) {
				// Picking keeps the flags, so the caller gets both inventorySelectedItem and the
				// item's full count in flags.
				if (input.Button(content, menuActionItem == item ? itemMenuButtonCurrentStyle : itemMenuButtonStyle)) {
					inventorySelectedItem = item;
					inventory.flags[i] = item.count;
					EndInventory(1, true);
				}
				if (inventoryCallBackGetActions != null && input.Button("...", toolButtonStyle)) {
					// Pressing "..." on the same item again closes its menu.
					menuActionItem = menuActionItem == item ? null : item;
					menuActions = menuActionItem ? inventoryCallBackGetActions(item) : null;
				}
			} else {
				var on = input.Toggle(inventory.flags[i] > 0, content.text, itemMenuToggleStyle);
				// Ticking picks the whole stack and unticking clears it. With count 5, a tick
				// gives 5/5. The minus and plus buttons then move the pick within 1..5, disabled
				// at each end.
				if (on != inventory.flags[i] > 0) inventory.flags[i] = on ? item.count : 0;
				if (on && item.count > 1) {
					GUI.enabled = inventory.flags[i] > 1;
					if (input.Button(minusIcon ? new GUIContent(minusIcon) : new GUIContent("-"), toolButtonStyle)) inventory.flags[i]--;
					GUI.enabled = inventory.flags[i] < item.count;
					if (input.Button(plusIcon ? new GUIContent(plusIcon) : new GUIContent("+"), toolButtonStyle)) inventory.flags[i]++;
					GUI.enabled = true;
					GUILayout.Label(inventory.flags[i] + "/" + item.count, labelSmallRightStyle);
				}
			}
			GUILayout.EndHorizontal();
			if (menuActionItem == item && menuActions != null) {
				GUILayout.BeginHorizontal();
				for (var a = 0; a < menuActions.Length; a++) if (input.Button(menuActions[a], itemMenuButtonDuringActionPopupStyle)) {
					inventoryCallBackDoAction(Player.creature, a, new[] { item });
					// After an action runs, the dialog ends as a cancel, so nothing counts as
					// picked.
					EndInventory(0, false);
				}
				GUILayout.EndHorizontal();
			}
		}
		sv.End();
		GUILayout.BeginHorizontal();
		// Cancel, by button or back key, is offered only when allowed. Without it, only the
		// no-selection view lets the back key close the dialog, answering 0 but keeping the flags.
		if (inventoryAllowNotAny && (input.Button(ButtonGUIContent(input.back, inventoryCancelButton), "UnspacedButton") || input.back.UpEvent())) EndInventory(0, false);
		else if (inventorySelectionType == SelectionType.None && input.back.UpEvent()) EndInventory(0, true);
		// For a single pick this is the extra button, which clears the picks so that it answers 1
		// with nothing chosen. Multiple pickers keep their ticked counts.
		if (!string.IsNullOrEmpty(inventoryButton) && input.Button(inventoryButton, "UnspacedButton")) EndInventory(1, inventorySelectionType != SelectionType.Single);
		GUILayout.EndHorizontal();
		EndPopup();
	}

	/// <summary>
	/// The filter set by InventoryDialog decides which rows are drawn and which ones All/None and
	/// equip sets change.
	/// </summary>
	private static bool Offered(Item item) {
		return inventoryFilter == null || inventoryFilter(item);
	}
}
