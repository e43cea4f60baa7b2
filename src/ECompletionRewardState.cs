/// <summary>
/// CompletionInfo.rewardState as the server sends it: 0 while the target count is not reached,
/// 1 once CompletionInfo.updateCompletion finds it reached, when the entry is completed at once.
/// </summary>
public enum ECompletionRewardState
{
	불가 = 0,			// 달성 전
	즉시실행 = 1,		// 달성, 바로 완료 처리
}
