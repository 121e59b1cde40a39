/*
 * Drives a player character's legacy Animation component from movement state flags and the surface
 * the Controller reports: bottom, top, left wall or right wall. Start caches each clip's
 * AnimationState and sets its wrap mode, then FixedUpdate keeps calling Idle or JumpMid while
 * Game.isAlive holds. Outside callers step a jump through PreJumpStart, JumpMid, JumpEnd or
 * JumpAttack, and finally Death; these set the jumping, prejumping and attacking flags that
 * FixedUpdate reads. All clip changes except idle loops go through SequenceAnimation, whose
 * LastSet guard stops the per-step calls from restarting the clip already running.
 */
using UnityEngine;

public class PlayerAnimationManager : MonoBehaviour {

	//Animation
	public Animation playerAnimation;
	/// <summary>
	/// Each name must match a clip on playerAnimation; Start looks up the matching AnimationState
	/// field below by this string.
	/// </summary>
	private string leftJumpDownStart1String = "LeftJumpDown_Start1Loop";
	private string rightJumpLeftStart1String = "RightJumpLeft_Start1";
	private string rightJumpLeftStart2String = "RightJumpLeft_Start2";
	private string rightJumpDownStart1String = "RightJumpDown_Start1Loop";
	private string leftWallStart1String = "LeftWall_Start1";
	private string rightWallStart1String = "RightWall_Start1";
	private string leftJumpRightMidString = "LeftJumpRight_Mid";
	private string leftJumpDownMidString = "LeftJumpDown_Mid";
	private string leftJumpUpMidString = "LeftJumpUp_Mid";
	private string rightJumpLeftMidString = "RightJumpLeft_Mid";
	private string rightJumpDownMidString = "RightJumpDown_Mid";
	private string rightJumpUpMidString = "RightJumpUp_Mid";
	private string leftJumpDownMidFinalString = "LeftJumpDown_MidFinal";
	private string rightJumpDownMidFinalString = "RightJumpDown_MidFinal";
	private string leftJumpRightMidFinalString = "LeftJumpRight_MidFinal";
	private string rightJumpLeftMidFinalString = "RightJumpLeft_MidFinal";
	private string leftJumpUpEndString = "LeftJumpUp_End";
	private string leftJumpRightEndString = "LeftJumpRight_End";
	private string leftJumpDownEndString = "LeftJumpDown_End";
	private string rightJumpLeftEndString = "RightJumpLeft_End";
	private string rightJumpUpEndString = "RightJumpUp_End";
	private string rightJumpDownEndString = "RightJumpDown_End";
	private string rightIdleString = "RightIdle";
	private string leftIdleString = "LeftIdle";
	private string rightIdle2String = "RightIdle2";
	private string leftIdle2String = "LeftIdle2";
	private string leftWallIdleString = "LeftWallIdle";
	private string rightWallIdleString = "RightWallIdle";
	private string ceilingIdleString = "CeilingIdle";
	private string leftJumpDownAttackString = "LeftJumpDown_FinalKill";
	private string leftAttackString = "LeftJumpRight_FinalKill";
	private string leftAttack2String = "LeftJumpRight_FinalKill2";
	private string rightJumpDownAttackString = "RightJumpDown_FinalKill";
	private string leftDeathLoopString = "LeftDeath_Loop";

	private AnimationState leftJumpDownStart1State;
	private AnimationState rightJumpLeftStart1State;
	private AnimationState rightJumpLeftStart2State;
	private AnimationState rightJumpDownStart1State;
	private AnimationState leftWallStart1State;
	private AnimationState rightWallStart1State;
	private AnimationState leftJumpRightMidState;
	private AnimationState leftJumpDownMidState;
	private AnimationState leftJumpUpMidState;
	private AnimationState rightJumpLeftMidState;
	private AnimationState rightJumpDownMidState;
	private AnimationState rightJumpUpMidState;
	private AnimationState leftJumpDownMidFinalState;
	private AnimationState rightJumpDownMidFinalState;
	private AnimationState leftJumpRightMidFinalState;
	private AnimationState rightJumpLeftMidFinalState;
	private AnimationState leftJumpUpEndState;
	private AnimationState leftJumpRightEndState;
	private AnimationState leftJumpDownEndState;
	private AnimationState rightJumpLeftEndState;
	private AnimationState rightJumpUpEndState;
	private AnimationState rightJumpDownEndState;
	private AnimationState rightIdleState;
	private AnimationState leftIdleState;
	private AnimationState rightIdle2State;
	private AnimationState leftIdle2State;
	private AnimationState leftWallIdleState;
	private AnimationState rightWallIdleState;
	private AnimationState ceilingIdleState;
	private AnimationState leftJumpDownAttackState;
	private AnimationState leftAttackState;
	private AnimationState leftAttack2State;
	private AnimationState rightJumpDownAttackState;
	private AnimationState leftDeathLoopState;

	//States
	public Controller playerController;
	/// <summary>
	/// Public flags are serialized by Unity, so Awake clears them to override any inspector value;
	/// FixedUpdate picks Idle or JumpMid from these three.
	/// </summary>
	public bool jumping = false;
	public bool prejumping = false;
	public bool attacking = false;
	/// <summary>
	/// Gates JumpAttack's distance-based speed tiers; only Awake sets it back to false, so the
	/// speeds chosen by the first tiered attack are kept for later attacks.
	/// </summary>
	private bool finalKillSpeedsetted = false;
	/// <summary>
	/// False means the next bottom PreJumpStart plays Start1; after that call it queues Start2
	/// instead. JumpMid and a bottom Idle clear it.
	/// </summary>
	private bool preJumpStart1Setted = false;

	//Fix sequence
	public bool TraceAnim = false;
	/// <summary>
	/// Name of the last clip sent through SequenceAnimation, used to skip repeat requests for a
	/// clip still running.
	/// </summary>
	string LastSet = string.Empty;
	public string CurrentAnim;
	/// <summary>
	/// Idle loop last cross-faded by SequenceIdleAnimation; kept apart from LastSet, so idle calls
	/// and sequence calls track their own history.
	/// </summary>
	private string CurrentIdle = string.Empty;
	/// <summary>
	/// Time.time stamp of the last queued Idle2 clip; starting at 0 means the first one can come
	/// once Time.time passes IdleBreakerFrequency.
	/// </summary>
	private float _LastIdleBreaker = 0f;
	/// <summary>
	/// Seconds between idle-breaker clips on the bottom surface.
	/// </summary>
	public float IdleBreakerFrequency = 18f;
	/// <summary>
	/// SequenceAnimation turns CrossFade into Play and CrossFadeQueued into Queued before
	/// dispatching, so only Play or PlayQueued is ever called.
	/// </summary>
	private enum ANIMATION_PLAY_TYPE {
		Play, CrossFade, CrossFadeQueued, Queued
	}

	void Awake(){
		jumping = false;
		prejumping = false;
		attacking = false;
		finalKillSpeedsetted = false;
		preJumpStart1Setted = false;
	}

	void Start () {
		// A name missing from playerAnimation gives a null state here, and setting wrapMode on the
		// next line would then throw.
		leftIdleState = playerAnimation[leftIdleString];
		leftIdleState.wrapMode = WrapMode.Loop;
		rightIdleState = playerAnimation[rightIdleString];
		rightIdleState.wrapMode = WrapMode.Loop;
		leftIdle2State = playerAnimation[leftIdle2String];
		leftIdle2State.wrapMode = WrapMode.Loop;
		rightIdle2State = playerAnimation[rightIdle2String];
		rightIdle2State.wrapMode = WrapMode.Loop;
		leftWallIdleState = playerAnimation[leftWallIdleString];
		leftWallIdleState.wrapMode = WrapMode.Loop;
		rightWallIdleState = playerAnimation[rightWallIdleString];
		rightWallIdleState.wrapMode = WrapMode.Loop;
		ceilingIdleState = playerAnimation[ceilingIdleString];
		// Ceiling idle plays back and forth at half speed until the first jump; JumpMid raises it
		// to 1.0 and Idle then slows it down again.
		ceilingIdleState.wrapMode = WrapMode.PingPong;
		ceilingIdleState.speed = 0.5f;
		
		//Sequence State Init
		rightJumpLeftStart1State = playerAnimation[rightJumpLeftStart1String];
		rightJumpLeftStart1State.wrapMode = WrapMode.Loop;
		rightJumpLeftStart2State = playerAnimation[rightJumpLeftStart2String];
		rightJumpLeftStart2State.wrapMode = WrapMode.Loop;
		leftJumpDownStart1State = playerAnimation[leftJumpDownStart1String];
		leftJumpDownStart1State.wrapMode = WrapMode.Loop;
		rightJumpDownStart1State = playerAnimation[rightJumpDownStart1String];
		rightJumpDownStart1State.wrapMode = WrapMode.PingPong;
		leftWallStart1State = playerAnimation[leftWallStart1String];
		leftWallStart1State.wrapMode = WrapMode.Loop;
		rightWallStart1State = playerAnimation[rightWallStart1String];
		rightWallStart1State.wrapMode = WrapMode.Loop;
		leftJumpRightMidState = playerAnimation[leftJumpRightMidString];
		// ClampForever holds the last frame, so this mid-air pose stays still until another clip
		// replaces it.
		leftJumpRightMidState.wrapMode = WrapMode.ClampForever;
		leftJumpDownMidState = playerAnimation[leftJumpDownMidString];
		leftJumpDownMidState.wrapMode = WrapMode.Loop;
		leftJumpUpMidState = playerAnimation[leftJumpUpMidString];
		leftJumpUpMidState.wrapMode = WrapMode.Loop;
		rightJumpLeftMidState = playerAnimation[rightJumpLeftMidString];
		rightJumpLeftMidState.wrapMode = WrapMode.ClampForever;
		rightJumpDownMidState = playerAnimation[rightJumpDownMidString];
		rightJumpDownMidState.wrapMode = WrapMode.Loop;
		rightJumpUpMidState = playerAnimation[rightJumpUpMidString];
		rightJumpUpMidState.wrapMode = WrapMode.Loop;
		leftJumpDownMidFinalState = playerAnimation[leftJumpDownMidFinalString];
		leftJumpDownMidFinalState.wrapMode = WrapMode.PingPong;
		rightJumpDownMidFinalState = playerAnimation[rightJumpDownMidFinalString];
		rightJumpDownMidFinalState.wrapMode = WrapMode.PingPong;
		leftJumpRightMidFinalState = playerAnimation[leftJumpRightMidFinalString];
		leftJumpRightMidFinalState.wrapMode = WrapMode.PingPong;
		rightJumpLeftMidFinalState = playerAnimation[rightJumpLeftMidFinalString];
		rightJumpLeftMidFinalState.wrapMode = WrapMode.PingPong;
		leftJumpUpEndState = playerAnimation[leftJumpUpEndString];
		leftJumpUpEndState.wrapMode = WrapMode.Loop;
		leftJumpRightEndState = playerAnimation[leftJumpRightEndString];
		leftJumpRightEndState.wrapMode = WrapMode.Loop;
		leftJumpDownEndState = playerAnimation[leftJumpDownEndString];
		leftJumpDownEndState.wrapMode = WrapMode.Loop;
		rightJumpLeftEndState = playerAnimation[rightJumpLeftEndString];
		rightJumpLeftEndState.wrapMode = WrapMode.Loop;
		rightJumpUpEndState = playerAnimation[rightJumpUpEndString];
		rightJumpUpEndState.wrapMode = WrapMode.Loop;
		rightJumpDownEndState = playerAnimation[rightJumpDownEndString];
		rightJumpDownEndState.wrapMode = WrapMode.Loop;
		leftAttackState = playerAnimation[leftAttackString];
		// The attack clips clamp on their final frame.
		leftAttackState.wrapMode = WrapMode.ClampForever;
		leftAttack2State = playerAnimation[leftAttack2String];
		leftAttack2State.wrapMode = WrapMode.ClampForever;
		rightJumpDownAttackState = playerAnimation[rightJumpDownAttackString];
		rightJumpDownAttackState.wrapMode = WrapMode.ClampForever;
		leftJumpDownAttackState = playerAnimation[leftJumpDownAttackString];
		leftJumpDownAttackState.wrapMode = WrapMode.ClampForever;
		leftDeathLoopState = playerAnimation[leftDeathLoopString];
		// The death loop bounces back and forth at double speed; Death sets the speed again before
		// playing.
		leftDeathLoopState.wrapMode = WrapMode.PingPong;
		leftDeathLoopState.speed = 2.0f;

		// Starts the matching idle right away, so the character is not left without a clip before
		// the first FixedUpdate.
		Idle();
	}
	
	/// <summary>
	/// Runs every physics step: with no flags set it keeps the idle going, and while only jumping
	/// is set it calls JumpMid again each step, with SequenceAnimation's guard keeping the mid clip
	/// from restarting.
	/// </summary>
	void FixedUpdate () {
		if (!Game.isAlive) {
			return;
		}
		// Prejumping or attacking block both branches, so those clips play untouched until
		// JumpMid, JumpEnd or another caller changes the flags.
		if (!jumping && !prejumping && !attacking) {
			Idle();
		} else if (!prejumping && !attacking) {
			JumpMid();
		}
	}
	
	public void PreJumpStart() {
		prejumping = true;
		// On the bottom both facings do the same thing: the first call after a reset plays Start1
		// at once, and later calls queue Start2 behind it.
		if (playerController.current_position == "Bottom") {
			if (this.transform.rotation.eulerAngles.y < 180.0f) {
				if (preJumpStart1Setted) {
					SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFadeQueued, rightJumpLeftStart2String);
				} else {
					SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFade, rightJumpLeftStart1String);
				}
			} else {
				if (preJumpStart1Setted) {
					SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFadeQueued, rightJumpLeftStart2String);
				} else {
					SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFade, rightJumpLeftStart1String);
				}
			}
		} else if (playerController.current_position == "Top") {
			// Facing is read from yaw: the code only sets 90 or 270, so below 180 means the
			// 90-degree facing.
			if (this.transform.rotation.eulerAngles.y < 180.0f) {
				SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpDownStart1String);
			} else {
				SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpDownStart1String);
			}
		} else if (playerController.current_position == "Right") {
			// On the right wall, a character facing 90 is only turned to 270 on this call and gets
			// no clip; the wall start clip plays on a later call once the yaw is above 180.
			if (this.transform.rotation.eulerAngles.y < 180.0f) {
				this.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 270.0f, 0.0f));
			} else {
				SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFade, rightWallStart1String);
			}
		} else if (playerController.current_position == "Left") {
			if (this.transform.rotation.eulerAngles.y > 180.0f) {
				this.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 90.0f, 0.0f));
			} else {
				SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFade, leftWallStart1String);
			}
		}
		// Set after the branches, so even the first call on a wall or ceiling makes the next
		// bottom call queue Start2.
		preJumpStart1Setted = true;
	}
	
	/// <summary>
	/// Clearing jumping and setting attacking stops FixedUpdate from calling Idle or JumpMid, so
	/// the attack clip runs until something else changes the flags.
	/// </summary>
	public void JumpAttack(float distance, string current_position) {
		jumping = false;
		attacking = true;
		
		// With autokill the distance tiers are skipped and the second side attack plays at
		// whatever speed it already has.
		if (playerController.autokill == true) {
			SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftAttack2String);
		} else {
			if (current_position == "Top") {
				// Tiers are checked from near to far, so the first bound above distance wins. For
				// example, distance 9 fails the 7 check and passes the 11 check, giving speed 1.1.
				// At 100 or more no tier matches and the speed stays as it was.
				if (!finalKillSpeedsetted && distance < 7.0f) {
					leftJumpDownAttackState.speed = 1.35f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 11.0f) {
					leftJumpDownAttackState.speed = 1.1f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 15.0f) {
					leftJumpDownAttackState.speed = 1.0f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 18.0f) {
					leftJumpDownAttackState.speed = 1.0f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 22.5f) {
					leftJumpDownAttackState.speed = 0.75f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 30.0f) {
					leftJumpDownAttackState.speed = 0.85f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 100.0f) {
					leftJumpDownAttackState.speed = 0.7f;
					finalKillSpeedsetted = true;
				}
				// The speed tiers only change the left down-attack state, so the right-facing clip
				// keeps its own speed.
				if (this.transform.rotation.eulerAngles.y < 180.0f) {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpDownAttackString);
				} else {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpDownAttackString);
				}
			} else {
				// Random.value lies between 0 and 1, so each of the two side attacks is picked
				// about half the time.
				float attackRandom = Random.value;
				// Both side attack states get a speed from the same tier. For example, distance 12
				// gives 1.1 and 1.0. At distance 30 or more neither speed changes.
				if (!finalKillSpeedsetted && distance < 4.5f) {
					leftAttackState.speed = 3.0f;
					leftAttack2State.speed = 1.9f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 7.0f) {
					leftAttackState.speed = 1.6f;
					leftAttack2State.speed = 1.6f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 11.0f) {
					leftAttackState.speed = 1.3f;
					leftAttack2State.speed = 1.3f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 15.0f) {
					leftAttackState.speed = 1.1f;
					leftAttack2State.speed = 1.0f;
					finalKillSpeedsetted = true;
				} else if (!finalKillSpeedsetted && distance < 30.0f) {
					leftAttackState.speed = 0.8f;
					leftAttack2State.speed = 0.7f;
					finalKillSpeedsetted = true;
				}
				if (attackRandom < 0.5f) {
					SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFade, leftAttackString);
				} else {
					SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFade, leftAttack2String);
				}
			}
		}
	}
	
	/// <summary>
	/// Called on every physics step while jumping, so it re-applies the facing and re-asks for the
	/// mid clip each time; this is harmless only because SequenceAnimation ignores a repeat of the
	/// running clip.
	/// </summary>
	public void JumpMid() {
		jumping = true;
		prejumping = false;
		preJumpStart1Setted = false;
		// Resets the ceiling idle speed so Idle's slow-down starts again from 1.0 after each jump.
		ceilingIdleState.speed = 1.0f;
		// While post_bouncing the current yaw is kept. Otherwise a negative x direction faces 270
		// and zero or positive faces 90.
		if (!playerController.post_bouncing) {
			if (playerController.direction.x < 0) {
				this.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
			} else {
				this.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
			}
		}
		
		if (playerController.current_position == "Bottom") {
			if (this.transform.rotation.eulerAngles.y < 180.0f) {
				// ninjaGotDetected swaps each mid clip for its MidFinal variant, which loops back
				// and forth. On the bottom these are the wall-jump MidFinal clips.
				if (playerController.ninjaGotDetected == true) {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpRightMidFinalString);
				} else {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpUpMidString);
				}
			} else {
				if (playerController.ninjaGotDetected == true) {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpLeftMidFinalString);
				} else {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpUpMidString);
				}
			}
		} else if (playerController.current_position == "Top") {
			if (this.transform.rotation.eulerAngles.y < 180.0f) {
				if (playerController.ninjaGotDetected == true) {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpDownMidFinalString);
				} else {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpDownMidString);
				}
			} else {
				if (playerController.ninjaGotDetected == true) {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpDownMidFinalString);
				} else {
					SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpDownMidString);
				}
			}
		} else if (playerController.current_position == "Left") {
			// On walls the clip depends only on the wall side, not on the yaw set above.
			if (playerController.ninjaGotDetected == true) {
				SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpRightMidFinalString);
			} else {
				SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpRightMidString);
			}
		} else if (playerController.current_position == "Right") {
			if (playerController.ninjaGotDetected == true) {
				SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpLeftMidFinalString);
			} else {
				SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpLeftMidString);
			}
		}
	}
	
	/// <summary>
	/// The landing clip and the yaw are chosen from the controller's current_position. Clearing
	/// jumping afterwards hands control back to FixedUpdate's Idle on the next step, unless
	/// prejumping or attacking is set.
	/// </summary>
	public void JumpEnd(string last_position, string current_position) {
		// Landing on the right wall faces 270 and plays the clip named for a jump from the left
		// wall to the right, and the left wall mirrors it.
		if (playerController.current_position == "Right") {
			this.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
			SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpRightEndString);
		} else if (playerController.current_position == "Left") {
			this.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
			SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpLeftEndString);
		} else if (playerController.current_position == "Top") {
			// On the top the clip is cross-fade requested, but SequenceAnimation turns that into a
			// plain Play.
			if (this.transform.rotation.eulerAngles.y > 180.0f) {
				SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFade, rightJumpUpEndString);					
			} else {
				SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFade, leftJumpUpEndString);
			}
		} else if (playerController.current_position == "Bottom") {
			if (this.transform.rotation.eulerAngles.y > 180.0f) {
				SequenceAnimation(ANIMATION_PLAY_TYPE.Play, rightJumpDownEndString);
			} else {
				SequenceAnimation(ANIMATION_PLAY_TYPE.Play, leftJumpDownEndString);
			}
		}
		jumping = false;
	}
	
	/// <summary>
	/// Skips the request when the same clip was the last one set, the component is still playing
	/// something, and that clip's time is not exactly its length. Only a finished clip, or a
	/// stopped component, lets the same name start over.
	/// </summary>
	private void SequenceAnimation(ANIMATION_PLAY_TYPE type, string AnimName) {
		if (type == ANIMATION_PLAY_TYPE.CrossFadeQueued) 
			type = ANIMATION_PLAY_TYPE.Queued;
		if (type == ANIMATION_PLAY_TYPE.CrossFade) 
			type = ANIMATION_PLAY_TYPE.Play;
		
		//Fix queued, crossfade problems in sequence!!
		if (AnimName == LastSet && playerAnimation.isPlaying && playerAnimation[AnimName].time != playerAnimation[AnimName].length)
			return;
			
		// With TraceAnim on, each accepted request is logged and CurrentAnim is updated. Otherwise
		// CurrentAnim keeps its old value.
		if (TraceAnim) {
			Debug.Log(AnimName + " - " + type);
			CurrentAnim = AnimName;
		}
		
		switch (type) {
		case ANIMATION_PLAY_TYPE.Play:						
			playerAnimation.Play(AnimName);
			break;
		case ANIMATION_PLAY_TYPE.Queued:
			playerAnimation.PlayQueued(AnimName);
			break;
		case ANIMATION_PLAY_TYPE.CrossFade:
			playerAnimation.PlayQueued(AnimName);
			break;
		case ANIMATION_PLAY_TYPE.CrossFadeQueued:
			playerAnimation.PlayQueued(AnimName);
			break;
		default:
			break;
		}
		// Recorded after dispatch, so a queued clip also counts as last set even before it starts
		// playing.
		LastSet = AnimName;
	}
	
	/// <summary>
	/// For the idle already recorded, the clip is started again only when the component has stopped
	/// entirely. A new idle is blended in with a real CrossFade and recorded.
	/// </summary>
	private void SequenceIdleAnimation(string AnimName) {
		
		if (AnimName == CurrentIdle) {
			if (!playerAnimation.isPlaying) {
				playerAnimation.Play(AnimName);
			}
		} else {
			CurrentIdle = AnimName;
			playerAnimation.CrossFade(AnimName);
		}
		
	}
	
	public void Idle() {
		if (playerController.current_position == "Bottom") {
			if (this.transform.rotation.eulerAngles.y < 180.0f) {
				// Every IdleBreakerFrequency seconds a variant idle is queued behind the current
				// clip. For example, with the default of 18 and a last stamp of 0, Time.time 18.5
				// queues it and moves the stamp to 18.5.
				if (Time.time - _LastIdleBreaker > IdleBreakerFrequency)
				{
					SequenceAnimation(ANIMATION_PLAY_TYPE.Queued, leftIdle2String);
					_LastIdleBreaker = Time.time;
				} else {
					SequenceIdleAnimation(leftIdleString);
				}
			} else {
				if (Time.time - _LastIdleBreaker > IdleBreakerFrequency)
				{
					SequenceAnimation(ANIMATION_PLAY_TYPE.Queued, rightIdle2String);
					_LastIdleBreaker = Time.time;
				} else {
					SequenceIdleAnimation(rightIdleString);
				}
			}
			// Standing on the bottom re-arms PreJumpStart so its next call plays Start1 again.
			preJumpStart1Setted = false;
		}
		// This is a separate if from the bottom check, but the surfaces exclude each other, so at
		// most one branch runs per call.
		if (playerController.current_position == "Right") {
			this.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
			SequenceIdleAnimation(rightWallIdleString);
		} else if (playerController.current_position == "Left") {
			this.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
			SequenceIdleAnimation(leftWallIdleString);
		} else if (playerController.current_position == "Top") {
			this.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
			SequenceIdleAnimation(ceilingIdleString);
			// Each call slows the ceiling idle by 0.006 while it is above 0.6. Starting from
			// JumpMid's 1.0, the 67th call brings it to 0.598, where it stops; the 0.5 set in
			// Start never decays.
			if (ceilingIdleState.speed > 0.6f) {
				ceilingIdleState.speed = ceilingIdleState.speed - 0.006f;
			}
		}
	}

	/// <summary>
	/// Clearing Game.isAlive stops FixedUpdate from driving idle or jump clips, so the death loop
	/// keeps playing. The CrossFade request becomes a Play, so the loop starts at once.
	/// </summary>
	public void Death() {
		leftDeathLoopState.speed = 2.0f;
		SequenceAnimation(ANIMATION_PLAY_TYPE.CrossFade, leftDeathLoopString);
		Game.isAlive = false;
	}
}
