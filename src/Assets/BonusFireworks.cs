using UnityEngine;

// The fireworks of a rescued orphan or a cut bread: its emitter bursts where the item was.
public class BonusFireworks : MonoBehaviour {
    public ParticleEmitter Emitter;

    public void PushEmission(Vector3 pos, int count) {
        Emitter.transform.position = pos;
        Emitter.Emit(count);
    }
}
