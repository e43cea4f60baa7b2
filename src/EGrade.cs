/// <summary>
/// Grades from D up to U, numbered 1 to 8; MAX equals 9.
/// </summary>
public enum EGrade
{
	None = 0,
	D,
	C,
	B,
	A,
	S,
	SS,
	SSS,
	U,
    MAX
}
