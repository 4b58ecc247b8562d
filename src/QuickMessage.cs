using UnityEngine;

/// <summary>
/// A short message shown at the top of the screen. time is when it was posted (game time when a
/// player exists); a message meant to stay longer is posted with a time in the future.
/// </summary>
public class QuickMessage {
	public string text;
	public Color color = Color.white;
	public double time;
}
