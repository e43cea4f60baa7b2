/// <summary>
/// Treasure box tiers Bronze 1, Silver 2, Gold 3; None 0.
/// </summary>
public enum ETreasureBoxType
{
    None    = 0,
    Bronze  = 1,
    Silver  = 2,
    Gold    = 3
}
