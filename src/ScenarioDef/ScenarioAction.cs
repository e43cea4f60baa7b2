/*
 * Describes one scenario step: its kind, the owner and targets, its delay and duration, and a
 * free-form value string.
 */
using UnityEngine;
using System;

namespace ScenarioDef
{
	public class Action
	{
		[Serializable]
		public enum Type
		{
			Idle = 0, 
			Show,
			Out,
			Move,
			Attack,
			Skill,
			Dead,
			Max,
		};
	}
}

public class ScenarioAction : MonoBehaviour
{
	public int index;
	public ScenarioDef.Action.Type type;
	public string owner;
	public string[] targets;
	public float delay;
	public float duration;
	public String value = string.Empty;
	[HideInInspector]
	public float accumulate;
}
