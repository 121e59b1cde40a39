// The host that stands in for Unity's player: where the level prefabs put things (one place, so tests can aim).
// The game is 2D in the x/y plane at z = 0, seen by the main camera from negative z (60 degree field of view).
using UnityEngine;

public static class Layout
{
	// World bounds (Game.WorldMinX...): the walls' inner faces.
	public const float MinX = -14, MaxX = 14, MinY = 0, MaxY = 20;

	// Main camera (CameraTravel.Position4x3 / Position16x9): frames the whole play area; the play area's height
	// sets the distance, so a 16:9 screen (as wide as needed) frames it from nearer.
	public static readonly Vector3 Camera4x3 = new Vector3(0, 10, -20);
	public static readonly Vector3 Camera16x9 = new Vector3(0, 10, -18);

	// The ninja stands on the floor at the left; its Pivot (the aim's origin) is 0.9 above it.
	public static readonly Vector3 Ninja = new Vector3(-11, 0.1f, 0);
	public const float PivotHeight = 0.9f;

	// Enemies (colliders of radius EnemyRadius) in a row on the floor at the height of the ninja's Pivot,
	// all looking right (+x), their lights LightAhead in front of them: a dash straight right from the ninja
	// reaches them one after the other from behind, static first, shark last.
	public const float EnemyRadius = 0.8f, LightRadius = 1.2f, AlertRadius = 1.6f, LightAhead = 2;
	public static readonly Vector3 EnemyStatic = new Vector3(-6, 1, 0);
	public static readonly Vector3 EnemyPatrol = new Vector3(-3, 1, 0);
	public static readonly Vector3 EnemyPatrolEnd = new Vector3(-1, 1, 0);
	public static readonly Vector3 EnemyTurning = new Vector3(2, 1, 0);
	public static readonly Vector3 EnemyShark = new Vector3(6, 1, 0);
	public static readonly Vector3 EnemySharkEnd = new Vector3(9, 1, 0);

	// Three orphans straight above the ninja (a dash up rescues them and lands on the ceiling).
	public static readonly Vector3 OrphanBronze = new Vector3(-11, 5, 0);
	public static readonly Vector3 OrphanSilver = new Vector3(-11, 8, 0);
	public static readonly Vector3 OrphanGold = new Vector3(-11, 11, 0);
	public const float OrphanRadius = 0.6f;

	// A mushroom standing up-right of the ninja: its left face (x = Mushroom.x - 0.5, y from 10.5 to 13.5)
	// sends a dash back up-left to the ceiling.
	public static readonly Vector3 Mushroom = new Vector3(-6, 12, 0);
	public static readonly Vector3 MushroomSize = new Vector3(1, 3, 4);

	// Spikes on the left wall, up-left of the ninja (right face x = -13, y from 4.5 to 7.5).
	public static readonly Vector3 Spikes = new Vector3(-13.5f, 6, 0);
	public static readonly Vector3 SpikesSize = new Vector3(1, 3, 4);

	// A bamboo pole hanging from the ceiling; its lantern swings round the pole's end (LanternPivot),
	// the light LightBelow under it; pole and lantern go back and forth along LanternTravel, one way in LanternTravelTime
	// seconds (a MovingObject on their parent "Lantern").
	public static readonly Vector3 Pole = new Vector3(9, 18, 0);
	public static readonly Vector3 PoleSize = new Vector3(0.3f, 4, 4);
	public static readonly Vector3 LanternPivot = new Vector3(9, 16, 0);
	public const float LanternBelow = 0.5f, LanternRadius = 0.5f, LightBelow = 2.5f, LanternLightRadius = 1.5f;
	public const float LanternRotateSpeed = 0.05f;
	public static readonly Vector3 LanternTravel = new Vector3(2, 0, 0);
	public const float LanternTravelTime = 2;

	// A platform in the middle whose spikes come out after the ninja lands on it (SpikeTrapWall).
	public static readonly Vector3 TrapWall = new Vector3(0, 12, 0);
	public static readonly Vector3 TrapWallSize = new Vector3(4, 1, 4);

	// Gold targets of the standard level (ObjectiveTarget): orphans, moves below, seconds.
	public const int GoldOrphans = 3, GoldMoves = 3;
	public const float GoldSeconds = 30;

	// Bonus level: bread thrown up from BonusEmiter every BreadInterval seconds, bombs from BombEmiter, at a
	// velocity between ThrowMin and ThrowMax (then they fall); BonusGold bread cut wins the gold.
	public static readonly Vector3 BonusEmiter = new Vector3(0, 1, 0);
	public static readonly Vector3 BombEmiter = new Vector3(6, 1, 0);
	public const float BreadInterval = 1, BombInterval = 3, BonusItemRadius = 0.6f;
	public static readonly Vector3 ThrowMin = new Vector3(-3, 11, 0);
	public static readonly Vector3 ThrowMax = new Vector3(3, 13, 0);
	public const int BonusGold = 5;
}
