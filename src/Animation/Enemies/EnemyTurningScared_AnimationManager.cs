/*
 * Drives an enemy's legacy Animation component. Start looks up five clip states by name, sets
 * their wrap modes and starts the looping idle. Other scripts then call the public methods to
 * choose clips. Attack faces the enemy toward the player's x and picks a clip and speed from the
 * distance. Death faces the object named "Ninja" and plays the death clip, Idle restarts the idle
 * loop, and TurnAround blends into the turn clip. Start must run before Attack, because Attack
 * writes speeds into the states that Start fills in.
 */
using UnityEngine;

public class EnemyTurningScared_AnimationManager : MonoBehaviour {
	
	public Animation enemyAnimation;
	private AnimationState deathState;
	private AnimationState idleLeftState;
	private AnimationState leftTurnAroundState;
	private AnimationState attack2State;
	private AnimationState shortAttackState;
	private string deathString = "Death";
	private string idleLeftString = "IdleLeft";
	private string leftTurnAroundString = "LeftTurnAround";
	private string attack2String = "Attack2";
	private string shortAttackString = "ShortAttack";
	
	// Use this for initialization
	void Start () {
		
		// Each indexer lookup fetches a clip's state by name. These fields stay null until Start
		// runs.
		deathState = enemyAnimation[deathString];
		idleLeftState = enemyAnimation[idleLeftString];
		leftTurnAroundState = enemyAnimation[leftTurnAroundString];
		attack2State = enemyAnimation[attack2String];
		shortAttackState = enemyAnimation[shortAttackString];
		
		// ClampForever holds the last frame after one play, so the death, turn and attack poses
		// stay put until another clip is played. Only idle loops.
		deathState.wrapMode = WrapMode.ClampForever;
		idleLeftState.wrapMode = WrapMode.Loop;
		leftTurnAroundState.wrapMode = WrapMode.ClampForever;
		attack2State.wrapMode = WrapMode.ClampForever;
		shortAttackState.wrapMode = WrapMode.ClampForever;
		
		enemyAnimation.Play(idleLeftString);
	}

	public void Attack(float distanceFromPlayer, Vector3 ninjaPos){			
			// Yaw 270 faces toward lower x and yaw 90 toward higher x, so the enemy turns to the
			// ninja position passed in.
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
						attack2State.speed = 1.8f;
						enemyAnimation.Play(attack2String);
					}
				}
			}
	}
	public void Death()
	{			
		Vector3 enemyPos = transform.position;
		// The object named "Ninja" is looked up on every call, and the enemy is faced toward it
		// with the same yaw convention as Attack.
		Vector3 ninjaPos = GameObject.Find("Ninja").transform.position;
		if(enemyPos.x < ninjaPos.x){
			transform.rotation = Quaternion.Euler(new Vector3(0,90,0));
		}else{
			transform.rotation = Quaternion.Euler(new Vector3(0,270,0));
		}
		enemyAnimation.Play(deathString);
	}
	
	// Calls animations from external scripts
	// Use these to simplify animations (Animation.CrossFade(animationname);
	public void Idle()
	{
		enemyAnimation.Play(idleLeftString);
	}
	
	public void TurnAround()
	{
		// CrossFade blends from the current clip, unlike the hard cut that Play makes in Idle.
		enemyAnimation.CrossFade(leftTurnAroundString);
	}
}
