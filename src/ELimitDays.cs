/// <summary>
/// Allowed weekday; Unlimit is 0, then Mondays 1 through Sundays 7.
/// </summary>
public enum ELimitDays
{
    Unlimit = 0,
    Mondays,
    Tuesdays,
    Wednesdays,
    Thursdays,
    Fridays,
    Saturdays,
    Sundays
}
