using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Settings fixed when the game is built: store, server, language, bundle use and version. They
/// ship as a plain text resource named BuildSettings, one "name = value" line per field; lines
/// starting with '#' and unknown names are skipped, and a missing line keeps the default below.
/// </summary>
public class BuildSettings
{
	public enum StoreType
	{
		GooglePlay,
		TStore,
		OneStore,
		AmazonStore,
		Apple,
	}

	/// <summary>
	/// Ordered from the development servers to the live one; code compares the numbers (above 1
	/// filters test rows from the data, above 2 is live only).
	/// </summary>
	public enum ServerType
	{
		Dev,
		Dev2,
		Staging,
		Production,
	}

	/// <summary>
	/// The order follows the language columns of the localization data (KOR, ENG, TWN, CHN1, ESP,
	/// FG, FR, DE, IT, TH, JPN, IN). SettingPrefs saves the number, so the order must stay.
	/// </summary>
	public enum LanguageType
	{
		ko,
		en,
		zh_TW,
		zh_CN,
		es,
		pt,
		fr,
		de,
		it,
		th,
		ja,
		id,
	}

	/// <summary>
	/// Local reads the game data shipped in the build; Server downloads it in the intro.
	/// </summary>
	public enum GameDataDownloadType
	{
		Server,
		Local,
	}

	public const string RESOURCE_NAME = "BuildSettings";

	public StoreType storeType = StoreType.GooglePlay;
	public ServerType serverType = ServerType.Dev;
	public LanguageType languageType = LanguageType.ko;
	public GameDataDownloadType gameDataFrom = GameDataDownloadType.Server;
	public bool useAssetBundle = false;
	public bool encrypt = false;
	public bool isTalrorix = false;
	public string bundleVersion = string.Empty;
	public string buildUser = string.Empty;
	public string buildDate = string.Empty;

	/// <summary>
	/// Address of the server config the intro downloads first; its server list then names the game
	/// server.
	/// </summary>
	public string serverUrl = string.Empty;

	public static BuildSettings Load()
	{
		TextAsset asset = Resources.Load(RESOURCE_NAME) as TextAsset;
		if (asset == null)
		{
			Debug.LogError(string.Format("File({0}) does not exist", RESOURCE_NAME));
			return new BuildSettings();
		}

		return Parse(asset.text);
	}

	/// <summary>
	/// A value that does not parse for its field throws, naming the line.
	/// </summary>
	public static BuildSettings Parse(string text)
	{
		BuildSettings settings = new BuildSettings();
		StringReader reader = new StringReader(text);
		string line;
		int lineNumber = 0;
		while ((line = reader.ReadLine()) != null)
		{
			++lineNumber;
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			int split = line.IndexOf('=');
			if (split < 0)
			{
				throw new FormatException(string.Format("{0} line {1}: no '=' in \"{2}\"", RESOURCE_NAME, lineNumber, line));
			}

			string name = line.Substring(0, split).Trim();
			string value = line.Substring(split + 1).Trim();
			try
			{
				settings.Set(name, value);
			}
			catch (Exception e)
			{
				throw new FormatException(string.Format("{0} line {1}: bad value for {2}: {3}", RESOURCE_NAME, lineNumber, name, value), e);
			}
		}

		return settings;
	}

	private void Set(string name, string value)
	{
		switch (name)
		{
			case "storeType": storeType = (StoreType)Enum.Parse(typeof(StoreType), value, true); break;
			case "serverType": serverType = (ServerType)Enum.Parse(typeof(ServerType), value, true); break;
			case "languageType": languageType = (LanguageType)Enum.Parse(typeof(LanguageType), value, true); break;
			case "gameDataFrom": gameDataFrom = (GameDataDownloadType)Enum.Parse(typeof(GameDataDownloadType), value, true); break;
			case "useAssetBundle": useAssetBundle = bool.Parse(value); break;
			case "encrypt": encrypt = bool.Parse(value); break;
			case "isTalrorix": isTalrorix = bool.Parse(value); break;
			case "bundleVersion": bundleVersion = value; break;
			case "buildUser": buildUser = value; break;
			case "buildDate": buildDate = value; break;
			case "serverUrl": serverUrl = value; break;
		}
	}
}
