/// <summary>
/// Base stat; None (0) means no stat.
/// </summary>
public enum EStat 
{	
	None				= 0,
	Str					= 1,	/// 힘		
	Sta					= 2,	/// 건강		
	Dex					= 3,	/// 재능		 
	Agi					= 4,	/// 민첩		
}
