/// <summary>
/// Three weapon stats indexed 0 to 2; MAX_WEAPON_STAT equals 3, their count.
/// </summary>
public enum EWeaponStat
{
	Sharpness		= 0,
	Handling		= 1,
	Toughness		= 2,
	MAX_WEAPON_STAT	= 3,
}
