/// <summary>
/// String helpers for building English text (Capitalize, an extension method).
/// </summary>
public static class ExtString {
	public static string Capitalize(this string s) {
		return string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);
	}
}
