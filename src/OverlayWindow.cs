using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A debug window drawn over the game for admins, listing text lines (the newest maxLines).
/// </summary>
public class OverlayWindow {
	public string title;
	public Rect rect;
	public bool visible = true;
	public int maxLines = 200;
	protected List<string> lines = new List<string>();
	private Flickable scroll = new Flickable();

	public OverlayWindow(string title, Rect rect) {
		this.title = title;
		this.rect = rect;
	}

	public virtual void AddLine(string s) {
		lines.Add(s);
		if (lines.Count > maxLines) lines.RemoveAt(0);
	}

	/// <summary>
	/// Draws the window when visible and says whether it was drawn.
	/// </summary>
	public virtual bool DoGUI() {
		if (!visible) return false;
		GUILayout.BeginArea(rect);
		GUILayout.BeginHorizontal();
		GUILayout.Label(title, WI.labelSmallStyle);
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Close " + title)) visible = false;
		GUILayout.EndHorizontal();
		scroll.Begin();
		foreach (var l in lines) GUILayout.Label(l, WI.labelSmallWrapStyle);
		scroll.End();
		GUILayout.EndArea();
		return true;
	}
}
