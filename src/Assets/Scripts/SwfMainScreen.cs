using UnityEngine;
using pumpkin.display;

/*
* The main screen: the title drawn over the level selector's map (shown and hidden by SwfLevelSelector),
* and the credits, opened by SwfCameraManager when the outro ends and closed by back.
*/
public class SwfMainScreen
{
	private Stage mStage;
	private bool IsVisible;
	private bool IsStarted;
	
	private MovieClip ClipMainScreen;
	private MovieClip _ClipCredits;
	
	/// <summary>
	/// Sets the stage.
	/// </summary>
	public void SetStage(Stage stage)
	{
		mStage = stage;
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start()
	{
		ClipMainScreen		= new MovieClip("swf/Yuki_UI_MainScreen.swf:MainScreen");
		ClipMainScreen.stopAll();
		ClipMainScreen.NoMouse();
		ClipMainScreen.SetPosition(SpriteAlignment.Center);
		
		_ClipCredits		= new MovieClip("swf/Yuki_UI_MainScreen.swf:Credits");
		_ClipCredits.stopAll();
		_ClipCredits.NoMouse();
		
		IsStarted			= true;
	}
	
	/// <summary>
	/// The credits clip, on the stage while the credits are open.
	/// </summary>
	public MovieClip ClipCredits
	{
		get { return _ClipCredits; }
	}
	
	public bool IsInCredits
	{
		get { return _ClipCredits != null && _ClipCredits.parent != null; }
	}
	
	/// <summary>
	/// Shows or hides the main screen. Safe before SetStage; starts itself on the first show.
	/// </summary>
	public void UpdateVisibility(bool display)
	{
		if(mStage == null)
			return;
		
		if(IsVisible == display)
			return;
		
		if(display)
		{
			if(!IsStarted)
				Start();
			
			mStage.addChild(ClipMainScreen);
			// The credits stay over the title
			if(IsInCredits)
				mStage.setChildIndex(ClipMainScreen, mStage.getChildIndex(_ClipCredits));
			ClipMainScreen.visible	= true;
			ClipMainScreen.SetPosition(SpriteAlignment.Center);
			ClipMainScreen.playAll();
		}
		else
		{
			ClipMainScreen.Kill();
		}
		IsVisible = display;
	}
	
	/// <summary>
	/// Opens the credits: they start below the screen and scroll up until closed.
	/// </summary>
	public void OpenCredits()
	{
		if(mStage == null || IsInCredits)
			return;
		
		if(!IsStarted)
			Start();
		
		_ClipCredits.x			= MovieClipUtils.ScreenWidthScaled / 2f;
		_ClipCredits.y			= MovieClipUtils.ScreenHeightScaled;
		mStage.addChild(_ClipCredits);
		_ClipCredits.visible	= true;
		_ClipCredits.playAll();
	}
	
	/// <summary>
	/// Closes the credits and lets SwfCameraManager kill the outro under them.
	/// </summary>
	public void CloseCredits()
	{
		if(!IsInCredits)
			return;
		
		_ClipCredits.Kill();
		SwfCameraManager.Instance.KillOutro	= true;
		SwfCameraManager.Instance.PlaySound("ClickBack");
	}
	
	public void Update()
	{
		if(!IsInCredits)
			return;
		
		// CreditsScrollSpeed: stage units per frame
		_ClipCredits.y -= SwfCameraManager.Instance.CreditsScrollSpeed;
	}
	
	public void LateUpdate()
	{
		if(IsVisible)
			ClipMainScreen.SetPosition(SpriteAlignment.Center);
		
		if(IsInCredits)
			_ClipCredits.x = MovieClipUtils.ScreenWidthScaled / 2f;
	}
}
