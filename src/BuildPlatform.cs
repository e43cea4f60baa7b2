/// <summary>
/// Target platforms, each pinned to an explicit integer code from zero to four.
/// </summary>
public enum BuildPlatform
{
	WebPlayer = 0,
	Standalones = 1,
	IOS = 2,
	Android = 3,
	WP8 = 4,
}
