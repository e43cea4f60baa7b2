using UnityEngine;
using System.Collections;

/// <summary>
/// One tutorial point: its direct children with a UITutorialStep are its steps, shown one at a
/// time in order. A step ends when its code arrives through "OnMoveNextStepDelay", or when
/// MoveNextStep is sent (a pressed UITutorialObject or a finished script). After the last step the
/// point is complete and asks UITutorial to save it.
/// </summary>
public class UITutorialPoint : MonoBehaviour
{
	private UITutorialStep[] steps;
	private int stepIndex = -1;
	private bool complete = false;

	/// <summary>
	/// Index of the step shown, -1 before StartStep, and the step count once complete.
	/// </summary>
	public int currentStepIndex
	{
		get { return stepIndex; }
	}

	public bool isComplete
	{
		get { return complete; }
	}

	public UITutorialStep CurrentStep
	{
		get
		{
			if (steps == null || stepIndex < 0 || stepIndex >= steps.Length)
				return null;
			return steps[stepIndex];
		}
	}

	void OnEnable()
	{
		Messenger<float, string>.AddListener("OnMoveNextStepDelay", OnMoveNextStepDelay);
	}

	void OnDisable()
	{
		Messenger<float, string>.RemoveListener("OnMoveNextStepDelay", OnMoveNextStepDelay);
	}

	/// <summary>
	/// Hides every step and shows step index; earlier steps count as done.
	/// </summary>
	public void StartStep(int index)
	{
		CollectSteps();
		foreach (UITutorialStep step in steps)
		{
			step.gameObject.SetActive(false);
		}
		complete = false;
		ShowStep(index);
	}

	public void MoveNextStep()
	{
		if (complete || steps == null)
			return;
		ShowStep(stepIndex + 1);
	}

	void ShowStep(int index)
	{
		if (CurrentStep != null)
			CurrentStep.gameObject.SetActive(false);

		stepIndex = index;
		if (stepIndex >= steps.Length)
		{
			stepIndex = steps.Length;
			complete = true;
			UITutorial tutorial = NGUITools.FindInParents<UITutorial>(gameObject);
			if (tutorial != null)
				tutorial.SavePoint();
			return;
		}
		steps[stepIndex].gameObject.SetActive(true);
	}

	void CollectSteps()
	{
		System.Collections.Generic.List<UITutorialStep> list = new System.Collections.Generic.List<UITutorialStep>();
		for (int i = 0; i < transform.childCount; i++)
		{
			UITutorialStep step = transform.GetChild(i).GetComponent<UITutorialStep>();
			if (step != null)
				list.Add(step);
		}
		steps = list.ToArray();
	}

	/// <summary>
	/// Only the step waiting for this code moves on; codes for other steps are ignored.
	/// </summary>
	void OnMoveNextStepDelay(float delay, string code)
	{
		UITutorialStep step = CurrentStep;
		if (step == null || step.code != code)
			return;
		StartCoroutine(MoveNextStepAfter(delay, stepIndex));
	}

	IEnumerator MoveNextStepAfter(float delay, int index)
	{
		// Real time, since scripts shown during the tutorial stop the game clock.
		if (delay > 0f)
			yield return StartCoroutine(TimeHelper.WaitForRealSeconds(delay));
		// The step may have moved on by other means while waiting.
		if (stepIndex == index)
			MoveNextStep();
	}
}
