// The host that stands in for Unity's player: the game's scenes, built in code with only the objects, names, tags,
// layers, components and inspector fields that the scripts look up (there are no scene files here).
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	// Sounds played through SwfCameraManager.PlaySound (UI) and AudioManager (in the level).
	public static readonly string[] UISounds =
	{
		"Bonus_CutBread", "Bonus_HitABomb", "ClickBack", "ClickFront", "Complete_CurrencyAdded", "Complete_CurrencyPop",
		"Complete_MetaNotif", "Complete_NotDone", "Complete_PreviousSuccess", "Complete_StarLand", "Game_CutBamboo",
		"Game_DiscoveredByLight", "Game_RescueOrphanBronzeSilver", "Game_RescueOrphanGold", "Intro_Audio",
		"Meta_ProgressbarGrow", "Meta_RepairNormal", "Outro_Audio", "Selector_NormalUnlock", "Selector_StarPop", "Swipe",
		"Victory",
	};
	public static readonly string[] GameSounds =
	{
		"Cat", "Hit", "Jump", "Jump_Slow_Motion", "Kill", "Kill_Slow_Motion", "Mushroom", "NightForest", "Splash",
		"StaticLight",
	};

	// Game.LevelList[Game.currentLevel] for levels 0 to 72, Game.BonusLevelList[currentLevel - 1] for bonus 1 to 18.
	public const int LevelCount = 73, BonusLevelCount = 18;

	static GameObject prefabs;
	static GameObject standardLevel, bonusLevel, smokePuff;
	static List<GameObject> uiSounds, gameSounds;

	// Registers the scenes and builds the prefabs (after Engine.Reset, which destroys everything).
	public static void Register()
	{
		BuildPrefabs();
		Engine.RegisterScene("LevelSelector", BuildLevelSelector);
		Engine.RegisterScene("LevelsForest", BuildLevelsForest);
	}

	// Prefabs: children of an inactive root kept across loads, so Find ignores them and Instantiate makes
	// active copies, as Unity does with prefab assets.
	static void BuildPrefabs()
	{
		prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		Object.DontDestroyOnLoad(prefabs);
		uiSounds = new List<GameObject>();
		foreach (string name in UISounds)
			uiSounds.Add(Sound(name));
		gameSounds = new List<GameObject>();
		foreach (string name in GameSounds)
			gameSounds.Add(Sound(name));
		standardLevel = Levels.Standard(prefabs);
		bonusLevel = Levels.Bonus(prefabs);
		smokePuff = Placeholder("SmokePuff");
	}

	static GameObject Sound(string name)
	{
		GameObject sound = Make(name, prefabs, Vector3.zero);
		sound.AddComponent<AudioSource>();
		return sound;
	}

	// Prefab placeholder (effects the scripts instantiate).
	public static GameObject Placeholder(string name)
	{
		return Make(name, prefabs, Vector3.zero);
	}

	static void BuildLevelSelector()
	{
		GameObject swfCamera = new GameObject("SwfCamera");
		swfCamera.AddComponent<Camera>();
		swfCamera.AddComponent<AudioSource>();
		GameObject crossPromo = Make("CrossPromoCam", swfCamera, Vector3.zero);
		// SwfCameraManager first: on a second load it destroys this duplicate before the others wake.
		SwfCameraManager manager = swfCamera.AddComponent<SwfCameraManager>();
		manager.sounds = new List<GameObject>(uiSounds);
		manager.CrossPromoCam = crossPromo.AddComponent<Camera>();
		manager.CloudSpeed = new SwfCameraManager.CloudsSpeed();
		swfCamera.AddComponent<MovieClipOverlayCameraBehaviour>();
		swfCamera.AddComponent<LoadingProgressScript>();

		new GameObject("MetaBalance").AddComponent<MetaBalance>();
		new GameObject("Analytics").AddComponent<Analytics>();
	}

	static void BuildLevelsForest()
	{
		GameObject gameObject = new GameObject("Game");
		Game game = gameObject.AddComponent<Game>();
		game.LevelList = new List<GameObject>();
		for (int i = 0; i < LevelCount; i++)
			game.LevelList.Add(standardLevel);
		game.BonusLevelList = new List<GameObject>();
		for (int i = 0; i < BonusLevelCount; i++)
			game.BonusLevelList.Add(bonusLevel);
		game.WorldMinX = Layout.MinX;
		game.WorldMaxX = Layout.MaxX;
		game.WorldMinY = Layout.MinY;
		game.WorldMaxY = Layout.MaxY;
		game.SmokePuff = smokePuff;
		AudioManager audio = gameObject.AddComponent<AudioManager>();
		audio.sounds = new List<GameObject>(gameSounds);

		new GameObject("HUD").AddComponent<HUD>();

		GameObject camera = Make("Camera", null, Layout.Camera4x3);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject flash = Make("WhiteFlash", camera, Layout.Camera4x3 + new Vector3(0, 0, 1));
		flash.AddComponent<MeshRenderer>();
		CameraTravel travel = camera.AddComponent<CameraTravel>();
		travel.Position4x3 = Layout.Camera4x3;
		travel.Position16x9 = Layout.Camera16x9;
		travel.WhiteFlash = flash;
		travel.FlashFadeOutSpeed = 3;
		travel.BombFadeinSpeed = 0.05f;

		new GameObject("LevelStarter").AddComponent<LevelStarter>();
	}

	// A new object at a world position, under a parent (or a root when parent is null).
	public static GameObject Make(string name, GameObject parent, Vector3 position)
	{
		GameObject made = new GameObject(name);
		if (parent != null)
			made.transform.parent = parent.transform;
		made.transform.position = position;
		return made;
	}
}
