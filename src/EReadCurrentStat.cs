/// <summary>
/// Selects which live stat to read, adding current Hp, HpRate and SpendHp beyond the base set;
/// members count from RCS_None at 0, so reordering renumbers them.
/// </summary>
public enum EReadCurrentStat
{
    RCS_None = 0,
    RCS_MinDamage,
    RCS_MaxDamage,
    RCS_AverDamage,
    RCS_RandomDamage,
    RCS_MaxHp,
    RCS_CHitChance,     // 강타 확률
    RCS_CHitDamage,
    RCS_Defence,
    RCS_DodgeValue,
    RCS_BlockChance,
    RCS_HitValue,
    RCS_AtkCount,
    RCS_AtkCooltime,
    RCS_AtkSpeed,
    RCS_MoveSpeed,
    RCS_Hp,
    RCS_HpRate,
    RCS_SpendHp,
    RCS_LastDamage,     // 바로 직전 Max값
    RCS_StrongChance,
    RCS_BlockDefenceRate,
    RCS_DamageReduceRate,
    RCS_ComboAtkChance,
    RCS_StunAtkChance,
    RCS_PlusHealRate,
}
