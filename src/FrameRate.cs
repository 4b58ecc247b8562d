using UnityEngine;

/// <summary>
/// Frames-per-second counter shown in a corner while WI.showFps is set; averaged over half a second
/// of real time.
/// </summary>
public class FrameRate : MonoBehaviour {
	private int frames;
	private float since;
	private float fps;

	public virtual void Update() {
		frames++;
		var elapsed = Time.realtimeSinceStartup - since;
		if (elapsed >= 0.5f) {
			fps = frames / elapsed;
			frames = 0;
			since = Time.realtimeSinceStartup;
		}
	}

	public virtual void OnGUI() {
		if (WI.showFps) GUI.Label(new Rect(0, Screen.height - 20, 80, 20), Mathf.RoundToInt(fps) + " fps", WI.labelSmallStyle);
	}
}
