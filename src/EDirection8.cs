/// <summary>
/// Eight-way facing, counter-clockwise from North in 45-degree steps, so value 2 (West) matches
/// EDirection.West only in meaning, not number.
/// </summary>
public enum EDirection8
{
	/// <summary>
	/// 빽빽
	/// </summary>
	North,
	/// <summary>
	/// 빽가향
	/// </summary>
	NorthWest,
	/// <summary>
	/// 가로
	/// </summary>
	West,
	/// <summary>
	/// 가로앞
	/// </summary>
	WestSouth,
	/// <summary>
	/// 앞
	/// </summary>
	South,
	/// <summary>
	/// 앞얼굴
	/// </summary>
	SouthEast,
	/// <summary>
	/// 얼굴
	/// </summary>
	East,
	/// <summary>
	/// 얼굴빽
	/// </summary>
	EastNorth,
	/// <summary>
	/// Count of real directions (8); keep it last so loops stop here.
	/// </summary>
	MaxDirection,
}
