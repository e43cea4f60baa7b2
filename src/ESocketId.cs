/// <summary>
/// Attachment point indices: body heights, weapons, assault slots 6–9 and raid slots 10–18 in three
/// rows of three; Max is 19.
/// </summary>
public enum ESocketId
{
    Low         = 0, 
    Mid         = 1,
    High        = 2,
    Attack      = 3,
    WeaponL     = 4,
    WeaponR     = 5,
    Assault1    = 6,
    Assault2    = 7,
    Assault3    = 8,
    Assault4    = 9,
    RaidHigh1   = 10,
    RaidHigh2   = 11,
    RaidHigh3   = 12,
    RaidMid1    = 13,   
    RaidMid2    = 14,
    RaidMid3    = 15,
    RaidLow1    = 16,
    RaidLow2    = 17,
    RaidLow3    = 18,
    Max
}
