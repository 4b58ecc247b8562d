/*
 * Coroutines on the WI MonoBehaviour that talk to the game's web service and to Unity networking.
 * They join or host a shared game with a guild friend, load and rank a wish list, send bug reports
 * with an optional screenshot, refresh high scores, cast votes, run a PayPal purchase, and
 * download a game. Each is an IEnumerator meant to run under StartCoroutine and yields on WWW
 * requests, dialogs or timed waits. They share state on the partial class: WWW handles, the
 * messageAnswer and inputText values filled in by modal dialogs, and the guild login fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

public partial class WI : MonoBehaviour
{
	/// <summary>
	/// Only for non-single-player dungeons, and only when logged in and not yet connected, finds
	/// the guild friend whose invite seed matches this dungeon. It then connects to that friend's
	/// master-server host or starts a server itself.
	/// </summary>
	public IEnumerator CheckGameSharing()
	{
		// Forcing the flag off here silences every debug log below, whatever it was set to before.
		debugNetwork = false;
		if (debugNetwork) Debug.Log("CheckGameSharing");
		if (Dungeon.instance && (Dungeon.gameMode != GameMode.Single))
		{
			// Keeps networking running while the window is unfocused.
			Application.runInBackground = true;
			if (debugNetwork) Debug.Log("  yes, shared");
			if (LoggedIn())
			{
				if (debugNetwork) Debug.Log("  yes, logged in");
				if (Network.isServer || Network.isClient)
				{
					if (debugNetwork) Debug.Log("Already connected");
				}
				else
				{
					// Re-entry guard. Every path that sets it clears it again, because a break out
					// of the friend loop still reaches the reset after the loop.
					if (!checkingGameSharing)
					{
						if (debugNetwork) Debug.Log("  yes, not checking already");
						checkingGameSharing = true;
						// Lets an earlier friends request finish before a new one is started.
						if (wwwCheckFriendsWithServer != null) yield return wwwCheckFriendsWithServer;
						StartCoroutine(CheckFriendsWithServer(true));
						// StartCoroutine runs the new coroutine up to its first yield, so a null
						// field here means no request is pending and the guard is released.
						if (wwwCheckFriendsWithServer == null)
						{
							checkingGameSharing = false;
						}
						else
						{
							if (debugNetwork) Debug.Log("  yes, checking");
							yield return wwwCheckFriendsWithServer;
							serverid = string.Empty;
							masterServerError = false;
							if (debugNetwork) Debug.Log(guildFriends.Length + " friends");
							foreach (GuildFriend guildFriend in guildFriends)
							{
								if (guildFriend.invitegameseed == Dungeon.instance.seed)
								{
									if (debugNetwork) Debug.Log("Seed " + guildFriend.invitegameseed + " is shared");
									// A "served" invite means this player hosts. The id then uses
									// the player's own nick, otherwise the friend's. For example,
									// friend "Bob" with seed 42 and no "served" status gives
									// "WazHack-Bob-42".
									bool serverStart = guildFriend.invitestatus == "served";
									serverid = "WazHack-" + (serverStart ? guildNick : guildFriend.nick) + "-" + guildFriend.invitegameseed;
									MasterServer.ClearHostList();
									if (serverStart) DoQuickMessage("Network: Starting server...");
									else DoQuickMessage("Network: Waiting for server...");
									// Polls every 0.2 s, for up to 30 tries (about 6 s) when
									// hosting or 150 tries (about 30 s) when waiting. It
									// re-requests the host list every 20 tries (4 s) and stops as
									// soon as a host appears.
									for (int i = 0; i < (serverStart ? 30 : 150) && MasterServer.PollHostList().Length == 0; i++)
									{
										if (debugNetwork) Debug.Log("Looking for server " + serverid);
										if (i % 20 == 0) MasterServer.RequestHostList(serverid);
										yield return new WaitForSeconds(0.2f);
									}
									if (masterServerError) break;
									// A connection made during the wait came from somewhere else,
									// so this method leaves it alone.
									if (Network.isServer || Network.isClient) 
									{
										DoQuickMessage("Network: Advanced networking in use", 20.0f);
										break;
									}

									var hostList = MasterServer.PollHostList();
									NetworkConnectionError e;
									// Joins the first host listed. If no host was found, even a
									// waiting client becomes the server, allowing 32 connections
									// and using NAT when there is no public address.
									if (hostList.Length > 0)
									{
										var hostData = hostList[0];
										if (debugNetwork) Debug.Log("Connecting to server " + serverid + " " + hostData.ip);
										e = Network.Connect(hostData);
									}
									else
									{
										var useNat = !Network.HavePublicAddress();
										e = Network.InitializeServer(32, serverPort, useNat);
									}
									if (e == NetworkConnectionError.NoError) networkError = string.Empty;
									else
									{
										networkError = e.ToString();
										DoQuickMessage("Network: " + networkError, 20f);
									}
									// Only the first friend with a matching seed is handled.
									break;
								}
								else
								{
									if (debugNetwork) Debug.Log("NOT " + guildFriend.nick + " seed=" + guildFriend.invitegameseed);
								}
							}

							if (debugNetwork) Debug.Log("Sharing check complete");
							checkingGameSharing = false;
						}
					}
				}
			}
		}
		else
		{
			// Outside shared games, background running stays on only under the profiler or in
			// debug builds.
			if (Profiler.enabled || Debug.isDebugBuild) Application.runInBackground = true;
			else Application.runInBackground = false;
		}
	}




	/// <summary>
	/// Fetches the wish list and the votes, tallies votes onto the open wishes, then sorts the
	/// wishes by rank. On a request error, wishes stays null.
	/// </summary>
	public IEnumerator GetWishList()
	{
		wishes = null;
		wishesUp = wishesDown = 0;
		var www = new WWW(allipaca.ScriptUrl("wishlist", (string[])RuntimeServices.AddArrays(typeof(string), new string[]{"op=list","fmt=simple"}, LoginParams())));
		yield return www;
		if (!String.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
		}
		else
		{
			var wishTree = TextTree.Read(www.text).Subtree("WazHackWishes");
			var wishesTree = wishTree.Subtree("Wishes");
			wishes = new WishInfo[]{};
			var wishesByKey = new Dictionary<string,WishInfo>();
			// Entries are numbered from 1. Reading stops at the first index that does not read
			// true, so a gap ends the list.
			for (int i = 1; wishesTree.GetBoolean(i.ToString()); i++)
			{
				var wish = wishesTree.Subtree(i.ToString());
				// Wishes already granted ("got" nonzero) are skipped and never receive votes.
				if (wish.GetInt("got") == 0)
				{
					var info = new WishInfo();
					info.key = wish.Get("key");
					info.mine = wish.GetBoolean("mine");
					// A player's own wish counts as voted up by them. Their later up-votes on it
					// do not raise wishesUp.
					if (info.mine) info.myUp = true;
					info.character = wish.Get("character");
					info.type = wish.Get("type");
					info.date = wish.Get("date");
					info.wish = wish.Get("wish");
					info.registered = wish.GetInt("registered");
					// Dictionary.Add throws if the server repeats a key.
					wishesByKey.Add(info.key, info);
					wishes = (WishInfo[])(RuntimeServices.AddArrays(typeof(WishInfo), wishes, new WishInfo[]{info}));
				}
			}

			wishesTree = wishTree.Subtree("Votes");
			for (int i = 1; wishesTree.GetBoolean(i.ToString()); i++)
			{
				var vote = wishesTree.Subtree(i.ToString());
				// A vote reads "up keys/down keys". For example, "a,b/c" gives up a,b and down c.
				// Text without "/" makes keys[1] throw.
				var keys = vote.Get("vote").Split("/"[0]);
				var up = keys[0].Split(","[0]);
				var down = keys[1].Split(","[0]);
				var mine = vote.GetBoolean("mine");
				foreach (var key in up)
				{
					WishInfo info;
					if (wishesByKey.TryGetValue(key, out info))
					{
						// The player's own votes set the my-flags and the totals. Other players'
						// votes raise the per-wish counts.
						if (mine)
						{
							info.myUp = true;
							if (!info.mine) wishesUp++;
						}
						else info.up++;
					}
				}
				foreach (var key in down)
				{
					WishInfo info;
					if (wishesByKey.TryGetValue(key, out info))
					{
						if (mine)
						{
							info.myDown = true;
							wishesDown++;
						}
						else info.down++;
					}
				}
			}
			Array.Sort(wishes, ByRank);
		}
	}

	/// <summary>
	/// Orders by registered + up - down, highest first. For x = 2+3-1 = 4 and y = 1+0-0 = 1, the
	/// result is 1.CompareTo(4) = -1, so x comes first.
	/// </summary>
	public int ByRank(WishInfo x, WishInfo y)
	{
		return (y.registered+y.up-y.down).CompareTo(x.registered+x.up-x.down);
	}

	/// <summary>
	/// Appends extra save data and posts it under a hash of the guild email. The finished request
	/// stays in pastebin for the caller to read.
	/// </summary>
	public IEnumerator SendBugReportDirect(string gamedata, string message)
	{
		pastebin = null;
		gamedata += ExtraSaveData();
		pastebin = Pastebin.Paste((string)new MD5(guildEmail + "SALT_PLACEHOLDER"), message, gamedata);
		yield return pastebin;
	}

	/// <summary>
	/// The ID field is prefilled with the last loaded user ID after the dialog opens. Answer 1 is
	/// Upload.
	/// </summary>
	public IEnumerator PostGameFile(string gamedata)
	{
		var m = DoModalInputDialog("Upload Game", "Nick of use game to download.", "Cancel", "Upload");
		inputText = Dungeon.lastLoadedUserID;
		yield return m;
		if (messageAnswer == 1)
		{
			yield return StartCoroutine(SendBugReportDirect(gamedata, "upload\n" + inputText));
		}
	}

	/// <summary>
	/// Asks for an email and a description, sends the report, and optionally uploads a half-size
	/// screenshot linked to it. The UI mode is saved first and restored at the end.
	/// </summary>
	public IEnumerator SendBugReport(string gamedata, bool screenshot)
	{
		var oldMode = mode;
		var m = DoModalMultilineInputDialog("Bug Report", "What happened?",  "Cancel", "Send");
		guiFunction = instance.InputTextGUIBugReport;
		guiFunctionAnswerValidator = InputTextGUIBugReportButtonCheck;
		inputText = PlayerPrefs.GetString("bugReportEmail", guildEmail);
		// If an email is already remembered, focus skips to the second field.
		input.SetFocus(String.IsNullOrEmpty(inputText) ? 0 : 1);
		yield return m;
		guiFunctionAnswerValidator = null;
		
		if (messageAnswer > 0)
		{
			PlayerPrefs.SetString("bugReportEmail", inputText);
			GoInto(WMenu.SendGame);
			yield return StartCoroutine(SendBugReportDirect(gamedata, inputText+"\n"+inputText2));
		
			if (screenshot)
			{
				// Hides the menu and waits one frame so the captured image shows the game rather
				// than the menu.
				menu = WMenu.None;
				yield return null;
				var width = Screen.width;
				var height = Screen.height;
				var tex = new Texture2D(width, height, TextureFormat.RGB24, true);
				tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
				tex.Apply();
				// The first texture has mipmaps, and mip level 1 is half of each dimension. That
				// is why the second texture is width/2 by height/2, for example 640x360 from
				// 1280x720.
				var pixels = tex.GetPixels(1);
				Destroy(tex);
				tex = new Texture2D(width/2, height/2, TextureFormat.RGB24, false);
				tex.SetPixels(pixels);
				tex.Apply();
				var screenshotbytes = tex.EncodeToPNG();
				Destroy(tex);
				mode = UIMode.Menus;
				menu = WMenu.SendGame;
				var formPost = new WWWForm();
				// Sends the pastebin response with the image so the screenshot can be matched to
				// its report.
				formPost.AddField("bug", pastebin.text);
				Debug.Log("binarylength=" + screenshotbytes.Length);
				formPost.AddBinaryData("screenshot", screenshotbytes, "screenshot.png", "image/png");
				var www = new WWW(allipaca.ScriptUrl("screenshot"), formPost);

				yield return www;
				if (!String.IsNullOrEmpty(www.error)) Debug.LogError(www.error);
			}
		}

		mode = oldMode;
		if (mode == UIMode.Menus) GoBackInMenu();
	}



	/// <summary>
	/// On an error, a single entry carrying the error text stands in for the list. The 10 s wait
	/// keeps wwwGuildHighScores non-null for that long after the reply.
	/// </summary>
	public IEnumerator RefreshGuildFriendHighScores()
	{
		if (LoggedIn())
		{
			wwwGuildHighScores = new WWW(allipaca.ScriptUrl("gamestats", (string[])RuntimeServices.AddArrays(typeof(string), new string[]{"guildfriends=on","fmt=simple"}, LoginParams())));
			yield return wwwGuildHighScores;
			if (!String.IsNullOrEmpty(wwwGuildHighScores.error))
			{
				Debug.LogError(wwwGuildHighScores.error);
				guildFriendHighScores = new HighScore[1];
				guildFriendHighScores[0] = new HighScore();
				guildFriendHighScores[0].character = "Error " + wwwGuildHighScores.error;
			}
			else
			{
				guildFriendHighScores = Player.ParseHighScores(wwwGuildHighScores.text, true);
			}
			yield return new WaitForSeconds(10);
		}
		wwwGuildHighScores = null;
	}
	
	/// <summary>
	/// Same flow for the user named by hsUser. It shares wwwGuildHighScores with the guild version
	/// and holds it for 5 s.
	/// </summary>
	public IEnumerator RefreshUserHighScores()
	{
		if (LoggedIn())
		{
			wwwGuildHighScores = new WWW(allipaca.ScriptUrl("gamestats", (string[])RuntimeServices.AddArrays(typeof(string), new string[]{"user=" + hsUser,"fmt=simple"}, LoginParams())));
			yield return wwwGuildHighScores;
			if (!String.IsNullOrEmpty(wwwGuildHighScores.error))
			{
				Debug.LogError(wwwGuildHighScores.error);
				userHighScores = new HighScore[1];
				userHighScores[0] = new HighScore();
				userHighScores[0].character = "Error " + wwwGuildHighScores.error;
			}
			else
			{
				userHighScores = Player.ParseHighScores(wwwGuildHighScores.text, true);
			}
			yield return new WaitForSeconds(5);
		}
		wwwGuildHighScores = null;
	}


	/// <summary>
	/// Stores the server's reply under the "Vote" preference. wwwVote stays set for 3 s after the
	/// reply.
	/// </summary>
	public IEnumerator Vote(string ballot, string vote)
	{
		if (LoggedIn())
		{
			wwwVote = new WWW(allipaca.ScriptUrl("vote", new string[]{"emailhash=" + GuildEmailHash(), "ballot=" + ballot, "vote=" + vote}));
			yield return wwwVote;
			if (!String.IsNullOrEmpty(wwwVote.error)) Debug.LogError(wwwVote.error);
			else
			{
				PlayerPrefs.SetString("Vote", wwwVote.text);
			}
			yield return new WaitForSeconds(3);
		}
		wwwVote = null;
	}

	/// <summary>
	/// Leaves fullscreen, gets a key from the server, and opens PayPal with that key as the custom
	/// field. With no newFriend set, it then polls an anonymous login with the key until the
	/// account shows as registered.
	/// </summary>
	public IEnumerator DoPayPal(bool newwindow)
	{
		var wasFullscreen = Screen.fullScreen;
		Screen.fullScreen = false;
		paypalError = String.Empty;
		var www = new WWW(allipaca.KeyGenUrl(newFriend));
		yield return www;
		if (!String.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
			paypalError = "Server Problem. Try again later.";
			yield break;
		}

		if (www.text == "RETRY")
		{
			paypalError = "Server Busy. Try again later.";
			yield break;
		}

		var key = www.text;
		string url = null;
		if (serverVersion == ServerVersion.Next)
			url = "https://www.sandbox.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=SANDBOX_BUTTON_ID&custom=" + key; // Test
		else
			url = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=PRODUCTION_BUTTON_ID&custom=" + key; // Production

		OpenURL(url, newwindow);
		yield return new WaitForSeconds(8);

		// When newFriend is set, the method clears it and ends without polling.
		if (!String.IsNullOrEmpty(newFriend)) newFriend = string.Empty; else
		{
			// Steps by 3 against 600, which gives 200 login attempts about 3 s apart, roughly 10
			// minutes in all. Polling stops early if the player leaves the waiting menu.
			for (int i = 0; i < 600; i+=3)
			{
				yield return StartCoroutine(allipaca.LoginAnon(key));
				if (allipaca.IsRegistered())
				{
					// Be happy.
					guildEmail = allipaca.loginNames[1];
					guildNick = allipaca.loginNames[0];
					guildNickTry = guildNick;
					PlayerPrefs.SetString("guildEmail", guildEmail);
					PlayerPrefs.SetString("guildPassword", string.Empty);
					PlayerPrefs.SetString("guildKey", key);
					PlayerPrefs.Save();
					Player.MakeWazHappy();
					// Fullscreen is restored only on this success path.
					if (Screen.fullScreen != wasFullscreen) ToggleFullScreen();
					yield break;
				}
				if (menu != WMenu.WaitingForPaypal) yield break;
				yield return new WaitForSeconds(3);
			}
			paypalError = "Timed out. Try again later. If you purchased, you will receive an email with login details.";
		}
	}

	/// <summary>
	/// Answer 1 downloads the game by ID with the stored password. Any other answer returns to the
	/// main menu.
	/// </summary>
	public IEnumerator DownloadGame()
	{
		yield return WI.DoModalInputDialog("Download Game", "ID of game to download. Note: due to a bug, you need at least 1 saved game. It may be lost.", "Cancel", "Download");
		if (messageAnswer == 1)
		{
			var www = Pastebin.Get(GuildEmailHash(), PlayerPrefs.GetString("guildPassword"), inputText);
			yield return www;
			var data = www.text;
			// Only text starting with the "WazHack" marker is loaded. Anything else is shown as a
			// fatal error together with the URL.
			if (data.StartsWith("WazHack"))
			{
				Debug.Log("Loaded " + inputText);
				Dungeon.SetStringToLoad(data);
				Dungeon.testNoLoader = false;
				Dungeon.forceLoadPlayerAlive = true;
				WI.GoInto(WMenu.Loading);
			}
			else
			{
				WI.FatalError(www.url + ": " + data);
			}
		}
		else
		{
			WI.GoBackTo(WMenu.Main);
		}
	}
}
