/// <summary>
/// 매월정액을 위한 information
/// </summary>
public class MonthlyInfo
{
	/// <summary>
	/// 매월정액의 id
	/// </summary>
    public uint id;
	/// <summary>
	/// 만료시간. (유효시간)
	/// </summary>
    public string expiredTime;
	/// <summary>
	/// (매월정액 상품의 보상)만료시간
	/// </summary>
    public string rewardExpiredTime;
}
