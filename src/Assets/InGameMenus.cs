using UnityEngine;

// The screens that open from inside a level.
public static class InGameMenus {
    // The level is won: the HUD goes, the level-completed screen shows the results and saves them
    public static void OpenLevelClearedMenu() {
        if (SwfCameraManager.LevelCompleted.IsActive || !Game.gameIsPlayable) {
            return;
        }

        HUD.buttonEnabled = false;
        SwfCameraManager.InGame.HideTop();
        SwfCameraManager.LevelCompleted.UpdateVisibility(true);
        SwfCameraManager.LevelCompleted.OnLevelSuccess();
    }

    // The ninja is dead: the level starts over, as Retry does
    public static void OpenGameOverMenu() {
        LevelStarter.RetryLevel = true;
    }

    // Loads the level scene; its Game builds the level of Game.currentLevel
    public static void OpenLoadingScreen(string levelName) {
        Debug.Log("Loading " + levelName);
        LoadingProgressScript.ActiveLoader = Application.LoadLevelAsync("LevelsForest");
    }
}
