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

		/// Fills a scene as its file would: only the first scene exists.
		public static void LoadScene(string name)
		{
			if (name != FirstScene) return;
			new GameObject("GameStartUp").AddComponent<GameStartUp>();
		}

		public static void Start()
		{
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
