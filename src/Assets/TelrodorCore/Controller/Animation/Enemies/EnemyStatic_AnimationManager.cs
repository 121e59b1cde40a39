/*
 * Animates a stationary enemy and keeps it idle with periodic idle breaks. Start caches five clip
 * states and sets the idle clips to play once. Each frame, Update re-reads isAlive and alert from
 * the EnemyStatic component on the same object. Once InitialIdleTime has passed and the enemy is
 * alive and not alert, Update calls Idle, which queues Idle2 and then Idle at most once per
 * IdleBreakerFrequency seconds. Whenever nothing is playing, Update restarts Idle. Attack and
 * Death choose facing and clips from the player's position. SequenceAnimation filters repeated
 * play requests through LastSet and InQueue.
 */
using UnityEngine;
using System.Collections;

public class EnemyStatic_AnimationManager : MonoBehaviour {

	public Animation enemyAnimation;
	private AnimationState deathState;
	private AnimationState idleState;
	private AnimationState idle2State;
	/// <summary>
	/// Public because EnemyStatic checks whether this clip is playing to put its halo into rest
	/// mode.
	/// </summary>
	public string idle2String = "Idle2";
	private AnimationState attack2State;
	private AnimationState shortAttackState;
	private string deathString = "Death";
	private string idleString = "Idle";
	private string attack2String = "Attack2";
	private string shortAttackString = "ShortAttack";
	private bool isAlive;
	private bool isAlert;
	public bool SleepEnabled = true;
	public float InitialIdleTime;
	private float InitialStartTime;
	/// <summary>
	/// Minimum number of seconds between idle breaks. Start raises any value below 5 to 5.
	/// </summary>
	public float IdleBreakerFrequency = 15f;
	/// <summary>
	/// Starts at 0, so the first idle break can happen as soon as Time.time exceeds
	/// IdleBreakerFrequency.
	/// </summary>
	private float _LastIdleBreaker;
	
	// Queue system
	private string LastSet = string.Empty;
	/// <summary>
	/// InQueue holds the pending clip name and LastSet the name last passed to the Animation.
	/// SequenceAnimation compares the two to drop repeated requests.
	/// </summary>
	private string InQueue = string.Empty;
	
	// Use this for initialization
	void Start () {
		
		deathState = enemyAnimation[deathString];
		idleState = enemyAnimation[idleString];
		idle2State = enemyAnimation[idle2String];
		attack2State = enemyAnimation[attack2String];
		shortAttackState = enemyAnimation[shortAttackString];
		
		deathState.wrapMode = WrapMode.ClampForever;
		// Once lets the idle clips stop, so Update's isPlaying check can restart Idle and queued
		// clips can take over.
		idleState.wrapMode = WrapMode.Once;
		idle2State.wrapMode = WrapMode.Once;
		attack2State.wrapMode = WrapMode.ClampForever;
		shortAttackState.wrapMode = WrapMode.ClampForever;
		
		isAlive = this.GetComponent<EnemyStatic>().isAlive;
		isAlert = this.GetComponent<EnemyStatic>().alert;
		enemyAnimation.Play(idleString);
		
		InitialStartTime = Time.time;
		if(IdleBreakerFrequency < 5f){ IdleBreakerFrequency = 5f; } // Clamp to minimum time
	}
	
	// Update is called once per frame
	void Update (){
		
		isAlive = this.GetComponent<EnemyStatic>().isAlive;
		isAlert = this.GetComponent<EnemyStatic>().alert;
		// InitialIdleTime delays idle breaks after Start. For example, with 3 there is no Idle
		// call during the first 3 seconds.
		if((Time.time - InitialStartTime) >= InitialIdleTime && isAlive && !isAlert){
			Idle();
		}
		
		// Restarts Idle whenever every clip has stopped, for example after a Once clip ends.
		if(!enemyAnimation.isPlaying){
			enemyAnimation.Play(idleString);
		}
	}
	
	public void Attack(float distanceFromPlayer, Vector3 ninjaPos){
			
			if(ninjaPos.x < transform.position.x){
				transform.rotation = Quaternion.Euler(new Vector3(0,270,0));
			}else{
				transform.rotation = Quaternion.Euler(new Vector3(0,90,0));
			}
			
			//si le ninja est proche il saute
			if(distanceFromPlayer<8f){
				shortAttackState.speed = 0.4f;
				enemyAnimation.Play(shortAttackString);
			}
			else{
				if(distanceFromPlayer<10.5f){
					attack2State.speed = 3.5f;
					enemyAnimation.Play(attack2String);
				}
				else{
					if(distanceFromPlayer<12.5f){
						attack2State.speed = 2.4f;
						enemyAnimation.Play(attack2String);
					}
					else{
						attack2State.speed = 2.0f;
						enemyAnimation.Play(attack2String);
					}
				}
			}
	}
	public void Death()
	{			
		Vector3 enemyPos = transform.position;
		Vector3 ninjaPos = GameObject.Find("Ninja").transform.position;
		if(enemyPos.x < ninjaPos.x){
			transform.rotation = Quaternion.Euler(new Vector3(0,90,0));
		}else{
			transform.rotation = Quaternion.Euler(new Vector3(0,270,0));
		}
		enemyAnimation.Play(deathString);
	}
	
	// Play/Queue animations from code give more control and work
	private enum ANIMATION_PLAY_TYPE {
		
		Play,
		CrossFade,
		CrossFadeQueued,
		Queued,
	}
	
	/// Below are animation plays. Set them to whatever you want, however you want.
	private void SequenceAnimation(ANIMATION_PLAY_TYPE type, string AnimName)
	{
		// Both CrossFade types are remapped here, so the switch below only ever reaches the Play
		// and Queued cases.
		if(type == ANIMATION_PLAY_TYPE.CrossFadeQueued){ type = ANIMATION_PLAY_TYPE.Queued; }
		if(type == ANIMATION_PLAY_TYPE.CrossFade){ type = ANIMATION_PLAY_TYPE.Play; }
		
		if(type == ANIMATION_PLAY_TYPE.Queued){
			// A queued request for the name that is already pending is dropped.
			if(AnimName == InQueue){ return; }
		}
		
		InQueue = AnimName;
		
		// Once the requested clip's time is above zero it counts as started. It becomes LastSet
		// and the pending name is cleared.
		if(InQueue != string.Empty  && enemyAnimation[InQueue].time > 0){
			LastSet = InQueue;
			InQueue = string.Empty;
		}
		
		// Returns when the pending name matches the one last issued.
		if(InQueue == LastSet){ return; }
		
		if(type == ANIMATION_PLAY_TYPE.Play){ 
			
			if(enemyAnimation.isPlaying){
				// While any clip is playing, a Play request goes through only if the requested
				// clip's time equals its length.
				if(enemyAnimation[AnimName].time != enemyAnimation[AnimName].length){ return; }
			}
		}
		

		
		switch(type){
		case ANIMATION_PLAY_TYPE.Play:
				enemyAnimation.Play(AnimName);
			break;
			
		case ANIMATION_PLAY_TYPE.Queued:
			enemyAnimation.PlayQueued(AnimName);
			break;
			
		case ANIMATION_PLAY_TYPE.CrossFade:
				enemyAnimation.PlayQueued(AnimName);
			break;
			
		case ANIMATION_PLAY_TYPE.CrossFadeQueued:
				enemyAnimation.PlayQueued(AnimName);
			break;
		}
		
		// Records the name for the repeat checks at the top of the method.
		LastSet = AnimName;
	}
	
	// Calls animations from external scripts
	// Use these to simplify animations (Animation.CrossFade(animationname);
	public void Idle()
	{
		// Example: with a frequency of 15 and the last break at 20 s, at 35.5 s Idle2 and then
		// Idle are queued as cross-fades and the timer resets.
		if(SleepEnabled && ((Time.time - _LastIdleBreaker) > IdleBreakerFrequency))
		{
			enemyAnimation.CrossFadeQueued(idle2String);
			enemyAnimation.CrossFadeQueued(idleString);
			_LastIdleBreaker = Time.time;
		}
	}
}
