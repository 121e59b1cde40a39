using UnityEngine;

/*
* Follows the scene load started by whoever sets ActiveLoader (Application.LoadLevelAsync).
* Lives on the persistent SwfCamera object, beside SwfCameraManager.
*/
public class LoadingProgressScript : MonoBehaviour
{
	public static AsyncOperation ActiveLoader;
	
	/// <summary>
	/// True while a scene load is running: the menus ignore their buttons then.
	/// </summary>
	public static bool IsLoading
	{
		get { return ActiveLoader != null && !ActiveLoader.isDone; }
	}
	
	void Update()
	{
		if(ActiveLoader == null)
			return;
		
		SwfCameraManager.Instance.SetLoading(!ActiveLoader.isDone);
		if(!ActiveLoader.isDone)
			return;
		
		ActiveLoader = null;
		
		// The intro (if any) was kept on screen while its level loaded
		SwfCameraManager.Instance.KillIntro = true;
		
		// Back from a level: the level's screens go, the level selector comes back
		// (with the tiles or the meta map if JumpToTiles / JumpToMeta were set)
		if(Application.loadedLevelName == "LevelSelector")
		{
			SwfCameraManager.InGame.UpdateVisibility(false);
			SwfCameraManager.LevelCompleted.UpdateVisibility(false);
			SwfCameraManager.LevelSelector.UpdateVisibility(true);
		}
	}
}
