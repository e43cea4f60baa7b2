/// <summary>
/// Results a native dialog can report, including rate and remind choices.
/// </summary>
public enum MNDialogResult
{
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED,
	CLOSED
}
