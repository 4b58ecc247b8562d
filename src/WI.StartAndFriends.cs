/*
 * Runs the startup coroutine and the coroutines behind death fades, trading with a friend and the
 * guild friends list. Start waits for a landscape screen, sets up the display and camera, then
 * builds every label and menu GUIStyle from the skin. After that it begins resolution monitoring,
 * the server check and login. The server coroutines each build a URL from allipaca.ScriptUrl plus
 * LoginParams, yield on a WWW request, and then update shared fields such as guildFriends,
 * guildNick, userServerInfo or the trade offer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;


public partial class WI : MonoBehaviour
{
	IEnumerator Start()
	{
		// Polls once per frame until width is at least height, so display setup only runs with a
		// landscape layout.
		while (DisplayMetricsAndroid.WidthPixels < DisplayMetricsAndroid.HeightPixels)
		{
			yield return 0;
		}

		InitDisplay();
		
		if (!mainCamera.enabled)
		{
			yield return 0;
		}
		mainCamera.enabled = true;

		if (mobile)
		{
			// Waits one more frame before looking up the GeneratedIcons and ModifiedSkin objects,
			// and styles below read skin, so on mobile they use the skin taken from ModifiedSkin.
			yield return 0;
			//load the skin and setup basic colours on mobile
			Dungeon.generatedIcons = GameObject.Find("/GeneratedIcons").GetComponent<GeneratedIcons>();
			ModifiedSkin skinContainer = GameObject.Find("/ModifiedSkin").GetComponent<ModifiedSkin>();
			skin = skinContainer.skin;
			skinContainer.Customize(barButtonStyle);
		}

		LoadIntrinsicIcons();


		labelRightStyle = new GUIStyle(skin.label);
		// TextAnchor lists three columns per row, so adding UpperRight minus UpperLeft (2) moves
		// the anchor two columns right in the same row; UpperLeft (0) becomes UpperRight (2).
		labelRightStyle.alignment += TextAnchor.UpperRight - TextAnchor.UpperLeft;

		labelWrapStyle = new GUIStyle(skin.label);
		labelWrapStyle.wordWrap = true;

		labelCenterStyle = new GUIStyle(skin.label);
		labelCenterStyle.alignment += TextAnchor.UpperCenter - TextAnchor.UpperLeft;

		labelCenterWrapStyle = new GUIStyle(labelCenterStyle);
		labelCenterWrapStyle.wordWrap = true;

		labelFinePrintStyle = skin.GetStyle("LabelFinePrint");
		labelSmallStyle = skin.GetStyle("LabelSmall");

		labelSmallRightStyle = new GUIStyle(labelSmallStyle);
		labelSmallRightStyle.alignment = labelRightStyle.alignment;

		labelSmallWrapStyle = new GUIStyle(labelSmallStyle);
		labelSmallWrapStyle.wordWrap = true;
		// Copies the skin font when the small style has none, and the centered small style below
		// inherits it by being copied from this one.
		if (!labelSmallWrapStyle.font)
			labelSmallWrapStyle.font = skin.font;

		labelSmallCenterStyle = new GUIStyle(labelSmallWrapStyle);
		labelSmallCenterStyle.alignment = labelCenterStyle.alignment;

		labelBigCenterStyle = new GUIStyle(skin.GetStyle("LabelBig"));
		labelBigCenterStyle.alignment = labelCenterStyle.alignment;

		itemMenuToggleStyle = skin.GetStyle("ItemMenuToggle");
		itemMenuButtonStyle = skin.GetStyle("ItemMenuButton");
		itemMenuHeadingStyle = skin.GetStyle("ItemMenuHeading");
		keyFocusStyle = mobile ? skin.GetStyle("KeyFocusMobile") : skin.GetStyle("KeyFocus");
		itemMenuButtonCurrentStyle = skin.GetStyle("ItemMenuButtonCurrent");
		itemMenuButtonDuringActionPopupStyle = skin.GetStyle("ItemMenuButtonDuringActionPopup");
		itemMenuButtonSingleStyle = skin.GetStyle("ItemMenuButtonSingle");
		itemMenuButtonSingleNoIconStyle = new GUIStyle(itemMenuButtonSingleStyle);
		itemMenuButtonSingleNoIconStyle.padding.left = 40;
		itemMenuButtonTextOnlyStyle = skin.GetStyle("ItemMenuButtonTextOnly");
		itemMenuNoSelectStyle = skin.GetStyle("ItemMenuNoSelect");
		toolButtonStyle = skin.GetStyle("ToolButton");
		inventorySpecialButtonStyle = skin.GetStyle("InventoryToolButton");
		itemMenuButtonSecondLineStyle = skin.GetStyle("ItemMenuButtonSecondLine");
		itemMenuButtonSecondLineNoIconStyle = new GUIStyle(itemMenuButtonSecondLineStyle);
		// Keeps the second-line text at the same offset from the first line as in the icon styles;
		// with single left 60, second-line left 70 and no-icon left 40, the result is 40 + 70 - 60
		// = 50.
		itemMenuButtonSecondLineNoIconStyle.padding.left = itemMenuButtonSingleNoIconStyle.padding.left + itemMenuButtonSecondLineStyle.padding.left - itemMenuButtonSingleStyle.padding.left;
		infoScrollViewStyle = skin.GetStyle("InfoScrollView");
		quickMessageStyle = skin.GetStyle("QuickMessage");
		floatingTextStyle = skin.GetStyle("FloatingText");
		floatingTextShadowStyle = skin.GetStyle("FloatingTextShadow");
		menuDualButtonStyle = skin.GetStyle("MenuDualButton");
		menuTripleButtonStyle = skin.GetStyle("MenuTripleButton");

		achievementStyle = skin.GetStyle("AchievementStyle");
		achievementNotStyle = skin.GetStyle("AchievementNotStyle");
		achievementIconStyle = skin.GetStyle("AchievementIconStyle");
		achievementDescriptionStyle = skin.GetStyle("AchievementDescriptionStyle");
		achievementProgressStyle = skin.GetStyle("AchievementProgressStyle");

		// Styles must exist before these start, since login and server screens may draw with them.
		StartCoroutine(MonitorResolution());

		CheckServer();
		StartLogin();
	}

	public static void FadeToTombstone(string cause) { instance.StartCoroutine(instance.IndicateFadingTombstone(cause)); }

	public IEnumerator IndicateFadingTombstone(string cause)
	{
		yield return FadeTo(Color.black, 0.25f);

		var depthString = Util.DepthString(Player.creature.transform.position.y);
		// Drops the final character of cause and adds the depth and branch, e.g. "Killed by a
		// rat." becomes "Killed by a rat, <depth> in <branch>", so cause is expected to be
		// non-empty.
		cause = cause.Substring(0, cause.Length - 1) + ", " + depthString + " in " + Dungeon.BranchInfoFor(Player.creature.CurrentRoom()).theName;

		// The mobile tombstone is also used on desktop when the camera renders VertexLit.
		var tomb = mobile || Camera.main.actualRenderingPath == RenderingPath.VertexLit ?
			tombstoneMobile : tombstone;

		tomb.SetActive(true);
		GameObject.Find("Tombstone/Name")
			.GetComponent<TextMeshFolder>().text = Player.creature.characterName;
		GameObject.Find("Tombstone/Description")
			.GetComponent<TextMeshFolder>().text = cause;

		yield return new WaitForSeconds(0.15f);

		yield return FadeTo(new Color(0,0,0,0), 3.0f);
	}

	IEnumerator CheckUserServerInfo()
	{
		// A request that is still running leaves wwwGetUserServerInfo set, so a second call
		// returns at once instead of sending a duplicate request.
		if (wwwGetUserServerInfo != null)
		{
			yield break;
		}
		userServerInfo = new UserServerInfo();
		wwwGetUserServerInfo = new WWW(allipaca.ScriptUrl("userinfo", new[] { "op=list" }.Concat(LoginParams()).ToArray()));
		userServerInfo.busy = true;

		yield return wwwGetUserServerInfo;

		userServerInfo.busy = false;

		if (!string.IsNullOrEmpty(wwwGetUserServerInfo.error))
			userServerInfo.error = "Server Error: " + wwwGetUserServerInfo.error;
		else {
			try {
				userServerInfo.Deserialize(TextTree.Read(wwwGetUserServerInfo.text));
			} catch (Exception e) {
				Debug.LogError(e);
				userServerInfo.error = "Error parsing server response.";
			}
		}

		// Clearing the request field lets the next call fetch the list again.
		wwwGetUserServerInfo = null;
	}

	public static void InteractWithFriend(PlayerInfo friend) { instance.StartCoroutine(instance.PollInteractWithFriend(friend)); }

	IEnumerator PollInteractWithFriend(PlayerInfo friend)
	{
		Debug.Log("PollInteractWithFriend");

		interactingWithFriend = friend;
		tradeFriendConfirmed = false;
		tradeOfferItems = new ItemToSend[0];

		// When another UI mode is open the trade offer is shown as a quick message and the player
		// must close that UI first.
		if (mode != UIMode.None)
			DoQuickMessage(friend.playerName + " wants to trade.").color = new Color(0.8f, 1, 0.8f);

		// wait for interactingWithFriend to be cleared by
		// the player.
		for (int i = 1; i < 20 && mode != UIMode.None && interactingWithFriend; ++i) {
			Debug.Log("Waiting for UI to trade");
			yield return new WaitForSeconds(0.25f);
		}

		// On timeout or refusal the network side is told to stop trading before the friend is
		// cleared.
		if (mode != UIMode.None || !interactingWithFriend) {
			if (interactingWithFriend)
				networkPlayerInfo.StopTradingWith(interactingWithFriend);
			interactingWithFriend = null;
			yield break;
		}

		networkPlayerInfo.StartTradingWith(friend);

		mode = UIMode.Menus;
		GoInto(WMenu.FriendInteractLive);
	}

	IEnumerator AddTradeItems()
	{
		var inventory = Player.creature.inventory;

		var selectWait = DoInventorySelectMultipleFiltered(inventory, "Inventory", "Offer", delegate (Item item) {
			return TradeAllowed(item);
		});

		// initialize the picker to the current offer.
		for (int j = 0; j < tradeOfferItems.Length; ++j) {
			for (int i = 0; i < inventory.items.Length; ++i)
				if (inventory.items[i] == tradeOfferItems[j].item)
					inventory.flags[i] = tradeOfferItems[j].count;
		}

		if (selectWait != null)
			yield return selectWait; // waits until they are done.

		// Rebuilds the offer from every item with a non-zero count, and clears the friend's
		// confirmation because the offer changed.
		if (inventory.flags != null) {
			// find all the selected items; calculate a new offer
			tradeOfferItems = new ItemToSend[0];
			for (int i = 0; i < inventory.flags.Length; ++i)
				if (inventory.flags[i] != 0)
					tradeOfferItems = tradeOfferItems.Concat(new[] { new ItemToSend(inventory.items[i], inventory.flags[i]) }).ToArray();
			tradeFriendConfirmed = false;
			if (interactingWithFriend)
				networkPlayerInfo.SendOfferItems(interactingWithFriend, tradeOfferItems);
		}

		// go back to the trading menu
		mode = UIMode.Menus;
		GoInto(WMenu.FriendInteractLive);
	}

	IEnumerator TryChangeGuildNick(string newnick)
	{
		// Stores the latest nick first, so calls made during the one-second wait only replace the
		// nick and exit, and a single request then goes out with the last value.
		wwwTryChangeGuildNickNick = newnick;
		if (!wwwTryChangeGuildNickWait)
		{
			wwwTryChangeGuildNickWait = true;
			if (wwwTryChangeGuildNick != null)
				wwwTryChangeGuildNick.Dispose();
			wwwTryChangeGuildNick = null;
			yield return new WaitForSeconds(1);
		}
		else
			yield break;

		wwwTryChangeGuildNickWait = false;
		if (wwwTryChangeGuildNick == null)
		{
			newnick = wwwTryChangeGuildNickNick;
			wwwTryChangeGuildNick = new WWW(allipaca.ScriptUrl("account", new[] { "simple=1", "nick=" + newnick }.Concat(LoginParams()).ToArray()));
			var www = wwwTryChangeGuildNick;
			yield return www;

			if (www != null)
			{
				// Counts an empty reply as success as well as one containing "Nickname changed",
				// and only then saves the nick in PlayerPrefs.
				if (www.isDone && string.IsNullOrEmpty(www.error) && (www.text == "" || www.text.IndexOf("Nickname changed") >= 0))
				{
					guildNick = newnick;
					PlayerPrefs.SetString("guildNick", newnick);
				}
				else
				{
					if (!string.IsNullOrEmpty(www.error))
						Debug.LogError(www.error + " / " + www.text);
				}
			}
			wwwTryChangeGuildNick = null;
		}
	}


	public IEnumerator CheckFriendsWithServer(bool force)
	{
		if (!LoggedIn())
			yield break;
		// Without force, the server is only asked when some friend is pending or the list is
		// empty.
		if (!force) {
			bool pending = false;
			for (int i = 0; !pending && i < guildFriends.Length; ++i)
				if (guildFriends[i].memberPending)
					pending = true;
			if (!pending && guildFriends.Length > 0)
				yield break;
		}

		// update from the server.
		wwwCheckFriendsWithServer = new WWW(allipaca.ScriptUrl("friends", new[] { "op=list" }.Concat(LoginParams()).ToArray()));
		yield return wwwCheckFriendsWithServer;
		// wait until done
		if (!string.IsNullOrEmpty(wwwCheckFriendsWithServer.error))
			Debug.LogError(wwwCheckFriendsWithServer.error);
		else {
			// deserialize
			var tt = TextTree.Read(wwwCheckFriendsWithServer.text).Subtree("WazHackFL");
			// Entries are keyed "1", "2", … and reading stops at the first missing index.
			for (int index = 1; tt.GetBoolean(index.ToString()); ++index) {
				var ttSub = tt.Subtree(index.ToString());
				string emailhash = ttSub.Get("id");
				GuildFriend fr = null;
				// Friends are matched by emailhash, so a server entry updates the existing friend
				// and only unknown ids are appended.
				for (int i = 0; i < guildFriends.Length; ++i)
					if (guildFriends[i].emailhash == emailhash) {
						fr = guildFriends[i];
						break;
					}
				if (fr == null) {
					fr = new GuildFriend();
					guildFriends = guildFriends.Concat(new[] { fr }).ToArray();
				}

				fr.emailhash = emailhash;
				fr.nick = ttSub.Get("user");
				if (ttSub.GetBoolean("invitegameseed")) {
					fr.invitegameseed = ttSub.GetInt("invitegameseed");
					fr.invitesaveversion = ttSub.GetInt("invitesaveversion");
					fr.invitestatus = ttSub.Get("invitestatus");
					fr.invitetype = (GameMode)ttSub.GetInt("invitetype");
				} else {
					// A zero seed marks a friend with no open invite.
					fr.invitegameseed = 0;
				}
				fr.member = true;
				fr.memberPending = false;
			}
			// Friends still pending were not listed by the server, so they are marked as not
			// members.
			for (int i = 0; i < guildFriends.Length; ++i)
				if (guildFriends[i].memberPending) {
					guildFriends[i].memberPending = false;
					guildFriends[i].member = false;
				}
			SaveFriends();
		}
		wwwCheckFriendsWithServer = null;
	}

	IEnumerator AddFriend(string nick)
	{
		// shouldn't happen
		if (nick == guildNick)
			yield break;

		// look for existing entry

		GuildFriend gf = null;
		for (int i = 0; i < guildFriends.Length; ++i)
			if (guildFriends[i].nick == nick) {
				gf = guildFriends[i];
				break;
			}
		// A new friend is saved locally as a non-member before the server is asked, so it survives
		// a failed request.
		if (gf == null) {
			gf = new GuildFriend();
			gf.nick = nick;
			gf.member = false;
			guildFriends = guildFriends.Concat(new[] { gf }).ToArray();
			SaveFriends();
		}

		// send an update to the server.
		gf.memberPending = true;
		var wwwFriend = new WWW(allipaca.ScriptUrl("friends", new[] { "op=add", "friendnick=" + nick }.Concat(LoginParams()).ToArray()));
		yield return wwwFriend;
		if (!string.IsNullOrEmpty(wwwFriend.error))
			Debug.LogError(wwwFriend.error);
		else if (wwwFriend.text == "OK")
			gf.member = true;
		gf.memberPending = false;
	}

	public IEnumerator InviteFriends(GameMode gameMode)
	{
		// Sends the mode as an integer with the current dungeon seed and save version, the same
		// fields CheckFriendsWithServer reads back as invitetype, invitegameseed and
		// invitesaveversion.
		var www = new WWW(allipaca.ScriptUrl("friends", new[] { "op=invite", "type=" + Convert.ToInt32(gameMode), "seed=" + Dungeon.instance.seed, "saveVersion=" + Dungeon.saveVersion }.Concat(LoginParams()).ToArray()));
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
			Debug.LogError(www.error);
		else {
			StartCoroutine(CheckGameSharing());
		}
	}

	IEnumerator UseFriendInvite(GuildFriend fr)
	{
		// Hides the menu while the request runs; every outcome below sets a menu again.
		menu = WMenu.None;

		var www = new WWW(allipaca.ScriptUrl("friends", new[] { "op=useinvite", "seed=" + fr.invitegameseed }.Concat(LoginParams()).ToArray()));
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
			GoBackTo(WMenu.Main);
		}
		else
		{
			if (www.text == "OK")
			{
				// launch with the seed
				Dungeon.loadGameSeed = fr.invitegameseed;
				gameMode = fr.invitetype;

				GoInto(WMenu.Starting);
			}
			else
			{
				Debug.LogError(www.text);
				GoBackTo(WMenu.Main);
			}
		}
	}



}
