using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class StartTests
	{
		static string[] Roots() { return EngineLoop.RootObjects.Select(g => g.name).ToArray(); }

		[Fact]
		public void StartLoadsGameObjectsThenTipsAndRemovesItself()
		{
			EngineLoop.Reset();
			UnityPlayer.Player.Start();
			Assert.Equal(new[] { "GameStartUp" }, Roots());

			EngineLoop.RunFrames(2);
			Assert.Equal(new[] { "GameStartUp", "GameObjects" }, Roots());

			EngineLoop.RunFrames(3);
			Assert.Equal(new[] { "GameObjects", "Tips" }, Roots());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
