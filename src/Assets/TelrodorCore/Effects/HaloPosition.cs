using UnityEngine;

/// <summary>
/// Halo that follows the ninja's shadow point. It can shrink to a resting size and grow back,
/// stepped one state per LateUpdate, and its alert and death spheres are resized with it.
/// </summary>
public class HaloPosition : MonoBehaviour {
	
	Transform _myTransform;
	public Transform pivot; // Pivot autour duquel se promène le halo
	public Transform LightPosition; // Point situé à l'emplacement de l'ombre
	public Transform ColliderCenter;
	public Transform ColliderAttach;
	
	private SphereCollider _colliderAlert;
	private SphereCollider _colliderDeath;

    MeshRenderer _smr;
	
	[HideInInspector]
	public SizeingLight actionOnLight;
	
	[HideInInspector]
	public bool isResting;
	
	public float zPosition;
	public float LightHeightPosition;
	
	public enum SizeingLight{
		
		startDiminish,
		loopDiminish,
		endDiminish,
		startBackToNormal,
		loopBackToNormal,
		endBackToNormal,
		nothing,
	}
	
	public GameObject LightRenderer;		// qui emet la lumiere qui filde au niveau du trapeze
	public GameObject ColliderAlert;	// centre du collider d'alerte au dessus du trapeze
	public GameObject ColliderDeath;	// centre du collider de mort au niveau du depart du trapeze

	private float _elapsedTime;			// Timer
	
	public bool isLightHidden;
	
	float _startingScale;
	
	float _startingAlertZoneRadius;
	float _startingDeathZoneRadius;
	float diminishingSpeed = 1f;
	
	void Start () {
		_elapsedTime = 0f;
		isResting = false;
		isLightHidden = false;
		
		_myTransform = transform;
		
		// enregistre les rayons et l'echelle initiale pour fixer les reductions et l'agrandissement suivant le meme facteur
		_startingScale = _myTransform.localScale.x;
		// The alert and death spheres are optional. If "LightZoneAlert" exists, "LightZoneDeath"
		// must exist too, because both are read together.
		if(_myTransform.FindChild("LightZoneAlert")){
			_colliderAlert = _myTransform.FindChild("LightZoneAlert").GetComponent<SphereCollider>();
			_colliderDeath = _myTransform.FindChild("LightZoneDeath").GetComponent<SphereCollider>();
			_startingAlertZoneRadius = _colliderAlert.radius;
			_startingDeathZoneRadius = _colliderDeath.radius;
		}
		
		actionOnLight = SizeingLight.nothing;
		// LightRenderer must carry a MeshRenderer. Hiding and showing the halo toggles that
		// renderer.
		_smr = LightRenderer.GetComponent<MeshRenderer>();
	}
	
	void LateUpdate () {
		LightRenderer.transform.position = new Vector3(LightPosition.position.x,LightPosition.position.y,LightPosition.position.z);//position en fonction de l'ombre du nimja
		// The collider objects take x from ColliderAttach but y and z from ColliderCenter.
		ColliderDeath.transform.position = new Vector3(ColliderAttach.position.x,ColliderCenter.position.y,ColliderCenter.position.z);
		ColliderAlert.transform.position = new Vector3(ColliderAttach.position.x,ColliderCenter.position.y,ColliderCenter.position.z);//position au niveau du trapeze, et on garde le y de la ou l'on se trouve
		
		// Resizing runs before the timer advances, so the first loop frame after a start state
		// sees an elapsed time of 0.
		ResizeLight();
		
		// The timer runs in every state. Only the two start states reset it.
		_elapsedTime += Time.deltaTime;	// Timer
	}
	
	/// <summary>
	/// Speed scales the shrink time. At 1 the halo takes 3 s to shrink; at 2 it takes 1.5 s.
	/// </summary>
	public void EnterRestMode(float speed = 1f){
		diminishingSpeed = speed;
		actionOnLight = SizeingLight.startDiminish;
	}
	
	public void ResizeLight(){
		switch(actionOnLight){
		  case SizeingLight.startDiminish:
			// Each start state lasts a single frame and only resets the timer before moving on to
			// its loop.
			_elapsedTime = 0f;
			actionOnLight  = SizeingLight.loopDiminish;
			
			break;
			
		  case SizeingLight.loopDiminish:
			if(_myTransform.localScale.x > 0.1f){

				float time = 3f;
				// Factor = (3 - t*speed)/3. With speed 1 and t = 1.5 s, the halo is half size. The
				// loop stops once the absolute x scale is at or below 0.1, which is then pinned.
				float currentTimePassing = time - (_elapsedTime*diminishingSpeed);
				float scalingValue = currentTimePassing/time;

				_myTransform.localScale = new Vector3((scalingValue*_startingScale),(scalingValue*_startingScale),1);
				if(_colliderAlert){
					_colliderAlert.radius = scalingValue*_startingAlertZoneRadius;
					_colliderDeath.radius = scalingValue*_startingDeathZoneRadius;
				}
			}else{
				_myTransform.localScale = new Vector3(0.1f,0.1f,1f);

				actionOnLight  = SizeingLight.endDiminish;
			}
			break;
		  // This state is kept every frame until outside code sets another state, so the renderer
		  // and colliders stay off.
		  case SizeingLight.endDiminish:
			_smr.enabled = false;//cache le tout
			if(_colliderAlert != null){
				_colliderAlert.enabled = false;
				_colliderDeath.enabled = false;
			}
			// This is the collider on the ColliderDeath object itself, separate from the sphere
			// found under LightZoneDeath.
			ColliderDeath.collider.enabled = false;
		break;
		case SizeingLight.startBackToNormal:
			_elapsedTime = 0f;
			
			_smr.enabled = true;
			if(_colliderAlert != null){
				_colliderAlert.enabled = true;
				_colliderDeath.enabled = true;
			}
			ColliderDeath.collider.enabled = true;
			
			// Nothing in this class sets startBackToNormal, so the grow-back only starts when
			// outside code sets it.
			isResting = false;
			actionOnLight  = SizeingLight.loopBackToNormal;
		break;
		
		case SizeingLight.loopBackToNormal:
			// petite double condition (valide si il reste 0.5s pour faire le changement)
			if(_myTransform.localScale.x < _startingScale){
				
				float recoveringTime = 0.5f;
				// The expression reduces to _elapsedTime, so factor = t/0.5. After 0.25 s the halo
				// is at half its starting size.
				float currentTimePassing2 = recoveringTime - (recoveringTime - _elapsedTime);
				float scalingValue2 = currentTimePassing2/recoveringTime;
				_myTransform.localScale = new Vector3((scalingValue2*_startingScale),(scalingValue2*_startingScale),1f);
				if(_colliderAlert != null){
					_colliderAlert.radius = scalingValue2*_startingAlertZoneRadius;
					_colliderDeath.radius = scalingValue2*_startingDeathZoneRadius;
				}
			}else{
				if(_colliderAlert != null){
					_colliderAlert.radius = _startingAlertZoneRadius;
					_colliderDeath.radius = _startingDeathZoneRadius;
				}
				
				// endBackToNormal then pins the exact starting scale every frame.
				actionOnLight  = SizeingLight.endBackToNormal;
			}
			break;
		  case SizeingLight.endBackToNormal:
			_myTransform.localScale = new Vector3(_startingScale,_startingScale,1f);
			
			_smr.enabled = true;
		break;
		
		case SizeingLight.nothing:
		break;
		}
	}
	
	/// <summary>
	/// HideLight and ShowLight are guarded by isLightHidden, so repeated calls do nothing. They act
	/// independently of actionOnLight.
	/// </summary>
	public void HideLight(){
		if(isLightHidden){
			return;
		}
		isLightHidden = true;
			_smr.enabled = false;//cache le tout
			if(_colliderAlert != null){
				_colliderAlert.enabled = false;
				_colliderDeath.enabled = false;
			}
			ColliderDeath.collider.enabled = false;	
	}
	
	public void ShowLight(){
		if(!isLightHidden){
			return;
		}
		isLightHidden = false;
		_smr.enabled = true;
		if(_colliderAlert != null){
			_colliderAlert.enabled = true;
			_colliderDeath.enabled = true;
		}
		ColliderDeath.collider.enabled = true;
	}
}
