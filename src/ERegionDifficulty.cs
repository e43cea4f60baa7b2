/// <summary>
/// Region difficulty levels from Easy at 0 up to VeryHard at 3.
/// </summary>
public enum ERegionDifficulty
{
    Easy = 0,
    Normal,
    Hard,
    VeryHard
}
