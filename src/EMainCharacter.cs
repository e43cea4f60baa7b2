/// <summary>
/// Main characters indexed 0 to 4; Max equals 5, their count.
/// </summary>
public enum EMainCharacter
{
    Bathory,
    Rachel,
    Rera,
    Xiakhan,
    Baraka,
    Max
}
