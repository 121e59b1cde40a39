/*
 * Drives the game's start through the Play and Host test hosts: each test builds a Play, sends
 * text commands with Run or Checked, and reads back the logged text (Output, Opening, the strings
 * Run returns) and the screen text from Host.Screen(). After the commands, the tests check static
 * game state directly: Game's level fields, PlayerPrefs and GameObject.Find. The first two tests
 * cover a first start, where the intro is either skipped or left to end on its own. The last two
 * cover later starts, where prefs carry PlayedOnce and the splash leads to the map.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void FirstStartPlaysTheIntroAndSkipLoadsTheIntroLevel()
	{
		// The start has already run once the Play is built, so Output already holds the intro's
		// analytics line before any command is sent.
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
			// the win gives its three free stars once: a retry won again adds no coins
			play.Checked("down 146 85", "move 400 85", "up 400 85", "frames 90", "click Retry", "frames 5",
				"down 146 85", "move 400 85", "up 400 85", "frames 90");
			Assert.Equal(3, PlayerPrefs.GetInt("CoinRemaining"));
		}
	}

	[Fact]
	public void FirstStartIntroEndLoadsTheIntroLevelWithoutSkip()
	{
		using (Play play = new Play())
		{
			// Output is joined with the log of the ten frames so that both the start and the
			// intro's own end are searched.
			string log = play.Output + play.Run("frames 10");
			Assert.Contains("analytics: screen Intro_End", log);
			Assert.DoesNotContain("Intro_Skip", log);
			Assert.Equal(Game.LevelType.Intro, Game.currentLevelType);
			Assert.Equal(1, Game.currentLevel);
			Assert.NotNull(GameObject.Find("Ninja"));
			Assert.DoesNotContain("Intro", Host.Screen());
			Assert.DoesNotContain("exception", log);
		}
	}

	[Fact]
	public void LaterStartShowsTheSplashThenTheMapWithSoundAndMusicFromPrefs()
	{
		using (Play play = new Play("PlayedOnce=1", "AudioEnabled=1", "MusicEnabled=1"))
		{
			string log = play.Output;
			Assert.DoesNotContain("Intro", log);
			Assert.Contains("SplashAllalor", Host.Screen());
			// Prefs set both flags to 1, yet the test expects Game's audio and music flags to be
			// false, the Swf camera's audio source to be muted and no SwfCamera sound to be
			// logged.
			Assert.False(Game.AudioEnabled);
			Assert.False(Game.MusicEnabled);
			Assert.True(SwfCameraManager.Instance.audio.mute);
			Assert.DoesNotContain("sound: SwfCamera", log);
			log += play.Run("frames 40");
			Assert.Contains("SplashAllalor", Host.Screen());
			// The splash is still shown after 40 frames and gone after 48.
			log += play.Run("frames 8");
			string screen = Host.Screen();
			Assert.DoesNotContain("SplashAllalor", screen);
			Assert.Contains("MainScreen", screen);
			// The map follows the screen dump's layout, which indents each depth by two spaces.
			Assert.Contains("Map\n  L1\n  L2\n  L3\n    soon\n    Chapter1\n    Chapter2\n    Meta\n", screen);
			string click = play.Run("click Chapter1");
			Assert.DoesNotContain("sound:", click);
			Assert.DoesNotContain("exception", log + click);
		}
	}

	[Fact]
	public void SecondStartOnTheSamePrefsRemembersTheFirst()
	{
		using (Play play = new Play())
		{
			string log = play.Run("click SkipBtn", "down 146 85", "move 400 85", "up 400 85", "frames 90", "click Meta",
				"click RepairBtn");
			// A second Host is started on the prefs file that the first run wrote, and its Opening
			// holds the log of its start.
			Host second = Host.Start(play.PrefsFile);
			log += second.Opening;
			Assert.DoesNotContain("Intro", second.Opening);
			Assert.Contains("SplashAllalor", second.Opening);
			log += second.Run("frames 46") + second.Run("click Meta");
			string screen = Host.Screen();
			// The repair made in the first run shows in the second: Dorm1 is at its Step2 label,
			// the coins read 0, and prefs hold one repair and 5 happy points.
			Assert.Contains("Dorm1 [Step2]", screen);
			Assert.Contains("CoinsTxt \"0\"", screen);
			Assert.Equal(1, PlayerPrefs.GetInt("Repairs_Dorm1"));
			Assert.Equal(5, PlayerPrefs.GetInt("HappyPoint"));
			Assert.DoesNotContain("no visible object", log);
			Assert.DoesNotContain("exception", log);
		}
	}
}
