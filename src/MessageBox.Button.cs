/// <summary>
/// Button indexes the MessageBox callback receives: 0 is the single button or the first of two,
/// Right the second of two.
/// </summary>
public partial class MessageBox
{
	public enum Button
	{
		Right = 1,
	}
}
