using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The in-game HUD parts that OnGUI calls: the action button bar, the character sheets, the
/// information panel with the map, status icons, the cursor and the player's portrait.
/// </summary>
public partial class WI : MonoBehaviour {
	[NonSerialized]
	public static bool compactMode = false;

	private static readonly string[] defaultBarCommands = { "Inventory", "Equip", "Read", "Zap", "Cast", "Rest" };

	/// <summary>
	/// The working bar: the inspector's layout, or when none is set one button per action key
	/// (the keys themselves are read by Player). In
	/// compact mode only the buttons marked Always are kept.
	/// </summary>
	private BarButton[] ButtonBar() {
		if (buttonBar != null) return buttonBar;
		var list = new List<BarButton>();
		if (defaultButtonBar != null && defaultButtonBar.Length > 0) {
			foreach (var b in defaultButtonBar) if (!compactMode || b.usage == BarButtonUsage.Always || b.usage == BarButtonUsage.ConfirmCancel) list.Add(b);
		} else for (var i = 0; i < defaultBarCommands.Length; i++) {
			var b = new BarButton();
			b.label = b.command = defaultBarCommands[i];
			list.Add(b);
		}
		return buttonBar = list.ToArray();
	}

	/// <summary>
	/// Draws the bar along the bottom of the screen and runs the Player command of a button
	/// pressed. ConfirmCancel shows the confirm and cancel buttons of the targeting modes;
	/// ChooseButton lets the player pick a button (chosenButton); RedOnly shows only a cancel.
	/// True when the bar took this pass's input, so it is not also a click into the world.
	/// </summary>
	private bool DoButtonBar(ButtonBarType type) {
		if (!Player.creature) return false;
		var e = Event.current;
		var height = buttonBarHeight > 0 ? buttonBarHeight : 48;
		var area = new Rect(0, screenHeight - height, screenWidth, height);
		var used = e.isMouse && e.mousePosition.y >= area.y;
		GUILayout.BeginArea(area);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (type == ButtonBarType.ConfirmCancel || type == ButtonBarType.RedOnly) {
			if (input.Button(ButtonGUIContent(input.back, "Cancel"), barButtonStyle) || input.back.UpEvent()) {
				confirmCancelState = ConfirmCancelState.Cancel;
				if (type == ButtonBarType.RedOnly) StartCoroutine(EndMode());
				used = true;
			}
			if (type == ButtonBarType.ConfirmCancel && input.Button(ButtonGUIContent(input.select, messageAnswers != null && messageAnswers.Length > 1 ? messageAnswers[messageAnswers.Length - 1] : "OK"), barButtonStyle)) {
				confirmCancelState = ConfirmCancelState.Confirm;
				used = true;
			}
		} else {
			var bar = ButtonBar();
			for (var i = 0; i < bar.Length; i++) {
				var b = bar[i];
				var show = b.usage == BarButtonUsage.Always
					|| (b.usage == BarButtonUsage.InInventory && type == ButtonBarType.Inventory)
					|| (b.usage == BarButtonUsage.OutsideInventory && type != ButtonBarType.Inventory);
				if (!show) continue;
				GUI.color = type == ButtonBarType.ChooseButton && i == chosenButton ? buttonBarHoverColor : Color.white;
				var pressed = input.Button(new GUIContent(b.label, b.icon), barButtonStyle, GUILayout.Width(mobile ? barButtonWidthMobile : barButtonWidth > 0 ? barButtonWidth : 80));
				if (!pressed) continue;
				used = true;
				if (type == ButtonBarType.ChooseButton) {
					chosenButton = i;
					StartCoroutine(EndMode());
				} else Player.DoCommand(b.command, b.arg);
			}
		}
		GUI.color = Color.white;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		return used;
	}

	/// <summary>
	/// One bar segment of health or mana; when the bars are scaled down the divisor is shown.
	/// </summary>
	private void DoStatBar(Rect r, int divisor) {
		GUI.Label(r, divisor > 1 ? "x" + divisor : string.Empty, barStyle);
	}

	/// <summary>
	/// A creature's summary, shown above the text of a message about it.
	/// </summary>
	private void DoCharacterSheet(Creature c) {
		GUILayout.Label(string.IsNullOrEmpty(c.characterName) ? Capitalize(c.LabelA()) : c.characterName + ", " + c.LabelA(), labelCenterStyle);
		GUILayout.Label(c.BasicStatus(), labelSmallCenterStyle);
	}

	/// <summary>
	/// Opens the player's sheet, on the skills or talents panel.
	/// </summary>
	public static void ShowCharacterSheet(UpgradePanel panel) {
		instance.showLeftPopup = true;
		instance.showPlayerUpgrades = panel;
	}

	/// <summary>
	/// The player's sheet on the left: attributes, and while upgrades are available the skill
	/// and talent panels. Skill points are first assigned and then applied together.
	/// </summary>
	private void DoPlayerCharacterSheet(bool skillsAvailable, bool talentsAvailable) {
		GUI.color = Color.white;
		GUILayout.BeginArea(popupLeftArea.width > 0 ? (showPlayerUpgrades != UpgradePanel.None ? popupLeftAreaExtended : popupLeftArea) : new Rect(0, 60, 400, screenHeight - 120));
		GUILayout.BeginVertical(statsFrameStyle);
		GUILayout.Label(Player.creature.ProbeInfo(), labelSmallWrapStyle);
		GUILayout.BeginHorizontal();
		if (skillsAvailable && input.Toggle(showPlayerUpgrades == UpgradePanel.Skills, "Skills (" + Player.skillUpgradesAvailable + ")", menuDualButtonStyle)) showPlayerUpgrades = UpgradePanel.Skills;
		if (talentsAvailable && input.Toggle(showPlayerUpgrades == UpgradePanel.Talents, "Talents (" + Player.talentUpgradesAvailable + ")", menuDualButtonStyle)) showPlayerUpgrades = UpgradePanel.Talents;
		GUILayout.EndHorizontal();
		if (showPlayerUpgrades == UpgradePanel.Skills && skillsAvailable) DoSkillUpgrades();
		else if (showPlayerUpgrades == UpgradePanel.Talents && talentsAvailable) DoTalentUpgrades();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	private void DoSkillUpgrades() {
		if (skillUpgradePoints == null || skillUpgradePoints.Length != Player.skills.Length) skillUpgradePoints = new int[Player.skills.Length];
		var assigned = 0;
		for (var i = 1; i < skillUpgradePoints.Length; i++) assigned += skillUpgradePoints[i];
		for (var i = 1; i < Player.skills.Length; i++) {
			var s = Player.skills[i];
			if (s == null || s.SkillValue() == SkillLevel.Unlearnable) continue;
			GUILayout.BeginHorizontal();
			GUILayout.Label(Util.Uncamel(((Skill)i).ToString()) + ": " + s.SkillValue() + (skillUpgradePoints[i] > 0 ? " +" + skillUpgradePoints[i] : string.Empty), skillStyle);
			GUI.enabled = skillUpgradePoints[i] > 0;
			if (input.Button("-", toolButtonStyle)) skillUpgradePoints[i]--;
			GUI.enabled = assigned < Player.skillUpgradesAvailable && s.exercise >= 1200 && s.SkillValue() + skillUpgradePoints[i] < SkillLevel.GrandMaster;
			if (input.Button("+", toolButtonStyle)) skillUpgradePoints[i]++;
			GUI.enabled = true;
			GUILayout.EndHorizontal();
		}
		GUI.enabled = assigned > 0;
		if (input.Button("Apply")) {
			for (var i = 1; i < skillUpgradePoints.Length; i++) for (; skillUpgradePoints[i] > 0; skillUpgradePoints[i]--) {
				Player.GainSkillLevel((Skill)i);
				Player.skillUpgradesAvailable--;
			}
			showPlayerUpgrades = UpgradePanel.None;
		}
		GUI.enabled = true;
	}

	private void DoTalentUpgrades() {
		for (var t = Talent.Gastronomy; t <= Talent.Storytelling; t++) {
			var stat = Player.talents[(int)t];
			if (stat == null) continue;
			GUI.enabled = stat.Value() < (int)TalentLevel.Expert;
			if (input.Toggle(selectedTalent == t, Util.Uncamel(t.ToString()) + " " + (TalentLevel)(int)stat.Value(), itemMenuToggleStyle)) selectedTalent = t;
		}
		GUI.enabled = selectedTalent != Talent.None;
		if (input.Button("Learn " + Util.Uncamel(selectedTalent.ToString()))) {
			var stat = Player.talents[(int)selectedTalent];
			stat.SetInitial(stat.Value() + 1);
			Player.talentUpgradesAvailable--;
			selectedTalent = Talent.None;
			showPlayerUpgrades = UpgradePanel.None;
		}
		GUI.enabled = true;
	}

	/// <summary>
	/// The map key or button opens the information panel on the map, and closes it again.
	/// </summary>
	private void ToggleMap() {
		if (mode == UIMode.InformationPanel) mode = UIMode.None;
		else if (mode == UIMode.None && Player.creature) {
			showLeftPopup = false;
			infoTab = 0;
			mode = UIMode.InformationPanel;
		}
	}

	/// <summary>
	/// Full-screen panel with tabs: the map of the current section, and the recent messages.
	/// </summary>
	private void DoInformationPanel() {
		if (infoTabs == null) infoTabs = new[] { "Map", "Messages" };
		BeginPopup(string.Empty, new Rect(0, 0, screenWidth, screenHeight), MenuAlign.Full);
		GUILayout.BeginHorizontal();
		for (var i = 0; i < infoTabs.Length; i++) if (input.Toggle(infoTab == i, infoTabs[i], menuDualButtonStyle)) infoTab = i;
		GUILayout.FlexibleSpace();
		if (BackButton("Close")) mode = UIMode.None;
		GUILayout.EndHorizontal();
		if (infoTab == 0 && Minimap.instance && Minimap.instance.texture) {
			var size = Minimap.instance.TextureUsedSize();
			var r = GUILayoutUtility.GetRect(size.x * mapOverviewScale.x, size.y * mapOverviewScale.y);
			GUI.color = mapColor.a > 0 ? mapColor : Color.white;
			GUI.DrawTexture(r, Minimap.instance.texture);
			GUI.color = Color.white;
		} else if (infoTab == 1) {
			foreach (var m in messagesOld) GUILayout.Label(m, labelSmallWrapStyle);
		}
		EndPopup();
	}

	/// <summary>
	/// Makes the status icons from the intrinsicIconPrefabs: each prefab's texture, by its name.
	/// </summary>
	private void LoadIntrinsicIcons() {
		intrinsicIcon = new Dictionary<string, Texture>();
		if (intrinsicIconPrefabs != null) foreach (var p in intrinsicIconPrefabs) {
			if (!p) continue;
			var r = p.GetComponentInChildren<Renderer>();
			if (r && r.sharedMaterial && r.sharedMaterial.mainTexture) intrinsicIcon[p.name] = r.sharedMaterial.mainTexture;
		}
	}

	/// <summary>
	/// One status icon at x in the icon row, with its label shown under the mouse (or in place of
	/// a missing icon).
	/// </summary>
	private void DrawIntrinsicIcon(float x, string iconName, string label) {
		var r = new Rect(x, intrinsicIconRect.y, intrinsicIconRect.width, intrinsicIconRect.height);
		Texture t = null;
		if (intrinsicIcon != null) intrinsicIcon.TryGetValue(iconName, out t);
		if (t) GUI.DrawTexture(r, t);
		else {
			if (!errDrawIntrinsicIcon) Debug.LogWarning("No status icon " + iconName);
			errDrawIntrinsicIcon = true;
			GUI.Label(r, label, labelSmallStyle);
		}
		var m = Event.current.mousePosition;
		if (t && m.x >= r.x && m.x < r.xMax && m.y >= r.y && m.y < r.yMax) {
			cursoredUI = true;
			GUI.Label(new Rect(r.x, r.yMax, 200, 20), label, labelSmallStyle);
		}
	}

	/// <summary>
	/// Finds what is under the mouse: cursoredLocation on the player's plane, and the creature or
	/// item there as cursoredObject.
	/// </summary>
	private void UpdateCursorHits() {
		cursoredObject = null;
		cursoredLocationCommand = null;
		if (!mainCamera || !Player.creature) return;
		var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
		var distance = 0f;
		new Plane(Vector3.forward, Player.creature.transform.position).Raycast(ray, out distance);
		cursoredLocation = ray.GetPoint(distance);
		RaycastHit hit;
		if (Physics.Raycast(ray.origin, ray.direction, out hit, 1000, Layers.AllCreatures | Layers.AllItems)) {
			var c = Util.GetComponentInParent(hit.collider, typeof(Creature));
			var item = Util.GetComponentInParent(hit.collider, typeof(Item));
			cursoredObject = c ? c.gameObject : item ? item.gameObject : hit.collider.gameObject;
		}
	}

	public static GameObject GetCursoredObject() {
		return instance.cursoredObject;
	}

	/// <summary>
	/// Names what is under the mouse beside the cursor, when no dialog is open.
	/// </summary>
	private void UpdateCursorInfo() {
		cursoredInfo = null;
		if (mode != UIMode.None || cursoredUI || !cursoredObject) return;
		var c = cursoredObject.GetComponent<Creature>();
		var item = cursoredObject.GetComponent<Item>();
		cursoredInfo = c ? (c == Player.creature ? "You" : Capitalize(c.LabelA())) : item ? Capitalize(item.LabelA()) : null;
		if (cursoredInfo == null) return;
		var m = Event.current.mousePosition;
		GUI.Label(new Rect(m.x + 16, m.y, cursorInfoWidth > 0 ? cursorInfoWidth : 200, 40), cursoredInfo, "CursorInfo");
	}

	/// <summary>
	/// Renders the player's portrait again one frame later, so several changes make one redraw.
	/// </summary>
	public static void RedrawPlayerPortrait() {
		if (!instance || instance.willRedrawPortraitSoon) return;
		instance.willRedrawPortraitSoon = true;
		instance.StartCoroutine(instance.RedrawPortrait());
	}

	private IEnumerator RedrawPortrait() {
		yield return null;
		willRedrawPortraitSoon = false;
		if (!Player.creature) yield break;
		var area = mobile ? portraitAreaMobile : portraitArea;
		int w = Mathf.Max(1, (int)area.width), h = Mathf.Max(1, (int)area.height);
		var go = new GameObject("PortraitCamera");
		var cam = go.AddComponent<Camera>();
		cam.enabled = false;
		var rotation = Quaternion.Euler(portraitRotation);
		cam.transform.rotation = rotation;
		cam.transform.position = Player.creature.HotSpot() + portraitOffset - rotation * Vector3.forward * portraitDistance;
		cam.Render();
		var tex = new Texture2D(w, h, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
		tex.Apply();
		Destroy(go);
		if (playerPortrait) Destroy(playerPortrait);
		playerPortrait = tex;
	}
}
