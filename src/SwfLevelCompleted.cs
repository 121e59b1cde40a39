/*
 * Runs the level-completed screen, built from SWF movie clips. When a level is won it saves
 * progress to PlayerPrefs: objective scores, rescued people, coins and level unlocks. It then
 * plays the star and coin animations, and Update flies each earned coin into the counter frame by
 * frame. SetStage must come first; the first UpdateVisibility(true) calls Start, which builds the
 * clips and attaches their frame scripts. OnLevelSuccess fills the _oldSave snapshot and the
 * *ScoreUpgrade fields, and Play and ProcessAnalytics then read them. Button clicks leave for the
 * level selector, retry the level or go to the next one, and hide the screen.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.geom;
using pumpkin.media;
using pumpkin.text;

/// <summary>
/// Not a MonoBehaviour, so Unity never calls Update and LateUpdate here; the owner must call them
/// each frame while the screen may be visible.
/// </summary>
public class SwfLevelCompleted
{
	public SwfLevelCompleted()
	{
	}
	
	/// <summary>
	/// Keeps the stage the clips are added to; until it is set, UpdateVisibility returns false and
	/// shows nothing.
	/// </summary>
	public void SetStage(Stage stage)
	{
		mStage = stage;
	}
	
	/// <summary>
	/// Builds both clips, attaches every frame script and loads the coin balance. UpdateVisibility
	/// calls it once, on first display, and IsStarted stops it from running again.
	/// </summary>
	public void Start()
	{		
		ClipLevelCompleted = new MovieClip("swf/Yuki_UI_LevelCompleted.swf:LevelCompleted");
		ClipLevelCompleted.stopAll();
		MovieClipUtils.SetPosition(ClipLevelCompleted, SpriteAlignment.Center);
		MovieClipUtils.NoMouse(ClipLevelCompleted.getChildByName("Stars") as MovieClip);
		
		ClipCoinsCounter = new MovieClip("swf/Yuki_UI_Loading.swf:CoinsCounter");
		MovieClipUtils.NoMouse(ClipCoinsCounter);
		ClipCoinsCounter.stopAll();		
		// Frame 1 is the idle counter; Update plays "new_coin" from here each time a coin lands.
		ClipCoinsCounter.gotoAndStop(1);
		ClipCoinsCounter.addFrameScript(ClipCoinsCounter.getFrameLabel("stop"), Stop);
		// Stops playback on the frame just before the "Spended_coin" label, so an animation
		// started earlier on the timeline halts before it enters that segment.
		ClipCoinsCounter.addFrameScript(ClipCoinsCounter.getFrameLabel("Spended_coin")-1, Stop);
		
		UpdateCoins();
				
		RegisterListeners();

		IsStarted = true;
	}
	
	/// <summary>
	/// Shows the saved balance, or 0 when none is stored. Update and AnimateCoin later read this
	/// text back with int.Parse, so it must stay a plain integer.
	/// </summary>
	void UpdateCoins()
	{
		int coinRemaining = PlayerPrefs.GetInt("CoinRemaining",0);
		TextField coinsTxt = ClipCoinsCounter.getChildByName("CoinsTxt") as TextField;
		coinsTxt.text = coinRemaining.ToString();
	}
	
	void RegisterListeners()
	{		
		// default bg
		(ClipLevelCompleted.getChildByName("bg") as MovieClip).gotoAndStop(1);
		
		// Every star clip has mouse input turned off, so the stars take no clicks or touches over
		// the result panel.
		MovieClip leftStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("LeftStar") as MovieClip;		
		leftStar.mouseEnabled = false;
		leftStar.mouseChildrenEnabled = false;
		
		MovieClip midStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("MidStar") as MovieClip;		
		midStar.mouseEnabled = false;
		midStar.mouseChildrenEnabled = false;
		
		MovieClip rightStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("RightStar") as MovieClip;				
		rightStar.mouseEnabled = false;
		rightStar.mouseChildrenEnabled = false;
		
		// Stop effect on platforms
		MovieClip subClip = midStar.getChildByName("Off") as MovieClip;
		// Each old star has an "Off" and a "Gold" layer. Both stop at "stop", and they play the
		// failure or success sound at their own label; Play decides which layer is shown and which
		// one runs.
		subClip.addFrameScript(subClip.getFrameLabel("stop"), Stop);
		subClip.addFrameScript(subClip.getFrameLabel("Failed"), PlaySoundFailed);
		subClip = midStar.getChildByName("Gold") as MovieClip;
		subClip.addFrameScript(subClip.getFrameLabel("stop"), Stop);
		subClip.addFrameScript(subClip.getFrameLabel("Success"), PlaySoundSuccess);
		
		subClip = leftStar.getChildByName("Off") as MovieClip;
		subClip.addFrameScript(subClip.getFrameLabel("stop"), Stop);
		subClip.addFrameScript(subClip.getFrameLabel("Failed"), PlaySoundFailed);
		subClip = leftStar.getChildByName("Gold") as MovieClip;
		subClip.addFrameScript(subClip.getFrameLabel("stop"), Stop);
		subClip.addFrameScript(subClip.getFrameLabel("Success"), PlaySoundSuccess);
		
		subClip = rightStar.getChildByName("Off") as MovieClip;
		subClip.addFrameScript(subClip.getFrameLabel("stop"), Stop);
		subClip.addFrameScript(subClip.getFrameLabel("Failed"), PlaySoundFailed);
		subClip = rightStar.getChildByName("Gold") as MovieClip;
		subClip.addFrameScript(subClip.getFrameLabel("stop"), Stop);
		subClip.addFrameScript(subClip.getFrameLabel("Success"), PlaySoundSuccess);

		MovieClip newLeftStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("NewLeftStar") as MovieClip;
		newLeftStar.mouseEnabled = false;
		newLeftStar.mouseChildrenEnabled = false;
		// The New*Star clips are the animations for newly earned stars. At their labels they pop
		// their coin, raise themselves above their siblings, play the landing and currency sounds,
		// and finally stop.
		newLeftStar.addFrameScript(newLeftStar.getFrameLabel("CoinPop"), CoinPop);
		newLeftStar.addFrameScript(newLeftStar.getFrameLabel("PushTop"), PushTop);		
		newLeftStar.addFrameScript(newLeftStar.getFrameLabel("Sound_Contact"), StarLanSound);
		newLeftStar.addFrameScript(newLeftStar.getFrameLabel("CurrencyPop"), CurrencyPopSound);
		
		
		newLeftStar.addFrameScript(newLeftStar.getFrameLabel("Stop"), Stop);
		
		subClip = newLeftStar.getChildByName("coin") as MovieClip;
		subClip.gotoAndStop(1);
		subClip.addFrameScript(subClip.getFrameLabel("Stop"), Stop);
		// The inner "coins" clip is the object that flies. When its timeline reaches "stop",
		// StartCoinMovement sets the move flag that Update polls.
		_Coin1 = subClip.getChildByName("coins") as MovieClip;
		_Coin1.gotoAndStop(1);
		_Coin1.addFrameScript(_Coin1.getFrameLabel("stop"), StartCoinMovement);
		newLeftStar.userData = _Coin1;
		
		MovieClip newMidStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("NewMidStar") as MovieClip;
		newMidStar.mouseEnabled = false;
		newMidStar.mouseChildrenEnabled = false;
		newMidStar.addFrameScript(newMidStar.getFrameLabel("CoinPop"), CoinPop);
		newMidStar.addFrameScript(newMidStar.getFrameLabel("PushTop"), PushTop);		
		newMidStar.addFrameScript(newMidStar.getFrameLabel("Sound_Contact"), StarLanSound);
		newMidStar.addFrameScript(newMidStar.getFrameLabel("CurrencyPop"), CurrencyPopSound);
		
		newMidStar.addFrameScript(newMidStar.getFrameLabel("Stop"), Stop);
		
		subClip = newMidStar.getChildByName("coin") as MovieClip;
		subClip.gotoAndStop(1);
		subClip.addFrameScript(subClip.getFrameLabel("Stop"), Stop);
		_Coin2 = subClip.getChildByName("coins") as MovieClip;
		_Coin2.gotoAndStop(1);
		_Coin2.addFrameScript(_Coin2.getFrameLabel("stop"), StartCoinMovement);
		newMidStar.userData = _Coin2;
		
		// These six extra coins belong to the middle new star and are used only on bonus levels.
		// Only _Coin2B1 starts movement, because its frame script sets the shared _Coin2Move flag,
		// and that one flag drives all six through AnimateCoin. The other five just stop.
		subClip = newMidStar.getChildByName("coin2B1") as MovieClip;
		subClip.gotoAndStop(1);
		subClip.addFrameScript(subClip.getFrameLabel("Stop"), Stop);
		_Coin2B1 = subClip.getChildByName("coins") as MovieClip;
		_Coin2B1.gotoAndStop(1);
		_Coin2B1.addFrameScript(_Coin2B1.getFrameLabel("stop"), StartCoinMovement);		
		
		subClip = newMidStar.getChildByName("coin2B2") as MovieClip;
		subClip.gotoAndStop(1);
		subClip.addFrameScript(subClip.getFrameLabel("Stop"), Stop);
		_Coin2B2 = subClip.getChildByName("coins") as MovieClip;
		_Coin2B2.gotoAndStop(1);
		_Coin2B2.addFrameScript(_Coin2B2.getFrameLabel("stop"), Stop);
		
		subClip = newMidStar.getChildByName("coin2B3") as MovieClip;
		subClip.gotoAndStop(1);
		subClip.addFrameScript(subClip.getFrameLabel("Stop"), Stop);
		_Coin2B3 = subClip.getChildByName("coins") as MovieClip;
		_Coin2B3.gotoAndStop(1);
		_Coin2B3.addFrameScript(_Coin2B3.getFrameLabel("stop"), Stop);
		
		subClip = newMidStar.getChildByName("coin2B4") as MovieClip;
		subClip.gotoAndStop(1);
		subClip.addFrameScript(subClip.getFrameLabel("Stop"), Stop);
		_Coin2B4 = subClip.getChildByName("coins") as MovieClip;
		_Coin2B4.gotoAndStop(1);
		_Coin2B4.addFrameScript(_Coin2B4.getFrameLabel("stop"), Stop);
		
		subClip = newMidStar.getChildByName("coin2B5") as MovieClip;
		subClip.gotoAndStop(1);
		subClip.addFrameScript(subClip.getFrameLabel("Stop"), Stop);
		_Coin2B5 = subClip.getChildByName("coins") as MovieClip;
		_Coin2B5.gotoAndStop(1);
		_Coin2B5.addFrameScript(_Coin2B5.getFrameLabel("stop"), Stop);
		
		subClip = newMidStar.getChildByName("coin2B6") as MovieClip;
		subClip.gotoAndStop(1);
		subClip.addFrameScript(subClip.getFrameLabel("Stop"), Stop);
		_Coin2B6 = subClip.getChildByName("coins") as MovieClip;
		_Coin2B6.gotoAndStop(1);
		_Coin2B6.addFrameScript(_Coin2B6.getFrameLabel("stop"), Stop);
		

		
		MovieClip newRightStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("NewRightStar") as MovieClip;
		newRightStar.mouseEnabled = false;
		newRightStar.mouseChildrenEnabled = false;
		newRightStar.addFrameScript(newRightStar.getFrameLabel("CoinPop"), CoinPop);
		newRightStar.addFrameScript(newRightStar.getFrameLabel("PushTop"), PushTop);		
		newRightStar.addFrameScript(newRightStar.getFrameLabel("Sound_Contact"), StarLanSound);
		newRightStar.addFrameScript(newRightStar.getFrameLabel("CurrencyPop"), CurrencyPopSound);
		
		newRightStar.addFrameScript(newRightStar.getFrameLabel("Stop"), Stop);
		
		subClip = newRightStar.getChildByName("coin") as MovieClip;
		subClip.gotoAndStop(1);
		subClip.addFrameScript(subClip.getFrameLabel("Stop"), Stop);
		_Coin3 = subClip.getChildByName("coins") as MovieClip;		
		_Coin3.gotoAndStop(1);
		_Coin3.addFrameScript(_Coin3.getFrameLabel("stop"), StartCoinMovement);
		newRightStar.userData = _Coin3;
		
		
		// Prepare buttons
		_Btn_Meta = ClipLevelCompleted.getChildByName("Buttons").getChildByName("Meta") as MovieClip;		
		// Down shows the "Down" frame, leave and up return to "Up", and click runs the action.
		// Child mouse input is off, so events are not sent from inner clips and evt.target stays
		// the button clip that the handlers compare against.
		_Btn_Meta.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_Meta.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_Meta.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_Meta.addEventListener(MouseEvent.CLICK, OnButtonClicked);		
		_Btn_Meta.mouseChildrenEnabled = false;
		// Frame 2 holds the unlock intro clip. The button goes there just long enough to reach
		// child 0 and attach MetaIntroEnded, then returns to frame 1, the state used when the coin
		// balance is below the lowest cost.
		_Btn_Meta.gotoAndStop(2);
		subClip = _Btn_Meta.getChildAt(0) as MovieClip;
		subClip.addFrameScript(subClip.getFrameLabel("stop"), MetaIntroEnded);
		_Btn_Meta.gotoAndStop(1);
		
		// The nested "Meta" clip holds the visible Up, Down and Selected states of this button,
		// which is why the handlers redirect to it.
		subClip = subClip.getChildByName("Meta") as MovieClip;
		subClip.addFrameScript(subClip.getFrameLabel("Up"), Stop);

		_Btn_Levels = ClipLevelCompleted.getChildByName("Buttons").getChildByName("Levels") as MovieClip;		
		_Btn_Levels.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_Levels.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_Levels.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_Levels.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_Levels.mouseChildrenEnabled = false;
		_Btn_Levels.addFrameScript(_Btn_Levels.getFrameLabel("Up"), Stop);
		
		_Btn_Retry = ClipLevelCompleted.getChildByName("Buttons").getChildByName("Retry") as MovieClip;		
		_Btn_Retry.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_Retry.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_Retry.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_Retry.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_Retry.mouseChildrenEnabled = false;
		_Btn_Retry.addFrameScript(_Btn_Retry.getFrameLabel("Up"), Stop);
		
		_Btn_Next = ClipLevelCompleted.getChildByName("Buttons").getChildByName("Next") as MovieClip;		
		_Btn_Next.addEventListener(MouseEvent.MOUSE_DOWN, OnButtonDown);
		_Btn_Next.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonUp);
		_Btn_Next.addEventListener(MouseEvent.MOUSE_UP, OnButtonUp);
		_Btn_Next.addEventListener(MouseEvent.CLICK, OnButtonClicked);
		_Btn_Next.mouseChildrenEnabled = false;
		_Btn_Next.addFrameScript(_Btn_Next.getFrameLabel("Up"), Stop);
	}
	
	/// <summary>
	/// Does nothing while a scene load is in progress. Each branch first plays "Selected" on the
	/// clicked button, then resets time scale and pause so the next scene starts unpaused.
	/// </summary>
	void OnButtonClicked(CEvent evt)
	{
		if(LoadingProgressScript.IsLoading)
			return;
		
		MovieClip clicked = evt.target as MovieClip;
		if(clicked == null)
			return;

		if(clicked == _Btn_Meta)
		{
			MovieClip subClip = (clicked.getChildAt(0) as MovieClip).getChildByName("Meta") as MovieClip;
			subClip.gotoAndPlay("Selected");
		}
		else
		{
			clicked.gotoAndPlay("Selected");
		}
		
		if(clicked == _Btn_Meta)
		{	
			SwfCameraManager.Instance.PlaySound ("ClickBack");
			Time.timeScale = 1.0f;
			Game.gameIsPaused = false;
			if(Game.MusicEnabled)
			{
				SwfCameraManager.Instance.audio.time = 0.0f;
				SwfCameraManager.Instance.audio.Stop();
				SwfCameraManager.Instance.audio.Play();
			}
			
			// These two flags tell the level selector which view to open: Meta opens meta, Levels
			// opens tiles.
			SwfCameraManager.LevelSelector.JumpToTiles = false;
			SwfCameraManager.LevelSelector.JumpToMeta = true;
			BackToLevelSelector();
			UpdateVisibility(false);
		}
		else if(clicked == _Btn_Levels)
		{			
			SwfCameraManager.Instance.PlaySound ("ClickBack");
			Time.timeScale = 1.0f;
			Game.gameIsPaused = false;
			if(Game.MusicEnabled)
			{
				SwfCameraManager.Instance.audio.time = 0.0f;
				SwfCameraManager.Instance.audio.Stop();
				SwfCameraManager.Instance.audio.Play();
			}			
			
			SwfCameraManager.LevelSelector.JumpToTiles = true;
			SwfCameraManager.LevelSelector.JumpToMeta = false;
			BackToLevelSelector();
			UpdateVisibility(false);
		}
		else if(clicked == _Btn_Retry)
		{
			// Retry loads no scene itself; it only sets RetryLevel and LaunchSource, resets the
			// game state and hides this screen.
			LevelStarter.RetryLevel = true;
	        Time.timeScale = 1.0f;
	        Game.gameIsPaused = false;
	        SwfCameraManager.InGame.Resume(); // Just in case we had started a tutorial at end of last run in same level
			SwfCameraManager.Instance.PlaySound ("ClickFront");
			Game.isAlive = true; // Just in case we die during the closing phase
			Game.gameIsPaused = false;
			Game.Reset();
			LevelStarter.LaunchSource = "Retry";
			UpdateVisibility(false);
		}
		else if(clicked == _Btn_Next)
		{
			SwfCameraManager.Instance.PlaySound ("ClickFront");
			Game.isAlive = true; // Just in case we die during the closing phase
			Time.timeScale = 1.0f;
	        Game.gameIsPaused = false;
			Game.Reset ();

			// Level 60 leads to the outro instead of another level; LateUpdate shows the VIDEO
			// label on this button for the same level.
			if(Game.currentLevel == 60)
			{
				BackToLevelSelector();

				SwfCameraManager.Instance.StartOutro();
				// Start the outro
				UpdateVisibility(false);
				return;
			}
			
			LevelStarter.LaunchSource = "Next";
			int chapterBeforeLevelIncrement = 0;
			
			if(Game.currentLevelType == Game.LevelType.Bonus)
			{
				// On a bonus level, currentLevel holds the bonus index, and the next standard
				// level is index*4+1. For example, bonus 3 gives level 13, and chapter (13-1)/12 =
				// 1. Bonus 15 gives 61 and bonus 18 gives 73; both go back to the selector instead
				// of loading.
				int oldLevel = Game.currentLevel;
				Game.currentLevel *= 4;
				Game.currentLevel++;
				Game.currentLevelType = Game.LevelType.Standard;
				
				chapterBeforeLevelIncrement = (Game.currentLevel-1)/12;
				if (!SwfCameraManager.LevelSelector.IsExtensionChapter)
				{
					SwfCameraManager.LevelSelector.ForcePage(chapterBeforeLevelIncrement);
				}
				
				SwfCameraManager.LevelSelector.JumpToTiles = true;
				SwfCameraManager.LevelSelector.JumpToMeta = false;
				
				if(oldLevel == 15 || oldLevel == 18)
				{
					// Last bonus of a chapter
					BackToLevelSelector();
				}
				else
				{
					// The loading screen name is "Level" + environment enum value + "_" + level;
					// environment 2, level 13 gives "Level2_13".
					InGameMenus.OpenLoadingScreen("Level"+((int)Game.currentLevelEnvironment).ToString()+"_"+Game.currentLevel.ToString());
				}
			}
			else if(Game.currentLevel <= 0)
			{
				// With a level of 0 or below there is no next level to load, so it returns to the
				// selector with neither jump flag set.
				SwfCameraManager.LevelSelector.JumpToTiles = false;
				SwfCameraManager.LevelSelector.JumpToMeta = false;
				BackToLevelSelector();
			}
			else if(Game.currentLevel%4 == 0)
			{
				// No more standard levels > Back to level selector
				Game.currentLevel++;
				SwfCameraManager.LevelSelector.JumpToTiles = true;
				SwfCameraManager.LevelSelector.JumpToMeta = false;
				BackToLevelSelector();
			}
			else
			{
				Game.currentLevel++;
				// Above 72 there is no standard level to load, so the game goes back to the
				// selector.
				if(Game.currentLevel > 72)
				{
					BackToLevelSelector();
				}
				else
				{
					InGameMenus.OpenLoadingScreen("Level"+((int)Game.currentLevelEnvironment).ToString()+"_"+Game.currentLevel.ToString());
				}
			}
			
			UpdateVisibility(false);
		}	
	}
	
	/// <summary>
	/// Clears the pause and playable flags, then starts the async load of the "LevelSelector" scene
	/// and stores the operation in LoadingProgressScript.ActiveLoader.
	/// </summary>
	void BackToLevelSelector()
	{		
		Game.gameIsPaused = false;
		Game.gameIsPlayable = false;
		LoadingProgressScript.ActiveLoader = Application.LoadLevelAsync("LevelSelector");
	}
	
	/// <summary>
	/// Must run after OnLevelSuccess, because it reads the _oldSave snapshot and the upgrade fields
	/// from that call. A try counter goes up only while its objective had never been gold before
	/// this run, so it counts the attempts needed to get gold.
	/// </summary>
	void ProcessAnalytics(string LevelKey)
	{
		// Score for total try
		if(_oldSaveS1 == SCORE_STATUS_NONE)
		{
			int levelTotalTry1 = PlayerPrefs.GetInt(LevelKey+"T1",0);
			levelTotalTry1++;
			PlayerPrefs.SetInt(LevelKey+"T1",levelTotalTry1);
		}
		
		if(_oldSaveS2 == SCORE_STATUS_NONE)
		{
			int levelTotalTry2 = PlayerPrefs.GetInt(LevelKey+"T2",0);
			levelTotalTry2++;
			PlayerPrefs.SetInt(LevelKey+"T2",levelTotalTry2);
		}
		
		if(_oldSaveS3 == SCORE_STATUS_NONE)
		{
			int levelTotalTry3 = PlayerPrefs.GetInt(LevelKey+"T3",0);
			levelTotalTry3++;
			PlayerPrefs.SetInt(LevelKey+"T3",levelTotalTry3);
		}
		
		// The total-try event is sent once per level; the TTSent flag blocks repeats. The TT count
		// is only read here.
		if(PlayerPrefs.GetInt(LevelKey+"TTSent",0) == 0)
		{	
			int levelTotalTry = PlayerPrefs.GetInt(LevelKey+"TT",0);
			GoogleUniversalAnalytics.Instance.sendEventHit("Gameplay_LevelComplete",  "TotalTry", LevelKey, levelTotalTry);
			PlayerPrefs.SetInt(LevelKey+"TTSent",1);
		}
		
		// The counters were incremented above, so the sent value includes this run. A first gold
		// S1 on the third try finds T1 at 2, raises it to 3 and sends 3. Bonus results reuse the
		// T1 counter.
		int tries = 0;
		if(BonusScoreUpgrade == 1)
		{
			tries = PlayerPrefs.GetInt(LevelKey+"T1",0);
			GoogleUniversalAnalytics.Instance.sendEventHit("Gameplay_LevelComplete","Got_SB", LevelKey, tries );
		}
		
		if(CollectableScoreUpgrade == 1)
		{
			tries = PlayerPrefs.GetInt(LevelKey+"T1",0);
			GoogleUniversalAnalytics.Instance.sendEventHit("Gameplay_LevelComplete","Got_S1", LevelKey, tries );
		}
		
		if(MoveScoreUpgrade == 1)
		{
			tries = PlayerPrefs.GetInt(LevelKey+"T2",0);
			GoogleUniversalAnalytics.Instance.sendEventHit("Gameplay_LevelComplete","Got_S2", LevelKey, tries );
		}
		
		if(TimeScoreUpgrade == 1)
		{
			tries = PlayerPrefs.GetInt(LevelKey+"T3",0);
			GoogleUniversalAnalytics.Instance.sendEventHit("Gameplay_LevelComplete","Got_S3", LevelKey, tries );
		}

		// Send finish score
		string win = string.Empty;	
		// Builds one digit per objective, 1 for gold. Bonus levels give one digit; standard levels
		// give people, move and time in that order, so gold, not gold, gold gives "101".
		if(Game.currentLevelType == Game.LevelType.Bonus)
		{
			if(SwfCameraManager.InGame.GetBonusResult() == Game.ObjectiveIconStatus.Gold)
			{
				win+="1";
			}
			else
			{
				win+="0";
			}
		}
		else
		{
			if(SwfCameraManager.InGame.GetPeopleResult() == Game.ObjectiveIconStatus.Gold)
			{
				win+="1";
			}
			else
			{
				win+="0";
			}
			
			if(SwfCameraManager.InGame.GetMoveResult() == Game.ObjectiveIconStatus.Gold)
			{
				win+="1";
			}
			else
			{
				win+="0";
			}
			
			if(SwfCameraManager.InGame.GetTimeResult() == Game.ObjectiveIconStatus.Gold)
			{
				win+="1";
			}
			else
			{
				win+="0";
			}
		}

		// Elapsed time is cast to int, which drops the fraction of a second.
		GoogleUniversalAnalytics.Instance.sendEventHit("Gameplay_LevelWin", LevelKey, win, (int)SwfCameraManager.InGame.TimeElapsed );
	}
	
	/// <summary>
	/// The order of steps matters: the old saved scores are read before any new score is written,
	/// the upgrade fields are set before Play uses them, and analytics run last.
	/// </summary>
	public void OnLevelSuccess()
	{
		//Quality check. Mark this user "played once"
		int playerPlayedOnce = PlayerPrefs.GetInt("PlayedOnce",0);
		if(playerPlayedOnce == 0)
		{
			PlayerPrefs.SetInt("PlayedOnce",1);
		}
		
		// reset buttons
		_Btn_Next.gotoAndStop("Up");
		_Btn_Meta.gotoAndStop("Up");
		_Btn_Retry.gotoAndStop("Up");
		_Btn_Levels.gotoAndStop("Up");
		
		UpdateCoins();
		// reset coins
		_Coin1.visible = false;
		// All coins start hidden and still, with move counters at zero; CoinPop shows them again
		// when the star animation reaches its label.
		_Coin2.visible = false;
		_Coin3.visible = false;
		_Coin1Move = false;
		_Coin2Move = false;
		_Coin3Move = false;
		Coin1MoveCounter = 0;
		Coin2MoveCounter = 0;
		Coin3MoveCounter = 0;
		_Coin1.gotoAndStop(1);
		_Coin2.gotoAndStop(1);
		_Coin3.gotoAndStop(1);
	
		_Coin2B1.gotoAndStop(1);
		_Coin2B2.gotoAndStop(1);
		_Coin2B3.gotoAndStop(1);
		_Coin2B4.gotoAndStop(1);
		_Coin2B5.gotoAndStop(1);
		_Coin2B6.gotoAndStop(1);
		_Coin2B1.visible = false;
		_Coin2B2.visible = false;
		_Coin2B3.visible = false;
		_Coin2B4.visible = false;
		_Coin2B5.visible = false;
		_Coin2B6.visible = false;
		
		if(Game.currentLevelType == Game.LevelType.Bonus)
		{
			// Change background
			(ClipLevelCompleted.getChildByName("bg") as MovieClip).gotoAndStop(2);
		}
		else
		{
			(ClipLevelCompleted.getChildByName("bg") as MovieClip).gotoAndStop(1);
		}

		// currentLevel is one past the completed level here. A standard level 5 gives the key
		// "Level4_"; a bonus gives "Level4B_".
		string levelNumber = (Game.currentLevel-1).ToString();
		if(Game.currentLevelType == Game.LevelType.Bonus)
		{
			levelNumber+="B";
		}
		string levelKey = "Level"+ levelNumber +"_";
		
		// send to Google Analytics
		GoogleUniversalAnalytics.Instance.sendAppScreenHit("Level_"+levelNumber+"_Completed");
		
		_oldSaveS1 = PlayerPrefs.GetInt(levelKey+"S1", SCORE_STATUS_NONE);
		_oldSaveS2 = PlayerPrefs.GetInt(levelKey+"S2", SCORE_STATUS_NONE);
		_oldSaveS3 = PlayerPrefs.GetInt(levelKey+"S3", SCORE_STATUS_NONE);
		
		// A person counts as new only if this run picked them up and the saved flag for this level
		// is still 0. Picking up two people already saved plus one new person adds 1 to the total.
		int newOrphans = 0;
		int bronzeOrphanPicked = PlayerPrefs.GetInt(levelKey+"_Orphan1",0);
		if(bronzeOrphanPicked == 0 && SwfCameraManager.InGame.BronzeOrphanPicked)
			newOrphans++;

		int silverOrphanPicked = PlayerPrefs.GetInt(levelKey+"_Orphan2",0);
		if(silverOrphanPicked == 0 && SwfCameraManager.InGame.SilverOrphanPicked)
			newOrphans++;

		int goldOrphanPicked = PlayerPrefs.GetInt(levelKey+"_Orphan3",0);
		if(goldOrphanPicked == 0 && SwfCameraManager.InGame.GoldOrphanPicked)
			newOrphans++;
		
		if(newOrphans > 0)
		{
			int totalSavedPeople = PlayerPrefs.GetInt(TOTAL_SAVED_PEOPLE_PREF,0);
			totalSavedPeople += newOrphans;
			PlayerPrefs.SetInt(TOTAL_SAVED_PEOPLE_PREF,totalSavedPeople);			
		}
		
		
		// The flags are written after the counting, so a replay that picks up the same people adds
		// nothing.
		if(SwfCameraManager.InGame.BronzeOrphanPicked)
		{
			PlayerPrefs.SetInt(levelKey+"_Orphan1",1);
		}
		
		if(SwfCameraManager.InGame.SilverOrphanPicked)
		{
			PlayerPrefs.SetInt(levelKey+"_Orphan2",1);
		}
		
		if(SwfCameraManager.InGame.GoldOrphanPicked)
		{
			PlayerPrefs.SetInt(levelKey+"_Orphan3",1);
		}
		
		// The level is marked as succeeded (2) every time it is won.
		PlayerPrefs.SetInt(levelKey+"Status",STATUS_SUCCESS);

		// All upgrades reset to 0, so a category that is not improved below gives no coins and no
		// new-star animation.
		CollectableScoreUpgrade = 0;
		MoveScoreUpgrade = 0;
		TimeScoreUpgrade = 0;
		BonusScoreUpgrade = 0;
		int coinRemaining = 0;
		if(Game.currentLevelType != Game.LevelType.Bonus)
		{
			Game.ObjectiveIconStatus result1 = SwfCameraManager.InGame.GetPeopleResult();
			Game.ObjectiveIconStatus result2 = SwfCameraManager.InGame.GetMoveResult();
			Game.ObjectiveIconStatus result3 = SwfCameraManager.InGame.GetTimeResult();
		
			int scoreStatus = SCORE_STATUS_NONE;
			// Maps Off to SCORE_STATUS_NONE and Gold to SCORE_STATUS_GOLD.
			switch(result1)
			{
			case Game.ObjectiveIconStatus.Off:
				scoreStatus = SCORE_STATUS_NONE;
				break;
			case Game.ObjectiveIconStatus.Gold:
				scoreStatus = SCORE_STATUS_GOLD;
				break;
			}
			
			// Saves only an improvement. With statuses of 0 and 1, each upgrade is 0 or 1: one
			// coin for each objective that turns gold for the first time.
			if(scoreStatus > _oldSaveS1)
			{
				PlayerPrefs.SetInt(levelKey+"S1", scoreStatus);
				CollectableScoreUpgrade = scoreStatus - _oldSaveS1;
			}
			
			switch(result2)
			{
			case Game.ObjectiveIconStatus.Off:
				scoreStatus = SCORE_STATUS_NONE;
				break;
			case Game.ObjectiveIconStatus.Gold:
				scoreStatus = SCORE_STATUS_GOLD;
				break;
			}
			
			if(scoreStatus > _oldSaveS2)
			{
				PlayerPrefs.SetInt(levelKey+"S2", scoreStatus);
				MoveScoreUpgrade = scoreStatus - _oldSaveS2;
			}
			
			switch(result3)
			{
			case Game.ObjectiveIconStatus.Off:
				scoreStatus = SCORE_STATUS_NONE;
				break;
			case Game.ObjectiveIconStatus.Gold:
				scoreStatus = SCORE_STATUS_GOLD;
				break;
			}
			
			if(scoreStatus > _oldSaveS3)
			{
				TimeScoreUpgrade = scoreStatus - _oldSaveS3;
				PlayerPrefs.SetInt(levelKey+"S3", scoreStatus);
			}
			
			// Intro levels give every objective that is not yet saved as gold, whatever the
			// result: a first clear gives 3 coins, a replay with all three saved gives 0. The
			// button bar uses frame 2 on these levels.
			if(Game.currentLevelType == Game.LevelType.Intro)
			{
				// Tutorials have free scores
				CollectableScoreUpgrade = SCORE_STATUS_GOLD - _oldSaveS1;
				MoveScoreUpgrade = SCORE_STATUS_GOLD - _oldSaveS2;
				TimeScoreUpgrade = SCORE_STATUS_GOLD - _oldSaveS3;
				(ClipLevelCompleted.getChildByName("Buttons") as MovieClip).gotoAndStop(2);
			}
			else
			{
				(ClipLevelCompleted.getChildByName("Buttons") as MovieClip).gotoAndStop(1);
			}
			// CoinRemaining is the balance that can be spent, and CoinTotal is the lifetime count.
			int newCoinsCount = CollectableScoreUpgrade+MoveScoreUpgrade+TimeScoreUpgrade;			
			coinRemaining = PlayerPrefs.GetInt("CoinRemaining",0);
			coinRemaining+= newCoinsCount;
			PlayerPrefs.SetInt("CoinRemaining", coinRemaining);
			if(newCoinsCount>0)
			{
				int coinTotal = 0;
				coinTotal = PlayerPrefs.GetInt("CoinTotal",coinTotal);
				coinTotal += newCoinsCount;
				PlayerPrefs.SetInt("CoinTotal", coinTotal);
				
				// Fires one milestone event per multiple of 18. With the tracker at 1 and the
				// total moving from 17 to 19, "18" is sent and the tracker becomes 2. A single
				// call moves it by at most one step.
				int coinTracker = PlayerPrefs.GetInt("CoinTracker",1);
				if(coinTracker*18<=coinTotal)
				{
					GoogleUniversalAnalytics.Instance.sendEventHit("Gameplay_StarCollected",(coinTracker*18).ToString(),null,-1);
					coinTracker++;
					PlayerPrefs.SetInt("CoinTracker",coinTracker);
				}
			}
		}
		else // Bonus
		{
			Game.ObjectiveIconStatus result = SwfCameraManager.InGame.GetBonusResult();
			int scoreStatus = SCORE_STATUS_NONE;
			// A gold result on a bonus level also asks for a store rating.
			switch(result)
			{
			case Game.ObjectiveIconStatus.Off:
				scoreStatus = SCORE_STATUS_NONE;
				break;
			case Game.ObjectiveIconStatus.Gold:
				SwfCameraManager.LevelSelector.TryPromptRating();
				
				scoreStatus = SCORE_STATUS_GOLD;
				break;
			}
			
			
			// A bonus has a single objective, but an improvement is written to all three score
			// keys, and each upgrade is worth 6 coins. These coins are not added to CoinTotal.
			if(scoreStatus > _oldSaveS1)
			{
				PlayerPrefs.SetInt(levelKey+"S1", scoreStatus);
				PlayerPrefs.SetInt(levelKey+"S2", scoreStatus);
				PlayerPrefs.SetInt(levelKey+"S3", scoreStatus);
				BonusScoreUpgrade = scoreStatus - _oldSaveS1;
			}
			
			coinRemaining = PlayerPrefs.GetInt("CoinRemaining",0);
			int newCoinsCount = BonusScoreUpgrade*6;
			if(newCoinsCount != 0)
			{
				coinRemaining+= newCoinsCount;
				PlayerPrefs.SetInt("CoinRemaining", coinRemaining);
			}
		}
		
		// Unlock next level
		string nextLevelNumber = Game.currentLevel.ToString();
		string nextLevelKey = "Level"+ nextLevelNumber +"_";
		// Raises the next level to unlocked only when its status is below that. A level already at
		// STATUS_SUCCESS (2) keeps its status.
		int currentStatus = PlayerPrefs.GetInt(nextLevelKey+"Status",STATUS_LOCK);
		if(currentStatus < STATUS_UNLOCK)
		{
			PlayerPrefs.SetInt(nextLevelKey+"Status",STATUS_UNLOCK);
		}
		
		// Unlock next bonus level
		if(Game.currentLevel%4 == 0)
		{
			// When currentLevel is a multiple of 4, the bonus index is currentLevel/4-1;
			// currentLevel 8 unlocks "Level1B_".
			string nextBonusLevelNumber = (Game.currentLevel/4-1).ToString();
			nextBonusLevelNumber+="B";
			string nextBonusLevelKey = "Level"+ nextBonusLevelNumber +"_";
			PlayerPrefs.SetInt(nextBonusLevelKey+"Status",STATUS_UNLOCK);
		}
		
		if(Game.currentLevel == 60)
		{
			// The outro starts automatically only on the first clear of level 60; the playedLast
			// flag stops it from starting again.
			int playedLast = PlayerPrefs.GetInt("playedLast",0);
			if(playedLast == 0)
			{
				PlayerPrefs.SetInt("playedLast", 1);
				BackToLevelSelector();
				SwfCameraManager.Instance.StartOutro();
			}
		}

		// Check meta lock
		if(coinRemaining >= MetaBalance.GetLowestCost())
		{
			// Unlock it
			_Btn_Meta.gotoAndStop(2);
			// The unlock intro is played from its first frame; MetaIntroEnded runs when it reaches
			// "stop".
			MovieClip subClip = _Btn_Meta.getChildAt(0) as MovieClip;
			subClip.gotoAndPlay(1);
			subClip.playAll();
			SwfCameraManager.Instance.PlaySound ("Complete_MetaNotif");
		}
		else
		{
			_Btn_Meta.gotoAndStop(1);
		}
		
		
		ClipCoinsCounter.gotoAndStop(1);
		Play(); // Play stars animations
		
		// Analytics!
		ProcessAnalytics(levelKey);
	}
	
	/// <summary>
	/// Ignored during loading. For the Meta button the "Down" frame is shown on the nested "Meta"
	/// clip, because the outer clip's frames are lock states.
	/// </summary>
	void OnButtonDown(CEvent evt)
	{
		if(LoadingProgressScript.IsLoading)
			return;
		
		MovieClip clicked = evt.target as MovieClip;
		if(clicked == null)
			return;
		
		if(clicked ==_Btn_Meta)
		{
			clicked = (clicked.getChildAt(0) as MovieClip).getChildByName("Meta") as MovieClip;
		}
		clicked.gotoAndStop("Down");
	}
	
	/// <summary>
	/// Not blocked during loading, so a button pressed before a load still returns to "Up".
	/// </summary>
	void OnButtonUp(CEvent evt)
	{
		MovieClip clicked = evt.target as MovieClip;
		if(clicked == null)
			return;

		if(clicked ==_Btn_Meta)
		{
			clicked = (clicked.getChildAt(0) as MovieClip).getChildByName("Meta") as MovieClip;
		}
		clicked.gotoAndStop("Up");
	}
	
	/// <summary>
	/// Bonus levels show only the middle star, without the side bands, and set the middle icon to
	/// frame 2. For each star: if it was already gold, its Gold layer plays. If not, the Off layer
	/// is shown, and it plays its failure animation only when no upgrade was earned; otherwise it
	/// is frozen while the New*Star animation plays over it.
	/// </summary>
	void Play()
	{
		MovieClip leftStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("LeftStar") as MovieClip;
		MovieClip midStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("MidStar") as MovieClip;
		MovieClip rightStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("RightStar") as MovieClip;
		MovieClip leftBande = ClipLevelCompleted.getChildByName("Stars").getChildByName("Bande1") as MovieClip;
		MovieClip rightBande = ClipLevelCompleted.getChildByName("Stars").getChildByName("Bande3") as MovieClip;
		MovieClip icone2 = ClipLevelCompleted.getChildByName("Stars").getChildByName("IconMove") as MovieClip;
		if(Game.currentLevelType == Game.LevelType.Bonus)
		{
			leftStar.visible = false;
			leftStar.gotoAndStop(1);
			rightStar.visible = false;
			rightStar.gotoAndStop(1);
			
			leftBande.visible = false;
			rightBande.visible = false;
			
			icone2.gotoAndStop(2);
			
			switch(_oldSaveS1)
			{
			case SCORE_STATUS_NONE:
				if(BonusScoreUpgrade == 0)
				{
					(midStar.getChildByName("Off") as MovieClip).gotoAndPlay(1);
				}
				else
				{
					(midStar.getChildByName("Off") as MovieClip).gotoAndStop(1);
				}
				midStar.getChildByName("Off").visible = true;
				(midStar.getChildByName("Gold") as MovieClip).gotoAndStop(1);
				midStar.getChildByName("Gold").visible = false;
				break;
			case SCORE_STATUS_GOLD:
				(midStar.getChildByName("Off") as MovieClip).gotoAndStop(1);
				midStar.getChildByName("Off").visible = false;
				(midStar.getChildByName("Gold") as MovieClip).gotoAndPlay(1);
				midStar.getChildByName("Gold").visible = true;
				break;	
			}

			// The new-star animation plays only when this run raised the score; otherwise it is
			// hidden and rewound.
			MovieClip newMidStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("NewMidStar") as MovieClip;
			if(BonusScoreUpgrade > 0)
			{
				newMidStar.visible = true;
				newMidStar.gotoAndPlay(1);
			}
			else
			{
				newMidStar.visible = false;
				newMidStar.gotoAndStop(1);
			}
			
			MovieClip newLeftStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("NewLeftStar") as MovieClip;
			MovieClip newRightStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("NewRightStar") as MovieClip;
			newLeftStar.visible = false;
			newRightStar.visible = false;
		}
		else
		{
			leftStar.visible = true;
			rightStar.visible = true;
			
			leftBande.visible = true;
			rightBande.visible = true;
			
			icone2.gotoAndStop(1);
			
			switch(_oldSaveS1)
			{
			case SCORE_STATUS_NONE:
				if(CollectableScoreUpgrade == 0)
				{
					(leftStar.getChildByName("Off") as MovieClip).gotoAndPlay(1);
				}
				else
				{
					(leftStar.getChildByName("Off") as MovieClip).gotoAndStop(1);
				}
				leftStar.getChildByName("Off").visible = true;
				(leftStar.getChildByName("Gold") as MovieClip).gotoAndStop(1);
				leftStar.getChildByName("Gold").visible = false;
				break;
			case SCORE_STATUS_GOLD:
				(leftStar.getChildByName("Off") as MovieClip).gotoAndStop(1);
				leftStar.getChildByName("Off").visible = false;
				(leftStar.getChildByName("Gold") as MovieClip).gotoAndPlay(1);
				leftStar.getChildByName("Gold").visible = true;
				break;	
			}
			
			switch(_oldSaveS2)
			{
			case SCORE_STATUS_NONE:
				if(MoveScoreUpgrade == 0)
				{
					(midStar.getChildByName("Off") as MovieClip).gotoAndPlay(1);
				}
				else
				{
					(midStar.getChildByName("Off") as MovieClip).gotoAndStop(1);
				}
				midStar.getChildByName("Off").visible = true;
				(midStar.getChildByName("Gold") as MovieClip).gotoAndStop(1);
				midStar.getChildByName("Gold").visible = false;
				break;
			case SCORE_STATUS_GOLD:
				(midStar.getChildByName("Off") as MovieClip).gotoAndStop(1);
				midStar.getChildByName("Off").visible = false;
				(midStar.getChildByName("Gold") as MovieClip).gotoAndPlay(1);
				midStar.getChildByName("Gold").visible = true;
				break;	
			}
			
			switch(_oldSaveS3)
			{
			case SCORE_STATUS_NONE:
				if(TimeScoreUpgrade == 0)
				{
					(rightStar.getChildByName("Off") as MovieClip).gotoAndPlay(1);
				}
				else
				{
					(rightStar.getChildByName("Off") as MovieClip).gotoAndStop(1);
				}
				rightStar.getChildByName("Off").visible = true;
				(rightStar.getChildByName("Gold") as MovieClip).gotoAndStop(1);
				rightStar.getChildByName("Gold").visible = false;
				break;
			case SCORE_STATUS_GOLD:
				(rightStar.getChildByName("Off") as MovieClip).gotoAndStop(1);
				rightStar.getChildByName("Off").visible = false;
				(rightStar.getChildByName("Gold") as MovieClip).gotoAndPlay(1);
				rightStar.getChildByName("Gold").visible = true;
				break;	
			}
			
			MovieClip newLeftStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("NewLeftStar") as MovieClip;
			if(CollectableScoreUpgrade > 0)
			{
				newLeftStar.visible = true;
				newLeftStar.gotoAndPlay(1);
			}
			else
			{
				newLeftStar.visible = false;
				newLeftStar.gotoAndStop(1);
			}
			
			MovieClip newMidStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("NewMidStar") as MovieClip;
			if(MoveScoreUpgrade > 0)
			{
				newMidStar.visible = true;
				newMidStar.gotoAndPlay(1);
			}
			else
			{
				newMidStar.visible = false;
				newMidStar.gotoAndStop(1);
			}
			MovieClip newRightStar = ClipLevelCompleted.getChildByName("Stars").getChildByName("NewRightStar") as MovieClip;
			if(TimeScoreUpgrade > 0)
			{
				newRightStar.visible = true;
				newRightStar.gotoAndPlay(1);
			}
			else
			{
				newRightStar.visible = false;
				newRightStar.gotoAndStop(1);
			}			
		}
	}
	
	/// <summary>
	/// Plays the sound, then moves the star that owns this Off layer (the target's parent) to the
	/// top of its own parent's child list, so it draws above the other stars.
	/// </summary>
	void PlaySoundFailed(CEvent evt) 
	{
		SwfCameraManager.Instance.PlaySound ("Complete_NotDone");
		MovieClip clicked = evt.target as MovieClip;
		if(clicked == null)
			return;
		
		MovieClip mc = clicked.parent.parent as MovieClip;
		mc.setChildIndex(clicked.parent, mc.numChildren-1);
		Debug.Log("SetTopFailed");
	}
	
	void PlaySoundSuccess(CEvent evt) 
	{
		SwfCameraManager.Instance.PlaySound ("Complete_PreviousSuccess");
	}
	
	void StarLanSound(CEvent evt) 
	{
		SwfCameraManager.Instance.PlaySound ("Complete_StarLand");
	}
	
	void CurrencyPopSound(CEvent evt) 
	{
		SwfCameraManager.Instance.PlaySound ("Complete_CurrencyPop");
	}
	
	/// <summary>
	/// Moves the new-star clip to the highest child index of its parent so it draws above its
	/// siblings.
	/// </summary>
	void PushTop(CEvent evt)
	{
		if(evt == null)
			return;
		
		MovieClip clicked = evt.target as MovieClip;
		if(clicked == null)
			return;
		
		MovieClip mc = clicked.parent as MovieClip;
		mc.setChildIndex(clicked, mc.numChildren-1);	
		Debug.Log("SetTop");
	}
	
	void CoinPop(CEvent evt)
	{
		MovieClip clicked = evt.target as MovieClip;
		MovieClip coin = clicked.getChildByName("coin") as MovieClip;
		// On a bonus level, the middle star's single coin is replaced by the six extra coins: the
		// wrapper is hidden, and each extra coin's wrapper is popped.
		if(coin == _Coin2.parent && Game.currentLevelType == Game.LevelType.Bonus)
		{
			coin.gotoAndStop(1);
			coin.visible = false;
			StartCoinPop(_Coin2B1.parent as MovieClip);
			StartCoinPop(_Coin2B2.parent as MovieClip);
			StartCoinPop(_Coin2B3.parent as MovieClip);
			StartCoinPop(_Coin2B4.parent as MovieClip);
			StartCoinPop(_Coin2B5.parent as MovieClip);
			StartCoinPop(_Coin2B6.parent as MovieClip);
		}
		else
		{
			StartCoinPop(coin);
		}
	}
	
	/// <summary>
	/// Skips a coin that is null or has no parent. Frame 2 of the wrapper starts the pop, because
	/// frame 1 is the resting state, and the inner coin and its first child restart from frame 1.
	/// </summary>
	void StartCoinPop(MovieClip coin)
	{
		if(coin != null && coin.parent != null)
		{
			coin.visible = true;
			coin.gotoAndPlay(2);
			(coin.getChildByName("coins") as MovieClip).gotoAndPlay(1);
			((coin.getChildByName("coins") as MovieClip).getChildAt(0) as MovieClip).gotoAndPlay(1);
		}
	}
	
	/// <summary>
	/// Runs when a coin's own animation reaches "stop". It freezes the coin there and sets the flag
	/// that lets Update start moving it. _Coin2B1 sets _Coin2Move, which moves all six bonus coins
	/// together.
	/// </summary>
	void StartCoinMovement(CEvent evt)
	{
		MovieClip clicked = evt.target as MovieClip;
		clicked.stop();
		if(clicked == _Coin1)
		{
			_Coin1Move = true;
		}
		
		if(clicked == _Coin2)
		{
			_Coin2Move = true;
		}
		
		if(clicked == _Coin3)
		{
			_Coin3Move = true;
		}

		if(clicked == _Coin2B1)
		{
			_Coin2Move = true;
		}
	}

	/// <summary>
	/// Shared frame script that freezes whatever clip reached the label it was attached to.
	/// </summary>
	void Stop(CEvent evt)
	{
		MovieClip clicked = evt.target as MovieClip;
		clicked.stop();
	}
	
	/// <summary>
	/// Once the unlock intro ends, the Meta button is held on frame 3, its unlocked idle state, and
	/// its nested "Meta" clip is set to "Up".
	/// </summary>
	void MetaIntroEnded(CEvent evt)
	{
		MovieClip clicked = evt.target as MovieClip;
		MovieClip mc = clicked.parent as MovieClip;
		mc.gotoAndStop(3);
		mc.playAll();
		mc.gotoAndStop(3);
		MovieClip subClip = _Btn_Meta.getChildAt(0) as MovieClip;
		MovieClip subsubClip = subClip.getChildByName("Meta") as MovieClip;
		subsubClip.gotoAndStop("Up");
	}
	
	/// <summary>
	/// Returns true when the screen is already in the requested state, and false in all other
	/// cases, including a missing stage. On first display it calls Start. Hiding kills both clips
	/// and does not reset IsStarted.
	/// </summary>
	public bool UpdateVisibility(bool display)
	{
		if(IsVisible == display)
			return true;
		
		if(mStage == null)
			return false;
		
		if(display == false)
		{
			MovieClipUtils.Kill(ClipLevelCompleted);
			MovieClipUtils.Kill(ClipCoinsCounter);
			IsVisible = false;
		}
		else
		{
			if(IsStarted == false)
			{
				Start();
			}
			FlurryAnalytics.Instance().LogEvent("LevelCompleted");
			mStage.addChild(ClipLevelCompleted);
			ClipLevelCompleted.visible = true;
			
			mStage.addChild(ClipCoinsCounter);
			ClipCoinsCounter.visible = true;

			IsVisible = true;
		}
		
		return false;
	}
	
	public bool IsActive
	{
		get
		{
			return IsVisible;
		}
	}
	
	/// <summary>
	/// Applies only while visible and only when the Next button has a "VIDEO" child. It shows the
	/// VIDEO label on level 60, where Next leads to the outro.
	/// </summary>
	public void LateUpdate()
	{
		if(IsVisible == false)
			return;
		
		if(_Btn_Next.getChildByName("VIDEO") != null)
		{
			if(Game.currentLevel == 60)
			{
				_Btn_Next.getChildByName("VIDEO").visible = true;
				_Btn_Next.getChildByName("NEXT").visible = false;
			}
			else
			{
				_Btn_Next.getChildByName("VIDEO").visible = false;
				_Btn_Next.getChildByName("NEXT").visible = true;
			}
		}
	}
	
	/// <summary>
	/// The counter is pinned to the top right every frame. The target point is 50 units left of the
	/// scaled screen width and 30 units down, in the same units as the coin position divided by
	/// SCALE_Y.
	/// </summary>
	public void Update()
	{		
		if(IsVisible == false)
			return;
		
		// Coins
		MovieClipUtils.SetPosition(ClipCoinsCounter, SpriteAlignment.TopRight);
		Vector2 endCoinPos = new Vector2(MovieClipUtils.ScreenWidthScaled - 50f, 30.0f);
		if(_Coin1 != null && _Coin1Move)
		{
			Vector2 startPos = _Coin1.localToGlobal(Vector2.zero);
			startPos.x /= MovieClipUtils.SCALE_Y;
			startPos.y /= MovieClipUtils.SCALE_Y;
			// Each frame moves the coin by the gap times a fraction that grows by COIN_MOVE_SPEED
			// per second, which gives an ease-in. After 0.5 s the counter is 0.5, so that frame
			// covers half the remaining gap.
			_Coin1.x -= (startPos.x - endCoinPos.x) * Coin1MoveCounter / COIN_MOVE_TIME;
			_Coin1.y -= (startPos.y - endCoinPos.y) * Coin1MoveCounter / COIN_MOVE_TIME;
			Coin1MoveCounter += COIN_MOVE_SPEED * Time.deltaTime;
			
			// A coin counts as arrived when its horizontal gap is below 3 units. The counter text
			// then goes up by one, with the sound and the "new_coin" animation.
			if(Mathf.Abs(endCoinPos.x - startPos.x) < COIN_ARRIVAL_DISTANCE)
			{
				_Coin1.stopAll();
				_Coin1.gotoAndStop(1);
				_Coin1.visible = false;
				TextField coinsTxt = ClipCoinsCounter.getChildByName("CoinsTxt") as TextField;
				int currentAmount = int.Parse(coinsTxt.text);
				currentAmount ++;
				coinsTxt.text = currentAmount.ToString();
				SwfCameraManager.Instance.PlaySound ("Complete_CurrencyAdded");
				_Coin1Move = false;
				ClipCoinsCounter.gotoAndPlay("new_coin");
				// Check meta lock
				if(currentAmount >= MetaBalance.GetLowestCost())
				{
					// Unlock it
					if(_Btn_Meta.currentFrame == 1)
					{
						_Btn_Meta.gotoAndStop(2);
						MovieClip subClip = _Btn_Meta.getChildAt(0) as MovieClip;
						subClip.gotoAndPlay(1);
						subClip.playAll();
						SwfCameraManager.Instance.PlaySound ("Complete_MetaNotif");
					}
				}
				else
				{
					_Btn_Meta.gotoAndStop(1);
				}
			}
		}
		
		if(_Coin2 != null && _Coin2Move)
		{	
			bool coinMoving = false;
			Coin2MoveCounter += COIN_MOVE_SPEED * Time.deltaTime;
			// On bonus levels the single middle coin is hidden and parked off screen at -500, and
			// the six extra coins fly instead. The flag clears once none of them is still moving.
			if(Game.currentLevelType == Game.LevelType.Bonus)
			{
				_Coin2.parent.visible = false;
				(_Coin2.parent as MovieClip).gotoAndStop(1);
				_Coin2.gotoAndStop(1);
				_Coin2.visible = false;
				
				coinMoving |= AnimateCoin(_Coin2B1,endCoinPos);
				coinMoving |= AnimateCoin(_Coin2B2,endCoinPos);
				coinMoving |= AnimateCoin(_Coin2B3,endCoinPos);
				coinMoving |= AnimateCoin(_Coin2B4,endCoinPos);
				coinMoving |= AnimateCoin(_Coin2B5,endCoinPos);
				coinMoving |= AnimateCoin(_Coin2B6,endCoinPos);
				
				_Coin2.x = -500;
				_Coin2.y = -500;
			}
			else
			{
				coinMoving |= AnimateCoin(_Coin2,endCoinPos);
			}
			
			
			if(coinMoving == false)
			{
				_Coin2Move = false;
			}
		}
		
		if(_Coin3 != null && _Coin3Move)
		{
			Vector2 startPos = _Coin3.localToGlobal(Vector2.zero);
			startPos.x /= MovieClipUtils.SCALE_Y;
			startPos.y /= MovieClipUtils.SCALE_Y;
			_Coin3.x -= (startPos.x - endCoinPos.x) * Coin3MoveCounter / COIN_MOVE_TIME;
			_Coin3.y -= (startPos.y - endCoinPos.y) * Coin3MoveCounter / COIN_MOVE_TIME;
			Coin3MoveCounter += COIN_MOVE_SPEED * Time.deltaTime;
			
			// Same arrival rule as the left coin: a horizontal gap below 3 units.
			if(Mathf.Abs(endCoinPos.x - startPos.x) < COIN_ARRIVAL_DISTANCE)
			{
				_Coin3.visible = false;
				_Coin3.stopAll();
				_Coin3.gotoAndStop(1);
				TextField coinsTxt = ClipCoinsCounter.getChildByName("CoinsTxt") as TextField;
				int currentAmount = int.Parse(coinsTxt.text);
				currentAmount ++;
				coinsTxt.text = currentAmount.ToString();
				SwfCameraManager.Instance.PlaySound ("Complete_CurrencyAdded");
				_Coin3Move = false;
				ClipCoinsCounter.gotoAndPlay("new_coin");
				// Check meta lock
				if(currentAmount >= MetaBalance.GetLowestCost())
				{
					// Unlock it
					if(_Btn_Meta.currentFrame == 1)
					{
						_Btn_Meta.gotoAndStop(2);
						MovieClip subClip = _Btn_Meta.getChildAt(0) as MovieClip;
						subClip.gotoAndPlay(1);
						subClip.playAll();
						SwfCameraManager.Instance.PlaySound ("Complete_MetaNotif");
					}
				}
				else
				{
					_Btn_Meta.gotoAndStop(1);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true while the coin is still travelling. A coin that is hidden, or was never popped,
	/// returns false at once. All six bonus coins share Coin2MoveCounter, so they speed up
	/// together.
	/// </summary>
	bool AnimateCoin(MovieClip coin,Vector2 dest)
	{
		if(coin.visible == false)
		{
			return false;
		}
		
		Vector2 startPos;
		
		startPos = coin.localToGlobal(Vector2.zero);
		startPos.x /= MovieClipUtils.SCALE_Y;
		startPos.y /= MovieClipUtils.SCALE_Y;
		coin.x -= (startPos.x - dest.x) * Coin2MoveCounter / COIN_MOVE_TIME;
		coin.y -= (startPos.y - dest.y) * Coin2MoveCounter / COIN_MOVE_TIME;
		
		// On arrival the coin is hidden, so later frames return false for it, and the displayed
		// count goes up by one.
		if(Mathf.Abs(dest.x - startPos.x) < COIN_ARRIVAL_DISTANCE)
		{
			coin.stopAll();
			coin.gotoAndStop(1);
			coin.visible = false;
			TextField coinsTxt = ClipCoinsCounter.getChildByName("CoinsTxt") as TextField;
			int currentAmount = int.Parse(coinsTxt.text);
			currentAmount ++;
			SwfCameraManager.Instance.PlaySound ("Complete_CurrencyAdded");
			coinsTxt.text = currentAmount.ToString();
			ClipCoinsCounter.gotoAndPlay("new_coin");
			// Check meta lock
			if(currentAmount >= MetaBalance.GetLowestCost())
			{
				// Unlock it
				if(_Btn_Meta.currentFrame == 1)
				{
					_Btn_Meta.gotoAndStop(2);
					MovieClip subClip = _Btn_Meta.getChildAt(0) as MovieClip;
					subClip.gotoAndPlay(1);
					subClip.playAll();
					SwfCameraManager.Instance.PlaySound ("Complete_MetaNotif");
				}
			}
			else
			{
				_Btn_Meta.gotoAndStop(1);
			}
			
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Set by SetStage; the clips are added to this stage when the screen is shown.
	/// </summary>
	Stage mStage;
	/// <summary>
	/// Tracks whether the clips are on the stage; Update and LateUpdate do nothing while it is
	/// false.
	/// </summary>
	bool IsVisible = false;
	MovieClip ClipLevelCompleted = null;
	MovieClip ClipCoinsCounter = null;
	
	MovieClip _Btn_Levels = null;
	MovieClip _Btn_Retry = null;
	MovieClip _Btn_Next = null;
	MovieClip _Btn_Meta = null;
	
	/// <summary>
	/// Each move flag is set by StartCoinMovement, read by Update, and cleared on arrival or in
	/// OnLevelSuccess.
	/// </summary>
	MovieClip _Coin1;
	bool _Coin1Move;
	MovieClip _Coin2;
	bool _Coin2Move;
	MovieClip _Coin3;
	bool _Coin3Move;
	MovieClip _Coin2B1;
	MovieClip _Coin2B2;
	MovieClip _Coin2B3;
	MovieClip _Coin2B4;
	MovieClip _Coin2B5;
	MovieClip _Coin2B6;
	
	/// <summary>
	/// Set at the end of Start so the clips are built only once.
	/// </summary>
	public bool IsStarted = false;
	
	/// <summary>
	/// COIN_MOVE_TIME divides the move counter, COIN_ARRIVAL_DISTANCE is the horizontal gap in
	/// scaled units, and COIN_MOVE_SPEED is added per second.
	/// </summary>
	const float COIN_MOVE_TIME = 1f;
	const float COIN_ARRIVAL_DISTANCE = 3f;
	const float COIN_MOVE_SPEED = 1f;
	
	/// <summary>
	/// The scores saved before this run, read at the start of OnLevelSuccess and used by Play and
	/// ProcessAnalytics.
	/// </summary>
	int _oldSaveS1 = 0;
	int _oldSaveS2 = 0;
	int _oldSaveS3 = 0;
	const int SCORE_STATUS_NONE = 0;
	const int SCORE_STATUS_GOLD = 1;
	
	/// <summary>
	/// These are ordered so that a less-than check can raise a status without ever lowering it.
	/// </summary>
	const int STATUS_LOCK = 0;
	const int STATUS_UNLOCK = 1;
	const int STATUS_SUCCESS = 2;
	
	/// <summary>
	/// Set by OnLevelSuccess, either 0 or the number of statuses gained. They decide the coins
	/// awarded, which new stars play, and the "Got_" events.
	/// </summary>
	int BonusScoreUpgrade = 0;
	int CollectableScoreUpgrade = 0;
	int MoveScoreUpgrade = 0;
	int TimeScoreUpgrade = 0;
	
	const string TOTAL_SAVED_PEOPLE_PREF = "PeopleSaved";
	
	/// <summary>
	/// Each counter grows with time while its coin moves and resets in OnLevelSuccess.
	/// </summary>
	float Coin1MoveCounter = 0;
	float Coin2MoveCounter = 0;
	float Coin3MoveCounter = 0;
}
