using UnityEngine;

/// <summary>
/// One step of a UITutorialPoint, shown while it is the point's current step. It can show script
/// lines, and frame a UITutorialObject (found by name) that the player must press; code names the
/// "OnMoveNextStepDelay" event that ends a step waiting on the game. A step with neither code nor
/// target ends when its script is read.
/// </summary>
public class UITutorialStep : MonoBehaviour
{
	public string code = string.Empty;
	public string scriptID = string.Empty;
	public string target = string.Empty;

	private UIScriptPortrait portrait;

	void OnEnable()
	{
		UITutorial tutorial = NGUITools.FindInParents<UITutorial>(gameObject);
		UITutorialPoint point = NGUITools.FindInParents<UITutorialPoint>(gameObject);
		if (tutorial == null || point == null)
			return;

		if (!string.IsNullOrEmpty(scriptID) && tutorial.scriptPortrait != null)
		{
			portrait = tutorial.scriptPortrait;
			portrait.gameObject.SetActive(true);
			portrait.Set(scriptID, true);
			if (string.IsNullOrEmpty(code) && string.IsNullOrEmpty(target))
				portrait.callbackScriptEnd = OnScriptEnd;
		}

		GameObject targetObject = string.IsNullOrEmpty(target) ? null : GameObject.Find(target);
		if (targetObject != null)
		{
			// The pressed object tells the point to move on, and pulses until then.
			UITutorialObject tutorialObject = targetObject.GetComponent<UITutorialObject>();
			if (tutorialObject != null)
				tutorialObject.receiver = point.gameObject;
			tutorial.AroundCol(targetObject);
			Messenger<string>.Broadcast("OnHeartbeatTutorialObject", targetObject.name, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			// A step waiting on the game blocks the screen; a script-only step leaves it open.
			tutorial.ResetCol(!string.IsNullOrEmpty(code));
		}
	}

	void OnDisable()
	{
		if (portrait != null && portrait.callbackScriptEnd == (UIScriptPortrait.ScriptEndEventFunction)OnScriptEnd)
			portrait.callbackScriptEnd = null;
		portrait = null;
	}

	void OnScriptEnd(string id)
	{
		UITutorialPoint point = NGUITools.FindInParents<UITutorialPoint>(gameObject);
		if (point != null && point.CurrentStep == this)
			point.MoveNextStep();
	}
}
