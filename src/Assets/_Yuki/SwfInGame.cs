/*
 * Runs the in-game HUD made of SWF movie clips: a top bar for orphans, moves and time (or a
 * progress bar on bonus levels), a pause menu, a retry button, a tutorial overlay and small pools
 * of slash, smoke and orphan effect clips. Start builds every clip and calls RegisterListeners to
 * wire the buttons. UpdateVisibility puts the clips on the stage given to SetStage, calling Start
 * first if needed. ResetObjectives loads the level's targets and saved stars, and Update runs each
 * frame for Escape handling, button visibility, effect tracking and the bonus bar. Timing is kept
 * in milliseconds taken from Time.time.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.events;
using pumpkin.text;

public class SwfInGame
{
	/// <summary>
	/// Joins the SWF path and the symbol name in every MovieClip constructor call here, giving
	/// "file.swf:Symbol".
	/// </summary>
	private const string SEPARATOR					= @":";
	private Stage mStage;
	/// <summary>
	/// True while the HUD clips are on the stage. UpdateVisibility compares against it to skip
	/// repeat work, and Update does nothing while it is false.
	/// </summary>
	private bool IsVisible;
	private MovieClip ClipPause;
	private MovieClip ClipTop;
	private MovieClip ClipRetry;
	private MovieClip ClipFXGrow;
	private float LastRetry;
	/// <summary>
	/// Set by AddPicked or restored from PlayerPrefs in ResetObjectives. UpdatePeopleVisual reads
	/// these three flags to choose each orphan icon's frame.
	/// </summary>
	public bool BronzeOrphanPicked;
	public bool SilverOrphanPicked;
	public bool GoldOrphanPicked;
	/// <summary>
	/// Real time at which a tutorial asked to show its close button; -1 means no button. Update
	/// only runs its reveal timer while this is above zero.
	/// </summary>
	private float TimeShowTutorialButton = -1;
	
	//Instantiate Movie Clip from current ClipPause
	private MovieClip _PauseSideBar;
	private MovieClip _Btn_Pause;
	private MovieClip _Btn_Levels;
	private MovieClip _Btn_Resume;
	private MovieClip _Btn_SoundOff;
	private MovieClip _Btn_SoundOn;	
	private MovieClip _Btn_MusicOff;
	private MovieClip _Btn_MusicOn;
	
	//Instantiate Movie Clip from current clipTop
	private MovieClip _StarPeople;
	private MovieClip _IconPeopleBronze;
	private MovieClip _IconPeopleSilver;
	private MovieClip _IconPeopleGold;
	
	private MovieClip _StarMove;
	private TextField _TextMove;
	
	private MovieClip _StarTime;
	private TextField _TextTime;
	
	private MovieClip _BonusObjectiveHUDGoldStar;
	/// <summary>
	/// Update reads this clip's "progress" and "BarEndHook" children to size the bonus bar.
	/// </summary>
	private MovieClip _ProgressBar;
	private TextField _BonusTimer;
	private GameObject CrossPromo;	
	
	private MovieClip _FXOrphanFree1;
	private MovieClip _FXOrphanFree2;
	private MovieClip _FXOrphanFree3;
	 
	private MovieClip _FXSlash01;
	private MovieClip _FXSlash02;
	private MovieClip _FXSlash03;
	private MovieClip _FXDieSmoke;
	private MovieClip _FXSmokePuff01;
	private MovieClip _FXSmokePuff02;
	
	private MovieClip ClipTutorial;
	private MovieClip _Btn_CloseTuto;
	
	/// <summary>
	/// Set at the end of Start. UpdateVisibility calls Start when this is still false, so clips are
	/// built the first time the HUD is shown.
	/// </summary>
	public bool IsStarted;
	
	/// <summary>
	/// Incremented by AddBonusPicked and compared to _targetBonusGold both for the bar fill and for
	/// bonus completion.
	/// </summary>
	private int BonusItemPicked;
	
	//Bonus level
	private Game.ObjectiveIconStatus CurrentBonusStar;
 	/// <summary>
 	/// Taken from ObjectiveTargets.BonusGold. Update divides by it as a float, so a zero target
 	/// does not throw; a positive count over zero gives infinity, which the clamp cuts to 1.
 	/// </summary>
 	private int _targetBonusGold;
	/// <summary>
	/// Update runs the whole bonus-bar and bonus-completion block only while this is nonzero.
	/// </summary>
	public int _BonusEmitCount;
	
	//People Rescue level
	private int PeoplePicked;
	/// <summary>
	/// Last status drawn on the people star. UpdateShuriIcon returns early when asked for the same
	/// status, so the star animation is not restarted; Invalid forces the next request through.
	/// </summary>
	private Game.ObjectiveIconStatus CurrentPeopleStar;
	private int _targetPeopleGold;
 
    //Move Counter level
	private int CurrentMoveCount;
	private Game.ObjectiveIconStatus CurrentMoveStar;
	private int _targetMoveGold;
	 
	//TimeCounter
	public int timer;
	/// <summary>
	/// Elapsed play time in milliseconds, recomputed by UpdateTime and compared against the time
	/// target by GetTimeResult.
	/// </summary>
	public float TimeElapsed;
	
	/// <summary>
	/// Time.time when StartTimer first ran; 0 means the clock is not running. Resume pushes it
	/// forward by the paused span.
	/// </summary>
	private float startTime;
	/// <summary>
	/// Time.time recorded by Pause; Resume uses it to find how long the game was paused.
	/// </summary>
	private float PauseTime;
	
	/// <summary>
	/// Follows Time.time on each UpdateTime until StopTime sets HasTimeEnded. After that it stays
	/// fixed, so elapsed time stops growing.
	/// </summary>
	private float LatestValidTime;
	bool HasTimeEnded;
	
	private Game.ObjectiveIconStatus CurrentTimeStar;		
	/// <summary>
	/// Held in milliseconds, since ResetObjectives multiplies the seconds target by 1000, to match
	/// TimeElapsed.
	/// </summary>
	private float					_targetTimeGold;
	
	/// <summary>
	/// Set to true by OnButtonDown whenever any HUD button is pressed.
	/// </summary>
	public bool isButtonDown;
	
	/// <summary>
	/// The clip that last got a mouse-down. OnButtonClicked ignores clicks on any other clip, so
	/// pressing one button and releasing over another does nothing.
	/// </summary>
	private MovieClip SingleButtonFilter;
	
	/// <summary>
	/// Two-digit strings "00".."99" used for the centisecond part of the timers. The index must
	/// stay within 0..99, which the callers check first.
	/// </summary>
	private string[] numericTable;
	
	//TIMER ENDING
	private bool IsMoveOver;
	private bool IsTimeOver;
	
	//TUTORIAL STUFF
	public bool				mFirstTimeTuto;
	public bool		IsInTutorial;

	/// <summary>
	/// Make UpdatePeopleVisual set each icon's "Cleared" frame and hair frame once per
	/// ResetObjectives, instead of on every refresh.
	/// </summary>
	private bool BronzeOrphanPickedAlready;
	private bool SilverOrphanPickedAlready;
	private bool GoldOrphanPickedAlready;

	public SwfInGame ()
	{
	}	

	/// <summary>
	/// Sets the stage.
	/// </summary>
	public void SetStage(Stage stage)
	{
		// Every HUD clip is added to this stage. UpdateVisibility returns false and does nothing
		// until it is set.
		mStage = stage;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start()
	{
		// Built first because the UpdateTime call at the end of Start formats centiseconds through
		// this table.
		numericTable = InitSecondTable();
		//TUTORIAL
		ClipTutorial	= new MovieClip("swf/Yuki_UI_LevelCompleted.swf" + SEPARATOR + "TutorialNormal");
		ClipTutorial.stopAll();
		MovieClip c;
		MovieClip ClipBanner;
		
		//BANNER 1
		ClipBanner	= ClipTutorial.getChildByName("Banner1") as MovieClip;
		ClipBanner.NoMouse();
		c			= (ClipBanner.getChildByName("star") as MovieClip);
		c.addFrameScript(c.getFrameLabel("Stop"), Stop);
		c.addFrameScript(c.getFrameLabel("PushTop"), PushTop);
		ClipBanner.addFrameScript(ClipBanner.getFrameLabel("end"), BannerEnd);
		ClipBanner.addFrameScript(ClipBanner.getFrameLabel("PlayStar"), OnPlayStar);
		
		//BANNER 2
		ClipBanner	= ClipTutorial.getChildByName("Banner2") as MovieClip;
		ClipBanner.NoMouse();
		c			= (ClipBanner.getChildByName("star") as MovieClip);
		c.addFrameScript(c.getFrameLabel("Stop"), Stop);
		c.addFrameScript(c.getFrameLabel("PushTop"), PushTop);
		ClipBanner.addFrameScript(ClipBanner.getFrameLabel("end"), BannerEnd);
		ClipBanner.addFrameScript(ClipBanner.getFrameLabel("PlayStar"), OnPlayStar);
		
		//BANNER 3
		ClipBanner	= ClipTutorial.getChildByName("Banner3") as MovieClip;
		ClipBanner.NoMouse();
		c			= (ClipBanner.getChildByName("star") as MovieClip);
		c.addFrameScript(c.getFrameLabel("Stop"), Stop);
		c.addFrameScript(c.getFrameLabel("PushTop"), PushTop);
		ClipBanner.addFrameScript(ClipBanner.getFrameLabel("end"), BannerEnd);
		ClipBanner.addFrameScript(ClipBanner.getFrameLabel("PlayStar"), OnPlayStar);
		
		//BG TRANSITION
		ClipBanner	= ClipTutorial.getChildByName("bg") as MovieClip;
		ClipBanner.NoMouse();
		
		//CLOSE BUTTON
		_Btn_CloseTuto 							= ClipTutorial.getChildByName("ok") as MovieClip;
		_Btn_CloseTuto.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_CloseTuto.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_CloseTuto.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_CloseTuto.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_CloseTuto.addFrameScript(_Btn_CloseTuto.getFrameLabel("Up"), Stop);
		_Btn_CloseTuto.mouseChildrenEnabled 	= false;		
		_Btn_CloseTuto.visible				 	= false;		
		
		ClipBanner	= ClipTutorial.getChildByName("Bonus") as MovieClip;
		ClipBanner.visible 	= false;
		
		ClipTutorial.SetPosition(SpriteAlignment.Center);
		
		//SLASH FX
		_FXSlash01								= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "FX_Slashing");
		_FXSlash01.addFrameScript(_FXSlash01.getFrameLabel("stop"), StopSlash);
		_FXSlash01.mouseEnabled					= false;
		_FXSlash01.mouseChildrenEnabled			= false;
		_FXSlash01.stopAll();
		_FXSlash01.userData		= new CustomScale();
		_FXSlash01.x							= 0;
		_FXSlash01.y							= 0;
		
		_FXSlash02								= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "FX_Slashing");
		_FXSlash02.addFrameScript(_FXSlash02.getFrameLabel("stop"), StopSlash);
		_FXSlash02.mouseEnabled					= false;
		_FXSlash02.mouseChildrenEnabled			= false;
		_FXSlash02.stopAll();
		_FXSlash02.userData		= new CustomScale();
		_FXSlash02.x							= 0;
		_FXSlash02.y							= 0;
		
		_FXSlash03								= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "FX_Slashing");
		_FXSlash03.addFrameScript(_FXSlash03.getFrameLabel("stop"), StopSlash);
		_FXSlash03.mouseEnabled					= false;
		_FXSlash03.mouseChildrenEnabled			= false;
		_FXSlash03.stopAll();
		_FXSlash03.userData		= new CustomScale();
		_FXSlash03.x							= 0;
		_FXSlash03.y							= 0;
		
		// The die-smoke and smoke-puff clips use the same StopSlash recycling as the slash pool,
		// but only their scale is stored, so Update does not track them.
		_FXDieSmoke								= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "Smoke02");
		_FXDieSmoke.addFrameScript(_FXDieSmoke.getFrameLabel("stop"), StopSlash);
		_FXDieSmoke.mouseEnabled				= false;
		_FXDieSmoke.mouseChildrenEnabled		= false;
		_FXDieSmoke.stopAll();
		_FXDieSmoke.userData					= new CustomScale();
		_FXDieSmoke.x							= 0;
		_FXDieSmoke.y							= 0;
		
		_FXSmokePuff01							= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "Smoke01");
		_FXSmokePuff01.addFrameScript(_FXSmokePuff01.getFrameLabel("stop"), StopSlash);
		_FXSmokePuff01.mouseEnabled				= false;
		_FXSmokePuff01.mouseChildrenEnabled		= false;
		_FXSmokePuff01.stopAll();
		_FXSmokePuff01.userData					= new CustomScale();
		_FXSmokePuff01.x						= 0;
		_FXSmokePuff01.y						= 0;
		
		_FXSmokePuff02							= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "Smoke01");
		_FXSmokePuff02.addFrameScript(_FXSmokePuff02.getFrameLabel("stop"), StopSlash);
		_FXSmokePuff02.mouseEnabled				= false;
		_FXSmokePuff02.mouseChildrenEnabled		= false;
		_FXSmokePuff02.stopAll();
		_FXSmokePuff02.userData					= new CustomScale();
		_FXSmokePuff02.x						= 0;
		_FXSmokePuff02.y						= 0;
		
		//Parse the Clip source
		ClipPause								= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "PauseClip");
		ClipPause.stopAll();
		ClipPause.x								= 0;
		ClipPause.y								= 0;
		ClipPause.visible						= false;
		
		// The bonus progress bar's FXGrow child is parked on its "stop" frame; Update later
		// replays it on each bonus pickup.
		ClipTop									= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "TopMetrics");
		ClipTop.stopAll();
		ClipTop.visible							= false;
		ClipTop.SetPosition(SpriteAlignment.TopCenter);
		ClipTop.NoMouse();
		MovieClip BonusTopMetrics				= ClipTop.getChildByName("BonusLevel") as MovieClip;
		MovieClip Progressbar					= BonusTopMetrics.getChildByName("progressbar") as MovieClip;
		ClipFXGrow								= Progressbar.getChildByName("FXGrow") as MovieClip;
		ClipFXGrow.addFrameScript(ClipFXGrow.getFrameLabel("stop"), Stop);
		ClipFXGrow.gotoAndStop("stop");
		
		ClipRetry								= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "BtnReplay");
		ClipRetry.stopAll();
		ClipRetry.SetPosition(SpriteAlignment.TopRight);
		ClipRetry.visible						= false;
		
		// Must run after ClipPause, ClipTop and ClipRetry exist, because it looks up children
		// inside them. It must also run before the refresh calls below, which use the icons and
		// text fields it assigns.
		RegisterListeners();
		
		// Three copies of the same orphan effect, with the hair set to frames 1, 2 and 3 to match
		// the bronze, silver and gold cases in AddPicked.
		_FXOrphanFree1		 					= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "FX_Orphan");
		_FXOrphanFree1.NoMouse();
		_FXOrphanFree1.stopAll();
		_FXOrphanFree1.SetPosition(SpriteAlignment.Center);
		_FXOrphanFree1.visible					= false;
		
		_FXOrphanFree1.addFrameScript(_FXOrphanFree1.getFrameLabel("Stop"), Stop);
		MovieClip hair							= (MovieClip)_FXOrphanFree1.getChildByName("Head").getChildByName("Hair");
		hair.gotoAndStop(1);
		
		_FXOrphanFree2		 					= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "FX_Orphan");
		_FXOrphanFree2.NoMouse();
		_FXOrphanFree2.stopAll();
		_FXOrphanFree2.SetPosition(SpriteAlignment.Center);
		_FXOrphanFree2.visible					= false;
		_FXOrphanFree2.addFrameScript(_FXOrphanFree2.getFrameLabel("Stop"), Stop);
		hair									= (MovieClip)_FXOrphanFree2.getChildByName("Head").getChildByName("Hair");
		hair.gotoAndStop(2);

		_FXOrphanFree3		 					= new MovieClip("swf/Yuki_UI_InGame.swf" + SEPARATOR + "FX_Orphan");
		_FXOrphanFree3.NoMouse();
		_FXOrphanFree3.stopAll();
		_FXOrphanFree3.SetPosition(SpriteAlignment.Center);
		_FXOrphanFree3.visible					= false;
		_FXOrphanFree3.addFrameScript(_FXOrphanFree3.getFrameLabel("Stop"), Stop);
		hair									= (MovieClip)_FXOrphanFree3.getChildByName("Head").getChildByName("Hair");
		hair.gotoAndStop(3);
		
		// No targets are loaded yet, so _targetMoveGold is 0 and delta is 0, which marks moves as
		// over and turns them red. ResetObjectives later clears that flag and colour before it
		// refreshes again.
		UpdatePeopleVisual();
		UpdateMovesVisual();
		// Setting the move and time statuses to Gold makes UpdateShuriIcon skip a Gold request for
		// those stars until ResetObjectives sets them to Invalid.
		CurrentMoveStar							= Game.ObjectiveIconStatus.Gold;
		UpdateTime();
		CurrentTimeStar							= Game.ObjectiveIconStatus.Gold;
		
		// The cross-promo bar is hidden during play. The found object is stored only when
		// non-null, so an earlier reference is kept if the search fails.
		GameObject tempObj = GameObject.Find("CrossPromoBar");
		if(tempObj != null)
			CrossPromo = tempObj;
		if(CrossPromo != null)
			CrossPromo.SetActive(false);
		
		IsStarted								= true;
	}
	
	/// <summary>
	/// Frame script on a banner's star. The star's parent is the banner and the banner's parent is
	/// the tutorial clip, so this moves the banner to the last child index, drawing it above the
	/// other banners.
	/// </summary>
	void PushTop(CEvent evt)
	{
		if(evt == null)
			return;
		
		MovieClip mcSource	= (MovieClip)evt.target;
		if(mcSource == null)
			return;
		
		MovieClip mainClip	= mcSource.parent.parent as MovieClip;
		mainClip.setChildIndex(mcSource.parent, mainClip.numChildren-1);
		Debug.Log("SetTop");
	} 
	 
	/// <summary>
	/// Shows the tutorial.
	/// </summary>
	/// <param name='ShowButton'>
	/// If set to <c>true</c> show button.
	/// </param>
	public void ShowTutorialNormal(bool ShowButton)
	{
		// Returns early when the overlay is already on the stage, so pressing pause again does not
		// restart the banners. Accurate timing is turned off while the overlay is shown;
		// ResumeGame and the close button turn it back on. Only Banner1 plays; Banner2 and Banner3
		// wait on frame 1 until BannerEnd starts them in turn.
		if(ClipTutorial.parent == mStage)
			return;
		
		 
		mStage.addChild(ClipTutorial);
		SwfCameraManager.Instance.GetComponent<MovieClipOverlayCameraBehaviour>().useAccurateTiming				= false;
		IsInTutorial					= true;
		
		
		MovieClip child	= ClipTutorial.getChildByName("Banner1") as MovieClip;
		child.visible	= true;
		child.gotoAndPlay(1);
		child			= ClipTutorial.getChildByName("Banner2") as MovieClip;
		child.visible	= true;
		child.gotoAndStop(1);
		child			= ClipTutorial.getChildByName("Banner3") as MovieClip;
		child.visible	= true;
		child.gotoAndStop(1);
		child			= ClipTutorial.getChildByName("Bonus") as MovieClip;
		child.visible	= false;
		
		if(ShowButton)
			TimeShowTutorialButton	= Time.realtimeSinceStartup;
		else
			TimeShowTutorialButton	= -1;
		
		ClipTutorial.getChildByName("ok").visible	= false;		
	}
	
	/// <summary>
	/// Same guard and button timing as ShowTutorialNormal, but it shows only the Bonus panel and
	/// hides the three banners. It does not change the camera's accurate-timing flag.
	/// </summary>
	public void ShowTutorialBonus(bool ShowButton)
	{
		if(ClipTutorial.parent == mStage)
			return;
		
		IsInTutorial					= true;
		mStage.addChild(ClipTutorial);
		
		MovieClip child	= ClipTutorial.getChildByName("Banner1") as MovieClip;
		child.visible	= false;
		child.gotoAndStop(1);
		child			= ClipTutorial.getChildByName("Banner2") as MovieClip;
		child.visible	= false;
		child.gotoAndStop(1);
		child			= ClipTutorial.getChildByName("Banner3") as MovieClip;
		child.visible	= false;
		child.gotoAndStop(1);
		child			= ClipTutorial.getChildByName("Bonus") as MovieClip;
		child.visible	= true;
		child.gotoAndStop(1);
		
		if(ShowButton)
			TimeShowTutorialButton	= Time.realtimeSinceStartup;
		else
			TimeShowTutorialButton	= -1;
		
		ClipTutorial.getChildByName("ok").visible	= false;
	}
	
	/// <summary>
	/// Uses whichever puff clip is free. When both are free the second check overwrites the first,
	/// so _FXSmokePuff02 is chosen. The world point is raised by 1 unit before projection. Screen
	/// pixels are divided by SCALE_Y on both axes to get stage units, and y is flipped against
	/// ScreenHeightScaled because screen y grows upward. For example, screen y 100 with SCALE_Y 2
	/// gives stage y ScreenHeightScaled - 50.
	/// </summary>
	public void SmokePuffFX(Vector3 SlashPos, float scale = 1)
	{
		if(_FXSmokePuff01 == null)
			return;
		
		MovieClip effect	= null;
		
		if(_FXSmokePuff01.parent == null)
			effect	= _FXSmokePuff01;
		if(_FXSmokePuff02.parent == null)
			effect	= _FXSmokePuff02;
		
		if(effect == null)
			return;
		
		Camera camera	= GameObject.Find("Camera").GetComponent<Camera>();
		SlashPos.y		+= 1f;
		
		Vector3 screenPos		= camera.WorldToScreenPoint(SlashPos);
		screenPos.x				/= MovieClipUtils.SCALE_Y;
		screenPos.y				/= MovieClipUtils.SCALE_Y;
		

		mStage.addChild(effect);
		(effect.userData as CustomScale).scale	= scale;
		effect.scaleX							= scale;
		effect.scaleY							= scale;
		effect.gotoAndPlay(2);
		effect.x								= screenPos.x;
		effect.y								= MovieClipUtils.ScreenHeightScaled - screenPos.y;
	}
	
	/// <summary>
	/// There is only one die-smoke clip, so a request made while it is still playing is dropped.
	/// Random.Range with int arguments gives a rotation from 0 to 359 degrees.
	/// </summary>
	public void DieSmokeFX(Vector3 SlashPos, float scale = 1)
	{
		MovieClip effect	= null;
		
		if(_FXDieSmoke.parent == null)
			effect	= _FXDieSmoke;
		
		if(effect == null)
			return;
		
		Camera camera			= GameObject.Find("Camera").GetComponent<Camera>();	
		Vector3 screenPos		= camera.WorldToScreenPoint(SlashPos);
		screenPos.x				/= MovieClipUtils.SCALE_Y;
		screenPos.y				/= MovieClipUtils.SCALE_Y;
		

		mStage.addChild(effect);
		(effect.userData as CustomScale).scale	= scale;
		effect.scaleX							= scale;
		effect.scaleY							= scale;
		effect.rotation							= UnityEngine.Random.Range(0, 360);
		effect.gotoAndPlay(2);
		effect.x								= screenPos.x;
		effect.y								= MovieClipUtils.ScreenHeightScaled - screenPos.y;
	}
	
	
	/// <summary>
	/// When several clips are free, the highest-numbered one wins because later checks overwrite
	/// earlier ones. With none free and force set, it takes the clip furthest through its
	/// animation, and ties go to the lower number. For example, frames 5, 9 and 9 pick _FXSlash02.
	/// The world position is stored so Update can re-project the slash each frame as the camera
	/// moves.
	/// </summary>
	public void SlashEnemyFX(Vector3 SlashPos, float scale = 1, bool force = false)
	{
		MovieClip effect	= null;
		
		if(_FXSlash01.parent == null)
			effect	= _FXSlash01;
		if(_FXSlash02.parent == null)
			effect	= _FXSlash02;
		if(_FXSlash03.parent == null)
			effect	= _FXSlash03;
		
		if(effect == null)
		{			
			if(force)
			{
				//We need to override something...
				if(_FXSlash01.currentFrame >= _FXSlash02.currentFrame)
				{
					if(_FXSlash01.currentFrame >= _FXSlash03.currentFrame)
						effect = _FXSlash01;
					else
						effect = _FXSlash03;
				}
				else 
				{
					if(_FXSlash02.currentFrame >= _FXSlash03.currentFrame)
						effect = _FXSlash02;
					else
						effect = _FXSlash03;
				}
			}
			else
				return;
		}
		
		Camera camera			= GameObject.Find("Camera").GetComponent<Camera>();
		Vector3 screenPos		= camera.WorldToScreenPoint(SlashPos);
		screenPos.x				/= MovieClipUtils.SCALE_Y;
		screenPos.y				/= MovieClipUtils.SCALE_Y;
		

		mStage.addChild(effect);
		(effect.userData as CustomScale).scale	= scale;
		(effect.userData as CustomScale).pos	= SlashPos;
		effect.scaleX							= scale;
		effect.scaleY							= scale;
		effect.rotation							= UnityEngine.Random.Range(0, 360);
		effect.gotoAndPlay(2);
		effect.x								= screenPos.x;
		effect.y								= MovieClipUtils.ScreenHeightScaled - screenPos.y;
	}
	
	/// <summary>
	/// Resets the objectives.
	/// </summary>
	public void ResetObjectives()
	{
		// Clears the bonus-completion state that Update uses, so a new run can complete again.
		ShowTop();
		PlayingVictoryJingle 		= false;
		BonusLevelIsCompleted		= false;
		LastBonusItemPicked			= 0;
		LastBonusItemPickedTime		= Time.time;
		
		//Remove 
		if(_FXSlash01.parent != null)
			_FXSlash01.parent.removeChild(_FXSlash01);
		if(_FXSlash02.parent != null)
			_FXSlash02.parent.removeChild(_FXSlash02);
		if(_FXSlash03.parent != null)
			_FXSlash03.parent.removeChild(_FXSlash03);
		
		//TARGETS
		if(GameObject.Find("ObjectiveTarget") != null)
		{
			ObjectiveTargets currentObjectives	= GameObject.Find("ObjectiveTarget").GetComponent<ObjectiveTargets>();
			_targetPeopleGold					= currentObjectives.CollectableGold;
			_targetMoveGold						= currentObjectives.MoveGold;
			_targetTimeGold						= currentObjectives.TimerGold * 1000;
			_targetBonusGold					= currentObjectives.BonusGold;
		}
		
		MovieClip levels						= ClipPause.getChildByName("PauseBar").getChildByName("Buttons").getChildByName("Levels") as MovieClip;
		levels.gotoAndStop(1);
				
		TextField levelText						= ClipPause.getChildByName("PauseBar").getChildByName("TextLevel") as TextField;
		if(Game.currentLevelType == Game.LevelType.Bonus)
		{
			levelText.text						= string.Empty;
		}
		else
		{
			int levelNumber 							= Game.currentLevel;
			// Level numbers above 60 wrap for display; level 65 shows as 5. Bonus levels show no
			// number.
			if(levelNumber > 60)
				levelNumber 							-= 60;
			levelText.text						= levelNumber.ToString();
		}
		 
		
		IsTimeOver								= false;
		_TextTime.colorTransform 				= UnityEngine.Color.white;
		IsMoveOver 								= false;
		_TextMove.colorTransform 				= UnityEngine.Color.white;
		GameObject tempObj = GameObject.Find("CrossPromoBar");
		if(tempObj != null)
			CrossPromo = tempObj;
		if(CrossPromo != null)
			CrossPromo.SetActive(false);
				
		PeoplePicked							= 0;
		
		// The PlayerPrefs prefix uses the zero-based level, plus "B" for bonus levels. Normal
		// level 3 gives "Level2_" and bonus level 3 gives "Level2B_".
		string targetID 						= (Game.currentLevel-1).ToString();
		if(Game.currentLevelType == Game.LevelType.Bonus)
			targetID							+= "B";
		string levelKey							= "Level"+targetID+"_";
		PlayerPrefs.SetInt(levelKey+"Played", 	1);
		int star1 							= PlayerPrefs.GetInt(levelKey+"S1", 0);
		int star2 							= PlayerPrefs.GetInt(levelKey+"S2", 0);
		int star3 							= PlayerPrefs.GetInt(levelKey+"S3", 0);
		// A saved 1 shows Gold and a saved 0 shows Off; any other value leaves the icon as it is.
		// These calls are checked against the statuses from the previous run, and the Invalid
		// assignments further down then make the next status request always replay.
		if(star1 == 1)
			UpdateShuriIcon(1, Game.ObjectiveIconStatus.Gold);
		if(star1 == 0)
			UpdateShuriIcon(1, Game.ObjectiveIconStatus.Off);
		
		if(star2 == 1)
			UpdateShuriIcon(2, Game.ObjectiveIconStatus.Gold);
		if(star2 == 0)
			UpdateShuriIcon(2, Game.ObjectiveIconStatus.Off);
		
		if(star3 == 1)
			UpdateShuriIcon(3, Game.ObjectiveIconStatus.Gold);
		if(star3 == 0)
			UpdateShuriIcon(3, Game.ObjectiveIconStatus.Off);
			
		// The key gets a second underscore from the prefix, for example "Level2__Orphan1".
		// PeoplePicked starts at the sum of the three saved values, so saved orphans count again
		// in this run.
		int orphan								 = PlayerPrefs.GetInt(levelKey+"_Orphan1", 0);
		PeoplePicked							+= orphan;
		BronzeOrphanPicked						= (orphan == 1);
		BronzeOrphanPickedAlready				= false;
		
		orphan									= PlayerPrefs.GetInt(levelKey+"_Orphan2", 0);
		PeoplePicked							+= orphan;
		SilverOrphanPicked						= (orphan == 1);
		SilverOrphanPickedAlready				= false;
		
		orphan									= PlayerPrefs.GetInt(levelKey+"_Orphan3", 0);
		PeoplePicked							+= orphan;
		GoldOrphanPicked						= (orphan == 1); 
		GoldOrphanPickedAlready					= false;
		
		CurrentMoveCount 						= 0;
		BonusItemPicked 						= 0;
		// Zeroing startTime means UpdateTimeInternal returns timer until StartTimer runs.
		startTime   							= 0;
		PauseTime								= 0;
		timer									= 0;
		_TextTime.text							= "0:00";
		LatestValidTime							= 0;
		HasTimeEnded							= false;

		CurrentBonusStar						= Game.ObjectiveIconStatus.Invalid;
		CurrentPeopleStar 						= Game.ObjectiveIconStatus.Invalid;
		UpdatePeopleVisual();
				
		CurrentMoveStar 						= Game.ObjectiveIconStatus.Invalid;		
		UpdateMovesVisual();
		
		CurrentTimeStar 						= Game.ObjectiveIconStatus.Invalid;		
		UpdateTime();
		
		MovieClip NormalVisual 					= ClipTop.getChildByName("NormalLevel") as MovieClip;
		MovieClip BonusVisual 					= ClipTop.getChildByName("BonusLevel") as MovieClip;
		if(Game.currentLevelType == Game.LevelType.Bonus)
		{
			NormalVisual.visible = false;
			BonusVisual.visible = true;
		}
		else
		{
			NormalVisual.visible = true;
			BonusVisual.visible = false;			
		}
		
		_PauseSideBar.visible = false;
		_Btn_Pause.visible = true;
		
		// During the first bonus tutorial the time text is overridden with a placeholder until the
		// tutorial closes and ResetObjectives runs again.
		if(mFirstTimeTuto)
		{
			_TextTime.text							= "99:00";
		}		
	}

	/// <summary>
	/// Registers the listeners.
	/// </summary>
	private void RegisterListeners()
	{
		//Buttons
		ClipRetry.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		ClipRetry.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		ClipRetry.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		ClipRetry.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		ClipRetry.addFrameScript(ClipRetry.getFrameLabel("Up"), Stop);
		// Turning off mouse children makes each event's target the button clip itself.
		// OnButtonClicked relies on this when it compares the target to the button fields. Each
		// button's "Up" frame script stops the clip so its press animation settles.
		ClipRetry.mouseChildrenEnabled = false;
		
		_PauseSideBar							= ClipPause.getChildByName("PauseBar") as MovieClip;
		
		_Btn_Levels								= ClipPause.getChildByName("PauseBar").getChildByName("Buttons").getChildByName("Levels") as MovieClip; 
		_Btn_Levels.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_Levels.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_Levels.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_Levels.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_Levels.mouseChildrenEnabled = false;
		_Btn_Levels.addFrameScript(_Btn_Levels.getFrameLabel("Up"), Stop);
		
		_Btn_Resume																= ClipPause.getChildByName("PauseBar").getChildByName("Buttons").getChildByName("Resume") as MovieClip; 
		_Btn_Resume.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_Resume.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_Resume.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_Resume.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_Resume.mouseChildrenEnabled = false;
		_Btn_Resume.addFrameScript(_Btn_Resume.getFrameLabel("Up"), Stop);
		
		_Btn_Pause															= ClipPause.getChildByName("PauseBtn") as MovieClip; 
		_Btn_Pause.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_Pause.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_Pause.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_Pause.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_Pause.mouseChildrenEnabled = false;
		_Btn_Pause.addFrameScript(_Btn_Pause.getFrameLabel("Up"), Stop);
		
		
		_Btn_SoundOff															= ClipPause.getChildByName("PauseBar").getChildByName("Buttons").getChildByName("SoundOff") as MovieClip; 
		_Btn_SoundOff.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_SoundOff.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_SoundOff.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_SoundOff.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_SoundOff.mouseChildrenEnabled = false;
		_Btn_SoundOff.addFrameScript(_Btn_SoundOff.getFrameLabel("Up"), Stop);
		
		_Btn_SoundOn															= ClipPause.getChildByName("PauseBar").getChildByName("Buttons").getChildByName("SoundOn") as MovieClip; 
		_Btn_SoundOn.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_SoundOn.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_SoundOn.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_SoundOn.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_SoundOn.mouseChildrenEnabled = false;
		_Btn_SoundOn.addFrameScript(_Btn_SoundOn.getFrameLabel("Up"), Stop);
		
		_Btn_MusicOff															= ClipPause.getChildByName("PauseBar").getChildByName("Buttons").getChildByName("MusicOff") as MovieClip; 
		_Btn_MusicOff.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_MusicOff.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_MusicOff.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_MusicOff.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_MusicOff.mouseChildrenEnabled = false;
		_Btn_MusicOff.addFrameScript(_Btn_MusicOff.getFrameLabel("Up"), Stop);
		
		_Btn_MusicOn															= ClipPause.getChildByName("PauseBar").getChildByName("Buttons").getChildByName("MusicOn") as MovieClip; 
		_Btn_MusicOn.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_MusicOn.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_MusicOn.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_MusicOn.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_MusicOn.mouseChildrenEnabled = false;
		_Btn_MusicOn.addFrameScript(_Btn_MusicOn.getFrameLabel("Up"), Stop);
		
		
		
		//Shuri Icons
		//Top bar
		MovieClip NormalVisual					= (MovieClip)ClipTop.getChildByName("NormalLevel");
		
		// The star clips stop on "Gold", "Empty" or "Stop". UpdateShuriIcon plays "WinStar" and
		// lets the timeline run until one of these labels.
		_StarPeople 							= NormalVisual.getChildByName("StarPeople") as MovieClip; 
		_StarPeople.gotoAndStop(1);
		_StarPeople.mouseChildrenEnabled		= false;
		_StarPeople.addFrameScript(_StarPeople.getFrameLabel("Gold"), Stop);
		_StarPeople.addFrameScript(_StarPeople.getFrameLabel("Empty"), Stop);
		_StarPeople.addFrameScript(_StarPeople.getFrameLabel("Stop"), Stop);
		
		
		// The people icons start on "Empty", with hair frames 1, 2 and 3 for bronze, silver and
		// gold, as in UpdatePeopleVisual.
		_IconPeopleBronze 						= NormalVisual.getChildByName("IconPeopleBronze") as MovieClip; 
		_IconPeopleBronze.gotoAndStop("Empty");
		_IconPeopleBronze.addFrameScript(_IconPeopleBronze.getFrameLabel("Cleared"), Stop);
		MovieClip hair							= (MovieClip)_IconPeopleBronze.getChildByName("Hair"); 
		hair.gotoAndStop(1);
		
		_IconPeopleSilver 							= NormalVisual.getChildByName("IconPeopleSilver") as MovieClip; 
		_IconPeopleSilver.gotoAndStop("Empty");
		_IconPeopleSilver.addFrameScript(_IconPeopleSilver.getFrameLabel("Cleared"), Stop);
		hair										= (MovieClip)_IconPeopleSilver.getChildByName("Hair"); 
		hair.gotoAndStop(2);
		
		_IconPeopleGold 							= NormalVisual.getChildByName("IconPeopleGold") as MovieClip; 
		_IconPeopleGold.gotoAndStop("Empty");
		_IconPeopleGold.addFrameScript(_IconPeopleGold.getFrameLabel("Cleared"), Stop);
		hair										= (MovieClip)_IconPeopleGold.getChildByName("Hair"); 
		hair.gotoAndStop(3);

		
		_StarMove 								= NormalVisual.getChildByName("StarMove") as MovieClip; 
		_StarMove.mouseChildrenEnabled			= false;
		_StarMove.addFrameScript(_StarMove.getFrameLabel("Gold"), Stop);
		_StarMove.addFrameScript(_StarMove.getFrameLabel("Empty"), Stop);
		_StarMove.addFrameScript(_StarMove.getFrameLabel("Stop"), Stop);
		
		_TextMove 								= NormalVisual.getChildByName("TextMove") as TextField;
		_TextMove.text							= "0";
		
		
		_StarTime 								= NormalVisual.getChildByName("StarTime") as MovieClip;
		_StarTime.mouseChildrenEnabled			= false;
		_StarTime.addFrameScript(_StarTime.getFrameLabel("Gold"), Stop);
		_StarTime.addFrameScript(_StarTime.getFrameLabel("Stop"), Stop);
		_StarTime.addFrameScript(_StarTime.getFrameLabel("Empty"), Stop);
		_TextTime 								= NormalVisual.getChildByName("TextTime") as TextField;
		_TextTime.text							= "0:00";
		
		MovieClip BonusVisual						= (MovieClip)ClipTop.getChildByName("BonusLevel");
		BonusVisual.mouseEnabled					= false;
		BonusVisual.mouseChildrenEnabled			= false;
		_ProgressBar								= BonusVisual.getChildByName("progressbar") as MovieClip;
		_BonusObjectiveHUDGoldStar 					= _ProgressBar.getChildByName("StarBonus") as MovieClip;
		_BonusObjectiveHUDGoldStar.addFrameScript(_BonusObjectiveHUDGoldStar.getFrameLabel("Gold"), Stop);
		_BonusObjectiveHUDGoldStar.addFrameScript(_BonusObjectiveHUDGoldStar.getFrameLabel("Empty"), Stop);
		_BonusObjectiveHUDGoldStar.addFrameScript(_BonusObjectiveHUDGoldStar.getFrameLabel("Stop"), Stop);
		_BonusTimer 								= BonusVisual.getChildByName("TextTime") as TextField;
		_BonusTimer.text							= "0:00";
	}
	
	private void PauseGame()
	{
		// A time scale of 0 also freezes Time.time, so the HUD clock stops during pause without
		// calling Pause or Resume. The tutorial overlay is shown without its close button,
		// matching the level type.
		Time.timeScale 								= 0;
		SwfCameraManager.InGame.Pause();
		Game.gameIsPaused							= true;
		GameObject tempObj = GameObject.Find("CrossPromoBar");
		if(tempObj != null)
			CrossPromo = tempObj;
		if(CrossPromo != null)
			CrossPromo.SetActive(true);
		
		SwfCameraManager.Instance.PlaySound("ClickFront");
		
		_PauseSideBar.visible 						= true;
		_Btn_Pause.visible 							= false;
		
		if(Game.currentLevelType == Game.LevelType.Bonus)
		ShowTutorialBonus(false);
		else
		ShowTutorialNormal(false);
		
	}
	
	/// <summary>
	/// Undoes PauseGame and removes the tutorial overlay. If this was the first-time tutorial,
	/// ResetObjectives runs once to restore the real objective display.
	/// </summary>
	private void ResumeGame()
	{
		Time.timeScale 								= 1;
		Game.gameIsPaused							= false;
		SwfCameraManager.InGame.Resume();
		
		
		_PauseSideBar.visible 						= false;
		_Btn_Pause.visible 							= true;
		
		GameObject tempObj = GameObject.Find("CrossPromoBar");
		if(tempObj != null)
			CrossPromo = tempObj;
		if(CrossPromo != null)
			CrossPromo.SetActive(false);
		
		SwfCameraManager.Instance.PlaySound("ClickBack");
		SwfCameraManager.Instance.GetComponent<MovieClipOverlayCameraBehaviour>().useAccurateTiming				= true;
		ClipTutorial.Kill();
		if(mFirstTimeTuto)
		{
			mFirstTimeTuto = false;
			ResetObjectives();
		}
		IsInTutorial									= false;
	}
	
	private void OnButtonClicked(CEvent evt)
	{
		// Clicks are ignored while a scene is loading, and also on any clip other than the one
		// that got the mouse-down.
		if(LoadingProgressScript.IsLoading)
			return;
		
		MovieClip c = (MovieClip)evt.target;
		if(c == null) 
			return;
		
		if(c != SingleButtonFilter)
			return;
		
		c.gotoAndPlay("Selected");
		if(c == _Btn_Pause)
		{
			PauseGame();
		}
		else if(c == _Btn_Levels)
		{
			// Restores time scale and pause state before loading the level selector
			// asynchronously, so the new scene does not start frozen. Music restarts from the
			// beginning if enabled.
			Game.isAlive								= true;
			Time.timeScale 								= 1;
			Game.gameIsPaused							= false;
			SwfCameraManager.LevelSelector.JumpToTiles 	= true;
			
						
			if(Game.MusicEnabled)
			{
				SwfCameraManager.Instance.audio.time 	= 0;
				SwfCameraManager.Instance.audio.Stop();
				SwfCameraManager.Instance.audio.Play();
			}
			SwfCameraManager.Instance.GetComponent<MovieClipOverlayCameraBehaviour>().useAccurateTiming				= true;
			ClipTutorial.Kill();
			IsInTutorial									= false;
			
			SwfCameraManager.Instance.CrossPromoCam.enabled	= false;
			LoadingProgressScript.ActiveLoader 				= Application.LoadLevelAsync("LevelSelector");
			
			SwfCameraManager.Instance.PlaySound("ClickBack");
		}
		else if(c == ClipRetry)
		{
			// Retry clicks less than half a second apart are ignored, measured in scaled
			// Time.time.
			if(Time.time - LastRetry < .5f)
				return;
			LevelStarter.RetryLevel						= true;	
			Time.timeScale 								= 1;
			Game.gameIsPaused							= false;
			SwfCameraManager.InGame.Resume();

			SwfCameraManager.Instance.PlaySound("ClickBack");
			LastRetry 									= Time.time;
		}
		else if(c == _Btn_Resume)
		{
			ResumeGame();
		}
		else if(c == _Btn_SoundOff)
		{
			// The "off" buttons are shown only while their setting is disabled (see Update), so
			// clicking one turns the setting on, and the "on" buttons turn it off.
			Game.AudioEnabled 							= true;			
		}
		else if(c == _Btn_SoundOn)
		{
			Game.AudioEnabled 							= false;
		}
		else if(c == _Btn_MusicOff)
		{
			Game.MusicEnabled 							= true;			
		}
		else if(c == _Btn_MusicOn)
		{
			Game.MusicEnabled 							= false;
		}
		else if(c == _Btn_CloseTuto)
		{
			SwfCameraManager.Instance.GetComponent<MovieClipOverlayCameraBehaviour>().useAccurateTiming				= true;
			ClipTutorial.Kill();
			SwfCameraManager.Instance.PlaySound("ClickBack");
			IsInTutorial									= false;
			HUD.buttonEnabled = true;
			// Closing the tutorial on a bonus level requests a level reset, so the bonus run
			// starts fresh after the overlay.
			if(Game.currentLevelType == Game.LevelType.Bonus)
				LevelStarter.ResetLevel					= true;
			if(mFirstTimeTuto)
			{
				mFirstTimeTuto = false;
				ResetObjectives();
			}
		}
	}
	
	private void OnButtonDown(CEvent evt)
	{
		if(LoadingProgressScript.IsLoading)
			return;
		
		MovieClip c = (MovieClip)evt.target;
		if(c == null) 
			return;
		
		// Remembers the pressed clip for the click filter in OnButtonClicked.
		c.gotoAndStop("Down");		
		SingleButtonFilter 						= c;
		isButtonDown							= true;
	}
	
	private void OnButtonUp(CEvent evt)
	{
		MovieClip c = (MovieClip)evt.target;
		if(c == null) 
			return;
		
		// Fired on both mouse-up and mouse-leave, so dragging off a button also returns it to its
		// "Up" frame.
		c.gotoAndStop("Up");
	}
	
	void OnPlayStar(CEvent evt)
	{
		// Frame script on a tutorial banner. It restarts the banner's star animation and hides and
		// stops the star's coin child.
		MovieClip c	= (MovieClip)evt.target;
		
		(c.getChildByName("star") as MovieClip).gotoAndPlay(1);
		(c.getChildByName("star") as MovieClip).playAll();
		MovieClip coin	= (MovieClip)(c.getChildByName("star") as MovieClip).getChildByName("coin");
		coin.stopAll();
		coin.visible	= false;
	}
	
	private void BannerEnd(CEvent evt)
	{
		// Banner1 ending starts Banner2, and Banner2 ending starts Banner3. The banner that ended
		// is always stopped.
		MovieClip c = (MovieClip)evt.target;
		if(c == (ClipTutorial.getChildByName("Banner1") as MovieClip))
		{
			(ClipTutorial.getChildByName("Banner2") as MovieClip).gotoAndPlay(1);
		}
		
		if(c == (ClipTutorial.getChildByName("Banner2") as MovieClip))
		{
			(ClipTutorial.getChildByName("Banner3") as MovieClip).gotoAndPlay(1);
		}
		
		c.stopAll();
	}
	
	private void StopSlash(CEvent evt)
	{
		// Stopping the clip and taking it off the stage frees it, because the effect methods treat
		// a clip with no parent as available.
		MovieClip c = (MovieClip)evt.target;
		c.stop();
		
		if(c.parent != null)
			c.parent.removeChild(c);
	}
	
	private void Stop(CEvent evt)
	{
		MovieClip c = (MovieClip)evt.target;
		c.stop();
	}
	
	/// <summary>
	/// Updates the visibility.
	/// </summary>
	/// <param name='display'>
	/// Display.
	/// </param>
	public bool UpdateVisibility(bool display)
	{
		// Returns true only when the requested state already matches IsVisible. It returns false
		// when no stage is set and after any actual show or hide. When showing, the pause button
		// and sidebar are synced to the pause state on every call, even without a change.
		if(mStage == null)
			return false;
		
		if(display && _Btn_Pause != null)
		{
			_Btn_Pause.visible 						= !Game.gameIsPaused;
			_PauseSideBar.visible					= Game.gameIsPaused;
		}
		
		if(IsVisible == display)
			return true;
		if(!display)
		{
			// Hiding kills every effect clip and the three HUD clips, and leaves the tutorial
			// overlay alone.
			_FXOrphanFree1.Kill();
			_FXOrphanFree2.Kill();
			_FXOrphanFree3.Kill();
			
			_FXSlash01.Kill();
			_FXSlash02.Kill();
			_FXSlash03.Kill();
			_FXDieSmoke.Kill();
			_FXSmokePuff01.Kill();
			_FXSmokePuff02.Kill();
			
			ClipTop.Kill();
			ClipPause.Kill();
			ClipRetry.Kill();
			IsVisible = false;
		}
		else
		{
			// Clips are added in this order, so the later orphan effects draw above the top bar
			// and pause menu. The orphan effects stay hidden until AddPicked shows them.
			if(!IsStarted)
				Start();
			SwfCameraManager.Instance.CrossPromoCam.enabled	= true;
			mStage.addChild(ClipRetry);
			ClipRetry.visible								= true;
			mStage.addChild(ClipTop);
			ClipTop.visible									= true;
			ClipTop.stopAll();
			mStage.addChild(ClipPause);
			ClipPause.visible								= true;
			
			mStage.addChild(_FXOrphanFree1);
			_FXOrphanFree1.visible							= false;
			_FXOrphanFree1.stopAll();
			
			mStage.addChild(_FXOrphanFree2);
			_FXOrphanFree2.visible							= false;
			_FXOrphanFree2.stopAll();
			
			mStage.addChild(_FXOrphanFree3);
			_FXOrphanFree3.visible							= false;
			_FXOrphanFree3.stopAll();
			
			// The normal tutorial appears on non-bonus level 2, and the bonus tutorial on bonus
			// level 1. Only the bonus case records the first-time flag in PlayerPrefs.
			if(Game.currentLevel == 2 && Game.currentLevelType != Game.LevelType.Bonus)
			{
				ShowTutorialNormal(true);				
			}
			else if(Game.currentLevel == 1 && Game.currentLevelType == Game.LevelType.Bonus)
			{
				ShowTutorialBonus(true);
				PlayerPrefs.SetInt("FirstTimeBonus", 1);
				mFirstTimeTuto								= true;
				_TextTime.text							= "99:00";
			}
			IsVisible = true;
		}
		return false;
	}
	
	/// <summary>
	/// Sets the timer.
	/// </summary>
	/// <param name='_newTimer'>
	/// _new timer.
	/// </param>
	public void SetTimer(int _newTimer)
	{
		// Clearing startTime makes this value the displayed elapsed time until StartTimer is
		// called again.
		timer 												= _newTimer;
		startTime = 0;
		HasTimeEnded = false;
	}
	
	/// <summary>
	/// Starts the timer.
	/// </summary>
	public void StartTimer()
	{
		// Only the first call after a reset or SetTimer records the start; later calls leave the
		// running clock alone.
		if(startTime == 0)
		{
			HasTimeEnded 								= false;	
			startTime = Time.time;
		}
	}
	
	public void AddBonusPicked()
	{
		BonusItemPicked++;		
	}
	
	/// <summary>
	/// Adds the picked.
	/// </summary>
	/// <param name='type'>
	/// Orphan type.
	/// </param>
	/// <param name='pos'>
	/// Effect position.
	/// </param>
	public void AddPicked(CollectableItem.OrphanType type, Vector3 pos)
	{
		// The count always goes up, even for an orphan type that none of the cases match. pos.x
		// and pos.y are used directly as stage coordinates, with no camera projection unlike the
		// slash effects.
		PeoplePicked++;
		switch(type)
		{
		case CollectableItem.OrphanType.Bronze:
			BronzeOrphanPicked							= true;
			_FXOrphanFree1.x							= pos.x;
			_FXOrphanFree1.y							= pos.y;
			_FXOrphanFree1.visible						= true;
			
			_FXOrphanFree1.gotoAndPlay(1);
			break;
		case CollectableItem.OrphanType.Silver:
			SilverOrphanPicked							= true;
			_FXOrphanFree2.x							= pos.x;
			_FXOrphanFree2.y							= pos.y;
			_FXOrphanFree2.visible						= true;
			
			_FXOrphanFree2.gotoAndPlay(1);
			break;
		case CollectableItem.OrphanType.Gold:
			GoldOrphanPicked							= true;
			_FXOrphanFree3.x							= pos.x;
			_FXOrphanFree3.y							= pos.y;
			_FXOrphanFree3.visible						= true;
			_FXOrphanFree3.gotoAndPlay(1);
			break;
		}
		
		UpdatePeopleVisual();
	}
	
	/// <summary>
	/// shuriId 1 means the bonus star on bonus levels and the people star otherwise; 2 means moves
	/// and 3 means time. Any other id is ignored. Repeating the current status returns early. A
	/// status other than Gold or Off is recorded but does not change the clip.
	/// </summary>
	private void UpdateShuriIcon(int shuriId, Game.ObjectiveIconStatus objective)
	{
		MovieClip c;
		switch(shuriId)
		{
		case 1: 
			if(Game.currentLevelType == Game.LevelType.Bonus)
			{
				c								= _BonusObjectiveHUDGoldStar;
				if(CurrentBonusStar == objective)	return;
				CurrentBonusStar				= objective;
			}
			else
			{
				c								= _StarPeople;
				if(CurrentPeopleStar == objective)	return;
				CurrentPeopleStar				= objective;
			}
			break;
		case 2: 
			c									= _StarMove; 
			if(CurrentMoveStar == objective)	return;
			CurrentMoveStar						= objective;			
			break;
		case 3: 
			c									= _StarTime; 
			if(CurrentTimeStar == objective)	return;
			CurrentTimeStar						= objective;
			break;
		default:
			return;
		}
		
		switch(objective)
		{
		case Game.ObjectiveIconStatus.Gold:
			c.gotoAndPlay("WinStar");			
			break;
		case Game.ObjectiveIconStatus.Off:
			c.gotoAndStop("Empty");
			break;		
		}
	}
	
	/// <summary>
	/// An unpicked orphan puts its icon back on frame 1. A picked one moves to "Cleared" only the
	/// first time after a reset.
	/// </summary>
	private void UpdatePeopleVisual()
	{		
		if(BronzeOrphanPicked)
		{
			if(!BronzeOrphanPickedAlready)
			{
				BronzeOrphanPickedAlready						= true;
				_IconPeopleBronze.gotoAndStop("Cleared");
				MovieClip hair							= (MovieClip)_IconPeopleBronze.getChildByName("Hair"); 
				hair.gotoAndStop(1);
			}
		}
		else 
		{
			_IconPeopleBronze.gotoAndStop(1);
		}
		if(SilverOrphanPicked)
		{
			if(!SilverOrphanPickedAlready)
			{
				SilverOrphanPickedAlready						= true;
				_IconPeopleSilver.gotoAndStop("Cleared");
				MovieClip hair							= (MovieClip)_IconPeopleSilver.getChildByName("Hair"); 
				hair.gotoAndStop(2);
			}
		}
		else 
		{
			_IconPeopleSilver.gotoAndStop(1);
		}
		if(GoldOrphanPicked)
		{
			if(!GoldOrphanPickedAlready)
			{
				GoldOrphanPickedAlready						= true;
				_IconPeopleGold.gotoAndStop("Cleared");
				MovieClip hair							= (MovieClip)_IconPeopleGold.getChildByName("Hair"); 
				hair.gotoAndStop(3);
			}
		}
		else 
		{
			_IconPeopleGold.gotoAndStop(1);
		}
		
	}

	/// <summary>
	/// Hides the top.
	/// </summary>
	public void HideTop()
	{
		ClipTop.visible = false;		
	}
	
	/// <summary>
	/// Shows the top.
	/// </summary>
	public void ShowTop()
	{
		ClipTop.visible = true;		
	}
	/// <summary>
	/// Takes an absolute move count, not an increment.
	/// </summary>
	public void UpdateMoves(int current)
	{
		CurrentMoveCount 							= current;
		UpdateMovesVisual();
	}
	
	/// <summary>
	/// Updates the moves visual.
	/// </summary>
	private void UpdateMovesVisual()
	{
		// delta is the number of moves left before the gold target. For example, target 20 and 15
		// moves shows "5". Once delta reaches 0 the text turns red and shows the overshoot plus
		// one: 20 moves gives "+1" and 25 moves gives "+6". From delta -98 downward the text stays
		// at "+99". Intro levels show "1" instead of the overshoot.
		int delta = _targetMoveGold - CurrentMoveCount;
		if(!IsMoveOver && delta <= 0)
		{
			IsMoveOver 								= true;
			_TextMove.colorTransform				= new UnityEngine.Color(200f/255f,0/255f,0/255f,1);		
		}
		
		if(delta < -98)
		{
			_TextMove.text							= @"+99";
		}
		else if(delta <= 0)
		{
			if(Game.currentLevelType == Game.LevelType.Intro)
				_TextMove.text							= "1";
			else
			{
				delta--;
				_TextMove.text							= @"+"+((-1)*delta).ToString();
			}
		}
		else
			_TextMove.text								=  delta.ToString();
	}
	
	/// <summary>
	/// LatestValidTime follows Time.time only until StopTime, so the elapsed value freezes at the
	/// end. Intro levels show a placeholder while the tutorial is up; bonus levels show the
	/// remaining time.
	/// </summary>
	public void UpdateTime()
	{
		if(HasTimeEnded == false)
			LatestValidTime								= Time.time;
		
		TimeElapsed										= UpdateTimeInternal();
		
		if(Game.currentLevelType == Game.LevelType.Intro && SwfCameraManager.InGame.IsInTutorial)
		{
			_TextTime.text								="99:00";
		}
		else
		if(Game.currentLevelType == Game.LevelType.Bonus)
		{
			UpdateBonusTimeVisual();
		}
		else
		{
			UpdateTimeVisual();
		}
	}
	
	/// <summary>
	/// Elapsed milliseconds since the start. For example, a start at 10.0 and a latest time of
	/// 12.345 give 2345. The cast to int drops fractions of a millisecond.
	/// </summary>
	private int UpdateTimeInternal()
	{
		if(startTime <= 0)
			return timer;
		
		return (int)((( LatestValidTime - startTime) * 1000));
	}
	
	public void Pause()
	{
		PauseTime										= Time.time;
	}
	
	/// <summary>
	/// Pushes the start forward by the paused span. For example, pausing at 30 and resuming at 35
	/// adds 5 seconds, so that pause is not counted. It relies on Pause having recorded PauseTime
	/// first, and PauseTime is zeroed here.
	/// </summary>
	public void Resume()
	{
		startTime										+= (Time.time - PauseTime);
		PauseTime										= 0;
	}
	
	public void StopTime()
	{
		HasTimeEnded											= true;
	}
	
	public void UpdateBonusTimeVisual()
	{
		// Shows time remaining as seconds:centiseconds. For example, MaxTime 30 with 12345 ms
		// elapsed leaves 17655, shown as "17:65". The "seconds:" prefix is rebuilt only when the
		// second changes. Any negative remainder shows "0:00".
		float maxTime										= BonusEmiter.MaxTime*1000;
		float delta											= (maxTime - (TimeElapsed));
		int seconds 										= (int)(delta/1000);
		int centiseconds 									= Mathf.Abs((int)(delta % 1000)/10);
		
		string finalString									= string.Empty;
		
		if(seconds != bufferPreCentiInt)
			bufferPreCenti									= seconds + ":"; 
		
		finalString											= bufferPreCenti;
		bufferPreCentiInt									= seconds;
		if(centiseconds >= 0 && centiseconds < 100)
		{
			finalString											+= numericTable[centiseconds];
		}
		
		if(delta < 0)
			_BonusTimer.text									= "0:00";
		else
			_BonusTimer.text									= finalString;
	}
	
	public void 			UpdateTimeVisual()
	{
		if(_TextTime == null)
			return;
		
		// Counts down to the gold time and then up past it. For example, a 60000 target with 45210
		// elapsed shows "14:79", and 62500 elapsed gives delta -2500, shown as "+2:50".
		float delta											= _targetTimeGold - (TimeElapsed);
		int seconds 										= (int)(delta/1000);
		int centiseconds 									= Mathf.Abs((int)(delta % 1000)/10);
		
		if(!IsTimeOver && delta < 0)
		{
			IsTimeOver										= true;
			// In the first second past the target, seconds is still 0, the same as the last value
			// before it. Setting the cache key to 999 forces the prefix to be rebuilt with the "+"
			// sign.
			bufferPreCentiInt								= 999;
			_TextTime.colorTransform						= new UnityEngine.Color(200f/255f,0/255f,0/255f,1);	
		}
		
		string finalString									= string.Empty;
		// 100 or more seconds over the target shows a fixed "+99:99".
		if(seconds <= -100)
		{
			if(bufferPreCentiInt != 99)
				bufferPreCenti = "+99:99";
			bufferPreCentiInt	= 99;
			
			finalString 									= "+99:99";
		}
		else
		{
			if(seconds != bufferPreCentiInt)
			{
				if(delta < 0)
				{
					bufferPreCenti = "+";
					bufferPreCenti	+= ((-1)*seconds).ToString()+ @":"; 
				}
				else
					bufferPreCenti	= seconds + ":";
			}
			finalString								= bufferPreCenti;
			bufferPreCentiInt						= seconds;
			if(centiseconds >= 0 && centiseconds < 100)
			{
				if(numericTable == null) finalString+= "00";
				else finalString									+= numericTable[centiseconds];

			}		
		}
		
		// Intro levels never show less than a second left.
		if(Game.currentLevelType == Game.LevelType.Intro && seconds < 1)
			_TextTime.text									= "1:00";
		else
			_TextTime.text								= finalString;
	}
	
	/// <summary>
	/// Includes orphans restored from saved progress in ResetObjectives.
	/// </summary>
	public int 		GetPeoplePicked 			{get{return PeoplePicked;}}
	
	/// <summary>
	/// Gold once the bonus item count reaches the target; with a target of 0 this is always Gold.
	/// </summary>
	public Game.ObjectiveIconStatus 			GetBonusResult()
	{
		if(BonusItemPicked >= _targetBonusGold)
		{
			return Game.ObjectiveIconStatus.Gold;	
		}
		else return Game.ObjectiveIconStatus.Off;
	}
	
	public Game.ObjectiveIconStatus 			GetPeopleResult()
	{
		if(Game.currentLevelType == Game.LevelType.Intro)
		{
			return Game.ObjectiveIconStatus.Gold;
		}
		
		if(PeoplePicked >= _targetPeopleGold)
		{
			return Game.ObjectiveIconStatus.Gold;
		}
		else return Game.ObjectiveIconStatus.Off;
	}
	
	/// <summary>
	/// Gold needs strictly fewer moves than the target, while the time check below accepts a value
	/// equal to its target. Intro levels are always Gold.
	/// </summary>
	public Game.ObjectiveIconStatus 			GetMoveResult()
	{
		if(Game.currentLevelType == Game.LevelType.Intro)
		{
			return Game.ObjectiveIconStatus.Gold;
		}
		
		if(CurrentMoveCount < _targetMoveGold)
		{
			return Game.ObjectiveIconStatus.Gold;
		}
		else return Game.ObjectiveIconStatus.Off;
	}
	
	public Game.ObjectiveIconStatus 			GetTimeResult()
	{
		if(Game.currentLevelType == Game.LevelType.Intro)
		{
			return Game.ObjectiveIconStatus.Gold;
		}
		
		if(TimeElapsed <= _targetTimeGold)
		{
			return Game.ObjectiveIconStatus.Gold;
		}
		else return Game.ObjectiveIconStatus.Off;
	}
	
	public bool IsActive {get{return IsVisible;}}
	
	/// <summary>
	/// Per-clip data stored in each effect clip's userData. scale is set by every effect method;
	/// pos is set only for slashes and is read by UpdateSlashPosition.
	/// </summary>
	class CustomScale
	{
		public float		scale	= 1;
		public Vector3		pos;
	}
	
	/// <summary>
	/// Re-projects the slash's stored world point with the same screen-to-stage conversion as
	/// SlashEnemyFX, so the effect stays on the enemy as the camera moves.
	/// </summary>
	void UpdateSlashPosition(MovieClip SlashFX)
	{
		Camera camera			= GameObject.Find("Camera").GetComponent<Camera>();
		Vector3 screenPos		= camera.WorldToScreenPoint((SlashFX.userData as CustomScale).pos);
		screenPos.x				/= MovieClipUtils.SCALE_Y;
		screenPos.y				/= MovieClipUtils.SCALE_Y;
		SlashFX.x				= screenPos.x;
		SlashFX.y				= MovieClipUtils.ScreenHeightScaled - screenPos.y;
	}
	public void Update()
	{
		if(!IsVisible)
			return;
		// The delay is measured in real time, so it keeps counting while the game is paused at
		// time scale 0. Intro levels wait 2 seconds before the close button appears; other levels
		// show it at once. Buttons are disabled while it is hidden.
		if(IsInTutorial && TimeShowTutorialButton > 0)
		{
			float btnDelay = 0;
			if(Game.currentLevelType == Game.LevelType.Intro)
				btnDelay = 2;
			if(Time.realtimeSinceStartup - TimeShowTutorialButton > btnDelay)
			{
				ClipTutorial.getChildByName("ok").visible	= true;
				HUD.buttonEnabled = true;
			}
			else
			{
				ClipTutorial.getChildByName("ok").visible	= false;
				HUD.buttonEnabled = false;
			}
		}
			
		
		// While the level-completed screen is up, Escape leaves for the level selector, but only
		// when buttons are enabled. Otherwise Escape toggles pause while the player is alive and
		// has not won.
		if(Input.GetKeyDown(KeyCode.Escape) && SwfCameraManager.LevelCompleted.IsActive && !LoadingProgressScript.IsLoading)
		{
			if(HUD.buttonEnabled)
			{
				Game.isAlive							= true;
				Time.timeScale 							= 1;
				Game.gameIsPaused						= false;
				SwfCameraManager.LevelSelector.JumpToTiles 	= true;
				
				
				if(Game.MusicEnabled)
				{
					SwfCameraManager.Instance.audio.time 	= 0;
					SwfCameraManager.Instance.audio.Stop();
					SwfCameraManager.Instance.audio.Play();
				}
				SwfCameraManager.LevelCompleted.UpdateVisibility(false);
				LoadingProgressScript.ActiveLoader 	= Application.LoadLevelAsync("LevelSelector");
				SwfCameraManager.Instance.PlaySound("ClickBack");
			}
		}
		else if(Input.GetKeyDown(KeyCode.Escape) && Game.isAlive && !Game.isWinner)
		{
			if(!Game.gameIsPaused)
				PauseGame();
			else
				ResumeGame();
		}
	
		if(_FXSlash01.parent != null)
			UpdateSlashPosition(_FXSlash01);
		
		if(_FXSlash02.parent != null)
			UpdateSlashPosition(_FXSlash02);
		
		if(_FXSlash03.parent != null)
			UpdateSlashPosition(_FXSlash03);
		
		// Button and bar visibility is re-derived from the global state every frame, so outside
		// changes to the pause, audio or music flags show up on the next frame.
		_Btn_Pause.visible							= HUD.buttonEnabled && !Game.gameIsPaused;
		ClipRetry.visible							= HUD.buttonEnabled && !Game.gameIsPaused;

		_Btn_SoundOff.visible						= !Game.AudioEnabled;
		_Btn_SoundOn.visible						= Game.AudioEnabled;
		_Btn_Levels.visible							= Game.currentLevelType != Game.LevelType.Intro;
 		if(Game.isAlive)
		{
			ClipTop.visible 						= !Game.gameIsPaused;			
		}
		
		_Btn_MusicOff.visible						= !Game.MusicEnabled;
		_Btn_MusicOn.visible						= Game.MusicEnabled;

		ClipTop.SetPosition(SpriteAlignment.TopCenter);
		ClipRetry.SetPosition(SpriteAlignment.TopRight);
		
		// Runs only on bonus levels whose target is met and while the completion screen is not yet
		// up. The first frame disables buttons, starts the bonus effect and removes all emitters.
		// The jingle plays after 2 seconds. After 3 seconds, and once no BonusItem object remains,
		// the cleared menu opens.
		if(_BonusEmitCount != 0)
		{			
			MovieClip childClip	= _ProgressBar.getChildByName("progress") as MovieClip;
			MovieClip hook		= _ProgressBar.getChildByName("BarEndHook") as MovieClip;
			if(!SwfCameraManager.LevelCompleted.IsActive && BonusItemPicked >= _targetBonusGold && Game.currentLevelType == Game.LevelType.Bonus)
			{
				if(!BonusLevelIsCompleted)
				{
					HUD.buttonEnabled			= false;
					GameFX.ShowBonusFX(true);
					BonusLevelIsCompleted		= true;
					BonusLevelIsCompletedAtTime = Time.time;
					GameObject temp 			= GameObject.Find("BonusEmiter");
					while(temp != null)
					{
						// DestroyImmediate removes the object before the next Find; with a
						// deferred Destroy, Find would keep returning the same object and the loop
						// would not end.
						GameObject.DestroyImmediate(temp);
						temp = GameObject.Find("BonusEmiter");
					}
					temp  = GameObject.Find("BombEmiter");
					while(temp != null)
					{
						GameObject.DestroyImmediate(temp);
						temp = GameObject.Find("BombEmiter");
					}
				}
				
				if(Time.time - BonusLevelIsCompletedAtTime > 2 && !PlayingVictoryJingle)
				{
					if(Game.MusicEnabled)
						Game.VictoryJingle 			= SwfCameraManager.Instance.PlaySound("Victory");
					PlayingVictoryJingle 			= true;
				}
				
				if(GameObject.Find("BonusItem") == null && Time.time - BonusLevelIsCompletedAtTime > 3)
				{
					InGameMenus.OpenLevelClearedMenu();
					PlayingVictoryJingle 			= false;
				}
			}
			
			// Each new pickup restarts the bar interpolation. If the previous pickup was 0.5 to
			// 1.5 seconds earlier, FXGrow plays from "idle"; otherwise it plays from frame 1.
			if(LastBonusItemPicked != BonusItemPicked)
			{
				tParam								= 0;
				LastBonusItemPicked 				= BonusItemPicked;
				float delta							= Time.time - LastBonusItemPickedTime;
				if(delta > .5f && delta < 1.5f)
				{
					ClipFXGrow.gotoAndPlay("idle");
				}
				else
					ClipFXGrow.gotoAndPlay(1);
				
				LastBonusItemPickedTime				= Time.time;
			}			
			// The fill ratio is clamped to 1, then scaled by the gap between the bar and its end
			// hook. For example, 3 of 10 items with a 200-unit gap gives a TargetX of 60.
			float targ							=  (float)BonusItemPicked / (float)_targetBonusGold;
			if(targ > 1)
				targ							= 1;
			
			TargetX								= targ*(hook.x - childClip.x);
			// The lerp factor grows by a third per second, reaching 1 three seconds after the last
			// pickup. It eases only while the target is more than 2 units ahead; otherwise the bar
			// snaps to it.
			tParam								+= Time.deltaTime/3;
			if(TargetX - ClipFXGrow.x > 2)
			{
				ClipFXGrow.x						= Mathf.Lerp(ClipFXGrow.x, TargetX, tParam);
				childClip.scaleX					= Mathf.Lerp(childClip.scaleX, TargetX, tParam);			
			}
			else
			{
				ClipFXGrow.x						= TargetX;
				childClip.scaleX					= TargetX;
			}
		}
	}
	
	/// <summary>
	/// Lerp factor for the bonus bar, reset to 0 on every pickup.
	/// </summary>
	float tParam;
	bool PlayingVictoryJingle;
	
	/// <summary>
	/// Time.time when the bonus target was first met; the jingle and cleared menu are timed from
	/// it.
	/// </summary>
	float BonusLevelIsCompletedAtTime;
	/// <summary>
	/// Stops the completion setup from running more than once. ResetObjectives clears it for the
	/// next run.
	/// </summary>
	public bool BonusLevelIsCompleted;
	
	float TargetX;
	/// <summary>
	/// Pickup count seen on the previous frame, used to detect new pickups.
	/// </summary>
	int LastBonusItemPicked;
	float LastBonusItemPickedTime;
	
	/// <summary>
	/// Pads 0..9 with a leading zero, giving "00".."09", then "10".."99".
	/// </summary>
	private string[] InitSecondTable()
	{
		string[] table				= new string[100];
		for(int i = 0; i< 100; i++)
		{
			if(i < 10)
			{
				table[i]			= "0"+ i.ToString();
				continue;
			}
			table[i]				= i.ToString();
		}
		return table;
	}
	
	/// <summary>
	/// Cached "seconds:" prefix shared by both timer displays, rebuilt only when the whole-second
	/// value changes.
	/// </summary>
	public string bufferPreCenti = string.Empty;
	/// <summary>
	/// Whole-second value the cached prefix was built for. The start value cannot match a real
	/// second, so the first format always builds a prefix.
	/// </summary>
	public int bufferPreCentiInt = 99999;
}
