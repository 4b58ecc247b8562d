using System;
using UnityEngine;

/// <summary>
/// Game files kept on the guild server's "pastebin" script. Paste answers the new paste's id, or
/// text starting with "Bad" when refused; Get answers the stored text.
/// </summary>
public static class Pastebin
{
	public static WWW Paste(string emailhash, string message, string data)
	{
		WWWForm form = new WWWForm();
		form.AddField("emailhash", emailhash);
		form.AddField("message", message);
		form.AddField("data", data);
		return new WWW(AllipacaEngine.baseUrl + "/pastebin", form);
	}

	public static WWW Get(string emailhash, string password, string id)
	{
		return new WWW(AllipacaEngine.baseUrl + "/pastebin?emailhash=" + Uri.EscapeDataString(emailhash) +
			"&password=" + Uri.EscapeDataString(password) + "&id=" + Uri.EscapeDataString(id));
	}
}
