/*
 * Runs one player character: drag input aims a shot, a repeated raycast resolves what that shot
 * passes through, and the character then hops along a few points to where it lands, while the
 * kill, detection and spike states run their death or finishing sequences. Update reads the mouse
 * and draws a coloured aim line from a RaycastAll preview. On release, PathRayCastManager casts
 * one ray again and again from the pivot, handling each object it hits, and fills
 * teleportCheckpoints. NinjaTeleportation then moves the transform onto each checkpoint in turn
 * and calls GetToDestination at the last one. FixedUpdate drives the rigidbody only for the
 * final-kill, detected and spiked states, and the loopStop flags make each step of those sequences
 * fire once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Controller : MonoBehaviour {
	
	/// <summary>
	/// Auto makes GetToDestination call AutoKill after each landing on a floor; MAX does not change
	/// behaviour anywhere in this class.
	/// </summary>
	public enum KillMechanic {Auto ,MAX };
	public KillMechanic killMechanic ;
    /// <summary>
    /// Minimum drag, in screen pixels, between the pivot's screen position and the finger before an
    /// aim line is drawn or a shot is cast.
    /// </summary>
    const float minDragDistance = 60f;
    /// <summary>
    /// Seconds that must build up in timeForTeleport before NinjaTeleportation moves the transform
    /// to the next checkpoint.
    /// </summary>
    const float DELAY_BEFORE_TELEPORT = 0.03f;
    /// <summary>
    /// Checkpoints per path segment; BuildTeleportCheckpoints places them at 1/5, 2/5 … 5/5 of the
    /// way to the hit point.
    /// </summary>
    const int NUMBER_CHECKPOINTS_TELEPORT = 5;
    /// <summary>
    /// Subtracted from each checkpoint's y because paths are measured from the pivot, while the
    /// checkpoints position the transform itself.
    /// </summary>
    const float PIVOT_Y_OFFSET = 0.9f;

	/// <summary>
	/// Counts landings that did not come from a bounce; GetToDestination sends it to
	/// SwfCameraManager.InGame.UpdateMoves.
	/// </summary>
	private int mMoveCount = 0;

	/// <summary>
	/// Set in Start to the most recently started instance.
	/// </summary>
	public static Controller _Instance;
	
	/*kill type*/
	[HideInInspector]
	public string last_position;
	[HideInInspector]
	public string current_position;
	[HideInInspector]
	public List<Vector3> teleportCheckpoints;
	[HideInInspector]
	public bool final_kill;
	
	/*King status*/
	public PlayerAnimationManager animations;
	public PlayerSPFXManager spfx;
	public Vector3 direction;
	/// <summary>
	/// Largest XY distance from the transform at which AutoKill kills an enemy.
	/// </summary>
	public float maxDistanceForAutoKill;
	
	/*Board status*/

	public int nb_Enemy;
	/// <summary>
	/// Distances along the preview ray of every Enemy hit this frame, used to decide whether a
	/// deadly hit ahead of them still makes the aim line red.
	/// </summary>
	private List<float> enemyPos = new List<float>();

	/// <summary>
	/// Multiplier on the remaining offset in FixedUpdate, so speed falls as the target gets near:
	/// an offset of (2,1) with a value of 10 gives a velocity of (20,10).
	/// </summary>
	public int Final_Kill_Speed;
    public float CeilingOffset = 0.53f;
	
	/// <summary>
	/// Set when a light zone catches the character, by the path cast or by OnTriggerEnter; Update
	/// then runs GotDetected in every frame.
	/// </summary>
	public bool ninjaGotDetected;
    public Enemy ninjaGotDetectedByEnemy;
	
	/// <summary>
	/// True while the second leg after a bounce runs; FixedUpdate and NinjaTeleportation then face
	/// along reflectedDirection. ResetMove clears it.
	/// </summary>
	public bool post_bouncing;
	/// <summary>
	/// Marks that AutoKill chose the target; FinalKill and GotDetected read it, and every
	/// FixedUpdate clears it at its end.
	/// </summary>
	public bool autokill;

    public bool CanKillEnemies = true;
	
	/// <summary>
	/// Aim line on this object; a second renderer on the "Game" object draws the short preview of a
	/// bounce.
	/// </summary>
	private LineRenderer _lineRenderer;
	private LineRenderer _mushroomLineRenderer;

	/// <summary>
	/// Half the side, in screen pixels, of the square around the character in which a press must
	/// start. It is also the length PathRayCastManager gives each raycast.
	/// </summary>
	const float offsetClick = 200f;
	
	/// <summary>
	/// Enemies found on the current path, killed at once through KillEnemies.
	/// </summary>
	List<GameObject> enemiesToKill;
	
	/// <summary>
	/// Speed-line effect made on the second checkpoint step and destroyed when the path ends.
	/// </summary>
	private GameObject spfx_speedLine;
	
	/// <summary>
	/// Holds the latest hit from the loop in PathRayCastManager.
	/// </summary>
	private RaycastHit rayEnemyHit;
	
	private float WIDTH_LINE_RENDERER = 3f;
	private float SIZE_MUSHROOMS_LINE = 5;

    /// <summary>
    /// Time of death, with -1 meaning not dead yet; each death path writes it only if it still
    /// holds -1, so the first cause wins.
    /// </summary>
    public float DeathTime = -1;

    /// <summary>
    /// World position reported by OpenGameOverMenu, written by whichever death sequence schedules
    /// that call.
    /// </summary>
    private Vector3 DeathCoordinate = new Vector3();

    #region Transform
    private Transform _ninja;
    /// <summary>
    /// Child named "Pivot"; aiming, ray origins and kill distances are all measured from it, not
    /// from the root transform.
    /// </summary>
    private Transform _ninjaPivot;
    #endregion

    private Enemy final_enemy;
    private Vector3 final_enemyPos;
    private Transform final_lightPos;
    private Vector3 reflectedDirection;
    private Vector3 goToCamera;
    private Vector3 goToSpike;
    private Vector3 final_spikePos;
    /// <summary>
    /// Time gathered since the last checkpoint step; compared against DELAY_BEFORE_TELEPORT.
    /// </summary>
    private float timeForTeleport;

    [ContextMenu("ReplaceChild")]
    public void ReplaceChildNinja()
    {
        // Index 0 is taken every pass because DestroyImmediate takes the child out of the
        // hierarchy at once, which also lets childCount reach zero.
        while (transform.childCount > 0)
        {
            GameObject child = transform.GetChild(0).gameObject;
            DestroyImmediate(child);
        }

        GameObject newNinja = Instantiate(NewChild) as GameObject;
        newNinja.transform.parent = transform;
        newNinja.transform.localPosition = Vector3.zero;
        newNinja.transform.localScale = Vector3.one;
        newNinja.transform.localEulerAngles = Vector3.zero;

        // Setting parent takes the child away from newNinja, so childCount drops on each pass and
        // the loop ends.
        while (newNinja.transform.childCount > 0)
        {
            GameObject nChild = newNinja.transform.GetChild(0).gameObject;
            nChild.transform.parent = transform;
        }

        DestroyImmediate(newNinja);
        NewChild = null;
    }

	/// <summary>
	/// Resets every movement and death flag and gets both line renderers ready. It needs a scene
	/// object named "Game" and a child named "Pivot".
	/// </summary>
	void Awake () {

		mMoveCount = 0;

		_ninja = transform;

		enemiesToKill = new List<GameObject>();
		
		nb_Enemy = GameObject.FindGameObjectsWithTag("Enemy").Length;
		
		// An existing LineRenderer is reused if one is found; otherwise one is added, so
		// InitLineRenderer always has a renderer to set up.
		_lineRenderer = (LineRenderer) _ninja.gameObject.GetComponent("LineRenderer");
		if(_lineRenderer == null){
			_lineRenderer = _ninja.gameObject.AddComponent<LineRenderer>();
		}
		
		_mushroomLineRenderer = (LineRenderer)GameObject.Find("Game").GetComponent("LineRenderer");
		if(_mushroomLineRenderer == null){
			_mushroomLineRenderer = GameObject.Find("Game").AddComponent<LineRenderer>();
		}
		
		InitLineRenderer(_lineRenderer);
		InitLineRenderer(_mushroomLineRenderer);

        _ninjaPivot = _ninja.FindChild("Pivot");
		
		startVector = Vector3.zero;
		endVector = Vector3.zero;
		minRange = Vector3.zero;
		maxRange = Vector3.zero;
		rayHitNormal = Vector3.zero;
		direction = Vector3.zero;
		
		cptForDebug = 0;
		timeForTeleport = 0;
		
		ninjaGotDetected = false;
        ninjaGotDetectedByEnemy = null;
		current_position = "Bottom";
		last_position = "Bottom";
		got_Kicked = false;
		got_Spiked = false;
		loopStop = false;
		loopStop2 = false;
		loopStop3 = false;
		
		moving = false;
		isEndVectorSet = false;
		isFirstClick = false;
		canMove = true;
		
		teleportOver = false;
		got_StaticLighted = false;
		
		bouncing = false;
		post_bouncing = false;
		
		onTriggerEnter = false;
		autokill = false;
		final_kill = false;
	}
	
	// Use this for initialization
	void Start () {
		_Instance = this;
		nb_Enemy = GameObject.FindGameObjectsWithTag("Enemy").Length;
		NinjaAppear();
	}
	
	bool teleportOver;
	bool onTriggerEnter;
	bool got_Kicked;
	bool got_Spiked;
	bool got_StaticLighted;
	bool got_bombed;
	
	bool loopStop;
	bool loopStop2;
	bool loopStop3;
	
	bool bouncing;
	
	bool canMove;
	int cptForDebug;
    public bool isFirstClick;
	bool isEndVectorSet;
    public bool moving;

    public BonusFireworks BonusEmiter;
    public GameObject LuckyCatPopup;

	private Vector3 startVector;
	private Vector3 endVector;
	private Vector3 minRange;
	private Vector3 maxRange;
	private Vector3 cursor;
	private Vector3 rayHitNormal;
	
	public Material LineRendererMat;
	
	//Check if the player has actually touch a point on the screen
	public bool hasMoved;
	
	//***************************************************VISUAL EFFECTS***************************************************

	void Update(){
		// A pause or win cancels any drag in progress and hides both lines, so input cannot resume
		// halfway through an aim.
		if(Game.gameIsPaused || Game.isWinner) {
			_lineRenderer.enabled = false;
			ResetMushroomLineRenderer();
			isFirstClick = false;
			moving = false;
			return;
		}

        // While standing still on a MovingObject, the stored offset keeps the character fixed
        // relative to the platform.
        if (!moving && AttachPoint != null && !bouncing)
        {
            transform.position = AttachPoint.transform.position + AttachPointOffset;
        }

		// The bounce preview is hidden in every frame and drawn again further down only if the
		// current aim still ends on a bouncing wall.
		ResetMushroomLineRenderer();
		
		if(!moving && !ninjaGotDetected && HUD.buttonEnabled && !SwfCameraManager.InGame.IsInTutorial && !SwfCameraManager.InGame.isButtonDown){
			if(Input.GetMouseButtonDown(0)){
				canMove = true;
				if(canMove){
					SetMinAndMax(Camera.main.WorldToScreenPoint(_ninja.position));	
					Camera.main.ScreenPointToRay(Input.mousePosition);
					cursor = Input.mousePosition;
					// A press counts only inside the square of offsetClick around the character's
					// screen position: with the character at (400,300), the press must lie in x
					// 200–600 and y 100–500.
					if((cursor.x >= minRange.x && cursor.y >= minRange.y
						&& cursor.x <= maxRange.x && cursor.y <= maxRange.y)){
						startVector = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
						isFirstClick = true;
					}
				}
			}
			if(Input.GetMouseButton(0) && isFirstClick){
				// The start point is taken again from the pivot every frame, so the aim runs from
				// the character to the finger, not from where the press began.
				startVector = Camera.main.WorldToScreenPoint(_ninjaPivot.position);
				endVector = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
				// Distances start at 999 or 9999, above the 50-unit preview ray, so a value left
				// unchanged means that kind of object was not hit.
				float best = 9999;
				
				Vector3 start = new Vector3(_ninjaPivot.position.x, _ninjaPivot.position.y, 0);
				Vector3 bounceHit = Vector3.zero;
				
				direction = endVector - startVector;
				direction = new Vector3(direction.x, direction.y, 0);
				
				//offset starting ray
				start -= direction.normalized * 0.5f;
				
				Vector3 cur;
				
				float enemyHitDistance = 999;
				// RaycastAll returns hits in no set order, which is why each kind of hit keeps its
				// own smallest distance below.
				RaycastHit[] hits = Physics.RaycastAll (start, direction, 50f);
				float bestLightZoneHit = 999, lanternDistance = 999, bounceHit_distance;

                bounceHit_distance = 999;
				Vector3 endMushroom = new Vector3();
				Vector3 beginMushroom = new Vector3();
				GameObject bounceObj = null;
				float wallHitDistance = 999;
                Vector3 aimLineEnd = Vector3.zero;

				enemyPos.Clear();

				if(Vector3.Distance(startVector, endVector) > minDragDistance) {
                    for (int i = 0; i < hits.Length; i++)
                    {
                        if (hits[i].collider.CompareTag("Wall"))
                        {
                            // Only the nearest wall that lies in front of the nearest bounce
                            // counts, and it ends the aim line.
                            if (hits[i].distance < wallHitDistance && hits[i].distance < bounceHit_distance)
                            {
                                wallHitDistance = hits[i].distance;
                                cur = new Vector3(hits[i].point.x, hits[i].point.y, 0);
                                aimLineEnd = cur;
                            }
                        }
                        else if (hits[i].collider.CompareTag("LightZone") && hits[i].collider.enabled)
                        {
                            GameObject enemyParent = findParentWithTag("Enemy", hits[i].collider.transform.gameObject);
                            // The sign of dir tells which side of its enemy the light zone lies
                            // on. Moving against that side (light left of enemy while moving
                            // right, or the reverse) means moving into the enemy's face, so the
                            // zone is deadly. A zone with dir or direction.x equal to zero stays
                            // harmless.
                            float dir = hits[i].collider.transform.position.x - enemyParent.transform.position.x;
                            bool good = true;
                            if ((dir < 0 && direction.x > 0) || (dir > 0 && direction.x < 0))
                            {
                                good = false;
                            }

                            // Light zones of EnemyPatrolShark enemies are deadly from any
                            // direction.
                            if (enemyParent.GetComponent<EnemyPatrolShark>() != null)
                            {
                                good = false;
                            }

                            if (!good)
                            {
                                if (hits[i].distance < bestLightZoneHit)
                                {
                                    bestLightZoneHit = hits[i].distance;
                                }
                            }
                        }
                        else if (hits[i].collider.CompareTag("Enemy"))
                        {
                            // Every enemy distance is kept, not just the nearest, for the check of
                            // whether all live enemies lie on the line.
                            enemyPos.Add(hits[i].distance);
                            if (hits[i].distance < enemyHitDistance)
                            {
                                enemyHitDistance = hits[i].distance;
                            }
                        }
                        else if (hits[i].collider.CompareTag("BouncingWall"))
                        {
                            cur = new Vector3(hits[i].point.x, hits[i].point.y, 0);
                            // The first bounce hit seen seeds bounceHit, so the later d0 <= d1
                            // test compares against a real point.
                            if(bounceHit == Vector3.zero)
                            {
                                bounceHit = cur;
                            }

                            if (hits[i].distance < wallHitDistance && hits[i].distance < bounceHit_distance)
                            {
                                bounceHit_distance = hits[i].distance;

                                float d0 = Vector3.Distance(start, cur);
                                float d1 = Vector3.Distance(start, bounceHit);

                                aimLineEnd = cur;

                                // The reflected preview is rebuilt only when this bounce point is
                                // no farther than the one stored, so it ends up drawn from the
                                // nearest bouncing wall.
                                if (d0 <= d1)
                                {
                                    bounceHit = cur;
                                    Vector3 rayReflect = Vector3.Reflect(direction, hits[i].normal).normalized;
                                    rayReflect.z = 0;
                                    beginMushroom = cur;
                                    // Preview of the bounce: a fixed 5-unit segment along the
                                    // mirrored direction, flattened to z = 0.
                                    endMushroom = cur + rayReflect * SIZE_MUSHROOMS_LINE;
                                    bounceObj = hits[i].collider.gameObject;
                                }
                            }
                        }
                        else if (hits[i].collider.CompareTag("Poteau"))
                        {
                            // Poles count like enemies here, so aiming at one turns the line
                            // green.
                            if (hits[i].distance < enemyHitDistance)
                            {
                                enemyHitDistance = hits[i].distance;
                            }
                        }
                        else if (hits[i].collider.CompareTag("SpikeWall"))
                        {
                            if (hits[i].collider.gameObject.name == "Light")
                            {
                                // For a lantern's light cone, comparing the hit distance with the
                                // distance to the lantern decides the case: if the cone is hit
                                // first it is deadly, otherwise the lantern, a target, is reached
                                // first.
                                lanternDistance = Vector3.Distance(_ninjaPivot.position, hits[i].transform.parent.FindChild("LanternAndLight").transform.position);
                                cur = new Vector3(hits[i].point.x, hits[i].point.y, 0);
                                if (Vector3.Distance(start, cur) < best)
                                {
                                    if (hits[i].distance < lanternDistance)
                                    {
                                        // we want a spike itself
                                        if (hits[i].distance < bestLightZoneHit)
                                        {
                                            bestLightZoneHit = hits[i].distance;
                                        }
                                    }
                                    else
                                    {
                                        // we want a enemy instead
                                        if (hits[i].distance < enemyHitDistance)
                                        {
                                            enemyHitDistance = hits[i].distance;
                                        }
                                    }
                                }
                            }
                            else if (hits[i].collider.gameObject.name.StartsWith("LD_Spikes") && hits[i].distance < bestLightZoneHit)
                            {
                                bestLightZoneHit = hits[i].distance;
                            }
                        }
                    }
                }

                Vector3 newEndVector = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
                Vector3 ninjaPositionScreen = Camera.main.WorldToScreenPoint(_ninjaPivot.position);
                // On a floor or ceiling the character turns to face the finger. A y angle under
                // 180 means it faces 90, so it turns to 270 when the finger is to its left, and
                // the reverse.
                if (current_position == "Bottom" || current_position == "Top")
                {
                    if (newEndVector.x < ninjaPositionScreen.x)
                    {
                        if (_ninja.rotation.eulerAngles.y < 180)
                        {
                            _ninja.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
                        }
                    }

                    if (newEndVector.x > ninjaPositionScreen.x)
                    {
                        if (_ninja.rotation.eulerAngles.y > 180)
                        {
                            _ninja.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
                        }
                    }

                    animations.PreJumpStart();
                }

				if(Vector3.Distance(startVector, endVector) > minDragDistance) {
					Color colorLineRenderer = Color.white;
					Color colorLineRenderer_b = Color.white;
					// The second colour has zero alpha, so the line fades out toward its end.
					colorLineRenderer_b.a = 0;
					
					_lineRenderer.enabled = true;
					_lineRenderer.SetPosition(0, start);
					_lineRenderer.SetPosition(1, aimLineEnd);

                    // Red when a deadly hit lies no farther than both the nearest bounce and the
                    // nearest wall.
                    bool bestLZHWithEnemyComputation = bestLightZoneHit <= bounceHit_distance && bestLightZoneHit <= wallHitDistance;

                    // When every live enemy is on the line outside bonus levels, red stays only if
                    // some enemy lies beyond the deadly hit. With enemies at 3 and 5, a light at 6
                    // and two alive, the line is not red; with one enemy at 8 it is.
                    if (bestLZHWithEnemyComputation && enemyPos.Count == Game.NbEnemyAlive() && Game.currentLevelType != Game.LevelType.Bonus)
                    {
                        bestLZHWithEnemyComputation = false;
                        for (int z = 0; z < enemyPos.Count; ++z)
                        {
                            if (enemyPos[z] > bestLightZoneHit)
                                bestLZHWithEnemyComputation = true;
                        }
                    }


					if(bestLZHWithEnemyComputation){
						colorLineRenderer = Color.red;
						colorLineRenderer_b = Color.red;
                        colorLineRenderer_b.a = 0;
					} else if(enemyHitDistance <= wallHitDistance && enemyHitDistance <= bounceHit_distance){
						colorLineRenderer = Color.green;
						colorLineRenderer_b = Color.green;
						colorLineRenderer_b.a = 0;
					} else if(bounceHit_distance <= wallHitDistance){
						colorLineRenderer = Color.yellow;
						colorLineRenderer_b = Color.yellow;
						colorLineRenderer_b.a = 0.5f;
					}
					
					_lineRenderer.SetColors(colorLineRenderer, colorLineRenderer_b);
					
					// The bounce preview also calls Accelerate on the bouncing wall in every frame
					// that this aim holds.
					if(!bestLZHWithEnemyComputation && bounceHit_distance <= wallHitDistance){
						colorLineRenderer = Color.yellow;
						colorLineRenderer_b = Color.yellow;
						colorLineRenderer_b.a = 0;

                        if (bounceObj != null)
                        {
                            bounceObj.GetComponent<BouncingWall>().Accelerate();
                        }

						_mushroomLineRenderer.enabled = true;
						_mushroomLineRenderer.SetColors(colorLineRenderer, colorLineRenderer_b);
						_mushroomLineRenderer.SetPosition(0, beginMushroom);
						_mushroomLineRenderer.SetPosition(1, endMushroom);
					}
				}
				else {
					_lineRenderer.enabled = false;
					_lineRenderer.SetPosition(0, Vector3.zero);
					_lineRenderer.SetPosition(1, Vector3.zero);
				}
			}
			
			// On release the shot uses the last pivot screen position and the release point, so
			// the same 60-pixel threshold applies inside PathRayCastManager.
			if(Input.GetMouseButtonUp(0)&& isFirstClick){
				hasMoved = true;
				endVector = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
				if (SwfCameraManager.InGame != null)
				{
					SwfCameraManager.InGame.StartTimer();
				}
				direction = endVector - startVector;
				direction = new Vector3(direction.x, direction.y, 0);
				
				PathRayCastManager(direction);
				isFirstClick = false;
				// PathRayCastManager turns the collider off; it is turned back on here only if no
				// movement started, otherwise GetToDestination does it on arrival.
				_ninja.collider.enabled = !moving;
				
				_lineRenderer.enabled = false;
				_lineRenderer.SetPosition(0, Vector3.zero);
				_lineRenderer.SetPosition(1, Vector3.zero);
				animations.prejumping = false;
			}
		}

        // Cleared every frame, so a UI press blocks aiming only for the frame it was reported.
        SwfCameraManager.InGame.isButtonDown = false;
		
		// The states are checked in order: normal movement, then the final kill, then detection,
		// which wins over spikes when both are set. The three death states also disable the HUD
		// buttons.
		if(!final_kill&&!ninjaGotDetected&&!got_Spiked){
			NinjaTeleportation();
		}else if(final_kill&&!ninjaGotDetected&&!got_Spiked){
			FinalKill();
			HUD.buttonEnabled = false;
		}else if(ninjaGotDetected){
			GotDetected();
			HUD.buttonEnabled = false;
		}else if(got_Spiked){
			GotSpiked();
			HUD.buttonEnabled = false;
		}

        // Clamps the transform to the world rectangle from Game after everything else in the frame
        // has moved it.
        Vector3 ninjaPosition = _ninja.position;
        if (ninjaPosition.x > Game.SWorldMaxX)
        {
            ninjaPosition.x = Game.SWorldMaxX;
        }

        if (ninjaPosition.x < Game.SWorldMinX)
        {
            ninjaPosition.x = Game.SWorldMinX;
        }

        if (ninjaPosition.y > Game.SWorldMaxY)
        {
            ninjaPosition.y = Game.SWorldMaxY;
        }

        if (ninjaPosition.y < Game.SWorldMinY)
        {
            ninjaPosition.y = Game.SWorldMinY;
        }

        _ninja.position = ninjaPosition;
	}

    /// <summary>
    /// Velocity is set only in the death and final-kill states. In normal movement the teleport
    /// steps place the transform directly, so isEndVectorSet holds velocity at zero.
    /// </summary>
    void FixedUpdate()
    {
        if (final_kill && !ninjaGotDetected && !got_Spiked)
        {
            // Aims at the enemy head position stored by ExecuteKill or AutoKill; the speed scales
            // with the distance left.
            Vector3 goToEnemy = final_enemyPos - _ninjaPivot.position;

            Vector3 ninjaEuler = _ninja.rotation.eulerAngles;
            // An auto kill faces the enemy's side. Otherwise the character faces along the aim, or
            // along the reflected direction after a bounce, keeping its x and z angles.
            if (autokill)
            {
                if (final_enemyPos.x < _ninjaPivot.position.x)
                {
                    _ninja.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
                }
                else
                {
                    _ninja.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
                }
            }
            else if (!post_bouncing)
            {
                if (direction.x < 0)
                {
                    _ninja.rotation = Quaternion.Euler(new Vector3(ninjaEuler.x, 270, ninjaEuler.z));
                }
                else
                {
                    _ninja.rotation = Quaternion.Euler(new Vector3(ninjaEuler.x, 90, ninjaEuler.z));
                }
            }
            else if (post_bouncing)
            {
                if (reflectedDirection.x < 0)
                {
                    _ninja.rotation = Quaternion.Euler(new Vector3(ninjaEuler.x, 270, ninjaEuler.z));
                }
                else
                {
                    _ninja.rotation = Quaternion.Euler(new Vector3(ninjaEuler.x, 90, ninjaEuler.z));
                }
            }

            rigidbody.velocity = new Vector3(goToEnemy.x, goToEnemy.y, 0) * Final_Kill_Speed;
        }
        else if (ninjaGotDetected)
        {
            if (!got_Kicked)
            {
                // Before the kick, the character is pulled toward final_lightPos and turned slowly
                // toward a pose that depends on floor or ceiling. The camera vector is refreshed
                // every step, so the kick starts from the latest value.
                Vector3 goToDirection = final_lightPos.position - (rigidbody.transform.position);
                float step = 0.02f;
                Quaternion goToEuler;
                if (current_position == "Top")
                {
                    goToEuler = Quaternion.Euler(-100f, -180f, 147f);
                    step = 0.02f;
                }
                else
                {
                    goToEuler = Quaternion.Euler(322, -330, 330);
                    step = 0.01f;
                }

                rigidbody.velocity = new Vector3(goToDirection.x, goToDirection.y, 0) * Final_Kill_Speed;
                transform.rotation = Quaternion.Slerp(transform.rotation, goToEuler, step);
                goToCamera = Camera.main.transform.position - rigidbody.transform.position;
                goToCamera = new Vector3(goToCamera.x, goToCamera.y + 4.5f, goToCamera.z);
            }
            else
            {
                float step = 0.2f;
                Quaternion goToQuat = Quaternion.Euler(245, 190, -165);
                // After the kick it flies along the stored camera vector at half speed, and the y
                // part drops by 0.3 every physics step, so the path curves down.
                rigidbody.velocity = new Vector3(goToCamera.x, goToCamera.y, goToCamera.z) * 0.5f * Final_Kill_Speed;
                transform.rotation = Quaternion.Slerp(transform.rotation, goToQuat, step);
                goToCamera = new Vector3(goToCamera.x, goToCamera.y - 0.3f, goToCamera.z);
            }
        }
        else if (got_Spiked)
        {
            // The direction to the spike is taken once, on the first step, through loopStop2, and
            // kept for the rest of the sequence.
            if (!loopStop2)
            {
                goToSpike = final_spikePos - _ninjaPivot.position;
                loopStop2 = true;
            }

            if (!got_Kicked)
            {
                rigidbody.velocity = new Vector3(goToSpike.x, goToSpike.y, 0) * Final_Kill_Speed;
                //ninja move
            }
            else
            {
                //spike move
                Vector3 goToDirection = new Vector3(goToSpike.x, goToSpike.y, goToSpike.z);
                float step;
                Quaternion goToEuler;
                if (current_position == "Top")
                {
                    goToEuler = Quaternion.Euler(-100f, -180f, 147f);
                    step = 0.02f;
                }
                else
                {
                    goToEuler = Quaternion.Euler(322, 280, 225);
                    step = 0.01f;
                }

                // After the kick the full stored vector is used, z included, so the body keeps
                // moving in depth as well while it turns toward the death pose.
                rigidbody.velocity = new Vector3(goToDirection.x, goToDirection.y, goToDirection.z) * Final_Kill_Speed;
                transform.rotation = Quaternion.Slerp(transform.rotation, goToEuler, step);
            }
        }
        else if (isEndVectorSet)
        {
            animations.JumpMid();
            rigidbody.velocity = Vector3.zero;
        }

        autokill = false;
    }

    /// <summary>
    /// Catches contact that the path cast did not foresee. A light zone starts detection at the
    /// character's own pivot; a SpikeWall kills straight away through GotStaticLighted.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("LightZone"))
        {
            // Clearing the checkpoints stops the teleport steps, so the character stays where the
            // trigger fired.
            teleportCheckpoints.Clear();
            goToCamera = Camera.main.transform.position - rigidbody.transform.position;
            goToCamera = new Vector3(goToCamera.x, goToCamera.y + 10, goToCamera.z);
            GameObject enemyParent = findParentWithTag("Enemy", other.gameObject);
            final_lightPos = _ninjaPivot;
            GameObject.Find("Camera").GetComponent<CameraTravel>().Activate(final_lightPos.position, 0.2f, current_position, -8);
            onTriggerEnter = true;
            ninjaGotDetected = true;
            // ninjaGotDetectedByEnemy comes from the nearest Enemy-tagged ancestor of the zone,
            // which GotDetected later uses for distances and the attack.
            ninjaGotDetectedByEnemy = enemyParent.GetComponent<Enemy>();
            Game.isAlive = false;

            HUD.buttonEnabled = false;

            if (DeathTime == -1)
            {
                DeathTime = Time.time;
            }
        }
        else if (other.CompareTag("SpikeWall"))
        {
            SpikeTrapTrigger eChild = other.GetComponent<SpikeTrapTrigger>();
            GotStaticLighted(_ninja.transform);
            // Without a SpikeTrapTrigger, a LightManager on the parent, if any, has its rotation
            // stopped so the light stays on the body; with one, the trap is marked as having
            // killed.
            if (eChild == null)
            {
                if (other.transform.parent != null)
                {
                    LightManager eManager = other.transform.parent.GetComponent<LightManager>();
                    if (eManager != null)
                    {
                        eManager.rotateSpeed = 0;
                    }
                }
            }
            else
            {
                eChild.HasKilled = true;
            }

            HUD.buttonEnabled = false;
			
			Game.isAlive = false;

            if (DeathTime == -1)
            {
                DeathTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Called on the last checkpoint with the hit surface's normal. It ends the move and sorts the
    /// surface by a 0.8 threshold on the normal: y ≥ 0.8 is floor, y ≤ -0.8 is ceiling, x ≥ 0.8 is
    /// a wall on the left, x ≤ -0.8 a wall on the right.
    /// </summary>
    public void GetToDestination(Vector3 normal)
    {
        _ninja.collider.enabled = true;
        ResetMove();
        Vector3 ninjaEuler = _ninja.rotation.eulerAngles;
        // last_position is always updated, but a slanted normal that meets no threshold leaves
        // current_position unchanged.
        last_position = current_position;

        if (normal.y >= 0.8f)
        {
            current_position = "Bottom";
            _ninja.rotation = Quaternion.Euler(new Vector3(0, ninjaEuler.y, 0));
            // The floor landing sets the character upright and raises it one unit, and with the
            // Auto mechanic it then kills any enemy within reach.
            _ninja.position = new Vector3(_ninja.position.x, _ninja.position.y + 1, _ninja.position.z);
            animations.JumpEnd(last_position, current_position);
            if (killMechanic == KillMechanic.Auto)
            {
                AutoKill();
            }
        }
        else if (normal.y <= -0.8f)
        {
            current_position = "Top";
            _ninja.position = new Vector3(_ninja.position.x, _ninja.position.y - CeilingOffset, _ninja.position.z);
            animations.JumpEnd(last_position, current_position);
            spfx.FallingLeaves(_ninja.position);
        }
        else if (normal.x >= 0.8f)
        {
            current_position = "Left";
            _ninja.position = new Vector3(_ninja.position.x + 0.55f, _ninja.position.y, _ninja.position.z);
            animations.JumpEnd(last_position, current_position);
        }
        else if (normal.x <= -0.8f)
        {
            current_position = "Right";
            _ninja.position = new Vector3(_ninja.position.x - 0.8f, _ninja.position.y, _ninja.position.z);
            animations.JumpEnd(last_position, current_position);
        }

		// Landings at the end of a bounce's first leg are not counted as moves.
		if (!bouncing)
		{
			mMoveCount++;
			if (SwfCameraManager.InGame != null)
			{
				SwfCameraManager.InGame.UpdateMoves(mMoveCount);
			}
		}
		
        // A bounce turns the character along the reflection and casts the second leg at once with
        // the bypass flag, so the drag-length check does not apply to it.
        if (bouncing)
        {
            if (reflectedDirection.x > 0)
            {
                _ninja.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            }
            else
            {
                _ninja.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
            }

            bouncing = false;
            post_bouncing = true;
            _ninja.collider.enabled = false;
            PathRayCastManager(reflectedDirection, true);
        }
        else
        {
			if (!final_kill)
			{
				spfx.Land(current_position);
				
				AudioSource audioSource = AudioManager.GetSource("Hit");
				if (audioSource != null && Game.AudioEnabled)
				{
					// The integer Range returns 0–99, so the landing sound pitch lies between 1.0
					// and 1.099.
					float pitch = UnityEngine.Random.Range(0, 100);
					pitch /= 1000;
					audioSource.pitch = 1 + pitch;
					audioSource.Play();
				}
			}
        }

        // The offset from the platform is stored on arrival, so Update keeps the character in the
        // same spot on it from then on.
        if (AttachPoint != null)
        {
            AttachPointOffset = _ninja.position - AttachPoint.transform.position;
        }
    }

    /// <summary>
    /// Called every frame in the normal state. It moves the transform one checkpoint each time
    /// DELAY_BEFORE_TELEPORT has passed, and adds effects at set points in the queue.
    /// </summary>
    public void NinjaTeleportation(){
		if(teleportOver){
			Destroy(spfx_speedLine.gameObject);
            return;
		}
        if (moving)
        {
			
			if(timeForTeleport > DELAY_BEFORE_TELEPORT){
				// The step index sent to JumpStart is 5 minus the points left, so it counts 0,1,2…
				// along a full segment.
				spfx.JumpStart(NUMBER_CHECKPOINTS_TELEPORT - teleportCheckpoints.Count, 1f);
                if (teleportCheckpoints.Count == 0)
                {
                    return;
                }
				_ninja.position = new Vector3(teleportCheckpoints[0].x, teleportCheckpoints[0].y, teleportCheckpoints[0].z);
				
				if(spfx_speedLine){
					if(direction.x < 0){
                        spfx_speedLine.transform.position = new Vector3(_ninjaPivot.position.x, _ninjaPivot.position.y + 0.6f, _ninjaPivot.position.z);
					}else{
                        spfx_speedLine.transform.position = new Vector3(_ninjaPivot.position.x, _ninjaPivot.position.y - 0.4f, _ninjaPivot.position.z);
					}
				}
				
                // One point left means this step reached the end. A moving platform replaces the
                // position with its stored hit offset, one unit lower, before the landing logic
                // runs.
                if (teleportCheckpoints.Count == 1)
                {
                    if(AttachPoint != null)
                    {
                        Vector3 finalPosition = AttachPointObjectOffset + AttachPoint.transform.position;
                        finalPosition.y--;
                        _ninja.position = finalPosition;
                    }

                    GetToDestination(rayHitNormal); 
                    
					Destroy(spfx_speedLine.gameObject);
                }

				// During a detection the path stops with two points left, so the character halts
				// at 4/5 of the way to the light zone.
				if(ninjaGotDetected && teleportCheckpoints.Count == 2){ //light detection case
					teleportOver = true;
				}
                else if (teleportCheckpoints.Count == 4)
                {
                    if (post_bouncing)
                    {
                        direction = reflectedDirection;
                    }
                    float ang;
                    if (direction.x < 0)
                    {
                        ang = Vector2.Angle(-1 * Vector2.right, new Vector2(direction.x, direction.y));
                        if (direction.y > 0)
						{
							ang = 360 - ang;
						}
						
                        spfx_speedLine = Instantiate(SpeedlinesMirror) as GameObject;
						
                        spfx_speedLine.SetActive(true);

                        spfx_speedLine.transform.position = new Vector3(_ninjaPivot.position.x, _ninjaPivot.position.y + 0.6f, _ninjaPivot.position.z);
                        spfx_speedLine.transform.rotation = Quaternion.Euler(90 + ang, -90, 0);
                    }
                    else
                    {
                        ang = Vector2.Angle(Vector2.right, new Vector2(direction.x, direction.y));
						if (direction.y > 0)
						{
							ang = 360 - ang;
						}
						spfx_speedLine = Instantiate(Speedlines) as GameObject;
                        spfx_speedLine.SetActive(true);

                        spfx_speedLine.transform.position = new Vector3(_ninjaPivot.position.x, _ninjaPivot.position.y - 0.4f, _ninjaPivot.position.z);
                        spfx_speedLine.transform.rotation = Quaternion.Euler(ang, 90, 0);
                    }
                }
				
                // GetToDestination may have emptied the list through ResetMove, so the removal
                // needs this check.
                if (teleportCheckpoints.Count > 0)
                {
				    teleportCheckpoints.RemoveAt(0);
                }

                timeForTeleport = 0;
			}
			timeForTeleport += Time.deltaTime;
		}
	}

	/// <summary>
	/// Moves every Enemy-tagged object to the named layer; ResetMove uses it to undo the "Ignore
	/// Raycast" layer that kills set.
	/// </summary>
	public void SetEnemiesLayer(string layer){
		GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
		for(int i=0; i<enemies.Length; ++i){
			enemies[i].layer = LayerMask.NameToLayer (layer);
		}
	}
	
	/// <summary>
	/// Only transforms named with the "Enemy" prefix are handled; the first object tagged LightZone
	/// found depth-first, the enemy itself included, is moved to the layer.
	/// </summary>
	public void SetLightZoneLayer(Transform enemy, string layer){
		if(enemy.name.StartsWith ("Enemy")){
			Transform lights = findChildWithTag("LightZone", enemy);
			lights.gameObject.layer = LayerMask.NameToLayer (layer);
		}
	}

	//UTILS RANGES HERE	
	public void BuildTeleportCheckpoints(Vector3 start, Vector3 end){
		for(int i=1; i<=NUMBER_CHECKPOINTS_TELEPORT; ++i){
			teleportCheckpoints.Add(new Vector3(start.x+((end.x-start.x)/(NUMBER_CHECKPOINTS_TELEPORT/(float)i)), start.y+((end.y-start.y)/(NUMBER_CHECKPOINTS_TELEPORT/(float)i)), _ninja.position.z));
            teleportCheckpoints[teleportCheckpoints.Count - 1] = new Vector3(teleportCheckpoints[teleportCheckpoints.Count - 1].x, teleportCheckpoints[teleportCheckpoints.Count - 1].y - PIVOT_Y_OFFSET, teleportCheckpoints[teleportCheckpoints.Count - 1].z);
		}
	}
	
	public void KillEnemies(){
        // In the menu scene the queued enemies are neither killed nor cleared.
        if (Game.IsMenu())
        {
            return;
        }

		foreach(GameObject e in enemiesToKill){
			ExecuteKill(e);
		}
		enemiesToKill.Clear();
	}

    public void ResetMove()
    {
        teleportCheckpoints.Clear();
        rigidbody.velocity = Vector3.zero;
        isEndVectorSet = false;
        moving = false;
        direction = Vector3.zero;
        
        startVector = Vector3.zero;
        endVector = Vector3.zero;

        SetEnemiesLayer("Enemy");

        post_bouncing = false;
    }

    /// <summary>
    /// Builds the square of offsetClick on each side of a screen point, which Update uses to test
    /// where a press began.
    /// </summary>
    private void SetMinAndMax(Vector3 _pos)
    {
        minRange.x = _pos.x - offsetClick;
        minRange.y = _pos.y - offsetClick;
        maxRange.x = _pos.x + offsetClick;
        maxRange.y = _pos.y + offsetClick;
    }

    /*** KILL METHODS ***/

    public void AutoKill()
    {
        if (!CanKillEnemies)
        {
            return;
        }

        if (Game.IsMenu())
		{
			return;
		}
		
        Vector3 _ninjaPos = new Vector3(_ninja.position.x, _ninja.position.y, 0);
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemies.Length; i++)
        {
            Vector3 _enemyPos = new Vector3(enemies[i].transform.position.x, enemies[i].transform.position.y, 0);
            float distance = Vector3.Distance(_ninjaPos, _enemyPos);
            if (distance <= maxDistanceForAutoKill)
            {
                if (enemies[i].transform.position.z <= 100)
                {
                    // With only one enemy left, the character's side and the x of
                    // playerController.direction are set toward that enemy, so the finishing jump
                    // faces it.
                    if (Game.NbEnemyAlive() == 1)
                    {
                        if (enemies[i].transform.position.x < _ninja.position.x)
                        {
                            current_position = "Right";
                            GetComponent<PlayerAnimationManager>().playerController.direction.x = -1;
                        }
                        else
                        {
                            current_position = "Left";
                            GetComponent<PlayerAnimationManager>().playerController.direction.x = 1;
                        }
                    }
                    // The target is taken only if no final kill is running; ExecuteKill afterwards
                    // replaces final_enemyPos with the head position anyway.
                    if (!final_kill)
                    {
                        autokill = true;
                        final_enemyPos = enemies[i].transform.position;
                        final_enemy = enemies[i].GetComponent<Enemy>();
                    }
                    ExecuteKill(enemies[i]);
                }
            }
        }
    }

	
	/// <summary>
	/// Resolves a shot by raycasting from the same pivot point again and again. Each hit is either
	/// an end (wall, bounce, deadly zone, spike, bomb) or is taken off the raycast layers or
	/// disabled so the next cast goes past it.
	/// </summary>
	private void PathRayCastManager(Vector3 myDirection, bool byPassCondition = false){
		// myDirection is a screen-space difference on a normal release, so the 60-pixel threshold
		// applies; a bounce or the bypass flag skips it.
		if(myDirection.magnitude > minDragDistance || bouncing || byPassCondition) {

            // A zero vector is replaced with right, so Normalize always has a direction to work
            // with.
            if (myDirection == Vector3.zero)
            {
                myDirection = Vector3.right;
            }
			myDirection.Normalize();
			
			List<Collider> colliders = new List<Collider>();
			
			_ninja.collider.enabled = false;
			bool stop = false;
			bool stopMushroom = false;
			cptForDebug = 0;
			float lanternDistance = 0;
            // The origin is fixed for the whole loop; every cast starts from the pivot with z
            // flattened to 0.
            Vector3 _Ninja4Ray = new Vector3(_ninjaPivot.position.x, _ninjaPivot.position.y, 0);
			
            while (!stop){
                if (Physics.Raycast(_Ninja4Ray, myDirection, out rayEnemyHit, offsetClick))
                {
                    // moving is set only when something is hit; if the first cast hits nothing,
                    // the loop stops and the character does not move.
                    moving = true;
                    isEndVectorSet = true;
                    isFirstClick = false;
                    
                    if (CanKillEnemies && rayEnemyHit.collider.CompareTag("Enemy"))
                    {
                        // the ennemy is killed
                        Transform eToKill = rayEnemyHit.transform;
                        // Moving the enemy and its light zone to "Ignore Raycast" lets the next
                        // cast pass through them; ResetMove sets enemies back later.
                        eToKill.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                        SetLightZoneLayer(eToKill, "Ignore Raycast");
                        enemiesToKill.Add(eToKill.gameObject);

                        if(enemiesToKill.Count > 0){
                            KillEnemies();
                        }

                        // If this kill set off the final kill, the path stops at the enemy and
                        // FixedUpdate flies the character there.
                        if (final_kill)
                        {
                            stop = true;
                        }
                    } else if (rayEnemyHit.collider.CompareTag("Wall")) {
                        // the ray stop on a wall
                        rayHitNormal = rayEnemyHit.normal;
                        BuildTeleportCheckpoints(_Ninja4Ray, rayEnemyHit.point);

                        MovingObject ehMo = rayEnemyHit.collider.GetComponent<MovingObject>();
                        // The wall itself or its parent may carry the MovingObject; either one
                        // becomes the platform the character stays attached to.
                        if (ehMo == null && rayEnemyHit.collider.transform.parent != null)
                        {
                            ehMo = rayEnemyHit.collider.transform.parent.GetComponent<MovingObject>();
                        }
                        AttachPoint = ehMo;

                        if(AttachPoint != null)
                        {
                            // The hit point relative to the platform, used in NinjaTeleportation
                            // to place the character on the moving platform at arrival.
                            AttachPointObjectOffset = rayEnemyHit.point - AttachPoint.transform.position;
                        }
                        else
                        {
                            AttachPointObjectOffset = rayEnemyHit.point - rayEnemyHit.collider.gameObject.transform.position;
                        }
                        AttachPointOffset = Vector3.zero;

                        SpikeTrapWall eSTW = rayEnemyHit.collider.GetComponent<SpikeTrapWall>();
                        if (eSTW != null)
                        {
                            eSTW.ActivateTrap();
                        }
                        stop = true;
                    }
                    else if (rayEnemyHit.collider.CompareTag("LightZone"))
                    {
                        // the ray is going through a lightZone ( = the enemy killing zone)
                        GameObject enemyParent = findParentWithTag("Enemy", rayEnemyHit.collider.transform.gameObject);

                        float dir = rayEnemyHit.collider.transform.position.x - enemyParent.transform.position.x;
                        bool good = true;
                        // Same facing test as the aim preview: moving into the side where the
                        // light lies, or any shark zone, means detection.
                        if ((dir < 0 && myDirection.x > 0) || (dir > 0 && myDirection.x < 0))
                        {
                            good = false;
                        }
                        EnemyPatrolShark eShark = enemyParent.GetComponent<EnemyPatrolShark>();
                        if (eShark != null)
                        {
                            good = false;
                        }

                        if (!good)
                        {
                            ninjaGotDetected = true;
                            ninjaGotDetectedByEnemy = enemyParent.GetComponent<Enemy>();
                            stop = true;
                            HUD.buttonEnabled = false;
                            final_lightPos = rayEnemyHit.transform;

                            // A deadly zone sets checkpoints up to the hit point, and
                            // NinjaTeleportation stops them early because ninjaGotDetected is set.
                            BuildTeleportCheckpoints(_Ninja4Ray, rayEnemyHit.point);
                        }
                        else
                        {
                            colliders.Add(rayEnemyHit.collider);
                            // Harmless zones are disabled only for this loop and turned back on
                            // after it, so they still block later casts.
                            rayEnemyHit.collider.enabled = false;
                        }
                    }
					else if (rayEnemyHit.collider.CompareTag("LightZoneAlert"))
                    {
                        // the ray is going through a lightZone ( = the enemy killing zone)
                        Transform lzTransform = rayEnemyHit.collider.transform;
                        // Alert zones are set to ignore raycasts so the cast moves past them, and
                        // they are put back on the "LightZone" layer after the loop.
                        lzTransform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                        GameObject enemyParent = findParentWithTag("Enemy", lzTransform.gameObject);
                        enemyParent.GetComponent<Enemy>().alert = true;
                    }
                    else if (rayEnemyHit.collider.CompareTag("BouncingWall"))
                    {
                        // the ray reach a bouncing wall
                        bouncing = true;

                        AttachPoint = null;
                        rayHitNormal = rayEnemyHit.normal;
                        BuildTeleportCheckpoints(_Ninja4Ray, rayEnemyHit.point);
                        stop = true;
                        
                        // The reflected direction is saved so GetToDestination can cast the second
                        // leg when the first one lands.
                        reflectedDirection = Vector3.Reflect(myDirection, rayHitNormal);

                        rayEnemyHit.collider.gameObject.GetComponent<BouncingWall>().Animate();
                    }
                    else if (rayEnemyHit.collider.CompareTag("Poteau"))
                    {
                        //cutting rope
                        stopMushroom = true;
                        SwfCameraManager.Instance.PlaySound("Game_CutBamboo");

                        Transform poteau, lantern;
                        // Cutting the pole and hitting the lantern both drop the lantern: its
                        // rigidbody is freed with gravity, its collider becomes a trigger, its
                        // light is removed and the pole is moved to z -100 out of the way.
                        if (rayEnemyHit.collider.transform.name == "Poteau")
                        {
                            poteau = rayEnemyHit.transform;
                            poteau.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

                            lantern = rayEnemyHit.collider.transform.parent.FindChild("LanternAndLight").FindChild("LanternAndLight");
                            lantern.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

                            MovingObject mObj = rayEnemyHit.collider.transform.parent.GetComponent<MovingObject>();
                            if (mObj != null)
                            {
                                mObj.enabled = false;
                            }

                            LightManager lightObj = rayEnemyHit.collider.transform.parent.FindChild("LanternAndLight").GetComponent<LightManager>();
                            if (lightObj != null)
                            {
                                rayEnemyHit.collider.transform.parent.FindChild("LanternAndLight").GetComponent<LightManager>().rotateSpeed = 0;
                            }

                            rayEnemyHit.collider.transform.parent.FindChild("LanternAndLight").FindChild("LanternAndLight").rigidbody.constraints = RigidbodyConstraints.None;
                            rayEnemyHit.collider.transform.parent.FindChild("LanternAndLight").FindChild("LanternAndLight").rigidbody.useGravity = true;

                            Transform discoverLite = rayEnemyHit.collider.transform.parent.FindChild("LanternAndLight").FindChild("Light");
                            if (discoverLite != null)
                            {
                                // The first light child is destroyed at once, so the second Find
                                // can return another child named "Light", which is then destroyed
                                // at the end of the frame.
                                DestroyImmediate(discoverLite.gameObject);
                            }
                            discoverLite = rayEnemyHit.collider.transform.parent.FindChild("LanternAndLight").FindChild("Light");
                            if (discoverLite != null)
                            {
                                Destroy(discoverLite.gameObject);
                            }

                            rayEnemyHit.collider.transform.position = new Vector3(0, 0, -100);
                            rayEnemyHit.collider.transform.parent.FindChild("LanternAndLight").FindChild("LanternAndLight").collider.isTrigger = true;
                        }
                        else if(rayEnemyHit.collider.transform.name == "LanternAndLight")
                        {
                            lantern = rayEnemyHit.collider.transform;
                            lantern.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

                            poteau = rayEnemyHit.transform.parent.parent.FindChild("Poteau");
                            poteau.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

                            LightManager lightObj = rayEnemyHit.collider.transform.parent.GetComponent<LightManager>();
                            if (lightObj != null)
                            {
                                rayEnemyHit.collider.transform.parent.GetComponent<LightManager>().rotateSpeed = 0;
                                rayEnemyHit.collider.transform.parent.GetComponent<LightManager>().movingSpeed = 0;
                                Destroy(rayEnemyHit.collider.transform.parent.GetComponent<LightManager>());
                            }

                            rayEnemyHit.collider.rigidbody.constraints = RigidbodyConstraints.None;
                            rayEnemyHit.collider.rigidbody.useGravity = true;

                            rayEnemyHit.collider.isTrigger = true;

                            rayEnemyHit.collider.transform.parent.parent.FindChild("Poteau").transform.position = new Vector3(0, 0, -100);
                            Destroy(rayEnemyHit.collider.transform.parent.FindChild("Light").gameObject);
                        }
                    }
                    else if (rayEnemyHit.collider.CompareTag("CollectableItem"))
                    {
                        // Collect orphans
                        rayEnemyHit.collider.enabled = false;
                        CollectableItem eItem = rayEnemyHit.collider.gameObject.GetComponent<CollectableItem>();
                        if (eItem != null)
                        {
                            // The hit's screen position is divided by the SWF scale and y is
                            // flipped, giving the top-left-based coordinates AddPicked takes.
                            Vector3 pos = Camera.main.WorldToScreenPoint(rayEnemyHit.transform.position);
                            pos.x = pos.x / MovieClipUtils.SCALE_Y;
                            pos.y = pos.y / MovieClipUtils.SCALE_Y;
                            pos.y = MovieClipUtils.ScreenHeightScaled - pos.y;
                            if (SwfCameraManager.InGame != null)
                            {
                                SwfCameraManager.InGame.AddPicked(eItem.Type, pos);
                            }

                            if (eItem.Type == CollectableItem.OrphanType.Gold)
                            {
                                SwfCameraManager.Instance.PlaySound("Game_RescueOrphanGold");
                            }
                            else if (eItem.Type == CollectableItem.OrphanType.Silver || eItem.Type == CollectableItem.OrphanType.Bronze)
                            {
                                SwfCameraManager.Instance.PlaySound("Game_RescueOrphanBronzeSilver");
                            }

                            if (BonusEmiter)
                            {
                                BonusEmiter.PushEmission(rayEnemyHit.collider.transform.position, 60);
                            }
                            DestroyImmediate(rayEnemyHit.collider.gameObject);
                        }
                    }
                    else if (rayEnemyHit.collider.CompareTag("BonusItem"))
                    {
                        // Collect bonus items
                        rayEnemyHit.collider.enabled = false;
                        BonusItem eItem = rayEnemyHit.collider.GetComponent<BonusItem>();
                        // A negative bonus item counts as a bomb: its rigidbody is removed and the
                        // spiked death runs to the hit point, with got_bombed choosing the bomb
                        // sound.
                        if (eItem.IsNegative)
                        {
                            DestroyImmediate(rayEnemyHit.collider.rigidbody);
                            final_spikePos = rayEnemyHit.point;
                            got_Spiked = true;
                            BonusItem.StopMovement = true;
                            GameObject.Find("Camera").GetComponent<CameraTravel>().Bombed();

                            stop = true;
                            got_bombed = true;
                        }
                        else
                        {
                            if (SwfCameraManager.InGame != null)
                            {
                                SwfCameraManager.InGame.AddBonusPicked();
                            }

                            GameFX.InstanciateBreadSlices(rayEnemyHit.collider.transform);

                            SwfCameraManager.Instance.PlaySound("Bonus_CutBread");

                            if (BonusEmiter)
                            {
                                BonusEmiter.PushEmission(rayEnemyHit.collider.transform.position, 60);
                            }
                            DestroyImmediate(rayEnemyHit.collider.gameObject);
                        }
                    }
                    else if (rayEnemyHit.collider.CompareTag("SpikeWall"))
                    {
                        if (rayEnemyHit.transform.name == "Light")
                        {
                            lanternDistance = Vector3.Distance(_ninjaPivot.position, rayEnemyHit.transform.parent.FindChild("LanternAndLight").transform.position);
                            // The light is deadly if it is hit before the lantern or if nothing
                            // was cut this cast; otherwise the cast ignores it and goes on.
                            if (rayEnemyHit.distance < lanternDistance || !stopMushroom)
                            {
                                rayEnemyHit.transform.parent.GetComponent<LightManager>().rotateSpeed = 0;
                                rayEnemyHit.transform.parent.GetComponent<LightManager>().movingSpeed = 0;
                                final_spikePos = rayEnemyHit.point;
                                got_StaticLighted = true;
                                got_Spiked = true;
                                stop = true;
                                HUD.buttonEnabled = false;
                            }
                            else
                            {
                                Transform lightZone = rayEnemyHit.transform;
                                lightZone.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                                // The object passed here is named "Light", so this call does not
                                // match the "Enemy" prefix and changes nothing.
                                SetLightZoneLayer(lightZone, "Ignore Raycast");
                            }
                        }
                        else if (rayEnemyHit.transform.name.StartsWith("Trap"))
                        {
                            final_spikePos = rayEnemyHit.point;
							got_Spiked = true;
							stop = true;
							
							SpikeTrapTrigger child = rayEnemyHit.transform.GetComponent<SpikeTrapTrigger>();
                            if (child != null)
                            {
                                child.HasKilled = true;
                            }
                        }
                        else if (rayEnemyHit.transform.name.StartsWith("LD_Spikes"))
                        {
                            final_spikePos = rayEnemyHit.point;
                            got_Spiked = true;
                            stop = true;
                        }
                    }
                }
                else
                {
                    stop = true;
                }

                cptForDebug++;

                // A sound plays on every pass of the loop: the slow-motion cue once a death or
                // final-kill state is set, otherwise the jump sound at a pitch between 1.0 and
                // 1.199.
                if (final_kill || ninjaGotDetected || got_Spiked)
                {
                    AudioManager.PlaySound("Jump_Slow_Motion");
                }
                else
                {
                    AudioSource audioSource = AudioManager.GetSource("Jump");
                    if (audioSource != null && Game.AudioEnabled)
                    {
                        float pitch = UnityEngine.Random.Range(0, 200);
                        pitch /= 1000;
                        audioSource.pitch = 1 + pitch;
                        audioSource.Play();
                    }
                }

                // After more than 200 passes the level is flagged for reset, time is frozen and
                // the loop is left.
                if (cptForDebug > 200)
                {
                    LevelStarter.ResetLevel = true;
                    cptForDebug = 0;
                    Time.timeScale = 0;
                    break;
                }
			}
			//set collider trigger that have not been touched *after* contact *before* detection
			while(colliders.Count > 0){				
				Collider tmpCollider = colliders[colliders.Count - 1];
				colliders.RemoveAt(colliders.Count - 1);
				tmpCollider.enabled = true;
			}
			
			// Every LightZoneAlert in the scene goes back to the "LightZone" layer, including
			// those set aside during this cast.
			GameObject[] lightZoneAlerts = GameObject.FindGameObjectsWithTag ("LightZoneAlert");
			foreach (GameObject lightZone in lightZoneAlerts){
				lightZone.layer = LayerMask.NameToLayer("LightZone");				
			}
		}
	}
	
	//***************************************************UTILITIES METHODS***************************************************

	private GameObject findParentWithTag(string tagToFind, GameObject startingObject){
		Transform t = startingObject.transform.parent;
		while(t != null){
			if(t.tag == tagToFind)
				return t.gameObject;
			t = t.transform.parent;
		}
		return null;
	}

	/// <summary>
	/// Depth-first search that checks the object itself before its children in order, returning the
	/// first match or null.
	/// </summary>
	private Transform findChildWithTag(string tagToFind, Transform startingObject){	
		if(startingObject.CompareTag (tagToFind)) {
			return startingObject;
		}

		for(int i=0; i < startingObject.childCount; i++)
		{
			Transform finalTransf = findChildWithTag(tagToFind, startingObject.GetChild(i));		
			if(finalTransf != null)
			{
				return finalTransf;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Stores the enemy's head bone as the kill target; shark rigs have one more root bone before
	/// the spine.
	/// </summary>
	public void ExecuteKill(GameObject enemy){
		final_enemy = enemy.transform.GetComponent<Enemy>();
        if (enemy.transform.GetComponent<EnemyPatrolShark>())
        {
            Transform head = enemy.transform.FindChild("bone_Root").FindChild("bone_Spine1").FindChild("bone_Spine2").FindChild("bone_Head");
            final_enemyPos = head.position;
        }
        else
        {
            Transform head = enemy.transform.FindChild("bone_Spine1").FindChild("bone_Spine2").FindChild("bone_Head");
            final_enemyPos = head.position;
        }
		// The last enemy is not killed here: final_kill is set and FinalKill kills it once the
		// character gets close. Other enemies die at once and the count drops.
		if(nb_Enemy == 1){
			final_kill = true;
            animations.JumpMid();
		}
		else{
			enemy.transform.GetComponent<Enemy>().Murdered();
			SwfCameraManager.InGame.SlashEnemyFX(final_enemyPos, 1, false);
			nb_Enemy--;
		}
	}
	
	/// <summary>
	/// Runs every frame during the final kill. As FixedUpdate closes the distance, it passes the
	/// bands below 50, below 4 and below 1.735, and each band acts once through its loopStop flag.
	/// </summary>
	public void FinalKill(){		
		float distance = Vector3.Distance(_ninjaPivot.position, final_enemyPos);
		HUD.buttonEnabled = false;
		// Under 1.735 the kill happens; if the camera had not zoomed yet, as with a short auto
		// kill, the attack animation and zoom play in the same frame.
		if(!loopStop&&distance < 1.735f){
			if(autokill||!loopStop2){
				animations.JumpAttack(distance, current_position);
				if(!loopStop2){
					GameObject.Find("Camera").GetComponent<CameraTravel>().Activate(final_enemyPos, 0.15f, current_position, -8);
				}
			}

            SwfCameraManager.InGame.SlashEnemyFX(final_enemyPos, 3, false);

			final_enemy.Murdered();
			nb_Enemy--;
			loopStop = true;
		}
		else if(!loopStop2&&distance < 4){
			GameObject.Find("Camera").GetComponent<CameraTravel>().Activate(final_enemyPos, 0.15f, current_position, -8);
			loopStop2 = true;
		}
		else if(!loopStop3&&distance < 50f){
			animations.JumpAttack(distance, current_position);
			loopStop3 = true;
		}
	}

    /// <summary>
    /// Runs every frame of a detection: the enemy attacks once within 15 units, the camera zooms
    /// once between 5.2 and 7.5, and within 5.2 time slows and the kick plays.
    /// </summary>
    public void GotDetected()
    {
		float distance = Vector3.Distance(_ninjaPivot.position, ninjaGotDetectedByEnemy.transform.position);
		animations.Death();

        if (DeathTime == -1)
        {
            DeathTime = Time.time;
        }

        if (!loopStop && distance < 15f)
        {
            ninjaGotDetectedByEnemy.Attack(distance, _ninjaPivot.position);
			loopStop = true;
		}

		if(distance < 5.2f){
			GameObject.Find("Camera").GetComponent<CameraTravel>().UpdateTimeScale(0.5f);
			rigidbody.constraints = RigidbodyConstraints.None;
            if (!loopStop3 || autokill)
            {
                // On a ceiling the kick waits until the distance is under 3.65; elsewhere it
                // happens as soon as the distance is under 5.2.
                if ((current_position == "Top" && distance < 3.65f) || current_position != "Top")
                {
                    AudioManager.PlaySound("Cat");
                    ninjaGotDetectedByEnemy.PlayHitSound();
                    got_Kicked = true;
                    spfx.HitEffect();
                    animations.Death();
                    // A detection from the trigger opens the game over after 0.2 s; one from the
                    // path cast waits 0.5 s.
                    if (onTriggerEnter)
                    {
                        DeathCoordinate = _ninjaPivot.position;
                        Invoke("OpenGameOverMenu", 0.2f);

                    }
                    else
                    {
                        DeathCoordinate = _ninjaPivot.position;
                        Invoke("OpenGameOverMenu", 0.5f);
                    }
                    loopStop3 = true;
                    autokill = false;
                }
            }
		}
		else if(!loopStop2&&distance < 7.5f){
			GameObject.Find("Camera").GetComponent<CameraTravel>().Activate(final_lightPos.position, 0.1f, current_position, -15);
			loopStop2 = true;
		}
	}

	/// <summary>
	/// Runs every frame of a spike death: the camera zooms once within 6.5, and within 1 unit the
	/// effects play and the character is moved to z -100 before the game over opens.
	/// </summary>
	public void GotSpiked(){
		GetComponent<PlayerAnimationManager>().Death();
		float distance = Vector3.Distance(_ninjaPivot.position, final_spikePos);
		
		if(DeathTime == -1){
			DeathTime = Time.time;
		}
		
		if(!loopStop && distance < 1f){
			got_Kicked = true;
			GameObject.Find("Camera").GetComponent<CameraTravel>().UpdateTimeScale(0.275f);
			// The effect and sound depend on the cause: a bomb, a static light, or spikes.
			if(!got_bombed){
				spfx.SmokeBomb();
				if(got_StaticLighted){
					SwfCameraManager.Instance.PlaySound ("Game_DiscoveredByLight");
				}else{
					AudioManager.PlaySound ("Splash");
					AudioManager.PlaySound ("Cat");
				}
			}else{
				SwfCameraManager.Instance.PlaySound ("Bonus_HitABomb");
			}
			DeathCoordinate = _ninjaPivot.position;
			transform.position = new Vector3(0, 0, -100);
			Invoke("OpenGameOverMenu", 0.37f);

			loopStop = true;
		}else if(!loopStop3 && distance < 6.5f){
			GameObject.Find("Camera").GetComponent<CameraTravel>().Activate(final_spikePos, 0.1f, current_position, -8);
			animations.Death();
			loopStop3 = true;
		}
	}
	
	/// <summary>
	/// Instant death with no approach: the camera zooms on the given transform, the character is
	/// moved away and the game over opens after 0.75 s.
	/// </summary>
	public void GotStaticLighted(Transform final_staticPos) {
        if (DeathTime == -1)
        {
            DeathTime = Time.time;
        }

        AttachPoint = null;
        GameObject.Find("Camera").GetComponent<CameraTravel>().Activate(final_staticPos.position, 0.3f, current_position, -8);
        spfx.SmokeBomb();
        AudioManager.PlaySound("StaticLight");
        DeathCoordinate = final_staticPos.position;
        transform.position = new Vector3(0, 0, -100);

		Invoke ("OpenGameOverMenu", 0.75f);
    }
	
	public void NinjaAppear(){
		GameFX.InstanciateSmokePuff(transform);
        Invoke("NinjaFinalAppear", 0.3f);
    }

    public void NinjaFinalAppear()
    {
    }
	
	public void OpenGameOverMenu()
	{
		// The level label uses currentLevel minus one, with "B" added for bonus levels.
		string levelName = (Game.currentLevel - 1).ToString();

		// Bonus Level
		if (Game.currentLevelType == Game.LevelType.Bonus)
		{
			levelName += "B";
		}
			
		string eLevel = "Level" + levelName + "_";
		
		// The position is sent as whole hundredths, cut toward zero: (1.234, -5.678) becomes
		// "123/-567".
		string coordinate = ((int)(100f * DeathCoordinate.x)).ToString () + "/" + ((int)(100f * DeathCoordinate.y)).ToString ();
		GoogleUniversalAnalytics.Instance.sendEventHit ("Gameplay_LevelFailed", eLevel, coordinate, -1);
		
		InGameMenus.OpenGameOverMenu();
	}

    /// <summary>
    /// Sets a renderer to a two-point line of the given width and material, hidden and at the
    /// origin, until aiming draws it.
    /// </summary>
    private void InitLineRenderer(LineRenderer linerenderer)
    {
        if (linerenderer != null)
        {
            linerenderer.SetWidth(WIDTH_LINE_RENDERER, WIDTH_LINE_RENDERER);
            linerenderer.SetVertexCount(2);
            linerenderer.material = LineRendererMat;
            linerenderer.enabled = false;

            linerenderer.SetPosition(0, Vector3.zero);
            linerenderer.SetPosition(1, Vector3.zero);
        }
    }

    private void ResetMushroomLineRenderer()
    {
        if (_mushroomLineRenderer != null)
        {
            _mushroomLineRenderer.enabled = false;
            _mushroomLineRenderer.SetPosition(0, Vector3.zero);
            _mushroomLineRenderer.SetPosition(1, Vector3.zero);
        }
    }
	
	/// <summary>
	/// Prefab used by ReplaceChildNinja; that method clears it after use.
	/// </summary>
	public GameObject NewChild;
	/// <summary>
	/// Moving platform that the last wall landing hit, or null; bounces and static-light deaths
	/// clear it.
	/// </summary>
	private MovingObject AttachPoint;
	/// <summary>
	/// Offset of the character from AttachPoint, recorded on landing and applied in Update while
	/// the character is still.
	/// </summary>
	private Vector3 AttachPointOffset;
	/// <summary>
	/// Hit point relative to the platform (or to the wall's object when there is none), used at the
	/// final checkpoint with y lowered by one.
	/// </summary>
	private Vector3 AttachPointObjectOffset;
	/// <summary>
	/// Speed-line prefab for leftward travel; Speedlines is used for rightward travel.
	/// </summary>
	public GameObject SpeedlinesMirror;
	public GameObject Speedlines;
}
