using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One player of a shared game, on an instance of WI.playerInfoPrefab, which carries a
/// NetworkView. The local player's copy reads Player.creature; a peer's copy holds what its owner
/// last sent. A message goes as an RPC through the sender's view to the owner of the target and
/// runs on the sender's copy there; sent to the local player itself, it acts on the local player.
/// Items travel as their TextTree, and the receiver makes copies, as Item.Unmerge does.
/// </summary>
public class PlayerInfo : MonoBehaviour
{
	[NonSerialized]
	public static PlayerInfo[] all = new PlayerInfo[0];

	/// <summary>
	/// The local player has confirmed the trade and waits for the friend; reset when either offer
	/// changes or the trade stops.
	/// </summary>
	[NonSerialized]
	public static bool confirmingTrade;

	/// <summary>
	/// Name and score tree of each friend whose game ended. They are kept in the save, so the final
	/// score list still shows friends who have left.
	/// </summary>
	[NonSerialized]
	private static List<string[]> finished = new List<string[]>();

	/// <summary>
	/// Trading and feeding reach this far, in world units.
	/// </summary>
	public float tradeRange = 4;

	public string playerName;

	/// <summary>
	/// What this player offers the local player, as copies made on arrival.
	/// </summary>
	public ItemToSend[] tradeReceiveItems = new ItemToSend[0];

	private PlayerInfo tradingWith;
	private Vector3 position;
	private bool dying;
	private bool dead;
	private float nextStateTime;

	/// <summary>
	/// Makes the local player's PlayerInfo for a new or loaded game.
	/// </summary>
	public static void Init()
	{
		finished.Clear();
		confirmingTrade = false;
		if (WI.instance.networkPlayerInfo)
			return;
		var local = ((GameObject)Instantiate(WI.instance.playerInfoPrefab)).GetComponent<PlayerInfo>();
		local.playerName = string.IsNullOrEmpty(WI.guildNick) ? "Player" : WI.guildNick;
		WI.instance.networkPlayerInfo = local;
	}

	public virtual void Awake()
	{
		all = all.Concat(new[] { this }).ToArray();
	}

	public virtual void OnDestroy()
	{
		all = all.Where(p => p != this).ToArray();
	}

	/// <summary>
	/// The local player's state goes to the peers twice a second while connected.
	/// </summary>
	public virtual void Update()
	{
		if (IsLocal() && Player.creature && (Network.isServer || Network.isClient) && Time.time >= nextStateTime)
		{
			nextStateTime = Time.time + 0.5f;
			var p = Player.creature.transform.position;
			GetComponent<NetworkView>().RPC("State", RPCMode.Others, playerName, p.x, p.y, p.z, IsDying(), IsDead());
		}
	}

	[RPC]
	void State(string name, float x, float y, float z, bool isDying, bool isDead)
	{
		playerName = name;
		position = new Vector3(x, y, z);
		dying = isDying;
		dead = isDead;
	}

	private bool IsLocal()
	{
		return this == WI.instance.networkPlayerInfo;
	}

	private Vector3 Position()
	{
		return IsLocal() && Player.creature ? Player.creature.transform.position : position;
	}

	private void Send(PlayerInfo to, string rpc, params object[] args)
	{
		GetComponent<NetworkView>().RPC(rpc, to.GetComponent<NetworkView>().owner, args);
	}

	public static PlayerInfo[] AllOthers()
	{
		return all.Where(p => !p.IsLocal()).ToArray();
	}

	public static bool AllDeadOrDying()
	{
		return all.All(p => p.IsDead() || p.IsDying());
	}

	public virtual bool IsDead()
	{
		return IsLocal() ? !Player.creature || Player.gameOver : dead;
	}

	/// <summary>
	/// Down but not yet dead: at no hit points or starved, waiting to be saved.
	/// </summary>
	public virtual bool IsDying()
	{
		if (!IsLocal())
			return dying;
		return !IsDead() && (Player.creature.hp <= 0 || Player.creature.HungerStatus() == Hunger.Starved);
	}

	public virtual bool InRange(PlayerInfo other)
	{
		return (other.Position() - Position()).magnitude <= tradeRange;
	}

	/// <summary>
	/// The local player's portrait; peers send no picture.
	/// </summary>
	public virtual Texture Image()
	{
		return IsLocal() ? WI.instance.playerPortrait : null;
	}

	/// <summary>
	/// The names of the other players over their positions.
	/// </summary>
	public static void AllGUI()
	{
		foreach (var p in AllOthers())
		{
			var s = Camera.main.WorldToScreenPoint(p.position);
			if (s.z > 0)
				GUI.Label(new Rect(s.x - 60, Screen.height - s.y - 40, 120, 20), p.playerName + (p.IsDead() ? " (dead)" : p.IsDying() ? " (dying)" : string.Empty), GUI.skin.label);
		}
	}

	// --- trade ---

	public virtual void StartTradingWith(PlayerInfo friend)
	{
		tradingWith = friend;
		confirmingTrade = false;
		Send(friend, "TradeStarted");
	}

	/// <summary>
	/// A friend who starts trading opens the trade screen here, unless it is already open with them.
	/// </summary>
	[RPC]
	void TradeStarted()
	{
		if (!IsLocal() && WI.instance.networkPlayerInfo.tradingWith != this)
			WI.InteractWithFriend(this);
	}

	public virtual void StopTradingWith(PlayerInfo friend)
	{
		tradingWith = null;
		confirmingTrade = false;
		friend.DropOffer();
		Send(friend, "TradeStopped");
	}

	[RPC]
	void TradeStopped()
	{
		DropOffer();
		if (!IsLocal())
			WI.DoQuickMessage(playerName + " stopped trading.");
	}

	/// <summary>
	/// Offer copies that were not taken into an inventory are destroyed.
	/// </summary>
	private void DropOffer()
	{
		foreach (var r in tradeReceiveItems)
			if (r.item && !r.item.owner)
				Destroy(r.item.gameObject);
		tradeReceiveItems = new ItemToSend[0];
	}

	public virtual void SendOfferItems(PlayerInfo to, ItemToSend[] items)
	{
		var t = new TextTree();
		for (int i = 0; i < items.Length; i++)
		{
			var e = t.Add((i + 1).ToString());
			e.Add("count", items[i].count);
			items[i].item.SerializeTo(e.Add("item"), -1, false);
		}
		Send(to, "Offer", t.ToString());
	}

	/// <summary>
	/// A new offer from this player replaces the last one and voids the local confirmation.
	/// </summary>
	[RPC]
	void Offer(string text)
	{
		DropOffer();
		var t = TextTree.Read(text);
		var offer = new List<ItemToSend>();
		for (int i = 1; t.GetBoolean(i.ToString()); i++)
		{
			var e = t.Subtree(i.ToString());
			var it = CopyItem(e.Subtree("item"));
			it.count = e.GetInt("count");
			offer.Add(new ItemToSend(it, it.count));
		}
		tradeReceiveItems = offer.ToArray();
		confirmingTrade = false;
	}

	private static Item CopyItem(TextTree t)
	{
		var it = t.GetItemType("type").Make();
		it.Deserialize(t);
		it.owner = null;
		it.container = null;
		return it;
	}

	public virtual void ConfirmTradeWith(PlayerInfo friend)
	{
		confirmingTrade = true;
		Send(friend, "TradeConfirmed");
	}

	[RPC]
	void TradeConfirmed()
	{
		WI.instance.TradeConfirmedBy(this);
	}

	public virtual void SendChat(PlayerInfo to, string text)
	{
		Send(to, "Chat", text);
	}

	/// <summary>
	/// The sender has already logged its own line.
	/// </summary>
	[RPC]
	void Chat(string text)
	{
		if (!IsLocal())
			WI.instance.ReceiveChat(this, text);
	}

	// --- feeding a dying friend ---

	public virtual void SendFedItems(PlayerInfo to, Item[] items)
	{
		var t = new TextTree();
		for (int i = 0; i < items.Length; i++)
			items[i].SerializeTo(t.Add((i + 1).ToString()), -1, false);
		Send(to, "Fed", t.ToString());
	}

	/// <summary>
	/// The local player eats a copy of each item whole; the sender uses up the original.
	/// </summary>
	[RPC]
	void Fed(string text)
	{
		var t = TextTree.Read(text);
		for (int i = 1; t.GetBoolean(i.ToString()) && Player.creature; i++)
		{
			var it = CopyItem(t.Subtree(i.ToString()));
			WI.DoQuickMessage(playerName + " feeds you " + it.LabelA() + ".");
			it.EatBy(Player.creature, it.TimeToEatBy(Player.creature));
			if (it)
				Destroy(it.gameObject);
		}
	}

	// --- game over ---

	/// <summary>
	/// Tells every player, the local one included, that this player's game ended, with its score
	/// tree.
	/// </summary>
	public static void SendGameOverToAll(string scoreTreeText)
	{
		WI.instance.networkPlayerInfo.GetComponent<NetworkView>().RPC("GameOver", RPCMode.All, scoreTreeText);
	}

	[RPC]
	void GameOver(string scoreTreeText)
	{
		dead = true;
		if (IsLocal())
			return;
		finished.Add(new[] { playerName, scoreTreeText });
		WI.DoQuickMessage(playerName + "'s game is over.");
	}

	/// <summary>
	/// The local score first, then each friend's whose game ended: name, cause and score detail.
	/// </summary>
	public static string[] ScoreInfoTexts()
	{
		var texts = new List<string> { Player.scoreText };
		foreach (var f in finished)
		{
			TextTree score = null;
			foreach (var kv in TextTree.Read(f[1]))
				score = kv.Value;
			texts.Add(f[0] + ": " + score.GetString("end", string.Empty) + "\n" + score.GetText("scoreDetail"));
		}
		return texts.ToArray();
	}

	/// <summary>
	/// One icon for each entry of ScoreInfoTexts; none for a friend who has left.
	/// </summary>
	public static Texture[] ScoreInfoIcons()
	{
		var icons = new List<Texture> { WI.instance.networkPlayerInfo.Image() };
		foreach (var f in finished)
		{
			var p = all.FirstOrDefault(x => x.playerName == f[0]);
			icons.Add(p ? p.Image() : null);
		}
		return icons.ToArray();
	}

	// --- saved with a shared game ---

	/// <summary>
	/// The save's label: the character and the mode, with the other players' names.
	/// </summary>
	public static string GameInfoString()
	{
		var names = AllOthers().Select(p => p.playerName).ToArray();
		return Player.originalCreature.LabelWithLevel() + ", " + Dungeon.gameMode + (names.Length > 0 ? " with " + string.Join(", ", names) : string.Empty);
	}

	public static void SerializeTo(TextTree t)
	{
		var s = t.Add("finishedPlayers");
		for (int i = 0; i < finished.Count; i++)
		{
			var e = s.Add((i + 1).ToString());
			e.Add("name", finished[i][0]);
			e.AddText("score", finished[i][1]);
		}
	}

	public static void DeserializeFrom(TextTree t)
	{
		finished.Clear();
		var s = t.Subtree("finishedPlayers");
		for (int i = 1; s != null && s.GetBoolean(i.ToString()); i++)
		{
			var e = s.Subtree(i.ToString());
			finished.Add(new[] { e.Get("name"), e.GetText("score") });
		}
	}
}
