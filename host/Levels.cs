// The host that stands in for Unity's player: the level prefabs (a standard level and a bonus level) that Game
// instantiates, laid out as Layout says, with the names, tags, layers and inspector fields the scripts use.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the level templates as children of the prefabs root that Scenes passes in; each position
/// handed to Scenes.Make is a world position, so children are placed by their absolute coordinates
/// rather than by offsets from their parent.
/// </summary>
public static class Levels
{
	/// <summary>
	/// The ninja's animation clip names; each becomes one clip on the ninja's Animation through
	/// Clips.
	/// </summary>
	static readonly string[] PlayerClips =
	{
		"LeftJumpDown_Start1Loop", "RightJumpLeft_Start1", "RightJumpLeft_Start2", "RightJumpDown_Start1Loop",
		"LeftWall_Start1", "RightWall_Start1", "LeftJumpRight_Mid", "LeftJumpDown_Mid", "LeftJumpUp_Mid",
		"RightJumpLeft_Mid", "RightJumpDown_Mid", "RightJumpUp_Mid", "LeftJumpDown_MidFinal", "RightJumpDown_MidFinal",
		"LeftJumpRight_MidFinal", "RightJumpLeft_MidFinal", "LeftJumpUp_End", "LeftJumpRight_End", "LeftJumpDown_End",
		"RightJumpLeft_End", "RightJumpUp_End", "RightJumpDown_End", "RightIdle", "LeftIdle", "RightIdle2", "LeftIdle2",
		"LeftWallIdle", "RightWallIdle", "CeilingIdle", "LeftJumpDown_FinalKill", "LeftJumpRight_FinalKill",
		"LeftJumpRight_FinalKill2", "RightJumpDown_FinalKill", "LeftDeath_Loop",
	};
	/// <summary>
	/// One clip-name table for each enemy kind; the enemy with that component gets the matching
	/// table in Standard.
	/// </summary>
	static readonly string[] StaticClips = { "Death", "Idle", "Idle2", "Attack2", "ShortAttack" };
	static readonly string[] TurningClips = { "Death", "IdleLeft", "LeftTurnAround", "Attack2", "ShortAttack" };
	static readonly string[] PatrolClips =
	{
		"Alert", "Death", "Idle", "TurnAround", "Walk_Start", "Walk_Loop", "Walk_End", "Attack2", "ShortAttack",
	};
	static readonly string[] SharkClips =
	{
		"Death", "Attack", "Idle", "Idle2", "TurnAround(test)", "StartWalk", "StartWalk2", "Walk", "EndWalk",
	};
	static readonly string[] MushroomClips = { "Hit", "Idle", "Aim" };

	/// <summary>
	/// A 90 degree turn about y takes Unity's forward axis (+z) to +x, so the ninja and every enemy
	/// face right.
	/// </summary>
	static readonly Quaternion LookRight = Quaternion.Euler(0, 90, 0);

	/// <summary>
	/// The ninja is built first because its PlayerSPFXManager is handed to each of the four
	/// enemies. Each enemy gets its own animation manager, which is given the Animation that
	/// Enemy&lt;T&gt; already added.
	/// </summary>
	public static GameObject Standard(GameObject prefabs)
	{
		GameObject level = Scenes.Make("LevelStandard", prefabs, Vector3.zero);
		Walls(level);
		PlayerSPFXManager spfx = Ninja(level);

		EnemyStatic still = Enemy<EnemyStatic>("EnemyStatic", level, Layout.EnemyStatic, StaticClips, false);
		still.spfx = spfx;
		still.animation = still.gameObject.AddComponent<EnemyStatic_AnimationManager>();
		still.animation.enemyAnimation = still.GetComponent<Animation>();
		// Clips already added "Idle2" with 1; this adds the same name again with 4, on the static
		// enemy only.
		still.animation.enemyAnimation.AddClip("Idle2", 4); // the nap: the light shrinks, then zzz (EnemyStatic.Rest, 2.5 s in)

		EnemyPatrol patrol = Enemy<EnemyPatrol>("EnemyPatrol", level, Layout.EnemyPatrol, PatrolClips, false);
		patrol.spfx = spfx;
		patrol.animation = patrol.gameObject.AddComponent<EnemyPatrol_AnimationManager>();
		patrol.animation.enemyAnimation = patrol.GetComponent<Animation>();
		// The patrol enemy walks between two points 2 apart, from (-3, 1) to (-1, 1).
		patrol.waypoints = Waypoints(level, "Patrol", Layout.EnemyPatrol, Layout.EnemyPatrolEnd);
		patrol.speed = 1;
		patrol.waitTimeMiddle = 1;
		patrol.waitTimeEnd = 8; // turns round at the ends after 7 s
		patrol.gameObject.AddComponent<Rigidbody>().useGravity = false;

		EnemyTurningScared turning = Enemy<EnemyTurningScared>("EnemyTurningScared", level, Layout.EnemyTurning, TurningClips, false);
		turning.spfx = spfx;
		turning.animation = turning.gameObject.AddComponent<EnemyTurningScared_AnimationManager>();
		turning.animation.enemyAnimation = turning.GetComponent<Animation>();
		turning.rotationTime = 5;

		// Only the shark passes true, which puts its spine under an extra bone_Root object.
		EnemyPatrolShark shark = Enemy<EnemyPatrolShark>("EnemyPatrolShark", level, Layout.EnemyShark, SharkClips, true);
		shark.spfx = spfx;
		shark.animation = shark.gameObject.AddComponent<EnemyPatrolShark_AnimationManager>();
		shark.animation.enemyAnimation = shark.GetComponent<Animation>();
		shark.waypoints = Waypoints(level, "Shark", Layout.EnemyShark, Layout.EnemySharkEnd);
		shark.speed = 1;
		shark.waitTimeMiddle = 1;
		shark.waitTimeEnd = 8; // rests at the ends: dims its light, lights it again at 6 s, turns round at 7.9 s
		shark.distanceFromCheckpt = 0.5f;
		shark.VulnerableAtEdges = true;
		shark.gameObject.AddComponent<Rigidbody>().useGravity = false;

		Orphan(level, "OrphanBronze", Layout.OrphanBronze, CollectableItem.OrphanType.Bronze);
		Orphan(level, "OrphanSilver", Layout.OrphanSilver, CollectableItem.OrphanType.Silver);
		Orphan(level, "OrphanGold", Layout.OrphanGold, CollectableItem.OrphanType.Gold);

		// The box centred at (-6, 12) with size (1, 3) spans x -6.5 to -5.5 and y 10.5 to 13.5.
		// The list holds the same Animation that is also set on its own.
		GameObject mushroom = Box("Mushroom", level, Layout.Mushroom, Layout.MushroomSize, "BouncingWall");
		Animation mushroomAnimation = Clips(mushroom, MushroomClips);
		BouncingWall bouncing = mushroom.AddComponent<BouncingWall>();
		bouncing.mushroomAnimation = mushroomAnimation;
		bouncing.mushroomAnimationList = new List<Animation> { mushroomAnimation };
		bouncing.targetedSpeed = 1;

		// The box centred at (-13.5, 6) spans x -14 to -13, so it sits against the left wall's
		// inner face; as a trigger on the LightZone layer it does not block the ninja.
		GameObject spikes = Box("LD_Spikes", level, Layout.Spikes, Layout.SpikesSize, "SpikeWall");
		spikes.layer = LayerMask.NameToLayer("LightZone");
		spikes.GetComponent<Collider>().isTrigger = true;

		Lantern(level);
		TrapWall(level);

		// The standard level sets three gold targets: 3 orphans, 3 moves and 30 seconds.
		ObjectiveTargets targets = Scenes.Make("ObjectiveTarget", level, Vector3.zero).AddComponent<ObjectiveTargets>();
		targets.CollectableGold = Layout.GoldOrphans;
		targets.MoveGold = Layout.GoldMoves;
		targets.TimerGold = Layout.GoldSeconds;
		return level;
	}

	/// <summary>
	/// The bonus level has walls and a ninja but no enemies. Its ObjectiveTargets gets only
	/// BonusGold, which is 5.
	/// </summary>
	public static GameObject Bonus(GameObject prefabs)
	{
		GameObject level = Scenes.Make("LevelBonus", prefabs, Vector3.zero);
		Walls(level);
		Ninja(level);
		// The bread and bomb templates are made directly under the prefabs root rather than under
		// the level, so each emiter holds a reference to a separate object.
		Emiter("BonusEmiter", level, Layout.BonusEmiter, Layout.BreadInterval, BonusItem(prefabs, "Bread", false));
		Emiter("BombEmiter", level, Layout.BombEmiter, Layout.BombInterval, BonusItem(prefabs, "Bomb", true));
		ObjectiveTargets targets = Scenes.Make("ObjectiveTarget", level, Vector3.zero).AddComponent<ObjectiveTargets>();
		targets.BonusGold = Layout.BonusGold;
		return level;
	}

	// Bread or bomb thrown by a BonusEmiter (which names the copies "BonusItem").
	static GameObject BonusItem(GameObject prefabs, string name, bool bomb)
	{
		GameObject item = Scenes.Make(name, prefabs, Vector3.zero);
		item.tag = "BonusItem";
		item.AddComponent<SphereCollider>().radius = Layout.BonusItemRadius;
		// Gravity is left on here, unlike on the ninja and the enemies, so a thrown item falls
		// after its upward throw.
		item.AddComponent<Rigidbody>();
		item.AddComponent<BonusItem>().IsNegative = bomb;
		return item;
	}

	static void Emiter(string name, GameObject level, Vector3 position, float interval, GameObject item)
	{
		// Both emiters use the same velocity range, from (-3, 11) to (3, 13); only their interval
		// and item differ.
		BonusEmiter emiter = Scenes.Make(name, level, position).AddComponent<BonusEmiter>();
		emiter.Item = item;
		emiter.Interval = interval;
		emiter.MinVelocity = Layout.ThrowMin;
		emiter.MaxVelocity = Layout.ThrowMax;
	}

	// Floor, ceiling and side walls whose inner faces are the world bounds.
	static void Walls(GameObject level)
	{
		// With bounds -14 to 14 and 0 to 20, each wall is 30 wide or 22 high, centred at (0, 10).
		// The extra 2 makes the floor and ceiling run under the side walls, which are 1 thick, so
		// the corners are closed.
		float width = Layout.MaxX - Layout.MinX + 2, height = Layout.MaxY - Layout.MinY + 2;
		float midX = (Layout.MinX + Layout.MaxX) / 2, midY = (Layout.MinY + Layout.MaxY) / 2;
		// The floor is 1 thick and centred half a unit below MinY, so its top face is y = 0.
		Box("Floor", level, new Vector3(midX, Layout.MinY - 0.5f, 0), new Vector3(width, 1, 4), "Wall");
		Box("Ceiling", level, new Vector3(midX, Layout.MaxY + 0.5f, 0), new Vector3(width, 1, 4), "Wall");
		// The left wall is centred at x = -14.5, so its inner face is x = -14; the right wall
		// mirrors it at 14.
		Box("WallLeft", level, new Vector3(Layout.MinX - 0.5f, midY, 0), new Vector3(1, height, 4), "Wall");
		Box("WallRight", level, new Vector3(Layout.MaxX + 0.5f, midY, 0), new Vector3(1, height, 4), "Wall");
	}

	/// <summary>
	/// Bonus also calls this, so each call adds another set of effect placeholders under the
	/// prefabs root. The method returns the spfx manager so that Standard can hand it to the
	/// enemies.
	/// </summary>
	static PlayerSPFXManager Ninja(GameObject level)
	{
		GameObject ninja = Scenes.Make("Ninja", level, Layout.Ninja);
		ninja.transform.rotation = LookRight;
		ninja.layer = LayerMask.NameToLayer("Ninja");
		// The Pivot is at (-11, 1, 0), the same height as the enemies, so a dash straight right
		// from it stays on their row.
		Scenes.Make("Pivot", ninja, Layout.Ninja + new Vector3(0, Layout.PivotHeight, 0));
		ninja.AddComponent<SphereCollider>().radius = 0.5f;
		ninja.AddComponent<Rigidbody>().useGravity = false;
		Animation clips = Clips(ninja, PlayerClips);
		PlayerSPFXManager spfx = ninja.AddComponent<PlayerSPFXManager>();
		spfx.SushiExplosionFX = Scenes.Placeholder("SushiExplosion");
		spfx.SharkExplosionFX = Scenes.Placeholder("SharkExplosion");
		spfx.EnemyAlertFX = Scenes.Placeholder("EnemyAlert");
		spfx.FallingLeavesFX = Scenes.Placeholder("FallingLeaves");
		spfx.LandFX = Scenes.Placeholder("Land");
		spfx.JumpStartFX = Scenes.Placeholder("JumpStart");
		spfx.HitFX = Scenes.Placeholder("Hit");
		spfx.SmokeBombFX = Scenes.Placeholder("SmokeBomb");
		// Controller and PlayerAnimationManager are linked both ways, and each also receives the
		// Animation or spfx built above.
		Controller controller = ninja.AddComponent<Controller>();
		PlayerAnimationManager animations = ninja.AddComponent<PlayerAnimationManager>();
		animations.playerAnimation = clips;
		animations.playerController = controller;
		controller.animations = animations;
		controller.spfx = spfx;
		controller.teleportCheckpoints = new List<Vector3>();
		controller.maxDistanceForAutoKill = 2;
		controller.Final_Kill_Speed = 10;
		controller.Speedlines = Scenes.Placeholder("Speedlines");
		controller.SpeedlinesMirror = Scenes.Placeholder("SpeedlinesMirror");
		// Fireworks start at the ninja's position, and the ParticleEmitter sits on the same object
		// as BonusFireworks.
		GameObject fireworks = Scenes.Make("BonusFireworks", ninja, Layout.Ninja);
		controller.BonusEmiter = fireworks.AddComponent<BonusFireworks>();
		controller.BonusEmiter.Emitter = fireworks.AddComponent<ParticleEmitter>();
		return spfx;
	}

	// An enemy (tag and layer Enemy) looking right, with its bones, its animation clips and its light:
	// LightHalo (HaloPosition) holding the light zones LightAhead in front (LightZoneDeath kills, LightZoneAlert alerts).
	static T Enemy<T>(string name, GameObject level, Vector3 position, string[] clips, bool shark) where T : Enemy
	{
		// The sphere collider gives the enemy body a radius of 0.8 around its position; the light
		// zones are separate colliders.
		GameObject enemy = Scenes.Make(name, level, position);
		enemy.transform.rotation = LookRight;
		enemy.tag = "Enemy";
		enemy.layer = LayerMask.NameToLayer("Enemy");
		enemy.AddComponent<SphereCollider>().radius = Layout.EnemyRadius;
		Clips(enemy, clips);

		// The bones go 0.3, 0.6 and 1 above the enemy, each one under the one before. Only the
		// shark's chain starts from bone_Root.
		GameObject spine = Scenes.Make("bone_Spine1", shark ? Scenes.Make("bone_Root", enemy, position) : enemy, position + new Vector3(0, 0.3f, 0));
		spine = Scenes.Make("bone_Spine2", spine, position + new Vector3(0, 0.6f, 0));
		Scenes.Make("bone_Head", spine, position + new Vector3(0, 1, 0));

		GameObject halo = Scenes.Make("LightHalo", enemy, position);
		// The light sits 2 to the right of the enemy; for the static enemy at (-6, 1) that is (-4,
		// 1).
		Vector3 light = position + new Vector3(Layout.LightAhead, 0, 0);
		GameObject center = Scenes.Make("LightCenter", halo, light);
		GameObject renderer = Scenes.Make("LightRenderer", halo, light);
		renderer.AddComponent<MeshRenderer>();
		// Both zones share one centre: the death zone has radius 1.2 and the alert zone 1.6, so
		// the alert ring reaches 0.4 beyond the death ring.
		GameObject death = LightZone("LightZoneDeath", "LightZone", halo, light, Layout.LightRadius);
		GameObject alert = LightZone("LightZoneAlert", "LightZoneAlert", halo, light, Layout.AlertRadius);
		HaloPosition haloPosition = halo.AddComponent<HaloPosition>();
		haloPosition.LightPosition = center.transform;
		haloPosition.ColliderCenter = center.transform;
		haloPosition.ColliderAttach = center.transform;
		haloPosition.LightRenderer = renderer;
		haloPosition.ColliderDeath = death;
		haloPosition.ColliderAlert = alert;

		// The enemy script is added last, after the collider, clips, bones and light objects
		// already exist.
		return enemy.AddComponent<T>();
	}

	static GameObject LightZone(string name, string tag, GameObject halo, Vector3 position, float radius)
	{
		// The tag separates the death zone from the alert zone, and isTrigger lets the ninja pass
		// through both.
		GameObject zone = Scenes.Make(name, halo, position);
		zone.tag = tag;
		zone.layer = LayerMask.NameToLayer("LightZone");
		SphereCollider sphere = zone.AddComponent<SphereCollider>();
		sphere.radius = radius;
		sphere.isTrigger = true;
		return zone;
	}

	static GameObject[] Waypoints(GameObject level, string name, Vector3 start, Vector3 end)
	{
		// Point0 is the start and Point1 the end, both made directly under the level.
		return new GameObject[] { Scenes.Make(name + "Point0", level, start), Scenes.Make(name + "Point1", level, end) };
	}

	static void Orphan(GameObject level, string name, Vector3 position, CollectableItem.OrphanType type)
	{
		GameObject orphan = Scenes.Make(name, level, position);
		orphan.tag = "CollectableItem";
		orphan.AddComponent<SphereCollider>().radius = Layout.OrphanRadius;
		orphan.AddComponent<CollectableItem>().Type = type;
	}

	// A bamboo pole (tag Poteau) hanging from the ceiling, the lantern (tag Poteau) swinging under its end with
	// LightManager, and the lantern's light (tag SpikeWall) that kills; all going back and forth (MovingObject).
	static void Lantern(GameObject level)
	{
		// The Lantern root at (9, 18) carries the MovingObject, so the pole, the swing and the
		// light move with it by 2 along x over 2 seconds each way.
		GameObject lantern = Scenes.Make("Lantern", level, Layout.Pole);
		MovingObject moving = lantern.AddComponent<MovingObject>();
		moving.Travel = Layout.LanternTravel;
		moving.Duration = Layout.LanternTravelTime;
		// The pole is centred at y 18 and is 4 high, so it spans 16 to 20, from the swing's pivot
		// up to the ceiling's inner face.
		GameObject pole = Box("Poteau", lantern, Layout.Pole, Layout.PoleSize, "Poteau");
		GameObject swing = Scenes.Make("LanternAndLight", lantern, Layout.LanternPivot);
		LightManager manager = swing.AddComponent<LightManager>();
		manager.Poteau = pole;
		manager.rotateSpeed = Layout.LanternRotateSpeed;

		// This body shares the name "LanternAndLight" with its parent, the swing. It hangs 0.5
		// below the pivot, at (9, 15.5).
		GameObject body = Scenes.Make("LanternAndLight", swing, Layout.LanternPivot - new Vector3(0, Layout.LanternBelow, 0));
		body.tag = "Poteau";
		body.AddComponent<SphereCollider>().radius = Layout.LanternRadius;
		body.AddComponent<Rigidbody>().useGravity = false;

		// The light is 2.5 below the pivot, at (9, 13.5), with a radius of 1.5; it is tagged
		// SpikeWall rather than LightZone.
		GameObject light = Scenes.Make("Light", swing, Layout.LanternPivot - new Vector3(0, Layout.LightBelow, 0));
		light.tag = "SpikeWall";
		light.layer = LayerMask.NameToLayer("LightZone");
		SphereCollider sphere = light.AddComponent<SphereCollider>();
		sphere.radius = Layout.LanternLightRadius;
		sphere.isTrigger = true;
	}

	// A wall (tag Wall) whose spikes (tag SpikeWall, "Trap") come out on its top after the ninja lands on it.
	static void TrapWall(GameObject level)
	{
		GameObject wall = Box("SpikeTrapWall", level, Layout.TrapWall, Layout.TrapWallSize, "Wall");
		// The wall spans y 11.5 to 12.5, so the trap is centred at 12.8 and is 0.6 high, spanning
		// 12.5 to 13.1 on its top face. It is a tenth of the wall's width, 0.4.
		GameObject trap = Box("Trap", wall, Layout.TrapWall + new Vector3(0, Layout.TrapWallSize.y / 2 + 0.3f, 0),
			new Vector3(Layout.TrapWallSize.x / 10, 0.6f, 4), "SpikeWall");
		trap.layer = LayerMask.NameToLayer("LightZone");
		trap.GetComponent<Collider>().isTrigger = true;
		// SpikeTrapWall sits on the wall and is given the SpikeTrapTrigger that is on the trap
		// child.
		wall.AddComponent<SpikeTrapWall>()._stt = trap.AddComponent<SpikeTrapTrigger>();
	}

	static GameObject Box(string name, GameObject parent, Vector3 position, Vector3 size, string tag)
	{
		// The BoxCollider is sized but not offset, so it stays centred on the box's position.
		GameObject box = Scenes.Make(name, parent, position);
		box.tag = tag;
		box.AddComponent<BoxCollider>().size = size;
		return box;
	}

	static Animation Clips(GameObject target, string[] names)
	{
		// Every clip here is added with the same value, 1; the only other value in this file is
		// Idle2's 4 on the static enemy.
		Animation animation = target.AddComponent<Animation>();
		foreach (string name in names)
			animation.AddClip(name, 1);
		return animation;
	}
}
