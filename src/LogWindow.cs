using UnityEngine;

/// <summary>
/// An overlay window that a creature writes its debug log to (Creature.logger).
/// </summary>
public class LogWindow : OverlayWindow, CreatureLogger {
	public LogWindow(string title, Rect rect) : base(title, rect) { }

	public virtual void Log(string s) {
		AddLine(s);
	}

	public virtual void ClearLog() {
		lines.Clear();
	}
}
