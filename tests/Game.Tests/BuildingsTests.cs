using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BuildingsTests
	{
	}
}
