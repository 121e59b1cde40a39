/*
 * Keeps static totals for a finished level. CalculateScore clears everything, then derives time,
 * kill and combo points and sums them into score.
 */
using UnityEngine;

public class Score {
    static public int score = 0;
    static public int timeScore = 0;
    static public int killScore = 0;
    static public int comboScore = 0;
    static public int realComboScore = 0;
    static public int maxComboForMenu = 0;
    static public int enemyKilled = 0;
    static public int timeTaken = 0;
    static public string timeTakenFormated = string.Empty;

    static public void ResetScore() {
        score = 0;
        timeScore = 0;
        killScore = 0;
        comboScore = 0;
        maxComboForMenu = 0;
        enemyKilled = 0;
        timeTaken = 0;
        timeTakenFormated = string.Empty;
        realComboScore = 0;
    }

    static public void CalculateScore(int totalEnemies, int maxCombo, int timeNeeded) {
        ResetScore();
        timeTaken = timeNeeded;
        // Times are in milliseconds and capped at 99999, about 100 s.
        if (timeTaken > 99999) {
            timeTaken = 99999;
        }
        int seconds = timeTaken / 1000;
        int ms = timeTaken % 1000;

        //Enemies kill score
        enemyKilled = totalEnemies;

        //Adding combos for the menu
        maxComboForMenu = maxCombo;

        //Time Score
        if (seconds < 20) {
            // Faster tiers pay more per second. For example, 12.3 s gives 8 × 6000 + 60000 plus
            // 700 × 6, which is 112200.
            timeScore = (20 - seconds) * 6000 + 60000;
            if (ms > 0) {
                timeScore += (1000 - ms) * 6;
            }
        } else if (seconds < 40) {
            timeScore = (40 - seconds) * 2000 + 20000;
            if (ms > 0) {
                timeScore += (1000 - ms) * 2;
            }
        } else if (seconds < 61) {
            timeScore = (60 - seconds) * 500 + 10000;
            if (ms > 0) {
                timeScore += (1000 - ms) / 2;
            }
        } else if (seconds < 98) {
            // From 61 s to 97.999 s the time score is a flat 10000.
            timeScore = 10000;
        } else {
            timeScore = 0;
        }

        //Kills
        for (int i = 1; i <= enemyKilled; ++i) {
            // Each kill is worth 3000 more than the last, so n kills give 1500·n·(n+1); for
            // example, 4 kills give 30000.
            killScore += 3000 * i;
        }

        //Combos
        realComboScore = (int)((float)maxCombo / (float)totalEnemies * killScore * 3.0f);
        comboScore = realComboScore;

        score = timeScore + killScore + realComboScore;
    }
}
