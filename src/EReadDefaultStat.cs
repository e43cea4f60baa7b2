/// <summary>
/// Selects a base stat to read; names and numbers match EReadCurrentStat through MoveSpeed (15),
/// then diverge.
/// </summary>
public enum EReadDefaultStat
{
    RDS_None = 0,
    RDS_MinDamage,
    RDS_MaxDamage,
    RDS_AverDamage,
    RDS_RandomDamage,
    RDS_MaxHp,
    RDS_CHitChance,     // 강타 확률
    RDS_CHitDamage,
    RDS_Defence,
    RDS_DodgeValue,
    RDS_BlockChance,
    RDS_HitValue,
    RDS_AtkCount,
    RDS_AtkCooltime,
    RDS_AtkSpeed,
    RDS_MoveSpeed,
    RDS_LastDamage,     // 바로 직전 Max값    
    RDS_BlockDefenceRate,
}
