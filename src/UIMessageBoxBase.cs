/// <summary>
/// Message box button answers, as the callbacks receive them in buttonIndex.
/// </summary>
public class UIMessageBoxBase
{
	public enum Answer
	{
		No = 0,
		Yes = 1,
	}
}
