using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Menu navigation and the helpers the menu screens of DoMenus draw with. Menus form a stack:
/// GoInto pushes the current screen, GoBackInMenu returns to the one below.
/// </summary>
public partial class WI : MonoBehaviour {
	/// <summary>
	/// The program starts on the main menu; Dungeon.StartGameRoutine treats a game scene reached
	/// while the menus are up as a test run without the loader.
	/// </summary>
	[NonSerialized]
	public static WMenu menu = WMenu.Main;

	/// <summary>
	/// The screen the DeleteGame screen goes on to once a slot is free.
	/// </summary>
	[NonSerialized]
	public static WMenu nextMenu = WMenu.Main;

	[NonSerialized]
	private static Stack<WMenu> menuStack = new Stack<WMenu>();

	/// <summary>
	/// Titles indexed by WMenu; the Help screen replaces its own with the page's title.
	/// </summary>
	[NonSerialized]
	public static string[] menuTitle = MenuTitles();

	[NonSerialized]
	public static GameMode gameMode = GameMode.Single;

	[NonSerialized]
	public static string[] gameModeLabel = { "Single Player", "Co-op", "Compete" };

	[NonSerialized]
	public static string[] gameModeDescription = {
		"Explore the dungeon alone.",
		"Explore the same dungeon together with your friends, and help each other out.",
		"Explore copies of the same dungeon as your friends, and see who gets furthest."
	};

	public string storeUrl = "http://www.dungeon-guild.example/buy";

	public Texture2D miterenIcon;

	private static string[] MenuTitles() {
		var names = Enum.GetNames(typeof(WMenu));
		var titles = new string[names.Length];
		for (var i = 0; i < names.Length; i++) titles[i] = Util.Uncamel(names[i].Replace("FromMiterenCreature", string.Empty));
		titles[(int)WMenu.Main] = string.Empty;
		titles[(int)WMenu.Starting] = "New Game";
		titles[(int)WMenu.OptionsVideo] = "Graphics";
		titles[(int)WMenu.OptionsAudio] = "Sound";
		titles[(int)WMenu.OptionsGame] = "Game Options";
		titles[(int)WMenu.OptionsControls] = "Controls";
		titles[(int)WMenu.OptionsGamePets] = "Pet Names";
		titles[(int)WMenu.ChooseGame] = "Continue Game";
		titles[(int)WMenu.VersionError] = "Old Game File";
		titles[(int)WMenu.SendGame] = "Sending";
		titles[(int)WMenu.EnterGuildInfo] = titles[(int)WMenu.EnterGuildInfoFromMiterenCreature] = "Guild Login";
		return titles;
	}

	/// <summary>
	/// Opens a menu screen above the current one.
	/// </summary>
	public static void GoInto(WMenu m) {
		if (mode == UIMode.Menus && menu != WMenu.None && menu != m) menuStack.Push(menu);
		menu = m;
		mode = UIMode.Menus;
		if (input != null) input.SetFocus(-1);
	}

	/// <summary>
	/// Returns to the screen below; with none below, the menus close in a game and the main menu
	/// shows in the loader.
	/// </summary>
	public virtual void GoBackInMenu() {
		if (input != null) input.SetFocus(-1);
		if (menuStack.Count > 0) menu = menuStack.Pop();
		else if (Application.loadedLevel != Levels.Loader && Dungeon.instance) {
			menu = WMenu.None;
			mode = UIMode.None;
		} else menu = WMenu.Main;
	}

	/// <summary>
	/// Returns to the given screen, dropping those above it; if it is not on the stack it becomes
	/// the only screen.
	/// </summary>
	public static void GoBackTo(WMenu m) {
		while (menuStack.Count > 0 && menu != m) menu = menuStack.Pop();
		if (menu != m) {
			menuStack.Clear();
			menu = m;
		}
		mode = UIMode.Menus;
		if (input != null) input.SetFocus(-1);
	}

	/// <summary>
	/// The in-game menu (game menu key or button).
	/// </summary>
	public static void DoMainMenu() {
		menuStack.Clear();
		menu = WMenu.None;
		GoInto(WMenu.Main);
		Sound.UIconfirm.PlayUI();
	}

	/// <summary>
	/// Shows the Error screen with the message; the screen offers to send the failed save file.
	/// </summary>
	public static void FatalError(string message) {
		Debug.LogError(message);
		error = message;
		GoInto(WMenu.Error);
	}

	/// <summary>
	/// Saves the game and returns to the loader's main menu.
	/// </summary>
	public static void SaveAndQuit() {
		Dungeon.instance.Save();
		PlayerPrefs.Save();
		gameStarted = false;
		menuStack.Clear();
		menu = WMenu.Main;
		mode = UIMode.Menus;
		Application.LoadLevel(Levels.Loader);
	}

	/// <summary>
	/// Loads a saved game, or shows the VersionError screen when it was saved by another version.
	/// </summary>
	private void LoadGame(GameInfo g) {
		loadPending = g;
		if (g.version != Dungeon.saveVersion) {
			GoInto(WMenu.VersionError);
			return;
		}
		Dungeon.SetGameToLoad(g.id);
		gameMode = g.gameMode;
		Dungeon.gameMode = g.gameMode;
		Dungeon.reloadingGame = false;
		GoInto(WMenu.Loading);
	}

	private IEnumerator LoadLevelNextFrame(int level) {
		yield return null;
		Application.LoadLevel(level);
	}

	/// <summary>
	/// A button for a saved game: prefix and name, then class, depth and when it was saved.
	/// </summary>
	private bool GameButton(string prefix, GameInfo g, string suffix = null) {
		var text = prefix + g.name + (string.IsNullOrEmpty(suffix) ? string.Empty : " - " + suffix);
		text += "\n" + g.info + ", " + Util.TimeString(g.time) + ", " + g.timeStamp.ToString("g");
		return input.Button(text);
	}

	/// <summary>
	/// The screen's back button; the back key presses it too.
	/// </summary>
	private bool BackButton(string text = "Back") {
		return BackButton(text, GUI.skin.button);
	}

	private bool BackButton(GUIStyle style) {
		return BackButton("Back", style);
	}

	private bool BackButton(string text, GUIStyle style) {
		var pressed = input.Button(ButtonGUIContent(input.back, text), style);
		if (!pressed && input.back.UpEvent()) {
			input.back.ClearEvents();
			pressed = true;
		}
		if (pressed) Sound.UIcancel.PlayUI();
		return pressed;
	}

	/// <summary>
	/// A button's content with the icon of the key that also presses it, when there is one.
	/// </summary>
	private GUIContent ButtonGUIContent(GameInputKey key, string text) {
		Texture2D icon = null;
		if (key != null && !mobile && keyCodeDict != null) keyCodeDict.TryGetValue(key.key, out icon);
		return new GUIContent(text, icon);
	}

	/// <summary>
	/// The busy animation's current frame.
	/// </summary>
	private Texture2D BusyIcon() {
		if (busyIconLoop == null || busyIconLoop.Length == 0) return null;
		return busyIconLoop[Mathf.FloorToInt(Time.realtimeSinceStartup / Mathf.Max(0.01f, busyIconLoopTime)) % busyIconLoop.Length];
	}

	/// <summary>
	/// White pulsing towards the UI colour, to draw attention to a control.
	/// </summary>
	private Color PulseColor() {
		return Color.Lerp(Color.white, uiColor, (Mathf.Sin(6 * Time.realtimeSinceStartup) + 1) / 2);
	}

	private void BuyButton(string text) {
		if (input.Button(text)) GoInto(WMenu.Store);
	}

	/// <summary>
	/// The store's offer for a pair of classes; buying starts the store's purchase and waits on
	/// the Purchasing screen.
	/// </summary>
	private void StoreProductButton(ClassProductInfo info) {
		if (info == null) {
			GUILayout.Label("This upgrade is not available right now.", labelCenterWrapStyle);
			return;
		}
		if (input.Button(new GUIContent(info.label + "\n" + string.Join(", ", info.classes), classProductIcons != null && classProductIcons.Length > 0 ? classProductIcons[0] : null))) {
			InAppBilling.Purchase(info);
			GoInto(WMenu.Purchasing);
		}
	}

	private void OpenURL(string url, bool newWindow) {
		Debug.Log("Opening " + url + (newWindow ? " in a new window" : string.Empty));
		Application.OpenURL(url);
	}

	/// <summary>
	/// Opens the Help screen on a page of the HelpTexts.
	/// </summary>
	private void DoHelp(string page) {
		helpStack.Clear();
		helpScrollStack.Clear();
		helpStack.Push(page);
		helpScrollStack.Push(Vector2.zero);
		helpScroll.ScrollToTop();
		GoInto(WMenu.Help);
	}

	/// <summary>
	/// An image of the help pages, by its path without ".png", from the "/HtmlImages" resources.
	/// </summary>
	private Texture HtmlImage(string path) {
		if (!htmlImageObject) {
			var go = GameObject.Find("/HtmlImages");
			if (go) htmlImageObject = go.GetComponent<ResourcesObject>();
			if (!htmlImageObject) return null;
		}
		return htmlImageObject.Find(Path.GetFileName(path)) as Texture;
	}

	/// <summary>
	/// An icon rendered by Dungeon.RenderIcons from its extra models, such as a belief's symbol.
	/// </summary>
	public static Texture GetExtraIcon(string iconName) {
		Texture t = null;
		if (Dungeon.extraIcon != null) Dungeon.extraIcon.TryGetValue(iconName, out t);
		return t;
	}

	/// <summary>
	/// Opens a menu frame of the given area. With Center the area's y is the frame's middle; an
	/// area without height reaches to the bottom of the screen.
	/// </summary>
	private void BeginPopup(string title, Rect area, MenuAlign align = MenuAlign.Center) {
		menuAlign = align;
		var r = area;
		if (r.width <= 0) r.width = screenWidth;
		if (r.height <= 0) r.height = screenHeight - r.y;
		else if (align == MenuAlign.Center) r.y = Mathf.Max(0, r.y - r.height / 2);
		else if (align == MenuAlign.Bottom) r.y = screenHeight - r.height;
		currentPopupArea = r;
		GUI.color = popupColor.a > 0 ? popupColor : Color.white;
		GUILayout.BeginArea(r);
		GUILayout.BeginVertical(string.IsNullOrEmpty(title) ? popupStyleFullUntitled : popupStyle);
		GUI.color = Color.white;
		if (!string.IsNullOrEmpty(title)) GUILayout.Label(title, popupTitleTextStyle);
	}

	private void EndPopup() {
		GUILayout.EndVertical();
		GUILayout.EndArea();
		GUI.color = Color.white;
	}

	private Rect FullscreenMessageArea() {
		return new Rect(screenWidth * 0.1f, screenHeight / 2, screenWidth * 0.8f, screenHeight * 0.5f);
	}

	private void FullscreenMessage(string text) {
		GUI.color = Color.white;
		GUI.Label(new Rect(0, screenHeight / 2 - 30, screenWidth, 60), text, labelBigCenterStyle);
	}

	/// <summary>
	/// Negative coordinates of a layout rect count from the right and bottom edges.
	/// </summary>
	private Rect AdjustScreenNegatives(Rect r) {
		if (r.x < 0) r.x += screenWidth;
		if (r.y < 0) r.y += screenHeight;
		return r;
	}

	/// <summary>
	/// F12: saves the screen to a PNG file beside the game.
	/// </summary>
	private IEnumerator TakeScreenShot() {
		yield return null;
		var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		var file = "Screenshot-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".png";
		File.WriteAllBytes(file, tex.EncodeToPNG());
		Destroy(tex);
		DoQuickMessage("Screenshot saved as " + file);
	}

	public static string Capitalize(string s) {
		return s.Capitalize();
	}

	/// <summary>
	/// Lines as sentences: each starts with a capital and ends with a full stop.
	/// </summary>
	public static string Sentencify(string text) {
		var lines = text.Split('\n');
		for (var i = 0; i < lines.Length; i++) {
			var l = lines[i].Trim().Capitalize();
			if (l.Length > 0 && ".!?\"".IndexOf(l[l.Length - 1]) < 0) l += ".";
			lines[i] = l;
		}
		return string.Join("\n", lines);
	}

	/// <summary>
	/// A guild nickname: 3 to 16 letters, digits, '-' or '_'.
	/// </summary>
	private bool ValidNick(string nick) {
		if (nick.Length < 3 || nick.Length > 16) return false;
		foreach (var c in nick) if (!char.IsLetterOrDigit(c) && c != '-' && c != '_') return false;
		return true;
	}

	/// <summary>
	/// Disconnects from the co-op game, as server or client.
	/// </summary>
	public virtual void StopNetwork() {
		if (Network.isServer || Network.isClient) Network.Disconnect();
		serverid = string.Empty;
	}
}
