using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void FirstStartPlaysTheIntroAndSkipLoadsTheIntroLevel()
	{
		using (Play play = new Play())
		{
			Assert.Contains("analytics: screen Intro_Start", play.Output);
			Assert.Contains("Intro", play.Output);
			play.Run("click SkipBtn");
			Assert.Contains("analytics: screen Intro_Skip", play.Output);
			Assert.Equal(Game.LevelType.Intro, Game.currentLevelType);
			Assert.Equal(1, Game.currentLevel);
			Assert.NotNull(GameObject.Find("Ninja"));
			Assert.DoesNotContain("exception", play.Output);
		}
	}
}
