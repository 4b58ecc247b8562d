using UnityEngine;

/// <summary>
/// Inspector entry giving the icon drawn for a bound key in tutorials and button hints.
/// </summary>
[System.Serializable]
public class KeyCodeIcon {
	public KeyCode key;
	public Texture2D icon;
}
