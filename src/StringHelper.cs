using UnityEngine;

public class StringHelper
{
	/// <summary>
	/// The text with its first character upper case ("shop" gives "Shop").
	/// </summary>
	public static string UpperStartString(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		return char.ToUpper(text[0]) + text.Substring(1);
	}

	/// <summary>
	/// The local position just past a left-aligned label's printed text, space units apart: to its
	/// right, or to its left when toLeft is set.
	/// </summary>
	public static Vector3 GetNextPosition(UILabel label, int space, bool toLeft)
	{
		Transform t = label.transform;
		float width = label.relativeSize.x * t.localScale.x + space;
		Vector3 position = t.localPosition;
		position.x += toLeft ? -width : width;
		return position;
	}
}
