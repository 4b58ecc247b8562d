/// <summary>
/// String helpers for building English text; Capitalize is also an extension method.
/// </summary>
public static class ExtString {
	public static bool StartsWithVowel(string s) {
		return !string.IsNullOrEmpty(s) && "aeiouAEIOU".IndexOf(s[0]) >= 0;
	}

	public static string Capitalize(this string s) {
		return string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);
	}
}
