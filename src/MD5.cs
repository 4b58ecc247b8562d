using System;
using System.Text;

/// <summary>
/// MD5 digest of a string's UTF-8 bytes, used for the save checksum, the guild password and the
/// score key. Cast it to string for the 32-character lowercase hex form.
/// </summary>
public class MD5
{
	private string hex;

	public MD5(string s)
	{
		hex = Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s)));
	}

	public static explicit operator string(MD5 m)
	{
		return m.hex;
	}
}
