using UnityEngine;

// A bread, or a bomb (IsNegative), thrown by a BonusEmiter: its Rigidbody flies it along its arc until StopMovement,
// and it goes once it has fallen out of the level.
public class BonusItem : MonoBehaviour {
    /// <summary>
    /// Shared by all items. Once a bomb is hit it is set, and it freezes every item in place.
    /// </summary>
    public static bool StopMovement = false;
    public bool IsNegative;

    void Update() {
        if (rigidbody == null) {
            // a bomb the ninja hit stays where it is
            return;
        }

        if (StopMovement) {
            rigidbody.velocity = Vector3.zero;
            rigidbody.useGravity = false;
        } else if (rigidbody.velocity.y < 0 && transform.position.y < Game.SWorldMinY) {
            Destroy(gameObject);
        }
    }
}
