/// <summary>
/// Order follows the cost factors in the member comments: Good 0.65, Great 0.35, perfect 0.25, so a
/// 1000 cost becomes 650, 350 or 250.
/// </summary>
public enum EEnchantSuccessType
{
	/// <summary>
	/// Cost * 0.65
	/// </summary>
	Good,
	/// <summary>
	/// Cost * 0.35
	/// </summary>
	Great,
	/// <summary>
	/// Cost * 0.25
	/// </summary>
	perfect,
}
