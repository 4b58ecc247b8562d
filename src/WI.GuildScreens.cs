using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The guild screens that only display: trading and chatting with a co-op friend, the wish
/// council and the guild news, and the offers made by the guild's guard in the dungeon.
/// </summary>
public partial class WI : MonoBehaviour {
	private bool wishListRequested;
	private bool guildNewsRequested;

	/// <summary>
	/// The guard's "I'm a member...": the guild login, in the game.
	/// </summary>
	public static void OfferLoginGuild() {
		GoInto(WMenu.EnterGuildInfoFromMiterenCreature);
	}

	/// <summary>
	/// The guard's "Join...": the membership offer, in the game.
	/// </summary>
	public static void OfferJoinGuild() {
		GoInto(WMenu.JoinGuildFromMiterenCreature);
	}

	/// <summary>
	/// Items can be offered unless a shop owns them or they are cursed and stuck on the player.
	/// </summary>
	private bool TradeAllowed(Item item) {
		return !item.shopOwner && !(item.equipped && item.buc == BUC.Cursed);
	}

	private static string TradeLabel(ItemToSend t) {
		var label = Capitalize(t.item.LabelA());
		return t.count > 1 ? t.count + " x " + label : label;
	}

	private string TradeOfferText(int i) {
		return TradeLabel(tradeOfferItems[i]);
	}

	private Texture TradeOfferIcon(int i) {
		return tradeOfferItems[i].item.Icon();
	}

	private string TradeReceiveText(int i) {
		return TradeLabel(interactingWithFriend.tradeReceiveItems[i]);
	}

	private Texture TradeReceiveIcon(int i) {
		return interactingWithFriend.tradeReceiveItems[i].item.Icon();
	}

	/// <summary>
	/// Both sides confirmed: the offered items leave the player's inventory, the friend's offer
	/// joins it, and the trade ends.
	/// </summary>
	private void DoTrade() {
		var inv = Player.creature.inventory;
		foreach (var o in tradeOfferItems)
			foreach (var gone in inv.Remove(o.item, o.count)) Destroy(gone.gameObject);
		foreach (var r in interactingWithFriend.tradeReceiveItems) Player.creature.AddToInventory(r.item);
		DoQuickMessage("You trade with " + interactingWithFriend.playerName + ".");
		tradeOfferItems = new ItemToSend[0];
		tradeFriendConfirmed = false;
		networkPlayerInfo.StopTradingWith(interactingWithFriend);
		interactingWithFriend = null;
		mode = UIMode.None;
	}

	/// <summary>
	/// The chat with the friend being interacted with: the log and a line to send.
	/// </summary>
	private void DoChatUI() {
		svChat.Begin(GUILayout.Height(150));
		foreach (var m in chatLog) GUILayout.Label(m.sender + ": " + m.text, labelSmallWrapStyle);
		svChat.End();
		GUILayout.BeginHorizontal();
		chatMessage = input.TextField(chatMessage, 200);
		var text = chatMessage.Trim();
		if ((input.Button("Send", "UnspacedButton") || (input.EditingText() && input.select.UpEvent())) && text.Length > 0) {
			var m = new ChatMessage();
			m.sender = string.IsNullOrEmpty(guildNick) ? "You" : guildNick;
			m.text = text;
			chatLog.Add(m);
			if (interactingWithFriend) networkPlayerInfo.SendChat(interactingWithFriend, text);
			chatMessage = string.Empty;
			lastChatMessageTime = Time.time;
		}
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// The wish council: the open wishes, highest ranked first, each voted up or down; Vote sends
	/// the ballot as the up keys and the down keys around a '/'.
	/// </summary>
	private void ShowWishList() {
		if (wishes == null) {
			GUILayout.Label(new GUIContent("Loading...", BusyIcon()), labelCenterStyle);
			if (!wishListRequested) {
				wishListRequested = true;
				StartCoroutine(GetWishList());
			}
		} else {
			wishScroll.Begin(GUILayout.Height(300));
			foreach (var w in wishes) {
				GUILayout.Label(w.character + ", " + w.type + ", " + w.date + ": \"" + w.wish + "\" (" + (w.registered + w.up - w.down) + ")", labelSmallWrapStyle);
				GUILayout.BeginHorizontal();
				GUI.enabled = !w.mine;
				w.myUp = input.Toggle(w.myUp, "Up: " + w.key, menuDualButtonStyle) || w.mine;
				if (w.myUp) w.myDown = false;
				w.myDown = input.Toggle(w.myDown, "Down: " + w.key, menuDualButtonStyle) && !w.mine;
				if (w.myDown) w.myUp = false;
				GUI.enabled = true;
				GUILayout.EndHorizontal();
			}
			wishScroll.End();
			GUI.enabled = wwwVote == null;
			if (input.Button("Vote")) {
				var up = new List<string>();
				var down = new List<string>();
				foreach (var w in wishes) {
					if (w.myUp) up.Add(w.key);
					if (w.myDown) down.Add(w.key);
				}
				StartCoroutine(Vote("wishes", string.Join(",", up.ToArray()) + "/" + string.Join(",", down.ToArray())));
			}
			GUI.enabled = true;
		}
		GUILayout.Space(6);
		if (BackButton()) {
			wishListRequested = false;
			GoBackInMenu();
		}
	}

	/// <summary>
	/// The guild's news from the server.
	/// </summary>
	private void ShowGuildNews() {
		if (!guildNewsRequested) {
			guildNewsRequested = true;
			GetNews();
		}
		guildNewsScroll.Begin(GUILayout.Height(300));
		if (news != null && string.IsNullOrEmpty(news.error) && news.isDone) ParseNews();
		GUILayout.Label(string.IsNullOrEmpty(newsWeb) ? (news != null ? "Loading..." : "No news.") : newsWeb, labelWrapStyle);
		guildNewsScroll.End();
	}
}
