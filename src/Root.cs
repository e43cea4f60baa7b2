using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's one persistent hub: build settings, the signed-in user, the registered screens, the
/// text filters and the package purchase limits. It lives on an object of the first scene; Awake
/// keeps the first instance across scene loads and destroys later copies, so Instance is null
/// only before that scene has loaded.
/// </summary>
public class Root : MonoBehaviour
{
	/// <summary>
	/// Bits of the option flag broadcast with OnRefreshOption (-1 means every option).
	/// </summary>
	[Flags]
	public enum OptionFlag
	{
		gameAlarm = 1 << 4,
	}

	protected static Root instance = null;
	public static Root Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// True while the lobby shows another user's lobby; VisitUserKey is that user's key.
	/// </summary>
	public static bool IsVisitUser = false;
	public static uint VisitUserKey = 0;

	/// <summary>
	/// Both stay true until the first lobby entry clears them; a return to the intro sets
	/// IsFirstEnterToLobby again, but the SDK setup behind IsFirstEnterToExos runs only once.
	/// </summary>
	public static bool IsFirstEnterToLobby = true;
	public static bool IsFirstEnterToExos = true;

	public BuildSettings buildSettings = new BuildSettings();
	public UserInfo UserInfo { get; set; }

	public UICommon CommonUIManager { get; private set; }
	public UITutorial tutorialUIManager { get; private set; }

	/// <summary>
	/// Hides the device's navigation bar again after an SDK screen; null where there is none.
	/// </summary>
	public DisableSystemUI disableSystemUI = null;

	public string ChannelUserID { get; set; }
	public string FenvirioUserID { get; set; } = string.Empty;
	public int FenvirioUserNo { get; set; }
	public int ServerID { get; set; }
	public int BranchCode { get; set; }

	/// <summary>
	/// Set while a new account's createUser call is on its way; the login callback clears it.
	/// </summary>
	public bool isCreateUser = false;

	/// <summary>
	/// Opens every content regardless of level or cleared dungeon (a test switch set on the
	/// object).
	/// </summary>
	public bool isForceOpenContents = false;

	public ENewUserState newUserState = ENewUserState.None;
	public int userActionFlag = 0;

	private Dictionary<string, UIManager> uiManagers = new Dictionary<string, UIManager>();
	private Dictionary<EFilterType, List<string>> textFilters = new Dictionary<EFilterType, List<string>>();
	private Dictionary<uint, PackageItem> packageItems = new Dictionary<uint, PackageItem>();
	private GameObject logCamera = null;
	private FileLog fileLog = null;

	/// <summary>
	/// A user counts as logged in once the login reply has built UserInfo; a new account without
	/// a character has none.
	/// </summary>
	public bool isLoginUser
	{
		get { return UserInfo != null; }
	}

	public WheelOfDestiny Destiny
	{
		get { return WheelOfDestiny.instance; }
	}

	protected virtual void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			// Table names and texts are localized through the current language, and every row of
			// the data file is kept; GameHelper filters rows by state for the server type.
			DatabaseHelper.OnLocalization = Localization.Localize;
			DatabaseHelper.OnCheckAvailableState = (uint state) => { return true; };

			Messenger<UIManager, string>.AddListener("OnRegUIManager", OnRegUIManager);

			LoadBuildSettings();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			Messenger<UIManager, string>.RemoveListener("OnRegUIManager", OnRegUIManager);
			instance = null;
		}
	}

	/// <summary>
	/// Reads the shipped settings, applies the language the player chose in the options (the
	/// settings' own language until then), loads its text and points the network at the settings'
	/// server address.
	/// </summary>
	public void LoadBuildSettings()
	{
		buildSettings = BuildSettings.Load();

		if (PlayerPrefs.HasKey("LANGUAGE_0"))
		{
			buildSettings.languageType = SettingPrefs.Instance.LANGUAGE;
		}

		Localization.instance.currentLanguage = GetLanguageName(buildSettings.languageType);
		NetworkManager.Instance.ServerProperty.ApiServerUrl = buildSettings.serverUrl;
	}

	/// <summary>
	/// The name of a language's text, after its column in the localization data (Kor, Eng, ...).
	/// </summary>
	public static string GetLanguageName(BuildSettings.LanguageType type)
	{
		switch (type)
		{
			case BuildSettings.LanguageType.ko: return "Kor";
			case BuildSettings.LanguageType.en: return "Eng";
			case BuildSettings.LanguageType.zh_TW: return "Twn";
			case BuildSettings.LanguageType.zh_CN: return "Chn1";
			case BuildSettings.LanguageType.es: return "Esp";
			case BuildSettings.LanguageType.pt: return "Fg";
			case BuildSettings.LanguageType.fr: return "Fr";
			case BuildSettings.LanguageType.de: return "De";
			case BuildSettings.LanguageType.it: return "It";
			case BuildSettings.LanguageType.th: return "Th";
			case BuildSettings.LanguageType.ja: return "Jpn";
			case BuildSettings.LanguageType.id: return "In";
		}
		return "Eng";
	}

	/// <summary>
	/// The language code sent to the servers (ko, en, zh_TW, ...).
	/// </summary>
	public string GetLanguage()
	{
		return buildSettings.languageType.ToString();
	}

	public string GetBuildVersionString()
	{
		return string.Format("Ver {0}.{1}", buildSettings.bundleVersion, DatabaseHelper.dataVersion);
	}

	public virtual bool IsLocal()
	{
		return false;
	}

	public bool GetIsForceOpenContents()
	{
		return isForceOpenContents;
	}

	#region UIManager
	/// <summary>
	/// Every UIManager announces itself in Awake; the common UI and the tutorial UI are also kept
	/// as their own fields. A later screen with the same object name replaces the earlier one.
	/// </summary>
	private void OnRegUIManager(UIManager ui, string name)
	{
		uiManagers[name] = ui;

		if (ui is UICommon)
		{
			CommonUIManager = (UICommon)ui;
		}
		else if (ui is UITutorial)
		{
			tutorialUIManager = (UITutorial)ui;
		}
	}

	/// <summary>
	/// Finds a screen by its object name. One that never announced itself (or was destroyed) is
	/// looked up among the active objects; null when there is none.
	/// </summary>
	public UIManager GetUIManager(string name)
	{
		UIManager ui;
		if (uiManagers.TryGetValue(name, out ui) && ui != null)
		{
			return ui;
		}

		GameObject go = GameObject.Find(name);
		ui = (go != null) ? go.GetComponent<UIManager>() : null;
		if (ui != null)
		{
			uiManagers[name] = ui;
		}
		return ui;
	}
	#endregion

	#region New user
	/// <summary>
	/// Records how far a new player got (start, download, patch, sign-in, login); detail and value
	/// say where or with what.
	/// </summary>
	public void SetNewUserState(ENewUserState state, string detail, string value)
	{
		newUserState = state;
		Debug.Log(string.Format("NewUserState : {0} ({1}, {2})", state, detail, value));
	}

	/// <summary>
	/// Marks an action the new player took (a skip or a stop), one bit per action.
	/// </summary>
	public void SetUserActionFlag(ENewUserAction action)
	{
		userActionFlag |= 1 << (int)action;
	}
	#endregion

	#region Text filter
	/// <summary>
	/// Loads the chat and nickname word lists of a language, shipped as TextFilter/ plus the
	/// language name and the filter type (TextFilter/Kor_EFilterChat), one word a line. A missing
	/// list filters nothing.
	/// </summary>
	public void OnRefreshTextFilter(BuildSettings.LanguageType languageType)
	{
		textFilters.Clear();
		foreach (EFilterType type in Enum.GetValues(typeof(EFilterType)))
		{
			List<string> words = new List<string>();
			TextAsset asset = Resources.Load("TextFilter/" + GetLanguageName(languageType) + "_" + type) as TextAsset;
			if (asset != null)
			{
				StringReader reader = new StringReader(asset.text);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length > 0)
					{
						words.Add(line);
					}
				}
			}
			textFilters[type] = words;
		}
	}

	/// <summary>
	/// Every occurrence of a listed word, in any case, becomes as many '*'.
	/// </summary>
	public string FilterChat(string text)
	{
		List<string> words;
		if (string.IsNullOrEmpty(text) || !textFilters.TryGetValue(EFilterType.EFilterChat, out words))
		{
			return text;
		}

		foreach (string word in words)
		{
			int index = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
			while (index >= 0)
			{
				text = text.Substring(0, index) + new string('*', word.Length) + text.Substring(index + word.Length);
				index = text.IndexOf(word, index + word.Length, StringComparison.OrdinalIgnoreCase);
			}
		}
		return text;
	}

	/// <summary>
	/// True when the name holds a word of the nickname list, in any case.
	/// </summary>
	public bool FilterNick(string name)
	{
		List<string> words;
		if (string.IsNullOrEmpty(name) || !textFilters.TryGetValue(EFilterType.EFilterNick, out words))
		{
			return false;
		}

		foreach (string word in words)
		{
			if (name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region Package shop
	private class PackageItem
	{
		public uint packageKey;
		public uint packageShopID;
		public uint packageRewardID;
		public DateTime updateTime;
		public EPackageShopRebuyType rebuyType;
		public int rebuyPeriod;
	}

	public void ClearPackageItem()
	{
		packageItems.Clear();
	}

	/// <summary>
	/// Records a bought package; a later purchase of the same package replaces the record.
	/// </summary>
	public void AddPackageItem(uint packageKey, uint packageShopID, uint packageRewardID, DateTime updateTime, EPackageShopRebuyType rebuyType, int rebuyPeriod)
	{
		PackageItem item = new PackageItem();
		item.packageKey = packageKey;
		item.packageShopID = packageShopID;
		item.packageRewardID = packageRewardID;
		item.updateTime = updateTime;
		item.rebuyType = rebuyType;
		item.rebuyPeriod = rebuyPeriod;
		packageItems[packageShopID] = item;
	}

	/// <summary>
	/// Whether a package may be offered again: never bought, or its purchase limit is over. Once
	/// never comes back, Monthly comes back in another month of server time, Period after
	/// rebuyPeriod days from the purchase.
	/// </summary>
	public bool IsShowPackageItem(uint packageShopID)
	{
		PackageItem item;
		if (!packageItems.TryGetValue(packageShopID, out item))
		{
			return true;
		}

		DateTime now = TimeHelper.GetServerCurrentTime();
		switch (item.rebuyType)
		{
			case EPackageShopRebuyType.Once:
				return false;
			case EPackageShopRebuyType.Monthly:
				return now.Year != item.updateTime.Year || now.Month != item.updateTime.Month;
			case EPackageShopRebuyType.Period:
				return now >= item.updateTime.AddDays(item.rebuyPeriod);
		}
		return true;
	}

	/// <summary>
	/// Whether the player meets a package's display condition: the user level, VIP level or last
	/// dungeon compared with the row's value by its sign. No condition (or no sign) always passes;
	/// an unknown package never does.
	/// </summary>
	public bool CheckPackageCondition(uint packageShopID)
	{
		DataPackageShop data = DataPackageShop.GetByID(packageShopID);
		if (data == null)
		{
			return false;
		}

		long value;
		switch ((EPackageShopConditionType)data.GetCONDITION_TYPE())
		{
			case EPackageShopConditionType.UserLevel: value = UserInfo.Level; break;
			case EPackageShopConditionType.VipLevel: value = UserInfo.VipLevel; break;
			case EPackageShopConditionType.LastDungeonID: value = UserInfo.LastDungeonID; break;
			default: return true;
		}

		long condition = data.GetCONDITION_VALUE();
		switch ((EPackageShopConditionSignType)data.GetCONDITION_SIGN_TYPE())
		{
			case EPackageShopConditionSignType.Equal: return value == condition;
			case EPackageShopConditionSignType.Less: return value < condition;
			case EPackageShopConditionSignType.Greater: return value > condition;
		}
		return true;
	}
	#endregion

	#region Log
	/// <summary>
	/// Appends lines to log.txt in the persistent data folder.
	/// </summary>
	public class FileLog
	{
		private string path;

		public FileLog(string path)
		{
			this.path = path;
		}

		public void WriteLineFile(string text)
		{
			File.AppendAllText(path, string.Format("[{0:HH:mm:ss.fff}] {1}{2}", DateTime.Now, text, Environment.NewLine));
		}
	}

	public FileLog GetFileLog()
	{
		if (fileLog == null)
		{
			fileLog = new FileLog(Path.Combine(Application.persistentDataPath, "log.txt"));
		}
		return fileLog;
	}

	/// <summary>
	/// Adds, once, the camera that draws the log on screen for admin users.
	/// </summary>
	public void CreateLogCamera()
	{
		if (logCamera != null)
		{
			return;
		}

		logCamera = new GameObject("[Util] Log Camera");
		logCamera.AddComponent<Camera>();
		DontDestroyOnLoad(logCamera);
	}
	#endregion
}
