using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Key to text for the current language. The text ships as a resource Localization/ plus the
/// language name (Localization/Kor), one "KEY = text" line per entry; "\n" in a text is a line
/// break, and lines starting with '#' or "//" are skipped. A key with no entry comes back as the
/// key itself.
/// </summary>
public class Localization
{
	public const string RESOURCE_FOLDER = "Localization/";

	private static Localization mInstance;

	private string mLanguage = string.Empty;
	private Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new Localization();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Setting a language loads its shipped text and replaces every entry. A language with no text
	/// leaves the table empty, so every key then shows as itself.
	/// </summary>
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			mLanguage = value;
			mDictionary.Clear();

			TextAsset asset = Resources.Load(RESOURCE_FOLDER + value) as TextAsset;
			if (asset == null)
			{
				Debug.LogError(string.Format("Localization text ({0}{1}) does not exist", RESOURCE_FOLDER, value));
				return;
			}
			Load(asset.text);
		}
	}

	/// <summary>
	/// Adds the entries of text, a later line replacing an earlier entry with the same key.
	/// </summary>
	public void Load(string text)
	{
		StringReader reader = new StringReader(text);
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			string trimmed = line.Trim();
			if (trimmed.Length == 0 || trimmed.StartsWith("#") || trimmed.StartsWith("//"))
			{
				continue;
			}

			int split = trimmed.IndexOf('=');
			if (split <= 0)
			{
				continue;
			}

			string key = trimmed.Substring(0, split).Trim();
			string value = trimmed.Substring(split + 1).Trim().Replace("\\n", "\n");
			mDictionary[key] = value;
		}
	}

	public string Get(string key)
	{
		string text;
		if (key != null && mDictionary.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	public static string Localize(string key)
	{
		return instance.Get(key);
	}

	/// <summary>
	/// Fetches the newest text of the current language from the game data patch address
	/// (Localization/ plus the language name plus .txt) and lays it over the shipped text. On
	/// failure the shipped text stays.
	/// </summary>
	public IEnumerator DownloadCurrrentLocalTextFile()
	{
		string url = NetworkManager.Instance.ServerProperty.PatchGameDataUrl + "/" + RESOURCE_FOLDER + mLanguage + ".txt";
		WWW www = new WWW(url);
		yield return www;

		if (www.error == null)
		{
			Load(www.text);
		}
		else
		{
			Debug.Log("Localization download failed (" + url + "): " + www.error);
		}
	}
}
