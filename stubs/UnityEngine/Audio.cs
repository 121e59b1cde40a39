// Stand-in for Unity 4's UnityEngine: AudioSource (keeps its settings; Play logs "sound: <object>") and AudioClip.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public float time;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Engine.Log("sound: " + name.Replace("(Clone)", ""));
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class AudioClip : Object
	{
	}
}
