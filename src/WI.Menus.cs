/*
 * Draws whichever popup menu is current, once per IMGUI pass, as one long branch on the menu
 * field. For most menus it picks a width and screen area, opens a popup, renders that menu's
 * controls and closes the popup. Buttons move between menus through GoInto, GoBackInMenu and
 * GoBackTo, or leave menu mode by setting mode to UIMode.None. Many of them also save settings in
 * PlayerPrefs or start coroutines for network work. Shared fields such as nextMenu, loadPending,
 * newFriend and the help stacks carry state from one menu to the next. Unity calls this code for
 * both the layout and the repaint pass, so a menu must draw the same controls in both, which is
 * why some menu switches wait for the Repaint event.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Array = System.Array;

public partial class WI : MonoBehaviour
{
	private void DoMenus()
	{
		// With no menu open nothing is drawn.
		if (menu == WMenu.None)
		{
			return;
		}
		if (menu == WMenu.ShowPreviewLevel)
		{
			// A 50 by 50 button is pinned to the top-right corner, and pressing it reloads the
			// loader level. This branch opens no popup.
			if (GUI.Button(new Rect(screenWidth - 50, 0, 50, 50), crossOutIcon))
			{
				Application.LoadLevel(Levels.Loader);
			}
		}
		else
		{
			// Default popup width. Specific menus widen it below, and the result is then clamped
			// to the screen width.
			var width = 450;
			// The title is read before the menu body runs. When a help page rewrites menuTitle for
			// this menu, the new text therefore appears from the next pass on.
			var title = menuTitle[(int)menu];
			if (menu == WMenu.FriendInteractLive)
			{
				if (interactingWithFriend)
				{
					title = RuntimeServices.op_Addition("Chat with ", interactingWithFriend.playerName);
				}
				// This leaves room for the two trade columns plus a 90 pixel margin: a column
				// width of 200 gives 490.
				width = minimumTradeColumnWidth*2 + 90;
			}
			else if (menu == WMenu.Store || menu == WMenu.StoreHistory || menu == WMenu.Achievements)
			{
				width = 640;
			}
			else if (menu == WMenu.Help || menu == WMenu.PayToProceed)
			{
				width = 1000;
			}
			// Clamp so a wide menu never exceeds the screen: the 1000 pixel help popup on an 800
			// pixel wide screen becomes 800 wide.
			if (!(width <= screenWidth))
			{
				width = (int)screenWidth;
			}
			var area = new Rect();
			var align = MenuAlign.Center;
			// On the loader level most menus sit in the lower half of the screen. The top edge is
			// at half the height and the height is at least 450, for example 648 on a 1080 pixel
			// screen. Loading, Store, the controls options and multiplayer setup are excluded and
			// fall through to the branches below.
			if (Application.loadedLevel == Levels.Loader && menu != WMenu.Loading && menu != WMenu.Store && menu != WMenu.OptionsControls && menu != WMenu.MultiplayerSetup)
			{
				area = new Rect(screenWidth/2 - width/2, screenHeight/2, width, Mathf.Max(450, screenHeight*0.6f));
				// On mobile the loader popup is anchored to the bottom instead of centred.
				if (mobile)
				{
					align = MenuAlign.Bottom;
				}
			}
			else if (menu == WMenu.Loading)
			{
				area = FullscreenMessageArea();
			}
			else
			{
				// Everywhere else the popup is centred horizontally at the top edge, with a height
				// of zero passed to BeginPopup.
				area = new Rect(screenWidth/2 - width/2, 0, width, 0);
			}
			BeginPopup(title, area, align);
			// A build label appears only when the server version, taken as an integer, is 2 or
			// more. It is shown on the desktop main menu, on the news menu and on the mobile
			// options menu; the News menu shows it for any server version.
			if ((((int)serverVersion) >= 2 && menu == WMenu.Main && !mobile) || menu == WMenu.News || (mobile && ((int)serverVersion) >= 2 && menu == WMenu.Options))
			{
				if (serverVersion == ServerVersion.Next)
				{
					GUILayout.Label(RuntimeServices.op_Addition("Preview Build ", buildVersion.text), labelCenterStyle);
				}
				else if (serverVersion == ServerVersion.Old)
				{
					GUILayout.Label("Old Version", labelCenterStyle);
				}
				else if (serverVersion == ServerVersion.OldSave)
				{
					GUILayout.Label("Old Save File Version", labelCenterStyle);
				}
				else if (serverVersion == ServerVersion.Emergency)
				{
					GUILayout.Label("Emergency Server", labelCenterStyle);
				}
				else
				{
					GUILayout.Label(RuntimeServices.op_Addition("Build ", buildVersion.text), labelCenterStyle);
				}
			}
			var shownMenu = menu;
			if (shownMenu == WMenu.Main)
			{
				var dualButtonStyle = menuDualButtonStyle;
				// Front-end buttons appear on the loader level, or when the dungeon is flagged to
				// run without the loader; otherwise the in-game pause menu is drawn.
				if (Application.loadedLevel == Levels.Loader || Dungeon.testNoLoader)
				{
					// Outside the editor, a preview or unknown server build that allows web login
					// but has no login yet blocks play until the login completes.
					if ((serverVersion == ServerVersion.Next || serverVersion == ServerVersion.Unknown) && !Application.isEditor && !LoggedIn() && AllowWebLogin())
					{
						if (allipaca.IsProcessing())
						{
							GUILayout.Label((!(allipaca.IsProcessing()) ? "You need to login through the Guild Hall to play the preview." : "Logging in..."), labelCenterWrapStyle);
						}
						else if (Event.current.type == EventType.Repaint)
						{
							// Switching menu only on the Repaint event keeps the layout and
							// repaint passes of this frame drawing the same controls.
							GoInto(WMenu.EnterGuildInfo);
						}
					}
					else
					{
						// One save gets a direct Continue button, several saves open the chooser,
						// and no saves leaves only the Play button.
						var games = Dungeon.SavedGames();
						if (games.Length == 1)
						{
							if (GameButton("Continue ", games[0]))
							{
								LoadGame(games[0]);
							}
							GUILayout.Space(8);
						}
						else if (games.Length > 1)
						{
							if (input.Button("Continue Game..."))
							{
								GoInto(WMenu.ChooseGame);
							}
							GUILayout.Space(8);
						}
						// The old-save server swaps the new-game button for a way back to the
						// latest version.
						if (serverVersion == ServerVersion.OldSave)
						{
							if (input.Button("Return to Latest Version"))
							{
								LoadCurrentVersion();
							}
						}
						else if (input.Button((games.Length != 0 ? "New Game" : "Play")))
						{
							gameMode = GameMode.Single;
							// When the save slots are full, the player must first delete a save.
							// nextMenu makes the delete menu continue into Starting afterwards.
							if (games.Length == Dungeon.maxSavedGames)
							{
								nextMenu = WMenu.Starting;
								GoInto(WMenu.DeleteGame);
							}
							else
							{
								GoInto(WMenu.Starting);
							}
						}
						// Only admins, or players with extended options, may download a game.
						if (IsAdmin() || extendedOptions)
						{
							if (input.Button("Download Game"))
							{
								StartCoroutine_Auto(DownloadGame());
							}
						}
					}
					if (input.Button("Multiplayer"))
					{
						// The friend list is refreshed as the Multiplayer menu opens, so that menu
						// can show a loading state until the request returns.
						StartCoroutine_Auto(CheckFriendsWithServer(false));
						GoInto(WMenu.Multiplayer);
					}
					// The extras level is streamed in additively at most once, guarded by
					// extrasLoaded. It is never loaded on the level named Loader-Steam, or before
					// it can be loaded.
					if (Application.loadedLevelName != "Loader-Steam" && Application.CanStreamedLevelBeLoaded(Levels.LoaderExtras) && Application.loadedLevel == Levels.Loader && !extrasLoaded)
					{
						extrasLoaded = true;
						Application.LoadLevelAdditiveAsync(Levels.LoaderExtras);
					}
				}
				else
				{
					// In-game pause menu: resuming simply leaves menu mode.
					if (BackButton("Resume Game"))
					{
						mode = UIMode.None;
					}
					// Debug-only tools for saving, reloading, restarting and forcing a fatal
					// error.
					if (Player.InDebugMode())
					{
						GUILayout.BeginHorizontal();
						if (input.Button("Save Game", dualButtonStyle))
						{
							mode = UIMode.None;
							Dungeon.instance.Save();
						}
						GUILayout.FlexibleSpace();
						if (input.Button("Load Game", dualButtonStyle))
						{
							GoInto(WMenu.Loading);
							Application.LoadLevel(Levels.Game);
						}
						GUILayout.EndHorizontal();
						GUILayout.BeginHorizontal();
						if (input.Button("Restart Game", dualButtonStyle))
						{
							GoInto(WMenu.Loading);
							Dungeon.instance.RestartGame();
							Application.LoadLevel(Levels.Game);
						}
						GUILayout.FlexibleSpace();
						if (input.Button("Pastebin Game", dualButtonStyle))
						{
							FatalError("Forced Failure");
						}
						GUILayout.EndHorizontal();
						if (input.Button("Save & Reload Game"))
						{
							GoInto(WMenu.Loading);
							Dungeon.instance.Save();
							Application.LoadLevel(Levels.Game);
						}
					}
					// Save & Quit is offered only while there is a player creature to save.
					if (Player.creature && input.Button("Save & Quit"))
					{
						SaveAndQuit();
					}
					GUILayout.Space(8);
					GUILayout.BeginHorizontal(GUILayout.Width(360));
					if (input.Button("I found a bug...", dualButtonStyle))
					{
						GoInto(WMenu.BugReport);
					}
					GUILayout.EndHorizontal();
					// The networking menu is offered only in a game that is not single player.
					if (Dungeon.gameMode != GameMode.Single && input.Button("Multiplayer..."))
					{
						GoInto(WMenu.Networking);
					}
				}
				// Guild Hall and News share one row. On mobile it is hidden unless web login is
				// allowed or the player is logged in. In game on screens 470 pixels high or less,
				// it is also hidden unless web login is allowed.
				if (!mobile || AllowWebLogin() || LoggedIn())
				{
					if (Application.loadedLevel != Levels.Game || screenHeight > 470 || AllowWebLogin())
					{
						GUILayout.BeginHorizontal(GUILayout.Width(360));
						if (input.Button("Guild Hall", dualButtonStyle))
						{
							RefreshGuildHighScores();
							steamLeaderboardShowMe = true;
							GoInto(WMenu.GuildHall);
						}
						GUI.color = Color.white;
						GUILayout.FlexibleSpace();
						if (input.Button("News", dualButtonStyle))
						{
							GetNews();
							GoInto(WMenu.News);
						}
						GUILayout.EndHorizontal();
					}
				}
				GUILayout.BeginHorizontal(GUILayout.Width(360));
				if (input.Button("Options", dualButtonStyle))
				{
					GoInto(WMenu.Options);
				}
				GUILayout.FlexibleSpace();
				if (input.Button("Help", dualButtonStyle))
				{
					DoHelp("index");
				}
				GUILayout.EndHorizontal();
				// The quit row is skipped only on the loader level of a web player or in the
				// editor. There, on mobile, the back input opens a quit confirmation instead.
				if (Application.loadedLevel != Levels.Loader || (!Application.isWebPlayer && !Application.isEditor))
				{
					// The label reads Give Up only in game with a player creature, and Quit
					// otherwise. On the loader level, releasing Escape while the back input
					// reports its up event triggers the same action.
					if (input.Button((!(Application.loadedLevel == Levels.Loader || !Player.creature) ? "Give Up" : "Quit")) || (Application.loadedLevel == Levels.Loader && Input.GetKeyUp(KeyCode.Escape) && input.back.UpEvent()))
					{
						mode = UIMode.None;
						// Quitting the application happens only on the loader or in a game with no
						// creature; a running game goes through the quit dialog instead.
						if (Application.loadedLevel == Levels.Loader || !Player.creature)
						{
							Application.Quit();
						}
						else
						{
							Player.DoQuitDialog();
						}
					}
				}
				else if (mobile && Application.loadedLevel == Levels.Loader && input.back.UpEvent())
				{
					// Clearing the back events stops the same press from being seen again.
					input.back.ClearEvents();
					GoInto(WMenu.QuitConfirm);
				}
			}
			else if (shownMenu == WMenu.Help)
			{
				// An empty help stack means every page has been backed out of, so the help menu
				// closes itself.
				if (helpStack.Count == 0)
				{
					GoBackInMenu();
				}
				else
				{
					var page = helpStack.Peek();
					string html = null;
					// The page cache is built once from the help text components on the /HtmlTexts
					// object. If that object is missing, the cache stays null and the build is
					// retried on the next pass. Dictionary.Add throws on a duplicate page name.
					if (helpCache == null)
					{
						var containing = GameObject.Find("/HtmlTexts");
						if (containing)
						{
							helpCache = new Dictionary<string, string>();
							var textIndex = 0;
							var texts = containing.GetComponent<HelpTexts>().helpTexts;
							var textCount = texts.Length;
							while (textIndex < textCount)
							{
								helpCache.Add(texts[textIndex].page, texts[textIndex].content);
								textIndex++;
							}
						}
					}
					if (helpCache != null)
					{
						if (helpCache.ContainsKey(page))
						{
							html = helpCache[page];
						}
						helpScroll.Begin();
						var tagStyle = new GUIStyle(GUI.skin.GetStyle("Help"));
						// Links get a copy of the help style without word wrap, so a link button
						// stays on one line.
						var linkStyle = new GUIStyle(tagStyle);
						linkStyle.wordWrap = false;
						// centred and ignore are the parser's only state. ignore hides lines
						// inside a conditional block, and centred wraps each drawn line in
						// flexible space.
						var centred = false;
						var ignore = false;
						var lineIndex = 0;
						var lines = html.Split('\n');
						var lineCount = lines.Length;
						// Each line is a directive comment, a title, a centring tag or content.
						// Conditionals don't nest: every IF line overwrites ignore, ELSE flips it
						// and ENDIF clears it. An IF inside another IF therefore replaces the
						// outer condition.
						while (lineIndex < lineCount)
						{
							var line = lines[lineIndex];
							if (line == "<!-- IF MOBILE -->")
							{
								ignore = !mobile;
							}
							else if (line == "<!-- IF DESKTOP -->")
							{
								ignore = mobile;
							}
							else if (line == "<!-- IF !STEAM -->")
							{
								// The STEAM and WEB conditions are fixed here. Blocks for those
								// builds are always hidden, and their negations always shown.
								ignore = false;
							}
							else if (line.StartsWith("<!-- IF STEAM"))
							{
								ignore = true;
							}
							else if (line == "<!-- IF WEB -->")
							{
								ignore = true;
							}
							else if (line.StartsWith("<!-- IF !WEB"))
							{
								ignore = false;
							}
							else if (line.StartsWith("<!-- IF !OWNED"))
							{
								// Ownership blocks depend on login: the !OWNED block is hidden
								// once logged in, and the OWNED block is hidden until then.
								ignore = LoggedIn();
							}
							else if (line.StartsWith("<!-- IF OWNED"))
							{
								ignore = !LoggedIn();
							}
							else if (line == "<!-- ENDIF -->")
							{
								ignore = false;
							}
							else if (line.StartsWith("<!-- ELSE"))
							{
								ignore = !ignore;
							}
							else if (line == "-->")
							{
							}
							else if (line.StartsWith("<!-- IF "))
							{
								// Any other IF directive is unknown. It is logged and skipped, and
								// ignore keeps its value.
								Debug.LogError(RuntimeServices.op_Addition("Syntax error: ", line));
							}
							else if (!ignore)
							{
								if (line.StartsWith("<title>"))
								{
									// The text after the seven-character title tag becomes the
									// menu title. A line reading <title>Combat gives Help -
									// Combat, while a page titled Help keeps the bare word.
									var hTitle = line.Substring(7);
									if (hTitle != "Help")
									{
										hTitle = RuntimeServices.op_Addition("Help - ", hTitle);
									}
									menuTitle[(int)menu] = hTitle;
								}
								else if (line == "<div align=center>")
								{
									centred = true;
								}
								else if (line == "</div>")
								{
									centred = false;
								}
								else
								{
									// Each content line is one horizontal row, with flexible space
									// on both sides when centred.
									GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
									if (centred)
									{
										GUILayout.FlexibleSpace();
									}
									// from walks through the line. Each step draws the plain text
									// before the next link or image, then the element itself, and
									// jumps past it. Whichever opening comes first is handled, and
									// an index of -1 means that element is absent.
									var from = 0;
									while (from < line.Length)
									{
										var hopen = line.IndexOf("<a href=\"", from);
										var iopen = line.IndexOf("<img src=", from);
										var to = line.Length;
										if (hopen >= 0 || iopen >= 0)
										{
											// The link branch is taken when there is no image, or
											// when a link appears before the image.
											if (iopen < 0 || (hopen < iopen && hopen >= 0))
											{
												// Handle a hyperlink
												var front = line.Substring(from, hopen - from);
												GUILayout.Label(front, tagStyle);
												if (front.EndsWith(" "))
												{
													GUILayout.Space(6);
												}
												// The link opening is nine characters long. For See
												// <a href="combat.html">Combat</a>, the url is
												// combat.html, trimmed to combat, and the button
												// text is Combat. Parsing resumes four characters
												// after the start of </a>.
												var a = line.IndexOf("\">", hopen + 9);
												var hclose = line.IndexOf("</a>", a);
												var url = line.Substring(hopen + 9, a - 9 - hopen);
												// Absolute http links stay whole. Relative links
												// lose their five-character .html suffix so they
												// name a page in the cache.
												if (url.StartsWith("http")) { }
												else if (url.EndsWith(".html")
												)
												{
													url = url.Substring(0, url.Length - 5);
												}
												var link = line.Substring(a + 2, hclose - a - 2);
												if (input.Button(RuntimeServices.op_Addition(RuntimeServices.op_Addition("<color=\"#FFCC99\">", link),
														"</color>"), linkStyle))
												{
													// External links open outside the game. Internal
													// links push the page and the current scroll
													// position together, so Back can restore both, and
													// then scroll the new page to the top.
													if (url.StartsWith("http"))
													{
														OpenURL(url, true);
													}
													else
													{
														helpStack.Push(url);
														helpScrollStack.Push(helpScroll.position);
														helpScroll.ScrollToTop();
													}
												}
												to = hclose + 4;
											}
											else
											{
												// Handle an image
												GUILayout.Label(line.Substring(from, iopen - from), tagStyle);
												// Images are drawn at a fixed 40 by 40 pixels. The
												// path is the text between the nine-character
												// opening and .png>, so it leaves out the extension.
												// Parsing resumes five characters after the start of
												// .png>.
												var imageWidth = 40;
												var imageHeight = 40;
												var iclose = line.IndexOf(".png>", iopen + 9);
												var imagePath = line.Substring(iopen + 9, iclose - iopen - 9);
												var imageRect = GUILayoutUtility.GetRect(imageWidth, imageHeight, tagStyle,
													GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false));
												GUI.DrawTexture(imageRect, HtmlImage(imagePath));
												to = iclose + 5;
											}
										}
										else
										{
											// No link or image remains, so the rest of the line
											// becomes one label and the loop ends.
											GUILayout.Label(line.Substring(from, to - from), tagStyle);
											to = line.Length;
										}
										from = to;
									}
									if (centred)
									{
										GUILayout.FlexibleSpace();
									}
									GUILayout.EndHorizontal();
								}
							}
							lineIndex++;
						}
						helpScroll.End();
					}
					// Back pops the page and its saved scroll position in the same step, which
					// keeps the two stacks the same depth. Once the first page is popped, the next
					// pass closes the help menu.
					if (BackButton())
					{
						helpStack.Pop();
						helpScroll.position = helpScrollStack.Pop();
					}
				}
			}
			else if (shownMenu == WMenu.QuitConfirm)
			{
				if (input.Button("Quit"))
				{
					Application.Quit();
				}
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.ChooseGame)
			{
				var games = Dungeon.SavedGames();
				// The save list is 55 pixels tall per game, capped at 190 and scaled by 1.35 on
				// mobile. Two saves give 110 pixels on desktop and 148.5 on mobile; four or more
				// give 190 or 256.5.
				spChooseGame.Begin(GUILayout.Height((!mobile ? 1f : 1.35f)*Mathf.Min(190, 55*games.Length)));
				var gameIndex = 0;
				for (; gameIndex < games.Length; gameIndex++)
				{
					var save = games[gameIndex];
					// On the old-save server, only saves of the current save version are listed.
					if (serverVersion != ServerVersion.OldSave || save.version == Dungeon.saveVersion)
					{
						// Saves of another save version, or from another build on a preview
						// server, are tinted red. The colour is reset to white after each button.
						if (save.version != Dungeon.saveVersion || serverVersion == ServerVersion.Next && save.build != buildVersion.text)
						{
							GUI.color = new Color(1, 0.8f, 0.8f);
						}
						if (GameButton(string.Empty, save))
						{
							LoadGame(save);
						}
						GUI.color = Color.white;
					}
				}
				spChooseGame.End();
				if (input.Button("Delete Game..."))
				{
					// After a deletion, the delete menu returns to this chooser.
					nextMenu = WMenu.ChooseGame;
					GoInto(WMenu.DeleteGame);
				}
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.Multiplayer)
			{
				// cannotPlay hides the New Game button and the friend list. GUI.enabled set to
				// false in the branches below greys out the remaining controls down to the Refresh
				// row.
				var cannotPlay = false;
				// Without a login the menu shows login progress, a mobile purchase or Guild Hall
				// path, or a desktop membership prompt.
				if (!(LoggedIn()))
				{
					if (allipaca.IsProcessing())
					{
						GUILayout.Label(new GUIContent("Logging in...", BusyIcon()));
					}
					else if (mobile)
					{
						if (AllowWebLogin())
						{
							if (input.Button("Guild Hall"))
							{
								GoInto(WMenu.GuildHall);
							}
						}
						else
						{
							GUILayout.Label("You need an upgraded class to play multiplayer.", labelCenterWrapStyle);
							BuyButton("Store");
						}
					}
					else
					{
						GUILayout.Label("You need to be a Guild Member to play multiplayer.", labelCenterWrapStyle);
						if (input.Button("Buy Now..."))
						{
							OpenURL("http://www.dungeon-guild.example/buy", false);
						}
						if (input.Button("Guild Hall"))
						{
							GoInto(WMenu.GuildHall);
						}
					}
					GUI.enabled = false;
				}
				else if (guildFriends == null || guildFriends.Length == 0)
				{
					// While the friend request is pending only a busy label is shown. cannotPlay
					// stays false, so the controls below are drawn disabled.
					if (wwwCheckFriendsWithServer != null)
					{
						GUILayout.Label(new GUIContent("Loading...", BusyIcon()));
					}
					else
					{
						if (Application.isEditor)
						{
							GUILayout.Label("Login strangeness.");
						}
						else
						{
							GUILayout.Label(RuntimeServices.op_Addition("You need to set a Nickname ", " and add friends in the Guild Hall before you can play multiplayer."), labelCenterWrapStyle);
							// Without a nickname the player is sent to the Guild Hall to set one;
							// otherwise to the friends menu to add friends.
							if (string.IsNullOrEmpty(guildNick))
							{
								if (input.Button("Guild Hall"))
								{
									GoInto(WMenu.GuildHall);
								}
							}
							else if (input.Button("Guild Friends"))
							{
								GoInto(WMenu.GuildFriends);
							}
						}
						cannotPlay = true;
						GUILayout.Space(10);
					}
					GUI.enabled = false;
				}
				if (!(cannotPlay))
				{
					if (input.Button("New Game"))
					{
						gameMode = GameMode.CoOp;
						GoInto(WMenu.MultiplayerSetup);
					}
					if (LoggedIn() && guildFriends != null && guildFriends.Length > 0)
					{
						spMultiplayer.Begin(GUILayout.Height(220));
						var friends = guildFriends;
						// Each friend other than the player gets one row. Pending members show a
						// busy icon and non-members show nothing. Members show either an action or
						// the reason their game can't be joined.
						for (var friendIndex = 0; friendIndex < friends.Length; friendIndex++)
						{
							var f = friends[friendIndex];
							if (f.nick == guildNick)
							{
								continue;
							}
							if (f.memberPending)
							{
								GUILayout.Label(new GUIContent(f.nick, BusyIcon()), "LabelIcon");
							}
							else if (f.member)
							{
								string cannotPlayMessage = null;
								// A seed of zero means the friend has no game to share.
								if (f.invitegameseed != 0)
								{
									// An invitation can only be taken up with the same save
									// version. Starting it needs a free save slot, and nextMenu
									// brings the player back here after a deletion.
									if (f.invitestatus == "invited")
									{
										if (f.invitesaveversion == Dungeon.saveVersion)
										{
											if (input.Button(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Play ",
												gameModeLabel[(int)f.invitetype]), " - "), f.nick)))
											{
												var games = Dungeon.SavedGames();
												if (games.Length == Dungeon.maxSavedGames)
												{
													nextMenu = WMenu.Multiplayer;
													GoInto(WMenu.DeleteGame);
												}
												else
												{
													StartCoroutine_Auto(UseFriendInvite(f));
												}
											}
										}
										else
										{
											cannotPlayMessage = "different version";
										}
									}
									else
									{
										// Other invite states are treated as a game already
										// joined. If a save with the same seed exists, a button
										// continues it and clears the message; otherwise the
										// message says the game was finished.
										var games = Dungeon.SavedGames();
										cannotPlayMessage = "you already finished";
										foreach (var save in games)
										{
											if (save.seed == f.invitegameseed)
											{
												if (GameButton(string.Empty, save, RuntimeServices.op_Addition(RuntimeServices.op_Addition(gameModeLabel[(int)f.invitetype], " with "), f.nick)))
												{
													LoadGame(save);
												}
												cannotPlayMessage = string.Empty;
											}
										}
									}
								}
								else
								{
									cannotPlayMessage = "no game started";
								}
								// An empty message, set when a matching save was found, suppresses
								// the reason label.
								if (!string.IsNullOrEmpty(cannotPlayMessage))
								{
									GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(f.nick, " - "), cannotPlayMessage));
								}
							}
						}
						spMultiplayer.End();
					}
				}
				// While the friend request is running, Refresh is disabled and shows a busy icon.
				// GUI.enabled is restored right after it so Help and Back stay usable.
				if (wwwCheckFriendsWithServer != null)
				{
					GUI.enabled = false;
				}
				GUILayout.Space(6);
				GUILayout.BeginHorizontal();
				if (input.Button(wwwCheckFriendsWithServer == null ? new GUIContent("Refresh") : new GUIContent("Refresh",
						BusyIcon()), "UnspacedButton", GUILayout.Width(100)))
				{
					StartCoroutine_Auto(CheckFriendsWithServer(true));
				}
				GUI.enabled = true;
				var backStyle = new GUIStyle(GUI.skin.GetStyle("UnspacedButton"));
				if (input.Button("Help", backStyle))
				{
					DoHelp("multiplayer");
				}
				if (BackButton(backStyle))
				{
					GoBackInMenu();
				}
				GUILayout.EndHorizontal();
			}
			else if (shownMenu == WMenu.MultiplayerSetup)
			{
				// The two toggles act as radio buttons. The first shows as on for any mode other
				// than Compete, and clicking either one sets that mode.
				if (input.Toggle(!(gameMode == GameMode.Compete), gameModeLabel[1]))
				{
					gameMode = GameMode.CoOp;
				}
				if (input.Toggle(gameMode == GameMode.Compete, gameModeLabel[2]))
				{
					gameMode = GameMode.Compete;
				}
				// The description follows the current mode, looked up by its integer value.
				GUILayout.Label(gameModeDescription[(int)gameMode], labelSmallWrapStyle);
				var games = Dungeon.SavedGames();
				if (input.Button("Start"))
				{
					// Starting also needs a free save slot; otherwise the delete menu runs first
					// and then continues into Starting.
					if (games.Length == Dungeon.maxSavedGames)
					{
						nextMenu = WMenu.Starting;
						GoInto(WMenu.DeleteGame);
					}
					else
					{
						GoInto(WMenu.Starting);
					}
				}
				GUILayout.Space(6);
				// Backing out restores single-player mode.
				if (BackButton())
				{
					gameMode = GameMode.Single;
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.Networking)
			{
				// Without a login the note is shown and every control down to the Advanced button
				// is disabled.
				if (!(LoggedIn()))
				{
					GUILayout.Label("(requires Guild Membership)");
					GUI.enabled = false;
				}
				// The server ID is shown without its first eight characters, and only when it is
				// longer than eight.
				if (Dungeon.gameMode != GameMode.Single && serverid.Length > 8)
				{
					GUILayout.Label(RuntimeServices.op_Addition("Server ID: ", serverid.Substring(8)));
				}
				// While connected as host or client, the menu shows the player count and a button
				// to stop the server or disconnect.
				if (Network.isServer || Network.isClient)
				{
					GUILayout.Label(RuntimeServices.op_Addition(PlayerInfo.all.Length, " players connected"));
					if (input.Button((!(Network.isServer) ? "Disconnect from Server" : "Stop Server")))
					{
						StopNetwork();
					}
				}
				else if (Dungeon.gameMode != GameMode.Single)
				{
					if (!string.IsNullOrEmpty(networkError))
					{
						GUILayout.Label(networkError, labelWrapStyle);
					}
					// Connect is disabled while a friend check or a game-sharing check is running.
					if (wwwCheckFriendsWithServer != null || checkingGameSharing)
					{
						GUI.enabled = false;
					}
					if (input.Button("Connect"))
					{
						StartCoroutine_Auto(CheckGameSharing());
					}
					GUI.enabled = LoggedIn();
				}
				GUI.enabled = true;
				if (input.Button("Advanced"))
				{
					mode = UIMode.Menus;
					GoInto(WMenu.AdvancedNetworkSetup);
				}
				GUILayout.Space(6);
				if (input.Button("Resume Game"))
				{
					mode = UIMode.None;
				}
			}
			else if (shownMenu == WMenu.AdvancedNetworkSetup)
			{
				GUILayout.Label("Advanced setup allows players to connect directly to each other. This is " +
				                 "useful if the Master Server is not available, or if you are operating in a private " +
				                 "network. You will need to ensure that your router is configured to allow the " +
				                 "connection, but you knew that or you would not be here.", labelWrapStyle);
				GUILayout.BeginHorizontal();
				GUILayout.Label("Port:", GUILayout.Width(100));
				// int.TryParse writes 0 to serverPort when the text is not a number, so clearing
				// the field sets the port to 0 until a valid number is typed.
				int.TryParse(input.TextField(serverPort.ToString()), out serverPort);
				NetworkConnectionError error = NetworkConnectionError.NoError;
				if (input.Button("Host"))
				{
					// Any existing connection is stopped before hosting. The server accepts up to
					// 32 connections on serverPort without NAT punch-through. Success leaves the
					// menu, and failure shows the error through DoQuickMessage.
					StopNetwork();
					const bool useNat = false;
					error = Network.InitializeServer(32, serverPort, useNat);
					if (error == NetworkConnectionError.NoError)
					{
						mode = UIMode.None;
					}
					else
					{
						DoQuickMessage(RuntimeServices.op_Addition("Network: ", error.ToString()), 20);
					}
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Server IPv4:", GUILayout.Width(100));
				serverAddr = input.TextField(serverAddr);
				if (input.Button("Join"))
				{
					// The address is saved in PlayerPrefs before connecting. The HostData names
					// one IP and the chosen port, and its text fields are set to empty strings.
					PlayerPrefs.SetString("serverAddr", serverAddr);
					StopNetwork();
					var hostData = new HostData();
					hostData.useNat = false;
					hostData.ip = new[] { serverAddr };
					hostData.port = serverPort;
					hostData.gameType = string.Empty;
					hostData.gameName = string.Empty;
					hostData.guid = string.Empty;
					hostData.comment = string.Empty;
					error = Network.Connect(hostData);
					if (error == NetworkConnectionError.NoError)
					{
						mode = UIMode.None;
					}
					else
					{
						DoQuickMessage(RuntimeServices.op_Addition("Network: ", error.ToString()), 20);
					}
				}
				GUILayout.EndHorizontal();
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.GuildHall)
			{
				// Without web login, the hall offers only purchase paths to players who are not
				// logged in. Buying the full game on desktop first clears the stored guildKey.
				if (!(AllowWebLogin()))
				{
					if (LoggedIn())
					{
					}
					else if (mobile)
					{
						BuyButton("Buy Full Acesss");
					}
					else
					{
						GUILayout.Label("This is the Demo", labelBigCenterStyle);
						if (input.Button("Buy Full Game"))
						{
							PlayerPrefs.SetString("guildKey", string.Empty);
							OpenURL(storeUrl, true);
						}
					}
				}
				else if (allipaca.IsProcessing() || allipaca.IsRegistered())
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label("Guild Email:", GUILayout.Width(120));
					GUI.enabled = false;
					guildEmail = input.TextField(guildEmail, 255).Trim();
					GUI.enabled = true;
					GUILayout.EndHorizontal();
					if (allipaca.IsProcessing())
					{
						GUILayout.Label(new GUIContent("Connecting to MiterenHacker Guild Server ", BusyIcon()), labelCenterStyle);
					}
					else if (input.Button("Logout & Forget"))
					{
						guildEmail = string.Empty;
						PlayerPrefs.SetString("guildEmail", string.Empty);
						PlayerPrefs.SetString("guildPassword", string.Empty);
						PlayerPrefs.SetString("guildKey", string.Empty);
						PlayerPrefs.SetString("guildFriends", string.Empty);
						allipaca.Logout();
					}
					GUILayout.Label(string.Empty, "HLine");
				}
				else
				{
					if (input.Button("Join the MiterenHackers Guild..."))
					{
						GoInto(WMenu.JoinGuild);
					}
					if (input.Button("Already a member of the Guild..."))
					{
						GoInto(WMenu.EnterGuildInfo);
					}
				}
				if (LoggedIn())
				{
					GUI.color = Color.white;
					GUILayout.BeginHorizontal();
					GUILayout.Label("Nickname:", GUILayout.Width(120));
					// Nicknames are limited to 16 characters, with spaces removed. A changed,
					// valid nickname starts a rename request at once. The status label then
					// reports, by priority: request pending or failed, empty, accepted, taken, too
					// short (2 or fewer characters), too long, or bad characters.
					var newNick = input.TextField(guildNickTry, 16, GUILayout.Width(100));
					newNick = newNick.Replace(" ", string.Empty);
					if (!(RuntimeServices.EqualityOperator(newNick, guildNickTry)))
					{
						guildNickTry = newNick;
						if (ValidNick(guildNickTry))
						{
							StartCoroutine_Auto(TryChangeGuildNick(guildNickTry));
						}
					}
					if (wwwTryChangeGuildNick != null || wwwTryChangeGuildNickWait)
					{
						// The Error label appears only once the wait flag is clear and the
						// finished request carries an error.
						if (!(wwwTryChangeGuildNickWait) && !(string.IsNullOrEmpty(wwwTryChangeGuildNick.error)))
						{
							GUILayout.Label("Error", GUILayout.Width(100));
						}
						else
						{
							GUILayout.Label(BusyIcon(), GUILayout.Width(100));
						}
					}
					else if (RuntimeServices.EqualityOperator(guildNickTry, string.Empty))
					{
						GUILayout.Label("Pick a name!", GUILayout.Width(100));
					}
					else if (RuntimeServices.EqualityOperator(guildNickTry, guildNick))
					{
						GUILayout.Label("OK", GUILayout.Width(100));
					}
					else if (ValidNick(guildNickTry))
					{
						GUILayout.Label("Not Available", GUILayout.Width(100));
					}
					else if (guildNickTry.Length <= 2)
					{
						GUILayout.Label("Too short", GUILayout.Width(100));
					}
					else if (guildNickTry.Length > 16)
					{
						GUILayout.Label("Too long", GUILayout.Width(100));
					}
					else
					{
						GUILayout.Label("Bad Characters", GUILayout.Width(100));
					}
					GUILayout.EndHorizontal();
				}
				GUI.enabled = LoggedIn();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Avatar URL:", GUILayout.Width(120));
				if (LoggedIn())
				{
					var widthOption = GUILayout.Width(185);
					// Only a custom avatar URL can be edited; the other types show their fixed
					// name in a disabled field. Editing the URL fetches the new image and marks it
					// changed. The settings are saved when Back leaves the hall.
					var imageUrlType = playerImageUrlType;
					if (imageUrlType == ImageUrlType.Custom)
					{
						var t = input.TextField(playerImageUrl, 512, widthOption);
						if (!(RuntimeServices.EqualityOperator(t, playerImageUrl)))
						{
							playerImageUrl = t;
							StartCoroutine_Auto(GetPlayerImage());
							playerImageChanged = true;
						}
					}
					else if (imageUrlType == ImageUrlType.GravatarOrWavatar)
					{
						GUI.enabled = false;
						input.TextField("Gravatar", widthOption);
					}
					else if (imageUrlType == ImageUrlType.Identicon)
					{
						GUI.enabled = false;
						input.TextField("Identicon", widthOption);
					}
					else if (imageUrlType == ImageUrlType.MonsterID)
					{
						GUI.enabled = false;
						input.TextField("MonsterID", widthOption);
					}
					else if (imageUrlType == ImageUrlType.Wavatar)
					{
						GUI.enabled = false;
						input.TextField("Wavatar", widthOption);
					}
					else if (imageUrlType == ImageUrlType.Retro)
					{
						GUI.enabled = false;
						input.TextField("Retro", widthOption);
					}
					// A busy icon stands in for the avatar while its download is pending.
					GUILayout.Label((wwwPlayerImage == null ? playerImage : BusyIcon()), "AvatarInDialog");
				}
				else
				{
					GUILayout.Label("(for multiplayer)");
				}
				GUILayout.EndHorizontal();
				GUI.enabled = true;
				// The friends frame is tinted with the popup colour when logged in, and
				// half-transparent white otherwise. The tint affects only the frame, because the
				// colour is reset to white right after the frame begins.
				if (LoggedIn())
				{
					GUI.color = popupColor;
				}
				else
				{
					GUI.color = new Color(1, 1, 1, 0.5f);
				}
				GUILayout.BeginVertical(statsFrameStyle);
				GUI.color = Color.white;
				GUILayout.Space(4);
				GUI.enabled = LoggedIn();
				if (input.Button("Guild Friends"))
				{
					StartCoroutine_Auto(CheckFriendsWithServer(false));
					GoInto(WMenu.GuildFriends);
				}
				GUI.enabled = true;
				GUILayout.EndVertical();
				GUILayout.BeginHorizontal();
				if (input.Button("Your Achievements"))
				{
					GoInto(WMenu.Achievements);
				}
				if (input.Button("Your High Scores"))
				{
					// Local high scores are parsed from the stored HighScores string each time
					// this menu opens.
					highScores = Player.ParseHighScores(HackPrefs.GetString("HighScores"), false);
					GoInto(WMenu.HighScores);
				}
				GUILayout.EndHorizontal();
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
					// Avatar settings are saved only if the URL was edited during this visit.
					if (playerImageChanged)
					{
						playerImageChanged = false;
						SavePlayerImageSettings();
					}
				}
			}
			else if (shownMenu == WMenu.Achievements)
			{
				Player.DoAchievementsGUI();
				if (Player.InDebugMode())
				{
					if (GUILayout.Button("RESET (Debug)"))
					{
						Player.achieve.Reset();
					}
				}
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.HighScores)
			{
				// A null or empty score list shows a placeholder instead of the scroll view.
				if (highScores == null || highScores.Length == 0)
				{
					GUILayout.Label("No games played.");
				}
				else
				{
					hsScroll.Begin();
					var infoStyle = new GUIStyle(GUI.skin.GetStyle("HighScore"));
					var infoSmallStyle = new GUIStyle(infoStyle);
					// The small style moves the TextAnchor value two steps forward, so UpperLeft
					// becomes UpperRight, and uses a font two points smaller.
					infoSmallStyle.alignment = infoSmallStyle.alignment+2;
					infoSmallStyle.fontSize = infoSmallStyle.fontSize-2;
					infoSmallStyle.wordWrap = true;
					var scoreIndex = 0;
					var scoreList = highScores;
					var scoreCount = scoreList.Length;
					while (scoreIndex < scoreCount)
					{
						var score = scoreList[scoreIndex];
						GUILayout.BeginHorizontal();
						GUILayout.Label(score.score.ToString(), infoStyle, GUILayout.Width(35));
						var race = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(score.character, ", level "), 
							score.level), " "), score.race);
						GUILayout.Label(race, infoStyle, GUILayout.Width(250));
						// Depth is shown as (depth + 9) * 100 / 30, rounded, with a foot mark.
						// Depth 0 shows 30' and depth 21 shows 100'.
						GUILayout.Label(RuntimeServices.op_Addition(Mathf.RoundToInt((score.depth+9)*100/30), "'"), infoStyle, GUILayout.Width(35));
						GUILayout.EndHorizontal();
						GUILayout.Label(score.end, infoSmallStyle, GUILayout.Width(320));
						GUILayout.Space(5);
						scoreIndex++;
					}
					hsScroll.End();
				}
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.GuildFriends)
			{
				// The gift membership is offered only off mobile.
				if (!(mobile) && input.Button("Buy Guild Membership Gift..."))
				{
					GoInto(WMenu.JoinGuildFriend);
				}
				if (input.Button("Add Existing Member as a Friend..."))
				{
					newFriend = string.Empty;
					GoInto(WMenu.AddFriend);
				}
				if (guildFriends != null && guildFriends.Length > 0)
				{
					gfScroll.Begin();
					var friendIndex = 0;
					var friends = guildFriends;
					var friendCount = friends.Length;
					while (friendIndex < friendCount)
					{
						var f = friends[friendIndex];
						// The player's own entry is listed but disabled; GUI.enabled is reset
						// after each row.
						if (f.nick == guildNick)
						{
							GUI.enabled = false; // can't edit yourself
						}
						GUILayout.BeginHorizontal();
						if (f.memberPending)
						{
							// The busy icon takes the member icon's height so that rows line up.
							GUILayout.Label(BusyIcon(), "LabelIcon", GUILayout.Height(memberIcon.height));
						}
						else if (!(f.member))
						{
							GUILayout.Label(nonMemberIcon, "LabelIcon");
						}
						else if (f.invitegameseed != 0 && f.invitestatus == "invited" && f.invitesaveversion == Dungeon.saveVersion)
						{
							GUILayout.Label(memberWithGameIcon, "LabelIcon");
						}
						else
						{
							GUILayout.Label(memberIcon, "LabelIcon");
						}
						// The nickname is a label-styled button that opens the edit menu for that
						// friend.
						if (input.Button(f.nick, "Label"))
						{
							editFriend = f;
							GoInto(WMenu.EditFriend);
						}
						GUI.color = Color.white;
						GUILayout.EndHorizontal();
						GUI.enabled = true;
						friendIndex++;
					}
					gfScroll.End();
				}
				else
				{
					GUILayout.Label("No friends added.", labelCenterStyle);
					// With no friends, the High Scores button below is disabled.
					GUI.enabled = false;
				}
				if (input.Button("High Scores"))
				{
					if (guildHighScores == null)
					{
						StartCoroutine_Auto(RefreshGuildFriendHighScores());
					}
					GoInto(WMenu.GuildFriendHighScores);
				}
				GUI.enabled = true;
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.FriendInteractLive)
			{
				// With no friend to interact with, the menu closes and DoMenus returns at once.
				if (!(interactingWithFriend))
				{
					mode = UIMode.None;
					return;
				}
				// Chat shows when forced on or when messages exist. The trade columns need the
				// friend in range and not dead. On screens under 800 pixels high an active chat
				// replaces the columns; otherwise it is drawn beneath them.
				var chat = (forceChatting || chatLog.Count > 0);
				if (networkPlayerInfo.InRange(interactingWithFriend) && !(interactingWithFriend.IsDead()))
				{
					if (chat && !(screenHeight >= 800.0))
					{
						DoChatUI();
					}
					else
					{
						// TRADE COLUMNS
						GUI.enabled = !(PlayerInfo.confirmingTrade);
						// The columns are locked while a trade confirmation is in progress.
						GUILayout.BeginHorizontal(GUILayout.MinWidth(minimumTradeColumnWidth*2));
						GUILayout.BeginVertical(GUILayout.MinWidth(minimumTradeColumnWidth));
						GUILayout.Label(RuntimeServices.op_Addition(interactingWithFriend.playerName, " offers..."));
						spTradeLeft.Begin();
						var style = new GUIStyle(GUI.skin.GetStyle("TradeItem"));
						GUI.enabled = (Event.current.type == EventType.ScrollWheel);
						// The left column lists the friend's offered items through the
						// TradeReceive callbacks.
						var selected = DrawIconList(spTradeLeft, SelectionType.Single, interactingWithFriend.tradeReceiveItems.Length,
							TradeReceiveText,
							TradeReceiveIcon,
							style, itemMenuButtonSecondLineStyle);
						spTradeLeft.End();
						GUILayout.EndVertical();
						GUI.enabled = !(PlayerInfo.confirmingTrade);
						GUILayout.BeginVertical(GUILayout.MinWidth(minimumTradeColumnWidth));
						GUILayout.Label("You offer...");
						spTradeRight.Begin();
						var selectedOffer = DrawIconList(spTradeRight, SelectionType.Single, tradeOfferItems.Length,
							TradeOfferText,
							TradeOfferIcon,
							style, itemMenuButtonSecondLineStyle);
						// Selecting one of your own offered items removes it and sends the updated
						// offer to the friend. Picking index 1 of three items leaves two.
						if (selectedOffer >= 0)
						{
							tradeOfferItems = UtilCS.ArrayRemoveItemAt(tradeOfferItems, selectedOffer);
							networkPlayerInfo.SendOfferItems(interactingWithFriend, tradeOfferItems);
						}
						spTradeRight.End();
						if (input.Button("Trade items..."))
						{
							StartCoroutine_Auto(AddTradeItems());
						}
						GUILayout.EndVertical();
						GUILayout.EndHorizontal();
						GUI.enabled = true;
						if (chat)
						{
							DoChatUI();
						}
					}
					GUILayout.Space(6);
					GUILayout.BeginHorizontal();
					if (input.Button("Cancel"))
					{
						// Cancel ends trading with the friend on the network side before it clears
						// the local reference and leaves menu mode.
						networkPlayerInfo.StopTradingWith(interactingWithFriend);
						interactingWithFriend = null;
						mode = UIMode.None;
					}
					// Turning the chat toggle off also clears the log, since a non-empty log would
					// otherwise keep chat showing.
					if (input.Toggle(chat, "Chat", skin.button))
					{
						forceChatting = true;
					}
					else
					{
						forceChatting = false;
						chatLog.Clear();
					}
					GUI.enabled = !(PlayerInfo.confirmingTrade);
					// Trade! is disabled during confirmation, or when neither side offers
					// anything. It pulses once the friend has confirmed. Pressing it sends the
					// player's confirmation, and if the friend had already confirmed, the trade is
					// carried out.
					if (!(interactingWithFriend) || interactingWithFriend.tradeReceiveItems.Length == 0 && tradeOfferItems.Length == 0)
					{
						GUI.enabled = false;
					}
					if (tradeFriendConfirmed)
					{
						GUI.color = PulseColor();
					}
					if (input.Button("Trade!"))
					{
						networkPlayerInfo.ConfirmTradeWith(interactingWithFriend);
						if (tradeFriendConfirmed)
						{
							DoTrade();
						}
					}
					GUI.color = Color.white;
					GUI.enabled = true;
					GUILayout.EndHorizontal();
				}
				else
				{
					// When the friend is out of range or dead, only chat and a Close button
					// remain.
					DoChatUI();
					GUILayout.BeginHorizontal();
					if (input.Button("Close"))
					{
						networkPlayerInfo.StopTradingWith(interactingWithFriend);
						interactingWithFriend = null;
						mode = UIMode.None;
					}
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
				}
			}
			else if (shownMenu == WMenu.EditFriend)
			{
				GUILayout.Label(editFriend.nick, labelBigCenterStyle);
				// A pending friend shows a busy icon. A non-member can be rechecked by sending the
				// nickname again.
				if (editFriend.memberPending)
				{
					GUILayout.Label(BusyIcon(), labelCenterStyle);
				}
				else if (!(editFriend.member))
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label("Not yet a Guild Member", labelCenterStyle);
					GUILayout.Space(10);
					if (input.Button("Recheck", "UnspacedButton"))
					{
						StartCoroutine_Auto(AddFriend(editFriend.nick));
					}
					GUILayout.EndHorizontal();
				}
				GUILayout.Space(6);
				GUILayout.BeginHorizontal();
				if (BackButton(menuDualButtonStyle))
				{
					GoBackInMenu();
				}
				GUILayout.FlexibleSpace();
				if (input.Button("Delete", menuDualButtonStyle))
				{
					// Delete removes the friend and returns to the list.
					RemoveFriend(editFriend);
					GoBackInMenu();
				}
				GUILayout.EndHorizontal();
			}
			else if (shownMenu == WMenu.AddFriend)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label("Nickname:", GUILayout.ExpandWidth(false));
				newFriend = input.TextField(newFriend, 50);
				GUILayout.EndHorizontal();
				GUILayout.Space(6);
				GUILayout.BeginHorizontal();
				if (BackButton(menuDualButtonStyle))
				{
					GoBackInMenu();
				}
				GUILayout.FlexibleSpace();
				if (input.Button("Add", menuDualButtonStyle))
				{
					// The menu goes back without waiting for the add request to finish.
					StartCoroutine_Auto(AddFriend(newFriend));
					GoBackInMenu();
				}
				GUILayout.EndHorizontal();
			}
			else if (shownMenu == WMenu.GuildHighScores || shownMenu == WMenu.GuildFriendHighScores || shownMenu == WMenu.UserHighScores)
			{
				// One branch serves three lists. All guild scores are the default; the friends'
				// scores or one user's scores are chosen by menu.
				var scores = guildHighScores;
				if (menu == WMenu.GuildFriendHighScores)
				{
					scores = guildFriendHighScores;
				}
				else if (menu == WMenu.UserHighScores)
				{
					scores = userHighScores;
				}
				hsScroll.Begin();
				var infoStyle = new GUIStyle(GUI.skin.GetStyle("HighScore"));
				var infoSmallStyle = new GUIStyle(infoStyle);
				infoSmallStyle.alignment = infoSmallStyle.alignment + 2;
				infoSmallStyle.fontSize = infoSmallStyle.fontSize - 2;
				if (scores != null)
				{
					var scoreIndex = 0;
					var scoreList = scores;
					var scoreCount = scoreList.Length;
					while (scoreIndex < scoreCount)
					{
						var score = scoreList[scoreIndex];
						GUILayout.BeginVertical();
						GUILayout.BeginHorizontal();
						GUILayout.Label(score.score.ToString(), infoStyle, GUILayout.Width(35));
						var race = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(score.character, ", level "), score.level), " "), score.race);
						GUILayout.Label(race, infoStyle, GUILayout.Width(250));
						GUILayout.Label(RuntimeServices.op_Addition(Mathf.RoundToInt((score.depth+9)*100/30), "'"), infoStyle, GUILayout.Width(35));
						GUILayout.EndHorizontal();
						GUILayout.Label(score.end, infoSmallStyle, GUILayout.Width(320));
						GUILayout.EndVertical();
						// An empty OverButton drawn over the last layout rect makes the whole
						// entry clickable. Clicking opens that user's scores, except inside the
						// user list itself.
						if (menu != WMenu.UserHighScores && GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, "OverButton"))
						{
							hsUser = score.user;
							StartCoroutine_Auto(RefreshUserHighScores());
							GoInto(WMenu.UserHighScores);
						}
						GUILayout.Space(5);
						scoreIndex++;
					}
				}
				hsScroll.End();
				// While a score request object exists, Refresh is replaced by a disabled button.
				// It shows a busy icon until the download is done, and Wait after that.
				if (wwwGuildHighScores != null)
				{
					GUI.enabled = false;
					input.Button(!(wwwGuildHighScores.isDone) ? new GUIContent("Refresh", BusyIcon()) : new GUIContent("Wait"));
					GUI.enabled = true;
				}
				else if (input.Button("Refresh"))
				{
					// Refresh reloads whichever of the three lists is showing.
					if (menu == WMenu.GuildHighScores)
					{
						RefreshGuildHighScores();
					}
					else if (menu == WMenu.UserHighScores)
					{
						StartCoroutine_Auto(RefreshUserHighScores());
					}
					else
					{
						StartCoroutine_Auto(RefreshGuildFriendHighScores());
					}
				}
				GUILayout.Space(6);
				if (BackButton()) GoBackInMenu();
			}
			else if (shownMenu == WMenu.BugReport)
			{
				// The floor fix is offered only while the creature is alive. It lifts the creature
				// to 0.01 above its room's floor height and closes the menu.
				if (Player.creature != null && Player.creature.IsAlive())
				{
					GUILayout.Label("There is a weird bug in the engine that I haven't managed to track down...", labelWrapStyle);
					if (input.Button("I fell into the floor!"))
					{
						var ypos = Player.creature.CurrentRoom().FloorY() + 0.01f;
						var pos = Player.creature.transform.position;
						pos.y = ypos;
						Player.creature.transform.position = pos;
						mode = UIMode.None;
					}
				}
				GUILayout.Space(8);
				GUILayout.Label("An email window will open for you to describe the circumstances of the bug " +
				                "as best you can. Miteren will look into the bug as soon as he hears from you!", labelWrapStyle);
				// Admins may post the current save to a player. Everyone can send the save as a
				// bug report, with or without a screenshot.
				if (IsAdmin())
				{
					if (input.Button("Give game file to player..."))
					{
						StartCoroutine_Auto(PostGameFile(Dungeon.instance.CurrentGameSaveData()));
					}
				}
				if (input.Button("Send game file..."))
				{
					StartCoroutine_Auto(SendBugReport(Dungeon.instance.CurrentGameSaveData(), false));
				}
				if (input.Button("Send screenshot and game file..."))
				{
					StartCoroutine_Auto(SendBugReport(Dungeon.instance.CurrentGameSaveData(), true));
				}
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.DeleteGame)
			{
				// The notice states the cap from Dungeon.maxSavedGames. The list uses the same
				// sizing as the chooser, tinted with deleteGameColor.
				GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition("You can only have a maximum of ", Dungeon.maxSavedGames), " saved games."), labelCenterWrapStyle);
				var games = Dungeon.SavedGames();
				spChooseGame.Begin(GUILayout.Height((!mobile ? 1f : 1.35f)*Mathf.Min(190, 55*games.Length)));
				GUI.color = deleteGameColor;
				var gameIndex = 0;
				for (; gameIndex < games.Length; gameIndex++)
				{
					var save = games[gameIndex];
					if (GameButton("Delete ", save))
					{
						// After a deletion the menu steps back, then goes into nextMenu unless it
						// already landed there. New Game with full slots sets nextMenu to
						// Starting, so the game starts after the deletion. From the chooser,
						// nextMenu is ChooseGame, so stepping back already lands there.
						Dungeon.DeleteSavedGame(save.id);
						GoBackInMenu();
						if (menu != nextMenu)
						{
							GoInto(nextMenu);
						}
					}
				}
				GUI.color = Color.white;
				spChooseGame.End();
				GUILayout.Space(6);
				if (BackButton("Cancel"))
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.News)
			{
				newsScroll.Begin();
				// The news download is parsed once it has finished without error. Web news and its
				// buttons are then shown if present.
				if (news != null && string.IsNullOrEmpty(news.error) && news.isDone)
				{
					ParseNews();
				}
				if (!string.IsNullOrEmpty(newsWeb))
				{
					GUILayout.Label(newsWeb, labelWrapStyle);
					if (newsWebButton != null)
					{
						var buttonIndex = 0;
						// Each news button opens the URL at the same index in newsWebUrl.
						for (; buttonIndex < newsWebButton.Length; buttonIndex++)
						{
							if (input.Button(newsWebButton[buttonIndex]))
							{
								OpenURL(newsWebUrl[buttonIndex], true);
							}
						}
					}
				}
				// The bundled version news and older news always follow the web news.
				GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(versionNews.text, "\n\n"), oldNews.text).Trim(), labelWrapStyle);
				newsScroll.End();
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.GuildWishCouncil)
			{
				ShowWishList();
			}
			else if (shownMenu == WMenu.GuildNews)
			{
				ShowGuildNews();
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.Options)
			{
				GUILayout.BeginHorizontal();
				if (input.Button("Game", menuDualButtonStyle))
				{
					GoInto(WMenu.OptionsGame);
				}
				GUILayout.FlexibleSpace();
				if (input.Button("Controls", menuDualButtonStyle))
				{
					GoInto(WMenu.OptionsControls);
				}
				GUILayout.EndHorizontal();
				GUILayout.Space(8);
				GUILayout.BeginHorizontal();
				if (input.Button("Graphics", menuDualButtonStyle))
				{
					GoInto(WMenu.OptionsVideo);
				}
				GUILayout.FlexibleSpace();
				if (input.Button("Sound", menuDualButtonStyle))
				{
					GoInto(WMenu.OptionsAudio);
				}
				GUILayout.EndHorizontal();
				// Mobile adds achievements and a store-page link when logged in, plus the in-app
				// store.
				if (mobile)
				{
					if (LoggedIn())
					{
						if (input.Button("Your Achievements"))
						{
							GoInto(WMenu.Achievements);
						}
						if (input.Button(new GUIContent("Rate, Review, Update.")))
						{
							OpenURL(storeUrl, true);
						}
					}
					if (input.Button("Store"))
					{
						GoInto(WMenu.Store);
					}
				}
				GUILayout.Space(6);
				if (BackButton())
				{
					// Leaving options marks the hello2 tutorial as skipped and writes PlayerPrefs
					// to disk.
					SkipTutorial("hello2");
					PlayerPrefs.Save();
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.OptionsControls)
			{
				input.DoGUI();
				GUILayout.Space(6);
				GUILayout.BeginHorizontal();
				if (input.Button("Defaults", menuDualButtonStyle) || input.FocusSelected())
				{
					input.ResetToDefaults();
				}
				GUILayout.FlexibleSpace();
				if (BackButton(menuDualButtonStyle) || input.FocusSelected())
				{
					// Leaving clears any binding being edited, then saves the bindings to prefs.
					input.ClearEditing();
					input.SaveToPrefs();
					GoBackInMenu();
				}
				GUILayout.EndHorizontal();
			}
			else if (shownMenu == WMenu.OptionsVideo)
			{
				var labelSpace = 10;
				// The quality row is hidden on mobile when the no-high-quality workaround is on. A
				// negative qualityChoice means nothing is chosen yet, and it is seeded from the
				// current level. Mobile offers only the first two levels as toggles. Desktop
				// clamps the choice to a valid index and uses a whole-step slider with the level's
				// name beside it.
				if (!(WORKAROUND_NO_HIGHQUALITY_ON_MOBILE && mobile))
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label("Quality:", labelRightStyle, GUILayout.Width(100));
					GUILayout.Space(labelSpace);
					if (qualityChoice < 0)
					{
						qualityChoice = QualitySettings.GetQualityLevel();
					}
					if (mobile)
					{
						GUILayout.FlexibleSpace();
						if (GUILayout.Toggle(qualityChoice == 0, QualitySettings.names[0], menuTripleButtonStyle))
						{
							qualityChoice = 0;
						}
						GUILayout.FlexibleSpace();
						if (GUILayout.Toggle(qualityChoice == 1, QualitySettings.names[1], menuTripleButtonStyle))
						{
							qualityChoice = 1;
						}
					}
					else
					{
						if (qualityChoice < 0)
						{
							qualityChoice = 0;
						}
						if (qualityChoice >= QualitySettings.names.Length)
						{
							qualityChoice = QualitySettings.names.Length - 1;
						}
						qualityChoice = Mathf.RoundToInt(input.HorizontalSlider(qualityChoice, 0, QualitySettings.names.Length - 1, 1, GUILayout.Width(120)));
						GUILayout.Label(QualitySettings.names[qualityChoice], GUILayout.Width(100));
					}
					// A new choice is applied and saved at once. vSyncCount is set again right
					// after, because the level change may reset it, and UpdateQuality runs as a
					// coroutine.
					if (QualitySettings.GetQualityLevel() != qualityChoice)
					{
						QualitySettings.SetQualityLevel(qualityChoice);
						PlayerPrefs.SetInt("quality", qualityChoice);
						QualitySettings.vSyncCount = vsyncChoice == false ? 0 : 1; // Assume QualitySettings.SetQualityLevel clobbers it
						StartCoroutine_Auto(UpdateQuality());
					}
					GUILayout.EndHorizontal();
				}

				GUILayout.BeginHorizontal();
				GUILayout.Label("Brightness:", labelRightStyle, GUILayout.Width(100));
				GUILayout.Space(labelSpace);
				var oldBrightness = brightness;
				// Brightness snaps to steps of 0.05 between 0.5 and 1.55 and is saved only when it
				// changes. The label shows (brightness - 1) * 20, using the format's zero section:
				// 1.0 shows Standard, 1.25 shows +5 and 0.5 shows -10.
				brightness = Mathf.Round(20*input.HorizontalSlider(brightness, 0.5f, 1.55f, 0.05f, GUILayout.Width(120))) / 20;
				if (brightness != oldBrightness)
				{
					PlayerPrefs.SetFloat ("brightness", brightness);
				}
				GUILayout.Label((brightness*20-20).ToString("+0;-0;Standard"));
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("UI Size:", labelRightStyle, GUILayout.Width(100));
				GUILayout.Space(labelSpace);
				// UI scale moves in steps of 0.125. Minus is enabled only above 0.5 and plus only
				// below 2, so from 1.0 four presses reach the 0.5 floor and eight reach the 2.0
				// ceiling. Each change is saved and quality is updated.
				GUI.enabled = uiScale > 0.5f;
				var changed = false;
				if (input.Button(minusIcon))
				{
					uiScale -= 0.125f;
					changed = true;
				}
				GUI.enabled = uiScale < 2;
				if (input.Button(plusIcon))
				{
					uiScale += 0.125f;
					changed = true;
				}
				if (changed)
				{
					PlayerPrefs.SetFloat("uiScale", uiScale);
					StartCoroutine_Auto(UpdateQuality());
				}
				GUI.enabled = true;
				GUILayout.Label(RuntimeServices.op_Addition("x", uiScale.ToString()), GUILayout.Width(130));
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				var currentFonts = fonts;
				GUILayout.Label("Font:", labelRightStyle, GUILayout.Width(100));
				GUILayout.Space(labelSpace);
				var style = new GUIStyle(GUI.skin.GetStyle("FontButton"));
				var fontIndex = 0;
				// Each font is a toggle drawn in that font. Choosing a different one applies it to
				// the skin, the small wrap style and two named styles, and saves its name.
				for (; fontIndex < currentFonts.Length; fontIndex++)
				{
					var font = currentFonts[fontIndex];
					var on = font == GUI.skin.font;
					style.font = font;
					if (input.Toggle(on, "Abc", style) && !on)
					{
						GUI.skin.font = font;
						labelSmallWrapStyle.font = font;
						skin.GetStyle("CursorInfo").font = font;
						skin.GetStyle("SolidFadeOut").font = font;
						PlayerPrefs.SetString("font", font.name);
					}
				}
				// With fewer than four fonts, flexible space keeps the toggles packed to the left.
				if (currentFonts.Length < 4)
				{
					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal();
				GUILayout.Space(6);
				// optionLayout is advanced with Next only after toggles that are actually drawn,
				// so options hidden on mobile leave no gaps.
				var optionLayout = new ButtonFolder(3);
				GUILayout.BeginHorizontal();
				// Each toggle below saves its new state as 0 or 1 only when it changes. Softbodies
				// also switches cloth and hair animation on every creature.
				var newAnimateCloth = input.Toggle(animateCloth, "Softbodies", menuTripleButtonStyle);
				if (newAnimateCloth != animateCloth)
				{
					animateCloth = newAnimateCloth;
					PlayerPrefs.SetInt("animateCloth", !(newAnimateCloth) ? 0 : 1);
					Creature.EnableClothAndHair(newAnimateCloth);
				}
				optionLayout.Next();
				if (!(WORKAROUND_NO_MSAA_ON_MOBILE && mobile))
				{
					var newAntiAliasing = input.Toggle(antiAliasingChoice, "MSAA", menuTripleButtonStyle);
					if (newAntiAliasing != antiAliasingChoice)
					{
						antiAliasingChoice = newAntiAliasing;
						PlayerPrefs.SetInt("antiAliasing", !(newAntiAliasing) ? 0 : 1);
						StartCoroutine_Auto(UpdateQuality());
					}
					optionLayout.Next();
				}
				var newVsync = input.Toggle(vsyncChoice, "VSync", menuTripleButtonStyle);
				if (newVsync != vsyncChoice)
				{
					vsyncChoice = newVsync;
					PlayerPrefs.SetInt("vsync", newVsync == false ? 0 : 1);
					QualitySettings.vSyncCount = (newVsync == false ? 0 : 1);
				}
				optionLayout.Next();
				if (!mobile)
				{
					var newSsao = input.Toggle(ssaoChoice, "SSAO", menuTripleButtonStyle);
					if (newSsao != ssaoChoice)
					{
						ssaoChoice = newSsao;
						PlayerPrefs.SetInt("ssao", !(newSsao) ? 0 : 1);
						StartCoroutine_Auto(UpdateQuality());
					}
					optionLayout.Next();
				}
				var newShowFps = input.Toggle(showFps, "Show FPS", menuTripleButtonStyle);
				if (newShowFps != showFps)
				{
					showFps = newShowFps;
					// Show FPS also raises the target frame rate from 60 to 500.
					Application.targetFrameRate = (!(showFps) ? 60 : 500);
					PlayerPrefs.SetInt("showFps", !(newShowFps) ? 0 : 1);
				}
				if (!mobile)
				{
					optionLayout.Next();
					// Full Screen is only recorded here; it is saved and applied when Back is
					// pressed.
					fullScreenChoice = input.Toggle(fullScreenChoice, "Full Screen", menuTripleButtonStyle);
				}
				if (mobile)
				{
					optionLayout.Next();
					var canGoHD = true;
					GUI.enabled = canGoHD;
					var newCompact = input.Toggle(compactMode, "Compact", menuTripleButtonStyle);
					if (!(newCompact))
					{
						newCompact = !(canGoHD);
					}
					// Changing compact mode discards buttonBar and saves the choice.
					if (newCompact != compactMode)
					{
						compactMode = newCompact;
						buttonBar = null;
						PlayerPrefs.SetInt("compactMode", !(compactMode) ? 0 : 1);
					}
					GUI.enabled = true;
					optionLayout.Next();
					var newFastInventoryView = input.Toggle(fastInventoryView, "Fast Popups", menuTripleButtonStyle);
					if (newFastInventoryView != fastInventoryView)
					{
						fastInventoryView = newFastInventoryView;
						PlayerPrefs.SetInt("fastInventoryView", !(fastInventoryView) ? 0 : 1);
					}
				}
				GUILayout.EndHorizontal();
				// Fewer than two reported resolutions fall back to forcedResolutions. The slider
				// row appears only when there are at least two.
				var resolutions = Screen.resolutions;
				if (resolutions.Length <= 1)
				{
					resolutions = forcedResolutions;
				}
				var matchingResolution = -1;
				if (resolutions.Length > 1)
				{
					// In a web player the resolution can be changed only when full screen is
					// chosen.
					GUI.enabled = !Application.isWebPlayer || fullScreenChoice;
					GUILayout.BeginHorizontal();
					GUILayout.Label("Resolution:", labelRightStyle, GUILayout.Width(100));
					GUILayout.Space(labelSpace);
					var resolutionIndex = 0;
					// The slider starts at the stored width and height if they match a resolution.
					// When no width is stored (it is negative), it starts at the current screen
					// resolution instead; with no match it starts at index 0. Moving it writes
					// width, height and refresh rate straight back to the fields.
					for (; resolutionIndex < resolutions.Length; resolutionIndex++)
					{
						if (resolutions[resolutionIndex].width == resolutionWidth && resolutions[resolutionIndex].height == resolutionHeight)
						{
							matchingResolution = resolutionIndex;
						}
						if (resolutionWidth < 0)
						{
							if (resolutions[resolutionIndex].width == Screen.currentResolution.width)
							{
								if (resolutions[resolutionIndex].height == Screen.currentResolution.height)
								{
									matchingResolution = resolutionIndex;
								}
							}
						}
					}
					if (matchingResolution < 0)
					{
						matchingResolution = 0;
					}
					matchingResolution = Mathf.RoundToInt(input.HorizontalSlider(matchingResolution, 0, resolutions.Length - 1, 1, GUILayout.Width(100)));
					resolutionWidth = resolutions[matchingResolution].width;
					resolutionHeight = resolutions[matchingResolution].height;
					resolutionHz = resolutions[matchingResolution].refreshRate;
					// (native) is added when the width equals the reported native pixel width.
					GUILayout.Label(
						RuntimeServices.op_Addition(
							Util.ResolutionLabel(resolutions[matchingResolution]),
							resolutions[matchingResolution].width != DisplayMetricsAndroid.WidthPixels ? string.Empty : " (native)"),
						GUILayout.Width(120)
					);
					GUILayout.EndHorizontal();
					GUI.enabled = true;
				}
				GUILayout.Space(6);
				if (BackButton())
				{
					// A resolution counts as changed when it differs from the stored values, which
					// default to -1, -1 and 0 when unset. Everything is saved first. The screen is
					// then reset only for a positive width and a valid index, and only when the
					// resolution or the full-screen state actually differs.
					var resolutionChanged = resolutionWidth != PlayerPrefs.GetInt("resolutionWidth", -1) ||
					                    resolutionHeight != PlayerPrefs.GetInt("resolutionHeight", -1) ||
					                    resolutionHz != PlayerPrefs.GetInt("resolutionHz", 0);
					PlayerPrefs.SetInt("resolutionWidth", resolutionWidth);
					PlayerPrefs.SetInt("resolutionHeight", resolutionHeight);
					PlayerPrefs.SetInt("resolutionHz", resolutionHz);
					PlayerPrefs.SetInt("fullScreenChoice", fullScreenChoice == false ? 0 : 1);
					if (resolutionWidth > 0)
					{
						if (resolutions.Length > matchingResolution)
						{
							if (matchingResolution >= 0)
							{
								if (Screen.fullScreen != fullScreenChoice || resolutionChanged)
								{
									Screen.SetResolution(resolutionWidth, resolutionHeight, fullScreenChoice, resolutionHz);
									StartCoroutine_Auto(UpdateQuality());
								}
							}
						}
					}
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.OptionsAudio)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label("Volume", labelRightStyle);
				GUILayout.Space(20);
				// from holds each slider's previous value, so one changed flag covers all four
				// sliders. Any change applies the master volume to AudioListener, saves all four
				// values and broadcasts OnVolumeChange.
				var from = volume;
				volume = input.HorizontalSlider(volume, 0, 1, 0.05f, GUILayout.Width(170));
				var changed = (from != volume);
				GUILayout.Space(40);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Main Music", labelRightStyle);
				GUILayout.Space(20);
				from = volumeMusic;
				volumeMusic = input.HorizontalSlider(volumeMusic, 0, 1, 0.05f, GUILayout.Width(170));
				changed = (changed || from != volumeMusic);
				GUILayout.Space(40);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Shop Music", labelRightStyle);
				GUILayout.Space(20);
				from = volumeMusicSpecial;
				volumeMusicSpecial = input.HorizontalSlider(volumeMusicSpecial, 0, 1, 0.05f, GUILayout.Width(170));
				changed = ( changed || from != volumeMusicSpecial);
				GUILayout.Space(40);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("UI", labelRightStyle);
				GUILayout.Space(20);
				from = volumeUI;
				volumeUI = input.HorizontalSlider(volumeUI, 0, 1, 0.05f, GUILayout.Width(170));
				changed = (changed || from != volumeUI);
				GUILayout.Space(40);
				GUILayout.EndHorizontal();
				if (changed)
				{
					AudioListener.volume = volume;
					PlayerPrefs.SetFloat("volume", volume);
					PlayerPrefs.SetFloat("volumeMusic", volumeMusic);
					PlayerPrefs.SetFloat("volumeMusicSpecial", volumeMusicSpecial);
					PlayerPrefs.SetFloat("volumeUI", volumeUI);
					Util.BroadcastMessageAll("OnVolumeChange");
				}
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.OptionsGame)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label("Default name:");
				GUILayout.FlexibleSpace();
				// The default name is limited to maxNameLength characters and saved on every
				// change.
				var newName = input.TextField(defaultPlayerName, maxNameLength, GUILayout.Width(198));
				if (newName != defaultPlayerName)
				{
					defaultPlayerName = newName;
					PlayerPrefs.SetString("defaultPlayerName", defaultPlayerName);
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if (input.Button("Pet names..."))
				{
					GoInto(WMenu.OptionsGamePets);
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Units:");
				GUILayout.FlexibleSpace();
				if (input.Button(cycleIcon, toolButtonStyle))
				{
					// Units cycles through the enum by index and wraps to the first value after
					// the last; with three values, index 2 goes back to 0.
					unitsOfMeasure = (Units)((Convert.ToInt32(unitsOfMeasure) + 1) % Enum.GetValues(typeof(Units)).Length);
				}
				GUILayout.Label(Util.Uncamel(unitsOfMeasure.ToString()));
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Post high scores:");
				GUILayout.FlexibleSpace();
				if (input.Button(cycleIcon, toolButtonStyle))
				{
					// The posting threshold cycles Never (-1), Always (0), 10000, 25000, 50000 and
					// back to Never. Any other stored value jumps to the next step above it, so
					// 12000 becomes 25000.
					if (postScoreThreshold < 0)
					{
						postScoreThreshold = 0;
					}
					else if (postScoreThreshold < 10000)
					{
						postScoreThreshold = 10000;
					}
					else if (postScoreThreshold < 25000)
					{
						postScoreThreshold = 25000;
					}
					else if (postScoreThreshold < 50000)
					{
						postScoreThreshold = 50000;
					}
					else
					{
						postScoreThreshold = -1;
					}
					PlayerPrefs.SetInt("postScoreThreshold", postScoreThreshold);
				}
				if (postScoreThreshold < 0)
				{
					GUILayout.Label("Never", GUILayout.Width(150));
				}
				else if (postScoreThreshold == 0)
				{
					GUILayout.Label("Always", GUILayout.Width(150));
				}
				else
				{
					GUILayout.Label(RuntimeServices.op_Addition(postScoreThreshold, " and above"), GUILayout.Width(150));
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Speed:");
				GUILayout.FlexibleSpace();
				// Speed snaps to quarter steps between 0.75 (0.1 in debug mode) and 2, so 1.3 on
				// the slider becomes 1.25. It is saved, together with the units, when Back is
				// pressed.
				gameSpeed = Mathf.RoundToInt(4*input.HorizontalSlider(gameSpeed, !Player.InDebugMode() ? 0.75f : 0.1f, 2f, 0.25f, GUILayout.Width(140)))/4f;
				GUILayout.Label(RuntimeServices.op_Addition("x", gameSpeed.ToString()), GUILayout.Width(50));
				GUILayout.EndHorizontal();
				// Reset Tutorial is enabled only when some tutorial has been done. It clears the
				// record and queues the two opening tutorials again.
				GUI.enabled = tutorialsDone.Length > 0;
				GUILayout.BeginHorizontal();
				if (input.Button("Reset Tutorial"))
				{
					tutorialsDone = new string[0];
					PlayerPrefs.SetString("tutorialsDone", string.Empty);
					GiveTutorial("hello", "I'm free! I am in your debt. I will grant one wish!");
					GiveTutorial("hello2", "Oops, sorry, I lost my wishbone.");
				}
				GUI.enabled = true;
				if (input.Button("Delete Saved Game..."))
				{
					// nextMenu is set to this menu so the delete screen returns here.
					nextMenu = menu;
					GoInto(WMenu.DeleteGame);
				}
				GUILayout.EndHorizontal();
				GUILayout.Space(6);
				if (BackButton())
				{
					PlayerPrefs.SetFloat("gameSpeed", gameSpeed);
					PlayerPrefs.SetInt("unitsOfMeasure", (int)unitsOfMeasure);
					GoBackInMenu();
					SkipTutorial("hello");
				}
			}
			else if (shownMenu == WMenu.OptionsGamePets)
			{
				var pets = new[] { "kitten", "little dog", "baby spider monkey", "wolf pup" };
				var defaults = new[] { "Cat", "Dog", "Monkey", "Wolf" };
				var petIndex = 0;
				for (; petIndex < pets.Length; petIndex++)
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label(RuntimeServices.op_Addition(defaults[petIndex], ":"), GUILayout.Width(100));
					GUILayout.FlexibleSpace();
					var pet = pets[petIndex];
					// Each of the four fixed pets gets a text field. Missing dictionary entries
					// are created empty first so the indexer can read them.
					if (defaultPetName.ContainsKey(pet) == false)
					{
						defaultPetName.Add(pet, string.Empty);
					}
					defaultPetName[pet] = input.TextField(defaultPetName[pet],
						maxNameLength, GUILayout.Width(198));
					GUILayout.EndHorizontal();
				}
				GUILayout.Space(6);
				if (BackButton())
				{
					// On Back, every entry in the dictionary is saved under defaultName- plus the
					// pet key. petsNamed lists the keys joined by commas, for example kitten,wolf
					// pup for two entries.
					var t = string.Empty;
					foreach (var kvp in defaultPetName)
					{
						if (t != string.Empty)
						{
							t = RuntimeServices.op_Addition(t, ",");
						}
						t = RuntimeServices.op_Addition(t, kvp.Key);
						PlayerPrefs.SetString(RuntimeServices.op_Addition("defaultName-", kvp.Key), kvp.Value);
					}
					PlayerPrefs.SetString("petsNamed", t);
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.Store)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label(
					RuntimeServices.op_Addition(
						RuntimeServices.op_Addition("\"Once you have bought a pair of classes, you can play those classes as often as you like, ",
						"on all your Android devices."),
						" Thanks for supporting this game!\" -- Miteren"),
					labelSmallWrapStyle
				);
				// The icon rect starts as 50 by 50 from layout, then grows by 25 each way with its
				// origin moved 5 up and left, so the image spills over its neighbours.
				var iconRect = GUILayoutUtility.GetRect(50, 50);
				iconRect.xMin += -5;
				iconRect.xMax += 20;
				iconRect.yMin += -5;
				iconRect.yMax += 20;
				GUI.DrawTexture(iconRect, miterenIcon);
				GUILayout.EndHorizontal();
				// Store buttons are disabled while a billing request is waiting.
				GUI.enabled = !InAppBilling.Waiting();
				scrollStore.Begin();
				var i = 0;
				// Products are fetched by index until the first null. If even index 0 is null, a
				// message says the store is busy.
				do
				{
					var info = InAppBilling.GetClassProductInfo(i);
					if (info == null)
					{
						if (i == 0)
						{
							GUILayout.Label(
								"The App Store appears busy right now. Please come back later."
							);
						}
						break;
					}
					StoreProductButton(info);
					i++;
				} while (true);
				scrollStore.End();
				GUILayout.BeginHorizontal();
				GUI.enabled = !InAppBilling.Waiting();
				if (input.Button("Recover...", menuDualButtonStyle))
				{
					// Recover starts a restore of past transactions and moves to the Purchasing
					// screen, which waits for it to finish.
					InAppBilling.RestoreTransactions();
					GoInto(WMenu.Purchasing);
				}
				GUI.enabled = true;
				GUILayout.FlexibleSpace();
				if (BackButton(menuDualButtonStyle))
				{
					GoBackInMenu();
				}
				GUILayout.EndHorizontal();
			}
			else if (shownMenu == WMenu.EnterGuildInfo || shownMenu == WMenu.EnterGuildInfoFromMiterenCreature)
			{
				GUILayout.Label("If you have bought the Desura version, you can 'Connect' on Desura to get an account in the web version.", labelCenterWrapStyle);
				if (Application.loadedLevel == Levels.Loader && !Application.isWebPlayer && !Application.isEditor)
				{
					GUILayout.Label("Enter the Guild Login details provided to you with this preview.", labelCenterWrapStyle);
				}
				else
				{
					GUILayout.Label("Enter the Guild Login details that you received in email when you purchased membership.", labelCenterWrapStyle);
				}
				GUILayout.Space(8);
				// All login fields are disabled while a login request runs.
				GUI.enabled = !allipaca.IsProcessing();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Guild Email:");
				// The trimmed email is saved on every change; the password is kept only in memory.
				var newName = input.TextField(guildEmail, 255, GUILayout.Width(190)).Trim();
				if (newName != guildEmail)
				{
					guildEmail = newName;
					PlayerPrefs.SetString("guildEmail", guildEmail);
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Guild Password:");
				guildPassword = input.PasswordField(guildPassword, 255, GUILayout.Width(190));
				GUILayout.EndHorizontal();
				if (!string.IsNullOrEmpty(allipaca.lastResult))
				{
					GUILayout.Label(allipaca.lastResult, labelCenterWrapStyle);
				}
				GUILayout.Space(6);
				GUILayout.BeginHorizontal();
				// A successful registration closes this menu on its own and clears the typed
				// password.
				if (BackButton() || allipaca.IsRegistered())
				{
					guildPassword = string.Empty;
					GoBackInMenu();
				}
				// Reset Password needs an @ after at least one character. Login also needs a
				// non-empty password. Both checks build on GUI.enabled, so the processing lock
				// still applies.
				GUI.enabled = GUI.enabled && guildEmail.IndexOf("@") > 0;
				if (input.Button("Reset Password"))
				{
					StartCoroutine_Auto(allipaca.ResetLoginDetails(guildEmail));
				}
				GUI.enabled = GUI.enabled && !(RuntimeServices.EqualityOperator(guildPassword, string.Empty));
				if (input.Button("Login"))
				{
					// The plain password is never stored. An MD5 of the email, a fixed string and
					// the password is saved instead, or an empty value when the password is empty.
					// The login then starts and the field is cleared.
					guildPassword = guildPassword.Trim();
					if (!(string.IsNullOrEmpty(guildPassword)))
					{
						var pw = new MD5(RuntimeServices.op_Addition(RuntimeServices.op_Addition(guildEmail, "SALT_PLACEHOLDER"), guildPassword));
						PlayerPrefs.SetString("guildPassword", (string)pw);
					}
					else
					{
						PlayerPrefs.SetString("guildPassword", string.Empty);
					}
					StartLogin();
					guildPassword = string.Empty;
				}
				GUI.enabled = true;
				GUILayout.EndHorizontal();
				// Quit Game is offered only on the loader level of a standalone build.
				if (Application.loadedLevel == Levels.Loader && !Application.isWebPlayer && !Application.isEditor && input.Button("Quit Game"))
				{
					Application.Quit();
				}
			}
			else if (shownMenu == WMenu.JoinGuild || shownMenu == WMenu.JoinGuildFriend || shownMenu == WMenu.JoinGuildFromMiterenCreature)
			{
				if (menu == WMenu.JoinGuild)
				{
					newFriend = string.Empty;
					GUILayout.Label("Joining the Guild will give you access to extra statistics, and allow you to explore " +
					                "the whole of the Dungeons of MiterenHack.", labelCenterWrapStyle);
				}
				else if (menu == WMenu.JoinGuildFriend)
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label("Email of friend:", GUILayout.ExpandWidth(false));
					newFriend = input.TextField(newFriend, 100, GUILayout.ExpandWidth(true));
					GUILayout.EndHorizontal();
					GUI.enabled = newFriend.Length > 5 && newFriend.IndexOf("@"[0]) > 0 && newFriend.IndexOf("."[0]) >= 0;
				}
				else
				{
					newFriend = string.Empty;
					GUILayout.Label("Once you have joined the Guild, Miteren will forever let you go deep into the Dungeons.",
						labelCenterWrapStyle);
				}
				GUILayout.Label("Membership is only $10", labelBigCenterStyle);
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				var inGame = Application.loadedLevel == Levels.Game;
				// In game the payment opens in a popup window, and the button text warns about
				// that.
				var buttonText = !(inGame) ? "You will receive login details via email" : "opens in popup to preserve your game\ncheck your browser doesn't block it";
				if (input.Button(new GUIContent(
					        buttonText, payPal), "PayPalButton")
				)
				{
					// DoPayPal is started by name so the waiting screen can stop it by the same
					// name.
					StartCoroutine("DoPayPal", inGame);
					GoInto(WMenu.WaitingForPaypal);
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				if (inGame)
				{
					GUILayout.Label("You will also receive a password in email.", labelCenterWrapStyle);
				}
				GUI.enabled = true;
				GUILayout.Space(6);
				if (BackButton())
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.PayToProceed)
			{
				ClassProductInfo info = null;
				// The offer uses the first product whose class list contains the label of the
				// original creature's type. The loop ends with info null when no product matches.
				if (Player.originalCreature)
				{
					var monsterLabel1 = Player.originalCreature.monsterType.Label1();
					var i = 0;
					do
					{
						info = InAppBilling.GetClassProductInfo(i);
						if (info == null || Array.IndexOf(info.classes, monsterLabel1) >= 0)
						{
							break;
						}
						i++;
					} while (true);
					if (info != null)
					{
						// The message mentions the dungeon's monster and item totals when a
						// dungeon instance exists, and a general phrase otherwise.
						GUILayout.Label(
							new GUIContent(
								"\"Hi, I'm Miteren.\nWell done getting your " + monsterLabel1 + " this far! Please buy the '" + info.label + "' upgrade to keep exploring." +
								" Once you have bought a pair of classes, you can play those classes as often as you like, on all your " + "Android " + "devices." +
								" There are 3000ft of dungeon to explore plus 2 side branches, " +
								(!(Dungeon.instance) ? "and loads of monsters and loot to find!" : Dungeon.instance.TotalMonsters() + " different creatures, and " + Dungeon.instance.TotalItems() + " different items of loot!") +
								" Thanks for supporting this game!" + "\" -- Miteren",
								miterenIcon),
							labelSmallWrapStyle
						);
					}
				}
				else
				{
					GUILayout.Label("Game requires upgraded class");
				}
				GUILayout.Space(5);
				StoreProductButton(info);
				if (AllowWebLogin())
				{
					if (input.Button("I'm already a Guild member..."))
					{
						GoInto(WMenu.EnterGuildInfo);
					}
				}
				if (input.Button("Back"))
				{
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.Purchasing)
			{
				// The screen closes itself once billing is idle with no error. Otherwise it shows
				// Waiting or the error, and Back returns straight to the main menu.
				if (!(InAppBilling.Waiting()) && RuntimeServices.EqualityOperator(InAppBilling.lastError, string.Empty))
				{
					GoBackInMenu();
				}
				GUILayout.Label(!(InAppBilling.Waiting()) ? InAppBilling.lastError : "Waiting...", labelWrapStyle);
				if (BackButton())
				{
					GoBackTo(WMenu.Main);
				}
			}
			else if (shownMenu == WMenu.WaitingForPaypal)
			{
				// The welcome appears only when newFriend is empty, so a gift purchase stays on
				// this screen until an error or Cancel.
				if (allipaca.IsRegistered() && string.IsNullOrEmpty(newFriend))
				{
					GUILayout.Label("Welcome to the MiterenHackers Guild!", labelCenterStyle);
					GUILayout.Space(6);
					if (BackButton())
					{
						GoBackInMenu();
					}
				}
				else if (!(string.IsNullOrEmpty(paypalError)))
				{
					GUILayout.Label(paypalError, labelCenterWrapStyle);
					GUILayout.Space(6);
					if (BackButton())
					{
						GoBackInMenu();
					}
				}
				else
				{
					GUILayout.Label("Waiting for PayPal...", labelCenterStyle);
					if (Application.loadedLevel == Levels.Game)
					{
						GUILayout.Label("(in other window)", labelCenterStyle);
					}
					GUILayout.Space(6);
					if (input.Button("Cancel"))
					{
						// Cancel stops the payment coroutine and shows a message saying the sale
						// may still arrive by email.
						StopCoroutine("DoPayPal");
						paypalError = "PayPal did not notify of a sale. If you did confirm the purchase, you may need to wait a while. You will eventually receive an email with login details. Sorry about this!";
					}
				}
			}
			else if (shownMenu == WMenu.CDKey)
			{
				GUILayout.Label("Enter your game key to enable the full dungeon:", labelCenterWrapStyle);
				// The key field holds at most 29 characters. The key counts as correct only with
				// at least 25 characters and a passing CDK.Chck.
				guildKey = input.TextField(guildKey, 29, "CDkey");
				var isCorrectCDKey = guildKey.Length >= 25 && CDK.Chck(guildKey);
				GUILayout.BeginHorizontal();
				if (Application.loadedLevel == Levels.Game)
				{
					if (input.Button("Back", "UnspacedButton"))
					{
						mode = UIMode.None;
					}
				}
				else
				{
					// On the loader, Play Demo is disabled once a correct key is entered;
					// otherwise it discards the key and returns to the main menu.
					GUI.enabled = !isCorrectCDKey;
					if (input.Button("Play Demo", "UnspacedButton"))
					{
						guildKey = string.Empty;
						GoBackTo(WMenu.Main);
					}
					GUI.enabled = true;
				}
				if (input.Button("Help", "UnspacedButton"))
				{
					DoHelp("gamekey");
				}
				GUI.enabled = isCorrectCDKey;
				if (input.Button("OK", "UnspacedButton"))
				{
					// OK is enabled only for a correct key. It stores the key and writes
					// PlayerPrefs to disk before returning to the main menu.
					PlayerPrefs.SetString("guildKey", guildKey);
					PlayerPrefs.Save();
					GoBackTo(WMenu.Main);
				}
				GUILayout.EndHorizontal();
			}
			else if (shownMenu == WMenu.Error)
			{
				// The error screen adds a warning about broken saves on preview builds.
				GUILayout.Label(error, labelCenterWrapStyle);
				if (serverVersion == ServerVersion.Next)
				{
					GUILayout.Label("Note that with the Preview version, save files usually break across builds.", labelCenterWrapStyle);
				}
				if (input.Button("Send failed save file..."))
				{
					// The failed save is sent after stepping back out of the error menu.
					GoBackInMenu();
					StartCoroutine_Auto(SendBugReport(Dungeon.LastGameSaveData(), false));
				}
				GUILayout.Space(6);
				if (BackButton())
				{
					// Back first leaves the error, then also leaves Loading if that is where it
					// landed. It falls back to the main menu if menu mode has ended.
					GoBackInMenu();
					if (menu == WMenu.Loading)
					{
						GoBackInMenu();
					}
					if (mode != UIMode.Menus)
					{
						GoBackTo(WMenu.Main);
					}
				}
			}
			else if (shownMenu == WMenu.SendGame)
			{
				// The send request is finished once its response arrives. A reply not starting
				// with Bad closes the menu, and a Bad reply is shown. Cancel disposes the request
				// before going back.
				if (pastebin != null && pastebin.isDone)
				{
					if (!pastebin.text.StartsWith("Bad"))
					{
						GoBackInMenu();
					}
					else
					{
						GUILayout.Label(pastebin.text);
					}
					GUILayout.Space(6);
					if (BackButton())
					{
						GoBackInMenu();
					}
				}
				else
				{
					GUILayout.Label("Sending...");
					GUILayout.Space(6);
					if (input.Button("Cancel"))
					{
						if (pastebin != null)
						{
							pastebin.Dispose();
						}
						pastebin = null;
						GoBackInMenu();
					}
				}
			}
			else if (shownMenu == WMenu.VersionError)
			{
				// A save newer than this build's save version can't be loaded; an older one can
				// only be deleted.
				if (loadPending.version > Dungeon.saveVersion)
				{
					GUILayout.Label("Somehow you are running an older version\nthan required for this game.", labelCenterStyle);
				}
				else
				{
					GUILayout.Label("That game file is old.\nYou will need to use an old version\nof MiterenHack to play it.", labelCenterStyle);
					if (input.Button(RuntimeServices.op_Addition("Delete ", loadPending.name)))
					{
						Dungeon.DeleteSavedGame(loadPending.id);
						loadPending = null;
						GoBackInMenu();
					}
				}
				GUILayout.Space(6);
				if (BackButton())
				{
					loadPending = null;
					GoBackInMenu();
				}
			}
			else if (shownMenu == WMenu.Starting || shownMenu == WMenu.Loading)
			{
				if (shownMenu == WMenu.Starting)
				{
					// Starting a new game passes the chosen mode to Dungeon and clears any pending
					// load and preselected class.
					Dungeon.gameMode = gameMode;
					Dungeon.testNoLoader = false;
					Dungeon.ClearGameToLoad();
					Dungeon.prechooseClass = String.Empty;
				}
				// The screen is kept awake while loading.
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				GUILayout.Space(20);
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				// A pending save of another version only shows Loading and never starts a load
				// here.
				if (loadPending != null && loadPending.version != Dungeon.saveVersion)
				{
					GUILayout.Label("Loading...");
				}
				else if (Application.CanStreamedLevelBeLoaded(Levels.Game))
				{
					GUILayout.Label("Loading...");
					// The load starts on the Repaint event. mode records whether this is a new
					// game or a file load, and loadingGame is set only for a file load that is not
					// a reload.
					if (Event.current.type == EventType.Repaint)
					{
						mode = (menu != WMenu.Starting ? UIMode.LoadingFile : UIMode.NewGame);
						Dungeon.loadingGame = (!(Dungeon.reloadingGame) && menu == WMenu.Loading);
						if (mobile)
						{
							// Mobile defers the level load to the next frame.
							StartCoroutine_Auto(LoadLevelNextFrame(Levels.Game));
						}
						else
						{
							var animationIndex = 0;
							var animations = loadingAnimations;
							var animationCount = animations.Length;
							while (animationIndex < animationCount)
							{
								var a = animations[animationIndex];
								// Loading animations play their default clip for a new game, or
								// when they have only one clip; otherwise they play
								// loadingGameAnimation.
								if (Dungeon.loadingGame == false || a.GetClipCount() == 1)
								{
									a.Play();
								}
								else
								{
									a.Play(loadingGameAnimation);
								}
								animationIndex++;
							}
							// Elsewhere the game level loads asynchronously at low background
							// priority.
							Application.backgroundLoadingPriority = ThreadPriority.Low;
							var async = Application.LoadLevelAsync(Levels.Game);
							async.priority = 0;
						}
					}
				}
				else
				{
					// While the level is still streaming, its progress is shown as a whole
					// percent, so 0.437 shows 43%, above the version news.
					newsScroll.Begin();
					GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(
						"Loading... ", Mathf.FloorToInt(Application.GetStreamProgressForLevel(Levels.Game)*100)),
						"%\n\n"), versionNews.text.Trim()), labelWrapStyle);
					newsScroll.End();
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.Space(20);
			}
			if (classPopup != null)
			{
				var wasClassIndex = preferredClassIndex;
				preferredClassIndex = classPopup.Select() - 1;
				if (wasClassIndex != preferredClassIndex)
				{
					preferredClass = null;
					alignmentPopup = null;
					preferredAlignmentIndex = 0;
					preferredAlignment = preferredClass.alignments[preferredAlignmentIndex];
				}
			}
			EndPopup();
		}
	}
}
