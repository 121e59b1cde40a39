using UnityEngine;

/// <summary>
/// Enemy that turns around periodically: wait rotationTime, play the turn clip, pause, then flip.
/// </summary>
public class EnemyTurningScared : Enemy {

	public EnemyTurningScared_AnimationManager animation;
	public PlayerSPFXManager spfx;
	public float rotationTime = 5f;
	public float timerRotation;
	public bool isAlive;
	protected float rotationInitTime;

	void Awake(){
		no_sushi = false;
		isAlive = true;
		turnPause = false;
		deathTimerSetted = false;
		final_kill = false;
	}

	float deathTimer;
	int nb_enemy;
	bool deathTimerSetted;
	bool final_kill;
	bool no_sushi;
	bool turnPause;
	public GameObject NewChild;
	
	// Fonction appelée depuis l'éditeur à l'aide d'un clic droit sur le script
	[ContextMenu("ReplaceChild")]
	public void ReplaceChild(){
		// On supprime tous les enfants
		while(transform.childCount > 0){
			GameObject currentChild = transform.GetChild(0).gameObject;
			DestroyImmediate(currentChild);
		}

		// On instancie le nouveau
		GameObject newchild = Instantiate(NewChild) as GameObject;
		newchild.transform.parent = transform;
		// On repositionne par rapport au parent
		newchild.transform.localPosition = Vector3.zero;
		newchild.transform.localScale = Vector3.one;
		newchild.transform.localEulerAngles = Vector3.zero;
		
		// On déplace tous les enfants du nouveau dans l'ancien
		while(newchild.transform.childCount > 0){
			GameObject currentChild = newchild.transform.GetChild(0).gameObject;
			currentChild.transform.parent = transform;
		}
		
		DestroyImmediate(newchild);
		NewChild = null;
	}
	
	void Update () {
		if(isAlive){
			// Si il est détecté on fait sauter pif
			if(alert){ 
				spfx.EnemyAlert(transform.position);
				alert = false;
			}
			// With defaults: 5 s of waiting, then TurnAround every frame. 3.6 s after the first
			// such frame, it rotates 180°, so the cycle is about 8.6 s.
			timerRotation += Time.deltaTime;
			if(timerRotation >= rotationTime){
				animation.TurnAround();
				
				// turnPause records the pause start only once per cycle.
				if(!turnPause)
				{
					rotationInitTime = Time.time;
					turnPause = true;
				}
				if(Time.time - rotationInitTime>3.6)
				{
					// Fait une rotation de 180°
					transform.Rotate (new Vector3 (0f, 180f, 0f));
					animation.Idle();
					
					// Resetting both starts the next wait.
					timerRotation = 0f;
					turnPause = false;
				}	
			}
			
			if(isAlive == false){
				HUD.SubEnemy();
				
				Destroy(gameObject);
			}	
		}else
		{// Le gnome est mort
			if(!_isDead){
				final_kill = GameObject.Find("Ninja").GetComponent<Controller>().final_kill;
				nb_enemy=Game.NbEnemyAlive();
				//effectue l'animation de mort
				if(final_kill == true && deathTimerSetted == false && nb_enemy==1){
					no_sushi = true;
					animation.Death();
					deathTimer=Time.time;
					deathTimerSetted=true;
				}
				//desactive le gameobject pour evite qu'il n'interfere 
				if(final_kill == false || (Time.time - deathTimer) > 0.27f){
					Death();
				}
			}
		}
	}
	
	public void Death(){
		_isDead = true;

		PlayerSPFXManager spfx = GameObject.Find("Ninja").GetComponent<PlayerSPFXManager>();
		if(no_sushi == false)
			spfx.SushiExplosion(transform.position, false);
		HUD.SubEnemy();
		
		//eloigne le gnome pour 'lui pièger ses collider, sinon il reste figé dans son dernier état
		gameObject.transform.position = new Vector3 (transform.position.x, transform.position.y, 1000f);
		// With nb_Enemy at 0, AutoDestroy is never scheduled.
		int nb_Enemy = GameObject.Find("Ninja").GetComponent<Controller>().nb_Enemy;
		if(nb_Enemy>0)
			Invoke("AutoDestroy", 2.5f);
	}
	void AutoDestroy(){ Destroy(gameObject); }
}
