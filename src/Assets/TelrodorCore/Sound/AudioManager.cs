using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// soundList is static and shared. Each Awake clears and refills it, so the last AudioManager to
/// wake defines it.
/// </summary>
public class AudioManager : MonoBehaviour {
	
	public List<GameObject> sounds = new List<GameObject>();
	
	/// Fill the audio list
	public static Dictionary<string,GameObject> soundList = new Dictionary<string, GameObject>();
	
	void Awake(){
		soundList.Clear();
		for(int i = 0; i < sounds.Count; i++){
			if(sounds[i] != null){
				// On instantie car pas d'asset bundle sur mobile
				sounds[i] = Instantiate(sounds[i]) as GameObject;
				
				if(sounds[i] != null){
					// Le cas echeant on l'ajoute à la liste des sons
					soundList.Add(sounds[i].name.Substring(0,sounds[i].name.Length - "(Clone)".Length),sounds[i]);
				}
				
				// On l'attache à l'enfer
				sounds[i].transform.parent = GameObject.Find("Game").transform;
			}
		}
	}
	
	
    public static AudioSource GetSource(string clipName)
    {
		if(!soundList.ContainsKey(clipName)){
			return null;
		}
		
		GameObject _souce = soundList[clipName];
		
		if(_souce != null)
		{
			// Null if the object has no AudioSource.
			return _souce.audio;
		}
		return null;
	}
	
	/// <summary> Takes an Audiosource name as a string and plays it </summary>
	/// <param name="clipName"> Name of the AudioSource </param>
    public static AudioSource PlaySound(string clipName)
    {
		// Callers get null when audio is off or the name is unknown.
		if(Game.AudioEnabled == false) { return null; }
		
		if(!soundList.ContainsKey(clipName)){
			return null;				// Avec le système d'auto instanciation on se retrouve souvent avec des demandes qui ne sont pas dans la liste
		}
		
		GameObject _souce = soundList[clipName];
		
		if(_souce != null){
			_souce.audio.Play();
			
			return _souce.audio;
		}
		return null;
	}
}
