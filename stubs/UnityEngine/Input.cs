// Stand-in for Unity's Input, KeyCode, Event and EventType, headless: state comes from the commands queued by InputCommands.
using System.Collections.Generic;

namespace UnityEngine {

public sealed class Input {
	static HashSet<KeyCode> held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
	static bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
	static Vector3 mouse = new Vector3(Screen.width / 2, Screen.height / 2, 0);
	// pending[i] holds the events of the i-th frame to come; events holds this frame's, for the OnGUI passes.
	static List<List<Event>> pending = new List<List<Event>>();
	internal static List<Event> events = new List<Event>();

	/// <summary>
	/// Only Mouse0 to Mouse2 are tracked, so Mouse3 to Mouse6 always read false here, where Unity
	/// reports those buttons.
	/// </summary>
	public static bool GetKey(KeyCode key) { return held.Contains(key) || (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 && mouseHeld[key - KeyCode.Mouse0]); }
	public static bool GetKeyUp(KeyCode key) { return up.Contains(key) || (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 && mouseUp[key - KeyCode.Mouse0]); }
	public static bool GetMouseButton(int button) { return mouseHeld[button]; }
	public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
	public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
	// Screen pixels, origin at the bottom left, as in Unity.
	public static Vector3 mousePosition { get { return mouse; } }

	internal static void Queue(int frame, Event e) {
		while (pending.Count <= frame) pending.Add(new List<Event>());
		pending[frame].Add(e);
	}

	internal static void BeginFrame() {
		events.Clear();
		if (pending.Count == 0) return;
		foreach (var e in pending[0]) {
			if (e.isMouse) mouse = new Vector3(e.mousePosition.x, Screen.height - e.mousePosition.y, 0);
			if (e.type == EventType.KeyDown && e.keyCode != KeyCode.None) held.Add(e.keyCode);
			else if (e.type == EventType.KeyUp) { held.Remove(e.keyCode); up.Add(e.keyCode); }
			else if (e.type == EventType.MouseDown && e.clickText == null) { mouseHeld[e.button] = true; mouseDown[e.button] = true; }
			else if (e.type == EventType.MouseUp && e.clickText == null) { mouseHeld[e.button] = false; mouseUp[e.button] = true; }
			if (e.type != EventType.MouseMove) events.Add(e);
		}
		pending.RemoveAt(0);
	}

	internal static void Reset() {
		held.Clear(); up.Clear(); pending.Clear(); events.Clear(); EndFrame();
		for (int i = 0; i < 3; i++) mouseHeld[i] = false;
		mouse = new Vector3(Screen.width / 2, Screen.height / 2, 0);
	}

	internal static void EndFrame() {
		up.Clear();
		for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
		events.Clear();
	}
}

public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

public sealed class Event {
	static Event s_Current = new Event(EventType.Ignore);
	/// <summary>
	/// Never null here: with no event set it gives a fresh Ignore event, whereas Unity's
	/// Event.current is null outside OnGUI.
	/// </summary>
	public static Event current { get { return s_Current; } internal set { s_Current = value ?? new Event(EventType.Ignore); } }
	public EventType type;
	public KeyCode keyCode;
	public int button;
	public char character;
	// GUI space: pixels from the top left.
	public Vector2 mousePosition;
	// Headless commands: the control text a `click` aims at, the text a `type` enters.
	internal string clickText, typeText;

	internal Event(EventType type) { this.type = type; mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
	public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
	public void Use() { type = EventType.Used; }
}

public enum KeyCode {
	None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
	Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
	Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
	Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
	LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
	A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	Delete = 127,
	Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
	KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
	UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
	F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
	Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
	RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
	AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
	Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
	JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
	JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
	JoystickButton18, JoystickButton19,
}

}
