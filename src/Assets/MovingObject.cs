using UnityEngine;

// A platform (a wall, a lantern's pole) going back and forth along Travel, one way in Duration seconds; the ninja rides it. Disabled, it stops.
public class MovingObject : MonoBehaviour {
    public Vector3 Travel;
    public float Duration = 2.0f;
    Vector3 start;
    float elapsed;

    void Start() {
        start = transform.localPosition;
    }

    void Update() {
        elapsed += Time.deltaTime;
        transform.localPosition = start + Travel * Mathf.PingPong(elapsed / Duration, 1);
    }
}
