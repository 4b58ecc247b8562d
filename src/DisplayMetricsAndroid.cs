using UnityEngine;

/// <summary>
/// The display's size in pixels. On Android it comes from the device's display metrics; elsewhere
/// it is the desktop resolution, which the "(native)" resolution label compares against.
/// </summary>
public static class DisplayMetricsAndroid {
	public static int WidthPixels { get { return Screen.currentResolution.width; } }
	public static int HeightPixels { get { return Screen.currentResolution.height; } }
}
