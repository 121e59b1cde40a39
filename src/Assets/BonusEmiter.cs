using UnityEngine;

// Throws its Item (a bread on "BonusEmiter", a bomb on "BombEmiter") every Interval seconds, at a velocity between
// MinVelocity and MaxVelocity, while the bonus level's MaxTime runs. The bread are counted into the HUD's _BonusEmitCount.
// When the time is over and the last item has gone, the level ends (the bread's emiter opens the level-cleared screen).
public class BonusEmiter : MonoBehaviour {
    public static float MaxTime = 30.0f;

    public GameObject Item;
    public float Interval = 1.0f;
    public Vector3 MinVelocity;
    public Vector3 MaxVelocity;

    bool isBread;
    float nextThrow;

    void Start() {
        isBread = !Item.GetComponent<BonusItem>().IsNegative;
        if (isBread) {
            SwfCameraManager.InGame._BonusEmitCount = 0;
        }
    }

    void Update() {
        if (SwfCameraManager.InGame.IsInTutorial || BonusItem.StopMovement) {
            return;
        }

        if (SwfCameraManager.InGame.TimeElapsed >= MaxTime * 1000) {
            if (!isBread) {
                Destroy(gameObject);
            } else if (GameObject.Find("BonusItem") == null) {
                InGameMenus.OpenLevelClearedMenu();
                Destroy(gameObject);
            }
            return;
        }

        nextThrow -= Time.deltaTime;
        if (nextThrow <= 0) {
            nextThrow += Interval;
            Throw();
        }
    }

    void Throw() {
        GameObject item = Instantiate(Item) as GameObject;
        item.name = "BonusItem";
        item.transform.position = transform.position;
        item.SetActive(true);
        item.rigidbody.useGravity = true;
        item.rigidbody.velocity = Vector3.Lerp(MinVelocity, MaxVelocity, Random.value);

        if (isBread) {
            SwfCameraManager.InGame._BonusEmitCount++;
        }
    }
}
