using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tutorial hints. Each has a key; once confirmed or skipped the key is stored in tutorialsDone
/// (PlayerPrefs "tutorialsDone", comma separated) and never given again. Pending hints are shown
/// one at a time, oldest first; an empty key is shown without being remembered.
/// </summary>
public partial class WI : MonoBehaviour {
	public static void GiveTutorial(string key, string text) {
		GiveTutorialInput(key, text, null, null);
	}

	/// <summary>
	/// A hint about an action of the bar: it names the key and the bar button that do it.
	/// </summary>
	public static void GiveTutorialInventory(string key, string text, GameInputKey inputKey, string button) {
		GiveTutorialInput(key, text, inputKey, "the " + button + " button");
	}

	/// <summary>
	/// A hint whose action is done with inputKey or by clicking where; doing it confirms the hint.
	/// </summary>
	public static void GiveTutorialInput(string key, string text, GameInputKey inputKey, string where) {
		if (!instance) return;
		key = key ?? string.Empty;
		if (key.Length > 0 && (Array.IndexOf(instance.tutorialsDone, key) >= 0 || instance.tutorialsPendingKeys.Contains(key))) return;
		var t = new TutorialInfo();
		t.text = text;
		t.key = inputKey;
		t.where = where;
		instance.tutorialsPendingKeys.Add(key);
		instance.tutorialsPending.Add(t);
	}

	private static void TutorialDone(string key) {
		var w = instance;
		for (var i = w.tutorialsPendingKeys.Count - 1; i >= 0; i--) if (w.tutorialsPendingKeys[i] == key) {
			w.tutorialsPendingKeys.RemoveAt(i);
			w.tutorialsPending.RemoveAt(i);
		}
		if (key.Length > 0 && Array.IndexOf(w.tutorialsDone, key) < 0) {
			w.tutorialsDone = w.tutorialsDone.AddArray(key);
			PlayerPrefs.SetString("tutorialsDone", string.Join(",", w.tutorialsDone));
		}
	}

	/// <summary>
	/// The player has done what the hint teaches; if it was on screen, that is acknowledged.
	/// </summary>
	public static void ConfirmTutorial(string key) {
		if (!instance) return;
		if (instance.tutorialsPendingKeys.Count > 0 && instance.tutorialsPendingKeys[0] == key) Sound.UIconfirm.PlayUI();
		TutorialDone(key);
	}

	/// <summary>
	/// The player knows this already: the hint is dropped without being shown.
	/// </summary>
	public static void SkipTutorial(string key) {
		if (instance) TutorialDone(key);
	}

	public static void ConfirmCurrentTutorial() {
		if (instance && instance.tutorialsPendingKeys.Count > 0) ConfirmTutorial(instance.tutorialsPendingKeys[0]);
	}

	/// <summary>
	/// Drops every pending hint without marking it done (when the game ends).
	/// </summary>
	public static void StopTutorials() {
		if (!instance) return;
		instance.tutorialsPendingKeys.Clear();
		instance.tutorialsPending.Clear();
	}

	/// <summary>
	/// On mobile a hint takes the whole screen during play until it is confirmed.
	/// </summary>
	private bool TutorFullScreen() {
		return mobile && tutorialsPending.Count > 0 && Player.creature && mode == UIMode.None;
	}

	private string TutorialHint(TutorialInfo t) {
		if (t.key == null && t.where == null) return null;
		if (mobile || t.key == null || input.JoystickMode()) return t.where == null ? null : "Tap " + t.where + ".";
		return "Press " + t.key.KeyLabel() + (t.where == null ? "." : " or click " + t.where + ".");
	}

	/// <summary>
	/// Called at the start of OnGUI (early) and at its end. Early it draws the current hint with
	/// its OK button, and doing the hint's key action confirms it; at the end, on a full-screen
	/// hint, select or back confirms it.
	/// </summary>
	private void TutorGUI(bool early) {
		if (tutorialsPending.Count == 0) return;
		var t = tutorialsPending[0];
		if (!early) {
			if (TutorFullScreen() && (input.select.UpEvent() || input.back.UpEvent())) ConfirmCurrentTutorial();
			return;
		}
		if (t.key != null && t.key.DownEvent()) {
			ConfirmCurrentTutorial();
			return;
		}
		var r = mobile ? (TutorFullScreen() ? new Rect(0, 0, screenWidth, screenHeight) : tutorialRectMobile) : tutorialRect;
		if (r.width <= 0) r = new Rect(screenWidth - 320 + (Player.creature ? 0 : tutorialNonGameXAdjust), 60, 300, 160);
		GUI.color = Color.white;
		GUILayout.BeginArea(AdjustScreenNegatives(r));
		GUILayout.BeginVertical(popupStyle);
		GUILayout.Label(t.text, labelWrapStyle);
		var hint = TutorialHint(t);
		if (hint != null) GUILayout.Label(hint, labelSmallWrapStyle);
		if (GUILayout.Button("Got it")) ConfirmCurrentTutorial();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
