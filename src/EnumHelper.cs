/*
 * Converts strings to enum values, falling back to a named replacement when the string is not a
 * defined member, and maps each of the four compass directions to its opposite.
 */
using System;

public class EnumHelper
{
	// https://msdn.microsoft.com/en-us/library/essfb559%28v=vs.110%29.aspx
	// Enum.Parse About Default Values
	// Enum.IsDefined About Existence
	public static object EnumValue(Type enumType, string val, string NotDefinedReplacement) {
		if (Enum.IsDefined(enumType, val)){
			return Enum.Parse(enumType, val);
		} else {
			return Enum.Parse(enumType, NotDefinedReplacement);
		}
	}
	
	public static EDirection GetReverseDirectrion(EDirection dir)
	{
		switch(dir)
		{
		case EDirection.North:	return EDirection.South;
		case EDirection.West:	return EDirection.East;
		case EDirection.South:	return EDirection.North;
		case EDirection.East:	return EDirection.West;			
		}
		
		// Any other value, MaxDirection included, falls through to MaxDirection.
		return EDirection.MaxDirection;
	}
}
