using MersenneTwister;
using Xunit;

namespace IndustryModel.Tests
{
	public class RandomTests
	{
		[Fact]
		public void SameSeedReplaysAndNextStaysInRange()
		{
			var a = new CraftyRandom { Seed = 4711 };
			var first = new int[50];
			for (int i = 0; i < first.Length; i++)
			{
				first[i] = a.Next(3, 9);
				Assert.InRange(first[i], 3, 8);
			}
			var b = new CraftyRandom { Seed = 4711 };
			for (int i = 0; i < first.Length; i++)
				Assert.Equal(first[i], b.Next(3, 9));
			Assert.Equal(0, a.Next(0));
		}
	}
}
