// Stand-in for the UniPasteBoard clipboard plugin (not available here).

/// <summary>
/// The device clipboard, kept in this process.
/// </summary>
public static class UniPasteBoard
{
	private static string clipBoard = string.Empty;

	public static void SetClipBoardString(string text)
	{
		clipBoard = text ?? string.Empty;
	}
}
