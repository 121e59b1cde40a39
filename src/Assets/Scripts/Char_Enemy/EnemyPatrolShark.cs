/*
 * Moves a Rigidbody enemy back and forth along a waypoint array, as the plain patrol does. It adds
 * a halo that rests and reopens during pauses and an arrival radius that changes with the waypoint
 * type, and it ignores alerts. Update times each pause with Time.time, drives
 * EnemyPatrolShark_AnimationManager and its HaloPosition, and flips moving. FixedUpdate ignores
 * moving and steers towards the current waypoint every physics step until isAlive is cleared.
 * After Enemy.Murdered clears isAlive, Update runs the same delayed or immediate death as the
 * plain patrol.
 */
using UnityEngine;

public class EnemyPatrolShark : Enemy {
	public enum StartPos
	{
		Left,
		Right
	}

	public EnemyPatrolShark_AnimationManager animation;
	/// <summary>
	/// When set, the halo also rests at end waypoints and reopens 6 s into the pause.
	/// </summary>
	public bool VulnerableAtEdges;
	public PlayerSPFXManager spfx;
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
	public bool pauseSetted;

	private bool pause2Setted;
	private bool beforeturn;
	private bool afterturn;
	private bool HaloOpened;
	private Vector3 rightRotation;
	private Vector3 leftRotation;
	private float deathTimer;
	private bool deathTimerSetted;
	private bool final_kill;
	private int nb_enemy;
	private bool walkStartOnce;
	/// <summary>
	/// Arrival radius: the middle pause writes 1 and the end pause 0.5, and each value applies to
	/// the next arrival.
	/// </summary>
	public float distanceFromCheckpt;
	private bool no_sushi;
	public StartPos startPosition;

	public GameObject NewChild;
	
	// Creating a new  child and replace with the old one.
	[ContextMenu("ReplaceChild")]
	public void ReplaceChild()
	{ 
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
		walkStartOnce = false;
		final_kill = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isAlive)
		{
			if (alert)
			{
				// Alerts are consumed without any reaction.
				alert = false;
			}
			
			if (currentWaypoint == nbWaypoints - 1)
				reachedEnd = true;
			else if (currentWaypoint == 0)
				reachedEnd = false;
			
			if (Vector3.Distance(waypoints[currentWaypoint].transform.position, transform.position) < distanceFromCheckpt)
			{
				// Setting up the time
				if (!pauseSetted)
				{
					waitInitTime = Time.time;
					pauseSetted = true;
				}
				
				if (Time.time - waitInitTime > waitTime)
				{
					moving = true;
					if (!reachedEnd)
						currentWaypoint++;
					else
						currentWaypoint--;
					pauseSetted = false;
					walkStartOnce = false;
					animation.WalkLoop(true);
				}
				else
				{
					// Middle waypoint: EndWalk blends with a random idle, and Douching rests the
					// halo 0.5 s later. At 5.3 s StartWalk plays once and a resting halo is sent
					// back to normal.
					if (currentWaypoint != 0 && currentWaypoint != nbWaypoints - 1)
					{
						distanceFromCheckpt = 1f;
						waitTime = waitTimeMiddle;
						if (!beforeturn)
						{
							animation.enemyAnimation.Blend("EndWalk", 0.1f,  1.0f);
							animation.Idle(false);
							Invoke("Douching", 0.5f);
							beforeturn = true;
						}
						if (!pause2Setted)
						{
							waitInitTime = Time.time;
							pause2Setted = true;
							// pause2Setted is never cleared, so this restamp and moving = false
							// happen only at the first pause.
							moving = false;
						}
						
						if (Time.time - waitInitTime > 5.3f && !afterturn && !walkStartOnce)
						{
							animation.enemyAnimation.CrossFade("StartWalk");
							walkStartOnce = true;
							moving = true;
							if (animation.haloBehaviour.isResting)
							{
								animation.haloBehaviour.actionOnLight = HaloPosition.SizeingLight.startBackToNormal;
							}
						}
					} else if (currentWaypoint == 0 || currentWaypoint == nbWaypoints - 1)
					{
						distanceFromCheckpt = 0.5f;
						waitTime = waitTimeEnd;
						if (!beforeturn)
						{
							if (VulnerableAtEdges)
							{
								HaloOpened = false;
                                animation.haloBehaviour.EnterRestMode(2.0f);
								animation.haloBehaviour.isResting = true;
							}
							animation.enemyAnimation.CrossFadeQueued("EndWalk", 0.75f, 
							                                         QueueMode.PlayNow);
							animation.enemyAnimation.CrossFadeQueued("TurnAround(test)", 0, 
							                                         QueueMode.CompleteOthers);
							animation.enemyAnimation.CrossFadeQueued("TurnAround", 0, 
							                                         QueueMode.CompleteOthers);
							beforeturn = true;
						}
						if (!pause2Setted)
						{
							waitInitTime = Time.time;
							pause2Setted = true;
							moving = false;
						}

						// Edge timeline: the halo rests on arrival and reopens at 6 s. At 7.9 s
						// the enemy faces its new direction and plays Walk. It leaves only after
						// waitTimeEnd.
						if (VulnerableAtEdges && !HaloOpened && Time.time - waitInitTime > 6f)
						{
							HaloOpened = true;
							animation.haloBehaviour.actionOnLight = HaloPosition.SizeingLight.startBackToNormal;
						}
						
						if (Time.time - waitInitTime > 7.9 && !afterturn)
						{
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
							animation.enemyAnimation.Play("Walk");
							moving = true;
							afterturn = true;
						}
					}
				}
			}
			else
			{
				beforeturn = false;
				afterturn = false;
				if (rigidbody.velocity != Vector3.zero)
				{
					// Walk uses WrapMode.Once, so it is queued again on each frame the body moves.
					animation.WalkLoop(true);
				}
			}
		}
		else if (!_isDead)
		{
			final_kill = UnityEngine.GameObject.Find("Ninja").GetComponent<Controller>().final_kill;
			nb_enemy = Game.NbEnemyAlive();
			
			// Final-kill timing matches the plain patrol: 0.27 s of death animation for the last
			// enemy, otherwise Death at once.
			if (final_kill && !deathTimerSetted && nb_enemy == 1)
			{
				no_sushi = true;
				animation.Death();
				deathTimer = Time.time;
				deathTimerSetted = true;
				
			}
			
			if (!final_kill || Time.time - deathTimer > 0.270)
			{
				Death();
			}
		}
	}

	void FixedUpdate ()
	{
		if (!isAlive)
		{
			rigidbody.velocity = Vector3.zero;
			return;
		}
		direction = waypoints[currentWaypoint].transform.position - transform.position;
		rigidbody.velocity = direction.normalized * speed;
		// A target almost straight ahead in x drops the x component: direction (0.05, 0, 2) at
		// speed 2 gives about (0, 0, 2).
		if (direction.x <= 0.1f && direction.x >= -0.1f)
		{
			rigidbody.velocity = new Vector3(0f, direction.normalized.y * speed, direction.normalized.z * speed);
		} 
	}

	

	public void Death()
	{
		_isDead = true;
		PlayerSPFXManager spfxManager = GameObject.Find("Ninja").GetComponent<PlayerSPFXManager>();
		if (!no_sushi)
		{
			spfxManager.SushiExplosion(transform.position, true);
		}
		HUD.SubEnemy();
		// Parked at z = 1000, then destroyed 2.5 s later only while nb_Enemy is above zero.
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

	/// <summary>
	/// Invoked 0.5 s into a middle pause to put the halo into rest mode.
	/// </summary>
	public void Douching()
	{
		animation.haloBehaviour.EnterRestMode(2.0f);
		animation.haloBehaviour.isResting = true;
	}
}
