// Stand-in for uniSWF (pumpkin.events): events, listeners and the mouse event names the game uses.
using System.Collections.Generic;

namespace pumpkin.events
{
	public delegate void EventCallback(CEvent evt);

	public class CEvent
	{
		public readonly string type;
		public readonly object target;

		public CEvent(string type, object target)
		{
			this.type = type;
			this.target = target;
		}
	}

	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_LEAVE = "mouseLeave";

		public MouseEvent(string type, object target) : base(type, target)
		{
		}
	}

	public class EventDispatcher
	{
		readonly Dictionary<string, List<EventCallback>> listeners = new Dictionary<string, List<EventCallback>>();

		public void addEventListener(string type, EventCallback callback)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(type, out list))
			{
				list = new List<EventCallback>();
				listeners[type] = list;
			}
			if (!list.Contains(callback))
				list.Add(callback);
		}

		public void removeEventListener(string type, EventCallback callback)
		{
			List<EventCallback> list;
			if (listeners.TryGetValue(type, out list))
				list.Remove(callback);
		}

		// Calls this dispatcher's listeners for evt.type (a copy, so a listener may add or remove listeners).
		internal void Dispatch(CEvent evt)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(evt.type, out list))
				return;
			foreach (EventCallback callback in list.ToArray())
				callback(evt);
		}
	}
}
