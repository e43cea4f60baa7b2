/// <summary>
/// Special shop kinds, from Normal at 0 to Event at 6.
/// </summary>
public enum ESpecialShopType
{
    Normal = 0,
    Arena,
    Treasure,
    Guerrilla,
    HeroTournament,
    Guild,
    Event,
}
