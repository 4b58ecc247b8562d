// Stand-in for Unity's GUIStyle, GUISkin, GUIContent, RectOffset, TextAnchor and Font: style data kept for the text-mode IMGUI, with rough text metrics.
using System;
using System.Collections.Generic;

namespace UnityEngine {

/// <summary>
/// Only the three upper anchors exist here; Unity's TextAnchor also has the middle and lower rows,
/// nine values in all.
/// </summary>
public enum TextAnchor { UpperLeft, UpperCenter, UpperRight }

public sealed class Font : Object { }

public class RectOffset {
	public int left, right, top, bottom;
	public RectOffset() { }
	public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
}

public class GUIContent {
	public string text = string.Empty;
	public Texture image;
	public GUIContent(string text) { this.text = text ?? string.Empty; }
	public GUIContent(Texture image) { this.image = image; }
	public GUIContent(string text, Texture image) : this(text) { this.image = image; }
}

public sealed class GUIStyle {
	public string name = string.Empty;
	public TextAnchor alignment;
	public Font font;
	public bool wordWrap;
	public int fontSize;
	public RectOffset padding = new RectOffset();

	public GUIStyle() { }
	public GUIStyle(GUIStyle other) {
		name = other.name; alignment = other.alignment; font = other.font; wordWrap = other.wordWrap; fontSize = other.fontSize;
		padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
	}
	// As in Unity, a style name stands for that style of the current skin.
	public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

	float CharWidth { get { return fontSize > 0 ? fontSize * 0.55f : 7; } }
	float LineHeight { get { return fontSize > 0 ? fontSize * 1.25f : 16; } }

	public Vector2 CalcSize(GUIContent content) {
		float w = 0;
		var lines = content.text.Split('\n');
		foreach (var l in lines) w = Math.Max(w, l.Length * CharWidth);
		float h = content.text.Length > 0 ? lines.Length * LineHeight : 0;
		if (content.image != null) { w += content.image.width; h = Math.Max(h, content.image.height); }
		return new Vector2(w + padding.left + padding.right, Math.Max(h, LineHeight) + padding.top + padding.bottom);
	}

	public float CalcHeight(GUIContent content, float width) {
		if (!wordWrap) return CalcSize(content).y;
		float inner = Math.Max(CharWidth, width - padding.left - padding.right - (content.image != null ? content.image.width : 0)), lines = 0;
		foreach (var l in content.text.Split('\n')) lines += Math.Max(1, (float)Math.Ceiling(l.Length * CharWidth / inner));
		return Math.Max(lines * LineHeight, content.image != null ? content.image.height : 0) + padding.top + padding.bottom;
	}
}

public sealed class GUISkin : ScriptableObject {
	// Styles are made on first use, keyed by name without regard to case, as Unity's skin lookup is.
	Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);
	public Font font;
	public GUIStyle label { get { return GetStyle("label"); } }
	public GUIStyle button { get { return GetStyle("button"); } }
	public GUIStyle toggle { get { return GetStyle("toggle"); } }
	public GUIStyle textField { get { return GetStyle("textfield"); } }

	public GUIStyle GetStyle(string styleName) {
		GUIStyle s;
		// A name the skin lacks gets a new blank style here, while Unity reports that the style is
		// missing.
		if (!styles.TryGetValue(styleName ?? string.Empty, out s)) styles[styleName ?? string.Empty] = s = new GUIStyle { name = styleName ?? string.Empty };
		return s;
	}
}

}
