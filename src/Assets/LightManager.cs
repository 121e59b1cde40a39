/*
 * Spins a light about its local z axis and, in the PingPong modes, also slides it along local z
 * from its start. While the player is dead, the spin stops and the angle eases toward 0/360 or
 * 180.
 */
using UnityEngine;

public class LightManager : MonoBehaviour {
    public enum Lighting { Rotate, PingPongUp, PingPongDown }
    public Lighting lighting = Lighting.Rotate;
    public float rotateSpeed = 2.0f;
    public float movingSpeed = 2.0f;
    public float movingRange = 2.0f;
    public bool clockwiseRotation = false;
    /// <summary>
    /// Sign of the rotation: 1 for clockwise, -1 otherwise.
    /// </summary>
    int sens;
    float initial_y;
    public GameObject Poteau;

    float startTime;
    // Use this for initialization
    void Start() {
        if(clockwiseRotation == true) {
            sens = 1;
        } else {
            sens = -1;
        }

        //Old  Pingpong version, need to get the initial y value
        initial_y = transform.localPosition.z;

        if(lighting == Lighting.Rotate) {
            // Zeroing these leaves only the spin in Rotate mode.
            movingSpeed = 0;
            movingRange = 0;
        }

        startTime = Time.time;
    }

    // Update is called once per frame
    void Update() {
        if (Game.isAlive) {
            if (lighting == Lighting.PingPongUp) {
                // PingPong runs from 0 to movingRange and back, so the light moves between its
                // start and start plus range; PingPongDown moves it below the start instead.
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, initial_y + Mathf.PingPong((Time.time - startTime) * movingSpeed, movingRange));
            } else if (lighting == Lighting.PingPongDown) {
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, initial_y - Mathf.PingPong((Time.time - startTime) * movingSpeed, movingRange));
            }

            // rotateSpeed counts turns per second: 2 gives 720 degrees per second.
            transform.Rotate(new Vector3(0, 0, Time.deltaTime * 360 * rotateSpeed * sens));
        } else {
            Vector3 r = transform.eulerAngles;
            if (r.z < 90F) {
                // Each frame keeps 95% of the angle plus a fixed share, so it settles at 0, 360 or
                // 180; for example, 100 becomes 104, drifting toward 180.
                r.z = r.z * 0.95f;
            } else if (r.z > 270F) {
                r.z = r.z * 0.95f + 360 * 0.05f;
            } else {
                r.z = r.z * 0.95f + (270 - 90) * 0.05f;
            }
            transform.eulerAngles = r;
        }
    }
}
