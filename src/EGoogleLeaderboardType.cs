/// <summary>
/// Leaderboard choices; None is 0 and the others count up from 1.
/// </summary>
public enum EGoogleLeaderboardType
{
    None = 0,
    UserEXP,
    Arena,
    Gold,
}
