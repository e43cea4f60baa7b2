namespace ILib
{
	/// <summary>
	/// Debug checks of the ILib helpers; ALDisk names it as AssertNull.
	/// </summary>
	public class ILDebug
	{
	}
}
