// Stand-in for the native dialog plugin's pop-up (not available here).
using UnionAssets.FLE;
using UnityEngine;

/// <summary>
/// A native pop-up waiting for the player: it is logged when shown, and Tap (the player's touch on
/// a button) closes it, dispatching "complete" with the button's index (0 the first button).
/// </summary>
public abstract class MobileNativePopup : EventDispatcher
{
	/// <summary>
	/// The pop-up on screen, or null.
	/// </summary>
	public static MobileNativePopup Showing { get; private set; }

	public string title { get; private set; }
	public string message { get; private set; }
	public string[] buttons { get; private set; }

	protected MobileNativePopup(string title, string message, params string[] buttons)
	{
		this.title = title;
		this.message = message;
		this.buttons = buttons;
		Showing = this;
		Debug.Log("Native pop-up: " + title + ": " + message + " [" + string.Join("] [", buttons) + "]");
	}

	public void Tap(int buttonIndex)
	{
		if (Showing == this)
		{
			Showing = null;
		}
		dispatch("complete", buttonIndex);
	}
}

public class MobileNativeMessage : MobileNativePopup
{
	public MobileNativeMessage(string title, string message, string ok) : base(title, message, ok)
	{
	}
}

public class MobileNativeDialog : MobileNativePopup
{
	public MobileNativeDialog(string title, string message, string yes, string no) : base(title, message, yes, no)
	{
	}
}
