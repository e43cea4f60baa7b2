using UnityEngine;

using System.Collections;

public partial class ScenarioRoot
{
	GameObject battleGround;

	/// <summary>
	/// Plays the next script of scenarioEnumID over the named battle ground. The script id is taken
	/// off the front of the list (slot 0 stays, empty once the list is used up), so OnEndScript
	/// either runs the following script or closes the scenario.
	/// </summary>
	IEnumerator Work(string background)
	{
		if (battleGround == null || this.background != background)
		{
			if (battleGround != null)
			{
				Destroy(battleGround);
			}
			battleGround = ResourceHelper.Load(PathDefine.BATTLE_GROUND + background, true) as GameObject;
			if (battleGround != null)
			{
				battleGround.transform.parent = sceneRoot;
				battleGround.name = "BattleGround";
			}
		}
		this.background = background;

		string scriptID = scenarioEnumID[0];
		scenarioEnumID.RemoveAt(0);
		if (scenarioEnumID.Count < 1)
		{
			scenarioEnumID.Add(string.Empty);
		}

		// One frame lets the battle ground settle before the dialogue opens over it.
		yield return null;

		uiScript.gameObject.SetActive(true);
		uiScript.Set(scriptID);
	}
}
