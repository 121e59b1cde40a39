using UnityEngine;

/// <summary>
/// Static enemy that rests, shows a zzz effect during Idle2, and delays its death on the final
/// kill.
/// </summary>
public class EnemyStatic : Enemy {

	public EnemyStatic_AnimationManager animation;
	public PlayerSPFXManager spfx;
	public bool isAlive;
	
	public bool RestingEnabled = true;
	
	ParticleEmitter Sleep;

	public float EnterRestSpeed = 1.7f;
	HaloPosition haloBehaviour;
	
	float deathTimer;
	int nb_enemy;
	bool deathTimerSetted;
	bool final_kill;
	bool no_sushi;
	public GameObject NewChild;

	/// <summary>
	/// Requires a LightHalo child with HaloPosition.
	/// </summary>
	void Awake(){
		no_sushi = false;
		isAlive = true;
		deathTimerSetted = false;
		final_kill = false;
		
		//pose les références sur le halo
		haloBehaviour = transform.FindChild("LightHalo").GetComponent<HaloPosition>();
	}
	
	// Fonction appelée depuis l'éditeur à l'aide d'un clic droit sur le script
	[ContextMenu("ReplaceChild")]
	public void ReplaceChild(){
		// On supprime tous les enfants
		while(transform.childCount > 0){
			// Always takes child 0 because destroying shifts the indices. DestroyImmediate is used
			// because this runs from the editor context menu.
			GameObject currentChild = transform.GetChild(0).gameObject;
			DestroyImmediate(currentChild);
		}

		// On instancie le nouveau
		GameObject newchild = Instantiate(NewChild) as GameObject;
		// The instance is only a wrapper. Its children move up here, then it is destroyed.
		newchild.transform.parent = transform;
		// On repositionne par rapport au parent
		newchild.transform.localPosition = Vector3.zero;
		newchild.transform.localScale = Vector3.one;
		newchild.transform.localEulerAngles = Vector3.zero;
		
		// On déplace tous les enfants du nouveau dans l'ancien
		while(newchild.transform.childCount > 0){
			// Reparenting removes the child from newchild, so index 0 advances.
			GameObject currentChild = newchild.transform.GetChild(0).gameObject;
			currentChild.transform.parent = transform;
		}
		
		DestroyImmediate(newchild);
		NewChild = null;
	}
	
	void Update(){
		
		//sauvegarde les positions du repos du halo quand lance idle 2
		if(RestingEnabled && animation.enemyAnimation.IsPlaying(animation.idle2String)){
			// isResting makes EnterRestMode and the delayed Rest run once per Idle2 playback.
			if(!haloBehaviour.isResting){
				haloBehaviour.isResting = true;
				haloBehaviour.EnterRestMode(EnterRestSpeed);
				Invoke("Rest",2.5f);
			}
		}
		else{
			// When Idle2 ends, the halo returns to normal and the zzz is removed.
			if(haloBehaviour.isResting){
				haloBehaviour.actionOnLight = HaloPosition.SizeingLight.startBackToNormal;
				if(Sleep != null){
					Destroy(Sleep.gameObject);
				}
			}
		}
		
		if(isAlive){
			if(alert){ 
				spfx.EnemyAlert(transform.position); 
				// Cleared so EnemyAlert fires once per alert.
				alert = false;
			}
		}else{// Le gnome est mort
			// Runs every frame after isAlive turns false, until Death sets _isDead.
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
				// deathTimer stays 0 unless the final-kill branch ran, so Time.time - 0 > 0.27
				// ends almost at once. Otherwise Death waits 0.27 s for the clip.
				if(final_kill == false || (Time.time - deathTimer) > 0.27f){
					Death();
				}
			}
		}
	}
	
	public void Rest(){
		if(!RestingEnabled){
			return;
		}
			
		Transform spine2 = transform.FindChild("bone_Spine1").FindChild("bone_Spine2");
		Vector3 position = spine2.position;
		
		Sleep = Instantiate(Resources.Load("zzz", typeof(ParticleEmitter))) as ParticleEmitter;
		// The zzz appears 1.95 above Spine2, with z forced to 0.
		Sleep.transform.position = new Vector3(position.x,position.y + 1.95f,0);
		Sleep.transform.parent = transform;	
	}
	void OnDestroy(){
		if(Sleep != null){ Destroy(Sleep.gameObject); }
	}
	public void Death(){
		_isDead = true;
		
		if(Sleep != null){ Destroy(Sleep.gameObject); }

		PlayerSPFXManager spfx = GameObject.Find("Ninja").GetComponent<PlayerSPFXManager>();
		if(no_sushi == false)
			spfx.SushiExplosion(transform.position, false);
		HUD.SubEnemy();
		
		//eloigne le gnome pour 'lui pièger ses collider, sinon il reste figé dans son dernier état
		gameObject.transform.position = new Vector3 (transform.position.x, transform.position.y, 1000f);
		int nb_Enemy = GameObject.Find("Ninja").GetComponent<Controller>().nb_Enemy;
		// With nb_Enemy at 0, the object is not destroyed here.
		if(nb_Enemy>0)
			Invoke("AutoDestroy", 1.5f);
	}
	
	void AutoDestroy(){ Destroy(gameObject); }
}
