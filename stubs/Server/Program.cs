// Stand-in for the game's web server: the guild scripts named by AllipacaEngine.ScriptUrl, the
// pastebin and the score post (Player.Dialogs.cs), answered from memory for one run, on 127.0.0.1 only.
// It has no accounts and sells nothing: login, key login, password reset, key generation, the
// nickname change and every per-account request are refused with a readable reason.
// Start: dotnet run --project stubs/Server [port]   (else $SERVER_PORT, else 8787)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

static class Server
{
	const string NoAccount = "this stand-in server has no guild accounts";
	static readonly string[] scoreFields = { "score", "character", "level", "race", "depth", "end", "user" };
	static readonly List<Dictionary<string, string>> scores = new List<Dictionary<string, string>>();
	static readonly HashSet<string> posted = new HashSet<string>();
	static readonly Dictionary<string, int> users = new Dictionary<string, int>();
	static readonly List<string> pastes = new List<string>();

	static void Main(string[] args)
	{
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVER_PORT") ?? "8787";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("Server stand-in on http://127.0.0.1:" + port + "/");
		while (true)
		{
			HttpListenerContext c = listener.GetContext();
			int status = 200;
			string path = c.Request.Url.AbsolutePath.Trim('/');
			string reply = Answer(path, Fields(c.Request), ref status);
			Console.WriteLine(c.Request.HttpMethod + " /" + path + " " + status);
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			c.Response.StatusCode = status;
			c.Response.ContentType = "text/plain; charset=utf-8";
			c.Response.OutputStream.Write(bytes, 0, bytes.Length);
			c.Response.Close();
		}
	}

	static string Answer(string path, Dictionary<string, string> f, ref int status)
	{
		switch (path)
		{
			case "version": return "Stable";
			case "news": return string.Empty;
			case "login": return "Login refused: " + NoAccount + ".";
			case "reset": return "No login details sent: " + NoAccount + ".";
			case "keygen": status = 403; return "Key generation refused: this stand-in server sells nothing.";
			case "account": return "Nickname not changed: " + NoAccount + ".";
			case "userinfo": return "UserInfo\n error Unknown account: " + NoAccount + ".\n";
			// Lists of an account: empty, as no account exists. Only a logged-in client asks for them.
			case "friends": return Get(f, "op") == "list" ? string.Empty : "Refused: " + NoAccount + ".";
			case "wishlist": return string.Empty;
			case "vote": return string.Empty;
			case "gamestats": return Scores(Get(f, "user"), Get(f, "guildfriends") == "on");
			case "postresults": return PostScore(f);
			case "screenshot": return "OK";
			case "pastebin":
				if (f.ContainsKey("data"))
				{
					if (Get(f, "data") == string.Empty) return "Bad paste: no game data.";
					pastes.Add(f["data"]);
					return pastes.Count.ToString();
				}
				int id;
				return int.TryParse(Get(f, "id"), out id) && id >= 1 && id <= pastes.Count ? pastes[id - 1] : "Bad id: " + Get(f, "id");
		}
		status = 404;
		return "Not found";
	}

	// A repeat of the same result (score key and seed) answers "dup"; otherwise the score's number.
	static string PostScore(Dictionary<string, string> f)
	{
		if (!posted.Add(Get(f, "key") + "/" + Get(f, "seed")))
			return "dup";
		string who = Get(f, "email") != string.Empty ? Get(f, "email") : Get(f, "character");
		if (!users.ContainsKey(who))
			users[who] = users.Count + 1;
		Dictionary<string, string> s = new Dictionary<string, string>();
		foreach (string k in new[] { "score", "character", "level", "depth", "end" })
			s[k] = Get(f, k);
		s["race"] = Get(f, "class");
		s["user"] = users[who].ToString();
		scores.Add(s);
		return scores.Count.ToString();
	}

	// The stored scores, best first, one a line: score, character, level, race, depth, end and
	// user, tab-separated (the "fmt=simple" that Player.ParseHighScores reads). With no accounts
	// there are no guild friends, so the friends' table is empty.
	static string Scores(string user, bool friendsOnly)
	{
		StringBuilder b = new StringBuilder();
		foreach (Dictionary<string, string> s in scores.OrderByDescending(s => int.TryParse(s["score"], out int v) ? v : 0))
			if (!friendsOnly && (user == string.Empty || s["user"] == user))
				b.Append(string.Join("\t", scoreFields.Select(k => Regex.Replace(s[k], "[\t\r\n]+", " "))) + "\n");
		return b.ToString();
	}

	static string Get(Dictionary<string, string> f, string k)
	{
		string v;
		return f.TryGetValue(k, out v) && v != null ? v : string.Empty;
	}

	// Query fields, then the body's: url-encoded or multipart (a file part is kept as text too).
	static Dictionary<string, string> Fields(HttpListenerRequest r)
	{
		Dictionary<string, string> f = new Dictionary<string, string>();
		foreach (string k in r.QueryString.AllKeys)
			if (k != null) f[k] = r.QueryString[k];
		if (!r.HasEntityBody)
			return f;
		MemoryStream m = new MemoryStream();
		r.InputStream.CopyTo(m);
		string type = r.ContentType ?? string.Empty;
		if (type.StartsWith("multipart/form-data"))
		{
			string body = Encoding.Latin1.GetString(m.ToArray());
			string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
			foreach (string part in body.Split(boundary))
			{
				int split = part.IndexOf("\r\n\r\n");
				Match name = Regex.Match(split < 0 ? string.Empty : part.Substring(0, split), "name=\"([^\"]*)\"");
				if (!name.Success)
					continue;
				string value = part.Substring(split + 4);
				if (value.EndsWith("\r\n"))
					value = value.Substring(0, value.Length - 2);
				f[name.Groups[1].Value] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
			}
		}
		else
		{
			var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(m.ToArray()));
			foreach (string k in form.AllKeys)
				if (k != null) f[k] = form[k];
		}
		return f;
	}
}
