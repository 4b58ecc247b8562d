// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutUtility, GUILayoutOption), headless:
// each frame runs the OnGUI passes like Unity (Layout, one per input event, Repaint) and prints the controls
// drawn in the Repaint pass as text lines when they differ from the last printed frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine {

public sealed class GUILayoutOption {
	internal enum Kind { Width, Height, MinWidth, ExpandWidth, ExpandHeight }
	internal Kind kind;
	internal float value;
	internal GUILayoutOption(Kind kind, float value) { this.kind = kind; this.value = value; }
}

public sealed class GUI {
	static GUISkin s_Skin, defaultSkin;
	public static GUISkin skin {
		get { if (s_Skin == null) s_Skin = defaultSkin ?? (defaultSkin = new GUISkin()); return s_Skin; }
		set { s_Skin = value; }
	}
	public static Color color { get; set; } = Color.white;
	public static bool enabled { get; set; } = true;
	/// <summary>
	/// Starts as an all-zero matrix rather than the identity that Unity's GUI.matrix holds. No
	/// control here reads it, so setting it scales or moves nothing.
	/// </summary>
	public static Matrix4x4 matrix { get; set; }

	// Keyboard focus: a control's key is its SetNextControlName name, else "#" and its order in the pass.
	static string nextName, focused = string.Empty;
	static int controlCount;
	public static void SetNextControlName(string name) { nextName = name; }
	public static string GetNameOfFocusedControl() { return focused.StartsWith("#") ? string.Empty : focused; }
	public static void FocusControl(string name) { focused = name ?? string.Empty; }
	static string NextKey() { controlCount++; var k = nextName ?? "#" + controlCount; nextName = null; return k; }

	// Text record of the Repaint pass, the last printed one, and the texts that `click` can name.
	static List<string> lines = new List<string>(), printed = new List<string>(), clickable = new List<string>(), lastClickable = new List<string>();

	internal static void Reset() { focused = string.Empty; printed.Clear(); lastClickable.Clear(); }

	internal static void DoFrame(Action onGUI) {
		var passes = new List<Event> { new Event(EventType.Layout) };
		passes.AddRange(Input.events);
		passes.Add(new Event(EventType.Repaint));
		foreach (var e in passes) {
			Event.current = e;
			s_Skin = null; color = Color.white; enabled = true; controlCount = 0; nextName = null;
			GUILayoutUtility.Begin();
			lines.Clear(); clickable.Clear();
			onGUI();
			if (e.clickText != null && e.type != EventType.Used) EngineHost.log.WriteLine("click: no enabled button or toggle '" + e.clickText + "'");
			if (e.typeText != null && e.type != EventType.Used) EngineHost.log.WriteLine("type: no focused text field");
		}
		Event.current = null;
		lastClickable = new List<string>(clickable);
		if (lines.SequenceEqual(printed)) return;
		printed = new List<string>(lines);
		EngineHost.output.WriteLine("--- frame " + Time.frameCount + " ---");
		foreach (var l in lines) EngineHost.output.WriteLine(l);
	}

	// The text drawn last frame that a `click TEXT` means: exact, else the first case-insensitive prefix match.
	internal static string ResolveClick(string text) {
		if (lastClickable.Contains(text)) return text;
		return lastClickable.Find(c => c.StartsWith(text, StringComparison.OrdinalIgnoreCase)) ?? text;
	}

	static void Record(string tag, string text) {
		if (Event.current.type != EventType.Repaint || color.a <= 0) return;
		var indent = new string(' ', 2 * GUILayoutUtility.nesting);
		lines.Add((indent + (tag == null ? "" : "[" + tag + "] ") + (text ?? "").Replace("\n", "\n" + indent + "  ")).TrimEnd());
	}
	static string Marks(string key) { return (focused == key ? "*" : "") + (enabled ? "" : " disabled"); }
	static bool Inside(Rect r, Vector2 p) { return p.x >= r.xMin && p.x < r.xMax && p.y >= r.yMin && p.y < r.yMax; }
	// What a control shows: its text, else its image's name, else its style's name.
	internal static string Shown(GUIContent c, GUIStyle style) {
		if (!string.IsNullOrEmpty(c.text)) return c.text;
		return c.image != null ? "<" + c.image.name + ">" : "(" + (style == null ? "" : style.name) + ")";
	}

	// Buttons and toggles: hit by a `click` naming their text, or by a mouse click inside a rect the caller gave.
	internal static bool Clickable(Rect r, bool ownRect, GUIContent c, GUIStyle style, string kind) {
		var key = NextKey();
		var text = Shown(c, style);
		var e = Event.current;
		var hit = false;
		if (enabled && (e.type == EventType.MouseDown || e.type == EventType.MouseUp)
			&& (e.clickText != null ? e.clickText == text : ownRect && e.button == 0 && Inside(r, e.mousePosition))) {
			hit = e.type == EventType.MouseUp;
			e.Use();
		}
		if (Event.current.type == EventType.Repaint && color.a > 0) clickable.Add(text);
		Record(kind + Marks(key), text);
		return hit;
	}

	internal static string TextField(string text, int maxLength, char mask) {
		text = text ?? string.Empty;
		var key = NextKey();
		var e = Event.current;
		if (enabled && e.type == EventType.KeyDown) {
			if (e.typeText != null && focused.Length == 0) focused = key;
			if (focused == key && (e.typeText != null || e.keyCode == KeyCode.Backspace || e.character >= ' ')) {
				if (e.typeText != null) text += e.typeText;
				else if (e.keyCode == KeyCode.Backspace) text = text.Substring(0, Math.Max(0, text.Length - 1));
				else text += e.character;
				e.Use();
			}
		}
		if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
		Record((mask == 0 ? "TextField" : "PasswordField") + Marks(key), mask == 0 ? text : new string(mask, text.Length));
		return text;
	}

	// A slider takes a number typed while it has focus.
	internal static float Slider(float value, float left, float right) {
		var key = NextKey();
		var e = Event.current;
		float v;
		if (enabled && focused == key && e.type == EventType.KeyDown && e.typeText != null
			&& float.TryParse(e.typeText, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
			value = Math.Max(Math.Min(left, right), Math.Min(Math.Max(left, right), v));
			e.Use();
		}
		Func<float, string> f = x => x.ToString("0.###", CultureInfo.InvariantCulture);
		Record("Slider" + Marks(key) + " " + f(value) + " " + f(left) + ".." + f(right), null);
		return value;
	}

	// Black copies are text shadows and are left out.
	internal static void Plain(string kind, GUIContent c) {
		if (color.r <= 0 && color.g <= 0 && color.b <= 0) return;
		if (c.text.Length > 0) Record(kind, c.text);
		else if (c.image != null) Record("Image", c.image.name);
	}

	/// <summary>
	/// Position and style are ignored here. Unity draws the text inside position with that style,
	/// while this records only the text, and nothing for black text.
	/// </summary>
	public static void Label(Rect position, string text, GUIStyle style) { Plain(null, new GUIContent(text)); }
	public static void Box(Rect position, string text, GUIStyle style) { Plain("Box", new GUIContent(text)); }
	public static void DrawTexture(Rect position, Texture image) { if (image != null) Plain(null, new GUIContent(image)); }
	public static bool Button(Rect position, string text, GUIStyle style) { return Clickable(position, true, new GUIContent(text), style, "Button"); }
	public static bool Button(Rect position, Texture image) { return Clickable(position, true, new GUIContent(image), skin.button, "Button"); }
	public static bool Toggle(Rect position, bool value, string text, GUIStyle style) {
		return Clickable(position, true, new GUIContent(text), style, value ? "Toggle x" : "Toggle _") ? !value : value;
	}
}

public sealed class GUILayoutUtility {
	class Group { public bool horizontal, area; public float x, y, width, w, h, fixedH; }
	static List<Group> groups = new List<Group>();
	static Rect last;
	internal static int nesting;

	internal static void Begin() { groups.Clear(); groups.Add(new Group { width = Screen.width }); nesting = 0; }
	static Group Top { get { return groups[groups.Count - 1]; } }

	static Rect Place(float w, float h) {
		var g = Top;
		last = g.horizontal ? new Rect(g.x + g.w, g.y, w, h) : new Rect(g.x, g.y + g.h, w, h);
		if (g.horizontal) { g.w += w; g.h = Math.Max(g.h, h); } else { g.h += h; g.w = Math.Max(g.w, w); }
		return last;
	}
	internal static void Space(float pixels) { if (Top.horizontal) Top.w += pixels; else Top.h += pixels; }

	// A control's rect: its content size, widened to the group in a vertical group unless options fix it.
	internal static Rect Layout(Vector2 size, GUIContent c, GUIStyle style, GUILayoutOption[] options) {
		var g = Top;
		float? fw = null, fh = null;
		float minW = 0;
		var expand = !g.horizontal;
		foreach (var o in options ?? new GUILayoutOption[0]) {
			if (o.kind == GUILayoutOption.Kind.Width) fw = o.value;
			else if (o.kind == GUILayoutOption.Kind.Height) fh = o.value;
			else if (o.kind == GUILayoutOption.Kind.MinWidth) minW = o.value;
			else if (o.kind == GUILayoutOption.Kind.ExpandWidth) expand = o.value != 0;
		}
		var w = Math.Max(minW, fw ?? (expand ? Math.Max(size.x, g.horizontal ? g.width - g.w : g.width) : size.x));
		var h = fh ?? (c != null && style != null && style.wordWrap ? style.CalcHeight(c, w) : size.y);
		return Place(w, h);
	}

	internal static void BeginGroup(bool horizontal, GUILayoutOption[] options) {
		var p = Top;
		var r = Layout(Vector2.zero, null, null, options);
		if (p.horizontal) p.w -= r.width; else p.h -= r.height;
		groups.Add(new Group { horizontal = horizontal, x = r.x, y = r.y, width = r.width, fixedH = r.height });
		nesting++;
	}
	internal static void EndGroup() {
		// An EndGroup with no open group is ignored silently here, where Unity reports an error
		// about unbalanced layout groups.
		if (groups.Count < 2) return;
		var g = Top;
		groups.RemoveAt(groups.Count - 1);
		nesting--;
		if (g.area) return;
		Place(Top.horizontal ? g.w : Math.Max(g.w, g.width), g.fixedH > 0 ? g.fixedH : g.h);
	}
	/// <summary>
	/// Only the area's width is kept. Its x and y are dropped, so controls inside start at 0,0,
	/// unlike Unity, which lays them out inside screenRect.
	/// </summary>
	internal static void BeginArea(Rect screenRect) { groups.Add(new Group { area = true, width = screenRect.width }); nesting++; }

	public static Rect GetRect(float width, float height) { return Layout(new Vector2(width, height), null, null, null); }
	public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options) { return Layout(new Vector2(width, height), null, style, options); }
	public static Rect GetLastRect() { return last; }
}

public sealed class GUILayout {
	static Rect At(GUIContent c, GUIStyle style, GUILayoutOption[] options) { return GUILayoutUtility.Layout(style.CalcSize(c), c, style, options); }

	public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
	public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
	public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth); }
	public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1 : 0); }
	/// <summary>
	/// Layout never reads this option, so it changes no height here, unlike Unity.
	/// </summary>
	public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand ? 1 : 0); }

	public static void Space(float pixels) { GUILayoutUtility.Space(pixels); }
	/// <summary>
	/// Adds no space here, whereas Unity's flexible space grows to take the room left in its group.
	/// </summary>
	public static void FlexibleSpace() { GUILayoutUtility.Space(0); }
	public static void BeginHorizontal(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(true, options); }
	public static void EndHorizontal() { GUILayoutUtility.EndGroup(); }
	public static void BeginVertical(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(false, options); }
	/// <summary>
	/// The style is ignored here; Unity uses it for the group's background and padding.
	/// </summary>
	public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(false, options); }
	public static void EndVertical() { GUILayoutUtility.EndGroup(); }
	// All of a scroll view's content is printed, so the position only comes back as given.
	public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(false, options); return scrollPosition; }
	public static void EndScrollView() { GUILayoutUtility.EndGroup(); }
	public static void BeginArea(Rect screenRect) { GUILayoutUtility.BeginArea(screenRect); }
	public static void EndArea() { GUILayoutUtility.EndGroup(); }

	public static void Label(string text, params GUILayoutOption[] options) { Label(new GUIContent(text), GUI.skin.label, options); }
	public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(text), style, options); }
	public static void Label(Texture image, params GUILayoutOption[] options) { Label(new GUIContent(image), GUI.skin.label, options); }
	public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(image), style, options); }
	public static void Label(GUIContent content, params GUILayoutOption[] options) { Label(content, GUI.skin.label, options); }
	public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { At(content, style, options); GUI.Plain(null, content); }

	public static bool Button(string text, params GUILayoutOption[] options) { return Button(new GUIContent(text), GUI.skin.button, options); }
	public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clickable(At(content, style, options), false, content, style, "Button"); }

	public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) {
		var c = new GUIContent(text);
		return GUI.Clickable(At(c, style, options), false, c, style, value ? "Toggle x" : "Toggle _") ? !value : value;
	}

	public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) {
		At(new GUIContent(text), style, options);
		return GUI.TextField(text, maxLength, '\0');
	}
	public static string PasswordField(string password, char maskChar, int maxLength, params GUILayoutOption[] options) {
		At(new GUIContent(password), GUI.skin.textField, options);
		return GUI.TextField(password, maxLength, maskChar);
	}
	public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) {
		// The slider always takes a fixed 100 by 12 content size. Unity sizes it from the skin's
		// horizontal slider style and also moves it by mouse drag.
		GUILayoutUtility.Layout(new Vector2(100, 12), null, null, options);
		return GUI.Slider(value, leftValue, rightValue);
	}
}

}
