// Stand-in of the Unity player: opens the game's first scene, "Game", which holds one object,
// "GameStartUp", with the GameStartUp component, runs the frames asked on the command line and
// prints the names of the scene's root objects.
using System;
using UnityEngine;

namespace UnityPlayer
{
	public static class Player
	{
		public const string FirstScene = "Game";
		/// The build's version, as the device's package reports it.
		public const string AppVersion = "1.0.0";

		/// Fills a scene as its file would: only the first scene exists.
		public static void LoadScene(string name)
		{
			if (name != FirstScene) return;
			new GameObject("GameStartUp").AddComponent<GameStartUp>();
		}

		/// What the game's Java plug-in on the device answers.
		public static void SetUpDevice()
		{
			AndroidJavaObject.Answers["GetPackageName"] = AppVersion;
		}

		public static void Start()
		{
			SetUpDevice();
			EngineLoop.SceneLoader = LoadScene;
			EngineLoop.OpenScene(FirstScene);
		}

		public static int Main(string[] args)
		{
			int frames = args.Length > 0 ? int.Parse(args[0]) : 1;
			Start();
			EngineLoop.RunFrames(frames);
			foreach (var go in EngineLoop.RootObjects) Console.WriteLine(go.name);
			return 0;
		}
	}
}
