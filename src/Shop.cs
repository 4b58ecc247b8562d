using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A shop counter. Its stock is the items lying in the room with shopOwner set to it. The keeper
/// sells them to the player (SellFlagged), buys from the player (BuyFlagged) and sells services.
/// storeCredit is what the shop owes the player; negative means the player owes the shop.
/// </summary>
public class Shop : SpecialWalls
{
	[Serializable]
	public class Service
	{
		public string label;
		public int price;
		public GameObject effect;
	}

	public string shopKeeperCreature;
	public string abandonedShopCommand;
	/// <summary>Dice for how many items are stocked; "0" or empty stocks none.</summary>
	public string sellCountDice = "2d4";
	public string description;
	public bool isSecure;
	public ShopBuyType buy = ShopBuyType.SameTypes;
	public Service[] services = new Service[0];
	/// <summary>Base price of one item of each ItemCategory, before enchantment and margin.</summary>
	public int[] categoryPrice = new[] { 1, 100, 50, 60, 150, 150, 150, 150, 20, 40, 20, 20, 80, 30, 30, 40, 20, 30, 5, 15, 50 };
	[NonSerialized] public Creature shopKeeper;
	[NonSerialized] public int storeCredit;
	[NonSerialized] public CustomerStatus customerStatus;

	public override IEnumerator Interact()
	{
		return new Player.OnActionAsShopKeepWallGenerator(this, Player.instance).GetEnumerator();
	}

	public virtual bool ShopKeeperAlive() { return shopKeeper && shopKeeper.IsAlive(); }
	public virtual bool ShopKeeperPresent() { return ShopKeeperAlive() && shopKeeper.CurrentRoom() == room; }

	static int Commerce() { return (int)Player.talents[(int)Talent.Commerce].Value(); }

	int UnitValue(Item it)
	{
		int c = (int)it.type.category;
		return (c < categoryPrice.Length ? categoryPrice[c] : 10) * (1 + Mathf.Max(0, (int)it.enchantment));
	}

	/// <summary>What n of the item cost here: value plus a margin of 50%, less with Commerce.</summary>
	int PriceFor(Item it, int n)
	{
		float margin = 1 + 0.5f * Dungeon.commerceMarginMultiplier[Commerce()];
		if (customerStatus == CustomerStatus.Bad) margin *= 1.5f;
		return Mathf.CeilToInt(UnitValue(it) * n * margin);
	}

	public virtual int Price(Item it) { return PriceFor(it, it.count); }

	public virtual bool OwnsItem(Item it) { return it.shopOwner == this; }
	public virtual bool NotOwnsItem(Item it) { return !OwnsItem(it); }

	/// <summary>The shop takes its own unpaid goods back, and buys what its buy type allows.</summary>
	public virtual bool WillBuy(Item it)
	{
		if (OwnsItem(it)) return true;
		if (buy == ShopBuyType.Nothing || it.type.category == ItemCategory.Coin) return false;
		if (buy == ShopBuyType.Anything) return true;
		foreach (ShopItemPlace p in GetComponentsInChildren<ShopItemPlace>(true))
			if (Array.IndexOf(p.categories, it.type.category) >= 0) return true;
		foreach (Item s in GetInventory().items) if (s.type.category == it.type.category) return true;
		return false;
	}

	public virtual Inventory GetInventory()
	{
		return Inventory.FilteredInRange(room.Center(), room.width / 2 + 1, OwnsItem);
	}

	/// <summary>The player buys the flagged part of the stock, paying with store credit first.</summary>
	public virtual void SellFlagged(Inventory stock)
	{
		Inventory purse = Player.creature.inventory;
		for (int i = 0; i < stock.items.Length; i++)
		{
			int n = stock.flags[i];
			if (n <= 0) continue;
			Item it = stock.items[i];
			int price = PriceFor(it, n);
			if (Mathf.Max(0, storeCredit) + purse.TotalCoins() < price)
			{
				WI.DoQuickMessage("You cannot afford " + it.LabelThe(n) + ".");
				continue;
			}
			int fromCredit = Mathf.Min(Mathf.Max(0, storeCredit), price);
			storeCredit -= fromCredit;
			purse.RemoveCoins(price - fromCredit);
			if (ShopKeeperAlive()) shopKeeper.inventory.AddCoins(price - fromCredit);
			Item bought = n < it.count ? it.Unmerge(n) : it;
			bought.shopOwner = null;
			Player.creature.AddToInventory(bought);
			WI.DoQuickMessage("You buy " + bought.LabelThe(n) + " for " + price + " gold.");
			if (customerStatus != CustomerStatus.Bad) customerStatus = CustomerStatus.Good;
		}
	}

	/// <summary>
	/// The shop takes the player's flagged items: its own unpaid goods back for nothing, others
	/// for half their value, paid from the keeper's purse or else as store credit.
	/// </summary>
	public virtual void BuyFlagged()
	{
		Inventory inv = Player.creature.inventory;
		Item[] items = (Item[])inv.items.Clone();
		int[] flags = (int[])inv.flags.Clone();
		for (int i = 0; i < items.Length; i++)
		{
			int n = flags[i];
			if (n <= 0 || !items[i]) continue;
			bool returned = OwnsItem(items[i]);
			int value = returned ? 0 : PriceFor(items[i], n) / 3;
			string label = items[i].LabelThe(n);
			foreach (Item m in inv.Remove(items[i], n))
			{
				m.shopOwner = this;
				m.DropNear(FrontPosition(), room.rnd);
			}
			if (returned)
			{
				WI.DoQuickMessage("You put back " + label + ".");
				continue;
			}
			if (ShopKeeperAlive() && shopKeeper.inventory.TotalCoins() >= value)
			{
				shopKeeper.inventory.RemoveCoins(value);
				inv.AddCoins(value);
				WI.DoQuickMessage("You sell " + label + " for " + value + " gold.");
			}
			else
			{
				storeCredit += value;
				WI.DoQuickMessage("You get " + value + " gold of store credit for " + label + ".");
			}
		}
	}

	/// <summary>Lists the services with their prices (cheaper with Commerce) and runs the chosen one on the player.</summary>
	public virtual IEnumerator DoServices()
	{
		var lines = new string[services.Length];
		var prices = new int[services.Length];
		for (int i = 0; i < services.Length; i++)
		{
			prices[i] = Mathf.CeilToInt(services[i].price * Dungeon.commerceServicePriceMultiplier[Commerce()]);
			lines[i] = services[i].label + " (" + prices[i] + " gold)";
		}
		yield return WI.DoList(lines, null, Label(), "What can I do for you?");
		int a = WI.messageAnswer;
		if (a < 0 || a >= services.Length) yield break;
		Inventory purse = Player.creature.inventory;
		if (purse.TotalCoins() < prices[a])
		{
			WI.DoQuickMessage("\"You cannot afford that.\"");
			yield break;
		}
		purse.RemoveCoins(prices[a]);
		if (ShopKeeperAlive()) shopKeeper.inventory.AddCoins(prices[a]);
		Player.didInteract = true;
		if (services[a].effect) new EffectInput(Player.creature).ActivateOnce(services[a].effect);
		Player.creature.UseTime(1);
	}

	/// <summary>
	/// Goods taken from the shop's containers: their price is charged against store credit, the
	/// player becomes a bad customer and, when seen, the keeper turns hostile.
	/// </summary>
	public virtual void Steal(Container[] containers, bool seen)
	{
		int value = 0;
		foreach (Container c in containers)
		{
			foreach (Item it in c.inventory.items)
				if (it)
				{
					value += Price(it);
					it.shopOwner = null;
				}
			c.shopOwner = null;
		}
		storeCredit -= value;
		customerStatus = CustomerStatus.Bad;
		if (seen && ShopKeeperAlive())
		{
			WI.DoQuickMessage(shopKeeper.LabelThe() + " shouts \"Thief!\"");
			shopKeeper.GetAngry();
		}
	}

	/// <summary>Brings the keeper to the counter and lays out the stock on the shop's item places.</summary>
	public override void Populate()
	{
		RandomStream r = room.rnd;
		if (!string.IsNullOrEmpty(shopKeeperCreature))
		{
			shopKeeper = Dungeon.instance.GenerateCreature(FrontPosition(), Dungeon.MonsterTypeNamed(shopKeeperCreature), r, false, true, false, null, room.width / 2);
			if (shopKeeper) shopKeeper.peace.Set(true);
		}
		ShopItemPlace[] places = GetComponentsInChildren<ShopItemPlace>(true);
		int n = sellCountDice == "0" || string.IsNullOrEmpty(sellCountDice) ? 0 : r.Dice(sellCountDice);
		for (int i = 0; i < n; i++)
		{
			ShopItemPlace place = places.Length > 0 ? places[i % places.Length] : null;
			ItemType type = StockType(place, r);
			if (type == null) continue;
			Vector3 pos = place ? place.transform.position : FrontPosition() + new Vector3(r.NextSingle(-1, 1) * Width() / 2, 0.3f, 0);
			Item it = type.Generate(pos, Quaternion.identity, room);
			if (!it) continue;
			it.shopOwner = this;
			if (place) place.lastItemPlaced = it;
		}
		foreach (ShopItemPlace p in places)
			if (p.deleteParentIfUnused && !p.lastItemPlaced && p.transform.parent) Destroy(p.transform.parent.gameObject);
	}

	/// <summary>A place's named types, else any ordinary type of its categories.</summary>
	ItemType StockType(ShopItemPlace place, RandomStream r)
	{
		if (place && place.itemTypes == null)
		{
			var named = new List<ItemType>();
			if (place.itemTypeNames != null)
				foreach (string s in place.itemTypeNames) { ItemType t = Dungeon.ItemTypeOnlyNamed(s); if (t != null) named.Add(t); }
			place.itemTypes = named.ToArray();
		}
		if (place && place.itemTypes.Length > 0) return r.Next(place.itemTypes);
		var ok = new List<ItemType>();
		foreach (ItemType t in Dungeon.instance.itemTypes)
			if (!t.unique && !t.notImplemented && !t.identifiedName.StartsWith("-") && t.category != ItemCategory.Coin
				&& (!place || Array.IndexOf(place.categories, t.category) >= 0)) ok.Add(t);
		return ok.Count > 0 ? ok[r.Next(ok.Count)] : null;
	}

	public override void SerializeTo(TextTree t)
	{
		base.SerializeTo(t);
		t.Add("credit", storeCredit);
		t.Add("customer", (int)customerStatus);
		t.Add("keeper", shopKeeper);
	}

	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		storeCredit = t.GetInt("credit", 0);
		customerStatus = (CustomerStatus)t.GetInt("customer", 0);
	}

	public override void DeserializeLate(TextTree t)
	{
		shopKeeper = t.GetCreature("keeper");
	}
}
