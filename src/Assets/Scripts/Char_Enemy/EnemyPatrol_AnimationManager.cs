/*
 * Plays the plain patrol enemy's clips on a legacy Animation component for EnemyPatrol and
 * Enemy.Attack. Start caches each AnimationState and sets its wrap mode. Walk_Loop loops, while
 * Alert, Idle and Walk_Start play once. Death, TurnAround, Walk_End and both attacks hold their
 * last frame until another clip is played. Attack and Death first turn the enemy to face the Ninja
 * along x.
 */
using UnityEngine;

public class EnemyPatrol_AnimationManager : MonoBehaviour {
    public Animation enemyAnimation;
	
	private AnimationState alertState;
	private AnimationState deathState;
    private AnimationState idleState;
    private AnimationState turnAroundState;
	private AnimationState walkStartState;
	private AnimationState walkLoopState;
	private AnimationState walkEndState;
    private AnimationState attack2State;
    private AnimationState shortAttackState;
	
	private string alertString = "Alert";
	private string deathString = "Death";
    private string idleString = "Idle";
    private string turnAroundString = "TurnAround";
	private string walkStartString = "Walk_Start";
    private string walkLoopString = "Walk_Loop";
    private string walkEndString = "Walk_End";
    private string attack2String= "Attack2";
    private string shortAttackString = "ShortAttack";

	// Use this for initialization
	void Start () 
	{
		alertState = enemyAnimation[alertString];
		deathState = enemyAnimation[deathString];
		idleState = enemyAnimation[idleString];
		walkStartState = enemyAnimation[walkStartString];
		walkLoopState = enemyAnimation[walkLoopString];
		walkEndState = enemyAnimation[walkEndString];
		turnAroundState = enemyAnimation[turnAroundString];
		attack2State = enemyAnimation[attack2String];
        shortAttackState = enemyAnimation[shortAttackString];
		
		alertState.wrapMode = WrapMode.Once;
		deathState.wrapMode = WrapMode.ClampForever;
		idleState.wrapMode = WrapMode.Once;
		turnAroundState.wrapMode = WrapMode.ClampForever;
		walkStartState.wrapMode = WrapMode.Once;
		walkLoopState.wrapMode = WrapMode.Loop;
		walkEndState.wrapMode = WrapMode.ClampForever;
		attack2State.wrapMode = WrapMode.ClampForever;
        shortAttackState.wrapMode = WrapMode.ClampForever;
		
		// Started through the inherited animation property of this GameObject, not through
		// enemyAnimation.
		animation.Play(walkLoopString);
	}
	
	public void Alert()
	{
		// An alert never cuts into Attack2, though it can replace ShortAttack.
		if (!enemyAnimation.IsPlaying(attack2String))
			enemyAnimation.CrossFade(alertString);
	}
    public void Attack(float distanceFromPlayer, Vector3 ninjaPos)
    {
        if (ninjaPos.x < transform.position.x)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0f, 270f, 0f));
        }
        else
        {
            transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
        }

        // Close range uses ShortAttack slowed to 0.4. Farther bands use Attack2 at 3.5 below 10.5,
        // 2.4 below 12.5 and 1.8 beyond, so 11 units plays Attack2 at 2.4.
        if (distanceFromPlayer < 8.0f)
        {
            shortAttackState.speed = 0.4f;
            enemyAnimation.Play(shortAttackString);
        }
        else if (distanceFromPlayer < 10.5f)
        {
            attack2State.speed = 3.5f;
            enemyAnimation.Play(attack2String);
        }
        else if (distanceFromPlayer < 12.5f)
        {
            attack2State.speed = 2.4f;
            enemyAnimation.Play(attack2String);
        }
        else
        {
            attack2State.speed = 1.8f;
            enemyAnimation.Play(attack2String);
        }
    }

    public void Death()
    {
        Vector3 ennemyPos = transform.position;
        Vector3 ninjaPos = GameObject.Find("Ninja").transform.position;
        // Yaw 90 when the Ninja is to the right, 270 otherwise.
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

    public void Idle()
    {
        enemyAnimation.CrossFade(idleString);
    }
	
	public void TurnAround()
	{
        enemyAnimation.CrossFade(turnAroundString);
		// Walk_Start is queued to follow the turn.
		enemyAnimation.CrossFadeQueued(walkStartString);
	}
	
	public void WalkStart()
	{
        enemyAnimation.CrossFade(walkStartString);
	}
	
	public void WalkLoop()
	{
        enemyAnimation.CrossFade(walkLoopString);
	}
	
	public void WalkEnd()
	{
        enemyAnimation.CrossFade(walkEndString);
		enemyAnimation.CrossFadeQueued(idleString);
	}
}
