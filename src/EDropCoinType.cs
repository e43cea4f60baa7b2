/// <summary>
/// Coin tiers for drops, with None at 0 and Gold at 3.
/// </summary>
public enum EDropCoinType
{
	None,
	Bronze,
	Silver,
	Gold
}
