// 패키지샵 조건 표시 비교 부호 타입
public enum EPackageShopConditionSignType
{
	/// <summary>
	/// Comparison of a held value against a condition value; None means no check.
	/// </summary>
	None = 0,

	Equal,		// 내가 보유한 데이터 값이 비교 값과 일치한다( '=' )
	Less,		// 내가 보유한 데이터 값이 비교 값보다 작다( '<' )
	Greater,	// 내가 보유한 데이터 값이 비교 값보다 크다( '>' )
}
