/// <summary>
/// Stat growth curve shape; None (0) means no curve.
/// </summary>
public enum EUpgradeStatGraph
{
	None		=	0,				/// 없음
	Normal				,				/// 기본
	EarlyPeak			,				/// 초반
	MiddlePeak			,				/// 중반
	LatePeak			,				/// 말반
}
