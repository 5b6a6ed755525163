using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TownTests
	{
		[Fact]
		public void Smoke()
		{
			EngineLoop.Reset();
		}
	}
}
