// Stand-in for Unity 4's UnityEngine: the legacy Animation with blank clips (a name and a length, added by the
// host), AnimationState, play/cross-fade/queue, wrap modes, time advanced each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public class AnimationState
	{
		internal Animation owner;
		WrapMode? mode;

		public string name { get; internal set; }
		public float length { get; internal set; }
		public float time { get; set; }
		public float speed = 1f;
		public bool enabled;

		// The state's own mode once set, otherwise the Animation's wrapMode.
		public WrapMode wrapMode
		{
			get { return mode ?? owner.wrapMode; }
			set { mode = value; }
		}

		internal AnimationState Copy(Animation newOwner)
		{
			AnimationState s = (AnimationState)MemberwiseClone();
			s.owner = newOwner;
			return s;
		}
	}

	public class Animation : Behaviour
	{
		public WrapMode wrapMode = WrapMode.Once;
		List<AnimationState> states = new List<AnimationState>();
		List<string> queue = new List<string>();

		// Host hook: adds a blank clip of the given length (seconds).
		public void AddClip(string name, float length)
		{
			AnimationState s = this[name];
			if (s == null)
			{
				s = new AnimationState { owner = this, name = name };
				states.Add(s);
			}
			s.length = length;
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
				{
					if (s.name == name)
					{
						return s;
					}
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states)
				{
					if (s.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		// Starts the clip (from 0 unless it is already playing) and stops the others and the queue.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				return false;
			}
			queue.Clear();
			StopOthers(s);
			Begin(s, false);
			return true;
		}

		public bool Play(string animation, PlayMode mode)
		{
			return Play(animation);
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers);
		}

		// PlayNow starts the clip from 0 at once; CompleteOthers starts it when nothing else plays any more.
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				return null;
			}
			if (queue == QueueMode.PlayNow)
			{
				StopOthers(s);
				Begin(s, true);
			}
			else if (!isPlaying)
			{
				Begin(s, true);
			}
			else
			{
				this.queue.Add(animation);
			}
			return s;
		}

		public AnimationState PlayQueued(string animation)
		{
			return CrossFadeQueued(animation, 0f, QueueMode.CompleteOthers);
		}

		// Plays the clip without stopping the others.
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = this[animation];
			if (s != null)
			{
				Begin(s, false);
			}
		}

		// Blank clips have nothing to apply.
		public void Sample()
		{
		}

		void StopOthers(AnimationState keep)
		{
			foreach (AnimationState s in states)
			{
				if (s != keep)
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
		}

		static void Begin(AnimationState s, bool rewind)
		{
			if (!s.enabled || rewind)
			{
				s.time = 0f;
			}
			s.enabled = true;
		}

		// Once frame: time += dt * speed; Once ends, ClampForever holds at the end, Loop/PingPong go on; then the queue.
		internal void Advance(float dt)
		{
			foreach (AnimationState s in states)
			{
				if (!s.enabled)
				{
					continue;
				}
				s.time += dt * s.speed;
				WrapMode mode = s.wrapMode;
				if (mode == WrapMode.Once && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f))
				{
					s.enabled = false;
					s.time = 0f;
				}
				else if (mode == WrapMode.ClampForever)
				{
					s.time = s.time > s.length ? s.length : (s.time < 0f ? 0f : s.time);
				}
			}
			if (queue.Count > 0 && !isPlaying)
			{
				AnimationState next = this[queue[0]];
				queue.RemoveAt(0);
				Begin(next, true);
			}
		}

		internal override void AfterCopy()
		{
			List<AnimationState> copies = new List<AnimationState>();
			foreach (AnimationState s in states)
			{
				copies.Add(s.Copy(this));
			}
			states = copies;
		}
	}
}
