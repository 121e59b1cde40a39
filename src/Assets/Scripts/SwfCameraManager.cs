/*
 * Acts as the single persistent owner of the SWF UI stage. Awake creates the screen objects and
 * builds a name-keyed sound table, and Start attaches the screens to the stage. Update and
 * LateUpdate pass ticks on to the screens and keep the overlay clips (intro, outro, loading,
 * splash) stacked and scaled. The PlayerPrefs key "PlayedOnce" decides whether startup plays the
 * intro or shows the splash and menus. Update also fades the music out during gameplay, intro and
 * outro. LateUpdate toggles the cross-promo camera.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;


public class SwfCameraManager : MonoBehaviour
{
	public const int MAX_PAGES = 6;
	
	/// <summary>
	/// Set by the first instance in Awake, and every later copy destroys itself. The static
	/// accessors return null until it is set.
	/// </summary>
	static SwfCameraManager _Instance;
	
	Stage mStage;
	
	MovieClip ClipLoading;
	MovieClip ClipProgress;
	MovieClip ClipBoutte;
	MovieClip ClipMeta;
	
	MovieClip ClipInGame;
	MovieClip ClipInGameBonus;
	MovieClip ClipLevelCleared;
	
	MovieClip ClipIntro;
	MovieClip ClipSplash;
	MovieClip ClipSkip;
	MovieClip ClipOutro;
	
	public List<GameObject> sounds = new List<GameObject>();
	/// <summary>
	/// Static, so it outlives instances, and Awake clears it before refilling it with instantiated
	/// sounds keyed by prefab name.
	/// </summary>
	public static Dictionary<string, GameObject> soundList = new Dictionary<string, GameObject>();
	
	SwfLevelSelector _LevelSelector;
	SwfLevelCompleted _LevelCompleted;
	SwfInGame _InGame;
	SwfMainScreen _MainScreen;
	
	bool LoadingIntro = false;		
	public Camera CrossPromoCam;
	
	[System.Serializable]
	public class CloudsSpeed
	{
		public float Cloud_1_Speed;
		public float Cloud_2_Speed;
		public float Cloud_3_Speed;
		public float Cloud_4_Speed;
	}
	public CloudsSpeed CloudSpeed;
	
	[System.Serializable]
	public class UISounds
	{
		public AudioClip CoinReward;
	}
	public float CreditsScrollSpeed = 1.0f;
		
	/// <summary>
	/// Returns null when audio is off. An unknown clip name makes the Dictionary indexer throw
	/// KeyNotFoundException.
	/// </summary>
	public AudioSource PlaySound(string clipName)
	{
		if(!Game.AudioEnabled) return null;
		GameObject go = soundList[clipName];
		if (go != null) { go.audio.Play(); return go.audio; }
		return null;
		
	}
	
	
	/// <summary>
	/// Only the prompt text depends on the system language; the numeric arguments are the same in
	/// both branches.
	/// </summary>
	public void AskForReview()
	{
		if(Application.systemLanguage == SystemLanguage.French)
		{
			EtceteraAndroid.askForReview(2, 24, 24, "Notez cette app", "Voulez-vous prendre une minute pour noter cette app?", false);
		}
		else
		{
			EtceteraAndroid.askForReview(2, 24, 24, "Rate this app", "Rate our game or get Nun-jutsued!", false);
		}
	}
	
	void Awake ()
	{
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// The stage is scaled by screen height against 768, so a 1080-pixel screen gives 1.40625.
		// This runs before the duplicate check, so duplicates apply it too.
		float scaleStage = Screen.height / 768.0f;
		this.GetComponent<MovieClipOverlayCameraBehaviour>().stageScale = new Vector2(scaleStage, scaleStage);
		if (_Instance != null)
		{
			DestroyImmediate (gameObject);
			return;
		}
		
		// A stored 0 means enabled, and a missing key defaults to 0, so audio and music start on.
		Game.AudioEnabled = (PlayerPrefs.GetInt("AudioEnabled", 0) == 0)?true:false;
		Game.MusicEnabled = (PlayerPrefs.GetInt("MusicEnabled", 0) == 0)?true:false;
		
		// Captured before any fading so Update can ease the volume back to this level.
		InitialMusicVolume = audio.volume;
		
		_Instance = this;
		DontDestroyOnLoad (gameObject);
		
		MovieClipOverlayCameraBehaviour.overlayCameraName = "SwfCamera";
		
		_LevelSelector = new SwfLevelSelector ();
		_LevelCompleted= new SwfLevelCompleted();
		_InGame = new SwfInGame();
		_MainScreen = new SwfMainScreen();
		
		soundList.Clear();
		for(int i = 0; i < sounds.Count; i++)
		{
			sounds[i] = Instantiate (sounds[i]) as GameObject;
			if (sounds[i] != null)
				soundList.Add(sounds[i].name.Substring(0, sounds[i].name.Length - "(Clone)".Length), sounds[i]);
			sounds[i].transform.parent = gameObject.transform;
		}
		
		int PlayedOnce = PlayerPrefs.GetInt("PlayedOnce", 0);
		// On the first run the menus stay hidden and the intro and its skip button are built with
		// frame scripts on their labels; otherwise the selector and main screen start right away.
		if(PlayedOnce == 0)
		{
			MainScreen.UpdateVisibility(false);
			LevelSelector.UpdateVisibility(false);
			
			ClipIntro = new MovieClip ("swf/Yuki_UI_Intro.swf:Intro");
			ClipIntro.stopAll();
			ClipIntro.addFrameScript(ClipIntro.getFrameLabel("end"), OnIntroEnd);
			ClipIntro.addFrameScript(ClipIntro.getFrameLabel("ShowSkip"), OnIntroShowSkip);
			ClipIntro.addFrameScript(ClipIntro.getFrameLabel("StartAudio"), OnIntroStartAudio);
			ClipIntro.gotoAndPlay(1);
			
			ClipSkip = new MovieClip("swf/Yuki_UI_Intro.swf:SkipBtn");
			ClipSkip.stopAll();
			ClipSkip.addEventListener(MouseEvent.MOUSE_DOWN, 	OnButtonDown);
			ClipSkip.addEventListener(MouseEvent.MOUSE_LEAVE, 	OnButtonUp);
			ClipSkip.addEventListener(MouseEvent.MOUSE_UP, 	   	OnButtonUp);
			
			ClipSkip.addEventListener(MouseEvent.CLICK, 	OnSkipClicked);
			ClipSkip.addFrameScript(ClipSkip.getFrameLabel("Up"), Stop);
			ClipSkip.mouseChildrenEnabled = false;
			ClipSkip.alpha = 0.5f;				
			
			MovieClipUtils.SetPosition(ClipSkip, SpriteAlignment.BottomLeft);
			ClipSkip.gotoAndStop(1);
		}
		else
		{
			_LevelSelector.Start ();
			_MainScreen.Start();
		}
	}
	
	void OnButtonDown(CEvent evt)
	{
		// Presses are ignored while a level is loading.
		if(LoadingProgressScript.IsLoading) return;
		
		MovieClip target = (MovieClip)evt.target;
		if (target == null) return;
		
		target.gotoAndStop("Down");
	}
	
	void OnButtonUp(CEvent evt)
	{		
		MovieClip target = (MovieClip)evt.target;
		if (target == null) return;
		target.gotoAndStop("Up");
	}
	
	/// <summary>
	/// Starts the level load unless the intro end already did. The analytics screen name separates
	/// a replay from the first viewing.
	/// </summary>
	void OnSkipClicked(CEvent evt)
	{
		MovieClip target = (MovieClip)evt.target;
		if (target == null) return;
		
		if (!LoadingIntro) LoadIntroLevel();
		
		int PlayedOnce = PlayerPrefs.GetInt("PlayedOnce", 0);
		if(PlayedOnce > 0)
		{
			GoogleUniversalAnalytics.Instance.sendAppScreenHit("Intro_Replay_Skip");
		}
		else
		{
			GoogleUniversalAnalytics.Instance.sendAppScreenHit("Intro_Skip");
		}
		
		ClipSkip.mouseEnabled = false;
		ClipSkip.visible = false;
	}
	
	/// <summary>
	/// Used as a frame script, both at the skip button's "Up" label and by the intro and outro end
	/// handlers.
	/// </summary>
	void Stop(CEvent evt)
	{
		MovieClip target = (MovieClip)evt.target;
		target.stop();
	}
	
	/// <summary>
	/// Clicks in the first second after startTime, or after the intro is already ending, are
	/// ignored.
	/// </summary>
	void OnIntroClick(CEvent evt)
	{
		if (ending) return;
		if (Time.time - startTime < 1.0f) return;
		
		ClipIntro.gotoAndPlay("out");
		ending = true;
		IsInIntro = false;
	}
	
	void OnOutroStartAudio(CEvent evt)
	{
		Instance.PlaySound("Outro_Audio");
	}
	
	void OnIntroStartAudio(CEvent evt)
	{
		Instance.PlaySound("Intro_Audio");
	}
	
	void OnIntroShowSkip(CEvent evt)
	{
		// LateUpdate then keeps the skip button above the intro.
		mStage.addChild(ClipSkip);
	}
	
	/// <summary>
	/// LoadingIntro guards against loading twice, because both OnSkipClicked and OnIntroEnd call
	/// this. The first run loads level 1 as the Intro type, and later runs load it as Standard.
	/// LateUpdate checks ActiveLoader to hide the cross-promo camera until the load is done.
	/// </summary>
	void LoadIntroLevel()
	{
		int PlayedOnce = PlayerPrefs.GetInt("PlayedOnce", 0);
		if(PlayedOnce == 0)
		{
			Game.currentLevelType = Game.LevelType.Intro;
		}
		else
		{
			Game.currentLevelType = Game.LevelType.Standard;
		}
		
		LoadingIntro = true;
		Game.currentLevel = 1;
		LevelStarter.LaunchSource = "Direct";
		LoadingProgressScript.ActiveLoader = Application.LoadLevelAsync ("LevelsForest");
		GoogleUniversalAnalytics.Instance.sendAppScreenHit("Intro_End");
	}
	
	void OnIntroEnd(CEvent evt)
	{
		Stop(evt);
		
		if (!LoadingIntro) LoadIntroLevel();
		ClipSkip.visible = false;
		
		ClipIntro.stopAll();
		(ClipIntro.getChildByName("speedlines") as MovieClip).playAll();
		
		IsInIntro = false;
	}
	
	void OnOutroEnd(CEvent evt)
	{
		Stop(evt);
		Game.currentLevel = 1;
		Game.currentLevelType = Game.LevelType.Standard;
		LevelStarter.LaunchSource = "Direct";
		
		ClipOutro.stopAll();
		// After the outro, the game returns to level 1 Standard and opens the credits.
		MainScreen.OpenCredits();
		
		GoogleUniversalAnalytics.Instance.sendAppScreenHit("Outro_End");
		
		IsInOutro = false;
	}
	
	public static SwfCameraManager Instance
	{
		get
		{
			return _Instance;
		}
	}
	
	public static SwfInGame InGame
	{
		get
		{
			if (_Instance == null) return null;
			return _Instance._InGame;
		}
	}
	
	public static SwfLevelCompleted LevelCompleted
	{
		get
		{
			if (_Instance == null) return null;
			return _Instance._LevelCompleted;
		}
	}
	
	public static SwfLevelSelector LevelSelector
	{
		get
		{
			if (_Instance == null) return null;
			return _Instance._LevelSelector;
		}
	}
	
	public static SwfMainScreen MainScreen
	{
		get
		{
			if (_Instance == null) return null;
			return _Instance._MainScreen;
		}
	}
	
	void Start ()
	{
		// Relies on Awake having created the screen objects; this is where they get the stage.
		mStage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		ClipLoading = new MovieClip ("swf/Yuki_UI_Loading.swf:Loading");
		ClipLoading.mouseEnabled = false;
		ClipLoading.mouseChildrenEnabled = false;
		ClipLoading.stopAll ();

		_LevelSelector.SetStage (mStage);
		_LevelCompleted.SetStage (mStage);
		_LevelCompleted.UpdateVisibility(false);
		_InGame.SetStage(mStage);
		_InGame.UpdateVisibility(false);
		_MainScreen.SetStage(mStage);
		_MainScreen.UpdateVisibility(false);

		int PlayedOnce = PlayerPrefs.GetInt("PlayedOnce", 0);

		if(PlayedOnce == 0)
		{
			GoogleUniversalAnalytics.Instance.sendAppScreenHit("Intro_Start");
			
			// Remembers startTime for the one-second click guard in OnIntroClick.
			ClipIntro.gotoAndPlay(2);		
			
			CrossPromoCam.enabled = false;
			mStage.addChild(ClipIntro);
			startTime = Time.time;
		}
		else
		{
			int AudioEnabled = PlayerPrefs.GetInt("AudioEnabled");
			// GetInt without a default returns 0 for a missing key, so this agrees with Awake.
			Game.AudioEnabled = (AudioEnabled == 0);
			
			int MusicEnabled = PlayerPrefs.GetInt("MusicEnabled");
			Game.MusicEnabled = (MusicEnabled == 0);
			
			_LevelSelector.UpdateVisibility(true);
			_MainScreen.UpdateVisibility(true);
			
			ClipSplash = new MovieClip("swf/Yuki_UI_MainScreen.swf:SplashAllalor");
			ClipSplash.stopAll();			
			MovieClipUtils.SetPosition (ClipSplash, SpriteAlignment.Center);
			// Update removes the splash once TimeSplash runs out.
			mStage.addChild (ClipSplash);
		}
		
		FlurryAnalytics.Instance().LogEvent("Main");
	}
	
	public void LateUpdate ()
	{		
		if(_MainScreen != null)
			_MainScreen.LateUpdate();
		if(_LevelSelector != null)
			_LevelSelector.LateUpdate();
		if(_LevelCompleted != null)
			_LevelCompleted.LateUpdate();
		
		// The cross-promo camera is hidden during credits, while the intro or outro plays, during
		// an unfinished async load, while a selector window is open, or while the splash exists.
		if(MainScreen != null && MainScreen.IsInCredits || 
			(ClipOutro != null && ClipOutro.isPlaying) ||  
			(ClipIntro != null && ClipIntro.isPlaying) || 
			LoadingProgressScript.ActiveLoader != null && !LoadingProgressScript.ActiveLoader.isDone || 
			(LevelSelector != null && LevelSelector.WindowOpened) || 
			ClipSplash != null )
		{
			CrossPromoCam.enabled = false;
		}
		else
		{
			CrossPromoCam.enabled = true;
		}
		
		// Each later block moves its clip to the top index, so the last one placed wins: skip goes
		// above intro, loading above both, and splash above everything.
		if(ClipOutro != null && ClipOutro.parent == mStage)
		{
			if(MainScreen.IsInCredits)
			{
				int index = mStage.getChildIndex(MainScreen.ClipCredits);
				// The outro is placed just below the credits clip, so the credits draw over it.
				mStage.setChildIndex(ClipOutro, index - 1);			
			}
			else if(mStage.numChildren > 1) 
				mStage.setChildIndex(ClipOutro, mStage.numChildren - 1);
			
			// The outro scale follows the scaled screen height over 720, while the intro uses the
			// width over 1280, so a scaled width of 1920 gives 1.5.
			float scale = ((MovieClipUtils.ScreenHeightScaled)/ (720));	
			
			ClipOutro.scaleY = scale;
			ClipOutro.scaleX = scale;
			
			MovieClipUtils.SetPosition(ClipOutro, SpriteAlignment.Center);
		}
		
		if(ClipIntro != null && ClipIntro.parent == mStage)
		{
			if(mStage.numChildren > 1) 
				mStage.setChildIndex(ClipIntro, mStage.numChildren - 1);			
			
			if(ClipSkip.parent == mStage)
			{
				mStage.setChildIndex(ClipSkip, mStage.numChildren - 1);
				MovieClipUtils.SetPosition(ClipSkip, SpriteAlignment.BottomRight);
			}
			
			float scale = ((MovieClipUtils.ScreenWidthScaled)/ (1280));	
			ClipIntro.scaleY = scale;
			ClipIntro.scaleX = scale;
			
			MovieClipUtils.SetPosition(ClipIntro, SpriteAlignment.Center);
		}
		
		if(ClipLoading != null && ClipLoading.parent == mStage) 
		{
			if(mStage.numChildren > 1) 
				mStage.setChildIndex(ClipLoading, mStage.numChildren - 1);
			
			MovieClipUtils.SetPosition (ClipLoading, SpriteAlignment.BottomRight);
		}
			
		if(ClipSplash != null && ClipSplash.parent == mStage && mStage.numChildren > 1) mStage.setChildIndex(ClipSplash, mStage.numChildren - 1);			
		
		
	}
	
	/// <summary>
	/// Does nothing before Start creates ClipLoading; showing adds the clip only if it is not
	/// already on the stage.
	/// </summary>
	public void SetLoading (bool isLoading)
	{
		if (ClipLoading == null)
			return;
		
		if (isLoading) 
		{
			if (ClipLoading.parent != mStage)
				mStage.addChild (ClipLoading);
			
			ClipLoading.playAll ();
		} 
		else 
		{
			MovieClipUtils.Detatch (ClipLoading);
			ClipLoading.stopAll ();
		}
	}
	
	public void SetMusicEnabled(bool isEnabled)
	{
		if(!isEnabled) Instance.audio.mute = true;
		else{
			// if it's disabled and enabled it will start from the begining
			Instance.audio.mute = false;
			Instance.audio.time = 0;
			Instance.audio.Stop();
			Instance.audio.Play();
		}
	}
	
	/// <summary>
	/// Replays the intro and rebuilds the clips if they were never made. Resetting LoadingIntro
	/// lets skip or end start a load again, and the clips are added only if they are detached.
	/// </summary>
	public void StartIntro()
	{		
		MainScreen.UpdateVisibility(false);
		LevelSelector.UpdateVisibility(false);
		
		if(ClipIntro == null)
		{
			ClipIntro = new MovieClip ("swf/Yuki_UI_Intro.swf:Intro");
			ClipIntro.stopAll();
			ClipIntro.addFrameScript(ClipIntro.getFrameLabel("end"), OnIntroEnd);
			ClipIntro.addFrameScript(ClipIntro.getFrameLabel("ShowSkip"), OnIntroShowSkip);
			ClipIntro.addFrameScript(ClipIntro.getFrameLabel("StartAudio"), OnIntroStartAudio);
			
			ClipSkip = new MovieClip("swf/Yuki_UI_Intro.swf:SkipBtn");
			ClipSkip.stopAll();
			ClipSkip.addEventListener(MouseEvent.MOUSE_DOWN, 	OnButtonDown);
			ClipSkip.addEventListener(MouseEvent.MOUSE_LEAVE, 	OnButtonUp);
			ClipSkip.addEventListener(MouseEvent.MOUSE_UP, 	   	OnButtonUp);
			
			ClipSkip.addEventListener(MouseEvent.CLICK, 	OnSkipClicked);
			ClipSkip.addFrameScript(ClipSkip.getFrameLabel("Up"), Stop);
			ClipSkip.mouseChildrenEnabled = false;
			ClipSkip.alpha = 0.5f;				
			
			MovieClipUtils.SetPosition(ClipSkip, SpriteAlignment.BottomLeft);
			ClipSkip.gotoAndStop(1);
		}
		
		GoogleUniversalAnalytics.Instance.sendAppScreenHit("Intro_Replay_Start");
		
		ClipSkip.visible = true;
		ClipSkip.mouseEnabled = true;
		
		LoadingIntro = false;
		
		ClipIntro.gotoAndPlay(2);
	
		CrossPromoCam.enabled = false;
		if(ClipIntro.parent == null) mStage.addChild(ClipIntro);
		if(ClipSkip.parent == null) mStage.addChild(ClipSkip);
		
		startTime = Time.time;
		IsInIntro = true;				
	}
	
	public void StartOutro()
	{
		// The clip is built only once; later calls just restart it from frame 2 and add it to the
		// stage.
		if(ClipOutro == null)
		{
			ClipOutro = new MovieClip ("swf/Yuki_UI_Outro.swf:Outro");
			ClipOutro.stopAll();
			ClipOutro.addFrameScript(ClipOutro.getFrameLabel("End"), OnOutroEnd);
			ClipOutro.addFrameScript(ClipOutro.getFrameLabel("StartAudio"), OnOutroStartAudio);
			
			ClipOutro.gotoAndPlay(1);
		}
		
		IsInOutro = true;
		GoogleUniversalAnalytics.Instance.sendAppScreenHit("Outro_Start");
		
		ClipOutro.gotoAndPlay(2);
		CrossPromoCam.enabled = false;
		mStage.addChild(ClipOutro);
		startTime = Time.time;
	}
	
	float startTime;
	
	bool ending = false;
	
	/// <summary>
	/// Seconds the splash stays up, counted down in Update.
	/// </summary>
	float TimeSplash = 1.5f;
	
	/// <summary>
	/// Set from outside; the kill waits until loading has finished.
	/// </summary>
	public bool KillIntro = false, KillOutro = false;
	private float InitialMusicVolume;
	
	// Update is called once per frame
	void Update () 
	{		
		if(_LevelSelector != null)
			_LevelSelector.Update();
		
		if(_LevelCompleted != null)
			_LevelCompleted.Update();
		
		if(_InGame != null)
			_InGame.Update();
		
		if(_MainScreen != null)
					_MainScreen.Update();
		
		if (ClipSplash != null)
		{
			if (TimeSplash > 0) TimeSplash -= Time.deltaTime;
			else 
			{
				mStage.removeChild(ClipSplash);
				ClipSplash = null;
			}
		}
		
		// The clip is destroyed only after loading finishes.
		if(KillOutro && !LoadingProgressScript.IsLoading)
		{
			MovieClipUtils.Kill(ClipOutro);
			KillOutro = false;
		}
		
		if(KillIntro && !LoadingProgressScript.IsLoading)
		{
			MovieClipUtils.Kill(ClipIntro);
			KillIntro = false;
			IsInIntro = false;
		}
			
		if(_InGame.IsActive || IsInIntro || IsInOutro)
		{
			// The volume is multiplied by 0.99 each frame and snaps to 0 below 0.01. Starting from
			// 1.0, that takes about 459 frames, roughly 15 seconds at the 30 fps target.
			if(Instance.audio.volume > 0.01f)
			{
				Instance.audio.volume = 0.99f * Instance.audio.volume;
			}
			else
			{
				Instance.audio.volume = 0.0f;
			}
			
			if(!Game.MusicEnabled)
			{
				Instance.audio.volume = 0.0f;
			}			
		}
		else
		{
			if(Instance.audio.volume < 1.0f)
			{
				// This eases toward InitialMusicVolume, so from 0 with an initial volume of 0.8
				// the first frame gives 0.008.
				Instance.audio.volume = (0.99f * Instance.audio.volume) + (0.01f * InitialMusicVolume);
			}
		}
	}
	
	/// <summary>
	/// These flags, with _InGame.IsActive, decide whether Update fades the music out or back in.
	/// </summary>
	public bool IsInIntro = false;
	public bool IsInOutro = false;
}
