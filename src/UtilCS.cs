using System.Collections.Generic;

/// <summary>
/// Array helpers written in C# for the UnityScript code.
/// </summary>
public static class UtilCS {
	/// <summary>
	/// A copy of the array without the element at index.
	/// </summary>
	public static T[] ArrayRemoveItemAt<T>(T[] a, int index) {
		var list = new List<T>(a);
		list.RemoveAt(index);
		return list.ToArray();
	}

	/// <summary>
	/// Shuffles in place (Fisher-Yates), so the same stream state gives the same order.
	/// </summary>
	public static void Shuffle<T>(T[] a, RandomStream rnd) {
		for (var i = a.Length - 1; i > 0; i--) {
			var j = rnd.Next(i + 1);
			var t = a[i];
			a[i] = a[j];
			a[j] = t;
		}
	}
}
