using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
	/// One server stand-in for the whole test run, started before any test touches the game, and
	/// PlayerPrefs in a fresh folder: the game reads DINOSAUR_API_PATH and the prefs path from the
	/// environment.
	public static class TestServer
	{
		public static GameServer.Server Server { get; private set; }

		[ModuleInitializer]
		internal static void Start()
		{
			Server = new GameServer.Server();
			Server.Start(0);
			Environment.SetEnvironmentVariable("DINOSAUR_API_PATH", Server.BaseUrl);
			string prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
			Directory.CreateDirectory(prefs);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", prefs);
		}
	}
}
