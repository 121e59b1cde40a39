using UnityEngine;

// Effects spawned from anywhere: the puff the ninja appears in, the slices of a cut bread, the bonus-level celebration.
public static class GameFX {
    const float LifeTime = 2.0f;
    static GameObject bonusFX;

    public static void InstanciateSmokePuff(Transform where) {
        Spawn(GameObject.Find("Game").GetComponent<Game>().SmokePuff, where.position);
    }

    public static void InstanciateBreadSlices(Transform where) {
        Spawn(Resources.Load("BreadSlices", typeof(GameObject)), where.position);
    }

    // shown in front of the camera when a bonus level is won; false hides it
    public static void ShowBonusFX(bool show) {
        if (show && !bonusFX) {
            bonusFX = Object.Instantiate(Resources.Load("BonusFX", typeof(GameObject))) as GameObject;
            bonusFX.transform.parent = Camera.main.transform;
            bonusFX.transform.localPosition = new Vector3(0, 0, 10);
        }

        if (bonusFX) {
            bonusFX.SetActive(show);
        }
    }

    static void Spawn(Object prefab, Vector3 position) {
        GameObject fx = Object.Instantiate(prefab) as GameObject;
        fx.transform.position = position;
        fx.SetActive(true);
        Object.Destroy(fx, LifeTime);
    }
}
