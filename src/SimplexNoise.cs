/*
 * Produces smooth 3D simplex noise from a permutation table built once when the type loads, so the
 * same input gives the same value on every run. Both public forms reduce to Noise3, which finds
 * the simplex cell around the point, adds four corner contributions from Corner and scales the sum
 * by 32.
 */
using UnityEngine;

/// <summary>
/// Smooth pseudo-random noise in -1..1 (3D simplex noise). The Vector3 form uses the vector as a
/// per-object seed and t as the coordinate that varies smoothly.
/// </summary>
public static class SimplexNoise {
	private static readonly int[] grad = { 1,1,0, -1,1,0, 1,-1,0, -1,-1,0, 1,0,1, -1,0,1, 1,0,-1, -1,0,-1, 0,1,1, 0,-1,1, 0,1,-1, 0,-1,-1 };
	private static readonly int[] perm = new int[512];

	static SimplexNoise() {
		var p = new int[256];
		for (var i = 0; i < 256; i++) p[i] = i;
		var r = new System.Random(1);
		// A Fisher–Yates shuffle with a fixed seed of 1, so the table, and with it every noise
		// value, is the same on every run.
		for (var i = 255; i > 0; i--) { var j = r.Next(i + 1); var t = p[i]; p[i] = p[j]; p[j] = t; }
		// The table is doubled because Corner indexes perm with sums that reach 511 (256 + 255).
		for (var i = 0; i < 512; i++) perm[i] = p[i & 255];
	}

	public static float Noise(float x, float y) {
		return Noise3(x, y, 0);
	}

	public static float Noise(Vector3 seed, double t) {
		// Folding seed.z into x lets all three seed components shift the pattern while t stays the
		// only smoothly varying coordinate.
		return Noise3(seed.x + 31.4159f * seed.z, seed.y, (float)t);
	}

	private static float Noise3(float x, float y, float z) {
		const float F3 = 1f / 3f, G3 = 1f / 6f;
		var s = (x + y + z) * F3;
		int i = Mathf.FloorToInt(x + s), j = Mathf.FloorToInt(y + s), k = Mathf.FloorToInt(z + s);
		var t = (i + j + k) * G3;
		float x0 = x - (i - t), y0 = y - (j - t), z0 = z - (k - t);
		int i1, j1, k1, i2, j2, k2;
		// The order of x0, y0 and z0 picks the second and third corners of the simplex that
		// contains the point.
		if (x0 >= y0) {
			if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
			else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
			else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
		} else {
			if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
			else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
			else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
		}
		int ii = i & 255, jj = j & 255, kk = k & 255;
		return 32f * (Corner(x0, y0, z0, ii, jj, kk)
			+ Corner(x0 - i1 + G3, y0 - j1 + G3, z0 - k1 + G3, ii + i1, jj + j1, kk + k1)
			+ Corner(x0 - i2 + 2 * G3, y0 - j2 + 2 * G3, z0 - k2 + 2 * G3, ii + i2, jj + j2, kk + k2)
			+ Corner(x0 - 1 + 3 * G3, y0 - 1 + 3 * G3, z0 - 1 + 3 * G3, ii + 1, jj + 1, kk + 1));
	}

	private static float Corner(float x, float y, float z, int i, int j, int k) {
		var t = 0.6f - x * x - y * y - z * z;
		// A corner farther than the square root of 0.6 from the point adds nothing.
		if (t < 0) return 0;
		// Picks one of the 12 gradient triples, with each triple taking three slots in grad.
		var g = perm[i + perm[j + perm[k]]] % 12 * 3;
		t *= t;
		return t * t * (grad[g] * x + grad[g + 1] * y + grad[g + 2] * z);
	}
}
