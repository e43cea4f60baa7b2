// Stand-in for the MiniJSON kit's decoder and encoder (not available here).
using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// JSON text to and from Hashtable (objects), ArrayList (arrays), string, long (whole numbers),
/// double (other numbers), bool and null.
/// </summary>
public class MiniJSON
{
	/// <summary>
	/// Returns null when the text is not valid JSON.
	/// </summary>
	public static object jsonDecode(string json)
	{
		if (json == null)
		{
			return null;
		}
		int index = 0;
		bool success = true;
		object value = ParseValue(json, ref index, ref success);
		SkipWhite(json, ref index);
		if (!success || index != json.Length)
		{
			return null;
		}
		return value;
	}

	/// <summary>
	/// Returns null when the value holds something JSON cannot carry.
	/// </summary>
	public static string jsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		return WriteValue(json, builder) ? builder.ToString() : null;
	}

	static void SkipWhite(string json, ref int index)
	{
		while (index < json.Length && char.IsWhiteSpace(json[index]))
		{
			index++;
		}
	}

	static object ParseValue(string json, ref int index, ref bool success)
	{
		SkipWhite(json, ref index);
		if (index >= json.Length)
		{
			success = false;
			return null;
		}
		char c = json[index];
		if (c == '{')
		{
			return ParseObject(json, ref index, ref success);
		}
		if (c == '[')
		{
			return ParseArray(json, ref index, ref success);
		}
		if (c == '"')
		{
			return ParseString(json, ref index, ref success);
		}
		if (c == '-' || char.IsDigit(c))
		{
			return ParseNumber(json, ref index, ref success);
		}
		if (string.CompareOrdinal(json, index, "true", 0, 4) == 0)
		{
			index += 4;
			return true;
		}
		if (string.CompareOrdinal(json, index, "false", 0, 5) == 0)
		{
			index += 5;
			return false;
		}
		if (string.CompareOrdinal(json, index, "null", 0, 4) == 0)
		{
			index += 4;
			return null;
		}
		success = false;
		return null;
	}

	static Hashtable ParseObject(string json, ref int index, ref bool success)
	{
		Hashtable table = new Hashtable();
		index++;
		SkipWhite(json, ref index);
		if (index < json.Length && json[index] == '}')
		{
			index++;
			return table;
		}
		while (success)
		{
			SkipWhite(json, ref index);
			if (index >= json.Length || json[index] != '"')
			{
				success = false;
				break;
			}
			string key = ParseString(json, ref index, ref success);
			SkipWhite(json, ref index);
			if (!success || index >= json.Length || json[index] != ':')
			{
				success = false;
				break;
			}
			index++;
			table[key] = ParseValue(json, ref index, ref success);
			SkipWhite(json, ref index);
			if (index < json.Length && json[index] == ',')
			{
				index++;
			}
			else if (index < json.Length && json[index] == '}')
			{
				index++;
				return table;
			}
			else
			{
				success = false;
			}
		}
		return null;
	}

	static ArrayList ParseArray(string json, ref int index, ref bool success)
	{
		ArrayList list = new ArrayList();
		index++;
		SkipWhite(json, ref index);
		if (index < json.Length && json[index] == ']')
		{
			index++;
			return list;
		}
		while (success)
		{
			list.Add(ParseValue(json, ref index, ref success));
			SkipWhite(json, ref index);
			if (index < json.Length && json[index] == ',')
			{
				index++;
			}
			else if (index < json.Length && json[index] == ']')
			{
				index++;
				return list;
			}
			else
			{
				success = false;
			}
		}
		return null;
	}

	static string ParseString(string json, ref int index, ref bool success)
	{
		StringBuilder builder = new StringBuilder();
		index++;
		while (index < json.Length)
		{
			char c = json[index++];
			if (c == '"')
			{
				return builder.ToString();
			}
			if (c != '\\')
			{
				builder.Append(c);
				continue;
			}
			if (index >= json.Length)
			{
				break;
			}
			c = json[index++];
			switch (c)
			{
				case 'b': builder.Append('\b'); break;
				case 'f': builder.Append('\f'); break;
				case 'n': builder.Append('\n'); break;
				case 'r': builder.Append('\r'); break;
				case 't': builder.Append('\t'); break;
				case 'u':
					int code;
					if (index + 4 > json.Length || !int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
					{
						success = false;
						return null;
					}
					builder.Append((char)code);
					index += 4;
					break;
				default: builder.Append(c); break;
			}
		}
		success = false;
		return null;
	}

	static object ParseNumber(string json, ref int index, ref bool success)
	{
		int start = index;
		bool whole = true;
		while (index < json.Length && "0123456789+-.eE".IndexOf(json[index]) != -1)
		{
			if (".eE".IndexOf(json[index]) != -1)
			{
				whole = false;
			}
			index++;
		}
		string text = json.Substring(start, index - start);
		long number;
		if (whole && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
		{
			return number;
		}
		double real;
		if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
		{
			return real;
		}
		success = false;
		return null;
	}

	static bool WriteValue(object value, StringBuilder builder)
	{
		if (value == null)
		{
			builder.Append("null");
		}
		else if (value is string || value is char)
		{
			WriteString(value.ToString(), builder);
		}
		else if (value is bool)
		{
			builder.Append((bool)value ? "true" : "false");
		}
		else if (value is IDictionary)
		{
			IDictionary table = (IDictionary)value;
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in table)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;
				WriteString(entry.Key.ToString(), builder);
				builder.Append(':');
				if (!WriteValue(entry.Value, builder))
				{
					return false;
				}
			}
			builder.Append('}');
		}
		else if (value is IList)
		{
			builder.Append('[');
			bool first = true;
			foreach (object item in (IList)value)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;
				if (!WriteValue(item, builder))
				{
					return false;
				}
			}
			builder.Append(']');
		}
		else if (value is float)
		{
			builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is double)
		{
			builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is IConvertible && !(value is Enum) && Type.GetTypeCode(value.GetType()) != TypeCode.Object && Type.GetTypeCode(value.GetType()) != TypeCode.DateTime)
		{
			builder.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
		}
		else
		{
			return false;
		}
		return true;
	}

	static void WriteString(string text, StringBuilder builder)
	{
		builder.Append('"');
		foreach (char c in text)
		{
			switch (c)
			{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if (c < ' ')
					{
						builder.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						builder.Append(c);
					}
					break;
			}
		}
		builder.Append('"');
	}
}
