using UnityEngine;

/// <summary>
/// Easing curves from a to b, with t running from 0 to 1.
/// </summary>
public static class Easing {
	public static float InOutQuad(float a, float b, float t) {
		t = Mathf.Clamp01(t);
		return a + (b - a) * (t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t));
	}

	public static Vector3 InOutQuad(Vector3 a, Vector3 b, float t) {
		return a + (b - a) * InOutQuad(0f, 1f, t);
	}

	public static float OutQuart(float a, float b, float t) {
		t = 1 - Mathf.Clamp01(t);
		return a + (b - a) * (1 - t * t * t * t);
	}

	public static float InCubic(float a, float b, float t) {
		t = Mathf.Clamp01(t);
		return a + (b - a) * t * t * t;
	}

	/// <summary>
	/// Eases out past b by about the given fraction of the way, then settles back on b.
	/// </summary>
	public static float OutBackE(float a, float b, float t, float overshoot) {
		t = Mathf.Clamp01(t) - 1;
		var s = overshoot * 6.8f;
		return a + (b - a) * (t * t * ((s + 1) * t + s) + 1);
	}

	/// <summary>
	/// Smooth step from a to b, with zero speed at both ends.
	/// </summary>
	public static Vector3 Hermite(Vector3 a, Vector3 b, float t) {
		t = Mathf.Clamp01(t);
		return a + (b - a) * (t * t * (3 - 2 * t));
	}
}
