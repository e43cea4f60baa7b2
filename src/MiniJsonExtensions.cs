using System.Collections;

/// <summary>
/// Hashtable and ArrayList to JSON text and back, through MiniJSON.
/// </summary>
public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return MiniJSON.jsonEncode(obj);
	}

	public static string toJson(this ArrayList obj)
	{
		return MiniJSON.jsonEncode(obj);
	}

	/// <summary>
	/// Null when the text is not a JSON object.
	/// </summary>
	public static Hashtable hashtableFromJson(this string json)
	{
		return MiniJSON.jsonDecode(json) as Hashtable;
	}

	/// <summary>
	/// Null when the text is not a JSON array.
	/// </summary>
	public static ArrayList arrayListFromJson(this string json)
	{
		return MiniJSON.jsonDecode(json) as ArrayList;
	}
}
