using UnityEngine;

/// <summary>
/// Sends functionName to target when this object is enabled (isEnableMessage) or disabled
/// (otherwise), passing this object along. UIManager fills an empty name with OnEnableUI or
/// OnDisableUI.
/// </summary>
public class UIButtonActivateMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName = string.Empty;
	public bool includeChildren = false;
	public bool isEnableMessage = false;
	public bool doNotAutoRegister = false;

	void OnEnable()
	{
		if (isEnableMessage)
			Send();
	}

	void OnDisable()
	{
		if (!isEnableMessage)
			Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
			return;

		// Without a target the message goes to this object.
		GameObject receiver = target != null ? target : gameObject;

		if (includeChildren)
		{
			foreach (Transform t in receiver.GetComponentsInChildren<Transform>())
			{
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
