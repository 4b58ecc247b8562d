/*
 * Draws the whole immediate-mode game interface on every OnGUI pass for the partial WI
 * MonoBehaviour. The HUD comes first: intrinsic and hunger icons, fading quick messages, the
 * minimap, the health and mana bars and the character-sheet toggle. Then a switch on mode runs
 * popups, targeting, list and inventory screens, or plain world clicks. Modes talk to the rest of
 * the class through shared fields such as mode, messageAnswer, confirmCancelState, chosenLocation
 * and chosenTarget, and each is closed through the EndMode coroutine. The order of calls matters:
 * input.BeginGUI and TutorGUI(true) run before everything else, and the input focus ring opened
 * before the HUD is closed at the very end.
 */
using UnityEngine;

public partial class WI : MonoBehaviour {

	public virtual void OnGUI(){
		// Nothing is drawn or handled until quickMessageStyle has been assigned.
		if (quickMessageStyle == null) return;
		
		input.BeginGUI();
		
		DoScreenGrabbedOnMobile();
		
		// The flag starts true once the start room is finished, or when there is no dungeon or
		// start room. For admins it takes the negation of DoWindows instead. It gates the
		// focus-ring begin and end further down.
		bool adminPanelsOpen = global::StartRoom.finished || !Dungeon.instance || !Dungeon.instance.startRoom;
		if (IsAdmin()) {
			GUI.skin = instance.skin;
			adminPanelsOpen = !DoWindows();
		}
		
		StartGUI();
		
		TutorGUI(true);
		
		bool iDisplayed = false;
		if (Player.creature && !tombstone.activeSelf && !tombstoneMobile.activeSelf && !Player.Won()) {
			GUI.color = leftColor;
			float x = intrinsicIconRect.x;
			iDisplayed = false;
			cursoredUI = false;
			// Intrinsic slots are indexed by the Intrinsic enum value. Burden and Speed append
			// their total to the icon name and, unless the total is 1, to the label. For example,
			// a Burden total of 2 gives icon "Burden-2" and label "Burden 2", while a total of 1
			// gives "Burden-1" and "Burden".
			for (int i = 0; i < Player.creature.intrinsic.Length; i++) {
				var intrinsicState = Player.creature.intrinsic[i];
				if (intrinsicState.On() && intrinsicState.known && intrinsicState.useIcon) {
					var iIntrinsic = (Intrinsic) i;
					var iName = iIntrinsic + "";
					var label = iName;
					if (iIntrinsic == Intrinsic.Burden) {
						var sDelta = intrinsicState.Total() + "";
						iName += "-" + sDelta;
						if (sDelta != "1")
							label += " " + sDelta;
					} else if (iIntrinsic == Intrinsic.Speed) {
						var sDelta = intrinsicState.Total_Speed() + "";
						iName += "-" + sDelta;
						if (sDelta != "1")
							label += " " + sDelta;
					}
					DrawIntrinsicIcon(x, iName, label);
					iDisplayed = true;
					// Each drawn icon moves x one icon width plus spacing to the right, so the
					// hunger icon lands after the last intrinsic icon.
					x += intrinsicIconRect.width + intrinsicIconSpacing;
				}
			}
			// Hunger is ordered around NotHungry: values above it draw a Hunger icon, values
			// below draw Satiation, and the enum value doubles as the index into
			// hungerStatusColor.
			if (Player.creature.hungerStatus > Hunger.NotHungry) {
				GUI.color = hungerStatusColor[(int) Player.creature.hungerStatus];
				DrawIntrinsicIcon(x, "Hunger", Player.creature.hungerStatus + "");
				iDisplayed = true;
				x += intrinsicIconRect.width + intrinsicIconSpacing;
				GUI.color = Color.white;
			} else if (Player.creature.hungerStatus < Hunger.NotHungry) {
				GUI.color = hungerStatusColor[(int) Player.creature.hungerStatus];
				DrawIntrinsicIcon(x, "Satiation", Player.creature.hungerStatus + "");
				iDisplayed = true;
				x += intrinsicIconRect.width + intrinsicIconSpacing;
				GUI.color = Color.white;
			}
		}
		
		
		// These checks null-test the tombstone objects before reading activeSelf, so messages can
		// still show when those objects are missing.
		if (!tombstone || !tombstone.activeSelf) if (!tombstoneMobile || !tombstoneMobile.activeSelf) if (!Player.Won()) {
			// Message age is measured in the player creature's own time when one exists, and in
			// time since level load otherwise. The same clock must be used when messages are
			// stamped.
			var currentTime = !Player.creature ? Time.timeSinceLevelLoad : Player.creature.time;
			while (quickMessages.Length > 0 && quickMessages[0].time < currentTime - quickMessagePersistTime) quickMessages = UtilCS.ArrayRemoveItemAt(quickMessages, 0);
			if (quickMessages.Length > 0) {
				var needMessageDrop = false;
				// There are five passes, from shift 4 down to 0, each offset by
				// shadowOffset[shift]. shiftFactor is 0 for passes 4 to 1, which multiplies the
				// colour to black and draws shadows. Only the final pass, shift 0, draws the real
				// colours on top.
				for (var shift = 4; shift >= 0; shift--) {
					var shiftFactor = (shift == 0 ? 1 : 0);
					var messageRect = quickMessageRect;
					messageRect.x += shadowOffset[shift].x;
					messageRect.y += shadowOffset[shift].y;
					// Messages are pushed below the intrinsic row when icons were drawn, or below
					// the tutor panel on desktop.
					if (iDisplayed) messageRect.y += intrinsicIconRect.height + (!mobile ? 14 : 2);
					else if (tutor && tutor.activeSelf && !mobile) messageRect.y += intrinsicIconRect.height + 8;
					if (mobile) {
						// The mobile path places each label with explicit rects, so it skips the
						// Layout event. Messages of 40 or more characters are measured with
						// CalcHeight so they can wrap; shorter ones advance by the fixed mobile
						// spacing.
						if (Event.current.type != EventType.Layout) {
							messageRect.height = quickMessageSpacingMobile;
							foreach (var qm in quickMessages) {
								var time = (float)(currentTime - qm.time);
								// Alpha is min(1, 1.2 − age/persistTime). With a persist time of
								// 10, a message stays opaque for its first 2 units, is at 0.7 at
								// age 5 and at 0.2 at age 10, after which the while loop above
								// removes it.
								GUI.color = qm.color * new Color(shiftFactor, shiftFactor, shiftFactor, Mathf.Min(1,  1.2f - time / quickMessagePersistTime));
								GUI.Label(messageRect, qm.text, quickMessageStyle);
								messageRect.y += qm.text.Length >= 40 ? quickMessageStyle.CalcHeight(new GUIContent(qm.text), messageRect.width) : quickMessageSpacingMobile;
							}
							// The allowed bottom is screenHeight − 60 on screens at least 1600
							// wide, otherwise 45% of the height. For example, a 1280×720 screen
							// allows a bottom of 324.
							if (messageRect.yMax > (screenWidth >= 1600 ? screenHeight - 60 : screenHeight * 0.45f)) needMessageDrop = true;
							GUI.color = Color.white;
						}
					} else {
						GUILayout.BeginArea(messageRect);
						foreach (var qm in quickMessages) {
							var time = (float)(currentTime - qm.time);
							GUI.color = qm.color * new Color(shiftFactor, shiftFactor, shiftFactor, Mathf.Min(1,  1.2f - time / quickMessagePersistTime));
							GUILayout.Label(qm.text, quickMessageStyle);
						}
						// GetLastRect is relative to the layout area, so the area's y is added to
						// get the screen-space bottom of the last label.
						var msgBottom = messageRect.y + GUILayoutUtility.GetLastRect().yMax;
						if (msgBottom > quickMessageRect.yMax || msgBottom > (screenWidth >= 1600 ? screenHeight - 60 : screenHeight * 0.45f)) needMessageDrop = true;
						GUI.color = Color.white;
						GUILayout.EndArea();
					}
				}
				// needMessageDrop accumulates over all five passes. Overflow removes at most one
				// oldest message per quickMessageForceDropTime of real time, so a long list
				// shrinks gradually rather than all at once.
				if (needMessageDrop && Time.realtimeSinceStartup - lastMessageDropTime > quickMessageForceDropTime) {
					lastMessageDropTime = Time.realtimeSinceStartup;
					quickMessages = UtilCS.ArrayRemoveItemAt(quickMessages, 0);
				}
			}
		}

		// Floating texts, cursor info and PlayerInfo panels update only on Repaint events, not on
		// every layout or input event.
		if (Event.current.type == EventType.Repaint && Player.creature && !tombstone.activeSelf && !tombstoneMobile.activeSelf && !Player.Won()) {
			UpdateFloatingTexts();
			UpdateCursorInfo();
			PlayerInfo.AllGUI();
		}
		
		if (adminPanelsOpen) {
			// The focus ring opened here is closed at the end of OnGUI under the same test, so
			// both conditions must be changed together.
			if (menuActions == null || (mode != UIMode.Inventory && mode != UIMode.List)) {
				if (mode != UIMode.None || showLeftPopup) input.BeginFocusRing();
				else input.SetFocus(-1);
			}
		}
		
		// The HUD is drawn only while a player creature exists, no tombstone shows, the game is
		// not won, and mode is not Object, Generating or Loading. Menus mode shows it only inside
		// a dungeon.
		if (Player.creature && !tombstone.activeSelf && !tombstoneMobile.activeSelf && !Player.Won() && mode != UIMode.Object && (mode != UIMode.Menus || Dungeon.instance) && mode != UIMode.Generating && mode != UIMode.Loading) {
			GUI.color = Color.white;
		
			if (Minimap.instance && Minimap.instance.texture) {

				var scale = !mobile ? mapScale : mapScaleMobile;
				var tusize = Minimap.instance.TextureUsedSize();
				var d = tusize.x * scale.x;
				var h = tusize.y * scale.y;
				// The negative height flips the texture vertically. With y set to the scaled
				// texture height, the rect spans from there up to 0 at the top of the screen. x
				// uses only the used width, so the unused texture part runs off the right edge.
				var pos = new Rect(screenWidth - d, Minimap.instance.texture.height * scale.y, Minimap.instance.texture.width * scale.x, -Minimap.instance.texture.height * scale.y);
				GUI.color = !mobile ? mapColor : mapColorMobile;
				GUI.DrawTexture(pos, Minimap.instance.texture);
				foreach (var specialWall in Minimap.instance.specialWalls) {
					// The wall's position is shifted by widthInWalls × 2 along x before
					// projecting. pos.y + pos.height is the map's top edge, so mapped y offsets
					// are added from there.
					var mp = Minimap.instance.WorldToCurrentMapPoint(specialWall.transform.position + new Vector3(specialWall.type.widthInWalls * 2, 0));
					mp = new Vector2(pos.x + mp.x * scale.x, pos.y + pos.height + mp.y * scale.y);
					if (specialWall.type.mapIcon) {
						GUI.color = specialWall.MapColor();
						// The 16×16 icon is centred horizontally on the point, with its bottom
						// edge at the point.
						GUI.DrawTexture(new Rect(mp.x - 8, mp.y - 16, 16, 16), specialWall.MapIcon());
						GUI.color = Color.white;
					}
				}
				foreach (var ps in Dungeon.instance.allPortalStones) {
					// Only unowned, active portal stones in the same map section as the player's
					// room get an icon.
					if (ps.owner == null && ps.IsActive() && MapLayer.SameSection(ps.CurrentRoom(), Player.creature.CurrentRoom())) {
						var mp = Minimap.instance.WorldToCurrentMapPoint(ps.transform.position);
						mp = new Vector2(pos.x + mp.x * scale.x, pos.y + pos.height + mp.y * scale.y);
						GUI.DrawTexture(new Rect(mp.x - 9, mp.y - 0 - 14, 18, 18), ps.Icon());
					}
				}
				GUI.color = Color.white;
				var cp = Minimap.instance.WorldToCurrentMapPoint(Player.creature.transform.position);
				cp = new Vector2(cp.x * scale.x, cp.y * scale.y);
				// The player marker is centred on x, and its bottom sits one pixel below the
				// mapped point.
				GUI.DrawTexture(new Rect(pos.x + cp.x - playerMapIcon.width / 2, pos.y + pos.height + cp.y - playerMapIcon.height + 1, playerMapIcon.width, playerMapIcon.height), playerMapIcon);
				if (mode == UIMode.None && !showLeftPopup) {
					var ms = !mobile ? mapButtonSize : mapButtonSizeMobile;
					// The map button shows only when no mode is active and the left popup is
					// closed.
					if (GUI.Button(new Rect(screenWidth - ms.x, 0, ms.x, ms.y), string.Empty, "MapButton")) ToggleMap();
				}
			}
		
			GUI.color = leftColor;
			var wasShowingLeft = showLeftPopup;
			showLeftPopup = GUI.Toggle(mobile ? leftAreaMobile : leftArea, showLeftPopup, string.Empty, mobile ? leftStyleMobile : leftStyle);
			// The back input closes the popup unless a full-screen tutor is showing. In mode None,
			// the character input toggles it, and its events are cleared so they are not handled
			// twice.
			if (showLeftPopup && !TutorFullScreen() && input.back.UpEvent()) showLeftPopup = false;
			if (mode == UIMode.None && input.character.DownEvent()) {
				input.character.ClearEvents();
				showLeftPopup = !showLeftPopup;
			}		
			// Opening the popup confirms the "stats" tutorial step. If the information panel was
			// showing, both the panel and the popup are closed instead.
			if (!wasShowingLeft && showLeftPopup) {
				ConfirmTutorial("stats");
				if (mode == UIMode.InformationPanel) {
					mode = UIMode.None;
					showLeftPopup = false;
				}
			}
			// Closing with unspent skillUpgradePoints reopens it. Entries are summed from index 1,
			// so points [0, 0, 2] give a count of 2 and keep the sheet open.
			if (wasShowingLeft && !showLeftPopup && skillUpgradePoints != null) {
				var count = 0;
				for (int i = 1; i < Player.skills.Length; i++) count += skillUpgradePoints[i];
				if (count > 0) showLeftPopup = true;
			}
			if (playerPortrait != null) {
				GUI.color = Color.white;
				GUI.DrawTexture(!mobile ? portraitArea : portraitAreaMobile, playerPortrait);
				GUI.color = leftColor;
			}
			var currentHp = Mathf.Ceil(Player.creature.hp);
			var maxHp = Player.creature.hpMax;
			var currentMana = Mathf.Ceil(Player.creature.mana);
			var maxMana = Player.creature.manaMax;

			// The divisor is the smallest integer at which both full bars fit in 95% of the space
			// left of the map. For example, maxHp 300 with healthScale 2 against a width of 400
			// gives 600 > 400, then 300, so the divisor is 2 if mana also fits.
			var barScaleDivisor = 1;
			var maxWidth = (screenWidth - leftArea.x - healthMaxArea.x - (!mobile ? mapArea.width : mapAreaMobile.width)) * 0.95f;
			while (maxHp * healthScale / barScaleDivisor > maxWidth || maxMana * manaScale / barScaleDivisor > maxWidth)
				barScaleDivisor += 1;
			// Ceil after dividing keeps any positive health at least 1, so a nearly empty bar
			// still draws. For example, hp 3 with divisor 2 gives 1.5, which becomes 2.
			currentHp = Mathf.Ceil(currentHp / barScaleDivisor);
			
			maxHp /= barScaleDivisor;
			var healthBarRect = healthMaxArea;
			healthBarRect.x += leftArea.x;
			healthBarRect.y += leftArea.y;
			if (mobile) {
				healthBarRect.x += healthAreaMobileOffset.x;
				healthBarRect.y += healthAreaMobileOffset.y;
			}
			// The background bar is the style's base width plus the scaled maximum, and the filled
			// bar below is sized the same way from the current value.
			healthBarRect.width += maxHp * healthScale;
			GUI.Label(healthBarRect, string.Empty, healthStyle);
			
			currentMana = Mathf.Ceil(currentMana / barScaleDivisor);
			
			maxMana /= barScaleDivisor;
			var manaBarRect = manaMaxArea;
			manaBarRect.x += leftArea.x;
			manaBarRect.y += leftArea.y;
			if (mobile) {
				manaBarRect.x += healthAreaMobileOffset.x;
				manaBarRect.y += healthAreaMobileOffset.y;
			}
			manaBarRect.width += maxMana * manaScale;
			GUI.Label(manaBarRect, string.Empty, manaStyle);
			
			GUI.color = healthColor;
			healthBarRect = healthArea;
			healthBarRect.x += leftArea.x;
			healthBarRect.y += leftArea.y;
			if (mobile) {
				healthBarRect.x += healthAreaMobileOffset.x;
				healthBarRect.y += healthAreaMobileOffset.y;
			}
			// Below healthMinWidth, the bar keeps the minimum width and shrinks in height instead,
			// anchored to the bottom. For example, height 20, currentHp 1 and min 4 give (20 + 3)
			// / 4 = 5.75, moved down by 20 − 5.75.
			if (currentHp < healthMinWidth) {
				healthBarRect.width += healthMinWidth * healthScale;
				healthBarRect.height = (healthBarRect.height * currentHp + healthMinWidth - 1) / healthMinWidth;
				healthBarRect.y += healthArea.height - healthBarRect.height;
				
			}
			else healthBarRect.width += currentHp * healthScale;
			// An empty stat skips DoStatBar entirely; DoStatBar also receives the divisor used to
			// shrink the bar.
			if (currentHp > 0) DoStatBar(healthBarRect, barScaleDivisor);
			GUI.color = manaColor;
			manaBarRect = manaArea;
			manaBarRect.x += leftArea.x;
			manaBarRect.y += leftArea.y;
			if (mobile) {
				manaBarRect.x += healthAreaMobileOffset.x;
				manaBarRect.y += healthAreaMobileOffset.y;
			}
			// Mana follows the same minimum-width rule as health, using manaMinWidth and manaArea.
			if (currentMana < manaMinWidth) {
				manaBarRect.width += manaMinWidth * manaScale;
				manaBarRect.height = (manaBarRect.height * currentMana + manaMinWidth - 1) / manaMinWidth;
				manaBarRect.y += manaArea.height - manaBarRect.height;
			}
			else manaBarRect.width += currentMana * manaScale;
			if (currentMana > 0) DoStatBar(manaBarRect, barScaleDivisor);
			var anyAvailable = false;
			// A skill upgrade counts as available only when upgrades remain and some skill from
			// index 1 up has exercise of at least 1200.
			if (Player.skillUpgradesAvailable != 0) {
				for (var i = 1; !anyAvailable && i < Player.skills.Length; i++) anyAvailable = Player.skills[i].exercise >= 1200;
			}
			var anyTalentsAvailable = false;
			if (Player.talentUpgradesAvailable != 0) anyTalentsAvailable = true;
			if (anyAvailable || anyTalentsAvailable) {
				// sin + 1 swings between 0 and 2, six radians per second, scaling the upgrade
				// colour. Alpha is then forced to 1, so only the brightness pulses.
				GUI.color = (Mathf.Sin(6 * Time.realtimeSinceStartup) + 1) * upgradesAvailablePulse * upgradesAvailableColor;
				var pulseColor = GUI.color;
				pulseColor.a = 1;
				GUI.color = pulseColor;
			} else GUI.color = upgradesNotAvailableColor;
			GUI.Box(!mobile ? popupLeftButtonArea : popupLeftButtonAreaMobile, string.Empty, popupLeftButtonStyle);
			if (anyAvailable) GUI.color = Color.white;
			// With the sheet closed, the selected upgrade panel is reset to None.
			if (showLeftPopup) DoPlayerCharacterSheet(anyAvailable, anyTalentsAvailable);
			else showPlayerUpgrades = UpgradePanel.None;
		}

		// A full-screen fade label is drawn whenever fadeToColor has any alpha.
		if (fadeToColor.a > 0) {
			GUI.color = fadeToColor;
			GUI.Label(new Rect(0, 0, screenWidth, screenHeight), fadeToText, "SolidFadeOut");
		}

		// When registration handling or an unknown server version takes over, the rest of OnGUI is
		// skipped for this pass, including mode handling, hotkeys and TutorGUI(false).
		if (CheckRegistration()) return;

		if (serverVersion == ServerVersion.Unknown && !debugAllowLocalWebPlayer) return;
		
		// Mode handling is skipped entirely while a full-screen tutor is showing.
		if (!TutorFullScreen()) {
			switch (mode) {
				
				case UIMode.None:
					// If the button bar consumed input, any pending world click is cancelled.
					// Otherwise a mouse down records the press time and sends a click with a hold
					// value of 0.
					var barTookInput = false;
					if (!ScreenBusy())
						if (!mobile || Dungeon.generatedIcons)
							barTookInput = DoButtonBar(ButtonBarType.Normal);
					if (!ScreenBusy() && Player.creature && !Player.gameOver) {
						if (input.menu.UpEvent()) {
							input.menu.ClearEvents();
							DoMainMenu();
						}
						if (barTookInput) Player.CancelClick();
						else if (input.IsGUIMouseDown()) {
							UpdateCursorHits();
							cursoredLocationStartTime = Time.realtimeSinceStartup;
							Player.DoClick(cursoredObject, cursoredLocation, cursoredLocationCommand, 0);
						} else if (Event.current.type == EventType.KeyDown) Player.CancelClick();
						else if (cursoredLocationStartTime != 0) {
							// After 0.25 s of holding, clicks repeat with hold value 2 × held −
							// 0.5. That is 0 at 0.25 s and 1.5 at 1 s. Releasing cancels the click
							// and clears the start time.
							var held = Time.realtimeSinceStartup - cursoredLocationStartTime;
							if (held > 0.25f) {
								if (Input.GetMouseButton(0)) {
									UpdateCursorHits();
									Player.DoClick(cursoredObject, cursoredLocation, cursoredLocationCommand, 2f * held - 0.5f);
								} else {
									Player.CancelClick();
									cursoredLocationStartTime = 0;
								}
							} else {
								if (!Input.GetMouseButton(0)) cursoredLocationStartTime = 0;
							}
						}
					}
					break;
				
				case UIMode.ChooseButton:
					// Compact mobile layouts show only the red buttons while a button is being
					// chosen.
					if (DoButtonBar(mobile && compactMode ? ButtonBarType.RedOnly : ButtonBarType.ChooseButton)) Player.CancelClick();
					break;
					
				case UIMode.FadeTo:
					// fadeToClicked records a click or select so code waiting on the fade can
					// continue.
					if (input.IsGUIMouseDown() || input.select.UpEvent()) fadeToClicked = true;
					break;
				
				case UIMode.Menus:
					DoMenus();
					break;
					
				case UIMode.InformationPanel:
					// Opening the left popup or pressing back leaves the information panel.
					if (showLeftPopup || input.back.UpEvent()) mode = UIMode.None;
					else DoInformationPanel();
					break;
					
				case UIMode.Generating:
					if (mobile) if (!Dungeon.instance || !Dungeon.instance.startRoom) FullscreenMessage("Loading...");
					if (Application.loadedLevel == Levels.Game && Dungeon.generatedIcons) DoButtonBar(ButtonBarType.Normal);
					break;
					
				case UIMode.Loading:
					FullscreenMessage("Loading...");
					break;
				
				case UIMode.VisualEffect:
					break;
				
				case UIMode.List:
					// The second press of doubleDownInput, or back, cancels the list with answer
					// −1.
					if ((doubleDownInput != null && doubleDownInput.DownEvent()) || input.back.UpEvent()) {
						Sound.UIcancel.PlayUI();
						messageAnswer = -1;
						StartCoroutine(EndMode());
					}
					PopupIconList(popupScroll);
					break;
				
				case UIMode.Inventory:
					PopupInventory(popupScroll);
					if (mobile && compactMode) DoButtonBar(ButtonBarType.Inventory);
					break;
				
				case UIMode.Target:
				case UIMode.Location:
				case UIMode.Direction:
				case UIMode.Message:

					var quit = false;
					var cancelByUser = false;
					
					// Message mode always uses the popup, as do the targeting modes on desktop.
					// Mobile targeting shows a label and a confirm/cancel button bar instead.
					if (!mobile || mode == UIMode.Message) {
						BeginPopup(messageTitle, popupArea);
						if (messageCreature) DoCharacterSheet(messageCreature);
						if (!string.IsNullOrEmpty(messageText)) GUILayout.Label(messageText, !messageCreature ? new GUIStyle("Message") : labelSmallCenterStyle);
						if (messageExtra != null) {
							GUILayout.BeginHorizontal();
							GUILayout.FlexibleSpace();
							messageExtra.DoGUI();
							GUILayout.FlexibleSpace();
							GUILayout.EndHorizontal();
						}
						GUILayout.BeginHorizontal();
						var style = messageAnswers.Length > 3 ? "UnspacedButton" : "button";
						var width = new ButtonFolder(messageAnswersColumns);
						width.justify = false;
						// Answers run from last to first, so answer 0 is the cancel choice. A
						// number key n picks answer Length − n: with 3 answers, key 1 picks answer
						// 2. A letter matching an answer's first character picks it, except answer
						// 0, when there are more than two answers.
						for (var answer = messageAnswers.Length - 1; answer >= 0; answer--) {
							// The back glyph marks answer 0, and the select glyph marks the last
							// answer when nothing has focus.
							var tooltip = answer == 0 ? input.back : (answer == messageAnswers.Length - 1 && input.NoFocus() ? input.select : null);
							var content = ButtonGUIContent(tooltip, messageAnswers[answer]);
							if ((mode == UIMode.Message ? input.Button(content, style) : GUILayout.Button(content, style))
								|| (answer == 0 && (Util.GetGUIButtonUp("Cancel") || input.back.UpEvent())
									|| (input.NoFocus() && answer == messageAnswers.Length - 1 && mode == UIMode.Message && (Util.GetGUIButtonUp("Confirm") || input.select.UpEvent()))
									|| (messageAnswers.Length - answer == Util.GetGUINumberButtonDown()
									|| (answer != 0 && messageAnswers.Length > 2 && Util.GetGUILetterButtonUp(messageAnswers[answer][0])))
								))
							{
								confirmCancelState = answer == 0 ? ConfirmCancelState.Cancel : ConfirmCancelState.Confirm;
								messageAnswer = answer;
								(answer == 0 ? Sound.UIcancel : Sound.UIconfirm).PlayUI();
								quit = true;
							}
							width.Next();
						}
						GUILayout.EndHorizontal();
						GUILayout.Space(10);
						EndPopup();
					} else {
						if (!string.IsNullOrEmpty(messageText)) {
							GUI.color = Color.white;
							GUI.Label(AdjustScreenNegatives(targetingMessageArea), messageText, "MessageMobileTargeting");
						}
						// The bar's return value marks a user cancel, which stops mouse aiming
						// below. confirmCancelState set by the bar becomes answer 0 or 1.
						cancelByUser = DoButtonBar(ButtonBarType.ConfirmCancel);
						if (confirmCancelState == ConfirmCancelState.Cancel) {
							messageAnswer = 0;
							quit = true;
						} else if (confirmCancelState == ConfirmCancelState.Confirm) {
							messageAnswer = 1;
							quit = true;
						}
					}
					
					// If the player creature is gone or dead, the targeting modes end with answer
					// 0.
					if (mode == UIMode.Target || mode == UIMode.Location || mode == UIMode.Direction) if (!Player.creature || Player.creature.IsDead()) {
						messageAnswer = 0;
						quit = true;
					}
					
					
					// On quit, the aiming line is hidden and the visualizer is turned off, told
					// whether the answer was confirm. Without a visualizer, Direction mode clears
					// the aim angle for the item category.
					if (quit) {
						lineRenderer.gameObject.SetActive(false);
						if (directionVisualizer) directionVisualizer.VisualizeOff(Player.creature, chooseTransformEquipmentIndex, messageAnswer == 1);
						if (mode == UIMode.Direction) {
							if (!directionVisualizer) if (chooseTransformCategory == ItemCategory.Wand) Player.creature.ClearZapAngle(chooseTransformEquipmentIndex);
								else if (chooseTransformCategory == ItemCategory.Weapon) Player.creature.ClearBowAngle(chooseTransformEquipmentIndex);
								else Player.creature.ClearCastAngle();
						} else if (mode == UIMode.Target || mode == UIMode.Location) {
							// Confirming Target mode with no creature chosen is downgraded to
							// cancel. Cancel re-enters the origin room; confirm freezes the
							// camera.
							if (mode == UIMode.Target && chosenTarget == null) messageAnswer = 0;
							Destroy(locationCursor);
							if (messageAnswer == 0) Dungeon.instance.RoomAt(chooseTransformFrom.transform.position).FakePlayerReenter();
							else Player.freezeCamera = true;
						}
						StartCoroutine(EndMode());
						// MessageAnswered is reported only when there was a real choice of more
						// than one answer.
						if (messageAnswers != null && messageAnswers.Length > 1) Player.MessageAnswered(messageAnswer);
					}
					
					if (mode == UIMode.Location || mode == UIMode.Direction || mode == UIMode.Target) if (Application.isPlaying) if (mode == UIMode.Location || mode == UIMode.Target) {
						var eStart = chooseTransformFrom.transform.position;
						var rCurrent = Dungeon.instance.RoomAt(locationCursor.transform.position);
						// The cursor moves by the input axes at locationCursorSpeed per second. A
						// held mouse with a mouse event replaces this with the point where the
						// mouse ray hits the plane through the cursor.
						var tempChosenLocation = locationCursor.transform.position + locationCursorSpeed * Time.deltaTime * new Vector3(input.GetAxisH(), input.GetAxisV());
						if (!cancelByUser && Input.GetMouseButton(0) && Event.current.isMouse) {
							var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
							var distance = 0f;
							new Plane(Vector3.forward, locationCursor.transform.position).Raycast(ray, out distance);
							tempChosenLocation = ray.GetPoint(distance);
						}
						var locationDelta = (tempChosenLocation - eStart);
						// Target mode clamps to a circle of radius directionRangeLimit + 1. For
						// example, with a limit of 5, a delta of length 8 is scaled back to length
						// 6.
						if (mode == UIMode.Target) {
							if (locationDelta.magnitude > directionRangeLimit + 1)
								tempChosenLocation = eStart + locationDelta.normalized * (directionRangeLimit + 1);
						} else {
							// Location mode clamps each axis to the range box. Past 90% of the
							// box's squared diagonal, the point is lerped a little toward the
							// origin each frame.
							if (Mathf.Abs(locationDelta.x) > locationRangeLimit.x)
								tempChosenLocation.x = eStart.x + Mathf.Sign(locationDelta.x) * locationRangeLimit.x;
							if (Mathf.Abs(locationDelta.y) > locationRangeLimit.y)
								tempChosenLocation.y = eStart.y + Mathf.Sign(locationDelta.y) * locationRangeLimit.y;
							if (locationDelta.sqrMagnitude / locationRangeLimit.sqrMagnitude > 0.9f) {
								tempChosenLocation.x = Mathf.Lerp(tempChosenLocation.x, eStart.x, (Mathf.Abs(locationDelta.x) / (locationRangeLimit.x + 10) + 0.1f) * Time.deltaTime * 0.4f);
								tempChosenLocation.y = Mathf.Lerp(tempChosenLocation.y, eStart.y, (Mathf.Abs(locationDelta.y) / (locationRangeLimit.y + 10) + 0.1f) * Time.deltaTime * 0.4f);
							}
							if (Mathf.Abs(locationDelta.y) > locationRangeLimit.y)
								tempChosenLocation.y = eStart.y + Mathf.Sign(locationDelta.y) * locationRangeLimit.y;
						}
						// The cursor moves only into an existing room that allows teleport and
						// shares the current room's branch; otherwise it stays where it was.
						var rTarget = Dungeon.instance.RoomAt(tempChosenLocation);
						if (rTarget && rTarget.teleportAllowed && rCurrent.branch == rTarget.branch) {
							if (rTarget == Dungeon.instance.startRoom) tempChosenLocation.x = rTarget.Center().x; // avoid pressing the start door by letting the X coord wander into the door
							// Entering a different room calls FakePlayerReenter on it.
							if (rTarget != rCurrent) rTarget.FakePlayerReenter();
							locationCursor.transform.position = tempChosenLocation;
							chosenLocation = tempChosenLocation;
							if (mode == UIMode.Target) { // automatically find closest target by distance to target location
								// The target is the creature whose hotspot is nearest the chosen
								// point in 2D, among creatures within directionRangeLimit of that
								// point.
								var creatures = Creature.AllInRange(tempChosenLocation, directionRangeLimit);
								if (creatures != null && creatures.Length > 0) {
									System.Array.Sort(creatures, (a, b) => a.HotSpot().DistanceSqr2D(chosenLocation).CompareTo(b.HotSpot().DistanceSqr2D(chosenLocation)));
									chosenTarget = creatures[0];
									DrawZapMarker(chosenTarget.HotSpot());
								} else chosenTarget = null;
							}
						}
					} else if (mode == UIMode.Direction) {
						var usedKeypad = false;
						// On desktop without a joystick, or while the mouse is held without a
						// cancel, the mouse ray picks the point. Otherwise the keypad drives it.
						if ((!mobile && !input.JoystickMode()) || (!cancelByUser && Input.GetMouseButton(0))) {
							var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
							var distance = 0f;
							new Plane(Vector3.forward, Player.creature.transform.position).Raycast(ray, out distance);
							chosenLocation = ray.GetPoint(distance);
						} else usedKeypad = true;
						var h = input.GetAxisH();
						var v = input.GetAxisV();
						if (h != 0 || v != 0) {
							usedKeypad = true;
							// Axis input nudges the point 5 units per second. Dividing by
							// timeScale keeps that speed the same when game time is scaled.
							chosenLocation += new Vector3(h, v, 0) * (Time.deltaTime / Time.timeScale * 5f);
						}
						var direction = (chosenLocation - chooseDirectionFrom).normalized;
						// A point within 1 unit of the player's hotspot counts as aiming at self.
						var pointingAtSelf = (chosenLocation - Player.creature.HotSpot()).sqrMagnitude < 1;
						// Angles are measured from +x plus 90 degrees. Pointing right gives 90 and
						// pointing up gives 180.
						var angleDirection = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90;
						if (!directionVisualizer) if (chooseTransformCategory == ItemCategory.Weapon) Player.creature.SetBowAngle(angleDirection, chooseTransformEquipmentIndex);
							else if (chooseTransformCategory == ItemCategory.Wand) if (pointingAtSelf) Player.creature.SetZapSelf(chooseTransformEquipmentIndex); else Player.creature.SetZapAngle(angleDirection, chooseTransformEquipmentIndex);
							else if (pointingAtSelf) Player.creature.SetCastSelf(); else Player.creature.SetCastAngle(angleDirection);
						// The line starts at chooseTransformFrom when set, else at
						// chooseDirectionFrom, so direction is recomputed from that origin.
						var originPos = !chooseTransformFrom ? chooseDirectionFrom : chooseTransformFrom.position;
						direction = (chosenLocation - originPos).normalized;
						if (pointingAtSelf) {
							if (directionVisualizer) directionVisualizer.VisualizeTargetSelf(Player.creature, chooseTransformEquipmentIndex);
							else {
								lineRenderer.gameObject.SetActive(false);
								DrawZapMarker(Player.creature.HotSpot());
							}
							// Aiming at self snaps the point to the hotspot unless the keypad is
							// held.
							if (h == 0 && v == 0) chosenLocation = Player.creature.HotSpot();
							chosenTarget = Player.creature;
						} else {
							chosenTarget = null;
							if (directionVisualizer) directionVisualizer.VisualizeTarget(Player.creature, chooseTransformEquipmentIndex, chooseDirectionItem, chosenLocation);
							else {
								var endPoint = Equipment.GetEndPoint(originPos, direction, directionRangeLimit);
								// With mouse aiming, the point snaps to the computed end point.
								// Keypad aiming keeps the free point so it can keep moving.
								if (!usedKeypad) chosenLocation = endPoint;
								lineRenderer.gameObject.SetActive(true);
								foreach (var hsp in Equipment.GetHitMarkerPositions(originPos, direction, directionRangeLimit, Player.creature)) DrawZapMarker(hsp);
								lineRenderer.SetVertexCount(2);
								lineRenderer.SetPosition(0, originPos);
								lineRenderer.SetPosition(1, chosenLocation);
							}
						}
						// On desktop, a mouse up, Confirm or select confirms the direction with
						// answer 1, clears the aim and ends the mode.
						if (!mobile) if (input.IsGUIMouseUp() || Util.GetGUIButtonUp("Confirm") || input.select.UpEvent()) {
							lineRenderer.gameObject.SetActive(false);
							messageAnswer = 1;
							if (directionVisualizer) directionVisualizer.VisualizeOff(Player.creature, chooseTransformEquipmentIndex, messageAnswer == 1);
							else if (chooseTransformCategory == ItemCategory.Wand) Player.creature.ClearZapAngle(chooseTransformEquipmentIndex);
							else if (chooseTransformCategory == ItemCategory.Weapon) Player.creature.ClearBowAngle(chooseTransformEquipmentIndex);
							else Player.creature.ClearCastAngle();
							StartCoroutine(EndMode());
						}
					}
					break;
					
				case UIMode.Function:
					BeginPopup(messageTitle, popupArea);
					if (!string.IsNullOrEmpty(messageText)) GUILayout.Label(messageText, "Message");
					// guiFunction returning true ends the mode, with a sound chosen by whatever
					// messageAnswer it left.
					if (guiFunction()) {
						if (messageAnswer != 0) Sound.UIconfirm.PlayUI();
						else Sound.UIcancel.PlayUI();
						StartCoroutine(EndMode());
					}
					GUILayout.Space(8);
					// Escape is ignored while editing text. Enter applies only with no focus, or
					// while editing without a virtual keyboard, and never when guiIgnoreReturn is
					// set.
					var escapeAnswetChecked = (!input.EditingText() && (Util.GetGUIButtonUp("Cancel") || input.back.UpEvent()));
					var enterAnswerChecked = (input.NoFocus() || input.EditingText() && !input.VirtualKeyboardActive()) && !guiIgnoreReturn && input.select.UpEvent();
					if (messageAnswersVertical) GUILayout.BeginVertical();
					else GUILayout.BeginHorizontal();
					var answerStyle = !messageAnswersVertical && messageAnswers.Length > 3 ? "UnspacedButton" : "button";
					// Empty answers leave 200 pixels of space. The validator can disable
					// individual answers, and GUI.enabled is restored after the loop.
					for (var answer = messageAnswers.Length - 1; answer >= 0; answer--) if (!string.IsNullOrEmpty(messageAnswers[answer])) {
						if (guiFunctionAnswerValidator != null) GUI.enabled = guiFunctionAnswerValidator(answer);
						if (input.Button(messageAnswers[answer], answerStyle)
							|| (answer == 0 && escapeAnswetChecked)
							|| (answer == messageAnswers.Length - 1 && enterAnswerChecked)
						) {
							if (answer != 0) Sound.UIconfirm.PlayUI();
							else Sound.UIcancel.PlayUI();
							// guiConfirm receives the chosen index before EndMode starts.
							guiConfirm(answer);
							StartCoroutine(EndMode());
						}
					} else GUILayout.Space(200);
					if (messageAnswersVertical) GUILayout.EndVertical();
					else GUILayout.EndHorizontal();
					GUILayout.Space(10);
					GUI.enabled = true;
					EndPopup();
					break;
			}
			// Queued messages are shown one at a time, only when mode has returned to None and the
			// game is not over.
			if (mode == UIMode.None && messageQueue.length > 0 && !Player.gameOver) {
				var msg = messageQueue.Shift() as QueuedMessage;
				DoMessage(msg.title, msg.text, msg.creature);
			}
		}
		
		if (Event.current.type == EventType.KeyDown) {
			if (Event.current.keyCode == KeyCode.F11) ToggleFullScreen();
			if (Event.current.keyCode == KeyCode.F12) StartCoroutine(TakeScreenShot());
		}		
		
		// The map input toggles the map here, outside mode handling, so it works in any mode.
		if (input.map.DownEvent()) ToggleMap();
			
		// The tutor is drawn a second time with false after all other GUI, pairing with the call
		// with true near the top.
		TutorGUI(false);
		// This closes the focus ring opened before the HUD. When no ring was begun and mode is
		// None with the popup closed, keyboard focus is cleared instead.
		if (adminPanelsOpen) {
			if (menuActions == null || (mode != UIMode.Inventory && mode != UIMode.List)) if (mode != UIMode.None || showLeftPopup) input.EndFocusRing();
			else GUI.FocusControl(null);
		}
	}
}
