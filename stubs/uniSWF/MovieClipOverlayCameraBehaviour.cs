// Stand-in for uniSWF (MovieClipOverlayCameraBehaviour): the component on the Swf camera that owns the Stage and
// plays its clips, one frame of each playing clip per Update.
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

public class MovieClipOverlayCameraBehaviour : MonoBehaviour
{
	public static MovieClipOverlayCameraBehaviour instance;
	public static string overlayCameraName;

	public Stage stage;
	public bool useAccurateTiming;
	Vector2 scale = new Vector2(1, 1);

	// The stage's scale (stage units to screen pixels, so localToGlobal gives pixels).
	public Vector2 stageScale
	{
		get { return scale; }
		set
		{
			scale = value;
			if (stage != null)
			{
				stage.scaleX = scale.x;
				stage.scaleY = scale.y;
			}
		}
	}

	void Awake()
	{
		instance = this;
		stage = new Stage();
		stageScale = scale;
	}

	// Every playing clip on the stage moves on one frame. The clips are listed first, so frame scripts may
	// change the display list during the walk.
	void Update()
	{
		foreach (MovieClipPlayer clip in MovieClip.ClipsBelow(stage))
			clip.Advance();
	}
}
