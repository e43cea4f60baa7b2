/// <summary>
/// How an equipment stat is applied, added or multiplied; None is 0.
/// </summary>
public enum EEquipStatApplyType
{
	None = 0,
	EAT_Add,
	EAT_Multiply,
}
