/*
 * Plays the host's standard level, opened as level 4 from the map, using touch commands ("down",
 * "move" and "up" with screen pixels), "frames n", "click", and the "objects" and "show" listings.
 * World points from Layout are turned into pixels through Camera.main, so a touch lands over the
 * object it aims at. Positions are read back by matching "path at (x, y, z)" lines in the objects
 * listing. Every test starts with Open and then builds on the level state that earlier steps leave
 * behind. The tests also read static state such as Game.currentLevel and Time.timeScale.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// In a level (Controller, the enemies, SwfInGame, HUD, Game): the host's standard level, as Layout places it.
public class LevelTests
{
	/// <summary>
	/// Paths are written as the objects listing prints them, with the level clone as the root; Halo
	/// is appended to an enemy's path to reach that enemy's light object.
	/// </summary>
	const string Level = "LevelStandard(Clone)/", Ninja = Level + "Ninja", Halo = "/LightHalo/LightZoneDeath";
	/// <summary>
	/// The static enemy's light sits LightAhead units to the right of the enemy, at the same y.
	/// </summary>
	static readonly Vector3 StaticLight = Layout.EnemyStatic + new Vector3(Layout.LightAhead, 0, 0);

	// A later start that opens tile Level03 (level 4, standard, unlocked) once the splash is gone.
	static Play Open()
	{
		// Level3_Status=1 unlocks tile Level03, which is level 4. The splash is gone by frame 48,
		// so 50 frames are enough before clicking.
		Play play = new Play("PlayedOnce=1", "Level3_Status=1");
		play.Checked("frames 50", "click Chapter1", "click Level03", "frames 2");
		return play;
	}

	// Presses on the ninja and drags toward a world point; returns the objects (and the aim lines) then.
	static string Aim(Play play, float x, float y)
	{
		// The press starts on Pivot's world position. "objects" is asked for while the finger is
		// still down, so the aim lines are in the output.
		return play.Checked(Finger("down", GameObject.Find("Pivot").transform.position), Finger("move", new Vector3(x, y, 0)), "objects");
	}

	// Aims, lets go, then runs the frames given.
	static string Dash(Play play, float x, float y, int frames)
	{
		Aim(play, x, y);
		// The finger is lifted at the same point the drag ended on.
		return Release(play, x, y, frames);
	}

	static string Release(Play play, float x, float y, int frames)
	{
		return play.Checked(Finger("up", new Vector3(x, y, 0)), "frames " + frames);
	}

	// The finger on the screen over a world point.
	static string Finger(string command, Vector3 world)
	{
		// A point on the camera's own x and y maps to the screen centre. The invariant format
		// keeps the decimal point a dot in the command text.
		Vector3 at = Camera.main.WorldToScreenPoint(world);
		return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", command, at.x, at.y);
	}

	// Where the objects list puts an object.
	static Vector3 At(string objects, string path)
	{
		// The pattern is anchored to a line start and must be followed by " at (", so only that
		// exact path matches, not a longer path below it. The number groups take digits, '-' and
		// '.' only.
		Match m = Regex.Match(objects, "(?m)^" + Regex.Escape(path) + @" at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");
		Assert.True(m.Success, path + " is not in the objects");
		return new Vector3(F(m.Groups[1]), F(m.Groups[2]), F(m.Groups[3]));
	}

	static float F(Group g)
	{
		return float.Parse(g.Value, CultureInfo.InvariantCulture);
	}

	static void Has(string text, params string[] parts)
	{
		foreach (string part in parts)
			Assert.Contains(part, text);
	}

	// The ninja is dead: the camera closes in.
	static void CloseUp(string objects)
	{
		// A camera z above its 4:3 layout z is taken as the close-up.
		Assert.True(At(objects, "Camera").z > Layout.Camera4x3.z);
	}

	[Fact]
	public void LevelStartBuildsTheLevelAndItsGoldTargetsAndTheClockWaitsForAMove()
	{
		using (Play play = Open())
		{
			Assert.Equal(4, Game.currentLevel);
			string objects = play.Checked("objects");
			Assert.Equal(Layout.Ninja, At(objects, Ninja));
			Has(objects, "enemies alive: 4");
			// After 60 idle frames the clock still shows the full gold time, because it waits for
			// a move.
			Has(play.Checked("frames 60", "show"), "TextMove \"" + Layout.GoldMoves + "\"", "TextTime \"" + Layout.GoldSeconds + ":00\"", "IconPeopleBronze");
			Has(play.Checked("click PauseBtn"), "TextLevel \"4\"");
			play.Checked("click Resume");
			// One second has gone once the dash and 30 frames have run, so the clock reads 29 and
			// something.
			Has(Dash(play, Layout.Ninja.x, Layout.MaxY, 30), "TextTime \"29:");
		}
	}

	[Fact]
	public void AimLineIsGreenToEnemiesRedToSpikesYellowWithItsBounceToAMushroom()
	{
		using (Play play = Open())
		{
			Has(Aim(play, Layout.MaxX, Layout.EnemyStatic.y), "aim line: (-11.5, 1, 0) to (14, 1, 0) green");
			Has(Aim(play, Layout.Spikes.x + 0.5f, Layout.Spikes.y), " red\n");
			// This is the mushroom's left face: the centre x minus half its width.
			float face = Layout.Mushroom.x - Layout.MushroomSize.x / 2;
			string mushroom = Aim(play, face, Layout.Mushroom.y);
			Has(mushroom, " yellow\nmushroom line: (-6.5, 12, 0) to ");
			Match bounce = Regex.Match(mushroom, @"mushroom line: \(.*\) to \(([-\d.]+), ([-\d.]+), 0\) yellow");
			// The bounce line ends left of the face and above the mushroom, so it runs up and to
			// the left.
			Assert.True(F(bounce.Groups[1]) < face && F(bounce.Groups[2]) > Layout.Mushroom.y);
			// A drag of one unit on each axis from the ninja draws no line at all.
			Has(Aim(play, Layout.Ninja.x + 1, Layout.Ninja.y + 1), "aim line: off\nmushroom line: off");
		}
	}

	[Fact]
	public void DashKillsTheEnemyOnItsLineLandingBesideOneKillsItAndEachIsAMove()
	{
		using (Play play = Open())
		{
			// Landing 1.5 units left of the static enemy kills it: one Kill sound, an explosion at
			// (-6, 1, 0), and the moves go from 3 to 2.
			string landed = Dash(play, Layout.EnemyStatic.x - 1.5f, Layout.MinY, 15) + play.Checked("objects");
			Assert.Equal(1, Play.Count(landed, "sound: Kill\n"));
			Has(landed, "SushiExplosion(Clone) at (-6, 1, 0)", "enemies alive: 3", "TextMove \"2\"");
			string dashed = Dash(play, Layout.MaxX, 3.15f, 15) + play.Checked("objects");
			Assert.Equal(1, Play.Count(dashed, "sound: Kill\n"));
			Assert.Equal(2, Play.Count(dashed, "SushiExplosion(Clone) at"));
			Has(dashed, "enemies alive: 2", "TextMove \"1\"");
			// She stops 0.8 units short of MaxX, checked to two decimals.
			Assert.Equal(Layout.MaxX - 0.8f, At(dashed, Ninja).x, 2);
			string later = play.Checked("frames 90", "objects");
			Assert.DoesNotContain("EnemyStatic at", later);
			Assert.DoesNotContain("EnemyPatrol at", later);
		}
	}

	[Fact]
	public void LastEnemyDiesInSlowMotionUnderTheCameraThenTheLevelIsWon()
	{
		using (Play play = Open())
		{
			string dash = Dash(play, Layout.MaxX, Layout.EnemyStatic.y, 12) + play.Checked("objects");
			// This one dash kills three enemies. The fourth is still alive while slow motion runs,
			// and it dies within the next 100 frames.
			Assert.Equal(3, Play.Count(dash, "sound: Kill\n"));
			Has(dash, "sound: Jump_Slow_Motion", "enemies alive: 1");
			Assert.True(Time.timeScale < 1);
			CloseUp(dash);
			Has(play.Checked("frames 100", "objects"), "sound: Kill_Slow_Motion", "enemies alive: 0", "LevelCompleted");
		}
	}

	[Fact]
	public void MushroomBouncesTheDashUpLeftForOneMove()
	{
		using (Play play = Open())
		{
			// a mushroom with its one animation and an empty list (as the editor leaves it) plays its hit
			GameObject mushroom = GameObject.Find("Mushroom");
			// The animation list is emptied to match what the editor leaves, and the Hit animation
			// must still play.
			mushroom.GetComponent<BouncingWall>().mushroomAnimationList.Clear();
			string bounce = Dash(play, Layout.Mushroom.x - 0.5f, Layout.Mushroom.y, 10);
			Assert.True(mushroom.GetComponent<Animation>().IsPlaying("Hit"));
			bounce += play.Checked("frames 20", "objects");
			Has(bounce, "sound: Mushroom", "TextMove \"2\"");
			Vector3 ninja = At(bounce, Ninja);
			Assert.True(ninja.x < Layout.Mushroom.x - 0.5f && ninja.y > Layout.MaxY - 2, "landed at " + ninja);
		}
	}

	[Fact]
	public void DashIntoALightFromTheFrontIsGameOverAndTheLevelRestarts()
	{
		using (Play play = Open())
		{
			Dash(play, Layout.MaxX, 7, 20);
			// The light point lies LightAhead to the right of the turning enemy. The earlier dash
			// to (MaxX, 7) sets up where the ninja starts from.
			Vector3 light = Layout.EnemyTurning + new Vector3(Layout.LightAhead, 0, 0);
			Has(Aim(play, light.x, light.y), " red\n");
			string caught = Release(play, light.x, light.y, 10) + play.Checked("objects");
			Has(caught, "sound: Jump_Slow_Motion");
			CloseUp(caught);
			// Sixty frames after the catch, the failure is logged, the level restarts as retry 2,
			// and the moves are back at 3.
			Has(play.Checked("frames 60"), "sound: Cat", "sound: Hit", "analytics: event Gameplay_LevelFailed/Level3_/",
				"analytics: event Gameplay_LevelStart/Retry/Level3_/2", "TextMove \"3\"");
			// the mushroom's bounce up-left meets a gnome's light from the front: caught as well
			GameObject.Find("EnemyStatic").transform.position = new Vector3(-10.1f, 16, 0);
			caught = Dash(play, Layout.Mushroom.x - 0.5f, Layout.Mushroom.y, 20) + play.Checked("objects");
			Has(caught, "sound: Mushroom", "sound: Jump_Slow_Motion");
			CloseUp(caught);
		}
	}

	[Fact]
	public void SpikesKillTheNinjaAsALightDoesAndCuttingTheBambooDropsTheLantern()
	{
		using (Play play = Open())
		{
			string spiked = Dash(play, Layout.Spikes.x + 0.5f, Layout.Spikes.y, 40) + play.Checked("objects");
			Has(spiked, "sound: Splash");
			CloseUp(spiked);
			Has(play.Checked("frames 60"), "Gameplay_LevelStart/Retry/Level3_/2");
			Dash(play, Layout.Ninja.x, Layout.MaxY, 20);
			// A dash at Pivot's height to MaxX cuts the bamboo. Within 30 frames the inner lantern
			// drops more than 3 units, while the Lantern root stays in place.
			string cut = Dash(play, Layout.MaxX, GameObject.Find("Pivot").transform.position.y, 5) + play.Checked("objects");
			Has(cut, "sound: Game_CutBamboo");
			Assert.DoesNotContain("LanternAndLight/Light at", cut);
			string lantern = Level + "Lantern/LanternAndLight/LanternAndLight", later = play.Checked("frames 30", "objects");
			Assert.True(At(later, lantern).y < At(cut, lantern).y - 3);
			Assert.Equal(At(cut, Level + "Lantern"), At(later, Level + "Lantern"));
		}
	}

	[Fact]
	public void DashThroughTheOrphansRescuesThemOnTheHud()
	{
		using (Play play = Open())
		{
			string rescued = Dash(play, Layout.Ninja.x, Layout.MaxY, 20);
			// Three orphans are rescued in one dash: two bronze-or-silver sounds and one gold.
			Assert.Equal(2, Play.Count(rescued, "sound: Game_RescueOrphanBronzeSilver"));
			Assert.Equal(1, Play.Count(rescued, "sound: Game_RescueOrphanGold"));
			rescued = play.Checked("show", "objects");
			Assert.Equal(3, Play.Count(rescued, "FX_Orphan"));
			foreach (string rank in new[] { "Bronze", "Silver", "Gold" })
			{
				Has(rescued, "IconPeople" + rank + " [Cleared]");
				Assert.DoesNotContain("Orphan" + rank + " at", rescued);
			}
			// a long play: the path's loop guard counts each dash alone, so many dashes do not reset the level
			string dashes = "";
			// That is 200 dashes in all, alternating down to MinY and up to MaxY from the ninja's
			// x.
			for (int i = 0; i < 100; i++)
				dashes += Dash(play, Layout.Ninja.x, Layout.MinY, 10) + Dash(play, Layout.Ninja.x, Layout.MaxY, 10);
			Assert.DoesNotContain("LevelStart", dashes);
			Assert.Equal(1, Time.timeScale);
			Has(play.Checked("show"), "IconPeopleGold [Cleared]");
		}
	}

	[Fact]
	public void EnemiesPatrolTurnSleepAndDimTheirLightsOnTheirOwn()
	{
		using (Play play = Open())
		{
			string patrol = Level + "EnemyPatrol", shark = Level + "EnemyPatrolShark", turning = Level + "EnemyTurningScared" + Halo;
			// This is the light's x minus the enemy's x, rounded to one decimal: positive means
			// the light is on the enemy's right, negative on its left.
			Func<string, string, double> ahead = (objects, enemy) => Math.Round(At(objects, enemy + Halo).x - At(objects, enemy).x, 1);
			// The waits add up, so the snapshots are taken at frames 30, 75, 150, 285, 495 and
			// 555, with 607 before the alert dash.
			string walking = play.Checked("frames 30", "objects"), atEnd = play.Checked("frames 45", "objects");
			string resting = play.Checked("frames 75", "objects");
			Assert.True(At(walking, patrol).x < At(atEnd, patrol).x && ahead(resting, patrol) == Layout.LightAhead);
			// The shark's light is 0.2 units ahead at frame 150, and a full LightAhead at frame
			// 285.
			Assert.Equal(0.2, ahead(resting, shark));
			Assert.Equal(new Vector3(4, 1, 0), At(walking, turning));
			string turned = play.Checked("frames 135", "objects");
			Assert.Equal(new Vector3(0, 1, 0), At(turned, turning));
			Assert.Equal(Layout.LightAhead, ahead(turned, shark));
			Assert.Equal(At(atEnd, patrol), At(turned, patrol));
			// At frame 285 the patrol has not moved since frame 75, but its light has switched to
			// the left.
			Assert.Equal(-Layout.LightAhead, ahead(turned, patrol));
			string asleep = play.Checked("frames 210", "objects");
			Assert.True(At(asleep, patrol).x < At(atEnd, patrol).x - 1 && ahead(asleep, patrol) == -Layout.LightAhead);
			Has(asleep, "EnemyStatic/zzz(Clone)");
			// While the static gnome sleeps, its light is pulled in toward it; once awake, the
			// light is back at StaticLight.
			Assert.True(At(asleep, Level + "EnemyStatic" + Halo).x < Layout.EnemyStatic.x + 0.5f);
			string awake = play.Checked("frames 60", "objects");
			Assert.DoesNotContain("zzz", awake);
			Assert.Equal(StaticLight, At(awake, Level + "EnemyStatic" + Halo));
			Assert.Equal(new Vector3(4, 1, 0), At(awake, turning));
			play.Checked("frames 52");
			string alerted = Dash(play, Layout.MaxX, 4.2f, 15) + play.Checked("objects");
			// The alert appears at the patrol's x. The patrol then stays put for 60 frames and
			// moves again in the 60 after that.
			Has(alerted, "EnemyAlert(Clone) at (" + At(alerted, patrol).x.ToString(CultureInfo.InvariantCulture));
			string still = play.Checked("frames 60", "objects");
			Assert.Equal(At(alerted, patrol), At(still, patrol));
			Assert.NotEqual(At(still, patrol), At(play.Checked("frames 60", "objects"), patrol));
		}
	}

	[Fact]
	public void OnlyAPressNearTheNinjaDraggedFarDashesAndALightBeforeAnEnemyIsRed()
	{
		using (Play play = Open())
		{
			// A press far from the ninja draws no aim line and starts no dash.
			string far = play.Checked("down 400 300", "move 600 300", "objects", "up 600 300", "frames 10");
			Has(far, "aim line: off");
			string still = far + Dash(play, Layout.Ninja.x + 1, Layout.Ninja.y + 1, 10) + play.Checked("objects");
			Assert.DoesNotContain("sound: Jump", still);
			Assert.Equal(Layout.Ninja, At(still, Ninja));
			play.Checked("frames 260");
			// By frame 260 a light stands between the ninja and the static enemy, so the same line
			// that was green now turns red. Letting go still kills one enemy, and then the ninja
			// is caught.
			Has(Aim(play, Layout.MaxX, Layout.EnemyStatic.y), " red\n");
			string caught = Release(play, Layout.MaxX, Layout.EnemyStatic.y, 60);
			Assert.Equal(1, Play.Count(caught, "sound: Kill\n"));
			Has(caught, "sound: Cat");
		}
	}

	[Fact]
	public void StandingInALightIsGameOverAndTheRestartIsFreshAndWinnable()
	{
		using (Play play = Open())
		{
			Dash(play, Layout.Ninja.x, Layout.MaxY, 20);
			// Before the catch restarts the level as retry 2, the path has already cleared the
			// gold orphan.
			Has(Dash(play, StaticLight.x, Layout.MinY, 90), "sound: Cat", "IconPeopleGold [Cleared]", "Gameplay_LevelStart/Retry/Level3_/2");
			string again = play.Checked("show", "objects");
			// The restart resets the moves, the clock, the enemies, the orphans' icons and every
			// position.
			Has(again, "TextMove \"3\"", "TextTime \"30:00\"", "enemies alive: 4");
			Assert.DoesNotContain("[Cleared]", again);
			Assert.Equal(Layout.OrphanGold, At(again, Level + "OrphanGold"));
			Assert.Equal(Layout.Ninja, At(again, Ninja));
			// The three-kill dash from the slow-motion test wins this fresh level too.
			Has(Dash(play, Layout.MaxX, Layout.EnemyStatic.y, 100), "LevelCompleted");
		}
	}

	[Fact]
	public void TheLanternsLightAndASpikeTrapWallKillTheNinjaAsSpikesDo()
	{
		using (Play play = Open())
		{
			// The lantern's light is found by name, and aiming at its world position gives a red
			// line.
			Vector3 light = GameObject.Find("Light").transform.position;
			Has(Aim(play, light.x, light.y), " red\n");
			string lit = Release(play, light.x, light.y, 40) + play.Checked("objects");
			Has(lit, "sound: Game_DiscoveredByLight");
			CloseUp(lit);
			Has(play.Checked("frames 60"), "Gameplay_LevelStart/Retry/Level3_/2");
			Dash(play, Layout.Ninja.x, Layout.MaxY, 20);
			// This is the top face of the trap wall: its centre y plus half its height.
			float top = Layout.TrapWall.y + Layout.TrapWallSize.y / 2;
			Assert.Equal(Layout.TrapWall.x + 0.5f, At(Dash(play, Layout.TrapWall.x + 0.5f, top, 15) + play.Checked("objects"), Ninja).x, 1);
			// a press let go close to her is no dash, and leaves her open to the trap
			Dash(play, Layout.TrapWall.x + 1, top + 1, 1);
			// After 90 frames standing on the trap, she is caught and the level restarts as retry
			// 3.
			string trapped = play.Checked("frames 90", "objects");
			Has(trapped, "sound: StaticLight");
			CloseUp(trapped);
			Has(play.Checked("frames 60"), "Gameplay_LevelStart/Retry/Level3_/3");
		}
	}

	[Fact]
	public void ASleepingGnomesLightIsHarmlessUntilItWakesOnTheNinja()
	{
		using (Play play = Open())
		{
			Dash(play, Layout.Ninja.x, Layout.MaxY, 20);
			// its third nap: the patrol rests at its far end, its light off the dash's path
			Has(play.Checked("frames 1385", "objects"), "zzz(Clone)");
			// While the gnome naps she stands in its light, at StaticLight's x to one decimal, and
			// nothing catches her. Sixty frames later it wakes and the catch comes.
			string napping = Dash(play, StaticLight.x, Layout.MinY, 10) + play.Checked("objects");
			Assert.Equal(StaticLight.x, At(napping, Ninja).x, 1);
			Assert.DoesNotContain("sound: Cat", napping);
			// its alert zone sleeps too: the dash through it does not alert the gnome
			Assert.DoesNotContain("EnemyAlert", napping);
			Has(play.Checked("frames 60"), "sound: Cat");
		}
	}
}
