using Xunit;

// Score.CalculateScore(enemies, maxCombo, ms): the time score by bands of seconds, the kill and combo scores.
public class ScoreTests
{
	[Fact]
	public void TimeScoreFollowsItsBandsOnEachSideOfTheirBoundaries()
	{
		// ms taken, time score: below 20 s 6000 a second (6 a ms short of the next second) over 60000, below 40 s
		// 2000 (2) over 20000, up to 60 s 500 (1/2) over 10000, then 10000 below 98 s, then nothing; capped at 99999 ms
		int[,] cases =
		{
			{ 0, 180000 }, { 19999, 66006 }, { 20001, 61998 }, { 39999, 22002 }, { 40001, 20499 },
			{ 60001, 10499 }, { 61000, 10000 }, { 97999, 10000 }, { 98000, 0 }, { 250000, 0 },
		};
		for (int i = 0; i < cases.GetLength(0); i++)
		{
			Score.CalculateScore(1, 0, cases[i, 0]);
			// Each call overwrites timeScore. One enemy and no combo keep the other scores out of
			// the way.
			Assert.True(cases[i, 1] == Score.timeScore, cases[i, 0] + " ms gave " + Score.timeScore);
		}
		// The last case, 250000 ms, is capped to 99999.
		Assert.Equal(99999, Score.timeTaken);
	}

	[Fact]
	public void KillsScoreMoreEachAndTheComboAddsItsShareThreeTimes()
	{
		// 98000 ms scores no time, so the total is kills plus combo: 30000 + 45000.
		Score.CalculateScore(4, 2, 98000);
		Assert.Equal(3000 + 6000 + 9000 + 12000, Score.killScore);
		Assert.Equal(45000, Score.comboScore);
		Assert.Equal(75000, Score.score);
		// a new call starts from nothing
		Score.CalculateScore(1, 0, 98000);
		Assert.Equal(3000, Score.score);
	}
}
