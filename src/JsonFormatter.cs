using System.Text;

/// <summary>
/// Lays out JSON text for reading: one member or element a line, indented with a tab per level,
/// and a space after each colon. Only whitespace outside strings changes, so the result parses to
/// the same data.
/// </summary>
public static class JsonFormatter
{
	public static string PrettyPrint(string json)
	{
		StringBuilder sb = new StringBuilder();
		int depth = 0;
		bool inString = false;
		bool escaped = false;

		for (int i = 0; i < json.Length; ++i)
		{
			char c = json[i];

			if (inString)
			{
				sb.Append(c);
				if (escaped)
					escaped = false;
				else if (c == '\\')
					escaped = true;
				else if (c == '"')
					inString = false;
				continue;
			}

			switch (c)
			{
			case '"':
				inString = true;
				sb.Append(c);
				break;
			case '{':
			case '[':
				sb.Append(c);
				// An empty object or array stays on one line.
				int next = NextNonSpace(json, i + 1);
				if (next < json.Length && (json[next] == '}' || json[next] == ']'))
				{
					sb.Append(json[next]);
					i = next;
				}
				else
				{
					++depth;
					NewLine(sb, depth);
				}
				break;
			case '}':
			case ']':
				--depth;
				NewLine(sb, depth);
				sb.Append(c);
				break;
			case ',':
				sb.Append(c);
				NewLine(sb, depth);
				break;
			case ':':
				sb.Append(": ");
				break;
			case ' ':
			case '\t':
			case '\r':
			case '\n':
				break;
			default:
				sb.Append(c);
				break;
			}
		}
		return sb.ToString();
	}

	static int NextNonSpace(string json, int index)
	{
		while (index < json.Length && char.IsWhiteSpace(json[index]))
			++index;
		return index;
	}

	static void NewLine(StringBuilder sb, int depth)
	{
		sb.Append('\n');
		sb.Append('\t', depth);
	}
}
