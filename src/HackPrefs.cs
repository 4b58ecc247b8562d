using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs for long strings such as the save slots and the high score table. A value is kept
/// gzip-compressed and base64-encoded under its key plus ".gz", the form of a ".64z" save file.
/// </summary>
public static class HackPrefs
{
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key + ".gz");
	}

	/// <summary>
	/// A missing key reads as an empty string, like PlayerPrefs.GetString.
	/// </summary>
	public static string GetString(string key)
	{
		if (!HasKey(key))
			return string.Empty;
		MemoryStream packed = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key + ".gz")));
		using (StreamReader reader = new StreamReader(new GZipStream(packed, CompressionMode.Decompress), Encoding.UTF8))
			return reader.ReadToEnd();
	}

	public static void SetString(string key, string value)
	{
		MemoryStream packed = new MemoryStream();
		using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress))
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			zip.Write(bytes, 0, bytes.Length);
		}
		PlayerPrefs.SetString(key + ".gz", Convert.ToBase64String(packed.ToArray()));
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key + ".gz");
	}
}
