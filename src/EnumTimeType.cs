// 시간 단위 타입
/// <summary>
/// 시간 단위 타입
/// </summary>
public enum EnumTimeType
{
	/// <summary>
	/// Time unit from seconds to days.
	/// </summary>
	Seconds = 0,            // 초
	Minutes,                // 분
	Hours,                  // 시간
	Days,                   // 일
}
