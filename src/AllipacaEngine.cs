using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Client of the guild web service. Every URL is built from baseUrl, a setting taken from the
/// environment variable GUILD_SERVER_URL, by default the server stand-in on this machine.
/// A login reply whose first line is "OK" registers the player, with the nick and the email on
/// the next two lines; any other reply is the reason, kept in lastResult.
/// </summary>
public class AllipacaEngine
{
	public static string baseUrl = Environment.GetEnvironmentVariable("GUILD_SERVER_URL") ?? "http://127.0.0.1:8787";

	/// <summary>
	/// The server's last message, shown under the login form; null when there is none.
	/// </summary>
	public string lastResult;

	/// <summary>
	/// [0] is the nick and [1] the email of the registered player.
	/// </summary>
	public string[] loginNames = new string[0];

	private bool processing;

	private bool registered;

	public virtual bool IsProcessing()
	{
		return processing;
	}

	public virtual bool IsRegistered()
	{
		return registered;
	}

	public virtual void Logout()
	{
		registered = false;
		loginNames = new string[0];
		lastResult = null;
	}

	public virtual string ScriptUrl(string script)
	{
		return baseUrl + "/" + script;
	}

	public virtual string ScriptUrl(string script, string[] queryParams)
	{
		return ScriptUrl(script) + "?" + string.Join("&", queryParams);
	}

	/// <summary>
	/// Asks for a new purchase key; a friend's nick makes it a gift. The reply is the key, or
	/// "RETRY" when the server is busy.
	/// </summary>
	public virtual string KeyGenUrl(string giftEmailOrEmpty)
	{
		return ScriptUrl("keygen", new string[] { "gift=" + Uri.EscapeDataString(giftEmailOrEmpty ?? string.Empty) });
	}

	public virtual IEnumerator Login(string email, string passwordHash)
	{
		return LoginRequest(ScriptUrl("login", new string[] { "email=" + Uri.EscapeDataString(email), "password=" + passwordHash }));
	}

	/// <summary>
	/// Logs in with the purchase key alone, as after a payment.
	/// </summary>
	public virtual IEnumerator LoginAnon(string key)
	{
		return LoginRequest(ScriptUrl("login", new string[] { "key=" + Uri.EscapeDataString(key) }));
	}

	private IEnumerator LoginRequest(string url)
	{
		processing = true;
		registered = false;
		WWW www = new WWW(url);
		yield return www;
		processing = false;
		if (!string.IsNullOrEmpty(www.error))
		{
			lastResult = "Server Error: " + www.error;
			yield break;
		}
		string[] lines = www.text.Split('\n');
		registered = lines.Length >= 3 && lines[0].Trim() == "OK";
		if (registered)
		{
			loginNames = new string[] { lines[1].Trim(), lines[2].Trim() };
			lastResult = null;
		}
		else
			lastResult = www.text.Trim();
	}

	/// <summary>
	/// Asks the server to mail new login details; its answer goes to lastResult.
	/// </summary>
	public virtual IEnumerator ResetLoginDetails(string email)
	{
		processing = true;
		WWW www = new WWW(ScriptUrl("reset", new string[] { "email=" + Uri.EscapeDataString(email) }));
		yield return www;
		processing = false;
		lastResult = string.IsNullOrEmpty(www.error) ? www.text.Trim() : "Server Error: " + www.error;
	}
}
