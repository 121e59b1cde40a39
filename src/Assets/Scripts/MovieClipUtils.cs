using UnityEngine;
using pumpkin.display;

/*
* Layout helpers for the uniSWF stage.
* SwfCameraManager scales the stage by Screen.height / 768, so the stage is always 768 units high
* and Screen.width / SCALE_Y units wide; x grows to the right, y grows downward.
*/
public static class MovieClipUtils
{
	/// <summary>
	/// Screen pixels per stage unit (the stage scale set by SwfCameraManager).
	/// </summary>
	public static float SCALE_Y
	{
		get { return Screen.height / 768f; }
	}

	/// <summary>
	/// Width of the screen in stage units.
	/// </summary>
	public static float ScreenWidthScaled
	{
		get { return Screen.width / SCALE_Y; }
	}

	/// <summary>
	/// Height of the screen in stage units.
	/// </summary>
	public static float ScreenHeightScaled
	{
		get { return Screen.height / SCALE_Y; }
	}

	/// <summary>
	/// Puts the clip's registration point on the given point of the screen (stage units).
	/// </summary>
	public static void SetPosition(this MovieClip clip, SpriteAlignment alignment)
	{
		float width		= ScreenWidthScaled;
		float height	= ScreenHeightScaled;
		
		switch(alignment)
		{
		case SpriteAlignment.TopCenter:
			clip.x = width / 2f;
			clip.y = 0;
			break;
		case SpriteAlignment.TopRight:
			clip.x = width;
			clip.y = 0;
			break;
		case SpriteAlignment.BottomLeft:
			clip.x = 0;
			clip.y = height;
			break;
		case SpriteAlignment.BottomRight:
			clip.x = width;
			clip.y = height;
			break;
		default:
			clip.x = width / 2f;
			clip.y = height / 2f;
			break;
		}
	}

	/// <summary>
	/// The clip and all its children ignore the mouse (display-only clips).
	/// </summary>
	public static void NoMouse(this MovieClip clip)
	{
		clip.mouseEnabled			= false;
		clip.mouseChildrenEnabled	= false;
	}

	/// <summary>
	/// Takes the clip off its parent and stops it and its children. Does nothing for a clip never made.
	/// </summary>
	public static void Kill(this MovieClip clip)
	{
		if(clip == null)
			return;
		
		Detatch(clip);
		clip.stopAll();
	}

	/// <summary>
	/// Takes the clip off its parent, if it has one.
	/// </summary>
	public static void Detatch(MovieClip clip)
	{
		if(clip != null && clip.parent != null)
			clip.parent.removeChild(clip);
	}
}
