using UnityEngine;

/// <summary>
/// A layout scroll view that can also be dragged with a finger on mobile, and keeps gliding after
/// a flick with its speed decaying each frame.
/// </summary>
public class Flickable {
	public Vector2 position;
	private Rect rect;
	private bool dragging;
	private float lastY;
	private float velocity;

	public virtual void Begin(params GUILayoutOption[] options) {
		var e = Event.current;
		if (WI.mobile) {
			if (e.type == EventType.MouseDown && rect.Contains(e.mousePosition)) {
				dragging = true;
				lastY = e.mousePosition.y;
				velocity = 0;
			} else if (e.type == EventType.MouseDrag && dragging) {
				velocity = lastY - e.mousePosition.y;
				position.y += velocity;
				lastY = e.mousePosition.y;
				e.Use();
			} else if (e.type == EventType.MouseUp) dragging = false;
			else if (e.type == EventType.Repaint && !dragging && velocity != 0) {
				position.y = Mathf.Max(0, position.y + velocity);
				velocity = Mathf.Abs(velocity) < 0.5f ? 0 : velocity * 0.92f;
			}
		}
		position = GUILayout.BeginScrollView(position, options);
	}

	public virtual void End() {
		GUILayout.EndScrollView();
		if (Event.current.type == EventType.Repaint) rect = GUILayoutUtility.GetLastRect();
	}

	public virtual void ScrollToTop() {
		position = Vector2.zero;
		velocity = 0;
	}
}
