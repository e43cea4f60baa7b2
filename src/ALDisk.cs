/*
 * Reports total disk space; here it only returns a fixed non-iOS message.
 */
using AssertNull = ILib.ILDebug;

public class ALDisk
{
	public static string GetTotalDiskSpace()
	{
			return "ALDisk::GetTotalDiskSpace() Platform is not IOS";
	}
}
