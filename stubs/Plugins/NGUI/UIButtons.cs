// Stand-in for NGUI's UIButtonMessage, UIButtonTween, UIButtonActivate and UIForwardEvents (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// On its trigger, sends functionName to target (this object when none) with this object.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName = "";
	public Trigger trigger = Trigger.OnClick;
	public bool doNotAutoRegister = false;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	// NGUI sends it for a second click on the same object soon after the first.
	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// On its trigger, plays the tweens on this object (with includeChildren also below it),
/// activating it first, and passes its eventReceiver and callWhenFinished to them.
/// </summary>
public class UIButtonTween : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnRelease,
	}

	public bool includeChildren = false;
	public Trigger trigger = Trigger.OnClick;
	public GameObject eventReceiver;
	public string callWhenFinished = "";
	public bool doNotAutoRegister = false;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Play(true);
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Play(true);
	}

	public void Play(bool forward)
	{
		GameObject go = gameObject;
		if (!go.activeSelf) go.SetActive(true);

		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		for (int i = 0; i < tweens.Length; ++i)
		{
			UITweener tw = tweens[i];
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				tw.eventReceiver = eventReceiver;
				tw.callWhenFinished = callWhenFinished;
			}
			tw.Play(forward);
		}
	}
}

/// <summary>
/// On click, sets target active or inactive (state).
/// </summary>
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick()
	{
		if (target != null) target.SetActive(state);
	}
}

/// <summary>
/// Passes clicks and drags on to target, wrapped with the sender.
/// </summary>
public class UIForwardEvents : MonoBehaviour
{
	public class ForwardMessage
	{
		public GameObject sender;
		public object action;
	}

	public GameObject target;

	void OnClick()
	{
		Forward("OnClick", null);
	}

	void OnDrag(Vector2 delta)
	{
		Forward("OnDrag", delta);
	}

	void Forward(string function, object action)
	{
		if (target == null) return;
		ForwardMessage msg = new ForwardMessage();
		msg.sender = gameObject;
		msg.action = action;
		target.SendMessage(function, msg, SendMessageOptions.DontRequireReceiver);
	}
}
