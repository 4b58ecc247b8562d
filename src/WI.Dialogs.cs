using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The dialog and message API that the game's commands call. A dialog is drawn by OnGUI in the
/// UIMode it sets; the game coroutine yields on the returned instruction until the player has
/// answered, and then reads messageAnswer.
/// </summary>
public partial class WI : MonoBehaviour {
	/// <summary>
	/// The program starts in the menus (see menu).
	/// </summary>
	[NonSerialized]
	public static UIMode mode = UIMode.Menus;

	/// <summary>
	/// The index of the answer chosen: 0 is cancel, the last is confirm. Lists give the row chosen,
	/// or -1 - n for their n-th button.
	/// </summary>
	[NonSerialized]
	public static int messageAnswer = 0;

	/// <summary>
	/// Answer buttons per row; each dialog starts with 3, and a caller may change it after opening.
	/// </summary>
	[NonSerialized]
	public static int messageAnswersColumns = 3;

	/// <summary>
	/// What the guild server says of this build; until it answers no menu is drawn.
	/// </summary>
	[NonSerialized]
	public static ServerVersion serverVersion = ServerVersion.Unknown;

	[NonSerialized]
	public static Color fadeToColor = new Color(0, 0, 0, 0);

	[NonSerialized]
	public static string fadeToText = string.Empty;

	/// <summary>
	/// Counts the dialogs opened, so a coroutine waiting on one stops when it is replaced.
	/// </summary>
	[NonSerialized]
	private static int dialogSerial;

	[NonSerialized]
	private static bool listSelectable;

	/// <summary>
	/// Set while the dialog on screen is a message from DoMessage, which another dialog puts back
	/// at the head of the queue instead of dropping.
	/// </summary>
	[NonSerialized]
	private static bool showingMessage;

	static WI() {
		messageQueue = new UnityScript.Lang.Array();
		input = new GameInput();
	}

	private static void OpenDialog(UIMode m, string title, string text, string[] answers) {
		if (showingMessage && mode == UIMode.Message) {
			var current = new QueuedMessage();
			current.title = messageTitle;
			current.text = messageText;
			current.creature = messageCreature;
			var queue = new UnityScript.Lang.Array();
			queue.Add(current);
			foreach (var q in messageQueue) queue.Add(q);
			messageQueue = queue;
		}
		showingMessage = false;
		dialogSerial++;
		mode = m;
		messageTitle = title;
		messageText = text;
		messageAnswers = answers ?? new string[0];
		messageAnswer = 0;
		messageCreature = null;
		messageExtra = null;
		messageAnswersColumns = 3;
		messageAnswersVertical = false;
		guiFunction = null;
		guiFunctionAnswerValidator = null;
		guiConfirm = SetAnswer;
		inputMultiline = false;
		if (instance) instance.confirmCancelState = ConfirmCancelState.Waiting;
		if (input != null) input.SetFocus(-1);
	}

	private static void SetAnswer(int answer) {
		messageAnswer = answer;
	}

	private IEnumerator WaitForClose(int serial) {
		while (serial == dialogSerial && mode != UIMode.None) yield return null;
	}

	private static YieldInstruction WaitForClose() {
		return instance.StartCoroutine(instance.WaitForClose(dialogSerial));
	}

	/// <summary>
	/// Asks a question with the given answers (answer 0 cancels) and stops what the player was
	/// doing, such as resting.
	/// </summary>
	public static YieldInstruction DoModalDialog(string title, string text, params string[] answers) {
		if (Player.creature) Player.Interrupt();
		return DoModalDialogNoInterrupt(title, text, answers);
	}

	public static YieldInstruction DoModalDialogNoInterrupt(string title, string text, params string[] answers) {
		OpenDialog(UIMode.Message, title, text, answers);
		return WaitForClose();
	}

	public static YieldInstruction DoModalMessage(string title, string text) {
		return DoModalDialog(title, text, "OK");
	}

	/// <summary>
	/// Shows a message with an OK button, or queues it while another dialog is open. With a
	/// creature, its character sheet is shown above the text.
	/// </summary>
	public static void DoMessage(string title, string text, Creature creature = null) {
		if (mode == UIMode.None) {
			// A message has no answer to give: the last dialog's answer stays for the coroutine
			// that is still to read it.
			var answer = messageAnswer;
			OpenDialog(UIMode.Message, title, text, new[] { "OK" });
			messageAnswer = answer;
			guiConfirm = a => { };
			messageCreature = creature;
			showingMessage = true;
		} else {
			var qm = new QueuedMessage();
			qm.title = title;
			qm.text = text;
			qm.creature = creature;
			messageQueue.Add(qm);
		}
	}

	/// <summary>
	/// Waits until no dialog is open and no message is queued.
	/// </summary>
	public static YieldInstruction WaitForDialog() {
		return instance.StartCoroutine(instance.WaitForNoDialog());
	}

	private IEnumerator WaitForNoDialog() {
		while (mode != UIMode.None || messageQueue.length > 0) yield return null;
	}

	public static void SetCurrentMessageText(string text) {
		messageText = text;
	}

	/// <summary>
	/// Closes the current dialog; the answer fields keep what the player chose.
	/// </summary>
	public IEnumerator EndMode() {
		mode = UIMode.None;
		showingMessage = false;
		menuActions = null;
		menuActionItem = null;
		guiFunction = null;
		guiFunctionAnswerValidator = null;
		inputMultiline = false;
		messageExtra = null;
		messageCreature = null;
		directionVisualizer = null;
		doubleDownInput = GameInputKey.MouseLeft;
		inventorySpecialButtons = 0;
		if (locationCursor) Destroy(locationCursor);
		input.ClearEditing();
		yield break;
	}

	/// <summary>
	/// True while a dialog, a queued message or the character sheet takes the screen, so the game
	/// should not start another interaction.
	/// </summary>
	public static bool ScreenBusy() {
		return mode != UIMode.None || messageQueue.length > 0 || (instance && instance.showLeftPopup);
	}

	/// <summary>
	/// A one-line message that fades out after quickMessagePersistTime seconds, or after
	/// persistSeconds when given. Messages are dropped while silenced, and logged when logMessages
	/// is set.
	/// </summary>
	public static QuickMessage DoQuickMessage(string text, float persistSeconds = -1) {
		var qm = new QuickMessage();
		// Messages often start with a label such as LabelThe() or I(), which are lower case.
		qm.text = text = text.Capitalize();
		if (!instance || instance.silent > 0) return qm;
		var now = Player.creature ? Player.creature.time : Time.timeSinceLevelLoad;
		qm.time = now + (persistSeconds > 0 ? persistSeconds - instance.quickMessagePersistTime : 0);
		instance.quickMessages = instance.quickMessages.AddArray(qm);
		instance.messagesOld.Enqueue(text);
		while (instance.messagesOld.Count > instance.messagesOldMax) instance.messagesOld.Dequeue();
		if (instance.logMessages) Debug.Log(text);
		return qm;
	}

	/// <summary>
	/// PushSilence and PopSilence bracket changes whose quick messages should not be shown.
	/// </summary>
	public static void PushSilence() {
		if (instance) instance.silent++;
	}

	public static void PopSilence() {
		if (instance) instance.silent--;
	}

	/// <summary>
	/// Counts a visual effect of the player's (such as teleporting) for about a second, so death
	/// visuals wait until it has played.
	/// </summary>
	public static void AddActiveVisualEffect() {
		activeVisualEffects++;
		instance.StartCoroutine(instance.EndActiveVisualEffect());
	}

	private IEnumerator EndActiveVisualEffect() {
		yield return new WaitForSeconds(1);
		activeVisualEffects--;
	}

	/// <summary>
	/// Floats a change such as "-3 HP" up from a creature the player can see. Changes to the
	/// player or a pet are coloured good or bad; others are neutral.
	/// </summary>
	public static void ShowChange(Creature c, string what, int delta) {
		if (!instance || !c || delta == 0 || !Player.creature || !Player.CanSee(c)) return;
		var ft = new FloatingText();
		ft.text = (delta > 0 ? "+" : string.Empty) + delta + " " + what;
		ft.color = !c.IsPlayer() && c.tame.Off() ? instance.floatingTextNeutralColor : delta > 0 ? instance.floatingTextGoodColor : instance.floatingTextBadColor;
		ft.creature = c;
		ft.position = c.HotSpot();
		ft.time = Time.time;
		instance.floatingTexts = instance.floatingTexts.AddArray(ft);
	}

	private void UpdateFloatingTexts() {
		var live = new List<FloatingText>();
		foreach (var ft in floatingTexts) {
			var age = Time.time - ft.time;
			if (age > floatingTextTime) continue;
			live.Add(ft);
			if (ft.creature) ft.position = ft.creature.HotSpot();
			var p = mainCamera.WorldToScreenPoint(ft.position + new Vector3(Mathf.Sin(age * floatingTextWaveSpeed) * floatingTextHSpeed, age * floatingTextVSpeed, 0));
			if (p.z < 0) continue;
			var rect = new Rect(p.x - 100, Screen.height - p.y - 12, 200, 24);
			var alpha = floatingTextOverAlpha * Mathf.Min(1, 2 * (1 - age / floatingTextTime));
			GUI.color = new Color(0, 0, 0, alpha);
			GUI.Label(new Rect(rect.x + 1, rect.y + 1, rect.width, rect.height), ft.text, floatingTextShadowStyle);
			GUI.color = new Color(ft.color.r, ft.color.g, ft.color.b, alpha);
			GUI.Label(rect, ft.text, floatingTextStyle);
		}
		GUI.color = Color.white;
		floatingTexts = live.ToArray();
	}

	/// <summary>
	/// A dialog with a text field for inputText (cleared first); answer 0 cancels. A null button
	/// label leaves that button out, for dialogs whose guiFunction answers by itself.
	/// </summary>
	public static YieldInstruction DoModalInputDialog(string title, string text, string cancel, string confirm) {
		OpenDialog(UIMode.Function, title, text, new[] { cancel, confirm });
		guiFunction = InputTextGUI;
		inputText = string.Empty;
		input.SetFocus(0);
		return WaitForClose();
	}

	/// <summary>
	/// The same with defaultText in the field; the caller yields on the returned enumerator.
	/// </summary>
	public static IEnumerator DoModalInputDialog(string title, string text, string defaultText, string cancel, string confirm) {
		DoModalInputDialog(title, text, cancel, confirm);
		inputText = defaultText ?? string.Empty;
		return instance.WaitForClose(dialogSerial);
	}

	public static YieldInstruction DoModalMultilineInputDialog(string title, string text, string cancel, string confirm) {
		var wait = DoModalInputDialog(title, text, cancel, confirm);
		inputMultiline = true;
		inputText2 = string.Empty;
		return wait;
	}

	private static bool InputTextGUI() {
		inputText = input.TextField(inputText, inputMultiline ? 2000 : 100, inputMultiline ? GUILayout.Height(120) : GUILayout.ExpandWidth(true));
		return false;
	}

	/// <summary>
	/// The bug report form: the reply email in inputText and the description in inputText2.
	/// </summary>
	public bool InputTextGUIBugReport() {
		GUILayout.Label("Your email:", labelSmallStyle);
		inputText = input.TextField(inputText, 255).Trim();
		GUILayout.Label("What happened:", labelSmallStyle);
		inputText2 = input.TextField(inputText2, 4000, GUILayout.Height(120));
		return false;
	}

	/// <summary>
	/// Sending needs an email address and a description; cancelling is always allowed.
	/// </summary>
	private static bool InputTextGUIBugReportButtonCheck(int answer) {
		return answer == 0 || (inputText.IndexOf('@') > 0 && !string.IsNullOrEmpty(inputText2));
	}

	/// <summary>
	/// A list of texts with optional icons (a second line after '\n' is drawn smaller). Choosing a
	/// row sets messageAnswer to its index; the buttons below give -1, -2, ... and back gives -1.
	/// </summary>
	public static YieldInstruction DoList(string[] texts, Texture[] icons, string title, string message = "", string[] buttons = null) {
		OpenDialog(UIMode.List, title, message, buttons ?? new[] { "Cancel" });
		messageAnswer = -1;
		listText = texts;
		listIcon = icons;
		listSelectable = true;
		return WaitForClose();
	}

	/// <summary>
	/// The same list for reading only; just its buttons answer.
	/// </summary>
	public static YieldInstruction DoListNoSelect(string[] texts, Texture[] icons, string title, string message = "", string[] buttons = null) {
		var wait = DoList(texts, icons, title, message, buttons ?? new[] { "OK" });
		listSelectable = false;
		return wait;
	}

	private void PopupIconList(Flickable sv) {
		BeginPopup(messageTitle, popupArea, MenuAlign.IconList);
		if (!string.IsNullOrEmpty(messageText)) GUILayout.Label(messageText, labelCenterWrapStyle);
		sv.Begin();
		var chosen = DrawIconList(sv, listSelectable ? SelectionType.Single : SelectionType.None, listText.Length,
			i => listText[i], i => listIcon != null && i < listIcon.Length ? listIcon[i] : null,
			itemMenuButtonSingleStyle, itemMenuButtonSecondLineStyle);
		sv.End();
		GUILayout.BeginHorizontal();
		for (var b = 0; b < messageAnswers.Length; b++) if (input.Button(messageAnswers[b], messageAnswers.Length > 2 ? "UnspacedButton" : "button")) {
			messageAnswer = -1 - b;
			(b == 0 ? Sound.UIcancel : Sound.UIconfirm).PlayUI();
			StartCoroutine(EndMode());
		}
		GUILayout.EndHorizontal();
		EndPopup();
		if (chosen >= 0) {
			messageAnswer = chosen;
			Sound.UIconfirm.PlayUI();
			StartCoroutine(EndMode());
		}
	}

	/// <summary>
	/// Draws count rows inside an open scroll view, each text(i) with icon(i); a text's second line
	/// (after '\n') uses secondLineStyle. With a selection type other than None the rows are
	/// buttons, and the index of the one pressed is returned; otherwise -1.
	/// </summary>
	private int DrawIconList(Flickable sv, SelectionType selection, int count, Func<int,string> text, Func<int,Texture> icon, GUIStyle style, GUIStyle secondLineStyle) {
		var chosen = -1;
		for (var i = 0; i < count; i++) {
			var t = text(i) ?? string.Empty;
			var nl = t.IndexOf('\n');
			var content = new GUIContent(nl < 0 ? t : t.Substring(0, nl), icon(i));
			if (selection == SelectionType.None) GUILayout.Label(content, style);
			else if (input.Button(content, style)) chosen = i;
			if (nl >= 0) GUILayout.Label(t.Substring(nl + 1), secondLineStyle);
		}
		return chosen;
	}

	/// <summary>
	/// The player picks a creature within range of a cursor moved by mouse or keys; chosenTarget
	/// holds it (answer 0 or a null target means cancelled).
	/// </summary>
	public static YieldInstruction DoModalChooseTarget(string title, string text, string confirm, float range) {
		OpenDialog(UIMode.Target, title, text, new[] { "Cancel", confirm });
		directionRangeLimit = range;
		chosenTarget = null;
		StartLocationCursor();
		return WaitForClose();
	}

	/// <summary>
	/// The player moves a cursor to a place within rangeLimit (per axis) of where they stand;
	/// chosenLocation holds it.
	/// </summary>
	public static YieldInstruction DoModalChooseLocation(string title, string text, string confirm, Vector3 rangeLimit) {
		OpenDialog(UIMode.Location, title, text, new[] { "Cancel", confirm });
		locationRangeLimit = rangeLimit;
		StartLocationCursor();
		return WaitForClose();
	}

	private static void StartLocationCursor() {
		chooseTransformFrom = Player.creature.transform;
		chosenLocation = Player.creature.HotSpot();
		locationCursor = instance.locationCursorPrefab ? (GameObject)Instantiate(instance.locationCursorPrefab, chosenLocation, Quaternion.identity) : new GameObject("LocationCursor");
		locationCursor.transform.position = chosenLocation;
	}

	/// <summary>
	/// The player aims from the item at from (or from neck when null) within range; chosenLocation
	/// holds the point aimed at, chosenTarget the player when aiming at themselves.
	/// </summary>
	public static YieldInstruction DoModalChooseFiringDirection(Transform from, ItemCategory category, Vector3 neck, float range, int equipmentIndex, string title, string text) {
		OpenDialog(UIMode.Direction, title, text, new[] { "Cancel", "Fire" });
		directionVisualizer = null;
		chooseDirectionItem = null;
		ChooseDirection(from, category, neck, range, equipmentIndex);
		return WaitForClose();
	}

	/// <summary>
	/// Aiming a throw: the throw effect shows the arc, whose length follows the distance aimed at.
	/// </summary>
	public static YieldInstruction DoModalChooseDirectionAndPower(Item projectile, ThrownAttack throwEffect, ItemCategory category, Vector3 neck, int equipmentIndex, string title, string text) {
		OpenDialog(UIMode.Direction, title, text, new[] { "Cancel", "Throw" });
		directionVisualizer = throwEffect;
		chooseDirectionItem = projectile;
		// The throw effect limits the throw itself; the range only places the first aim point.
		ChooseDirection(projectile.transform, category, neck, 5, equipmentIndex);
		return WaitForClose();
	}

	private static void ChooseDirection(Transform from, ItemCategory category, Vector3 neck, float range, int equipmentIndex) {
		chooseTransformFrom = from;
		chooseTransformCategory = category;
		chooseDirectionFrom = neck;
		directionRangeLimit = range;
		chooseTransformEquipmentIndex = equipmentIndex;
		chosenTarget = null;
		chosenLocation = neck + new Vector3(Player.creature.faceDirection.x < 0 ? -range : range, 0, 0);
	}

	private void DrawZapMarker(Vector3 world) {
		var p = mainCamera.WorldToScreenPoint(world);
		if (p.z > 0 && zapHitMarker) GUI.DrawTexture(new Rect(p.x - zapHitMarker.width / 2, Screen.height - p.y - zapHitMarker.height / 2, zapHitMarker.width, zapHitMarker.height), zapHitMarker);
	}

	/// <summary>
	/// Fades the full-screen overlay from its colour to color over the given real seconds.
	/// </summary>
	public IEnumerator FadeTo(Color color, float seconds) {
		var from = fadeToColor;
		for (float t = 0; t < seconds; t += Time.deltaTime / Mathf.Max(0.01f, Time.timeScale)) {
			fadeToColor = Color.Lerp(from, color, t / seconds);
			yield return null;
		}
		fadeToColor = color;
	}

	/// <summary>
	/// Fades to color and waits for a click or select (fadeToClicked) in the FadeTo mode.
	/// </summary>
	public static void FadeToClick(Color color, float seconds) {
		mode = UIMode.FadeTo;
		fadeToClicked = false;
		instance.StartCoroutine(instance.FadeTo(color, seconds));
	}
}
