using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class WI : MonoBehaviour
{
	/// <summary>
	/// Asks the guild server which version this build is. Until it answers, serverVersion stays
	/// Unknown and OnGUI draws no menu.
	/// </summary>
	public virtual void CheckServer()
	{
		if (allipaca == null)
			allipaca = new AllipacaEngine();
		StartCoroutine(CheckServerCorou());
	}

	IEnumerator CheckServerCorou()
	{
		var www = new WWW(allipaca.ScriptUrl("version", new[] { "build=" + Uri.EscapeDataString(buildVersion.text) }));
		yield return www;
		ServerVersion answer;
		if (!string.IsNullOrEmpty(www.error))
			Debug.LogError("Version check: " + www.error);
		else if (Enum.TryParse(www.text.Trim(), out answer))
			serverVersion = answer;
		else
			Debug.LogError("Version check: unexpected reply " + www.text);
	}

	/// <summary>
	/// Logs in with the stored guild details: the password hash if there is one, otherwise the
	/// purchase key. Builds without the web login ask no server.
	/// </summary>
	public virtual void StartLogin()
	{
		if (!AllowWebLogin() || allipaca.IsProcessing())
			return;
		var friends = TextTree.Read(PlayerPrefs.GetString("guildFriends")).Subtree("Friends");
		guildFriends = new GuildFriend[0];
		for (int i = 1; friends != null && friends.GetBoolean(i.ToString()); i++)
		{
			var e = friends.Subtree(i.ToString());
			var f = new GuildFriend();
			f.nick = e.Get("nick");
			f.emailhash = e.GetString("id", null);
			f.member = e.GetBoolean("member");
			guildFriends = guildFriends.Concat(new[] { f }).ToArray();
		}
		playerImageUrl = PlayerPrefs.GetString("playerImageUrl");
		playerImageUrlType = (ImageUrlType)PlayerPrefs.GetInt("playerImageUrlType");
		var password = PlayerPrefs.GetString("guildPassword");
		var key = PlayerPrefs.GetString("guildKey");
		if (!string.IsNullOrEmpty(password))
			StartCoroutine(allipaca.Login(guildEmail, password));
		else if (!string.IsNullOrEmpty(key))
			StartCoroutine(allipaca.LoginAnon(key));
	}

	/// <summary>
	/// A registered guild login, or, in builds without the web login, a stored game key that
	/// passes CDK.Chck.
	/// </summary>
	public static bool LoggedIn()
	{
		if (Application.isEditor && instance.loggedInInEditor)
			return true;
		if (instance.allipaca != null && instance.allipaca.IsRegistered())
			return true;
		var key = PlayerPrefs.GetString("guildKey");
		return !instance.AllowWebLogin() && key.Length >= 25 && CDK.Chck(key);
	}

	/// <summary>
	/// Desktop builds log in to the guild server; mobile builds use the store instead.
	/// </summary>
	public virtual bool AllowWebLogin()
	{
		return Application.isEditor ? allowWebLoginInEditor : !mobile;
	}

	public static bool IsAdmin()
	{
		return (Application.isEditor && instance.adminInEditor) || (Debug.isDebugBuild && instance.adminOnMyDevices);
	}

	/// <summary>
	/// The query parameters that identify the player to the guild scripts.
	/// </summary>
	public virtual string[] LoginParams()
	{
		return new[] {
			"emailhash=" + GuildEmailHash(),
			"password=" + PlayerPrefs.GetString("guildPassword"),
			"key=" + Uri.EscapeDataString(PlayerPrefs.GetString("guildKey"))
		};
	}

	/// <summary>
	/// The player's id on the guild server, the same hash that Pastebin.Paste is given.
	/// </summary>
	public virtual string GuildEmailHash()
	{
		return (string)new MD5(guildEmail + "SALT_PLACEHOLDER");
	}

	/// <summary>
	/// Fetches the server's news; the News menu calls ParseNews once it has arrived.
	/// </summary>
	public virtual void GetNews()
	{
		news = new WWW(allipaca.ScriptUrl("news"));
	}

	/// <summary>
	/// Reads the news reply, a TextTree "News" with an escaped "text" and numbered links
	/// { button, url }, into newsWeb, newsWebButton and newsWebUrl. An empty reply means no news.
	/// The reply is parsed once: news is cleared.
	/// </summary>
	public virtual void ParseNews()
	{
		var tree = TextTree.Read(news.text);
		news = null;
		tree = tree == null ? null : tree.Subtree("News");
		var buttons = new List<string>();
		var urls = new List<string>();
		newsWeb = tree != null && tree.GetBoolean("text") ? tree.GetText("text") : null;
		for (int i = 1; tree != null && tree.GetBoolean(i.ToString()); i++)
		{
			var link = tree.Subtree(i.ToString());
			buttons.Add(link.Get("button"));
			urls.Add(link.Get("url"));
		}
		newsWebButton = buttons.ToArray();
		newsWebUrl = urls.ToArray();
	}

	public virtual void RefreshGuildHighScores()
	{
		StartCoroutine(GetGuildHighScores());
	}

	IEnumerator GetGuildHighScores()
	{
		// The Refresh button stays disabled while wwwGuildHighScores is set.
		if (wwwGuildHighScores != null)
			yield break;
		wwwGuildHighScores = new WWW(allipaca.ScriptUrl("gamestats", new[] { "fmt=simple" }.Concat(LoginParams()).ToArray()));
		yield return wwwGuildHighScores;
		if (!string.IsNullOrEmpty(wwwGuildHighScores.error))
		{
			Debug.LogError(wwwGuildHighScores.error);
			guildHighScores = new HighScore[1];
			guildHighScores[0] = new HighScore();
			guildHighScores[0].character = "Error " + wwwGuildHighScores.error;
		}
		else
		{
			guildHighScores = Player.ParseHighScores(wwwGuildHighScores.text, true);
		}
		yield return new WaitForSeconds(10);
		wwwGuildHighScores = null;
	}

	/// <summary>
	/// Loads the avatar: a custom URL, or a generated image keyed by the email's hash. A newer
	/// request replaces an older one still in flight.
	/// </summary>
	public virtual IEnumerator GetPlayerImage()
	{
		var url = playerImageUrl;
		if (playerImageUrlType != ImageUrlType.Custom)
			url = "http://www.gravatar.com/avatar/" + (string)new MD5(guildEmail.Trim().ToLower()) + "?d=" +
				(playerImageUrlType == ImageUrlType.GravatarOrWavatar ? "wavatar" : playerImageUrlType.ToString().ToLower() + "&f=y");
		if (string.IsNullOrEmpty(url))
		{
			playerImage = null;
			yield break;
		}
		var www = new WWW(url);
		wwwPlayerImage = www;
		yield return www;
		if (wwwPlayerImage != www)
			yield break;
		if (string.IsNullOrEmpty(www.error))
			playerImage = www.texture;
		else
			Debug.LogError(url + ": " + www.error);
		wwwPlayerImage = null;
	}

	/// <summary>
	/// True while a name registration is open or its request is still in flight; OnGUI then
	/// draws no menu.
	/// </summary>
	public virtual bool CheckRegistration()
	{
		return registerName || (registrationRequest != null && !registrationRequest.isDone);
	}

	/// <summary>
	/// The trading friend confirmed the current offers. If the local player confirmed first, the
	/// trade completes now; otherwise it completes when the local player confirms. A trade with
	/// oneself completes through the confirming button.
	/// </summary>
	public virtual void TradeConfirmedBy(PlayerInfo friend)
	{
		if (friend != interactingWithFriend)
			return;
		tradeFriendConfirmed = true;
		if (PlayerInfo.confirmingTrade && friend != networkPlayerInfo)
			DoTrade();
	}

	/// <summary>
	/// A chat line from a friend joins the log.
	/// </summary>
	public virtual void ReceiveChat(PlayerInfo friend, string text)
	{
		var m = new ChatMessage();
		m.sender = friend.playerName;
		m.text = text;
		chatLog.Add(m);
		lastChatMessageTime = Time.time;
	}

	/// <summary>
	/// Keeps the friend list with the login; StartLogin reads it back. Invites are the server's.
	/// </summary>
	public virtual void SaveFriends()
	{
		var t = new TextTree("Friends");
		for (int i = 0; i < guildFriends.Length; i++)
		{
			var e = t.Add((i + 1).ToString());
			e.Add("nick", guildFriends[i].nick);
			e.Add("id", guildFriends[i].emailhash);
			e.Add("member", guildFriends[i].member);
		}
		PlayerPrefs.SetString("guildFriends", t.ToString());
	}

	/// <summary>
	/// Drops the friend here and on the server, whose list would otherwise bring them back.
	/// </summary>
	public virtual void RemoveFriend(GuildFriend f)
	{
		guildFriends = guildFriends.Where(x => x != f).ToArray();
		SaveFriends();
		new WWW(allipaca.ScriptUrl("friends", new[] { "op=remove", "friendnick=" + f.nick }.Concat(LoginParams()).ToArray()));
	}

	public virtual void SavePlayerImageSettings()
	{
		PlayerPrefs.SetString("playerImageUrl", playerImageUrl);
		PlayerPrefs.SetInt("playerImageUrlType", (int)playerImageUrlType);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// This build is kept for old saves; the guild server's play page has the latest one.
	/// </summary>
	public virtual void LoadCurrentVersion()
	{
		OpenURL(allipaca.ScriptUrl("play"), false);
	}

	/// <summary>
	/// Appended to a game file sent with a bug report: this machine's facts, as a separate tree
	/// "extra" that loading the file skips.
	/// </summary>
	public virtual string ExtraSaveData()
	{
		var t = new TextTree("extra");
		t.Add("build", buildVersion.text);
		t.Add("os", Environment.OSVersion.ToString());
		t.Add("screen", Screen.width + "x" + Screen.height);
		t.Add("quality", QualitySettings.GetQualityLevel());
		return t.ToString();
	}
}
