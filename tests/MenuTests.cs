/*
 * Drives the menus through a Play host from a start 46 frames in. Each test saves prefs standing
 * for earlier progress, then sends clicks, key presses, drags and frame steps, and checks the
 * printed screen tree, the gathered command output, PlayerPrefs and the game's statics. Run adds
 * each command's output to one log, and AssertClean checks that whole log once at the end. Play
 * disables test parallelization for the assembly because the game keeps its state in statics.
 */
using UnityEngine;
using Xunit;

// The level selector (SwfLevelSelector), its meta map and promo, and the outro and credits, played from a later start.
public class MenuTests
{
	/// <summary>
	/// A press, a drag and a release from x 800 to x 500 at the same height, which is a 300 pixel
	/// drag to the left. The tests use it to turn the tile list one page forward, then step 30
	/// frames before they read the screen.
	/// </summary>
	const string SwipeLeft = "down 800 400|move 500 400|up 500 400";

	// A later start, past the splash.
	static Play Later(params string[] prefs)
	{
		// Each Play writes the prefs to its own temporary file and starts the host on that file,
		// so no progress carries over from one start to the next.
		Play play = new Play(prefs);
		play.Run("frames 46");
		return play;
	}

	// Runs the commands ('|' splits several in one) and adds their output to the log.
	static string Run(Play play, ref string log, params string[] commands)
	{
		// Joining and then splitting lets one argument hold several commands. For example,
		// Run(play, ref log, SwipeLeft, "frames 30") sends four commands: down, move, up and
		// frames.
		string output = play.Run(string.Join("|", commands).Split('|'));
		log += output;
		return output;
	}

	/// <summary>
	/// "no visible object" is printed when a command finds nothing to act on, and "exception" when
	/// one throws. Play.Checked runs the same checks after each call, but this runs them once over
	/// the whole log.
	/// </summary>
	static void AssertClean(string log)
	{
		Assert.DoesNotContain("no visible object", log);
		Assert.DoesNotContain("exception", log);
	}

	[Fact]
	public void ChapterTilesShowPrefsTurnPagesAndCloseAndChapter2ShowsTheExtension()
	{
		// Level1 is won with its first two stars, and Level2 is only unlocked. The prefs keys use
		// the tile's number, so Level1 stands for tile Level01.
		using (Play play = Later("PlayedOnce=1", "Level1_Status=2", "Level1_Played=1", "Level1_S1=1", "Level1_S1_Viewed=1",
			"Level1_S2=1", "Level1_S2_Viewed=1", "Level2_Status=1"))
		{
			string log = "";
			Run(play, ref log, "click Chapter1");
			string screen = Host.Screen();
			// The screen prints each object as its name and state, with its children indented
			// beneath it. Level00 has no prefs, so its stars stay empty.
			Assert.Contains("Level00 [Up]\n    Star1 [empty]\n    Star2 [empty]\n    Star3 [empty]\n", screen);
			Assert.Contains("Level01 [Up]\n    Star1 [gold]\n    Star2 [gold]\n    Star3 [empty]\n", screen);
			Assert.Contains("Level03 [LockedUp]", screen);
			Assert.Contains("txt \"1\"\n", screen);
			Assert.Contains("txt \"12\"\n", screen);
			Assert.Contains("txt \"B1\"\n", screen);
			// level 3, unlocked and not yet seen, plays its unlock once
			Assert.Contains("sound: Selector_NormalUnlock", log);
			// Opening the chapter marks the unlocked level as played, so its unlock sound plays
			// only once.
			Assert.Equal(1, PlayerPrefs.GetInt("Level2_Played"));
			Run(play, ref log, SwipeLeft, "frames 30");
			screen = Host.Screen();
			Assert.Contains("sound: Swipe", log);
			// One swipe moves from numbers 1 to 12 to a page that starts at 13, so each page holds
			// twelve levels.
			Assert.Contains("txt \"13\"\n", screen);
			Assert.Contains("txt \"B4\"\n", screen);
			Assert.DoesNotContain("txt \"1\"\n", screen);
			// Four more swipes reach the fifth page, which ends at level 60.
			Run(play, ref log, SwipeLeft, SwipeLeft, SwipeLeft, SwipeLeft, "frames 30");
			screen = Host.Screen();
			Assert.Contains("txt \"60\"\n", screen);
			Assert.Contains("txt \"B15\"\n", screen);
			Run(play, ref log, "click BackBtn");
			screen = Host.Screen();
			Assert.DoesNotContain("LevelList", screen);
			Assert.Contains("    Chapter1\n", screen);
			// Chapter 2 numbers its tiles from 1 again, and it also opens the promo popup over the
			// tiles.
			Run(play, ref log, "click Chapter2");
			screen = Host.Screen();
			Assert.Contains("analytics: screen Selector_RNG", log);
			Assert.Contains("txt \"1\"\n", screen);
			Assert.Contains("txt \"12\"\n", screen);
			Assert.Contains("txt \"B16\"\n", screen);
			Assert.Contains("PromoPopup", screen);
			Assert.Contains("analytics: screen Promo_RunnGun", log);
			// Chapter1 again opens at page 0, not the extension's page
			Run(play, ref log, "key Escape", "click Chapter1");
			Assert.Contains("txt \"B1\"\n", Host.Screen());
			AssertClean(log);
		}
	}

	[Fact]
	public void PickingATileLoadsItsLevelAndLevel1ReplaysTheIntro()
	{
		string log = "";
		using (Play play = Later("PlayedOnce=1", "Level5_Status=1"))
		{
			// Clicking tile Level05 loads level 6, because tiles count from 0 and levels from 1.
			// The analytics key and the Status pref keep the tile's number, 5.
			Run(play, ref log, "click Chapter1", "click Level05");
			Assert.Equal(6, Game.currentLevel);
			Assert.Equal(Game.LevelType.Standard, Game.currentLevelType);
			Assert.Equal(6, PlayerPrefs.GetInt("LastPlayed"));
			Assert.Contains("Gameplay_LevelStart/Selector/Level5_", log);
			Assert.NotNull(GameObject.Find("Ninja"));
		}
		using (Play play = Later("PlayedOnce=1", "Level3_Status=2"))
		{
			// BLevel00 is unlocked by a win of Level3, the fourth level. Its tile loads bonus
			// level 1.
			Run(play, ref log, "click Chapter1", "click BLevel00");
			Assert.Equal(1, Game.currentLevel);
			Assert.Equal(Game.LevelType.Bonus, Game.currentLevelType);
			Assert.NotNull(GameObject.Find("BonusEmiter"));
		}
		// Without level prefs, every tile except Level00 stays locked. Level00 is the first level,
		// and it still opens, through the intro.
		using (Play play = Later("PlayedOnce=1"))
		{
			// a locked tile shows its lock and loads nothing
			Run(play, ref log, "click Chapter1", "click Level05");
			Assert.Contains("Level05 [LockedUp]", Host.Screen());
			Assert.Null(GameObject.Find("Ninja"));
			Run(play, ref log, "click Level00");
			Assert.Contains("analytics: screen Intro_Replay_Start", log);
			Assert.StartsWith("Intro", Host.Screen());
			// Skipping the replayed intro goes straight into level 1 as a standard level.
			Run(play, ref log, "click SkipBtn");
			Assert.Contains("analytics: screen Intro_Replay_Skip", log);
			Assert.Equal(1, Game.currentLevel);
			Assert.Equal(Game.LevelType.Standard, Game.currentLevelType);
			Assert.NotNull(GameObject.Find("Ninja"));
		}
		AssertClean(log);
	}

	[Fact]
	public void MetaMapRepairsABuildingWithCoinsAndLocksWhenShortOrDone()
	{
		using (Play play = Later("PlayedOnce=1", "CoinRemaining=9", "HappyPoint=10", "PeopleSaved=12", "Repairs_Dorm2=4"))
		{
			string log = "";
			Run(play, ref log, "click Meta");
			string screen = Host.Screen();
			Assert.Contains("analytics: screen Meta", log);
			Assert.Contains("CoinsTxt \"9\"", screen);
			Assert.Contains("Dorm1 [Step1]", screen);
			Assert.Contains("Dorm2 [Step5]", screen);
			// Opening the meta map stores the current PeopleSaved as PreviousPeopleSaved.
			Assert.Equal(12, PlayerPrefs.GetInt("PreviousPeopleSaved"));
			Run(play, ref log, "click Dorm1Btn");
			screen = Host.Screen();
			Assert.Contains("RepairBtn [Up]\n      PlacesCost \"3\"\n", screen);
			Assert.Contains("AddedHappiness \"5\"", screen);
			Assert.Contains("Progression \"0 / 4\"", screen);
			Run(play, ref log, "click RepairBtn");
			screen = Host.Screen();
			// The repair takes 3 coins (9 − 3 = 6) and adds 5 happiness (10 + 5 = 15). The button
			// stays Up because 6 coins still cover another repair costing 3.
			Assert.Equal(6, PlayerPrefs.GetInt("CoinRemaining"));
			Assert.Equal(15, PlayerPrefs.GetInt("HappyPoint"));
			Assert.Equal(1, PlayerPrefs.GetInt("Repairs_Dorm1"));
			Assert.Contains("CoinsTxt \"6\"", screen);
			Assert.Contains("Dorm1 [Step2]", screen);
			Assert.Contains("Progression \"1 / 4\"", screen);
			Assert.Contains("RepairBtn [Up]", screen);
			// done: Dorm2; coins short: YukiHouse (12)
			Run(play, ref log, "key Escape", "click Dorm2Btn");
			screen = Host.Screen();
			// Dorm2 is at 4 of 4 repairs, so its button is locked.
			Assert.Contains("RepairBtn [LockedUp]\n", screen);
			Assert.Contains("Progression \"4 / 4\"", screen);
			Run(play, ref log, "key Escape", "click YukiHouseBtn");
			screen = Host.Screen();
			// YukiHouse costs 12 coins but only 6 are left, so its button is locked.
			Assert.Contains("RepairBtn [LockedUp]\n      PlacesCost \"12\"\n", screen);
			// a locked Repair spends nothing
			Run(play, ref log, "click RepairBtn");
			Assert.Equal(6, PlayerPrefs.GetInt("CoinRemaining"));
			Assert.Equal(0, PlayerPrefs.GetInt("Repairs_YukiHouse"));
			AssertClean(log);
		}
	}

	[Fact]
	public void PromoDownloadOpensTheStoreAndCloseHidesIt()
	{
		using (Play play = Later("PlayedOnce=1"))
		{
			string log = "";
			// Close and download keep only the output of their own commands. This is how the check
			// at the later Overlay click can see the missing event, even though the log already
			// holds an earlier one.
			string close = Run(play, ref log, "click Chapter2", "click Overlay");
			Assert.DoesNotContain("PromoPopup", Host.Screen());
			Assert.Contains("analytics: event CrossPromo/RNG_Dont_Download", close);
			string download = Run(play, ref log, "click Chapter2", "click download");
			// Downloading opens the store page, sets TriedDownloadingRnG and closes the popup.
			Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=com.garrarel.RunAndGun", download);
			Assert.Contains("analytics: event CrossPromo/RNG_Download", download);
			Assert.Equal(1, PlayerPrefs.GetInt("TriedDownloadingRnG"));
			Assert.DoesNotContain("PromoPopup", Host.Screen());
			close = Run(play, ref log, "click Chapter2", "click Overlay");
			// Once a download has been tried, closing the popup no longer reports the event for
			// not downloading.
			Assert.DoesNotContain("RNG_Dont_Download", close);
			AssertClean(log);
		}
	}

	[Fact]
	public void BackClosesPromoRepairMetaTilesInOrderThenQuits()
	{
		using (Play play = Later("PlayedOnce=1"))
		{
			string log = "";
			Run(play, ref log, "click Chapter2", "key Escape");
			string screen = Host.Screen();
			Assert.DoesNotContain("PromoPopup", screen);
			Assert.DoesNotContain("LevelList", screen);
			// Escape closes only the repair popup and leaves the map up.
			Run(play, ref log, "click Meta", "click Dorm1Btn", "key Escape");
			screen = Host.Screen();
			Assert.DoesNotContain("RepairPopup", screen);
			Assert.StartsWith("Meta\n", screen);
			// BackBtn leaves the map; the main menu's Meta button shows again at its own depth.
			Run(play, ref log, "click BackBtn");
			screen = Host.Screen();
			Assert.DoesNotContain("Meta\n  Dorm1Btn", screen);
			Assert.Contains("    Meta\n", screen);
			Run(play, ref log, "click Chapter1", "click BackBtn");
			Assert.DoesNotContain("LevelList", Host.Screen());
			Assert.False(play.Host.Stopped);
			// Escape on the main menu reports a Quit hit and stops the host, which is the only
			// step here that ends the run.
			Run(play, ref log, "key Escape");
			Assert.Contains("analytics: hit Appview content=Quit", log);
			Assert.True(play.Host.Stopped);
			AssertClean(log);
		}
	}

	[Fact]
	public void NextAfterLevel60PlaysTheOutroThenScrollsTheCreditsUntilBack()
	{
		// Level59_Status unlocks the last tile. In the tile count from 0 that is Level11 on the
		// fifth page (4 × 12 + 11 = 59), which loads level 60.
		using (Play play = Later("PlayedOnce=1", "playedLast=1", "Level59_Status=1"))
		{
			string log = "";
			Run(play, ref log, "click Chapter1", SwipeLeft, SwipeLeft, SwipeLeft, SwipeLeft, "frames 30", "click Level11");
			Assert.Equal(60, Game.currentLevel);
			// A drag at fixed screen points followed by 90 frames completes this level. The
			// analytics name keeps the tile's number, 59.
			Run(play, ref log, "down 146 85", "move 400 85", "up 400 85", "frames 90");
			Assert.Contains("analytics: screen Level_59_Completed", log);
			// Next after the last level starts the outro instead of another level.
			Run(play, ref log, "click Next");
			Assert.Contains("analytics: screen Outro_Start", log);
			Assert.Contains("Outro", Host.Screen());
			Run(play, ref log, "frames 5");
			Assert.Contains("analytics: screen Outro_End", log);
			Assert.Contains("\nCredits\n", Host.Screen());
			// After 30 frames the credits clip's y must be lower than this starting value, which
			// shows the credits scroll.
			float top = SwfCameraManager.MainScreen.ClipCredits.y;
			Run(play, ref log, "frames 30");
			Assert.True(SwfCameraManager.MainScreen.ClipCredits.y < top);
			Run(play, ref log, "click BackBtn", "frames 2");
			string screen = Host.Screen();
			Assert.DoesNotContain("Credits", screen);
			Assert.DoesNotContain("Outro", screen);
			Assert.Contains("    Chapter1\n", screen);
			AssertClean(log);
		}
	}

	[Fact]
	public void LowestRepairCostSkipsFinishedBuildings()
	{
		// Dorm1 (3 coins) is done: 3 coins after a level leave the Meta button locked (Dorm2 costs 4)
		using (Play play = Later("PlayedOnce=1", "CoinRemaining=1", "Repairs_Dorm1=4", "Level2_Status=1"))
		{
			string log = "";
			// Level2_Status unlocks Level02. Winning it raises the coins from 1 to 3.
			Run(play, ref log, "click Chapter1", "click Level02", "down 146 85", "move 400 85", "up 400 85", "frames 180");
			Assert.Contains("analytics: screen Level_2_Completed", log);
			Assert.Equal(3, PlayerPrefs.GetInt("CoinRemaining"));
			Assert.DoesNotContain("Complete_MetaNotif", log);
			// Dorm1 is finished, so the lowest cost is Dorm2's 4. That is above 3, so no meta
			// notification sounds.
			Assert.Equal(4, MetaBalance.GetLowestCost());
			AssertClean(log);
		}
		// Each building is given a repair count here. Once they are all counted as finished, the
		// lowest cost is int.MaxValue.
		string[] done = { "Dorm1=4", "Dorm2=4", "Dorm3=4", "Dorm4=4", "Yard=3", "Kitchen=3", "Nursery=3", "School=4", "Church=4",
			"Auditorium=4", "YellowSchoolBus=2", "YukiHouse=4" };
		// The assert calls MetaBalance directly, so a start is enough, with no frames or clicks.
		using (Play play = new Play(System.Array.ConvertAll(done, repairs => "Repairs_" + repairs)))
		{
			Assert.Equal(int.MaxValue, MetaBalance.GetLowestCost());
		}
	}
}
