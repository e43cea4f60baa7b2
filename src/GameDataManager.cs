/*
 * Holds the game's session and saved state as a scene singleton. Instance finds the object on
 * first access, and Awake keeps the first instance across scene loads. Saved settings live in one
 * SaveInfo: likes, auto play, speed, frame rate, login kind, unlocked contents, rating and ally
 * play times, and dungeon info. Load reads that SaveInfo from Save.bytes under persistentDataPath
 * and Save writes it back, while the setters change memory only, so callers must call Save to keep
 * changes. Server-supplied data (arena, battle, record, tournament and raid objects, notices, drop
 * infos, cleared dungeons with clear times) is never written to disk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameDataManager : MonoBehaviour
{
    /// <summary>
    /// Load and Save pass this same key to DataStorage, so both sides must keep using the same
    /// value.
    /// </summary>
    protected const string SAVE_FILE_KEY = "gaegudun";
    private Hashtable notices;
    private Hashtable dropInfosByEnterDungeon;
    /// <summary>
    /// Six slots, each holding the highest value given to SetSibalsakiValue since the last
    /// ResetSibalsakiValue.
    /// </summary>
    protected ObscuredInt[] sibalsakiValues = new ObscuredInt[6];
    protected ObscuredString resultSibalsakiString = string.Empty;
    /// <summary>
    /// RestoreWaveBattleLimitTime writes the same literal back, so the two values must change
    /// together.
    /// </summary>
    protected float waveBattleLimitTime = 300.999f;
    //저장관련 정보들
    protected SaveInfo saveInfo = new SaveInfo();
    //길드전쟁 정보
    protected ArenaInfo arenaInfo = new ArenaInfo();
    //길드전쟁 - 맵정보
    protected BattleInfo battleInfo = new BattleInfo();
    //전투기록 정보
    protected PlayRecordInfo playRecordInfo = new PlayRecordInfo();
    //토너먼트 결과
    protected TournamentInfo touramentInfo = new TournamentInfo();
    //클리어된 던전 ID들
    private List<KeyValuePair<uint, System.DateTime>> clearedDungeonIDs = new List<KeyValuePair<uint, System.DateTime>>();
	//레이드 정보
    private RaidInfo raidInfo = new RaidInfo();

    public void ResetSibalsakiValue()
    {
        for (int i = 0; i < 6; i++)
        {
            sibalsakiValues[i] = 0;
        }
    }

    /// <summary>
    /// Keeps only rising values: a slot holding 5 ignores 3 but takes 7. A slot at or above the
    /// array length returns without change.
    /// </summary>
    public void SetSibalsakiValue(ObscuredInt slot, ObscuredInt val)
    {
        if (sibalsakiValues.Length <= slot)
        {
            return;
        }

        if (val > sibalsakiValues[slot])
        {
            sibalsakiValues[slot] = val;
        }
    }

    public ObscuredString GetSibalsakiString()
    {
        // Rebuilt from scratch on each call by appending each slot's value and a comma.
        resultSibalsakiString = string.Empty;

        for (int i = 0; i < 6; i++)
        {
            resultSibalsakiString += sibalsakiValues[i].ToString();
            if (i < 6)
            {
                resultSibalsakiString += ",";
            }
        }
        return resultSibalsakiString;
    }

    public float GetWaveBattleLimitTime()
    {
        return waveBattleLimitTime;
    }

    public void SetWaveBattleLimitTime(float time)
    {
        waveBattleLimitTime = time;
    }

    public void RestoreWaveBattleLimitTime()
    {
        waveBattleLimitTime = 300.999f;
    }

    public ArenaInfo GetArenaInfo()
    {
        return arenaInfo;
    }

    public BattleInfo GetBattleInfo()
    {
        return battleInfo;
    }

    public PlayRecordInfo GetPlayRecordInfo()
    {
        return playRecordInfo;
    }

    public TournamentInfo GetTouramentInfo()
    {
        return touramentInfo;
    }

    public RaidInfo GetRaidInfo()
    {
        return raidInfo;
    }

    public void SettingNotices(Hashtable notices)
    {
        this.notices = notices;
    }

    public Hashtable GetNotices()
    {
        return this.notices;
    }

    public void SettingDropInfosByEnterDungeon(Hashtable data)
    {
        this.dropInfosByEnterDungeon = data;
    }

    public Hashtable GetDropInfosByEnterDungeon()
    {
        return this.dropInfosByEnterDungeon;
    }

    /// <summary>
    /// Clears first, then expects data["clearedDungeonIDs"] to be an ArrayList of hashtables with
    /// string battleAreaID and clearTime. A parse failure throws and leaves the list holding only
    /// the entries read before it.
    /// </summary>
    public void SettingClearedDungeonIDs(Hashtable data)
    {
        clearedDungeonIDs.Clear();
        ArrayList list = (ArrayList)data["clearedDungeonIDs"];
        foreach (Hashtable hash in list)
        {
            uint id = uint.Parse((string)hash["battleAreaID"]);
            System.DateTime time = System.DateTime.Parse((string)hash["clearTime"]);
            clearedDungeonIDs.Add(new KeyValuePair<uint, System.DateTime>(id, time));
        }
    }

    /// <summary>
    /// True only when a stored clear of this ID is strictly later than startDateTime. A clear at
    /// exactly the start time, or an unknown ID, gives false.
    /// </summary>
    public bool isClearedDungeonByEventTime(uint id, System.DateTime startDateTime)
    {
        for (int i = 0; i < clearedDungeonIDs.Count; i++)
        {
            KeyValuePair<uint, System.DateTime> pair = clearedDungeonIDs[i];
            if (pair.Key == id)
            {
                if (System.DateTime.Compare(clearedDungeonIDs[i].Value, startDateTime) > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Stamps the current server time. A known ID has its pair replaced in place, and only a new ID
    /// is appended.
    /// </summary>
    public void AddClearedDungeonID(uint id)
    {
        for (int i = 0, iMax = clearedDungeonIDs.Count; i < iMax; ++i)
        {
            if (clearedDungeonIDs[i].Key == id)
            {
                clearedDungeonIDs[i] = new KeyValuePair<uint, System.DateTime>(id, TimeHelper.GetServerCurrentTime());
                return;
            }
        }

        clearedDungeonIDs.Add(new KeyValuePair<uint, System.DateTime>(id, TimeHelper.GetServerCurrentTime()));
    }

    /// <summary>
    /// 게임 저장 정보를 가지고 있는 DungeonInfo구조체.
    /// 해당 구조체를 얻고 사용하세요.
    /// </summary>
    public DungeonInfo GetDungeonInfo()
    {
        return saveInfo.DungeonInfo;
    }

    private static GameDataManager instance = null;
    /// <summary>
    /// Looked up lazily with FindObjectOfType when the field is empty, and it returns null if the
    /// scene has no GameDataManager. A found object also gets a fresh empty
    /// dropInfosByEnterDungeon.
    /// </summary>
    public static GameDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(GameDataManager)) as GameDataManager;
                if (instance != null)
                {
                    instance.dropInfosByEnterDungeon = new Hashtable();
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        // Only the first instance to wake claims the field and survives scene loads. Later copies
        // are not made the instance.
        if (instance == null)
        {
            instance = this;
            Debug.Log("GameDataManager::Awake()");
            DontDestroyOnLoad(gameObject);
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Load()
    {
        // Load SaveData
        try
        {
            // FileName is static and also appears in SaveInfo's version-mismatch log, so it is set
            // before loading.
            SaveInfo.FileName = Application.persistentDataPath + "/Save.bytes";
            SaveInfo saveInfo = DataStorage.LoadBinData<SaveInfo>(SaveInfo.FileName, GameDataManager.SAVE_FILE_KEY);
            // A null result keeps the current in-memory defaults.
            if (saveInfo != null)
            {
                this.saveInfo = saveInfo;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Load SaveData Error : " + e.Message);
            // The unreadable file is copied aside to Old_Save.bytes, overwriting any earlier copy.
            // Save then replaces it with the in-memory data.
            System.IO.File.Copy(Application.persistentDataPath + "/Save.bytes", Application.persistentDataPath + "/Old_Save.bytes", true);
            Save(); // Save
        }
    }

    public void Save()
    {
        SaveInfo.FileName = Application.persistentDataPath + "/Save.bytes";
        // Writes the whole SaveInfo every time. There is no partial save.
        DataStorage.SaveBinData<SaveInfo>(SaveInfo.FileName, this.saveInfo, GameDataManager.SAVE_FILE_KEY);
    }

    public void Reset()
    {
        // Clears only what SaveInfo.Reset clears, then writes it to disk at once.
        saveInfo.Reset();
        Save();
    }

    public bool IsLike(uint key, bool isAlly = false)
    {
        // isAlly picks the ally list; otherwise the character list is searched.
        if (isAlly)
        {
            return saveInfo.ListAllyLike.Exists(delegate(uint element)
            {
                return element == key;
            });
        }
        else
        {
            return saveInfo.ListCharacterLike.Exists(delegate(uint element)
            {
                return element == key;
            });
        }
    }

    public bool AddLike(uint key, bool isAlly)
    {
        if (isAlly)
        {
            // Returns false with no change when the key is already present, so each list holds a
            // key at most once. Nothing is saved here.
            if (saveInfo.ListAllyLike.Exists(delegate(uint element)
            {
                return element == key;
            }))
            {
                return false;
            }
            saveInfo.ListAllyLike.Add(key);
        }
        else
        {
            if (saveInfo.ListCharacterLike.Exists(delegate(uint element)
            {
                return element == key;
            }))
            {
                return false;
            }
            saveInfo.ListCharacterLike.Add(key);
        }

        return true;
    }

    public bool RemoveLike(uint key, bool isAlly)
    {
        if (isAlly)
        {
            // Returns false when the key is absent. Otherwise the key is removed and true is
            // returned, without saving.
            if (!saveInfo.ListAllyLike.Exists(delegate(uint element)
            {
                return element == key;
            }))
            {
                return false;
            }
            saveInfo.ListAllyLike.Remove(key);
        }
        else
        {
            if (!saveInfo.ListCharacterLike.Exists(delegate(uint element)
            {
                return element == key;
            }))
            {
                return false;
            }
            saveInfo.ListCharacterLike.Remove(key);
        }
        return true;
    }

    public bool IsAutoPlay()
    {
        return saveInfo.autoPlay;
    }

    public void SetAutoPlay(bool autoPlay)
    {
        saveInfo.autoPlay = autoPlay;
    }

    public bool IsSpeedUp()
    {
        return saveInfo.speedUp;
    }

    public void SetSpeedUp(bool speedUp)
    {
        saveInfo.speedUp = speedUp;
    }

    public void SetIs60Fps(bool is60Fps)
    {
        saveInfo.is60Fps = is60Fps;
    }
    public bool Is60Fps()
    {
        return saveInfo.is60Fps;
    }

    public void SetLoginKind(int loginKind)
    {
        saveInfo.loginKind = loginKind;
    }

    public int IsLoginKind()
    {
        return saveInfo.loginKind;
    }

    public void SetOpenContents(int index, bool open)
    {
        // Index must be 0 to 5, because openContents has six entries.
        saveInfo.openContents[index] = open;
    }

    public bool IsOpenContents(int index)
    {
        return saveInfo.openContents[index];
    }

    public void UpdateCharacterRatingTime(uint id)
    {
        saveInfo.characterRatings[id] = TimeHelper.GetServerCurrentTime();
    }

    public bool isPossibleCharacterRatingTime(uint id)
    {
        // Allowed when no rating was recorded for this id, or when TimeHelper.IsChangeDay reports
        // a new day since the recorded time.
        return !saveInfo.characterRatings.ContainsKey(id) || TimeHelper.IsChangeDay(saveInfo.characterRatings[id]);
    }

    public void UpdateExosAllyPlayTime(uint id)
    {
        saveInfo.exosAlliesPlayTimes[id] = TimeHelper.GetServerCurrentTime();
    }

    public System.DateTime GetExosAllyPlayTime(uint id)
    {
        // The first request for an id stores a time backdated from the server time by twice the
        // server value times/sendAllyPointWithPlay, taken as minutes. For example, 30 gives 60
        // minutes earlier. Later calls return the stored time until UpdateExosAllyPlayTime
        // replaces it.
        if (!saveInfo.exosAlliesPlayTimes.ContainsKey(id))
        {
            int validSec = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithPlay");
            saveInfo.exosAlliesPlayTimes[id] = TimeHelper.GetServerCurrentTime().Subtract(System.TimeSpan.FromMinutes(validSec * 2));
        }
        return saveInfo.exosAlliesPlayTimes[id];
    }
}
