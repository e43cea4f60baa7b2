/*
 * Validates guild text. Name applies a character-set check for ko or en builds, then passes only
 * if the nickname filter rejects nothing. Intro passes only if the chat filter leaves the text
 * unchanged.
 */
using UnityEngine;

namespace GuildDef
{
	class Filter
	{
		public static bool Name(string inputString)
		{
			if(Root.Instance.buildSettings.languageType == BuildSettings.LanguageType.ko)
			{
				if(GameHelper.isAlphaNumericHangul(inputString) == false)
					return false;
			}
			else if(Root.Instance.buildSettings.languageType == BuildSettings.LanguageType.en)
			{
				if(GameHelper.isAlphaNumeric(inputString) == false)
					return false;
			}
			
			return !Root.Instance.FilterNick(inputString);
		}

		public static bool Intro(string inputString)
		{
			string filtered = string.Empty;
			// The filter gets a copy, so the result can be compared against the untouched input.
			filtered = string.Copy(inputString);
			return (inputString == Root.Instance.FilterChat(filtered));
		}
	}
}
