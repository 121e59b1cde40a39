/*
 * Moves a Rigidbody enemy back and forth along a waypoint array. It pauses at each waypoint to
 * play turn animations and rotate, freezes for three seconds when alerted, and runs a delayed or
 * immediate death once killed. Update holds the state machine: it picks the current waypoint,
 * times pauses with Time.time and drives EnemyPatrol_AnimationManager. FixedUpdate only turns the
 * current waypoint into a velocity, and reads pauseSetted and moving to stop the body. Death is
 * entered from Update after Enemy.Murdered clears isAlive.
 */
using UnityEngine;

public class EnemyPatrol : Enemy {
	public enum StartPos
	{
		Left,
		Right
	}

	public EnemyPatrol_AnimationManager animation;
	public PlayerSPFXManager spfx;
	/// <summary>
	/// Visited in order, then in reverse; Awake reads index 1, so at least two entries are needed.
	/// </summary>
	public GameObject[] waypoints;
	public int currentWaypoint;
	public int nbWaypoints;
	public float waitTime;
	public float waitTimeMiddle;
	public float waitTimeEnd;
	public float waitInitTime;
	public bool reachedEnd;
	public float speed = 2f;
	public bool moving;
	public Vector3 direction;
	public bool isAlive;

	private bool pauseSetted;
	private bool pause2Setted;
	/// <summary>
	/// One-shot guards so each pause stage's animations and rotation fire once; cleared when the
	/// enemy leaves the waypoint.
	/// </summary>
	private bool beforeturn;
	private bool afterturn;
	private bool alertPauseSetted;
	private Vector3 rightRotation;
	private Vector3 leftRotation;
	private float deathTimer;
	private bool deathTimerSetted;
	private bool final_kill;
	private int nb_enemy;
	/// <summary>
	/// Set when the slow death animation plays, so Death skips the sushi explosion.
	/// </summary>
	private bool no_sushi;

	public StartPos startPosition;

	public GameObject NewChild;

	// Creating a new  child and replace with the old one.
	[ContextMenu("ReplaceChild")]
	public void ReplaceChild()
	{ 
		// Editor context-menu action: clears every child at once, then unpacks a fresh NewChild
		// instance under this transform.
		while (transform.childCount > 0)
		{
			var objToRemove = transform.GetChild(0).gameObject;
			DestroyImmediate(objToRemove); 
		} 
		
		GameObject NewObject = Instantiate(NewChild) as GameObject;
		NewObject.transform.parent = transform; 
		NewObject.transform.localPosition = Vector3.zero; 
		NewObject.transform.localScale = Vector3.one;
		NewObject.transform.localEulerAngles = Vector3.zero; 

		// Reparenting removes the child from NewObject, so index 0 keeps advancing until NewObject
		// is empty.
		while (NewObject.transform.childCount > 0)
		{
			GameObject childObject = NewObject.transform.GetChild(0).gameObject;
			childObject.transform.parent = transform;
		}
		DestroyImmediate(NewObject);
		NewChild = null;
	}

	// Use this for initialization
	void Awake () 
	{
		no_sushi = false;
		reachedEnd = false;
		waitTime = waitTimeMiddle;
		nbWaypoints = waypoints.Length; 
		currentWaypoint = 1;
		reachedEnd = false;
		direction = waypoints[currentWaypoint].transform.position - transform.position;
		pauseSetted = false;
		rightRotation = new Vector3(0f, 90f, 0f);
		leftRotation = new Vector3(0f, 270f, 0f);
		pause2Setted = false;
		beforeturn = false;
		isAlive = true;
		afterturn = false;
		moving = true;
		alertPauseSetted = false;
		final_kill = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isAlive && moving)
		{
			// An alert stops the body and hands over to the !moving branch below, which resumes
			// patrol after 3 s.
			if (alert)
			{
				rigidbody.velocity = Vector3.zero;
				moving = false;
				animation.Alert();
				spfx.EnemyAlert(transform.position);
				animation.animation.CrossFadeQueued("Idle");
				alert = false;
			}
			
			// With 3 waypoints the index runs 1, 2 (reachedEnd set, now decreasing), 1, 0
			// (cleared, now increasing), 1 and so on.
			if (currentWaypoint == nbWaypoints - 1)
				reachedEnd = true;
			else if (currentWaypoint == 0)
				reachedEnd = false;
			
			if (Vector3.Distance(waypoints[currentWaypoint].transform.position, transform.position) < 0.1f)
			{
				// Setting up the time
				if (!pauseSetted)
				{
					waitInitTime = Time.time;
					pauseSetted = true;
				}
				
				// waitTime is waitTimeMiddle or waitTimeEnd, chosen on the arrival frame by the
				// branches below.
				if (Time.time - waitInitTime > waitTime)
				{
					if (!reachedEnd)
						currentWaypoint++;
					else
						currentWaypoint--;
					pauseSetted = false;
					animation.WalkLoop();
				}
				else
				{
					// Middle waypoint: Idle and TurnAround play, at 7 s the enemy faces back the
					// way it came, and at 14 s it plays Walk_Start facing its travel direction.
					// For example, with waitTimeMiddle 15 it turns at 7 s, starts at 14 s and
					// leaves at 15 s. Below 7 neither stage shows.
					if (currentWaypoint != 0 && currentWaypoint != nbWaypoints - 1)
					{
						waitTime = waitTimeMiddle;
						if (!beforeturn)
						{
							animation.enemyAnimation.CrossFadeQueued("Idle", 0, 
							                                         QueueMode.PlayNow);
							animation.enemyAnimation.CrossFadeQueued("TurnAround", 0, 
							                                         QueueMode.CompleteOthers);
							beforeturn = true;
						}
						// pause2Setted is never cleared, so this restamp only happens at the first
						// pause; later pauses use the arrival stamp.
						if (!pause2Setted)
						{
							waitInitTime = Time.time;
							pause2Setted = true;
						}
						
						if (Time.time - waitInitTime > 7.0f)
						{
							if (!afterturn)
							{
								animation.enemyAnimation.Play("Idle", PlayMode.StopAll);
								animation.enemyAnimation.CrossFadeQueued("TurnAround", 0, 
								                                         QueueMode.CompleteOthers);
								animation.enemyAnimation.Sample();
								// Yaw 90 faces right and 270 faces left; a Left start heading to
								// higher indices looks back at 270 here.
								if (!reachedEnd)
								{
									if (startPosition == StartPos.Left)
									{
										transform.rotation = Quaternion.Euler(leftRotation);
									}
									else
									{
										transform.rotation = Quaternion.Euler(rightRotation);
									}
								}
								else
								{
									if (startPosition == StartPos.Left)
									{
										transform.rotation = Quaternion.Euler(rightRotation);
									}
									else
									{
										transform.rotation = Quaternion.Euler(leftRotation);
									}
								}
								afterturn = true;
							}
							
							if (Time.time - waitInitTime > 14f)
							{
								animation.enemyAnimation.Play("Walk_Start", PlayMode.StopAll);
								animation.enemyAnimation.Sample();
								if (!reachedEnd)
								{
									if (startPosition == StartPos.Left)
									{
										transform.rotation = Quaternion.Euler(rightRotation);
									}
									else
									{
										transform.rotation = Quaternion.Euler(leftRotation);
									}
								}
								else
								{
									if (startPosition == StartPos.Left)
									{
										transform.rotation = Quaternion.Euler(leftRotation);
									}
									else
									{
										transform.rotation = Quaternion.Euler(rightRotation);
									}
								}
							}
						}
					}
					// End waypoint: reachedEnd has already flipped, so at the last index a Left
					// start turns to 270 at 7 s.
					if (currentWaypoint == 0 || currentWaypoint == nbWaypoints - 1)
					{
						waitTime = waitTimeEnd;
						if (!beforeturn)
						{
							animation.enemyAnimation.CrossFadeQueued("Walk_End", 0, 
							                                         QueueMode.CompleteOthers);
							animation.enemyAnimation.CrossFadeQueued("Idle", 0, 
							                                         QueueMode.PlayNow);
							animation.enemyAnimation.CrossFadeQueued("TurnAround", 0, 
							                                         QueueMode.CompleteOthers);
							beforeturn = true;
						}  
						if (!pause2Setted)
						{
							waitInitTime = Time.time;
							pause2Setted = true;
						}			
						
						if (Time.time - waitInitTime > 7.0f)
						{
							
							if (!afterturn)
							{
								animation.enemyAnimation.Play("Walk_Start", PlayMode.StopAll);
								animation.enemyAnimation.Sample();
								if (reachedEnd)
								{
									if (startPosition == StartPos.Left)
									{
										transform.rotation = Quaternion.Euler(leftRotation);
									}
									else
									{
										transform.rotation = Quaternion.Euler(rightRotation);
									}
								}
								else
								{
									if (startPosition == StartPos.Left)
									{
										transform.rotation = Quaternion.Euler(rightRotation);
									}
									else
									{
										transform.rotation = Quaternion.Euler(leftRotation);
									}
								}
								afterturn = true;
							}
						}
					}
				}
			}
			else
			{
				// Clearing the guards lets the next arrival replay its animations.
				beforeturn = false;
				afterturn = false;
				if (rigidbody.velocity != Vector3.zero)
				{
					animation.WalkLoop();
				}
			}
		}
		else if (isAlive && !moving)
		{
			rigidbody.velocity = Vector3.zero;
			if (!alertPauseSetted)
			{
				waitInitTime = Time.time;
				alertPauseSetted = true;
			}
			
			// The freeze counts 3 s from the first frame in this branch.
			if (Time.time - waitInitTime > 3.0f)
			{
				moving = true;
				alertPauseSetted = false;
			}
		}
		else if (!_isDead)
		{
			final_kill = UnityEngine.GameObject.Find("Ninja").GetComponent<Controller>().final_kill;
			nb_enemy = Game.NbEnemyAlive();

			// Slow death applies only to the final kill while Game reports one enemy alive. The
			// death animation plays, and Death follows 0.27 s later without the sushi explosion.
			if (final_kill && !deathTimerSetted && nb_enemy == 1)
			{
				no_sushi = true;
				animation.Death();
				deathTimer = Time.time;
				deathTimerSetted = true;

			}

			// If final_kill is set but the count is not 1, deathTimer stays 0, so this passes once
			// Time.time exceeds 0.27.
			if (!final_kill || Time.time - deathTimer > 0.270f)
			{
				Death();
			}
		}
	}
	
	void FixedUpdate ()
	{
		if (moving)
		{
			direction = waypoints[currentWaypoint].transform.position - transform.position;
			
			if (!pauseSetted)
			{
				// Speed 2 with direction (3, 0, 4) gives velocity (1.2, 0, 1.6).
				rigidbody.velocity = direction.normalized * speed;
			}
			else
			{
				rigidbody.velocity = direction.normalized * 0f;
			}
		}
	}

	

	public void Death()
	{
		_isDead = true;
		PlayerSPFXManager spfxManager = GameObject.Find("Ninja").GetComponent<PlayerSPFXManager>();
		if (!no_sushi)
		{
			spfxManager.SushiExplosion(transform.position, false);
		}
		HUD.SubEnemy();
		// Parked at z = 1000 to leave play at once. It is destroyed 2.5 s later only while the
		// Controller's nb_Enemy is above zero.
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 1000f);
		int nb = GameObject.Find("Ninja").GetComponent<Controller>().nb_Enemy;
		if (nb > 0)
		{
			Invoke("AutoDestroy", 2.5f);
		}
	}

	private void AutoDestroy()
	{
		Destroy(gameObject);
	}
}
