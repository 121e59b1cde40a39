// Stand-in for uniSWF (pumpkin.display.MovieClip): a symbol of a .swf, here a blank one named after the symbol.
using System.Collections.Generic;
using pumpkin.swf;

namespace pumpkin.display
{
	public class MovieClip : MovieClipPlayer
	{
		// "swf/File.swf:Symbol" makes a blank symbol named "Symbol".
		public MovieClip(string symbolPath)
		{
			name = symbolPath.Substring(symbolPath.LastIndexOf(':') + 1);
		}

		public void playAll()
		{
			foreach (MovieClipPlayer clip in ClipsBelow(this))
				clip.play();
		}

		public void stopAll()
		{
			foreach (MovieClipPlayer clip in ClipsBelow(this))
				clip.stop();
		}

		// The clips of root's tree (root included if a clip), depth-first, bottom child first.
		internal static List<MovieClipPlayer> ClipsBelow(DisplayObjectContainer root)
		{
			List<MovieClipPlayer> clips = new List<MovieClipPlayer>();
			Collect(root, clips);
			return clips;
		}

		static void Collect(DisplayObjectContainer node, List<MovieClipPlayer> clips)
		{
			MovieClipPlayer clip = node as MovieClipPlayer;
			if (clip != null)
				clips.Add(clip);
			foreach (DisplayObject child in node.children)
			{
				DisplayObjectContainer container = child as DisplayObjectContainer;
				if (container != null)
					Collect(container, clips);
			}
		}
	}
}
