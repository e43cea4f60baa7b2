using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A screen driven by states of the enum T. Each state is a coroutine method of the subclass named
/// OnState_ plus the member name (OnState_LOBBY for State.LOBBY). StartFSM runs the current state;
/// when its coroutine ends after a ChangeState, the next state runs. A state that ends without a
/// change waits until one comes.
/// </summary>
public class FSM<T> : UIManager where T : struct
{
	private T currentState;
	private bool isChangedState = false;
	private bool isStopCurrentState = false;

	/// <summary>
	/// Counts every start, restart and end. A running loop that sees another value has been
	/// replaced or ended, and stops at its next yield.
	/// </summary>
	private int generation = 0;

	public T CurrentState
	{
		get { return currentState; }
	}

	/// <summary>
	/// True until ChangeState is called after the current state began; state coroutines loop on it
	/// while they wait.
	/// </summary>
	public bool IsNotChangedState
	{
		get { return !isChangedState; }
	}

	/// <summary>
	/// Runs the current state. A call while running replaces the running loop.
	/// </summary>
	public void StartFSM()
	{
		++generation;
		StartCoroutine(RunFSM(generation));
	}

	/// <summary>
	/// The running state coroutine stops at its next yield and no other state follows.
	/// </summary>
	public void EndFSM()
	{
		++generation;
	}

	/// <summary>
	/// With stopCurrentState (the default) the current state coroutine runs once more, from the
	/// wait it is at to its next yield (so its code after a wait on IsNotChangedState runs), is
	/// left there and the new state starts right then. With false the current coroutine runs on
	/// until it ends by itself (usually on seeing IsNotChangedState turn false), and the new state
	/// follows then. Before StartFSM this only sets the state to begin with.
	/// </summary>
	public void ChangeState(T state, bool stopCurrentState = true)
	{
		currentState = state;
		isChangedState = true;
		isStopCurrentState = stopCurrentState;
	}

	/// <summary>
	/// Changes to the member declared after the current one; at the last member nothing changes.
	/// </summary>
	public void NextState()
	{
		T[] states = (T[])Enum.GetValues(typeof(T));
		int index = Array.IndexOf(states, currentState);
		if (index >= 0 && index < states.Length - 1)
		{
			ChangeState(states[index + 1]);
		}
	}

	private IEnumerator RunFSM(int myGeneration)
	{
		while (myGeneration == generation)
		{
			isChangedState = false;
			isStopCurrentState = false;

			IEnumerator routine = GetStateRoutine(currentState);
			while (routine != null && routine.MoveNext())
			{
				if (myGeneration != generation)
				{
					yield break;
				}
				if (isStopCurrentState)
				{
					break;
				}
				yield return routine.Current;
				if (myGeneration != generation)
				{
					yield break;
				}
			}

			while (myGeneration == generation && !isChangedState)
			{
				yield return null;
			}
		}
	}

	private IEnumerator GetStateRoutine(T state)
	{
		string name = "OnState_" + state.ToString();
		MethodInfo method = null;
		for (Type type = GetType(); type != null && method == null; type = type.BaseType)
		{
			method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		}

		if (method == null)
		{
			Debug.LogError(string.Format("{0} has no state method {1}", GetType().Name, name));
			return null;
		}

		return method.Invoke(this, null) as IEnumerator;
	}
}
