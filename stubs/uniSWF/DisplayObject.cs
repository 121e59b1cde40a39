// Stand-in for uniSWF (pumpkin.display.DisplayObject): position, visibility and user data of a display list node.
using System.Collections.Generic;
using pumpkin.events;
using UnityEngine;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public string name;
		public float x;
		public float y;
		public float scaleX = 1;
		public float scaleY = 1;
		public float rotation;
		public float alpha = 1;
		public bool visible = true;
		public object userData;
		public bool mouseEnabled = true;
		public Color colorTransform = Color.white;

		public DisplayObjectContainer parent { get; internal set; }

		public virtual DisplayObject getChildByName(string name)
		{
			return null;
		}

		// Position and scale of each parent applied in turn, up to the root (rotation left out).
		public Vector2 localToGlobal(Vector2 point)
		{
			for (DisplayObject node = this; node != null; node = node.parent)
			{
				point = new Vector2(point.x * node.scaleX + node.x, point.y * node.scaleY + node.y);
			}
			return point;
		}

		// A mouse event goes to this object's listeners, then its ancestors' (path fixed before the first call);
		// the event's target stays this object.
		internal void DispatchMouse(string type)
		{
			List<DisplayObject> path = new List<DisplayObject>();
			for (DisplayObject node = this; node != null; node = node.parent)
				path.Add(node);
			MouseEvent evt = new MouseEvent(type, this);
			foreach (DisplayObject node in path)
				node.Dispatch(evt);
		}
	}
}
