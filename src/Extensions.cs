using UnityEngine;
using System;

/// <summary>
/// Extension methods used across the game code.
/// </summary>
public static class Extensions {
	/// <summary>
	/// A new array with x appended.
	/// </summary>
	public static T[] AddArray<T>(this T[] a, T x) {
		var r = new T[a.Length + 1];
		Array.Copy(a, r, a.Length);
		r[a.Length] = x;
		return r;
	}

	/// <summary>
	/// A new array with b's elements appended.
	/// </summary>
	public static T[] AddArrays<T>(this T[] a, T[] b) {
		var r = new T[a.Length + b.Length];
		Array.Copy(a, r, a.Length);
		Array.Copy(b, 0, r, a.Length, b.Length);
		return r;
	}

	public static Vector3 WithX(this Vector3 v, float x) {
		v.x = x;
		return v;
	}

	/// <summary>
	/// Squared distance ignoring z, the depth axis of the side view.
	/// </summary>
	public static float DistanceSqr2D(this Vector3 a, Vector3 b) {
		var dx = a.x - b.x;
		var dy = a.y - b.y;
		return dx * dx + dy * dy;
	}

	public static string NumberAsWords(this int n) {
		return Util.NumberAsWords(n);
	}

	/// <summary>
	/// "half", "a quarter", "three quarters", "a third"... else a percentage.
	/// </summary>
	public static string FractionAsWords(this float f) {
		string[] words = { "a tenth", "a fifth", "a quarter", "a third", "half", "two thirds", "three quarters", "all" };
		float[] values = { 0.1f, 0.2f, 0.25f, 1 / 3f, 0.5f, 2 / 3f, 0.75f, 1 };
		for (var i = 0; i < values.Length; i++) if (Mathf.Abs(f - values[i]) < 0.01f) return words[i];
		return Mathf.RoundToInt(f * 100) + " percent";
	}
}
