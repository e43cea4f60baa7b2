/// <summary>
/// Guild skill slots 0 to 4; Max equals 5, their count.
/// </summary>
public enum EGuildSkill
{
    AddMember = 0,
    AddGold,
    AddCharacterExp,
    AddSilver,
    AttendanceReward,
    Max
}
