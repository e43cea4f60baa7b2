/*
 * Holds a scenario's background, ally and enemy names, and its list of actions.
 */
using UnityEngine;

public class Scenario : MonoBehaviour
{
	public string background;
	public string[] allys;
	public string[] enemys;
	public ScenarioAction[] actions;

	void Start ()
	{
		
	}
	
	void Update ()
	{
	
	}
}
