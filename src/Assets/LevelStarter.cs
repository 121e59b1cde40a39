using UnityEngine;

// Starts the level of the level scene (LevelsForest), and loads it again when asked to retry or reset.
public class LevelStarter : MonoBehaviour {
    // How the level was launched ("Direct", "Selector", "Next", "Retry"), sent to analytics
    public static string LaunchSource = "Direct";

    // Set by the Retry buttons and game over
    public static bool RetryLevel = false;

    // Set when the level must start over (bonus tutorial closed, stuck dash)
    public static bool ResetLevel = false;

    // The scene was loaded again for the same level: its HUD stays as it is
    private static bool Restarting = false;

    void Start() {
        // Game.Awake has built the level: count its enemies
        Game.isAlive = true;
        Game.isWinner = false;
        Game.enemy_count = Game.NbEnemyAlive();
        HUD.nbEnemies = Game.enemy_count;

        // A new level gets a fresh HUD (and its tutorial), a restart keeps it
        if (!Restarting) {
            SwfCameraManager.InGame.UpdateVisibility(false);
        }
        Restarting = false;
        SwfCameraManager.InGame.UpdateVisibility(true);
        Game.Reset();

        string levelKey = "Level" + (Game.currentLevel - 1).ToString();
        if (Game.currentLevelType == Game.LevelType.Bonus) {
            levelKey += "B";
        }
        levelKey += "_";

        // Tries of this level, sent with the level's first completion
        int tries = PlayerPrefs.GetInt(levelKey + "TT", 0) + 1;
        PlayerPrefs.SetInt(levelKey + "TT", tries);
        GoogleUniversalAnalytics.Instance.sendEventHit("Gameplay_LevelStart", LaunchSource, levelKey, tries);
    }

    void Update() {
        if (!RetryLevel && !ResetLevel) {
            return;
        }

        if (RetryLevel) {
            LaunchSource = "Retry";
        }
        RetryLevel = false;
        ResetLevel = false;

        // Another scene is already on its way
        if (LoadingProgressScript.IsLoading) {
            return;
        }

        Restarting = true;
        LoadingProgressScript.ActiveLoader = Application.LoadLevelAsync("LevelsForest");
    }
}
