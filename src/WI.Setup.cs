using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Setting up the UI, the options kept in PlayerPrefs, the display and quality settings, the
/// admin's debug windows and the UI part of a saved game.
/// </summary>
public partial class WI : MonoBehaviour {
	[NonSerialized] public static float brightness = 1;
	[NonSerialized] public static float gameSpeed = 1;
	[NonSerialized] public static float uiScale = 1;
	[NonSerialized] public static float volume = 1;
	[NonSerialized] public static float volumeMusic = 1;
	[NonSerialized] public static float volumeMusicSpecial = 1;
	[NonSerialized] public static float volumeUI = 1;
	[NonSerialized] public static bool vsyncChoice = true;
	[NonSerialized] public static int qualityChoice = -1;
	[NonSerialized] public static Units unitsOfMeasure = Units.Imperial;

	/// <summary>
	/// Scores below this are not posted; -1 posts none.
	/// </summary>
	[NonSerialized] public static int postScoreThreshold = 0;

	[NonSerialized] public static string defaultPlayerName = string.Empty;

	/// <summary>
	/// The name each kind of starting pet gets, keyed by the pet's monster label.
	/// </summary>
	[NonSerialized] public static Dictionary<string, string> defaultPetName = new Dictionary<string, string>();

	[NonSerialized] public static string guildEmail = string.Empty;
	[NonSerialized] public static string guildKey = string.Empty;
	[NonSerialized] public static string guildNick = string.Empty;

	/// <summary>
	/// The nickname being typed in the Guild Hall; it becomes guildNick once the server accepts it.
	/// </summary>
	[NonSerialized] public static string guildNickTry = string.Empty;

	public const int maxNameLength = 24;

	/// <summary>
	/// Speed of the targeting cursor moved by keys or joystick, in world units per second.
	/// </summary>
	public float locationCursorSpeed = 10;

	/// <summary>
	/// Offsets of the five drawing passes of a quick message: four shadows, then the text (0,0).
	/// </summary>
	private static readonly Vector2[] shadowOffset = { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1), Vector2.zero };

	private const bool WORKAROUND_NO_HIGHQUALITY_ON_MOBILE = true;
	private const bool WORKAROUND_NO_MSAA_ON_MOBILE = true;

	[NonSerialized]
	private static Flickable popupScroll = new Flickable();

	public virtual void Awake() {
		instance = this;
		mobile = (Application.isEditor && mobileInEditor) || mobileInDevBuild;
		quickMessages = new QuickMessage[0];
		messagesOld = new Queue<string>();
		floatingTexts = new FloatingText[0];
		tutorialsPendingKeys = new List<string>();
		tutorialsPending = new List<TutorialInfo>();
		tutorialsDone = PlayerPrefs.GetString("tutorialsDone").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		helpStack = new Stack<string>();
		helpScrollStack = new Stack<Vector2>();
		infoScroll = new[] { new Flickable(), new Flickable() };
		newsScroll = new Flickable(); guildNewsScroll = new Flickable(); hsScroll = new Flickable(); gfScroll = new Flickable();
		pfScroll = new Flickable(); spTradeLeft = new Flickable(); spTradeRight = new Flickable(); spMultiplayer = new Flickable();
		spMultiplayerSetup = new Flickable(); spChat = new Flickable(); spChooseGame = new Flickable(); wishScroll = new Flickable();
		helpScroll = new Flickable(); scrollStore = new Flickable(); logScroll = new Flickable(); svChat = new Flickable();
		chatLog = new List<ChatMessage>();
		chatMessage = string.Empty;
		if (guildFriends == null) guildFriends = new GuildFriend[0];
		tradeOfferItems = new ItemToSend[0];
		keyCodeDict = new Dictionary<KeyCode, Texture2D>();
		if (keyCodeIcons != null) foreach (var k in keyCodeIcons) keyCodeDict[k.key] = k.icon;
		joyAxisDict = new Dictionary<string, Texture2D>();
		if (joystickAxisIcons != null) foreach (var j in joystickAxisIcons) joyAxisDict[j.axis] = j.icon;
		lineRenderer = GetComponentInChildren<LineRenderer>();
		if (!lineRenderer) lineRenderer = new GameObject("AimLine").AddComponent<LineRenderer>();
		lineRenderer.gameObject.SetActive(false);
		fonts = fontsInit ?? new Font[0];
		serverAddr = PlayerPrefs.GetString("serverAddr", string.Empty);
		serverid = string.Empty;
		if (serverPort == 0) serverPort = 25002;
		LoadOptions();
		// Whatever ended the last game, the loader opens on its main menu.
		if (Application.loadedLevel == Levels.Loader && mode != UIMode.Menus) {
			menuStack.Clear();
			menu = WMenu.Main;
			mode = UIMode.Menus;
		}
	}

	private void LoadOptions() {
		brightness = PlayerPrefs.GetFloat("brightness", 1);
		gameSpeed = PlayerPrefs.GetFloat("gameSpeed", 1);
		uiScale = PlayerPrefs.GetFloat("uiScale", 1);
		volume = PlayerPrefs.GetFloat("volume", 1);
		volumeMusic = PlayerPrefs.GetFloat("volumeMusic", 1);
		volumeMusicSpecial = PlayerPrefs.GetFloat("volumeMusicSpecial", 1);
		volumeUI = PlayerPrefs.GetFloat("volumeUI", 1);
		qualityChoice = PlayerPrefs.GetInt("quality", -1);
		vsyncChoice = PlayerPrefs.GetInt("vsync", 1) != 0;
		antiAliasingChoice = PlayerPrefs.GetInt("antiAliasing", 0) != 0;
		animateCloth = PlayerPrefs.GetInt("animateCloth", mobile ? 0 : 1) != 0;
		ssaoChoice = PlayerPrefs.GetInt("ssao", 0) != 0;
		showFps = PlayerPrefs.GetInt("showFps", 0) != 0;
		compactMode = PlayerPrefs.GetInt("compactMode", mobile ? 1 : 0) != 0;
		fastInventoryView = PlayerPrefs.GetInt("fastInventoryView", 0) != 0;
		fullScreenChoice = PlayerPrefs.GetInt("fullScreenChoice", Screen.fullScreen ? 1 : 0) != 0;
		resolutionWidth = PlayerPrefs.GetInt("resolutionWidth", -1);
		resolutionHeight = PlayerPrefs.GetInt("resolutionHeight", -1);
		resolutionHz = PlayerPrefs.GetInt("resolutionHz", 0);
		unitsOfMeasure = (Units)PlayerPrefs.GetInt("unitsOfMeasure", (int)Units.Imperial);
		postScoreThreshold = PlayerPrefs.GetInt("postScoreThreshold", 0);
		preloadAssets = !mobile;
		defaultPlayerName = PlayerPrefs.GetString("defaultPlayerName", string.Empty);
		defaultPetName.Clear();
		foreach (var pet in PlayerPrefs.GetString("petsNamed").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			defaultPetName[pet] = PlayerPrefs.GetString("defaultName-" + pet);
		guildEmail = PlayerPrefs.GetString("guildEmail");
		guildKey = PlayerPrefs.GetString("guildKey");
		guildNick = guildNickTry = PlayerPrefs.GetString("guildNick");
	}

	/// <summary>
	/// Measures the screen, finds the main camera and applies the display options: quality level,
	/// vsync, frame rate, volume and the chosen font.
	/// </summary>
	private void InitDisplay() {
		screenWidth = Screen.width / uiScale;
		screenHeight = Screen.height / uiScale;
		if (!mainCamera) mainCamera = Camera.main;
		if (!mainCamera) {
			var go = GameObject.Find("/Main Camera");
			if (go) mainCamera = go.GetComponent<Camera>();
		}
		if (mainCamera) cameraVisualControls = mainCamera.GetComponent<CameraVisualControls>();
		if (qualityChoice >= 0 && !(WORKAROUND_NO_HIGHQUALITY_ON_MOBILE && mobile)) QualitySettings.SetQualityLevel(qualityChoice);
		QualitySettings.vSyncCount = vsyncChoice ? 1 : 0;
		Application.targetFrameRate = showFps ? 500 : 60;
		AudioListener.volume = volume;
		if (Screen.resolutions.Length <= 1) {
			var sizes = new[] { 800, 600, 1024, 768, 1280, 720, 1280, 800, 1366, 768, 1600, 900, 1920, 1080 };
			var list = new List<Resolution>();
			for (var i = 0; i < sizes.Length; i += 2) if (sizes[i] <= DisplayMetricsAndroid.WidthPixels && sizes[i + 1] <= DisplayMetricsAndroid.HeightPixels) {
				var r = new Resolution();
				r.width = sizes[i];
				r.height = sizes[i + 1];
				list.Add(r);
			}
			forcedResolutions = list.ToArray();
		}
		var fontName = PlayerPrefs.GetString("font");
		foreach (var f in fonts) if (f && f.name == fontName) skin.font = f;
		StartCoroutine(UpdateQuality());
	}

	/// <summary>
	/// Keeps the layout size in step with the window: checked twice a second.
	/// </summary>
	private IEnumerator MonitorResolution() {
		while (true) {
			screenWidth = Screen.width / uiScale;
			screenHeight = Screen.height / uiScale;
			screenDiagonalInches = screenDpi > 0 ? Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / screenDpi : screenDiagonalInches;
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Applies the graphics options once the quality level has taken effect (the next frame):
	/// MSAA, the camera effects and the UI scale.
	/// </summary>
	private IEnumerator UpdateQuality() {
		updatingQuality = true;
		yield return null;
		QualitySettings.antiAliasing = antiAliasingChoice && !(WORKAROUND_NO_MSAA_ON_MOBILE && mobile) ? 4 : 0;
		if (cameraVisualControls) cameraVisualControls.Apply();
		screenWidth = Screen.width / uiScale;
		screenHeight = Screen.height / uiScale;
		buttonBar = null;
		updatingQuality = false;
	}

	/// <summary>
	/// F11 and after a purchase: switches between window and full screen at the chosen resolution.
	/// </summary>
	private void ToggleFullScreen() {
		fullScreenChoice = !Screen.fullScreen;
		if (resolutionWidth > 0) Screen.SetResolution(resolutionWidth, resolutionHeight, fullScreenChoice, resolutionHz);
		else Screen.fullScreen = fullScreenChoice;
		PlayerPrefs.SetInt("fullScreenChoice", fullScreenChoice ? 1 : 0);
		StartCoroutine(UpdateQuality());
	}

	/// <summary>
	/// Starts each OnGUI pass with the game's skin at the chosen UI scale.
	/// </summary>
	private void StartGUI() {
		GUI.skin = skin;
		GUI.matrix = Matrix4x4.Scale(new Vector3(uiScale, uiScale, 1));
		GUI.color = Color.white;
	}

	/// <summary>
	/// While a mobile game resumes, the screen grabbed when it was paused covers the first frames.
	/// </summary>
	private void DoScreenGrabbedOnMobile() {
		if (mobile && grabbedScreen && Event.current.type == EventType.Repaint) GUI.DrawTexture(new Rect(0, 0, screenWidth, screenHeight), grabbedScreen);
	}

	public virtual void OnApplicationPause(bool paused) {
		if (!mobile) return;
		if (paused) {
			grabbedScreen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			grabbedScreen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			grabbedScreen.Apply();
		} else StartCoroutine(DropGrabbedScreen());
	}

	private IEnumerator DropGrabbedScreen() {
		yield return new WaitForSeconds(0.5f);
		if (grabbedScreen) Destroy(grabbedScreen);
		grabbedScreen = null;
	}

	/// <summary>
	/// The admin's debug window: the log of the creature under the mouse (or of the player), and
	/// the memory in use. True while it is open, so the game's focus ring is left alone.
	/// </summary>
	private bool DoWindows() {
		if (logWindow == null) {
			logWindow = new LogWindow("Log", new Rect(10, 60, 480, 300));
			logWindow.visible = false;
			memoryUsage = new MemoryUsageGUI();
		}
		GUILayout.BeginArea(new Rect(screenWidth / 2 - 150, 0, 300, 24));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Log")) {
			logWindow.visible = !logWindow.visible;
			var c = cursoredObject ? cursoredObject.GetComponent<Creature>() : Player.creature;
			if (c) c.logger = logWindow.visible ? logWindow : null;
		}
		memoryUsage.DoGUI();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		var open = logWindow.DoGUI();
		if (logAttackWindow != null) open |= logAttackWindow.DoGUI();
		return open;
	}

	/// <summary>
	/// The UI part of a saved game: the recent messages.
	/// </summary>
	public virtual void SerializeTo(TextTree t) {
		var i = 0;
		foreach (var m in messagesOld) t.AddText("message" + i++, m);
	}

	public virtual void Deserialize(TextTree t) {
		messagesOld.Clear();
		if (t == null) return;
		for (var i = 0; t.GetBoolean("message" + i); i++) messagesOld.Enqueue(t.GetText("message" + i));
	}
}
