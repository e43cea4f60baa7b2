/*
 * Keeps named states and runs the current one. ChangeState only records a pending state, which
 * Update applies before updating, while ForceChangeState switches at once. Exit receives the new
 * state's name and Enter receives the old one.
 */
using UnityEngine;
using System.Collections.Generic;

public class FSMManager
{
	[HideInInspector]
	public FSMState currentState;
	[HideInInspector]
	public FSMState nextState;
	[HideInInspector]
	public Dictionary<string, FSMState> stateList = new Dictionary<string, FSMState>();
	[HideInInspector]
	public string lastName		= string.Empty;
	[HideInInspector]
	public string currentName	= string.Empty;
	[HideInInspector]
	public string nextName		= string.Empty;
	
	public void RegisterState(string key, FSMState state) 	
	{
		// Duplicate keys are ignored, so the first registration of a name wins.
		if(false == stateList.ContainsKey(key))
		{
			stateList.Add(key, state);
		}
	}
	
	public void UnregisterState(string key) 	
	{
		stateList.Remove(key);
	}

	public void UnregisterStateAll()
	{
		nextState	= null;
		currentState= null;
		stateList.Clear();
	}
	
	public void ForceChangeState(string key) 	
	{
		if(true == stateList.ContainsKey(key))
		{
			if(null != currentState)
			{
				currentState.Exit(key);
			}
			
			lastName	= currentName;
			currentState= stateList[key];
			currentName	= key;

			currentState.Enter(lastName);

			nextName	= string.Empty;
			nextState	= null;
		}
	}
	
	/// <summary>
	/// A later call before the next Update overwrites an earlier one; an unknown key is logged and
	/// leaves any pending change as it was.
	/// </summary>
	public void ChangeState(string key) 	
	{
		if(true == stateList.ContainsKey(key))
		{
			nextName	= key;
			nextState	= stateList[key];
		}
		else
		{
			Debug.Log("ChangeState() Not Exist Key :"+key);
		}
	}
	
	public void Update() 	
	{
		if(null != nextState)
		{
			if(null != currentState)
			{
				currentState.Exit(nextName);
			}
			
			nextState.Enter(currentName);
			
			lastName	= currentName;
			currentName	= nextName;
			currentState= nextState;
			
			// Pending is cleared after Enter, so a ChangeState made inside Enter is dropped.
			nextName	= string.Empty;
			nextState	= null;
		}

		//- 현재의 상태를 업데이트한다.
		if(null != currentState)
		{
			currentState.Update();
		}
	}
	
	public void FixedUpdate()
	{
		if(null != currentState)
		{
			currentState.FixedUpdate();
		}	
	}	
}
