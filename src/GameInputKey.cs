using UnityEngine;

/// <summary>
/// One bindable action: a key and an alternative key (either may be None), or a mouse button.
/// Its events are those of the current GUI pass, so each press is seen once; ClearEvents marks the
/// pass's event used so later checks in the pass ignore it.
/// </summary>
public class GameInputKey {
	/// <summary>
	/// The left mouse button; as the double-down trigger its DownEvent is a double click.
	/// </summary>
	public static GameInputKey MouseLeft = new GameInputKey("Mouse", KeyCode.Mouse0, KeyCode.None);

	public string name;
	public KeyCode key;
	public KeyCode alternative;
	public KeyCode defaultKey;
	public KeyCode defaultAlternative;
	/// <summary>Set when the game acted on the key's press, so that its release answers no dialog.</summary>
	public bool pressTaken;
	private float lastMouseDown = -1;
	private Event lastEvent;
	private bool lastDown;

	public GameInputKey(string name, KeyCode key, KeyCode alternative) {
		this.name = name;
		this.key = defaultKey = key;
		this.alternative = defaultAlternative = alternative;
	}

	public virtual bool Is(KeyCode k) {
		return k != KeyCode.None && (k == key || k == alternative);
	}

	public virtual bool Held() {
		return (key != KeyCode.None && Input.GetKey(key)) || (alternative != KeyCode.None && Input.GetKey(alternative));
	}

	public virtual bool DownEvent() {
		var e = Event.current;
		if (e == null) return false;
		if (key == KeyCode.Mouse0) {
			if (e.type != EventType.MouseDown || e.button != 0 || !Input.GetMouseButtonDown(0)) return false;
			if (e == lastEvent) return lastDown;
			lastEvent = e;
			lastDown = Time.realtimeSinceStartup - lastMouseDown < 0.35f;
			lastMouseDown = lastDown ? -1 : Time.realtimeSinceStartup;
			return lastDown;
		}
		return e.type == EventType.KeyDown && Is(e.keyCode);
	}

	public virtual bool UpEvent() {
		var e = Event.current;
		if (e == null) return false;
		if (key == KeyCode.Mouse0) return e.type == EventType.MouseUp && e.button == 0 && Input.GetMouseButtonUp(0);
		return e.type == EventType.KeyUp && Is(e.keyCode);
	}

	public virtual void ClearEvents() {
		var e = Event.current;
		if (e != null && (e.type == EventType.KeyDown || e.type == EventType.KeyUp) && Is(e.keyCode)) e.Use();
	}

	/// <summary>
	/// The key's name as shown in hints, such as "Escape" or "I".
	/// </summary>
	public virtual string KeyLabel() {
		return key != KeyCode.None ? key.ToString() : alternative.ToString();
	}
}
