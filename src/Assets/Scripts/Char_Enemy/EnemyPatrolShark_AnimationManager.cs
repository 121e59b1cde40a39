/*
 * Plays the shark enemy's clips on a legacy Animation component and holds the HaloPosition of the
 * LightHalo child for EnemyPatrolShark to drive. Start caches every AnimationState and sets each
 * one to WrapMode.Once, so even Walk stops after one pass and must be requested again. Start also
 * looks up haloBehaviour, which is null until Start has run. Each walk and turn call shows the
 * halo before changing clips. Attack and Death first turn the enemy to face the Ninja along x.
 */
using UnityEngine;

public class EnemyPatrolShark_AnimationManager : MonoBehaviour {
	public Animation enemyAnimation;
	[HideInInspector]
    public HaloPosition haloBehaviour;
	
	private AnimationState deathState;
    private AnimationState attackState;
    private AnimationState idleState;
	private AnimationState idle2State;
	private AnimationState turnAroundState;
	private AnimationState walkStartState;
	private AnimationState walkStart2State;
	private AnimationState walkLoopState;
	private AnimationState walkEndState;
	
	private string deathString = "Death";
    private string attackString = "Attack";
    private string idleString = "Idle";
	private string idle2String = "Idle2";
    private string turnAroundString = "TurnAround(test)";
	private string walkStartString = "StartWalk";
	private string walkStart2String = "StartWalk2";
    private string walkLoopString = "Walk";
    private string walkEndString = "EndWalk";

	// Use this for initialization
	void Start () 
	{
		haloBehaviour = transform.FindChild("LightHalo").GetComponent<HaloPosition>();
		deathState = enemyAnimation[deathString];
		attackState = enemyAnimation[attackString];
        idleState = enemyAnimation[idleString];
		idle2State = enemyAnimation[idle2String];
		walkStartState = enemyAnimation[walkStartString];
		walkStart2State = enemyAnimation[walkStart2String];
		walkLoopState = enemyAnimation[walkLoopString];
		walkEndState = enemyAnimation[walkEndString];
		turnAroundState = enemyAnimation[turnAroundString];
		
		deathState.wrapMode = WrapMode.Once;
		attackState.wrapMode = WrapMode.Once;
        idleState.wrapMode = WrapMode.Once;
		idle2State.wrapMode = WrapMode.Once;
		turnAroundState.wrapMode = WrapMode.Once;
		walkStartState.wrapMode = WrapMode.Once;
		walkStart2State.wrapMode = WrapMode.Once;
		walkLoopState.wrapMode = WrapMode.Once;
		walkEndState.wrapMode = WrapMode.Once;
		
        // Started through the inherited animation property of this GameObject, not through
        // enemyAnimation.
        animation.Play(walkLoopString);
	}
	
	public void Attack(float distanceFromPlayer, Vector3 ninjaPos)
	{
		// Yaw 270 when the Ninja is to the left, 90 otherwise.
		if (ninjaPos.x < transform.position.x)
		{
			transform.rotation = Quaternion.Euler(new Vector3(0f, 270f, 0f));
		}
		else
		{
			transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
		}
		
		// Playback speed by distance band: under 5 gives 12, under 8 gives 1.8, under 10.5 gives
		// 1.4, under 12.5 gives 2.4, else 1.5. For example, 9 units plays at 1.4.
		if (distanceFromPlayer < 5.0f)
		{
			attackState.speed = 12f;
			enemyAnimation.Play(attackString);
		} else if (distanceFromPlayer < 8.0f)
		{
			attackState.speed = 1.8f;
			enemyAnimation.Play(attackString);
		} else if (distanceFromPlayer < 10.5f)
		{
			attackState.speed = 1.4f;
			enemyAnimation.Play(attackString);
		} else	if (distanceFromPlayer < 12.5f)
		{
			attackState.speed = 2.4f;
			enemyAnimation.Play(attackString);
		} else
		{
			attackState.speed = 1.5f;
			enemyAnimation.Play(attackString);
		}
	}

	public void Death()
	{
		Vector3 ennemyPos = transform.position;
		Vector3 ninjaPos = GameObject.Find ("Ninja").transform.position;
		if (ennemyPos.x < ninjaPos.x)
		{
			transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
		}
		else
		{
			transform.rotation = Quaternion.Euler(new Vector3(0f, 270f, 0f));
		}
		enemyAnimation.Play(deathString);
	}

    public void Idle(bool queued)
    {
		float ran;
		ran = Random.value;

		// Even odds between Idle and Idle2; the queued form waits for the other clips to complete.
		if (ran < 0.5f)
		{
	        if (queued)
				enemyAnimation.CrossFadeQueued(idleString, 0, 
		                                       QueueMode.CompleteOthers);
			else
		        enemyAnimation.CrossFade(idleString);
		}
		else
		{
			if (queued)
				enemyAnimation.CrossFadeQueued(idle2String, 0, 
		                                       QueueMode.CompleteOthers);
			else
		        enemyAnimation.CrossFade(idle2String);
		}
    }
	
	public void TurnAround()
	{
		haloBehaviour.ShowLight();
        enemyAnimation.CrossFade(turnAroundString);
		// StartWalk is queued to follow the turn.
		enemyAnimation.CrossFadeQueued(walkStartString);
	}
	
	public void WalkStart()
	{
		haloBehaviour.ShowLight();
        enemyAnimation.CrossFade(walkStartString);
	}
	
	public void WalkLoop(bool queued)
	{
		haloBehaviour.ShowLight();
		if (!queued)
	        enemyAnimation.Play(walkLoopString);
		else
			enemyAnimation.CrossFadeQueued(walkLoopString);

	}
	
	public void WalkEnd()
	{
		haloBehaviour.ShowLight();
        enemyAnimation.CrossFade(walkEndString);
		enemyAnimation.CrossFadeQueued(idleString);
	}

    public bool DontMove()
    {
        if (enemyAnimation.IsPlaying(idleString) || enemyAnimation.IsPlaying(idle2String) || enemyAnimation.IsPlaying(walkStartString))
            return true;
        else
            return false;
    }
}
