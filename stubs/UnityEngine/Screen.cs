// Stand-in for Unity's Screen, Resolution, SleepTimeout, QualitySettings and QualityLevel: a fixed headless display that keeps what the game sets.
namespace UnityEngine {

public struct Resolution {
	public int width { get; set; }
	public int height { get; set; }
	public int refreshRate { get; set; }
	internal Resolution(int w, int h) { width = w; height = h; refreshRate = 60; }
}

public sealed class Screen {
	static Resolution current = new Resolution(1280, 720);
	static Resolution[] modes = { new Resolution(1024, 768), new Resolution(1280, 720), new Resolution(1366, 768), new Resolution(1600, 900), new Resolution(1920, 1080) };
	public static int width { get { return current.width; } }
	public static int height { get { return current.height; } }
	public static bool fullScreen { get; set; }
	public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
	public static Resolution currentResolution { get { return current; } }
	public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
		// Applies at once here, whereas Unity switches the resolution only after the current frame
		// ends.
		current = new Resolution(width, height);
		if (preferredRefreshRate > 0) current.refreshRate = preferredRefreshRate;
		fullScreen = fullscreen;
	}
}

public sealed class SleepTimeout {
	public const int NeverSleep = -1;
	public const int SystemSetting = -2;
}

public enum QualityLevel { Good = 3 }

public sealed class QualitySettings {
	static string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
	static int level = 3;
	public static string[] names { get { return (string[])levels.Clone(); } }
	public static int vSyncCount { get; set; } = 1;
	public static int antiAliasing { get; set; }
	public static int GetQualityLevel() { return level; }
	// Each level carries its own vSync setting, as in Unity's default levels (on from Good up).
	public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) {
		// applyExpensiveChanges is ignored in this stub; in Unity it decides whether expensive
		// changes such as anti-aliasing are applied.
		level = System.Math.Max(0, System.Math.Min(index, levels.Length - 1));
		vSyncCount = level >= (int)QualityLevel.Good ? 1 : 0;
	}
}

}
