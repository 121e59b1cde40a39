using UnityEngine;

// An orphan to rescue (tag "CollectableItem"): a dash through it picks it, by its rank.
public class CollectableItem : MonoBehaviour {
    public enum OrphanType { Bronze, Silver, Gold }
    public OrphanType Type;
}
