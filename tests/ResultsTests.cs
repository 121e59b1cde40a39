/*
 * Plays levels and bonus levels through the Play host. Open saves prefs that unlock one chapter 1
 * tile and starts it. Dash turns world points into finger commands through the main camera. Win
 * and WinBonus play on until the completion screen. The tests then check prefs, sound and
 * analytics lines, the screen tree and live scene objects. Every step goes through Play.Checked,
 * so a missed click or an exception fails the test at the step where it happens. Layout gives the
 * level's world coordinates.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// In a level and after it (SwfInGame, SwfLevelCompleted, the bonus level, audio, lights and camera), from a later start.
public class ResultsTests
{
	// A later start that opens a tile of chapter 1 (Level02 = level 3, BLevel01 = bonus 2), unlocked: a level by its
	// status, a bonus by the win of the fourth level before it.
	static Play Open(string tile, params string[] prefs)
	{
		// The last two characters give the tile's number: "Level02" gives 2, and "BLevel01" gives
		// 1.
		int n = int.Parse(tile.Substring(tile.Length - 2));
		// A level unlocks by its own status: Level02 gives "Level2_Status=1". A bonus unlocks by
		// the win of the fourth level before it: BLevel01 gives 4 × 1 + 3, so "Level7_Status=2".
		string unlock = tile[0] == 'B' ? "Level" + (4 * n + 3) + "_Status=2" : "Level" + n + "_Status=1";
		// Prefs from the caller replace the default PlayedOnce=1 rather than adding to it, so
		// callers that pass prefs list PlayedOnce=1 themselves. The unlock is always appended.
		Play play = new Play((prefs.Length > 0 ? prefs : new[] { "PlayedOnce=1" }).Concat(new[] { unlock }).ToArray());
		// Output still holds the opening, so this checks the start itself before any command runs.
		Assert.DoesNotContain("exception", play.Output);
		// The 5 frames after the click let the level start before the caller acts.
		play.Checked("frames 50", "click Chapter1", "click " + tile, "frames 5");
		return play;
	}

	// Presses on the ninja and lifts the finger toward a world point.
	static string Dash(Play play, float x, float y)
	{
		// The finger commands take screen coordinates, so both the Pivot position and the target
		// are projected through the main camera.
		Vector3 from = Camera.main.WorldToScreenPoint(GameObject.Find("Pivot").transform.position);
		Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
		return play.Checked(Finger("down", from), Finger("move", to), Finger("up", to));
	}

	static string Finger(string command, Vector3 at)
	{
		// The invariant culture always prints the coordinates with a '.' decimal point, whatever
		// the machine's locale.
		return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", command, at.x, at.y);
	}

	// Wins a standard level: up through the orphans and back down first if asked, then right through the gnomes.
	static string Win(Play play, bool orphans)
	{
		string output = "";
		if (orphans)
		{
			// Each 40 frame wait lets the dash finish before the next one starts.
			output += Dash(play, Layout.Ninja.x, Layout.MaxY) + play.Checked("frames 40");
			output += Dash(play, Layout.Ninja.x, Layout.MinY) + play.Checked("frames 40");
		}
		// The last dash runs at the height of Layout.EnemyStatic. The 90 frames let the completion
		// screen appear.
		return output + Dash(play, Layout.MaxX, Layout.EnemyStatic.y) + play.Checked("frames 90");
	}

	// Where the bread (or bombs) in flight will be when the finger lifts, two frames on.
	static List<Vector3> Flying(bool bombs)
	{
		List<Vector3> items = new List<Vector3>();
		foreach (GameObject item in Engine.Objects)
		{
			// Only active BonusItems that have a rigidbody count. IsNegative sorts bombs from
			// bread.
			if (item.name == "BonusItem" && item.activeInHierarchy && item.rigidbody != null
				&& item.GetComponent<BonusItem>().IsNegative == bombs)
			{
				// t is two frames at 30 per second, about 0.067 s. The position is p + v·t −
				// 4.9·t², which is a fall under a gravity of 9.8 and adds about 0.022 downward.
				float t = 2 / 30f;
				items.Add(item.transform.position + item.rigidbody.velocity * t + new Vector3(0, -4.9f * t * t, 0));
			}
		}
		return items;
	}

	// Dashes through a bread whose line passes no bomb, or waits.
	static string Cut(Play play)
	{
		Vector3 pivot = GameObject.Find("Pivot").transform.position;
		foreach (Vector3 target in Flying(false))
		{
			// The dash runs along the unit vector from the pivot to the bread. A bread 3 units
			// away or less is never taken.
			Vector3 way = (target - pivot).normalized;
			bool clear = (target - pivot).magnitude > 3;
			foreach (Vector3 bomb in Flying(true))
			{
				Vector3 off = bomb - pivot;
				// along is how far the bomb lies down the dash line. A bomb is fine if it sits
				// behind the pivot or more than 2 units off the line. For example, with the pivot
				// at 0 and bread at (4, 0), a bomb at (2, 1) gives along 2 and an offset of 1, so
				// that bread is skipped.
				float along = off.x * way.x + off.y * way.y;
				// The line counts as unbounded ahead of the pivot, so a bomb beyond the bread
				// blocks the dash too.
				clear &= along < 0 || (off - way * along).magnitude > 2;
			}
			if (clear)
				return Dash(play, target.x, target.y) + play.Checked("frames 20");
		}
		// If no bread is clear, waiting 3 frames lets the items move before the next call looks
		// again.
		return play.Checked("frames 3");
	}

	static string WinBonus(Play play)
	{
		string output = "";
		// Cut runs at most 80 times, and stops as soon as Layout.BonusGold breads have been cut.
		for (int i = 0; i < 80 && Play.Count(output, "sound: Bonus_CutBread") < Layout.BonusGold; i++)
			output += Cut(play);
		Assert.DoesNotContain("Bonus_HitABomb", output);
		// The 150 frames let the bonus end and show its completion screen.
		return output + play.Checked("frames 150");
	}

	[Fact]
	public void PauseStopsTimeTogglesSoundAndMusicIntoPrefsAndRetryOrLevelsLeave()
	{
		using (Play play = Open("Level02"))
		{
			play.Checked("click PauseBtn");
			Assert.Contains("PauseBar", Host.Screen());
			// A time scale of 0 freezes the scene, so the object dump must be the same after 30
			// frames.
			Assert.Equal(0, Time.timeScale);
			string still = play.Checked("objects");
			play.Checked("frames 30");
			Assert.Equal(still, play.Checked("objects"));
			play.Checked("click SoundOn", "click MusicOn");
			// 1 = off
			Assert.Equal(1, PlayerPrefs.GetInt("AudioEnabled"));
			Assert.Equal(1, PlayerPrefs.GetInt("MusicEnabled"));
			play.Checked("click Resume", "frames 30");
			Assert.DoesNotContain("PauseBar", Host.Screen());
			Assert.NotEqual(still, play.Checked("objects"));
			Assert.Contains("analytics: event Gameplay_LevelStart/Retry/Level2_/2", play.Checked("click BtnReplay", "frames 2"));
			// Going to Levels from the pause bar shows the tiles and unloads the ninja.
			play.Checked("click PauseBtn", "click Levels");
			Assert.Contains("Level02 [Up]", Host.Screen());
			Assert.Null(GameObject.Find("Ninja"));
		}
	}

	[Fact]
	public void Level2ShowsTheTutorialAndBonus1TheBonusTutorialUntilOk()
	{
		// Level3_Status=2 also unlocks BLevel00, so the test can open it later without a new
		// start.
		using (Play play = Open("Level01", "PlayedOnce=1", "Level3_Status=2"))
		{
			string screen = Host.Screen();
			Assert.Contains("TutorialNormal\n  Banner1", screen);
			Assert.DoesNotContain("  Bonus\n", screen);
			// While the tutorial banner is up, a dash makes no jump.
			Assert.DoesNotContain("sound: Jump", Dash(play, Layout.MaxX, 1) + play.Checked("frames 10"));
			play.Checked("click ok");
			Assert.DoesNotContain("TutorialNormal", Host.Screen());
			play.Checked("click PauseBtn", "click Levels", "click BLevel00", "frames 2");
			screen = Host.Screen();
			Assert.Contains("  Bonus\n", screen);
			Assert.DoesNotContain("Banner1", screen);
			// The bonus tutorial stays until ok is clicked, and only then does the bonus start.
			Assert.Contains("Gameplay_LevelStart/Selector/Level0B_/2", play.Checked("click ok", "frames 2"));
			Assert.DoesNotContain("TutorialNormal", Host.Screen());
		}
	}

	[Fact]
	public void BonusLevelThrowsBreadAndBombsAndEnoughBreadWins()
	{
		using (Play play = Open("BLevel01"))
		{
			// 100 frames give the bonus time to throw both bread and bombs.
			play.Checked("frames 100");
			Assert.NotEmpty(Flying(false));
			Assert.NotEmpty(Flying(true));
			string output = WinBonus(play);
			Assert.Equal(Layout.BonusGold, Play.Count(output, "sound: Bonus_CutBread"));
			Assert.Contains("LevelCompleted", Host.Screen());
			Assert.Contains("analytics: event Gameplay_LevelWin/Level1B_/1/", output);
			// From no coins, a gold bonus leaves 6 coins.
			Assert.Equal(6, PlayerPrefs.GetInt("CoinRemaining"));
		}
	}

	[Fact]
	public void ABombEndsTheBonusInAWhiteFlashAndRestartsIt()
	{
		using (Play play = Open("BLevel01"))
		{
			play.Checked("frames 100");
			// Dashing to the first bomb's predicted point sets one off.
			Vector3 bomb = Flying(true)[0];
			Dash(play, bomb.x, bomb.y);
			string output = play.Checked("frames 20");
			Assert.Contains("sound: Bonus_HitABomb", output);
			Assert.Contains("Camera/WhiteFlash", play.Checked("objects"));
			// 60 frames later the bonus is reported failed and starts again as a retry.
			output = play.Checked("frames 60");
			Assert.Contains("analytics: event Gameplay_LevelFailed/Level1B_/", output);
			Assert.Contains("Gameplay_LevelStart/Retry/Level1B_/2", output);
			Assert.DoesNotContain("LevelCompleted", Host.Screen());
		}
	}

	[Fact]
	public void ClearedLevelSavesStarsCoinsOrphansUnlocksNextAndMeta()
	{
		using (Play play = Open("Level02"))
		{
			string output = Win(play, true);
			Assert.Contains("LevelCompleted", Host.Screen());
			// From no coins, three new stars give 3 coins, which is enough for Dorm1's repair at
			// 3. That is why the meta notification sounds.
			Assert.Equal(3, PlayerPrefs.GetInt("CoinRemaining"));
			Assert.Equal(2, PlayerPrefs.GetInt("Level2_Status"));
			Assert.Equal("111", "" + PlayerPrefs.GetInt("Level2_S1") + PlayerPrefs.GetInt("Level2_S2") + PlayerPrefs.GetInt("Level2_S3"));
			// Level2 saves its orphans under its own key, and its win unlocks Level3.
			Assert.Equal(1, PlayerPrefs.GetInt("Level2__Orphan3"));
			Assert.Equal(3, PlayerPrefs.GetInt("PeopleSaved"));
			Assert.Equal(1, PlayerPrefs.GetInt("Level3_Status"));
			Assert.Contains("analytics: screen Level_2_Completed", output);
			Assert.Contains("analytics: event Gameplay_LevelWin/Level2_/111/", output);
			Assert.Contains("sound: Complete_MetaNotif", output);
		}
	}

	[Fact]
	public void OnlyNewStarsAndOrphansCountAndMetaWaitsForTheLowestCost()
	{
		using (Play play = Open("Level02", "PlayedOnce=1", "CoinRemaining=0"))
		{
			string output = Win(play, false);
			// Without the orphans the first star is missed ("011"). The two stars give 2 coins,
			// which is below the lowest cost of 3, so there is no notification.
			Assert.Contains("Gameplay_LevelWin/Level2_/011/", output);
			Assert.Equal(0, PlayerPrefs.GetInt("Level2_S1"));
			Assert.Equal(2, PlayerPrefs.GetInt("CoinRemaining"));
			Assert.DoesNotContain("Complete_MetaNotif", output);
		}
		using (Play play = Open("Level02", "PlayedOnce=1", "CoinRemaining=2", "Level2_S2=1", "Level2_S3=1",
			"Level2__Orphan1=1", "PeopleSaved=1"))
		{
			string output = Win(play, true);
			// Stars 2 and 3 and orphan 1 were already saved, so only star 1 adds a coin (2 + 1 =
			// 3). PeopleSaved goes from 1 to 3.
			Assert.Equal(3, PlayerPrefs.GetInt("CoinRemaining"));
			Assert.Equal(3, PlayerPrefs.GetInt("PeopleSaved"));
			Assert.Contains("Complete_MetaNotif", output);
		}
	}

	[Fact]
	public void NextLoadsTheNextLevel()
	{
		using (Play play = Open("Level02"))
		{
			Win(play, false);
			string output = play.Checked("click Next", "frames 2");
			// Next after Level02 loads level 4.
			Assert.Equal(4, Game.currentLevel);
			Assert.Contains("Gameplay_LevelStart/Next/Level3_/1", output);
			Assert.DoesNotContain("LevelCompleted", Host.Screen());
			Assert.NotNull(GameObject.Find("Ninja"));
		}
	}

	[Fact]
	public void NextGoesBackToTheTilesAfterEveryFourthLevelAndFromABonusToItsChapter()
	{
		using (Play play = Open("Level03"))
		{
			Win(play, false);
			// The win of the fourth level unlocks the chapter's first bonus. Next then returns to
			// the tiles instead of loading level 5.
			Assert.Equal(1, PlayerPrefs.GetInt("Level0B_Status"));
			play.Checked("click Next", "frames 2");
			Assert.Equal(5, Game.currentLevel);
			Assert.Contains("Level04 [", Host.Screen());
			Assert.Null(GameObject.Find("Ninja"));
		}
		using (Play play = Open("BLevel01"))
		{
			WinBonus(play);
			// After bonus 2, Next starts the standard level keyed Level8_, which comes after the
			// level whose win unlocked that bonus.
			Assert.Contains("Gameplay_LevelStart/Next/Level8_/1", play.Checked("click Next", "frames 2"));
			Assert.Equal(Game.LevelType.Standard, Game.currentLevelType);
		}
	}

	[Fact]
	public void RetryReplaysTheLevelLevelsOpensTheTilesAndMetaTheMap()
	{
		using (Play play = Open("Level02"))
		{
			Win(play, false);
			Assert.Contains("Gameplay_LevelStart/Retry/Level2_/2", play.Checked("click Retry", "frames 2"));
			Assert.DoesNotContain("LevelCompleted", Host.Screen());
			Win(play, false);
			play.Checked("click Levels");
			Assert.Contains("Level02 [", Host.Screen());
			play.Checked("click Level02", "frames 5");
			Win(play, false);
			Assert.Contains("analytics: screen Meta", play.Checked("click Meta", "frames 2"));
			Assert.Null(GameObject.Find("Ninja"));
		}
	}

	[Fact]
	public void OnlyAGoldBonusAsksForAReview()
	{
		const string Prompt = "review prompt: Rate this app / Rate our game or get Nun-jutsued!";
		using (Play play = Open("BLevel01"))
		{
			string output = WinBonus(play) + play.Checked("click Meta", "frames 2");
			Assert.Contains(Prompt, output);
			// The completion is reported once even though Meta is clicked afterward.
			Assert.Equal(1, Play.Count(output, "flurry: LevelCompleted"));
			Assert.Equal(1, Play.Count(output, "analytics: screen Level_1B_Completed"));
		}
		using (Play play = Open("BLevel01"))
		{
			// A single dash upward cuts no bread. The 1100 frames let the bonus run out and end
			// with no stars.
			Dash(play, Layout.Ninja.x, Layout.MaxY);
			Assert.Contains("Gameplay_LevelWin/Level1B_/0/", play.Checked("frames 1100"));
			Assert.DoesNotContain("review prompt", play.Checked("click Meta", "frames 2"));
		}
	}

	[Fact]
	public void SoundsPlayThroughBothManagersAndTheMusicFadesInLevels()
	{
		using (Play play = Open("Level02"))
		{
			AudioSource music = GameObject.Find("SwfCamera").GetComponent<AudioSource>();
			float before = music.volume;
			string output = Win(play, false);
			Assert.Contains("sound: Kill", output);
			Assert.Contains("sound: Complete_StarLand", output);
			float low = music.volume;
			// During the completion screen the music drops below half its level. It rises again
			// back in the menus.
			Assert.True(low < before / 2);
			play.Checked("click Levels", "frames 30");
			Assert.True(music.volume > low);
			Assert.False(music.mute);
		}
	}

	[Fact]
	public void SoundOffPlaysNothingAndMusicOffIsMuted()
	{
		// A stored value of 1 turns sound and music off.
		using (Play play = Open("Level02", "PlayedOnce=1", "AudioEnabled=1", "MusicEnabled=1"))
		{
			// play.Output still holds the output from inside Open, so the check also covers the
			// level's start.
			string output = play.Output + Win(play, false) + play.Checked("click Levels", "frames 30");
			Assert.DoesNotContain("sound:", output);
			AudioSource music = GameObject.Find("SwfCamera").GetComponent<AudioSource>();
			Assert.True(music.mute);
		}
	}

	[Fact]
	public void TheLanternTurnsAndTheCameraFramesTheLevelAndFadesItsFlash()
	{
		using (Play play = new Play("PlayedOnce=1", "Level2_Status=1"))
		{
			// The screen size is set before the level loads, so the camera frames the level for
			// 1280 × 800.
			Screen.width = 1280;
			Screen.height = 800;
			play.Checked("frames 50", "click Chapter1", "click Level02", "frames 2");
			Assert.Contains("Camera/WhiteFlash", play.Checked("objects"));
			foreach (Vector3 corner in new[] { new Vector3(Layout.MinX, Layout.MinY, 0), new Vector3(Layout.MaxX, Layout.MaxY, 0) })
			{
				Vector3 seen = Camera.main.WorldToScreenPoint(corner);
				// Both corners of the level's area must land on the screen.
				Assert.InRange(seen.x, 0, Screen.width);
				Assert.InRange(seen.y, 0, Screen.height);
			}
			Transform light = GameObject.Find("Light").transform;
			Vector3 was = light.position - light.parent.position;
			Assert.DoesNotContain("Camera/WhiteFlash", play.Checked("frames 60", "objects"));
			Vector3 now = light.position - light.parent.position;
			// The light must move more than 0.5 units relative to its parent. It stays
			// Layout.LightBelow away from the parent, to two decimal places.
			Assert.True((now - was).magnitude > 0.5f);
			Assert.Equal(Layout.LightBelow, now.magnitude, 2);
		}
		using (Play play = new Play("PlayedOnce=1", "Level2_Status=1"))
		{
			Screen.width = 1280;
			Screen.height = 720;
			play.Checked("frames 50", "click Chapter1", "click Level02", "frames 2");
			// On a 16:9 screen the camera sits at Layout.Camera16x9.
			Assert.Equal(0, (Camera.main.transform.position - Layout.Camera16x9).magnitude, 2);
		}
	}
}
