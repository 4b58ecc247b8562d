using UnityEngine;

/// <summary>
/// One button of the action bar: label and icon, the Player command it runs with its argument,
/// and when it is shown.
/// </summary>
[System.Serializable]
public class BarButton {
	public string label;
	public Texture icon;
	public string command;
	public string arg;
	public BarButtonUsage usage = BarButtonUsage.Always;
}
