using UnityEngine;

/// <summary>
/// The input layer between the GUI and the game: the bound keys, and GUILayout controls that the
/// keyboard or a joystick can also work through a focus ring. Controls drawn between
/// BeginFocusRing and EndFocusRing are numbered in drawing order; the arrow keys move the focus
/// and select presses the focused control. focus -1 means no control has it.
/// </summary>
public class GameInput {
	public GameInputKey back = new GameInputKey("Back", KeyCode.Escape, KeyCode.JoystickButton1);
	public GameInputKey select = new GameInputKey("Select", KeyCode.Return, KeyCode.JoystickButton0);
	public GameInputKey menu = new GameInputKey("Menu", KeyCode.Escape, KeyCode.JoystickButton7);
	public GameInputKey map = new GameInputKey("Map", KeyCode.M, KeyCode.JoystickButton6);
	public GameInputKey character = new GameInputKey("Character", KeyCode.C, KeyCode.JoystickButton3);
	public GameInputKey castSpell = new GameInputKey("Cast Spell", KeyCode.Q, KeyCode.JoystickButton2);
	public GameInputKey zap = new GameInputKey("Zap", KeyCode.Z, KeyCode.None);
	public GameInputKey read = new GameInputKey("Read", KeyCode.R, KeyCode.None);
	public GameInputKey equip = new GameInputKey("Equip", KeyCode.E, KeyCode.JoystickButton4);
	public GameInputKey inventory = new GameInputKey("Inventory", KeyCode.I, KeyCode.JoystickButton5);
	public GameInputKey rest = new GameInputKey("Rest", KeyCode.Period, KeyCode.Keypad5);
	public GameInputKey left = new GameInputKey("Left", KeyCode.LeftArrow, KeyCode.A);
	public GameInputKey right = new GameInputKey("Right", KeyCode.RightArrow, KeyCode.D);
	public GameInputKey up = new GameInputKey("Up", KeyCode.UpArrow, KeyCode.W);
	public GameInputKey down = new GameInputKey("Down", KeyCode.DownArrow, KeyCode.S);
	public GameInputKey equipSet1 = new GameInputKey("Equip Set 1", KeyCode.H, KeyCode.None);
	public GameInputKey equipSet2 = new GameInputKey("Equip Set 2", KeyCode.J, KeyCode.None);
	public GameInputKey equipSet3 = new GameInputKey("Equip Set 3", KeyCode.K, KeyCode.None);
	public GameInputKey[] keys;

	private const string focusName = "GameInputFocus";
	private int focus = -1;
	private int count;
	private int lastCount;
	private bool ring;
	private bool focusIsText;
	private bool joystick;
	private GameInputKey rebinding;
	private bool rebindingAlternative;

	public GameInput() {
		keys = new[] { back, select, menu, map, character, castSpell, zap, read, equip, inventory, rest, left, right, up, down, equipSet1, equipSet2, equipSet3 };
		foreach (var k in keys) {
			k.key = (KeyCode)PlayerPrefs.GetInt("key" + k.name, (int)k.key);
			k.alternative = (KeyCode)PlayerPrefs.GetInt("keyAlt" + k.name, (int)k.alternative);
		}
	}

	/// <summary>
	/// Starts an OnGUI pass: notes the mouse position and whether a joystick is in use (a joystick
	/// button was pressed since the mouse last moved or clicked), and takes the release of a key
	/// whose press the game acted on.
	/// </summary>
	public virtual void BeginGUI() {
		var e = Event.current;
		WI.mousePosition = e.mousePosition;
		if (e.type == EventType.KeyDown && e.keyCode >= KeyCode.JoystickButton0) joystick = true;
		else if (e.isMouse && Input.GetMouseButton(0)) joystick = false;
		var keyUp = e.type == EventType.KeyUp;
		foreach (var k in keys) if (k.pressTaken && keyUp && k.Is(e.keyCode)) { k.pressTaken = false; e.Use(); }
		ring = false;
	}

	public virtual void BeginFocusRing() {
		ring = true;
		count = 0;
		focusIsText = false;
		var e = Event.current;
		if (lastCount > 0 && e.type == EventType.KeyDown && (e.keyCode == up.key || e.keyCode == down.key)) {
			focus = e.keyCode == up.key ? (focus <= 0 ? lastCount - 1 : focus - 1) : (focus + 1) % lastCount;
			e.Use();
		}
	}

	public virtual void EndFocusRing() {
		ring = false;
		lastCount = count;
		if (focus >= lastCount) focus = lastCount - 1;
		if (focus < 0 && GUI.GetNameOfFocusedControl() == focusName) GUI.FocusControl(null);
	}

	public virtual void SetFocus(int i) {
		focus = i;
	}

	public virtual bool NoFocus() {
		return focus < 0;
	}

	/// <summary>
	/// True when select was released on the control drawn just before.
	/// </summary>
	public virtual bool FocusSelected() {
		if (!ring || focus != count - 1 || !select.UpEvent()) return false;
		select.ClearEvents();
		return true;
	}

	public virtual bool JoystickMode() {
		return joystick;
	}

	public virtual bool EditingText() {
		return focusIsText;
	}

	/// <summary>
	/// On mobile a virtual keyboard is up while a text field is being edited.
	/// </summary>
	public virtual bool VirtualKeyboardActive() {
		return WI.mobile && focusIsText;
	}

	/// <summary>
	/// Leaves any text field or key rebinding being edited.
	/// </summary>
	public virtual void ClearEditing() {
		rebinding = null;
		if (focusIsText) focus = -1;
		focusIsText = false;
		GUI.FocusControl(null);
	}

	/// <summary>
	/// A press of the left button in this pass that no GUI control took.
	/// </summary>
	public virtual bool IsGUIMouseDown() {
		var e = Event.current;
		return e.type == EventType.MouseDown && e.button == 0 && Input.GetMouseButtonDown(0);
	}

	public virtual bool IsGUIMouseUp() {
		var e = Event.current;
		return e.type == EventType.MouseUp && e.button == 0 && Input.GetMouseButtonUp(0);
	}

	public virtual float GetAxisH() {
		return (right.Held() ? 1 : 0) - (left.Held() ? 1 : 0);
	}

	public virtual float GetAxisV() {
		return (up.Held() ? 1 : 0) - (down.Held() ? 1 : 0);
	}

	// Numbers the next control in the ring; the focused one gets the GUI's keyboard focus too.
	private bool Focus(bool isText) {
		if (!ring) return false;
		if (count++ != focus) return false;
		focusIsText = isText;
		GUI.SetNextControlName(focusName);
		if (GUI.GetNameOfFocusedControl() != focusName) GUI.FocusControl(focusName);
		return true;
	}

	// Draws the key-focus marker on the focused control and takes a select release for it.
	private bool Selected(bool focused) {
		if (!focused) return false;
		if (Event.current.type == EventType.Repaint && WI.instance && WI.instance.keyFocusMarker) {
			var r = GUILayoutUtility.GetLastRect();
			GUI.DrawTexture(new Rect(r.x - 12, r.y + r.height / 2 - 6, 12, 12), WI.instance.keyFocusMarker);
		}
		if (!select.UpEvent()) return false;
		select.ClearEvents();
		return true;
	}

	public virtual bool Button(string text, params GUILayoutOption[] options) {
		return Button(new GUIContent(text), GUI.skin.button, options);
	}

	public virtual bool Button(string text, GUIStyle style, params GUILayoutOption[] options) {
		return Button(new GUIContent(text), style, options);
	}

	public virtual bool Button(Texture image, params GUILayoutOption[] options) {
		return Button(new GUIContent(image), GUI.skin.button, options);
	}

	public virtual bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) {
		return Button(new GUIContent(image), style, options);
	}

	public virtual bool Button(GUIContent content, params GUILayoutOption[] options) {
		return Button(content, GUI.skin.button, options);
	}

	public virtual bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
		var focused = Focus(false);
		var pressed = GUILayout.Button(content, style, options);
		return Selected(focused) && GUI.enabled || pressed;
	}

	public virtual bool Toggle(bool value, string text, params GUILayoutOption[] options) {
		return Toggle(value, text, GUI.skin.toggle, options);
	}

	public virtual bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) {
		var focused = Focus(false);
		var result = GUILayout.Toggle(value, text, style, options);
		if (Selected(focused) && GUI.enabled) result = !value;
		return result;
	}

	public virtual string TextField(string text, params GUILayoutOption[] options) {
		return TextField(text, -1, GUI.skin.textField, options);
	}

	public virtual string TextField(string text, int maxLength, params GUILayoutOption[] options) {
		return TextField(text, maxLength, GUI.skin.textField, options);
	}

	public virtual string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) {
		var index = count;
		Focus(true);
		text = GUILayout.TextField(text ?? string.Empty, maxLength, style, options);
		TakeClickFocus(index);
		return text;
	}

	public virtual string PasswordField(string password, int maxLength, params GUILayoutOption[] options) {
		var index = count;
		Focus(true);
		password = GUILayout.PasswordField(password ?? string.Empty, '*', maxLength, options);
		TakeClickFocus(index);
		return password;
	}

	// A text field clicked with the mouse takes the focus.
	private void TakeClickFocus(int index) {
		var e = Event.current;
		if (ring && e.type == EventType.MouseDown && GUILayoutUtility.GetLastRect().Contains(e.mousePosition)) focus = index;
	}

	/// <summary>
	/// A slider whose value snaps to multiples of step from min; while focused, left and right
	/// move it by one step.
	/// </summary>
	public virtual float HorizontalSlider(float value, float min, float max, float step, params GUILayoutOption[] options) {
		var focused = Focus(false);
		value = GUILayout.HorizontalSlider(value, min, max, options);
		if (focused) {
			if (left.DownEvent()) { value -= step; left.ClearEvents(); }
			else if (right.DownEvent()) { value += step; right.ClearEvents(); }
		}
		if (step > 0) value = min + Mathf.Round((value - min) / step) * step;
		return Mathf.Clamp(value, Mathf.Min(min, max), Mathf.Max(min, max));
	}

	/// <summary>
	/// The Controls options screen: one button per key and alternative; pressing one waits for the
	/// next key press and binds it (Escape leaves the binding as it was).
	/// </summary>
	public virtual void DoGUI() {
		var e = Event.current;
		if (rebinding != null && e.type == EventType.KeyDown && e.keyCode != KeyCode.None) {
			if (e.keyCode != KeyCode.Escape) {
				if (rebindingAlternative) rebinding.alternative = e.keyCode;
				else rebinding.key = e.keyCode;
			}
			rebinding = null;
			foreach (var k in keys) if (k.Is(e.keyCode)) k.pressTaken = true;
			e.Use();
		}
		foreach (var k in keys) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(k.name, GUILayout.Width(110));
			if (Button(k.name + ": " + (rebinding == k && !rebindingAlternative ? "press a key" : k.key.ToString()), GUILayout.Width(170))) {
				rebinding = k;
				rebindingAlternative = false;
			}
			if (Button(k.name + " alt: " + (rebinding == k && rebindingAlternative ? "press a key" : k.alternative.ToString()), GUILayout.Width(190))) {
				rebinding = k;
				rebindingAlternative = true;
			}
			GUILayout.EndHorizontal();
		}
	}

	public virtual void ResetToDefaults() {
		foreach (var k in keys) {
			k.key = k.defaultKey;
			k.alternative = k.defaultAlternative;
		}
	}

	public virtual void SaveToPrefs() {
		foreach (var k in keys) {
			PlayerPrefs.SetInt("key" + k.name, (int)k.key);
			PlayerPrefs.SetInt("keyAlt" + k.name, (int)k.alternative);
		}
		PlayerPrefs.Save();
	}
}
