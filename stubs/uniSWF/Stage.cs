// Stand-in for uniSWF (pumpkin.display.Stage): the root of the display list, plus two hooks for the host
// (not uniSWF API): Click(name) plays a tap on an object found by name, Dump() is what the screen shows.
using System.Text;
using pumpkin.events;
using pumpkin.text;

namespace pumpkin.display
{
	public class Stage : DisplayObjectContainer
	{
		// Finds a visible object by name whose ancestors are all visible (depth-first, topmost = last child first)
		// and sends it MOUSE_DOWN, MOUSE_UP and CLICK. False if there is none.
		public bool Click(string name)
		{
			DisplayObject target = Find(this, name);
			if (target == null)
				return false;
			target.DispatchMouse(MouseEvent.MOUSE_DOWN);
			target.DispatchMouse(MouseEvent.MOUSE_UP);
			target.DispatchMouse(MouseEvent.CLICK);
			return true;
		}

		// One line per visible object (the children of invisible ones left out), bottom child first, indented two
		// spaces per depth: name, then [label] when the current frame has a label, then "text" of a text field.
		public string Dump()
		{
			StringBuilder text = new StringBuilder();
			Write(this, 0, text);
			return text.ToString();
		}

		static DisplayObject Find(DisplayObjectContainer node, string name)
		{
			for (int i = node.children.Count - 1; i >= 0; i--)
			{
				DisplayObject child = node.children[i];
				if (!child.visible)
					continue;
				if (child.name == name)
					return child;
				DisplayObjectContainer container = child as DisplayObjectContainer;
				DisplayObject found = container != null ? Find(container, name) : null;
				if (found != null)
					return found;
			}
			return null;
		}

		static void Write(DisplayObjectContainer node, int depth, StringBuilder text)
		{
			foreach (DisplayObject child in node.children)
			{
				if (!child.visible)
					continue;
				text.Append(' ', depth * 2).Append(child.name);
				MovieClip clip = child as MovieClip;
				if (clip != null && clip.currentLabel != null)
					text.Append(" [").Append(clip.currentLabel).Append(']');
				TextField field = child as TextField;
				if (field != null && !string.IsNullOrEmpty(field.text))
					text.Append(" \"").Append(field.text).Append('"');
				text.Append('\n');
				DisplayObjectContainer container = child as DisplayObjectContainer;
				if (container != null)
					Write(container, depth + 1, text);
			}
		}
	}
}
