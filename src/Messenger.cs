/*
 * Routes string-named events to registered callbacks. Every arity, from no arguments up to five,
 * reads and writes one shared dictionary taken from MessengerInternal and keyed only by event
 * name, so a name holds one delegate type at a time. AddListener and RemoveListener combine or
 * remove delegates on that entry around calls to MessengerInternal hooks. Broadcast looks the name
 * up, casts the stored delegate to its own callback type and invokes it, or throws a signature
 * exception when the cast gives null. A name with no entry broadcasts nothing.
 */
using System;
using System.Collections.Generic;

static public class Messenger {
    /// <summary>
    /// The reference is taken from MessengerInternal when this class initializes; the generic
    /// classes below take the same one.
    /// </summary>
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    #region Messenger with params static methods.
    static public void AddListener(string eventType, Callback handler)
    {
        // The indexer read on the next line throws KeyNotFoundException for a name with no entry,
        // so adding depends on this hook having put an entry in place.
        MessengerInternal.OnListenerAdding(eventType, handler);
        // Casting a stored null gives null, and null plus handler is just handler, so the first
        // listener starts the chain. Adding the same handler twice makes it run twice.
        eventTable[eventType] = (Callback)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        // Delegate subtraction removes the last occurrence of handler. Removing the only handler
        // leaves null in the entry, and removing an unregistered handler leaves the chain
        // unchanged.
        eventTable[eventType] = (Callback)eventTable[eventType] - handler;
        // Runs after the table has been updated, so it sees the value left after removal.
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType)
    {
        Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, MessengerMode mode)
    {
        // The hook runs before the lookup, even when the name has no entry.
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            Callback callback = d as Callback;

            // The cast gives null both when the entry holds a different delegate type and when it
            // holds null after the last removal; both cases throw.
            if (callback != null)
            {
                // Multicast invocation runs handlers in registration order, and an exception in
                // one handler stops the rest.
                callback();
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
    #endregion
}

//  One parameter
static public class Messenger<T> {
    /// <summary>
    /// Each closed generic type gets its own static field, but all of them point at the same table,
    /// so event names are shared across type arguments.
    /// </summary>
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    #region Messenger with params static methods.
    static public void AddListener(string eventType, Callback<T> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        // Same combine rule as the no-argument version: the first handler starts the chain.
        eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1)
    {
        Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            // Succeeds only for exactly Callback<T>. For example, Messenger<int>.Broadcast on a
            // name registered with Callback<string> throws.
            Callback<T> callback = d as Callback<T>;

            if (callback != null)
            {
                callback(arg1);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
    #endregion
}

//  Two parameters
static public class Messenger<T, U> {
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    #region Messenger with params static methods.
    static public void AddListener(string eventType, Callback<T, U> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        // Same combine rule; the stored delegate must already be a Callback<T, U> or null, or the
        // cast throws.
        eventTable[eventType] = (Callback<T, U>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T, U> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T, U>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1, U arg2)
    {
        Broadcast(eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            // Argument order is part of the type, so a listener taking (int, string) does not
            // match a broadcast typed (string, int).
            Callback<T, U> callback = d as Callback<T, U>;

            if (callback != null)
            {
                callback(arg1, arg2);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
    #endregion
}

//  Three parameters
static public class Messenger<T, U, V> {
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    #region Messenger with params static methods.
    static public void AddListener(string eventType, Callback<T, U, V> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        // The cast throws InvalidCastException if the name already holds a delegate of another
        // arity.
        eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T, U, V> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, V arg3)
    {
        Broadcast(eventType, arg1, arg2, arg3, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            // Only an exact Callback<T, U, V> passes; anything else reaches the throw below.
            Callback<T, U, V> callback = d as Callback<T, U, V>;

            if (callback != null)
            {
                callback(arg1, arg2, arg3);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
    #endregion
}

//  Four parameters
static public class Messenger<T, U, V, W> {
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    #region Messenger with params static methods.
    static public void AddListener(string eventType, Callback<T, U, V, W> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        // Same combine rule as the lower arities.
        eventTable[eventType] = (Callback<T, U, V, W>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T, U, V, W> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T, U, V, W>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4)
    {
        Broadcast(eventType, arg1, arg2, arg3, arg4, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            // Only an exact Callback<T, U, V, W> passes.
            Callback<T, U, V, W> callback = d as Callback<T, U, V, W>;

            if (callback != null)
            {
                callback(arg1, arg2, arg3, arg4);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
    #endregion
}

//  Five parameters
static public class Messenger<T, U, V, W, X> {
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    #region Messenger with params static methods.
    static public void AddListener(string eventType, Callback<T, U, V, W, X> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        // The cast throws InvalidCastException if the name already holds a delegate of another
        // arity.
        eventTable[eventType] = (Callback<T, U, V, W, X>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T, U, V, W, X> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T, U, V, W, X>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4, X arg5)
    {
        Broadcast(eventType, arg1, arg2, arg3, arg4, arg5, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4, X arg5, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            // Only an exact Callback<T, U, V, W, X> passes; a null entry also leads to the throw.
            Callback<T, U, V, W, X> callback = d as Callback<T, U, V, W, X>;

            if (callback != null)
            {
                callback(arg1, arg2, arg3, arg4, arg5);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
    #endregion
}
