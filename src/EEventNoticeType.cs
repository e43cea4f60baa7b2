/// <summary>
/// Whether a notice carries plain text (0) or a URL (1).
/// </summary>
public enum EEventNoticeType
{
	Text = 0,
	Url = 1,
}
