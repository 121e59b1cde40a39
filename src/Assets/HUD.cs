/*
 * Keeps the in-game clock running each frame while that screen is active and outside the tutorial,
 * and keeps a second enemy counter whose exact zero sets Game.isWinner.
 */
using UnityEngine;

public class HUD : MonoBehaviour {
    public static bool buttonEnabled;

    public static int nbEnemies = 0;

    static public void SubEnemy ()
    {
        nbEnemies--;

        if (nbEnemies == 0)
        {
            Game.isWinner = true;
        }
    }

    // Use this for initialization
    void Awake () {
        // Both flags are reset each time a HUD wakes, so a new scene starts playable.
        buttonEnabled = true;
        Game.gameIsPlayable = true;
    }

    void Start () {
    }
    
    // Update is called once per frame
    void Update () {
        if (SwfCameraManager.InGame != null && SwfCameraManager.InGame.IsActive && !SwfCameraManager.InGame.IsInTutorial) {
            SwfCameraManager.InGame.UpdateTime();
        }
    }
}
