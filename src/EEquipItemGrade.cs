/// <summary>
/// Equipment grades fixed at 1 through 5, with None at 0.
/// </summary>
public enum EEquipItemGrade
{
	None = 0,
	Normal = 1,               
	Magic = 2,              
	Rare = 3,              
	Hero = 4,              
	Legend = 5,             
}
