using UnityEngine;

using System;

// The fuller ECharacterListAlign of Defines.cs is the one built; this older copy stays out.
#if false
public enum ECharacterListAlign
{
    None,
    Earned,
    Level,
    GradeUp,
    GradeDown
}
#endif

/// <summary>
/// Every setting is read from PlayerPrefs on each get, so a stored value wins over the field
/// default. The default only applies while the key is absent. Setters write only when the value
/// differs and never call PlayerPrefs.Save.
/// </summary>
public class SettingPrefs : MonoBehaviour
{
	private const int SHOW_PACKAGE_POPUP_CHECK_LENGTH = 10;
	private const int NUM_DEFEAT_POPUP = 4;

	private static SettingPrefs	_instance;
	public static SettingPrefs Instance
	{
		get
		{
			// Reuses a SettingPrefs already in the scene. Only an instance created here is marked
			// DontDestroyOnLoad.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(SettingPrefs)) as SettingPrefs;
				if (_instance == null)
				{
					GameObject go = new GameObject("[Util] SettingPrefs");
					_instance = go.AddComponent<SettingPrefs>();
					DontDestroyOnLoad(go);
				}
			}
			return _instance;
		}
		set { _instance = value; }
	}

    /// <summary>
    /// DeleteAll removes AGREEMENT, so it is written back as 1 afterwards to keep agreement across
    /// a reset. This is the only place that calls PlayerPrefs.Save.
    /// </summary>
    public void Reset()
    {
        DeleteAll();
        PlayerPrefs.SetInt("AGREEMENT", 1);
        PlayerPrefs.Save();
    }

	/// <summary>
	/// Removes only the listed keys. SkillMotion, GameAlarm, HeroTounamentDeck, the guide flags and
	/// RESET_GUIDE_CHECK_1 stay. Backing fields are not reset, so getters keep returning their last
	/// loaded values until set again.
	/// </summary>
	public void DeleteAll()
	{
		PlayerPrefs.DeleteKey("CharacterListAlignNew");
		PlayerPrefs.DeleteKey("BGMRatio");
		PlayerPrefs.DeleteKey("FXRatio");
		PlayerPrefs.DeleteKey("PushAlarm");
		PlayerPrefs.DeleteKey("LocalPushAlarm");
		PlayerPrefs.DeleteKey("VibrationAlarm");
		PlayerPrefs.DeleteKey("FPS60");
        PlayerPrefs.DeleteKey("IsShowPrologue");
        PlayerPrefs.DeleteKey("IsShowPrologueBattle");
        PlayerPrefs.DeleteKey("SingleRaidDeck");
		PlayerPrefs.DeleteKey("LOG_CAMERA");
		PlayerPrefs.DeleteKey("LANGUAGE_0");
		PlayerPrefs.DeleteKey("SERVER");
		// Clears slots 0 to 9 used by the package popup check.
		for (int i = 0; i < SHOW_PACKAGE_POPUP_CHECK_LENGTH; i++)
		{
            if (PlayerPrefs.HasKey("ShowPackagePopupCheckTime" + i))
            {
			    PlayerPrefs.DeleteKey("ShowPackagePopupCheckTime" + i);
            }
		}
        PlayerPrefs.DeleteKey("AGREEMENT");
        PlayerPrefs.DeleteKey("DEFEAT_POPUP_INDEX");
	}

    protected ECharacterListAlign characterListAlign = ECharacterListAlign.GradeDown;
    public ECharacterListAlign CharacterListAlign
    {
        get
        {
            // Stored as the enum member name. Renaming a member makes Enum.Parse throw on values
            // saved under the old name.
            if (PlayerPrefs.HasKey("CharacterListAlignNew"))
                characterListAlign = (ECharacterListAlign)Enum.Parse(typeof(ECharacterListAlign), PlayerPrefs.GetString("CharacterListAlignNew"));
            return characterListAlign;
        }
        set
        {
            if (value != characterListAlign)
            {
                characterListAlign = value;
                PlayerPrefs.SetString("CharacterListAlignNew", characterListAlign.ToString());
			}
        }
    }

    private float _BGMRatio = 1.0f;
    public float BGMRatio
    {
        get
        {
            if (PlayerPrefs.HasKey("BGMRatio"))
            {
                _BGMRatio = PlayerPrefs.GetFloat("BGMRatio");
            }
            return _BGMRatio;
        }
        set
        {
            if (_BGMRatio != value)
            {
                _BGMRatio = value;
                PlayerPrefs.SetFloat("BGMRatio", _BGMRatio);
			}
        }
    }
    
    private float _FXRatio = 1.0f;
    public float FXRatio
    {
        get
        {
            if (PlayerPrefs.HasKey("FXRatio"))
            {
                _FXRatio = PlayerPrefs.GetFloat("FXRatio");
            }
            return _FXRatio;
        }
        set
        {
            if (_FXRatio != value)
            {
                _FXRatio = value;
                PlayerPrefs.SetFloat("FXRatio", _FXRatio);
			}
        }
    }

	private bool _PushAlarm = true;
	public bool PushAlarm
	{
		get
		{
			if (PlayerPrefs.HasKey("PushAlarm"))
			{
				_PushAlarm = (PlayerPrefs.GetInt("PushAlarm") == 1);
			}
			return _PushAlarm;
		}
		set
		{
			if (_PushAlarm != value)
			{
				_PushAlarm = value;
				PlayerPrefs.SetInt("PushAlarm", _PushAlarm ? 1 : 0);
			}
		}
	}

	private bool _LocalPushAlarm = true;
	public bool LocalPushAlarm
	{
		get
		{
			if (PlayerPrefs.HasKey("LocalPushAlarm"))
			{
				_LocalPushAlarm = (PlayerPrefs.GetInt("LocalPushAlarm") == 1);
			}
			return _LocalPushAlarm;
		}
		set
		{
			if (_LocalPushAlarm != value)
			{
				_LocalPushAlarm = value;
				PlayerPrefs.SetInt("LocalPushAlarm", _LocalPushAlarm ? 1 : 0);
			}
		}
	}

	private bool _VibrationAlarm = true;
	public bool VibrationAlarm
	{
		get
		{
			if (PlayerPrefs.HasKey("VibrationAlarm"))
			{
				_VibrationAlarm = (PlayerPrefs.GetInt("VibrationAlarm") == 1);
			}
			return _VibrationAlarm;
		}
		set
		{
			if (_VibrationAlarm != value)
			{
				_VibrationAlarm = value;
				PlayerPrefs.SetInt("VibrationAlarm", _VibrationAlarm ? 1 : 0);
			}
		}
	}

	/// <summary>
	/// Unlike the other flags, FPS60, SkillMotion and GameAlarm default to false.
	/// </summary>
	private bool _FPS60;
	public bool FPS60
	{
		get
		{
			if (PlayerPrefs.HasKey("FPS60"))
			{
				_FPS60 = (PlayerPrefs.GetInt("FPS60") == 1);
			}
			return _FPS60;
		}
		set
		{
			if (FPS60 != value)
			{
				_FPS60 = value;
				PlayerPrefs.SetInt("FPS60", _FPS60 ? 1 : 0);
			}
		}
	}

    private bool _SkillMotion;
    public bool SkillMotion
    {
        get
        {
            if (PlayerPrefs.HasKey("SkillMotion"))
            {
                _SkillMotion = (PlayerPrefs.GetInt("SkillMotion", 0) == 1);
            }
            return _SkillMotion;
        }
        set
        {
            if (SkillMotion != value)
            {
                _SkillMotion = value;
                PlayerPrefs.SetInt("SkillMotion", _SkillMotion ? 1 : 0);
            }
        }
    }

    private bool _GameAlarm;
    public bool GameAlarm
    {
        get
        {
            if (PlayerPrefs.HasKey("GameAlarm"))
            {
                _GameAlarm = (PlayerPrefs.GetInt("GameAlarm", 0) == 1);
            }
            return _GameAlarm;
        }
        set
        {
            if (GameAlarm != value)
            {
                _GameAlarm = value;
                PlayerPrefs.SetInt("GameAlarm", _GameAlarm ? 1 : 0);
            }
        }
    }

	private bool _IS_SHOW_PROLOGUE = true;
	public bool IS_SHOW_PROLOGUE
	{
		get
		{
			if (PlayerPrefs.HasKey("IsShowPrologue"))
			{
				_IS_SHOW_PROLOGUE = (PlayerPrefs.GetInt("IsShowPrologue") == 1);
			}
			return _IS_SHOW_PROLOGUE;
		}
		set
		{
			if (IS_SHOW_PROLOGUE != value)
			{
				_IS_SHOW_PROLOGUE = value;
				PlayerPrefs.SetInt("IsShowPrologue", _IS_SHOW_PROLOGUE ? 1 : 0);
			}
		}
	}

    private bool _IS_SHOW_PROLOGUEBATTLE = true;
    public bool IS_SHOW_PROLOGUEBATTLE
    {
        get
        {
            if (PlayerPrefs.HasKey("IsShowPrologueBattle"))
            {
                _IS_SHOW_PROLOGUEBATTLE = (PlayerPrefs.GetInt("IsShowPrologueBattle") == 1);
            }
            return _IS_SHOW_PROLOGUEBATTLE;
        }
        set
        {
            if (_IS_SHOW_PROLOGUEBATTLE != value)
            {
                _IS_SHOW_PROLOGUEBATTLE = value;
                PlayerPrefs.SetInt("IsShowPrologueBattle", _IS_SHOW_PROLOGUEBATTLE ? 1 : 0);
            }
        }
    }

    private string _HERO_TOUNAMENT_DECK = string.Empty;
    public string HERO_TOUNAMENT_DECK
    {
        get
        {
            if (PlayerPrefs.HasKey("HeroTounamentDeck"))
            {
                _HERO_TOUNAMENT_DECK = PlayerPrefs.GetString("HeroTounamentDeck");
            }
            return _HERO_TOUNAMENT_DECK;
        }
        set
        {
            if (!_HERO_TOUNAMENT_DECK.Equals(value))
            {
                _HERO_TOUNAMENT_DECK = value;
                PlayerPrefs.SetString("HeroTounamentDeck", value);
            }
        }
    }

    private string _SINGLE_RAID_DECK = string.Empty;
    public string SINGLE_RAID_DECK
    {
        get
        {
            if (PlayerPrefs.HasKey("SingleRaidDeck"))
            {
                _SINGLE_RAID_DECK = PlayerPrefs.GetString("SingleRaidDeck");
            }
            return _SINGLE_RAID_DECK;
        }
        set
        {
            if (!_SINGLE_RAID_DECK.Equals(value))
            {
                _SINGLE_RAID_DECK = value;
                PlayerPrefs.SetString("SingleRaidDeck", value);
            }
        }
    }

	// 프롤로그 씬에서 스킵했을 때 값이 변한다
	private int _IS_NEWUSER = -1;
	public int IS_NEWUSER
	{
		get
		{
			// -1 means not yet resolved. It is decided once from whether LOG_CAMERA exists and
			// then held in memory. The setter does not persist the value.
			if (_IS_NEWUSER == -1)
			{
				if (PlayerPrefs.HasKey("LOG_CAMERA"))
				{
					_IS_NEWUSER = 0;
				}
				else
				{
					_IS_NEWUSER = 1;
				}
			}
			return _IS_NEWUSER;
		}
		set { _IS_NEWUSER = value; }
	}

	public BuildSettings.LanguageType LANGUAGE
	{
		get
		{
			// Stored as the enum's int value, so reordering LanguageType members changes what
			// saved values mean. With no key, the result is the default value 0.
			if (PlayerPrefs.HasKey("LANGUAGE_0"))
			{
				_LANGUAGE = (BuildSettings.LanguageType)PlayerPrefs.GetInt("LANGUAGE_0");
			}
			return _LANGUAGE;
		}
		set
		{
			if (_LANGUAGE != value)
			{
				_LANGUAGE = value;
				PlayerPrefs.SetInt("LANGUAGE_0", (int)_LANGUAGE);
			}
		}
	}
	private BuildSettings.LanguageType _LANGUAGE;

	public EServer SERVER
	{
		get
		{
			// Uses the same int storage as LANGUAGE, so reordering EServer members remaps saved
			// servers.
			if (PlayerPrefs.HasKey("SERVER"))
			{
				_SERVER = (EServer)PlayerPrefs.GetInt("SERVER");
			}
			return _SERVER;
		}
		set
		{
			if (_SERVER != value)
			{
				_SERVER = value;
				PlayerPrefs.SetInt("SERVER", (int)_SERVER);
			}
		}
	}
	private EServer _SERVER;

	/// <summary>
	/// True when no check is stored for this slot or the stored day is not today. Packages whose
	/// IDs share a remainder mod 10 share one slot, e.g. 3 and 13.
	/// </summary>
	public bool IsShowPackagePopupCheck(int packageID)
	{
		bool result = false;
		int index = packageID % SHOW_PACKAGE_POPUP_CHECK_LENGTH;
		if (PlayerPrefs.HasKey("ShowPackagePopupCheckTime" + index))
		{
			int prevDays = PlayerPrefs.GetInt("ShowPackagePopupCheckTime" + index);
			// The day is encoded as month * 100 + day, e.g. 7 March is 307. The year is not kept,
			// so a check from the same date a year earlier counts as today.
			if (prevDays != DateTime.Today.Month * 100 + DateTime.Today.Day)
				result = true;
		}
		else
		{
			result = true;
		}
		return result;
	}

	public void CheckShowPackagePopupCheck(int packageID)
	{
		// A negative packageID gives a negative index (-3 % 10 is -3), and DeleteAll never clears
		// that key.
		int index = packageID % SHOW_PACKAGE_POPUP_CHECK_LENGTH;
		PlayerPrefs.SetInt("ShowPackagePopupCheckTime" + index, DateTime.Now.Month * 100 + DateTime.Now.Day);
	}

	private bool agreement = false;
	public bool AGREEMENT
	{
		get
		{
			if (PlayerPrefs.HasKey("AGREEMENT"))
			{
				agreement = (PlayerPrefs.GetInt("AGREEMENT") == 1);
			}
			return agreement;
		}
		set
		{
			if (agreement != value)
			{
				agreement = value;
				PlayerPrefs.SetInt("AGREEMENT", agreement ? 1 : 0);
			}
		}
	}

  private int _DEFEAT_POPUP_INDEX = 0;
	/// <summary>
	/// Reading has a side effect: each get returns the stored index and saves the next one, so
	/// successive reads give 0, 1, 2, 3, 0. Read it once per popup.
	/// </summary>
	public int DEFEAT_POPUP_INDEX
    {
		get
		{
			if (PlayerPrefs.HasKey("DEFEAT_POPUP_INDEX"))
			{
				_DEFEAT_POPUP_INDEX = PlayerPrefs.GetInt("DEFEAT_POPUP_INDEX");
			}
			else
			{
				_DEFEAT_POPUP_INDEX = 0;
			}

			int index = _DEFEAT_POPUP_INDEX;
			_DEFEAT_POPUP_INDEX = (_DEFEAT_POPUP_INDEX + 1) % NUM_DEFEAT_POPUP;
			PlayerPrefs.SetInt("DEFEAT_POPUP_INDEX", _DEFEAT_POPUP_INDEX);

			return index;
		}
    }

	private bool equipEquipmentGuide = true;
	public bool EQUIP_EQUIPMENT_GUIDE
	{
		get
		{
			// Guide flags default to true until a value is stored.
			if (PlayerPrefs.HasKey("EQUIP_EQUIPMENT_GUIDE_1"))
			{
				equipEquipmentGuide = (PlayerPrefs.GetInt("EQUIP_EQUIPMENT_GUIDE_1") == 1);
			}
			return equipEquipmentGuide;
		}
		set
		{
			if (equipEquipmentGuide != value)
			{
				equipEquipmentGuide = value;
				PlayerPrefs.SetInt("EQUIP_EQUIPMENT_GUIDE_1", equipEquipmentGuide ? 1 : 0);
			}
		}
	}

	private bool equipEnchantGuide = true;
	public bool EQUIP_ENCHANT_GUIDE
	{
		get
		{
			if (PlayerPrefs.HasKey("EQUIP_ENCHANT_GUIDE_1"))
			{
				equipEnchantGuide = (PlayerPrefs.GetInt("EQUIP_ENCHANT_GUIDE_1") == 1);
			}
			return equipEnchantGuide;
		}
		set
		{
			if (equipEnchantGuide != value)
			{
				equipEnchantGuide = value;
				PlayerPrefs.SetInt("EQUIP_ENCHANT_GUIDE_1", equipEnchantGuide ? 1 : 0);
			}
		}
	}

	private bool equipUpgradeGuide = true;
	public bool EQUIP_UPGRADE_GUIDE
	{
		get
		{
			if (PlayerPrefs.HasKey("EQUIP_UPGRADE_GUIDE_1"))
			{
				equipUpgradeGuide = (PlayerPrefs.GetInt("EQUIP_UPGRADE_GUIDE_1") == 1);
			}
			return equipUpgradeGuide;
		}
		set
		{
			if (equipUpgradeGuide != value)
			{
				equipUpgradeGuide = value;
				PlayerPrefs.SetInt("EQUIP_UPGRADE_GUIDE_1", equipUpgradeGuide ? 1 : 0);
			}
		}
	}

	private bool charEnchantGuide = true;
	public bool CHAR_ENCHANT_GUIDE
	{
		get
		{
			if (PlayerPrefs.HasKey("CHAR_ENCHANT_GUIDE_1"))
			{
				charEnchantGuide = (PlayerPrefs.GetInt("CHAR_ENCHANT_GUIDE_1") == 1);
			}
			return charEnchantGuide;
		}
		set
		{
			if (charEnchantGuide != value)
			{
				charEnchantGuide = value;
				PlayerPrefs.SetInt("CHAR_ENCHANT_GUIDE_1", charEnchantGuide ? 1 : 0);
			}
		}
	}

	private bool charUpgradeGuide = true;
	public bool CHAR_UPGRADE_GUIDE
	{
		get
		{
			if (PlayerPrefs.HasKey("CHAR_UPGRADE_GUIDE_1"))
			{
				charUpgradeGuide = (PlayerPrefs.GetInt("CHAR_UPGRADE_GUIDE_1") == 1);
			}
			return charUpgradeGuide;
		}
		set
		{
			if (charUpgradeGuide != value)
			{
				charUpgradeGuide = value;
				PlayerPrefs.SetInt("CHAR_UPGRADE_GUIDE_1", charUpgradeGuide ? 1 : 0);
			}
		}
	}

	private bool charSkillUpGuide = true;
	public bool CHAR_SKILLUP_GUIDE
	{
		get
		{
			if (PlayerPrefs.HasKey("CHAR_SKILLUP_GUIDE_1"))
			{
				charSkillUpGuide = (PlayerPrefs.GetInt("CHAR_SKILLUP_GUIDE_1") == 1);
			}
			return charSkillUpGuide;
		}
		set
		{
			if (charSkillUpGuide != value)
			{
				charSkillUpGuide = value;
				PlayerPrefs.SetInt("CHAR_SKILLUP_GUIDE_1", charSkillUpGuide ? 1 : 0);
			}
		}
	}

	private bool charLevelUpGuide = true;
	public bool CHAR_LEVELUP_GUIDE
	{
		get
		{
			if (PlayerPrefs.HasKey("CHAR_LEVELUP_GUIDE_1"))
			{
				charLevelUpGuide = (PlayerPrefs.GetInt("CHAR_LEVELUP_GUIDE_1") == 1);
			}
			return charLevelUpGuide;
		}
		set
		{
			if (charLevelUpGuide != value)
			{
				charLevelUpGuide = value;
				PlayerPrefs.SetInt("CHAR_LEVELUP_GUIDE_1", charLevelUpGuide ? 1 : 0);
			}
		}
	}

	private bool nationSkillUpGuide = true;
	public bool NATION_SKILLUP_GUIDE
	{
		get
		{
			if (PlayerPrefs.HasKey("NATION_SKILLUP_GUIDE_1"))
			{
				nationSkillUpGuide = (PlayerPrefs.GetInt("NATION_SKILLUP_GUIDE_1") == 1);
			}
			return nationSkillUpGuide;
		}
		set
		{
			if (nationSkillUpGuide != value)
			{
				nationSkillUpGuide = value;
				PlayerPrefs.SetInt("NATION_SKILLUP_GUIDE_1", nationSkillUpGuide ? 1 : 0);
			}
		}
	}

	/// <summary>
	/// Eight comma-separated flags by default. The setter stores the string as given without
	/// checking its format.
	/// </summary>
	private string resetGuideCheck = "false,false,false,false,false,false,false,false";
	public string RESET_GUIDE_CHECK
	{
		get
		{
			if (PlayerPrefs.HasKey("RESET_GUIDE_CHECK_1"))
			{
				resetGuideCheck = PlayerPrefs.GetString("RESET_GUIDE_CHECK_1");
			}
			return resetGuideCheck;
		}
		set
		{
			if (!resetGuideCheck.Equals(value))
			{
				resetGuideCheck = value;
				PlayerPrefs.SetString("RESET_GUIDE_CHECK_1", value);
			}
		}
	}
}
