using Xunit;

namespace Game.Tests
{
	public class MetaTests
	{
		[Fact]
		public void Placeholder() { }
	}
}
