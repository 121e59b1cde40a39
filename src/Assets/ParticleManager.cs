/*
 * Advances the assigned emitter by startTime seconds at start, so the effect begins mid-way.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour {
    public ParticleEmitter Particule;
    public float startTime;

    void Start() {
        Particule.Simulate(startTime);
    }
}
