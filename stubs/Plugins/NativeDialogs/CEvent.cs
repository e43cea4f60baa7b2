// Stand-in for the native dialog plugin's event (UnionAssets.FLE.CEvent) and dispatcher (not available here).
using System;
using System.Collections.Generic;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public string name { get; private set; }
		public object data { get; private set; }
		public EventDispatcher dispatcher { get; private set; }

		public CEvent(string name, object data, EventDispatcher dispatcher)
		{
			this.name = name;
			this.data = data;
			this.dispatcher = dispatcher;
		}
	}

	/// <summary>
	/// Listeners by event name; dispatch calls each listener of the name with a CEvent.
	/// </summary>
	public class EventDispatcher
	{
		private Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();

		public void addEventListener(string eventName, Action<CEvent> listener)
		{
			List<Action<CEvent>> list;
			if (!listeners.TryGetValue(eventName, out list))
			{
				list = new List<Action<CEvent>>();
				listeners[eventName] = list;
			}
			list.Add(listener);
		}

		public void removeEventListener(string eventName, Action<CEvent> listener)
		{
			List<Action<CEvent>> list;
			if (listeners.TryGetValue(eventName, out list))
			{
				list.Remove(listener);
			}
		}

		protected void dispatch(string eventName, object data)
		{
			List<Action<CEvent>> list;
			if (listeners.TryGetValue(eventName, out list))
			{
				CEvent e = new CEvent(eventName, data, this);
				foreach (Action<CEvent> listener in list.ToArray())
				{
					listener(e);
				}
			}
		}
	}
}
