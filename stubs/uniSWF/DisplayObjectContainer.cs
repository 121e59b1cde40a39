// Stand-in for uniSWF (pumpkin.display.DisplayObjectContainer, Sprite): the child list of a display list node.
// A symbol's children are not loaded from any .swf: a child asked for by name or index is made blank on first
// ask (a TextField, which is a MovieClip here, so it serves both casts) and kept; it starts stopped when its
// parent clip is stopped (as the children of a stopAll-ed symbol are), else playing. The Stage makes none.
using System.Collections.Generic;
using pumpkin.text;

namespace pumpkin.display
{
	public class DisplayObjectContainer : DisplayObject
	{
		internal readonly List<DisplayObject> children = new List<DisplayObject>();

		public bool mouseChildrenEnabled = true;

		public int numChildren
		{
			get { return children.Count; }
		}

		public override DisplayObject getChildByName(string name)
		{
			foreach (DisplayObject child in children)
			{
				if (child.name == name)
					return child;
			}
			return AddBlank(name);
		}

		// Blank children made by index are named "child" + their index at the time they are made.
		public DisplayObject getChildAt(int index)
		{
			if (index < 0)
				throw new System.ArgumentOutOfRangeException("index");
			while (children.Count <= index)
			{
				if (AddBlank("child" + children.Count) == null)
					return null;
			}
			return children[index];
		}

		public void addChild(DisplayObject child)
		{
			if (child.parent != null)
				child.parent.removeChild(child);
			children.Add(child);
			child.parent = this;
		}

		public void removeChild(DisplayObject child)
		{
			if (children.Remove(child))
				child.parent = null;
		}

		public int getChildIndex(DisplayObject child)
		{
			return children.IndexOf(child);
		}

		// Moves a child to index (clamped to the list); objects that are not children are left alone.
		public void setChildIndex(DisplayObject child, int index)
		{
			if (!children.Remove(child))
				return;
			if (index < 0)
				index = 0;
			if (index > children.Count)
				index = children.Count;
			children.Insert(index, child);
		}

		DisplayObject AddBlank(string name)
		{
			if (this is Stage)
				return null;
			TextField blank = new TextField(name);
			MovieClip parentClip = this as MovieClip;
			if (parentClip != null && !parentClip.isPlaying)
				blank.stop();
			addChild(blank);
			return blank;
		}
	}

	public class Sprite : DisplayObjectContainer
	{
	}
}
