// Stand-in for uniSWF (pumpkin.swf.MovieClipPlayer): the timeline of a symbol. No .swf is read: frame 1 is the
// unlabeled first frame, each label asked for gets the next frame (2, 3, ...) in the order first asked, and the
// last frame is the highest frame known (labels, frames gone to, frames given a script).
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;

namespace pumpkin.swf
{
	public class MovieClipPlayer : Sprite
	{
		readonly List<string> labels = new List<string>();	// labels[i] is frame i + 2
		readonly Dictionary<int, List<EventCallback>> scripts = new Dictionary<int, List<EventCallback>>();
		int frame = 1;
		int lastFrame = 1;
		bool playing = true;

		public int currentFrame
		{
			get { return frame; }
		}

		public int totalFrames
		{
			get { return lastFrame; }
		}

		public bool isPlaying
		{
			get { return playing; }
		}

		public int getFrameLabel(string label)
		{
			int index = labels.IndexOf(label);
			if (index < 0)
			{
				labels.Add(label);
				index = labels.Count - 1;
			}
			return Know(index + 2);
		}

		public void play()
		{
			playing = true;
		}

		public void stop()
		{
			playing = false;
		}

		// goto* take a frame number or a label and only move the playhead: no frame script runs.
		public void gotoAndPlay(object frame)
		{
			Goto(frame);
			playing = true;
		}

		public void gotoAndStop(object frame)
		{
			Goto(frame);
			playing = false;
		}

		// Several scripts may share a frame; the same callback is kept once per frame.
		public void addFrameScript(int frame, EventCallback callback)
		{
			List<EventCallback> list;
			if (!scripts.TryGetValue(frame, out list))
			{
				list = new List<EventCallback>();
				scripts[frame] = list;
			}
			if (!list.Contains(callback))
				list.Add(callback);
			Know(frame);
		}

		// Label of the current frame, or null (frame 1 and unlabeled frames).
		internal string currentLabel
		{
			get { return frame >= 2 && frame - 2 < labels.Count ? labels[frame - 2] : null; }
		}

		// One frame of play: the next frame (after the last, frame 1), then the scripts of the frame entered,
		// with this clip as the event's target.
		internal void Advance()
		{
			if (!playing || lastFrame == 1)
				return;
			frame = frame >= lastFrame ? 1 : frame + 1;
			List<EventCallback> list;
			if (!scripts.TryGetValue(frame, out list))
				return;
			CEvent evt = new CEvent("enterFrame", this);
			foreach (EventCallback callback in list.ToArray())
				callback(evt);
		}

		void Goto(object target)
		{
			string label = target as string;
			int number = label != null ? getFrameLabel(label) : Convert.ToInt32(target);
			frame = Know(Math.Max(1, number));
		}

		int Know(int number)
		{
			if (number > lastFrame)
				lastFrame = number;
			return number;
		}
	}
}
