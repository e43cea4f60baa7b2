/// <summary>
/// Four directions listed counterclockwise from North; MaxDirection equals 4, their count.
/// </summary>
public enum EDirection
{
	North,
	West,
	South,
	East,
	MaxDirection,
}
