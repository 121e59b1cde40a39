/*
 * Stores a level's target time and its gold, silver and bronze thresholds.
 */
using UnityEngine;

public class TargetTime : MonoBehaviour {
    public float LevelTargetTime;
    public float GoldTarget;
    public float SilverTarget;
    public float BronzeTarget;
}
