/*
 * Drives the camera toward a destination and controls a full-screen white flash. Awake records the
 * start position, resets time scale, picks a resting view from the screen's aspect ratio and snaps
 * there at once. GoToMainView and Activate each set a destination and switch travel on.
 * FixedUpdate then clamps that destination into a box that depends on its depth and eases the
 * camera toward it. The flash fades out by default, or fades in after Bombed, until GoToMainView
 * resets it.
 */
using UnityEngine;

public class CameraTravel : MonoBehaviour {
    public float speed = 5F;
    private bool final_kill = false;
    private bool post_final_kill = false;
    private Vector3 destination;
    /// <summary>
    /// Static, so it keeps the position of whichever CameraTravel woke last.
    /// </summary>
    public static Vector3 InitPosition;
    public bool ClearEventMask = true;
    public Vector3 Position4x3;
    public Vector3 Position16x9;
    public GameObject WhiteFlash;
    public float FlashFadeOutSpeed;
    public float BombFadeinSpeed;
    private bool IsBombed = false;

    void Awake() {
        CameraTravel.InitPosition = transform.position;

        //Init position nomatter aspect ratio
        final_kill = false;
        post_final_kill = false;

        Time.timeScale = 1;
        // fixedDeltaTime is in scaled time, so scaling it keeps 50 physics steps per real second;
        // at timeScale 0.5 the step becomes 0.01.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        if (ClearEventMask) {
            // A zero mask means no layer can trigger mouse events through this camera.
            this.camera.eventMask = 0;
        }

        //FOR the black band
        //Track objet
        GoToMainView();
        // Snaps straight to the computed view so the first frame shows no travel.
        this.transform.position = destination;
    }

    void FixedUpdate() {
        if(WhiteFlash != null && WhiteFlash.activeSelf) {
            if(!IsBombed) {
                Color c = WhiteFlash.renderer.material.color;
                // Alpha shrinks in proportion to itself: with speed 5 and a 0.02 step it is
                // multiplied by 0.9 each step.
                c.a = c.a - (FlashFadeOutSpeed * Time.deltaTime * c.a);
                // Exponential decay never reaches zero, so it is snapped to 0 below 0.01, which
                // lets the flash deactivate.
                if (c.a < 0.01) {
                    c.a = 0;
                }
                WhiteFlash.renderer.material.color = c;
                if (c.a == 0) {
                    WhiteFlash.SetActive(false);
                }
            } else {
                Color c = WhiteFlash.renderer.material.color;
                // The fade-in adds a fixed amount per physics step, not scaled by time, and stops
                // at full opacity.
                c.a = c.a + BombFadeinSpeed;
                if(c.a > 1) {
                    c.a = 1;
                }
                WhiteFlash.renderer.material.color = c;
            }
        }

        if (final_kill && post_final_kill == false) {
            // Deep views, such as the Top view at -14.5, get a tighter box: x in [-8, 8], y in
            // [3.25, 20.5]; otherwise x in [-12.5, 12.5], y in [2.25, 22].
            if (destination.z < -10) {
                //Restriction en X
                if(destination.x < -8) {
                    destination.x = -8;
                } else if(destination.x > 8) {
                    destination.x = 8;
                }
            
                //Restriction en Y
                if (destination.y > 20.5) {
                    destination.y = 20.5F;
                } else if (destination.y < 3.25) {
                    destination.y = 3.25F;
                }
            }
            else {
                //Restriction en X
                if (destination.x < -12.5) {
                    destination.x = -12.5F;
                } else if (destination.x > 12.5) {
                    destination.x = 12.5F;
                }

                //Restriction en Y
                if (destination.y > 22) {
                    destination.y = 22;

                    //On cache le leaves.
                    GameObject gameObj = GameObject.Find("LeavesE003");
                    if (gameObj != null) {
                        gameObj.GetComponent<MeshRenderer>().enabled = false;
                    }
                }else if (destination.y < 2.25) {
                    destination.y = 2.25F;
                }
            }

            // Moves a fraction of the remaining gap each step: with speed 5 and a 0.02 step that
            // is 20%.
            transform.position = Vector3.Lerp(transform.position, destination, Time.deltaTime * 2 * speed);
        }
    }

    /// <summary>
    /// Makes the flash white and transparent so FixedUpdate fades it in rather than out.
    /// </summary>
    public void Bombed() {
        IsBombed = true;
        if (WhiteFlash != null) {
            Color c = Color.white;
            c.a = 0;
            WhiteFlash.renderer.material.color = c;
            WhiteFlash.SetActive(true);
        }
    }

    public void GoToMainView() {
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        // Below 4:3 the 4:3 position is used and above 16:9 the 16:9 one. Between them the two are
        // blended.
        float aspectRatio = (float)Screen.width / (float)Screen.height;

        //Get Y pos
        if(aspectRatio <= 4.0F/3.0F) {
            destination = Position4x3;
        } else if(aspectRatio >= 16.0F/9.0F) {
            destination = Position16x9;
        } else {
            //https://fr.wikipedia.org/wiki/Interpolation_lin%C3%A9aire

            float alpha = (aspectRatio - 4.0F/3.0F) / (16.0F / 9.0F - 4.0F/3.0F);

            destination = alpha * Position16x9 + (1 - alpha) * Position4x3;
        }

        final_kill = true;
        this.transform.gameObject.SetActive(true);

        if (WhiteFlash != null) {
            // Starts the flash fully opaque; with IsBombed cleared, FixedUpdate fades it out.
            WhiteFlash.renderer.material.color = Color.white;
            WhiteFlash.SetActive(true);
        }

        IsBombed = false;
    }

    public void Activate(Vector3 Position, float timeScale, string current_position, float z_pos) {
        Time.timeScale = timeScale;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        // The camera sits one unit above the target. The target's z is ignored because z is set
        // below.
        destination = new Vector3(Position.x, Position.y + 1, 0);

        if (current_position == "Top")
        {
            destination.z = -14.5f;
        }
        else
        {
            destination.z = z_pos;
        }

        final_kill = true;
        this.transform.gameObject.SetActive(true);
    }

    public void UpdateTimeScale(float timeScale) {
        Time.timeScale = timeScale;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
    }
}
