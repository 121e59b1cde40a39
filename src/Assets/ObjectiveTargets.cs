using UnityEngine;

// The level's gold targets (object "ObjectiveTarget"): orphans, moves, time in seconds, bread in a bonus level.
public class ObjectiveTargets : MonoBehaviour {
    /// <summary>
    /// Set per level by Levels. A kind the level does not use stays zero.
    /// </summary>
    public int CollectableGold;
    public int MoveGold;
    public float TimerGold;
    public int BonusGold;
}
