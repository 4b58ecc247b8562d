// Drives the program as the example does: the two scenes, the frame loop and the text commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static StringWriter output, log;
	static System.Diagnostics.Process server;
	/// <summary>The tests' games are the same each run: the engine stand-in's random numbers start from RANDOM_SEED.</summary>
	public const string seed = "12345";
	static Play() { Environment.SetEnvironmentVariable("RANDOM_SEED", seed); }

	/// <summary>The server stand-in, started once for the test run on a port of its own (TEST_SERVER_PORT, else 8797).</summary>
	static void StartServer()
	{
		if (server != null) return;
		var dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
		var port = Environment.GetEnvironmentVariable("TEST_SERVER_PORT") ?? "8797";
		server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet",
			Path.Combine(dir, "stubs/Server/bin/Debug/net10.0/Server.dll") + " " + port) { RedirectStandardOutput = true });
		Environment.SetEnvironmentVariable("GUILD_SERVER_URL", "http://127.0.0.1:" + port);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
		for (var i = 0; i < 600; i++)
		{
			try { new System.Net.Sockets.TcpClient("127.0.0.1", int.Parse(port)).Dispose(); return; }
			catch (System.Net.Sockets.SocketException) { System.Threading.Thread.Sleep(100); }
		}
	}

	/// <summary>The program started afresh (on the same PlayerPrefs file if keepPrefs), with its main menu drawn.</summary>
	public static void Start(bool keepPrefs = false)
	{
		StartServer();
		var prefs = PlayerPrefs.path;
		EngineHost.Reset();
		ResetStatics();
		output = new StringWriter();
		log = new StringWriter();
		EngineHost.output = output;
		EngineHost.log = log;
		PlayerPrefs.path = keepPrefs ? prefs : Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		WI.input = new GameInput();
		EngineHost.RegisterScene(Levels.Loader, "Loader", Scenes.BuildLoader);
		EngineHost.RegisterScene(Levels.Game, "Game", Scenes.BuildGame);
		EngineHost.LoadScene(Levels.Loader);
		Do("frames 3");
	}

	/// <summary>The game's statics that a new process would start with and that a game leaves changed.</summary>
	static void ResetStatics()
	{
		WI.GoBackTo(WMenu.Main);
		WI.serverVersion = ServerVersion.Unknown;
		WI.defaultPlayerName = string.Empty;
		Dungeon.ClearSavedGameCache();
		Dungeon.cheat = false;
		Dungeon.prechooseClass = string.Empty;
		PlayerInfo.all = new PlayerInfo[0];
	}

	/// <summary>A new game as the given class, standing in the start room.</summary>
	public static void NewGame(string cls = "wizard")
	{
		Start();
		Do("click Play", "frames 80", "click " + cls, "frames 60");
	}

	public static void Do(params string[] commands)
	{
		EngineHost.Run(new StringReader(string.Join("\n", commands)));
	}

	/// <summary>The text of the last frame printed.</summary>
	public static string Screen()
	{
		var s = output.ToString();
		var i = s.LastIndexOf("--- frame ", StringComparison.Ordinal);
		return i < 0 ? s : s.Substring(i);
	}

	public static void NoErrors()
	{
		var errors = log.ToString().Split('\n').Where(l => l.StartsWith("Error") || l.Contains("Exception")).ToArray();
		Assert.True(errors.Length == 0, string.Join("\n", errors));
	}

	/// <summary>An item of the named type, put into the player's inventory.</summary>
	public static Item Give(string name)
	{
		var it = Dungeon.ItemTypeOnlyNamed(name).GenerateInactive(Player.creature.CurrentRoom());
		Player.creature.AddToInventory(it);
		return it;
	}

	/// <summary>A monster of the named type, dx to the side of the player.</summary>
	public static Creature Spawn(string name, float dx)
	{
		return Dungeon.instance.GenerateMonster(Player.creature.transform.position + new Vector3(dx, 0, 0), Dungeon.MonsterTypeNamedApprox(name));
	}

	/// <summary>A mouse command ("mouse" or "mouseclick") at the world point's place on the screen, which must be on it.</summary>
	public static void MouseAt(string command, Vector3 world)
	{
		var sp = Camera.main.WorldToScreenPoint(world);
		Assert.True(sp.x >= 0 && sp.x < UnityEngine.Screen.width && sp.y >= 0 && sp.y < UnityEngine.Screen.height, "off the screen at " + sp);
		Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2}", command, sp.x, sp.y));
	}

	/// <summary>Runs the frames, then answers OK to what happened meanwhile (a monster appearing, say).</summary>
	public static void Settle(int frames)
	{
		Do("frames " + frames);
		for (var i = 0; i < 5 && WI.mode == UIMode.Message; i++) Do("click OK", "frames 2");
	}
}
