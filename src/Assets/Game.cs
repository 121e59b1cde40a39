/*
 * Holds game state shared through statics: level type and index, win, alive and menu flags, enemy
 * count, world bounds and audio settings. Awake copies the inspector bounds into statics and
 * creates the chosen level prefab. It also limits physics so that, of layers 0 to 29, only the
 * Ninja–Enemy and Ninja–LightZone pairs collide. Once isWinner is set by reaching zero enemies,
 * Update times the victory jingle and then, for non-bonus levels, the level-cleared menu. Reset
 * clears the score and removes bonus items.
 */
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour {
    public enum LevelType { Standard, Bonus, NotSet, Intro };
    public enum levelEnvironment { Forest = 1, Village, MilitaryCamp, Temple, RoyalPalace, MAX };
    public static levelEnvironment currentLevelEnvironment = levelEnvironment.Forest;
    public static levelEnvironment lastLevelEnvironment = levelEnvironment.MAX;
    public static int currentLevel = 1;

    public List<GameObject> LevelList;
    public List<GameObject> BonusLevelList;
    public static int lastLevel = 0;
    private static bool _AudioEnabled;

    private static bool _MusicEnabled;

    public static bool gameIsPlayable = true;
    public static bool gameIsPaused = false;
    public static bool isWinner = false;
    public static bool isAlive = true;
    public static bool IsMenu() { return IsInMenu; }
    public bool IsMenuScreen = false;
    private static bool IsInMenu = true;
    public GameObject SmokePuff;
    public static float timeBeforeMenuAppear = 0.0f;
    public static int enemy_count = 0;

    public float WorldMinX, WorldMaxX, WorldMinY, WorldMaxY;
    public static float SWorldMinX, SWorldMaxX, SWorldMinY, SWorldMaxY;
    public static bool MusicEnabled {
        get {
            return _MusicEnabled;
        }
        set {
            _MusicEnabled = value;

            if (_MusicEnabled == true) {
                // The stored value is 0 when music is on and 1 when it is off. It is forwarded to
                // the camera manager only if one exists.
                PlayerPrefs.SetInt("MusicEnabled", 0);
            } else {
                PlayerPrefs.SetInt("MusicEnabled", 1);
            }

            if (_MusicEnabled) {
                if (SwfCameraManager.Instance != null) {
                    SwfCameraManager.Instance.SetMusicEnabled(true);
                }
            } else {
                if (SwfCameraManager.Instance != null) {
                    SwfCameraManager.Instance.SetMusicEnabled(false);
                }
            }
        }
    }

    public static bool AudioEnabled {
        get {
            return _AudioEnabled;
        }
        set {
            _AudioEnabled = value;

            if (_AudioEnabled == true) {
                PlayerPrefs.SetInt("AudioEnabled", 0);
            } else {
                PlayerPrefs.SetInt("AudioEnabled", 1);
            }

            if (_AudioEnabled) {
                //background noise for the forest
                if (GenericForestSound == null) {
                    // The forest loop is started only the first time audio is enabled. Its
                    // starting volume is saved so it can be restored later.
                    GenericForestSound = AudioManager.PlaySound("NightForest");
                    if (GenericForestSound != null) {
                        GenericForestSoundVolume = GenericForestSound.volume;
                    }
                }

                if (GenericForestSound != null) {
                    GenericForestSound.volume = GenericForestSoundVolume;
                }
            } else {
                if (GenericForestSound != null) {
                    // Disabling mutes the source rather than stopping it, so enabling again only
                    // restores the saved volume.
                    GenericForestSound.volume = 0;
                }
            }
        }
    }

    public static void Init() {
        // initDone is static, so the body runs once for the whole session however many Game
        // objects start.
        if(initDone) {
            return;
        }

        initDone = true;
    }

    void Awake() {
        SWorldMinX = WorldMinX;
        SWorldMaxX = WorldMaxX;
        SWorldMinY = WorldMinY;
        SWorldMaxY = WorldMaxY;

        if (InstanciateLevel == false) {
            // Without level creation, the inspector's debug type stands in for the static level
            // type.
            currentLevelType = DebugCurrentLevelType;
        }

        IsInMenu = IsMenuScreen;

        //Instantiate the level that your going to play
        if(!IsMenuScreen && InstanciateLevel && currentLevel >= 0) {
            if(currentLevelType == LevelType.Intro || currentLevelType == LevelType.Standard) {
                if(currentLevel < 99) {
                    // Standard and intro levels are indexed directly, so level 0 is the first
                    // entry; indices 99 and above are skipped.
                    GameObject levelSelected = LevelList[currentLevel];
                    if (levelSelected != null) {
                        GameObject newLevel = Instantiate(levelSelected) as GameObject;
                        newLevel.SetActive(true);
                        newLevel.transform.position = new Vector3(0, 0, 0);
                    }
                }
            } else if(currentLevelType == LevelType.Bonus) {
                if (currentLevel < 19) {
                    // Bonus levels are numbered from 1: level 1 uses entry 0, and levels 19 and
                    // above are skipped.
                    GameObject levelSelected = BonusLevelList[currentLevel - 1];
                    if (levelSelected != null) {
                        GameObject newLevel = Instantiate(levelSelected) as GameObject;
                        newLevel.SetActive(true);
                        newLevel.transform.position = new Vector3(0, 0, 0);
                    }
                }
            }
        }

        //Init collision between phisical script
        for (int i = 0; i < 30; ++i) { for (int j = 0; j < 30; ++j) { Physics.IgnoreLayerCollision(i, j); } }

        int layerA = 0;
        int layerB = 0;

        layerA = LayerMask.NameToLayer("Ninja");
        layerB = LayerMask.NameToLayer("Enemy");
        Physics.IgnoreLayerCollision(layerA, layerB, false);

        layerA = LayerMask.NameToLayer("Ninja");
        layerB = LayerMask.NameToLayer("LightZone");
        Physics.IgnoreLayerCollision(layerA, layerB, false);

        if (GameObject.Find("HUD")) {
            // A HUD in the scene restarts the victory timer from zero.
            timeBeforeMenuAppear = 0.0f;
        }

        if (IsMenuScreen == false) {
            PlayerPrefs.SetInt("CurrentLevel", currentLevel);
        }
    }

    static bool initDone = false;
    static AudioSource GenericForestSound = null;
    static bool PlayingVictoryJingle = false;
    public static AudioSource VictoryJingle;
    static float GenericForestSoundVolume = 1.0F;

    public LevelType DebugCurrentLevelType = LevelType.Standard;
    public static LevelType currentLevelType = LevelType.NotSet;
    public bool InstanciateLevel = true;
    void Start() {
        Init();

        // Starts the forest loop directly and records its volume for the AudioEnabled setter.
        GenericForestSound = AudioManager.PlaySound("NightForest");
        if (GenericForestSound != null) {
            GenericForestSoundVolume = GenericForestSound.volume;
        }

        if(SwfCameraManager.Instance != null) {
            SwfCameraManager.LevelSelector.UpdateVisibility(false);       
        }

        if (InstanciateLevel == false) {
            // Brings up the in-game screen and hides the selector and main screen when no level
            // was created.
            SwfCameraManager.InGame.Start();

            SwfCameraManager.LevelSelector.UpdateVisibility(false);
            SwfCameraManager.MainScreen.UpdateVisibility(false);
        }

        if(currentLevelType == LevelType.Intro) {
            SwfCameraManager.InGame.UpdateTime();
        }
    }

    void Update() {
        if (isWinner == true) {
            SwfCameraManager.InGame.StopTime();

            // Uses scaled time, so the delays below stretch when timeScale is below 1.
            timeBeforeMenuAppear += Time.deltaTime;

            // The jingle is requested at most once per win, after 0.12 s, and only while the
            // level-completed screen is inactive.
            if (timeBeforeMenuAppear >= 0.120f && SwfCameraManager.LevelCompleted.IsActive == false && PlayingVictoryJingle == false) {
                if (MusicEnabled) {
                    VictoryJingle = SwfCameraManager.Instance.PlaySound("Victory");
                }

                PlayingVictoryJingle = true;
            }

            // After 0.265 s, non-bonus levels open the cleared menu. This restores normal speed
            // and clears the win state for the next level.
            if (timeBeforeMenuAppear >= 0.265 && currentLevelType != LevelType.Bonus ) {

                InGameMenus.OpenLevelClearedMenu();

                PlayingVictoryJingle = false;

                Time.timeScale = 1;

                timeBeforeMenuAppear = 0.0f;
                isWinner = false;
            }
        }
    }

    public static void DecreaseEnemyCount() {
        enemy_count--;
        // Only the step that lands exactly on zero declares the win; further decrements do not.
        if(enemy_count == 0) {
            isWinner = true;
        }
    }

    public enum ObjectiveIconStatus { Gold, Off, Invalid };
    public static void Reset() {
        Score.ResetScore();
        
        if(SwfCameraManager.InGame != null) {


            BonusItem.StopMovement = false;
            SwfCameraManager.InGame.ResetObjectives();
            // DestroyImmediate removes each object at once, so the next Find moves on to another
            // item instead of returning the same one.
            while(GameObject.Find("BonusItem") != null) {
                DestroyImmediate(GameObject.Find("BonusItem"));
            }
        }
    }

    public static int NbEnemyAlive() {
        int enemies = 0;

        GameObject[] allEnemies = GameObject.FindGameObjectsWithTag("Enemy");

        for(int i = (allEnemies.Length - 1); i >= 0; --i) {
            // Counts only enemies with z below 10; for example, one at z 12 is left out.
            if(allEnemies[i].transform.position.z < 10) {
                enemies++;
            }
        }

        return enemies;
    }
}
