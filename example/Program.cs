// The host's part: registers the two scenes, opens the loader and feeds the engine stand-in the command lines.
//   dotnet run --project example -- [commandfile]   (else the commands come from standard input)
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program {
	static void Main(string[] args) {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		EngineHost.RegisterScene(Levels.Loader, "Loader", Scenes.BuildLoader);
		EngineHost.RegisterScene(Levels.Game, "Game", Scenes.BuildGame);
		EngineHost.LoadScene(Levels.Loader);
		using (TextReader commands = args.Length > 0 ? new StreamReader(args[0]) : Console.In) EngineHost.Run(commands);
	}
}
