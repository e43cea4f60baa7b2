using System;
using System.Collections.Generic;

/// <summary>
/// The event table every Messenger arity shares, and the checks run before adding, removing and
/// broadcasting.
/// </summary>
static internal class MessengerInternal
{
	static public Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
	static public readonly MessengerMode DEFAULT_MODE = MessengerMode.REQUIRE_LISTENER;

	/// <summary>
	/// Makes sure the name has an entry (null at first), so the caller can combine onto it.
	/// </summary>
	static public void OnListenerAdding(string eventType, Delegate listenerBeingAdded)
	{
		if (!eventTable.ContainsKey(eventType))
		{
			eventTable.Add(eventType, null);
		}
	}

	/// <summary>
	/// Removing from a name that was never added, or whose entry is already empty, or with another
	/// signature, is an error.
	/// </summary>
	static public void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved)
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d))
		{
			throw new ListenerException("No listener was added for " + eventType);
		}

		if (d == null)
		{
			throw new ListenerException("The listeners of " + eventType + " are all removed already");
		}

		if (d.GetType() != listenerBeingRemoved.GetType())
		{
			throw new ListenerException(string.Format("{0}: the listener to remove is a {1}, the added ones are {2}", eventType, listenerBeingRemoved.GetType().Name, d.GetType().Name));
		}
	}

	/// <summary>
	/// A name left with no handler is dropped from the table.
	/// </summary>
	static public void OnListenerRemoved(string eventType)
	{
		if (eventTable.ContainsKey(eventType) && eventTable[eventType] == null)
		{
			eventTable.Remove(eventType);
		}
	}

	static public void OnBroadcasting(string eventType, MessengerMode mode)
	{
		if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType))
		{
			throw new BroadcastException("Nothing listens to " + eventType);
		}
	}

	static public BroadcastException CreateBroadcastSignatureException(string eventType)
	{
		return new BroadcastException(eventType + ": the listeners take other arguments than the broadcast");
	}

	public class BroadcastException : Exception
	{
		public BroadcastException(string msg) : base(msg)
		{
		}
	}

	public class ListenerException : Exception
	{
		public ListenerException(string msg) : base(msg)
		{
		}
	}
}
