using Overload;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTests
	{
		[Fact]
		public void StartUpReachesTheTeaserThenTheMainMenu()
		{
			GameHarness.Start();
			GameHarness.Frames(30);
			Assert.NotNull(GameManager.m_ui_manager);
			GameHarness.Frames(60);
			Assert.Equal(GameState.TEASER_WARNING, GameHarness.State);
			GameHarness.Press(KeyCode.DownArrow);
			GameHarness.Press(KeyCode.Return);
			GameHarness.Frames(60);
			Assert.Equal(GameState.MAIN_MENU, GameHarness.State);
		}
	}
}
