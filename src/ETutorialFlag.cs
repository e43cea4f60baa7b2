/// <summary>
/// Tutorial completion ids (CompletionInfo.IsTutorial: 1100000 to 1109999). The multi-play
/// tutorial closes the tutorial, so it is the last id of the range.
/// </summary>
public enum ETutorialFlag : uint
{
	멀티튜토리얼완료 = 1109999,
}
