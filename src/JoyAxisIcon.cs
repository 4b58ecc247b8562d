using UnityEngine;

/// <summary>
/// Inspector entry giving the icon drawn for a joystick axis, keyed by the axis name.
/// </summary>
[System.Serializable]
public class JoyAxisIcon {
	public string axis;
	public Texture2D icon;
}
