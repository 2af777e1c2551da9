using UnityEngine;
using Xunit;

namespace Tests
{
	public class SmokeTests
	{
		[Fact]
		public void EachRunIsAFreshGame()
		{
			var dir = Fresh.NewDataFolder();
			for (int i = 0; i < 2; i++)
			{
				Fresh.Run(() =>
				{
					Assert.Equal(0, Engine.FrameCount);
					Player.Scenes.Start(dir);
					Engine.Run(3);
					Assert.NotNull(GameLoader.Instance);
					Assert.Equal(3, Engine.FrameCount);
				});
			}
		}
	}
}
