using UnityEngine;

public class LoopMenuAnim : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Forces looping whatever the clip's own setting is. The object needs an Animation
        // component.
        gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
	}
	
}
