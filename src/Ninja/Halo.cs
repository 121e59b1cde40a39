/*
 * Pulls a rigidbody back to its local origin like a spring. Awake zeroes the local position and
 * records it as the rest point. Each FixedUpdate sets the velocity to the offset from that point
 * times RESHAPE_SPEED on x and y, then pins local y and z to 0.
 */
using UnityEngine;

public class Halo : MonoBehaviour {

	Transform myTransform;
	const float RESHAPE_SPEED = 5f;
	Vector3 startingPos;
	
	Rigidbody rb;
	
	// Use this for initialization
	void Awake (){
		myTransform = gameObject.transform;
		myTransform.localPosition = Vector3.zero;
		startingPos = myTransform.localPosition;
		rb = myTransform.GetComponent<Rigidbody>();
		rb.velocity = Vector3.zero;
	}
	
	void FixedUpdate(){
		// Vector of diff * speed
		rb.velocity = Vector3.zero;
			if(myTransform.localPosition.x < startingPos.x){
				// Example: local x of -0.4 gives an x velocity of 0.4 × 5 = 2 back toward the
				// start point.
				rb.velocity = new Vector3((startingPos.x - myTransform.localPosition.x)*RESHAPE_SPEED,0f,0f);
			}else if(myTransform.localPosition.x > startingPos.x){ 
				rb.velocity = new Vector3((startingPos.x - myTransform.localPosition.x)*RESHAPE_SPEED,0f,0f);
			}
			if(myTransform.localPosition.y < startingPos.y){
				rb.velocity = new Vector3(rb.velocity.x,(startingPos.y - myTransform.localPosition.y)*RESHAPE_SPEED,0f);
			}else if(myTransform.localPosition.y > startingPos.y){
				rb.velocity = new Vector3(rb.velocity.x,(startingPos.y - myTransform.localPosition.y)*RESHAPE_SPEED,0f);
			}
		// Local y and z are forced to 0 after the velocity is set.
		myTransform.localPosition = new Vector3(myTransform.localPosition.x,0f,0f);
	}
}
