/*
 * Holds the client-side model of one player account: currencies, level and VIP experience,
 * stamina, nation skills, tutorial progress, characters, decks, equipment and material stacks,
 * completions, collection book, allies, mail, arena record, rebuy and monthly purchases, dungeon
 * ratings and special shops. The Hashtable constructor reads the login payload. Later server
 * responses are pushed in through the Setting* and Set* methods, which fill the lists and
 * dictionaries that the getters read. Some property setters have side effects: Exp and VipExp
 * recompute levels and can broadcast unlock notices, Stamina stamps recharge timestamps, and
 * LastDungeonID runs dungeon-clear sequences. When a friend's data is shown, SettingVisitUserInfos
 * swaps it in and must come before SettingSavedMyInfos, which swaps the owner's data back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class UserInfo
{
  /// <summary>
  /// Builds a local account from a nickname alone, with zero currencies, stamina 10, a character
  /// inventory limit of 25 and one empty deck. Exp is never assigned here, so Level stays 0 and
  /// none of the level or unlock logic runs.
  /// </summary>
  public UserInfo(string nickName)
  {
    UserType = EUserType.UserAlpha;
    Key = 0;
    Nickname = nickName;
    Gold = 0;
    Cash = 0;
    AllyPoint = 0;
    Gem = 0;
    DungeonTicket = 0;
    LastDungeonID = 0;
    DeckIndex = 0;
    // With Level 0, MaxStamina returns 0, so the setter's check "10 < 0" fails and
    // StaminaUpdatedTime keeps its default. PStamina's setter still reads MaxPStamina from
    // NetworkManager's server properties, so those must be reachable even for this local
    // constructor.
    Stamina = 10;
    PStamina = 10;
    MaxCharacterInventoryCount = 25;
    this.maxCurrentDeckCount = 1;
    this.TreasureIslandInfo = null;
    this.LastDungeonContentsOpenFlag = 0;
    this.UserLevelContentsOpenFlag = 0;

    // Field initializers run before this body, so listDeckInfo already exists. Clearing it and
    // adding MaxCurrentDeckCount (1) new decks, numbered from 0, leaves exactly one empty deck.
    listDeckInfo.Clear();
    // The array only stages the new decks. The list is what the deck getters read.
    DeckInfo[] d = new DeckInfo[MaxCurrentDeckCount];
    for (int i = 0; i < MaxCurrentDeckCount; ++i)
    {
      d[i] = new DeckInfo(i);
      listDeckInfo.Add(d[i]);
    }
  }

  #region make by data

  /// <summary>
  /// Static, so every UserInfo shares one portrait name. It is overwritten by each SetPortrait
  /// call, including the one in the login constructor.
  /// </summary>
  public static string Portrait = string.Empty;

  /// <summary>
  /// Builds the account from the login response. JSON numbers arrive boxed as long, so each one is
  /// unboxed as long and then narrowed. A missing required key yields null, and unboxing it throws.
  /// Only trophy, silver, guildKey, guildAlert and recommendation are read conditionally.
  /// </summary>
  public UserInfo(Hashtable data)
  {
    TreasureIslandInfo = null;
    Key = (uint)(long)data["userKey"];
    Nickname = (string)data["nickName"];
    Gold = (int)(long)data["gold"];
    Cash = (int)(long)data["cash"];
    // The Exp setter clamps to the USER_EXP cap and sets Level. The previous Level is 0 here, so
    // SetCurrentLevelByExp skips RefreshOpenContentsByUserLevelFlag during login.
    Exp = (int)(long)data["exp"];
    Gem = (int)(long)data["gem"];
    SkullRing = (int)(long)data["skullRing"];

    if (data.ContainsKey("trophy"))
      Trophy = (int)(long)data["trophy"];
    if (data.ContainsKey("silver"))
      Silver = (int)(long)data["silver"];
    if (data.ContainsKey("guildKey"))
      GuildKey = (int)(long)data["guildKey"];
    if (data.ContainsKey("guildAlert"))
      GuildAlert = (int)(long)data["guildAlert"];

    // Goes through the VipExp setter, which clamps to the last USER_VIP_EXP threshold and
    // recomputes VipLevel.
    VipExp = (int)(long)data["vipExp"];
    Profile = (string)data["profile"];
    AllyPoint = (int)(long)data["allyPoint"];
    SelectedNation = (int)(long)data["selectedNation"];
    Nations = (int)(long)data["nations"];
    // Level is already derived from Exp at this point, so the Stamina setter compares against a
    // real MaxStamina. Any timestamp it writes is then overwritten by the server value read a few
    // lines later.
    Stamina = (int)(long)data["stamina"];
    PStamina = (int)(long)data["pstamina"];
    ArenaTitle = (int)(long)data["arenaTitle"];
    // Any non-zero value differs from the initial 0, so the setter calls
    // AreaClearSequence.ClearDungeon(0, value) and ScenarioRoot.ClearDungeon(0) during login.
    LastDungeonID = (int)(long)data["lastDungeonID"];
    // Convert.ToDateTime parses with the current culture, so the server's timestamp strings must
    // be in a form that culture accepts.
    StaminaUpdatedTime = Convert.ToDateTime((string)data["staminaUpdatedTime"]);
    PStaminaUpdatedTime = Convert.ToDateTime((string)data["pstaminaUpdatedTime"]);
    SelectedDeckKey = (int)(long)data["selectedDeckKey"];
    LeaderCharacterKey = (uint)(long)data["leaderCharacterKey"];
    MaxCharacterInventoryCount = (int)(long)data["maxCharacterInventoryCount"];
    MaxItemInventoryCount = (int)(long)data["maxItemInventoryCount"];
    MaxCurrentDeckCount = (int)(long)data["maxDeckCount"];
    ReceiveAllyPointWithPlay = (int)(long)data["receiveAllyPointWithPlay"];
    ReceiveAllyPointCountWithPlay = (int)(long)data["receiveAllyPointCountWithPlay"];

    UserType = (EUserType)(int)(long)data["userType"];
    // loginDate and serverLoginTime both start at the current server time. IsChangeDayByAttendance
    // and UpdateServerLoginTime later compare against them to detect a day rollover.
    this.loginDate = TimeHelper.GetServerCurrentTime();
    this.serverLoginTime = TimeHelper.GetServerCurrentTime();
    this.DungeonRating = (string)data["dungeonRating"];
    // dungeonRetry and specialShop arrive as nested JSON strings and are decoded into Hashtables
    // that GetDungeonEnterCount and GetSpecialShop navigate.
    this.DungeonRetry = MiniJsonExtensions.hashtableFromJson((string)data["dungeonRetry"]);
    this.SpecialShop = MiniJsonExtensions.hashtableFromJson((string)data["specialShop"]);
    this.GameDBServerID = (int)(long)data["gameDBServerID"];
    this.CountryCode = (string)data["countryCode"];
    this.CountryCodeIndex = (int)(long)data["countryCodeIndex"];

    // A timestamp far in the past means the 60-second throttle in StaminaRestTimeToFull cannot
    // block the first refresh request.
    LastStaminaUpdateTime = Convert.ToDateTime("1900-01-01 00:00:00");
    // These flags allow the RestTimeToFull getters to send a refresh call. The getters set them to
    // false while a request is in flight.
    IsCheckStamina = true;
    IsCheckPStamina = true;
    // Casts the stored nation number to ENation so the shared static Portrait matches the selected
    // nation.
    SetPortrait((ENation)SelectedNation);

    // A UserType numeric value of 100 or more creates the log camera and stores 1 under LOG_CAMERA
    // in PlayerPrefs. Any lower value stores 0, so the preference follows the latest login.
    if ((int)UserType >= 100)
    {
      Root.Instance.CreateLogCamera();
      PlayerPrefs.SetInt("LOG_CAMERA", 1);
    }
    else
    {
      PlayerPrefs.SetInt("LOG_CAMERA", 0);
    }

    // Rebuy has only a setter. Assigning it parses the JSON into rebuyInfoList and appends monthly
    // items.
    Rebuy = (string)data["rebuy"];

    // An empty completions string leaves userCompletionsByJson as the empty Hashtable from its
    // initializer, so GetCompletionCount returns 0 for every term.
    string completionString = (string)data["completions"];
    if (completionString.Length > 0)
      userCompletionsByJson = MiniJsonExtensions.hashtableFromJson(completionString);

    TutorialPoint = (int)(long)data["tutorialPoint"];

    // getRecommendation is read only when recommendation is present. Without it, both default to
    // 0.
    if (data.ContainsKey("recommendation"))
    {
      Recommendation = (int)(long)data["recommendation"];
      GetRecommendation = (int)(long)data["getRecommendation"];
    }
    else
    {
      Recommendation = 0;
      GetRecommendation = 0;
    }

    // A null gameEvents becomes an empty list. Events with mainType 1 become login completions,
    // mainType 3 becomes shop completions, and other types are ignored.
    ArrayList events = data["gameEvents"] == null ? new ArrayList() : (ArrayList)data["gameEvents"];
    for (int i = 0; i < events.Count; ++i)
    {
      Hashtable eventData = (Hashtable)events[i];
      string storeType = (string)eventData["storeType"];
      string language = (string)eventData["language"];
      // mainType and subType are parsed through ToString, so either a boxed number or a string is
      // accepted.
      int mainType = int.Parse(eventData["mainType"].ToString());
      int subType = int.Parse(eventData["subType"].ToString());

      if (mainType == 1)
      {
        uint eventKey = uint.Parse(eventData["eventKey"].ToString());
        // The listCompletion lists start null, so GetCompletion finds only events added earlier in
        // this same loop. A repeated eventKey within one payload is therefore added once.
        if (GetCompletion(eventKey) != null)
          continue;

        string eventContents = (string)eventData["contents"];
        // The contents are decoded here only to require a JSON object. AddCompletionByLogin
        // decodes them again to read the reward fields.
        Hashtable contents = MiniJSON.jsonDecode(eventContents) as Hashtable;
        if (contents != null)
        {
          // AddCompletionByLogin can still drop the event when its storeType matches neither "all"
          // nor this build's store.
          AddCompletionByLogin(eventData);
        }
      }
      else if (mainType == 3)
      {
        uint eventKey = uint.Parse(eventData["eventKey"].ToString());
        if (GetCompletion(eventKey) != null)
          continue;

        string eventContents = (string)eventData["contents"];
        Hashtable contents = MiniJSON.jsonDecode(eventContents) as Hashtable;
        if (contents != null)
        {
          AddCompletionByShop(eventData);
        }
      }
    }
  }

  #endregion

  #region  넥션스킬

  /// <summary>
  /// Starts empty, so GetNationSkillLevelByIndex returns -1 and GetNationSkillAttackPower returns 0
  /// until NationSkill is assigned.
  /// </summary>
  private int[] nationSkillLevel = new int[0];
  /// <summary>
  /// Raw backing table. The NationSkill property below wraps it and is the one that rebuilds the
  /// per-slot level array.
  /// </summary>
  public Hashtable nationSkill { get; private set; }
  public int NationSkillUserLevel { get; set; }
  /// <summary>
  /// The setter sizes the level array as (max - min) / step + 1 from the server's "etc" values, and
  /// reads skillNo1, skillNo2 and so on. Example: min 10, max 80, step 5 gives 15 slots. If
  /// skillNo3 is the highest-numbered slot above 0, NationSkillUserLevel becomes 10 + 2*5 = 20.
  /// step must be nonzero or the division throws DivideByZeroException.
  /// </summary>
  public Hashtable NationSkill
  {
    get
    {
      return nationSkill;
    }
    set
    {
      nationSkill = value;
      int min = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMinUserLevel");
      int max = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMaxUserLevel");
      int step = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillUserLevelStep");

      nationSkillLevel = new int[(max - min) / step + 1];
      for (int i = 0; i < nationSkillLevel.Length; ++i)
      {
        // A null table fills every slot with 0. A non-null table must contain every skillNoN key,
        // because ToString on a missing entry throws.
        nationSkillLevel[i] = (value == null) ? 0 : int.Parse(value["skillNo" + (i + 1).ToString()].ToString());
        // NationSkillUserLevel is only raised here, never reset. If no slot is above 0, it keeps
        // whatever value it already had.
        if (nationSkillLevel[i] > 0)
          NationSkillUserLevel = min + i * step;
      }
    }
  }
  /// <summary>
  /// Indices outside 0..Length-1 return -1, including every index before NationSkill has been
  /// assigned.
  /// </summary>
  public int GetNationSkillLevelByIndex(int idx)
  {
    return idx <= -1 || idx >= nationSkillLevel.Length ? -1 : nationSkillLevel[idx];
  }
  /// <summary>
  /// Finds the skill's position in the selected nation's SKILL_ID list and uses that position as
  /// the slot index. Returns -1 when the nation, derived from the upper-cased ENation name, or the
  /// skill is not found.
  /// </summary>
  public int GetNationSkillLevelById(uint id)
  {
    DataNation nationData = DataNation.GetByEnumID(((ENation)SelectedNation).ToString().ToUpper());
    if (nationData != null)
    {
      for (int i = 0; i < nationData.GetSKILL_IDCount(); ++i)
      {
        DataSkill data = nationData.GetSKILL_ID(i);
        if (data != null && data.GetID() == id)
          return GetNationSkillLevelByIndex(i);
      }
    }
    return -1;
  }
  /// <summary>
  /// An index beyond the array updates only the Hashtable. nationSkill must be non-null. The level
  /// is stored as a string, matching how the NationSkill setter parses it back with ToString.
  /// </summary>
  public void SetNationSkillLevelByIndex(int idx, int level)
  {
    if (idx < nationSkillLevel.Length)
    {
      nationSkillLevel[idx] = level;
    }
    nationSkill["skillNo" + (idx + 1).ToString()] = level.ToString();
  }

  //인벤토리를 통해서 바로 스킬을 활성화시켜줄때
  public List<DataSkill> GetHaveNationSkillList()
  {
    // Collects the selected nation's skills whose unlock level, min + i*step, is at or below the
    // NationSkillUserLevel of Root.Instance.UserInfo. Example: min 10, step 5 and
    // NationSkillUserLevel 20 yields indices 0, 1 and 2.
    List<DataSkill> list = new List<DataSkill>();

    ENation nation = ((ENation)SelectedNation);
    DataNation dataNation = DataNation.GetByEnumID(nation.ToString().ToUpper());
    if (dataNation != null)
    {
      int min = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMinUserLevel");
      int step = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillUserLevelStep");

      for (int i = 0; i < dataNation.GetSKILL_IDCount(); ++i)
      {
        DataSkill ds = dataNation.GetSKILL_ID(i);
        // A null entry logs an error and stops the scan, so later skills of that nation are never
        // returned.
        if (ds == null)
        {
          Debug.LogError("Wrong Nation Setting : index " + i);
          break;
        }
        int level = min + i * step;
        if (Root.Instance.UserInfo.NationSkillUserLevel >= level)
          list.Add(ds);
      }
    }
    return list;
  }
  /// <summary>
  /// Adds 0.066667 times GameHelper's grow value for every slot whose level is above 0. Example:
  /// two unlocked slots with grow values a and b give 0.066667 * (a + b).
  /// </summary>
  public float GetNationSkillAttackPower()
  {
    float constValue = 0.066667f;
    float totalValue = 0f;
    for (int i = 0; i < nationSkillLevel.Length; ++i)
    {
      if (nationSkillLevel[i] > 0)
      {
        totalValue += constValue * GameHelper.GetSkillLevelGrowValue(nationSkillLevel[i]);
      }
    }
    return totalValue;
  }
  #endregion

  #region Tutorial
  /// <summary>
  /// Holds -1 while a RestoreTutorial request is in flight. The server's reply then replaces it.
  /// </summary>
  public int TutorialPoint { get; set; }

  /// <summary>
  /// Complete once TutorialPoint reaches the server's "maxes"/"tutorialPoint" value. If server
  /// properties are unavailable the limit is 6, so points 0 to 5 count as in progress.
  /// </summary>
  public bool isCompleteTutorial
  {
    get
    {
      int limitTutorialPoint = 6;   //tutorial point start as 0~5
      if (NetworkManager.Instance != null && NetworkManager.Instance.ServerProperty != null)
        limitTutorialPoint = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "tutorialPoint");
      return TutorialPoint >= limitTutorialPoint;
    }
  }

  /// <summary>
  /// Sends the UI's next point only when it differs from the stored one. TutorialPoint changes only
  /// in the callback, to whatever the server returns. The elapsed time is sent truncated to whole
  /// units.
  /// </summary>
  public void SaveTutorial(float time)
  {
    if (Root.Instance.tutorialUIManager != null)
    {
      if (Root.Instance.tutorialUIManager.currentPointIndex + 1 != TutorialPoint)
      {
        NetworkManager.Instance.Call((Hashtable data) =>
            {
              TutorialPoint = (int)(long)data["tutorialPoint"];
            }, "UserService.saveTutorial", Root.Instance.tutorialUIManager.currentPointIndex + 1, (int)time);
      }
    }
  }

  /// <summary>
  /// Setting -1 at once makes isCompleteTutorial false and makes any comparison with the old point
  /// fail until the server's reply arrives. Nothing is sent when the point is already equal.
  /// </summary>
  public void RestoreTutorial(int point)
  {
    if (TutorialPoint != point)
    {
      TutorialPoint = -1;
      NetworkManager.Instance.Call((Hashtable data) =>
          {
            TutorialPoint = (int)(long)data["tutorialPoint"];
          }, "UserService.saveTutorial", point);
    }
  }

  /// <summary>
  /// Skipping restores to the server's maximum point, so isCompleteTutorial becomes true once the
  /// reply lands.
  /// </summary>
  public void SkipTutorial()
  {
    RestoreTutorial(NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "tutorialPoint"));
  }
  #endregion

  #region level

  private int vipExp;
  private int exp;

  public int VipLevel { get; private set; }

  /// <summary>
  /// Clamps to the top USER_VIP_EXP threshold before recomputing VipLevel, so VipExp never exceeds
  /// that threshold after assignment.
  /// </summary>
  public int VipExp
  {
    get { return vipExp; }
    set
    {
      vipExp = value;
      if (vipExp > GetMaxVipLevelExp())
      {
        vipExp = GetMaxVipLevelExp();
      }
      SetCurrentVipLevelByVipExp();
    }
  }

  public int GetMaxVipLevelExp()
  {
    // GetMAX_LEVEL() - 1 is the zero-based index of the last threshold. Example: a max level of 10
    // reads GetLEVEL(9).
    int maxExp = DataBalance.GetByEnumID("USER_VIP_EXP").GetLEVEL(DataBalance.GetByEnumID("USER_VIP_EXP").GetMAX_LEVEL() - 1);
    return maxExp;
  }

  public int Level { get; private set; }

  /// <summary>
  /// The Exp setter clamps to the same cap, so equality is the normal way this becomes true.
  /// </summary>
  public bool IsMaxLevel()
  {
    if (exp >= GetMaxLevelExp())
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Every assignment, including AddExp, clamps to GetMaxLevelExp and then runs
  /// SetCurrentLevelByExp with its level-up notices.
  /// </summary>
  public int Exp
  {
    get { return exp; }
    set
    {
      exp = value;
      if (exp > GetMaxLevelExp())
      {
        exp = GetMaxLevelExp();
      }
      SetCurrentLevelByExp();
    }
  }

  public int GetMaxLevelExp()
  {
    int maxExp = DataBalance.GetByEnumID("USER_EXP").GetLEVEL(DataBalance.GetByEnumID("USER_EXP").GetMAX_LEVEL() - 1);
    return maxExp;
  }

  /// <summary>
  /// Reads the threshold at index Level - 1, so it requires Level of at least 1.
  /// </summary>
  public int GetCurrentUserLevelMaxExp()
  {
    return DataBalance.GetByEnumID("USER_EXP").GetLEVEL(Level - 1);
  }

  /// <summary>
  /// Divides total exp by the current level's threshold. Example: exp 150 and threshold 200 give
  /// 0.75. Level must be at least 1 for the threshold lookup.
  /// </summary>
  public float GetDeltaMaxExp()
  {
    return (float)exp / GetCurrentUserLevelMaxExp();
  }

  public int SelectedNation { get; set; }

  /// <summary>
  /// Bitmask of owned nations, where nation n uses bit n - 1. See AddNation and HaveNation.
  /// </summary>
  public int Nations { get; set; }

  #endregion

  // server persist
  public uint Key { get; private set; }

  public EUserType UserType { get; set; }

  public int Gold { get; set; }

  /// <summary>
  /// The private setter means Cash changes only through SetCash, SetGoldAndCash, SetGoods and the
  /// purchase methods that subtract server prices.
  /// </summary>
  public int Cash { get; private set; }

  public int AllyPoint { get; private set; }

  public int Gem { get; set; }

  public int SkullRing { get; set; }

  public int Trophy { get; set; }

  public int Silver { get; set; }

  public int GuildKey { get; set; }

  public int GuildAlert { get; set; }

  public int DungeonTicket { get; private set; }

  public string Nickname { get; private set; }

  public string Profile { get; private set; }

  /// <summary>
  /// Proxies the bundleCount of the EventMaterial-type material stack whose id equals
  /// HotTime.CurrentEventItemID. The getter returns 0 when no stack matches. The setter updates
  /// every matching stack and creates none, so the value is lost when the stack is absent.
  /// </summary>
  public int EventMaterial
  {
    get
    {
      List<InvenItem> list = GetMaterialItemListByType(EMaterialType.EventMaterial);
      if (list.Count > 0)
      {
        foreach (InvenItem i in list)
        {
          if (i.id == HotTime.CurrentEventItemID)
          {
            return i.bundleCount;
          }
        }
        return 0;
      }
      return 0;
    }
    set
    {
      List<InvenItem> list = GetMaterialItemListByType(EMaterialType.EventMaterial);
      if (list.Count > 0)
      {
        foreach (InvenItem i in list)
        {
          if (i.id == HotTime.CurrentEventItemID)
          {
            i.bundleCount = value;
          }
        }
      }
    }
  }

  private int _stamina;
  /// <summary>
  /// Stamps StaminaUpdatedTime with server time only when stamina drops from at or above MaxStamina
  /// to below it. Example: with a max of 50, going 50 to 45 stamps the time, but 45 to 40 does not.
  /// </summary>
  public int Stamina
  {
    get
    {
      return _stamina;
    }
    set
    {
      if (_stamina >= MaxStamina && value < MaxStamina)
      {
        StaminaUpdatedTime = TimeHelper.GetServerCurrentTime();
      }

      _stamina = value;
    }
  }

  private int _pstamina;
  /// <summary>
  /// Same rule as Stamina, but the cap comes from the server's "maxes"/"pstamina" value.
  /// </summary>
  public int PStamina
  {
    get
    {
      return _pstamina;
    }
    set
    {
      if (_pstamina >= MaxPStamina && value < MaxPStamina)
      {
        PStaminaUpdatedTime = TimeHelper.GetServerCurrentTime();
      }

      _pstamina = value;
    }
  }

  public int ArenaTitle { get; set; }

  public int ReceiveAllyPointWithPlay { get; private set; }

  public int ReceiveAllyPointCountWithPlay { get; private set; }

  /// <summary>
  /// Recharge timers are read by the RestTimeToFull getters. They are written by the stamina
  /// setters, the constructor and the refresh callbacks.
  /// </summary>
  public DateTime StaminaUpdatedTime { get; private set; }

  public DateTime PStaminaUpdatedTime { get; private set; }

  public DateTime AllyReceiveTime { get; private set; }

  public DateTime MailReceiveTime { get; private set; }

  // not server persist status
  private int _LastDungeonID;
  /// <summary>
  /// Assigning a different id runs AreaClearSequence.ClearDungeon with the previous and new ids and
  /// ScenarioRoot.ClearDungeon with the previous id. Assigning the same id does nothing.
  /// </summary>
  public int LastDungeonID
  {
    get { return _LastDungeonID; }
    set
    {
      if (_LastDungeonID != value)
      {
        int preDungeonID = _LastDungeonID;
        _LastDungeonID = value;

        AreaClearSequence.ClearDungeon((uint)preDungeonID, (uint)value);
        ScenarioRoot.ClearDungeon((uint)preDungeonID);
      }
    }
  }

  /// <summary>
  /// Writes the backing field directly so that visit swaps change the id without triggering clear
  /// sequences.
  /// </summary>
  public void SetLastDungeonIDWithoutAreaClearSequence(int id)
  {
    _LastDungeonID = id;
  }

  public DateTime loginDate { get; set; }

  public DateTime serverLoginTime { get; private set; }

  public string DungeonRating { get; set; }

  public Hashtable DungeonRetry { get; set; }

  public Hashtable SpecialShop { get; set; }

  public int DeckIndex { get; set; }

  public int SelectedDeckKey { get; set; }

  // not server persist
  public uint LeaderCharacterKey { get; set; }

  public int GameDBServerID { get; set; }

  public string CountryCode { get; set; }

  public int CountryCodeIndex { get; set; }


  #region deck info

  /// <summary>
  /// A public field, so outside code can write it directly even though the property setter is
  /// private.
  /// </summary>
  public int maxCurrentDeckCount;
  public int MaxCurrentDeckCount
  {
    get { return maxCurrentDeckCount; }
    private set { this.maxCurrentDeckCount = value; }
  }

  /// <summary>
  /// Counts actual decks. It can differ from MaxCurrentDeckCount, which comes from the server's
  /// maxDeckCount and is adjusted by visits and AddNewDeckInfo.
  /// </summary>
  public int MaxDeckCount
  {
    get { return listDeckInfo.Count(); }
  }

  #endregion

  public int MaxClearDungeonCount { get; private set; }

  public int Recommendation { get; set; }
  public int GetRecommendation { get; private set; }

  /// <summary>
  /// Both constructors leave this null.
  /// </summary>
  public TreasureIslandInfo TreasureIslandInfo;

  #region user level contents open state

  /// <summary>
  /// Bit i is set when (EContentsByLastDungeon)i is enterable. Only InitializeOpenContentsFlag sets
  /// bits, and nothing shown clears them.
  /// </summary>
  public int LastDungeonContentsOpenFlag;

  /// <summary>
  /// Bit i is set once (EContentsByUserLevel)i is open. RefreshOpenContentsByUserLevelFlag skips
  /// set bits, so each unlock notice fires at most once per instance.
  /// </summary>
  private int UserLevelContentsOpenFlag;

  /// <summary>
  /// Records every content value from 0 to 31 that is already open, with message boxes suppressed,
  /// so a later refresh announces only new unlocks. Level, LastDungeonID and the nation skill data
  /// must be loaded first. Bits are only ORed in, never cleared.
  /// </summary>
  public void InitializeOpenContentsFlag()
  {
    for (int i = 0; i < 32; ++i)
    {
      if (IsEnterContentByLastDungeon((EContentsByLastDungeon)i, false))
        LastDungeonContentsOpenFlag |= (1 << ((int)i & 31));
    }
    for (int i = 0; i < 32; ++i)
    {
      if (IsOpenContentByUserLevel((EContentsByUserLevel)i))
        UserLevelContentsOpenFlag |= (1 << ((int)i & 31));
    }
  }

  #region LastDungeonOpenContent
  /// <summary>
  /// Force-open mode returns true. Otherwise content is enterable when LastDungeonID exceeds the id
  /// of the dungeon mapped to it. Example: mapped id 1005 and LastDungeonID 1006 gives true, while
  /// 1005 gives false.
  /// </summary>
  public bool IsEnterContentByLastDungeon(EContentsByLastDungeon contents, bool showMessageBox = true)
  {
    if (Root.Instance.GetIsForceOpenContents())
      return true;

    string stringEnum = GameHelper.GetDungeonEnumIDByOpenContent(contents);
    DataDungeon data = DataDungeon.GetByEnumID(stringEnum);
    bool isEnter = (data != null && LastDungeonID > data.GetID());
    // A known but locked dungeon shows the localized requirement message with the dungeon's name.
    // An unmapped content shows the under-construction alert instead. Both are shown only when
    // showMessageBox is true.
    if (data != null && isEnter == false && showMessageBox != false)
    {
      MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM",
          string.Format(Localization.instance.Get("MSG_ERROR_ENTER_SPECIALSHOP_LASTDUNGEON_ID"), data.GetNAME()),
          "CONFIRM", null, string.Empty);
    }
    else if (data == null && isEnter == false)
    {
      if (showMessageBox)
      {
        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT",
            "ERROR_GAME_UNDER_CONSTRUCTION", "CONFIRM", null, string.Empty);
      }
    }
    return isEnter;
  }
  #endregion

  #region UserLevelOpenContent

  /// <summary>
  /// Force-open mode returns true. NormalShop opens when the first Normal special shop's level
  /// limit is at or below Level. Values with no branch stay false.
  /// </summary>
  public bool IsOpenContentByUserLevel(EContentsByUserLevel contents)
  {
    if (Root.Instance.GetIsForceOpenContents())
      return true;

    bool isOpen = false;
    if (contents == EContentsByUserLevel.NormalShop)
    {
      List<DataSpecialShop> shopDataList = GameHelper.GetSpecialShopListByType(ESpecialShopType.Normal);
      isOpen = (shopDataList.Count > 0 && shopDataList[0].GetLIMIT_USER_LEVEL() <= Level);
    }
    else if (contents >= EContentsByUserLevel.NationSkill_0 && contents <= EContentsByUserLevel.NationSkill_14)
    {
      int min = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMinUserLevel");
      int step = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillUserLevelStep");
      // NationSkill_N has the numeric value N+1, so skill N unlocks at min +
      // N*step. Example: min 10, step 5 gives 10, 15, 20 and so on.
      int nationSkillOpenUserLevel = min + ((int)contents - 1) * step;
      // The lower bound is the previous skill's unlock level, or 0 for the first skill. Example:
      // min 10, step 5 and NationSkill_2 give open level 20 and lower bound 15. Level 22 with
      // NationSkillUserLevel 15 is open. NationSkillUserLevel 20 (already taken) or 10 (previous
      // not reached) is not.
      int nationSkillOpenUserLevelMin = nationSkillOpenUserLevel <= min ? 0 : nationSkillOpenUserLevel - step;
      isOpen = (Level >= nationSkillOpenUserLevel && NationSkillUserLevel < nationSkillOpenUserLevel && NationSkillUserLevel >= nationSkillOpenUserLevelMin);
    }
    else if (contents == EContentsByUserLevel.HeroTournament)
    {
      // Returns directly, so this case does not depend on the flags or isOpen.
      int heroTournamenUserLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "maxes", "heroTournamentLimitUserLevel" });

      return Level >= heroTournamenUserLevel;
    }
    return isOpen;
  }

  /// <summary>
  /// Re-checks only contents whose bit is still clear. Each newly open one gets its bit set and a
  /// push notice for NormalShop, nation skills or HeroTournament. OnShowNotice is broadcast on
  /// every call, even when nothing newly opened.
  /// </summary>
  public void RefreshOpenContentsByUserLevelFlag()
  {
    for (int i = 0; i < 32; ++i)
    {
      int flagValue = UserLevelContentsOpenFlag & (1 << i);
      if (flagValue == 0)
      {
        if (IsOpenContentByUserLevel((EContentsByUserLevel)i))
        {
          UserLevelContentsOpenFlag |= (1 << (i & 31));
          if ((EContentsByUserLevel)i == EContentsByUserLevel.NormalShop)
          {
            // The notice text comes from a localization key built from the enum name, with a fixed
            // suffix appended after ';'.
            Messenger<string>.Broadcast("OnPushNotice", Localization.instance.Get("UI_LABEL_OPEN_NOTICE_" + ((EContentsByUserLevel)i).ToString()) + ";Magi", MessengerMode.DONT_REQUIRE_LISTENER);
          }
          else if ((EContentsByUserLevel)i >= EContentsByUserLevel.NationSkill_0 && (EContentsByUserLevel)i <= EContentsByUserLevel.NationSkill_14)
          {
            DataNation nationData = DataNation.GetByEnumID(((ENation)SelectedNation).ToString().ToUpper());
            if (nationData != null)
            {
              // Enum distance from NationSkill_0 gives the nation's zero-based skill index.
              DataSkill skillData = nationData.GetSKILL_ID(i - (int)EContentsByUserLevel.NationSkill_0);
              if (skillData != null)
              {
                string str = string.Format(Localization.instance.Get("UI_LABEL_OPEN_NOTICE_NATION_SKILL"), skillData.GetNAME());
                Messenger<string>.Broadcast("OnPushNotice", str, MessengerMode.DONT_REQUIRE_LISTENER);
              }
            }
          }
          else if ((EContentsByUserLevel)i == EContentsByUserLevel.HeroTournament)
          {
            Messenger<string>.Broadcast("OnPushNotice", Localization.instance.Get("UI_LABEL_OPEN_NOTICE_" + ((EContentsByUserLevel)i).ToString()) + ";Arena", MessengerMode.DONT_REQUIRE_LISTENER);
          }
        }
      }
    }
    Messenger.Broadcast("OnShowNotice", MessengerMode.DONT_REQUIRE_LISTENER);
  }
  #endregion
  #endregion UserLevelOpenContent


  #region user Info

  /// <summary>
  /// prevLevel &gt; 0 keeps the first assignment at login, when Level is 0, from announcing
  /// unlocks. Only a rise in level refreshes the flags. UIRemind and XSPartyTrack receive both
  /// levels on every call, even when they are equal.
  /// </summary>
  public void SetCurrentLevelByExp()
  {
    int prevLevel = Level;
    Level = GameHelper.GetUserLevel(Exp);
    if (prevLevel > 0 && Level > prevLevel)
    {
      RefreshOpenContentsByUserLevelFlag();
    }

    UIRemind.Invoke_LevelUp(prevLevel, Level);
    XSPartyTrack.SendEvent_UserLevelUp(prevLevel, Level);
  }

  /// <summary>
  /// VipLevel becomes one more than the highest threshold index reached, or 0 below the first
  /// threshold. Example: thresholds [100, 300, 600] and VipExp 350 stop at i = 1, giving VipLevel
  /// 2.
  /// </summary>
  public void SetCurrentVipLevelByVipExp()
  {
    VipLevel = 0;

    DataBalance vipExpBalanceData = DataBalance.GetByID(1100012);     // 1100012 vip exp id
    for (int i = vipExpBalanceData.GetLEVELCount() - 1; i >= 0; --i)
    {
      if (VipExp >= vipExpBalanceData.GetLEVEL(i))
      {
        VipLevel = (i + 1);
        break;
      }
    }
  }

  /// <summary>
  /// Computes a level for any exp value through GameHelper without touching VipLevel or VipExp.
  /// </summary>
  public int GetVipLevelByExp(int exp)
  {
    return GameHelper.CalculateLevel(1100012, exp); // 1100012 vip exp id
  }

  /// <summary>
  /// Only the five listed nations change the shared Portrait. Any other value leaves the previous
  /// name in place.
  /// </summary>
  public static void SetPortrait(ENation nation)
  {
    switch (nation)
    {
      case ENation.SaintWest:
        Portrait = "Rachel";
        break;
      case ENation.Green:
        Portrait = "basori";
        break;
      case ENation.Wasted:
        Portrait = "baraka";
        break;
      case ENation.Estoris:
        Portrait = "siakan";
        break;
      case ENation.Marinos:
        Portrait = "rera";
        break;
    }
  }

  #endregion user Info


  #region Visit

  // 친구의 정보 보기 할때 저장해야 하는 정보들 ( 이상한 의도로 UserInfo의 정보 건들지 못하게 하는대 힘을 받기 위해 비슷하게 만드는 전투덱 정보 보려고 코딩은 아군 보기쪽이 먼저임.)
  protected SavedMyInfos savedMyInfos = new SavedMyInfos();
  /// <summary>
  /// Holds the owner's own data while a friend's data occupies this instance, between
  /// SettingVisitUserInfos and SettingSavedMyInfos.
  /// </summary>
  public SavedMyInfos SavedMyInfos
  {
    get { return savedMyInfos; }
  }

  /// <summary>
  /// First saves the owner's scalar fields, then overwrites them with the friend's string-encoded
  /// values. Level and exp are written directly, bypassing the Exp setter, so no clamping, level-up
  /// events or unlock notices occur. Then it saves and replaces the lists, nation skill and
  /// equipment.
  /// </summary>
  public void SettingVisitUserInfos(Hashtable datas)
  {
    savedMyInfos.deckIndex = DeckIndex;
    savedMyInfos.selectedDeckKey = SelectedDeckKey;
    savedMyInfos.arenaTitle = ArenaTitle;
    savedMyInfos.lastDungeonID = LastDungeonID;
    savedMyInfos.nickName = Nickname;
    savedMyInfos.profile = Profile;
    savedMyInfos.maxCurrentDeckCount = MaxCurrentDeckCount;
    savedMyInfos.selectedNation = SelectedNation;
    savedMyInfos.level = Level;
    savedMyInfos.exp = this.exp;

    // 친구 데이타를 적용시키자.
    Hashtable userInfo = (Hashtable)datas["userInfo"];
    // SelectedDeckKey must be set before SettingDeckInfos runs, because that method picks
    // DeckIndex by matching this key.
    SelectedDeckKey = int.Parse((string)userInfo["selectedDeckKey"]);
    ArenaTitle = int.Parse((string)userInfo["arenaTitle"]);
    // 저장해놨던 값으로 바꾸지 말고...
    SetLastDungeonIDWithoutAreaClearSequence(int.Parse((string)userInfo["lastDungeonID"]));
    this.Nickname = (string)userInfo["nickName"];
    this.Profile = (string)userInfo["profile"];
    this.SelectedNation = int.Parse((string)userInfo["selectedNation"]);
    this.Level = GameHelper.GetUserLevel(int.Parse((string)userInfo["exp"]));
    this.exp = int.Parse((string)userInfo["exp"]);

    // AddRange copies the element references into the saved lists. The live lists can then be
    // cleared without losing the owner's CharInfo and DeckInfo objects. Swapping the order would
    // empty both.
    savedMyInfos.listCharInfo.Clear();
    savedMyInfos.listDeckInfo.Clear();
    savedMyInfos.listCharInfo.AddRange(listCharInfo);
    savedMyInfos.listDeckInfo.AddRange(listDeckInfo);
    savedMyInfos.charNewCount = CharInfo.newLableCount;
    // The old table reference is kept before the NationSkill setter replaces it and rebuilds the
    // slot array from the friend's table. NationSkillUserLevel is saved separately because that
    // setter only raises it.
    savedMyInfos.nationSkill = nationSkill;
    savedMyInfos.NationSkillUserLevel = NationSkillUserLevel;

    // friends character and deckInfo
    // 친구 캐릭터 정보.
    // 친구는 장비 해놓은 모든 캐릭터 정보를 보낸다.
    NationSkill = (Hashtable)datas["nationSkill"];
    Debug.LogError("restore my :" + MiniJsonExtensions.toJson(nationSkill) + " NSLEVEL " + savedMyInfos.NationSkillUserLevel);
    Debug.LogError("my :" + MiniJsonExtensions.toJson(savedMyInfos.nationSkill) + ", friend :" + MiniJsonExtensions.toJson(NationSkill));

    listCharInfo.Clear();
    listDeckInfo.Clear();
    // SettingCharacterInfos resets CharInfo.newLableCount to 0, which is why the owner's count is
    // saved above first.
    SettingCharacterInfos((ArrayList)datas["characters"]);
    SettingDeckInfos((ArrayList)datas["decks"]);

    // Aligns the deck cap with the friend's deck count, so that GetCurrentDeckInfo(int) and
    // OnMoveCharInfoToDeck bound-check against it.
    this.MaxCurrentDeckCount = listDeckInfo.Count;

    // Each equip row is parsed again for every character, and it is attached only where its
    // characterKey matches. The friend's items go into each CharInfo's equipList, not into
    // listEquipItemInfo.
    ArrayList equipItemList = (ArrayList)datas["equipItems"];
    if (equipItemList != null)
    {
      for (int i = 0; i < listCharInfo.Count; ++i)
      {
        listCharInfo[i].equipList.Clear();
        for (int j = 0; j < equipItemList.Count; ++j)
        {
          Hashtable equipItemHash = (Hashtable)equipItemList[j];

          EquipItem ei = new EquipItem();
          ei.SetEquipItem(equipItemHash);
          if (ei.characterKey == listCharInfo[i].Key)
          {
            listCharInfo[i].equipList.Add(ei);
            listCharInfo[i].IsSettingEquipItem = true;
          }
        }
      }
    }
  }
  /// <summary>
  /// Reverses SettingVisitUserInfos and depends on it having filled savedMyInfos. Otherwise the
  /// live lists would be replaced by empty ones. The dungeon id goes back without clear sequences,
  /// and Level and exp are written without the Exp setter.
  /// </summary>
  public void SettingSavedMyInfos()
  {
    CharInfo.newLableCount = savedMyInfos.charNewCount;

    this.listCharInfo.Clear();
    this.listCharInfo.AddRange(savedMyInfos.listCharInfo);
    this.listDeckInfo.Clear();
    this.listDeckInfo.AddRange(savedMyInfos.listDeckInfo);
    this.DeckIndex = savedMyInfos.deckIndex;
    this.SelectedDeckKey = savedMyInfos.selectedDeckKey;
    this.ArenaTitle = savedMyInfos.arenaTitle;
    this.SetLastDungeonIDWithoutAreaClearSequence(savedMyInfos.lastDungeonID);
    this.Nickname = savedMyInfos.nickName;
    this.Profile = savedMyInfos.profile;
    this.MaxCurrentDeckCount = savedMyInfos.maxCurrentDeckCount;
    this.SelectedNation = savedMyInfos.selectedNation;
    this.Level = savedMyInfos.level;
    this.exp = savedMyInfos.exp;
    NationSkill = savedMyInfos.nationSkill;
    // Runs after the NationSkill setter, which may have raised NationSkillUserLevel from the
    // restored table, so the saved value wins.
    NationSkillUserLevel = savedMyInfos.NationSkillUserLevel;
    Debug.LogError("restore my :" + MiniJsonExtensions.toJson(nationSkill) + " NSLEVEL " + savedMyInfos.NationSkillUserLevel);
  }

  #endregion



  #region characterInfo

  /// <summary>
  /// Appends to listCharInfo without clearing it, skipping ids that have no DataActor after logging
  /// them. It then sorts the whole list by the user's CharacterListAlign preference.
  /// </summary>
  public void SettingCharacterInfos(ArrayList characters)
  {
    CharInfo.newLableCount = 0;
    for (int i = 0; i < characters.Count; ++i)
    {
      Hashtable d = (Hashtable)characters[i];
      uint characterID = uint.Parse((string)d["characterID"]);
      if (isValidCharacterData(characterID))
      {
        CharInfo charInfo = new CharInfo(uint.Parse((string)d["characterKey"]), characterID);
        GameHelper.SetCharInfoByHashtable(charInfo, d);
        listCharInfo.Add(charInfo);
      }
    }
    GameHelper.Sort(ref listCharInfo, SettingPrefs.Instance.CharacterListAlign);
  }

  #endregion

  #region Inven.
  #region item

  /// <summary>
  /// Jewel items live in the equipment list as JewelItem instances. Material rows with equipment
  /// ids are also routed here by SettingMaterialItems.
  /// </summary>
  protected List<EquipItem> listEquipItemInfo = new List<EquipItem>();
  protected List<MaterialItem> listMaterialItemInfo = new List<MaterialItem>();

  /// <summary>
  /// Routes by goods type, and the count is absolute. Equipment reuses the key of an unequipped,
  /// state-0, positive stack with the same id, and materials reuse any stack with the same id.
  /// Example: material id 5 held under key 7 gets the new count on key 7, whatever key was passed.
  /// Other goods types are ignored.
  /// </summary>
  public void UpsertItem(uint key, uint id, int count)
  {
    if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Equipment)
    {
      EquipItem og = GetDontEquipedItemByID(id);
      if (og != null)
      {
        UpsertEquipItem(og.key, id, count);
      }
      else
      {
        UpsertEquipItem(key, id, count);
      }
    }
    else if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Material)
    {
      MaterialItem og = GetMaterialItemByID(id);
      if (og != null)
      {
        UpsertMaterialItem(og.key, id, count);
      }
      else
      {
        UpsertMaterialItem(key, id, count);
      }
    }
  }

  /// <summary>
  /// Looks only at unequipped stacks (characterKey 0). A count of 0 or less removes the stack. A
  /// stack that was at 0 or less gets its new flag again when refilled. An unknown key goes to
  /// AddNewEquipItem.
  /// </summary>
  public void UpsertEquipItem(uint key, uint id, int count)
  {
    EquipItem ei = GetEquipItem(key, 0);
    if (ei != null)
    {
      if (count <= 0)
      {
        ei.SetNewFlag(false);
        listEquipItemInfo.Remove(ei);
      }
      else
      {
        if (ei.bundleCount <= 0)
        {
          ei.SetNewFlag(true);
        }
        ei.bundleCount = count;
      }
    }
    else
    {
      AddNewEquipItem(key, id, count);
    }
  }

  /// <summary>
  /// Same absolute-count rule as UpsertEquipItem, but a refilled material stack does not get its
  /// new flag reset.
  /// </summary>
  public void UpsertMaterialItem(uint key, uint id, int count)
  {
    MaterialItem ei = GetMaterialItem(key);
    if (ei != null)
    {
      if (count <= 0)
      {
        ei.SetNewFlag(false);
        listMaterialItemInfo.Remove(ei);
      }
      else
      {
        ei.bundleCount = count;
      }
    }
    else
    {
      AddNewMaterialItem(key, id, count);
    }

  }

  /// <summary>
  /// Unlike AddNewEquipItem, this skips the id lookup, jewel subclassing, merging and book
  /// registration, and always appends a plain EquipItem marked new.
  /// </summary>
  public EquipItem AddNewEquipItemByEquiped(uint key, uint id, int count)
  {
    EquipItem ei = new EquipItem(key, id, count);
    this.listEquipItemInfo.Add(ei);
    ei.SetNewFlag(true);

    return ei;
  }

  /// <summary>
  /// Returns null for ids missing from DataEquipment. The count is added to an existing unequipped
  /// stack with the same key. Otherwise a JewelItem or an EquipItem is created and flagged new.
  /// Either way the id is registered in the item book, where AddToBook leaves existing entries
  /// alone.
  /// </summary>
  public EquipItem AddNewEquipItem(uint key, uint id, int count)
  {
    if (isValidEquipItemData(id))
    {
      EquipItem ei = GetEquipItem(key, 0);
      if (ei == null)
      {
        if (EquipItem.isJewelClass(id))
        {
          ei = new JewelItem(key, id, count);
        }
        else
        {
          ei = new EquipItem(key, id, count);
        }

        if (ei != null)
        {
          listEquipItemInfo.Add(ei);
          ei.SetNewFlag(true);
        }
      }
      else
      {
        ei.bundleCount = ei.bundleCount + count;
      }

      AddToBook(id, false);

      return ei;
    }

    return null;
  }

  /// <summary>
  /// Same merge-or-create rule as AddNewEquipItem for materials, without jewel handling or a book
  /// entry.
  /// </summary>
  public MaterialItem AddNewMaterialItem(uint key, uint id, int count)
  {
    if (isValidMaterialItemData(id))
    {
      MaterialItem ei = GetMaterialItem(key);
      if (ei == null)
      {
        ei = new MaterialItem(key, id, count);
        listMaterialItemInfo.Add(ei);
        ei.SetNewFlag(true);
      }
      else
      {
        ei.bundleCount = ei.bundleCount + count;
      }

      return ei;
    }

    return null;
  }

  /// <summary>
  /// Appends without clearing, so calling it twice duplicates entries. A null list is ignored.
  /// </summary>
  public void SettingEquipItems(ArrayList items)
  {
    if (items == null)
    {
      return;
    }

    for (int i = 0; i < items.Count; ++i)
    {
      EquipItem ei = new EquipItem();
      ei.SetEquipItem((Hashtable)items[i]);

      listEquipItemInfo.Add(ei);
    }
  }

  /// <summary>
  /// Resets InvenItem.newCount and appends without clearing. Rows whose id is an equipment id
  /// become EquipItem or JewelItem stacks in the equipment list. Ids with no data row are logged
  /// and skipped. Fields are parsed through ToString, so numbers and strings are both accepted.
  /// </summary>
  public void SettingMaterialItems(ArrayList items)
  {
    if (items == null)
    {
      return;
    }

    InvenItem.newCount = 0;
    for (int i = 0; i < items.Count; ++i)
    {
      Hashtable ht = (Hashtable)items[i];
      uint id = uint.Parse(ht["materialID"].ToString());
      uint itemKey = uint.Parse(ht["materialKey"].ToString());
      int count = int.Parse(ht["count"].ToString());
      if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Equipment)
      {
        DataEquipment d = DataEquipment.GetByID(id);
        if (d == null)
        {
          Debug.LogError("SettingMaterialItems Not Exist Equipment ID : " + id);
        }
        else
        {
          EquipItem ei = null;
          if (EquipItem.isJewelClass(id))
          {
            ei = new JewelItem(itemKey, id, count);
          }
          else
          {
            ei = new EquipItem(itemKey, id, count);
          }
          if (ei != null)
          {
            listEquipItemInfo.Add(ei);
          }
        }
      }
      else if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Material)
      {
        if (DataMaterial.GetByID(id) == null)
        {
          Debug.LogError("SettingMaterialItems Not Exist Material ID : " + id);
        }
        else
        {

          MaterialItem ei = new MaterialItem(itemKey, id, count);
          listMaterialItemInfo.Add(ei);
        }
      }
    }
  }

  /// <summary>
  /// Returns the count of the first DungeonTicket-type stack only, and 0 when none exists.
  /// </summary>
  public int GetDungeonTicketCount()
  {
    foreach (MaterialItem materialItem in listMaterialItemInfo)
    {
      if (materialItem.data != null && materialItem.data.GetTYPE() == (uint)EMaterialType.DungeonTicket)
      {
        return materialItem.bundleCount;
      }
    }
    return 0;
  }

  /// <summary>
  /// Returns 0 when no ticket stack exists. SetDungeonTicketCount's upsert then finds no stack
  /// under that key and adds a new one instead.
  /// </summary>
  public uint GetDungeonTicketKey()
  {
    foreach (MaterialItem materialItem in listMaterialItemInfo)
    {
      if (materialItem.data.GetTYPE() == (uint)EMaterialType.DungeonTicket)
      {
        return materialItem.key;
      }
    }
    return 0;
  }

  /// <summary>
  /// The count is absolute and goes through UpsertMaterialItem, so 0 or less removes the ticket
  /// stack. The return value is false in every case.
  /// </summary>
  public bool SetDungeonTicketCount(int count)
  {
    uint key = GetDungeonTicketKey();
    UpsertMaterialItem(key, 2200144, count);
    return false;
  }

  /// <summary>
  /// Collects every stack equipped by that character. Passing 0 returns every unequipped stack.
  /// </summary>
  public List<EquipItem> GetEquipItemListByCharacterKey(uint characterKey)
  {
    List<EquipItem> equipItems = new List<EquipItem>();
    for (int i = 0; i < listEquipItemInfo.Count; ++i)
    {
      EquipItem ei = listEquipItemInfo[i];
      if (ei.characterKey == characterKey)
      {
        equipItems.Add(ei);
      }
    }

    return equipItems;
  }


  /// <summary>
  /// Returns the first item equipped by the character with the given equipment type. Every item's
  /// data must be non-null for the comparison.
  /// </summary>
  public EquipItem GetEquipItemByCharacterKey(uint characterKey, EEquipItemType type)
  {
    for (int i = 0; i < listEquipItemInfo.Count; ++i)
    {
      EquipItem ei = listEquipItemInfo[i];
      if (ei.characterKey == characterKey && ei.data.GetTYPE() == (uint)type)
      {
        return ei;
      }
    }

    return null;
  }

  public EquipItem GetEquipItemByCharacterKey(uint characterKey, int slot)
  {
    for (int i = 0; i < listEquipItemInfo.Count; ++i)
    {
      EquipItem ei = listEquipItemInfo[i];
      if (ei.characterKey == characterKey && ei.SlotNo == slot)
      {
        return ei;
      }
    }

    return null;
  }
  /// <summary>
  /// Both key and characterKey must match. The default of 0 limits the search to unequipped stacks,
  /// so equipped items need their owner's key.
  /// </summary>
  public EquipItem GetEquipItem(uint itemKey, uint characterKey = 0)
  {
    for (int i = 0; i < listEquipItemInfo.Count; ++i)
    {
      EquipItem ei = listEquipItemInfo[i];
      if (ei.key == itemKey && ei.characterKey == characterKey)
      {
        return ei;
      }
    }

    return null;
  }

  /// <summary>
  /// Returns the bundle count of the first stack with the id, equipped or not, rather than a total
  /// over all stacks.
  /// </summary>
  public int GetEquipItemCountByID(uint id)
  {
    int num = 0;
    for (int i = 0; i < listEquipItemInfo.Count; ++i)
    {
      EquipItem ei = listEquipItemInfo[i];
      if (ei.id == id)
      {
        return ei.bundleCount;
      }
    }
    return num;
  }

  public void RemoveEquipItem(uint itemKey, uint characterkey)
  {
    EquipItem ei = GetEquipItem(itemKey, characterkey);
    if (ei != null)
    {
      ei.SetNewFlag(false);
      listEquipItemInfo.Remove(ei);
    }
  }

  /// <summary>
  /// Returns the first stack that is unequipped, in state 0, has a positive count and has the id.
  /// UpsertItem uses it to merge equipment.
  /// </summary>
  public EquipItem GetDontEquipedItemByID(uint id)
  {
    for (int i = 0; i < listEquipItemInfo.Count; ++i)
    {
      EquipItem ei = listEquipItemInfo[i];
      if (ei.bundleCount <= 0)
      {
        continue;
      }
      if (ei.id != id)
      {
        continue;
      }
      if (ei.characterKey == 0 && ei.State == 0)
      {
        return ei;
      }
    }

    return null;
  }

  /// <summary>
  /// Lists unequipped, state-0, non-jewel stacks with a positive count. They are sorted by type
  /// ascending, and after the tutorial by grade descending.
  /// </summary>
  public List<InvenItem> GetDontEquipedItemList()
  {
    List<InvenItem> ret = new List<InvenItem>();
    for (int i = 0; i < listEquipItemInfo.Count; ++i)
    {
      EquipItem ei = listEquipItemInfo[i];
      if (ei.bundleCount <= 0)
      {
        continue;
      }
      if (ei.isJewel)
      {
        continue;
      }
      if (ei.characterKey == 0 && ei.State == 0)
      {
        ret.Add(ei);
      }
    }

    ret.Sort((InvenItem l, InvenItem r) =>
        {
          if (l.GetTYPE() != r.GetTYPE()) return (int)(l.GetTYPE() - r.GetTYPE());
          // While the tutorial is incomplete, the order is level ascending, then grade ascending.
          // Example: two same-type items of grades 3 and 5 at equal level list grade 3 first
          // during the tutorial and grade 5 first afterwards.
          if (Root.Instance.UserInfo == null || Root.Instance.UserInfo.isCompleteTutorial == true) return (int)(r.GetGRADE() - l.GetGRADE());

          if (l.GetLEVEL() != r.GetLEVEL())
            return l.GetLEVEL() - r.GetLEVEL();
          return (int)(l.GetGRADE() - r.GetGRADE());
        });

    return ret;
  }

  /// <summary>
  /// Includes jewels whether or not they are equipped, in list order, skipping empty stacks.
  /// </summary>
  public List<InvenItem> GetJewelItemList()
  {
    List<InvenItem> ret = new List<InvenItem>();

    for (int i = 0; i < listEquipItemInfo.Count; ++i)
    {
      EquipItem ei = listEquipItemInfo[i];
      if (ei.bundleCount <= 0)
      {
        continue;
      }
      if (ei.isJewel)
      {
        ret.Add(ei);
      }
    }

    return ret;
  }

  /// <summary>
  /// Returns a copy in insertion order. Only during the tutorial, as judged by
  /// Root.Instance.UserInfo, is it re-sorted by grade descending.
  /// </summary>
  public List<InvenItem> GetMaterialItemList()
  {
    List<InvenItem> ret = new List<InvenItem>();

    foreach (MaterialItem mi in listMaterialItemInfo)
    {
      ret.Add(mi);
    }
    if (Root.Instance.UserInfo.isCompleteTutorial == false)
    {
      ret.Sort((InvenItem l, InvenItem r) => { return (int)(r.GetGRADE() - l.GetGRADE()); });
    }
    return ret;

  }


  /// <summary>
  /// Every element must be a MaterialItem with non-null data for the cast and the type comparison.
  /// </summary>
  public List<InvenItem> GetMaterialItemListByType(EMaterialType type)
  {
    List<InvenItem> results = new List<InvenItem>();
    List<InvenItem> allMaterialList = GetMaterialItemList();

    foreach (InvenItem i in allMaterialList)
    {
      DataMaterial d = (i as MaterialItem).data;
      if (d.GetTYPE() == (uint)type)
      {
        results.Add(i);
      }
    }
    return results;
  }

  public MaterialItem GetMaterialItem(uint key)
  {
    foreach (MaterialItem mi in listMaterialItemInfo)
    {
      if (mi.key == key)
      {
        return mi;
      }
    }

    return null;
  }

  public MaterialItem GetMaterialItemByID(uint id)
  {
    foreach (MaterialItem mi in listMaterialItemInfo)
    {
      if (mi.id == id)
      {
        return mi;
      }
    }

    return null;
  }

  /// <summary>
  /// Returns the count of the first stack with the id, not a sum, and 0 when absent.
  /// </summary>
  public int GetMaterialItemCountByID(uint id)
  {
    int num = 0;
    foreach (MaterialItem mi in listMaterialItemInfo)
    {
      if (mi.id == id)
      {
        return mi.bundleCount;
      }
    }

    return num;
  }

  #endregion Item

  #endregion inventory

  #region Completion

  /// <summary>
  /// Does nothing when the completion is unknown or its rewardState is 0. Otherwise, every data
  /// entry whose opening achievement is this completion gets a new CompletionInfo with count 0 in
  /// its category list. Once-type completions with a Google achievement id are then posted through
  /// the SDK manager.
  /// </summary>
  public void completeCompletion(uint completionID)
  {
    CompletionInfo ci = GetCompletion(completionID);
    if (ci == null || ci.rewardState == 0) return;

    Dictionary<uint, DataCompletion> dataList = DataCompletion.GetDicDataCompletion();
    foreach (KeyValuePair<uint, DataCompletion> pair in dataList)
    {
      if (pair.Value.GetOPEN_ACHIEVEMENT_ID() != null && pair.Value.GetOPEN_ACHIEVEMENT_ID().GetID() == completionID)
      {
        int catIndex = (int)pair.Value.GetCATEGORY();
        int state;

        // For category 1 entries whose condition parses to 0, the finished completion's count is
        // carried into the follow-up, as the existing note explains.
        CompletionInfo cp = new CompletionInfo(pair.Value.GetID(), 0);

        // 누적 월정량 숫자의경우 last 카운트값을 넣어야(이전 리셋이슈 반복) 리셋됨.
        if (cp.category == 1 && int.TryParse(cp.dataCompletion.GetCONDITION().ToString(), out state) && state == 0)
        {
          cp.count = ci.count;
        }

        listCompletion[catIndex].Add(cp);
      }

    }
    if (ci.dataCompletion != null && ci.dataCompletion.GetGOOGLE_ACHIEVEMENT_ID() != null && ci.dataCompletion.GetTERM_TYPE() == (uint)ECompletionTermType.Once)
    {
      FenvirioSDKManager.PostingAchievement(ci.dataCompletion.GetGOOGLE_ACHIEVEMENT_ID());
    }
  }

  /// <summary>
  /// Writes only into a non-empty table, so an account whose completions string was empty never
  /// gets an updateDate.
  /// </summary>
  public void SetCompletionUpdateTime(string updateTime)
  {
    if (this.userCompletionsByJson == null)
    {
      return;
    }
    if (this.userCompletionsByJson.Count <= 0)
    {
      return;
    }

    this.userCompletionsByJson["updateDate"] = updateTime;
  }

  /// <summary>
  /// An empty string means no update date is known, and IsChangeDayByCompletion treats that as no
  /// day change.
  /// </summary>
  public string GetCompletionUpdateDateString()
  {
    if (this.userCompletionsByJson == null)
    {
      return string.Empty;
    }
    if (this.userCompletionsByJson.Count <= 0)
    {
      return string.Empty;
    }
    string updateTime = this.userCompletionsByJson["updateDate"].ToString();

    if (updateTime == null)
      return string.Empty;

    return updateTime;
  }

  /// <summary>
  /// Looks up userCompletionsByJson[termType][key], with both keys as decimal strings and the value
  /// a boxed long. Example: termType 1 and key 12 read table["1"]["12"]. Any missing level returns
  /// 0.
  /// </summary>
  public int GetCompletionCount(int termType, uint keyValue)
  {
    if (this.userCompletionsByJson == null)
    {
      return 0;
    }
    if (this.userCompletionsByJson.Count <= 0)
    {
      return 0;
    }

    Hashtable termHash = (this.userCompletionsByJson[termType.ToString()] != null) ? (Hashtable)this.userCompletionsByJson[termType.ToString()] : null;
    if (termHash == null)
    {
      return 0;
    }

    if (termHash[keyValue.ToString()] == null)
    {
      return 0;
    }

    return (int)(long)termHash[keyValue.ToString()];

  }

  /// <summary>
  /// Counts keyed by term type and then by id, taken from the login completions string or
  /// SetCompletionByJson.
  /// </summary>
  protected Hashtable userCompletionsByJson = new Hashtable();
  /// <summary>
  /// Raw server rows. SettingCompletion turns each row with a category into a CompletionInfo.
  /// </summary>
  protected ArrayList userCompletionsByRows = new ArrayList();

  /// <summary>
  /// Replaces the rows wholesale and rebuilds every category list.
  /// </summary>
  public void SetCompletionByRows(Hashtable data)
  {
    // 완료항목에 리스트가 들어있다.
    userCompletionsByRows = (ArrayList)data["completions"];

    SettingCompletion();
  }

  /// <summary>
  /// Null or empty input leaves both the table and the lists untouched. Anything else replaces the
  /// table and rebuilds.
  /// </summary>
  public void SetCompletionByJson(string completions)
  {
    if (completions == null)
    {
      return;
    }

    if (completions == string.Empty)
    {
      return;
    }

    this.userCompletionsByJson = MiniJsonExtensions.hashtableFromJson(completions);

    SettingCompletion();
  }

  /// <summary>
  /// One list per completion category. Loops run to ECompletionCategory.Max, which must not exceed
  /// these 5 slots.
  /// </summary>
  protected List<CompletionInfo>[] listCompletion = new List<CompletionInfo>[5] { null, null, null, null, null };

  /// <summary>
  /// Clears every category list, including event completions added by AddCompletion*, then re-adds
  /// server rows and data-driven entries. An entry is skipped when the user's level is below its
  /// limit, or when it is a tutorial entry after the tutorial. Counts are capped at the entry's
  /// COUNT. UIMission is flagged to rebuild afterwards.
  /// </summary>
  public void SettingCompletion()
  {
    for (int i = 0; i < (int)ECompletionCategory.Max; ++i)
    {
      if (listCompletion[i] == null)
      {
        listCompletion[i] = new List<CompletionInfo>();
      }

      listCompletion[i].Clear();
    }

    Dictionary<uint, DataCompletion> dataList = DataCompletion.GetDicDataCompletion();
    for (int i = 0; i < userCompletionsByRows.Count; ++i)      // Row(서버에서 가져오는 데이터 구조) 중복 제거하여 리스트에 넣기
    {
      Hashtable c = (Hashtable)userCompletionsByRows[i];

      if (c["category"] == null)
      {
        continue;
      }

      int category = int.Parse((string)c["category"]);
      // The category string must parse to an index in 0..4. Otherwise the array access throws.
      listCompletion[category].Add(new CompletionInfo(c));
    }

    foreach (KeyValuePair<uint, DataCompletion> pair in dataList)
    {
      if (Root.Instance.UserInfo.Level < pair.Value.GetLIMIT_USER_LEVEL())
        continue;

      if (Root.Instance.UserInfo.isCompleteTutorial && CompletionInfo.IsTutorial(pair.Value.GetID()) == true)
        continue;

      int category = (int)pair.Value.GetCATEGORY();
      int order = (int)pair.Value.GetTERM_TYPE();


      uint keyValue;
      // A numeric condition is used as the key. Otherwise the condition is treated as an enum id
      // and resolved through CompletionHelper for the entry's type.
      if (!uint.TryParse(pair.Value.GetCONDITION(), out keyValue))
      {
        keyValue = CompletionHelper.GetIDByEnumID((ECompletionType)(int)pair.Value.GetTYPE(), pair.Value.GetCONDITION());
      }

      if (order == 0)
      {
        // Term type 0 entries, other than missions keyed 0, are added once with count 0. They are
        // skipped when already present, or when their opening completion is missing or below its
        // required COUNT. Missions keyed 0 fall through to the counting path below.
        if (category != (int)ECompletionCategory.Mission || keyValue != 0)
        {

          CompletionInfo info = GetCompletion(pair.Value.GetID());
          if (info != null)
            continue;

          if (pair.Value.GetOPEN_ACHIEVEMENT_ID() != null)
          {
            uint openID = pair.Value.GetOPEN_ACHIEVEMENT_ID().GetID();

            DataCompletion openData;
            dataList.TryGetValue(openID, out openData);
            if (openData != null)
            {
              CompletionInfo ciOpen = GetCompletion(openID);
              if (ciOpen == null || ciOpen.count < openData.GetCOUNT())
                continue;
            }
          }
          listCompletion[category].Add(new CompletionInfo(pair.Value.GetID(), 0));
          continue;
        }
      }

      uint id = pair.Value.GetID();
      int count = 0;

      // Missions with no START_TIME and key 0 share a counter per completion TYPE and are gated on
      // that count. Example: the table holds 7 for that type and the opening entry needs 10, so
      // the mission is skipped.
      if (category == (int)ECompletionCategory.Mission && pair.Value.GetSTART_TIME() == null && keyValue == 0)
      {
        count = GetCompletionCount(order, pair.Value.GetTYPE());

        if (pair.Value.GetOPEN_ACHIEVEMENT_ID() != null)
        {
          DataCompletion openData;
          dataList.TryGetValue(pair.Value.GetOPEN_ACHIEVEMENT_ID().GetID(), out openData);
          if (openData != null)
          {
            if (count < openData.GetCOUNT())
            {
              continue;
            }
          }
        }
      }
      else
      {
        // Other entries count by their own id and are gated on the opening completion's own
        // term-type count.
        count = GetCompletionCount(order, pair.Value.GetID());

        // 처음 시작 누적 처리.
        if (pair.Value.GetOPEN_ACHIEVEMENT_ID() != null)
        {
          uint openID = pair.Value.GetOPEN_ACHIEVEMENT_ID().GetID();

          DataCompletion openData;
          dataList.TryGetValue(openID, out openData);
          if (openData != null)
          {
            int openCount = GetCompletionCount((int)openData.GetTERM_TYPE(), openID);

            if (openCount < openData.GetCOUNT())
              continue;
          }

        }
      }

      // Caps the count at the entry's COUNT. Example: COUNT 5 and a stored count of 8 store 5.
      count = pair.Value.GetCOUNT() >= count ? count : pair.Value.GetCOUNT();



      listCompletion[category].Add(new CompletionInfo(pair.Value.GetID(), count));
    }

    UIMission.IsReSetMissionList = true;
  }

  //무제한 1번 퀘스트 편입
  public void AddCompletion(Hashtable _event)
  {
    // comment by 2014-12-30 서버에 storeType이 onestore , skt 인데 기기 설정값이 다음과 같이 Google 로 나옴. 뭐가 맞는지 판단못해서 all 처리 함.
    string storeType = _event["storeType"].ToString();
    // The event is dropped unless its storeType is "all" or equals this build's store type in
    // lower case. eventKey and subType must arrive as boxed longs here, while AddCompletionByLogin
    // parses them from strings.
    if (!storeType.Equals("all") && !storeType.Equals(Root.Instance.buildSettings.storeType.ToString().ToLower()))
      return;

    uint eventKey = (uint)(long)_event["eventKey"];
    ECompletionType subType = (ECompletionType)(int)(uint)(long)_event["subType"];

    CompletionInfo ci = new CompletionInfo(eventKey, subType);
    if (this.listCompletion[(int)ECompletionCategory.Event] == null)
    {
      this.listCompletion[(int)ECompletionCategory.Event] = new List<CompletionInfo>();
    }

    // The reward fields come from the event's contents JSON, and targetID is optional. A missing
    // endDateTime makes the event end at the current server time.
    Hashtable con = MiniJsonExtensions.hashtableFromJson(_event["contents"].ToString());
    ci.rewardType = (EGoodsType)int.Parse(con["rewardType"].ToString());
    ci.rewardValue = con["rewardValue"].ToString();
    ci.title = _event["title"].ToString();
    ci.parsingTargetIDs = con["targetID"] == null ? string.Empty : con["targetID"].ToString();
    ci.endDateTime = _event["endDateTime"] == null ? TimeHelper.GetServerCurrentTime() : DateTime.Parse(_event["endDateTime"].ToString());
    this.listCompletion[(int)ECompletionCategory.Event].Add(ci);
  }

  /// <summary>
  /// Same as AddCompletion, but every numeric field is parsed through ToString, matching how the
  /// login constructor reads gameEvents.
  /// </summary>
  public void AddCompletionByLogin(Hashtable _event)
  {
    // comment by 2014-12-30 서버에 storeType이 onestore , skt 인데 기기 설정값이 다음과 같이 Google 로 나옴. 뭐가 맞는지 판단못해서 all 처리 함.
    string storeType = _event["storeType"].ToString();
    if (!storeType.Equals("all") && !storeType.Equals(Root.Instance.buildSettings.storeType.ToString().ToLower()))
      return;

    uint eventKey = uint.Parse(_event["eventKey"].ToString());
    ECompletionType subType = (ECompletionType)int.Parse(_event["subType"].ToString());

    CompletionInfo ci = new CompletionInfo(eventKey, subType);
    if (this.listCompletion[(int)ECompletionCategory.Event] == null)
    {
      this.listCompletion[(int)ECompletionCategory.Event] = new List<CompletionInfo>();
    }

    Hashtable con = MiniJsonExtensions.hashtableFromJson(_event["contents"].ToString());
    ci.rewardType = (EGoodsType)int.Parse(con["rewardType"].ToString());
    ci.rewardValue = con["rewardValue"].ToString();
    ci.title = _event["title"].ToString();
    ci.parsingTargetIDs = con["targetID"] == null ? string.Empty : con["targetID"].ToString();
    ci.endDateTime = _event["endDateTime"] == null ? TimeHelper.GetServerCurrentTime() : DateTime.Parse(_event["endDateTime"].ToString());
    this.listCompletion[(int)ECompletionCategory.Event].Add(ci);
  }

  /// <summary>
  /// Shop events carry no reward, so the type is None and the values are empty strings.
  /// </summary>
  public void AddCompletionByShop(Hashtable _event)
  {
    // comment by 2014-12-30 서버에 storeType이 onestore , skt 인데 기기 설정값이 다음과 같이 Google 로 나옴. 뭐가 맞는지 판단못해서 all 처리 함.
    string storeType = _event["storeType"].ToString();
    if (!storeType.Equals("all") && !storeType.Equals(Root.Instance.buildSettings.storeType.ToString().ToLower()))
      return;

    uint eventKey = (uint)(long)_event["eventKey"];
    ECompletionType subType = (ECompletionType)(int)(uint)(long)_event["subType"];

    CompletionInfo ci = new CompletionInfo(eventKey, subType);
    if (this.listCompletion[(int)ECompletionCategory.Event] == null)
    {
      this.listCompletion[(int)ECompletionCategory.Event] = new List<CompletionInfo>();
    }

    ci.rewardType = EGoodsType.None;
    ci.rewardValue = string.Empty;
    ci.parsingTargetIDs = string.Empty;
    ci.title = _event["title"].ToString();
    ci.endDateTime = _event["endDateTime"] == null ? TimeHelper.GetServerCurrentTime() : DateTime.Parse(_event["endDateTime"].ToString());
    this.listCompletion[(int)ECompletionCategory.Event].Add(ci);
  }

  /// <summary>
  /// Searches the categories in index order and returns the first entry with the id, or null. Null
  /// lists before SettingCompletion are skipped.
  /// </summary>
  public CompletionInfo GetCompletion(uint id)
  {
    for (int i = 0; i < (int)ECompletionCategory.Max; ++i)
    {
      if (listCompletion[i] == null)
        continue;

      for (int j = 0; j < listCompletion[i].Count; ++j)
      {
        CompletionInfo ci = listCompletion[i][j];
        if (ci != null && ci.id == id)
        {
          return ci;
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Returns null until the category's list exists. category must be in 0..4.
  /// </summary>
  public List<CompletionInfo> GetCompletionByCategory(int category)
  {
    if (this.listCompletion[category] != null)
    {
      return this.listCompletion[category];
    }

    return null;

  }

  #endregion

  #region Book
  // Contains Book information of user
  //Key : id , Value : Acheivement state ( 0 : unaccomplished, 1: master mission completed, 2: wearing full match set complited)
  // unaccomplishment directory has no meaning. 
  protected Dictionary<uint, short> dicCollecttionCharacters = new Dictionary<uint, short>();
  protected Dictionary<uint, short> dicCollecttionItems = new Dictionary<uint, short>();


  /// <summary>
  /// Type 1 rows go to the character book and type 2 rows to the item book. Other types are
  /// ignored. Later rows overwrite earlier ones with the same id, and nothing is cleared first.
  /// UIRatingBoard.ReceiveTime is stamped with server time.
  /// </summary>
  public void SettingBook(Hashtable data)
  {
    ArrayList books = (ArrayList)data["collectionBook"];

    for (int i = 0; i < books.Count; i++)
    {
      Hashtable book = (Hashtable)books[i];

      uint id = uint.Parse(book["ID"].ToString());
      if (int.Parse(book["type"].ToString()) == 1)	//1 : characters
      {
        dicCollecttionCharacters[id] = short.Parse(book["state"].ToString());
      }
      else if (int.Parse(book["type"].ToString()) == 2)	//2 : items
      {
        dicCollecttionItems[id] = short.Parse(book["state"].ToString());
      }
    }

    UIRatingBoard.ReceiveTime = TimeHelper.GetServerCurrentTime();
  }

  //new acheivement added
  public bool AddToBook(uint id, bool isCharacter = true)
  {
    // Inserts with state 0 and returns true only when the id was absent. An existing state is
    // never lowered.
    if (!isInBook(id, isCharacter))
    {
      if (isCharacter)
        dicCollecttionCharacters[id] = 0;
      else
        dicCollecttionItems[id] = 0;
      return true;
    }

    return false;
  }

  public bool isInBook(uint id, bool isCharacter = true)
  {
    if (isCharacter)
    {
      if (dicCollecttionCharacters.ContainsKey(id))
        return true;
    }
    else
    {
      if (dicCollecttionItems.ContainsKey(id))
        return true;
    }

    return false;
  }

  /// <summary>
  /// Only ids already in the character book change, and any existing state, including 2, becomes 1.
  /// </summary>
  public void SetCharacterMaster(uint id)
  {
    if (isInBook(id))
      dicCollecttionCharacters[id] = 1;
  }

  /// <summary>
  /// Only state 1 returns true. State 2 returns false.
  /// </summary>
  public bool isMasterCharacter(uint id)
  {
    short state;
    if (dicCollecttionCharacters.TryGetValue(id, out state))
      if (state == 1)
        return true;

    return false;
  }

  /// <summary>
  /// Counts every character book entry of the role, including those still at state 0.
  /// </summary>
  public int CollectedCount(ERole role)
  {
    int count = 0;
    foreach (KeyValuePair<uint, short> pair in dicCollecttionCharacters)
    {
      DataActor data = DataActor.GetByID(pair.Key);
      if (data != null && data.GetROLE() == (uint)role)
        count++;
    }
    return count;
  }

  /// <summary>
  /// Counts distinct root equipment ids, so several variants sharing one root count once.
  /// </summary>
  public int CollectedCount(EEquipItemType type)
  {
    HashSet<uint> relay = new HashSet<uint>();

    foreach (KeyValuePair<uint, short> pair in dicCollecttionItems)
    {
      DataEquipment data = DataEquipment.GetByID(pair.Key);
      if (data != null && data.GetTYPE() == (uint)type)
      {
        uint rootID = UIBookDetailItem.GetRootEquipmentId(pair.Key);
        relay.Add(rootID);
      }
    }

    return relay.Count;
  }
  #endregion

  #region nights

  /// <summary>
  /// Nation value n sets bit n - 1. Example: nation 3 ORs in 4. C# masks int shift counts to 5
  /// bits, so a value of 0 would shift by 31.
  /// </summary>
  public void AddNation(ENation nation)
  {
    Nations |= (1 << ((int)nation - 1));
  }

  public bool HaveNation(ENation nation)
  {
    if ((Nations & (1 << ((int)nation - 1))) > 0)
    {
      return true;
    }

    return false;
  }

  #endregion

  #region ally

  /// <summary>
  /// Merges into dicAllyInfo without clearing, so allies missing from this list remain. Entries
  /// without accountKey are logged and skipped. An existing key has isNew cleared on the old object
  /// before a fresh AllyInfo replaces it. Afterwards AllyReceiveTime is stamped and the menu notice
  /// refresh is broadcast.
  /// </summary>
  public void SettingAllies(ArrayList allies)
  {
    for (int i = 0; i < allies.Count; ++i)
    {
      Hashtable ally = (Hashtable)allies[i];
      uint userKey = uint.Parse((string)ally["allyUserKey"]);

      if (ally["accountKey"] == null)
      {
        Debug.LogError("AllyAcountKey is null userkey(" + userKey + ")");
        continue;
      }

      if (dicAllyInfo.ContainsKey(userKey))
      {
        dicAllyInfo[userKey].isNew = false;
        dicAllyInfo.Remove(userKey);
      }

      AllyInfo ai = new AllyInfo(ally, AllyInfo.AllyType.NORMAL);
      dicAllyInfo.Add(ai.Key, ai);
    }

    AllyReceiveTime = TimeHelper.GetServerCurrentTime();
    Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
  }

  /// <summary>
  /// Clears isNew on the stored object before removing it. Removing an absent key is harmless.
  /// </summary>
  public void RemoveAllyInfo(uint key)
  {
    if (dicAllyInfo.ContainsKey(key))
    {
      dicAllyInfo[key].isNew = false;
    }
    dicAllyInfo.Remove(key);
  }
  #endregion

  #region mailbox
  /// <summary>
  /// Resets MailInfo.notConfirmCount and recounts it from this batch. Existing keys keep their
  /// stored MailInfo, so the freshly parsed copy is discarded. MailReceiveTime is stamped and the
  /// menu notice refresh is broadcast.
  /// </summary>
  public void SettingMailBox(ArrayList mailbox)
  {
    int newMailCount = 0;
    MailInfo.notConfirmCount = 0;

    foreach (Hashtable data in mailbox)
    {
      bool isNewInfo = false;
      MailInfo mailInfo = new MailInfo(data);

      // remain tutorial message
      // completeTutorial == false 라면 MAIL TYPE_TUTORIAL 이 아니면 저장하지 않는다.
      if (!isCompleteTutorial && mailInfo.mainType != (int)EMailType.Tutorial)
      {
        // Until the tutorial is complete, only tutorial-type mails are stored.
        continue;
      }

      if (!dicMailInfo.ContainsKey(mailInfo.key))
      {
        isNewInfo = true;
        dicMailInfo.Add(mailInfo.key, mailInfo);
      }

      // Reads confirm from the stored entry, so a confirmation made locally survives a mailbox
      // refresh.
      if ((int)dicMailInfo[mailInfo.key].confirm <= 0)
      {
        MailInfo.notConfirmCount++;
        if (isNewInfo)
          newMailCount++;
      }
    }

    MailReceiveTime = TimeHelper.GetServerCurrentTime();
    Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
  }
  #endregion

  #region general

  public MailInfo GetMailInfo(uint key)
  {
    if (!dicMailInfo.ContainsKey(key))
    {
      return null;
    }

    return dicMailInfo[key];
  }

  public List<uint> GetMailKeyList()
  {
    return new List<uint>(dicMailInfo.Keys);
  }

  /// <summary>
  /// Marks the mail confirmed before removing it, so any other holder of the object sees it as
  /// confirmed.
  /// </summary>
  public bool RemoveMailInfo(uint key)
  {
    if (dicMailInfo.ContainsKey(key))
    {
      dicMailInfo[key].confirm = EMailConfirmType.ConfirmMessage;
      return dicMailInfo.Remove(key);
    }

    return false;
  }

  public void ClearMailInfo()
  {
    dicMailInfo.Clear();
  }

  public void ClearAllyNewFlag()
  {
    foreach (KeyValuePair<uint, AllyInfo> pair in dicAllyInfo)
    {
      pair.Value.isNew = false;
    }
  }

  public void ClearAllyInfo()
  {
    AllyInfo.newLableCount = 0;
    dicAllyInfo.Clear();
  }

  public void ClearCharInPartySkillGroupFlag()
  {
    foreach (CharInfo charInfo in listCharInfo)
    {
      charInfo.isInPartySkillGroup = false;
    }
  }

  #endregion

  #region new flag

  /// <summary>
  /// Skipped while visiting, so the friend's characters keep their flags. Returns whether any flag
  /// actually changed.
  /// </summary>
  public bool ClearCharNewFlag()
  {
    if (Root.IsVisitUser)
    {
      return false;
    }

    bool isChanged = false;
    foreach (CharInfo charInfo in listCharInfo)
    {
      if (charInfo.isNew)
      {
        charInfo.isNew = false;
        isChanged = true;
      }
    }
    return isChanged;
  }

  /// <summary>
  /// Skipped while visiting. Otherwise clears the new flag on every equipment and material stack.
  /// </summary>
  public void ClearItemNewFlag()
  {
    if (Root.IsVisitUser)
    {
      return;
    }

    foreach (EquipItem ei in listEquipItemInfo)
    {
      ei.SetNewFlag(false);
    }

    foreach (MaterialItem mi in listMaterialItemInfo)
    {
      mi.SetNewFlag(false);
    }
  }

  #endregion

  private bool isValidCharacterData(uint id)
  {
    DataActor data = DataActor.GetByID(id);
    if (data == null)
    {
      Debug.LogError("not exist charData : " + id);
      return false;
    }

    return true;
  }

  private bool isValidEquipItemData(uint id)
  {
    DataEquipment data = DataEquipment.GetByID(id);
    if (data == null)
    {
      Debug.LogError("not exist itemData : " + id);
      return false;
    }

    return true;
  }

  private bool isValidMaterialItemData(uint id)
  {
    DataMaterial data = DataMaterial.GetByID(id);
    if (data == null)
    {
      Debug.LogError("not exist MaterialItem : " + id);
      return false;
    }

    return true;
  }

  #region Inven Char.

    /// <summary>
    /// Owned characters. characterListRef exposes this list itself, while characterList returns a
    /// copy.
    /// </summary>
    protected List<CharInfo> listCharInfo = new List<CharInfo>();

    /// <summary>
    /// Both characterKey and characterID arrive as strings. Exp is set only after the CharInfo is
    /// created and added.
    /// </summary>
    public CharInfo AddNewCharInfo(Hashtable character)
    {
        uint characterID = uint.Parse((string)character["characterID"]);
        CharInfo charInfo = AddNewCharInfo(uint.Parse((string)character["characterKey"]), characterID);
        if (charInfo != null)
        {
            charInfo.Exp = int.Parse((string)character["exp"]);
            return charInfo;
        }
        return null;
    }

    public CharInfo AddNewCharInfo(uint key, uint id)
    {
        if (isValidCharacterData(id))
        {
            CharInfo charInfo = new CharInfo(key, id);
            // Checked before the Add, so the new character cannot match itself. Only the first
            // owned character of a root gets the party-skill-group flag.
            bool isExist = IsExistCharacter(charInfo.CharacterData, false);
            listCharInfo.Add(charInfo);
            charInfo.isNew = true;
            if (!isExist)
            {
                charInfo.isInPartySkillGroup = GameHelper.isInPartySkillGroup(id);
            }
            AddToBook(id, true);
            return charInfo;
        }
        return null;
    }

    /// <summary>
    /// Removes by key even when the character sits in a deck, unlike RemoveCharInfo.
    /// </summary>
    public bool RemoveCharInfoByKey(uint key)
    {
        CharInfo ci = GetCharInfoByKey(key);
        if (ci != null)
        {
            ci.isNew = false;
            ci.isInPartySkillGroup = false;
            this.listCharInfo.Remove(ci);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Refuses, logs and returns false while the character is in any deck.
    /// </summary>
    public bool RemoveCharInfo(CharInfo charInfo)
    {
        if (IsSettingDeck(charInfo) == true)
        {
            Debug.Log("RemoveCharInfo() : Deck Char is Can't Remove IsSettingDeck true." + charInfo.ID);
            return false;
        }

        charInfo.isNew = false;
        this.listCharInfo.Remove(charInfo);
        return true;
    }

    public void RemoveAllCharInfo()
    {
        listCharInfo.Clear();
    }

    public CharInfo GetCharInfoByEnumID(string enumID)
    {
        uint id = DataActor.GetIDByEnumID(enumID);
        return GetCharInfoByID(id);
    }
    public CharInfo GetCharInfoByID(uint id)
    {
        return this.listCharInfo.Find((CharInfo c) => { return c.ID == id; });
    }

    public CharInfo GetCharInfoByKey(uint key)
    {
        return this.listCharInfo.Find((CharInfo c) => { return c.Key == key; });
    }


    /// <summary>
    /// A negative index is not guarded and makes the list indexer throw.
    /// </summary>
    public CharInfo GetCharInfoByIndex(int index)
    {
        if (listCharInfo.Count <= index)
        {
            return null;
        }

        return listCharInfo[index];
    }


    /// <summary>
    /// Returns the list position of the first character with the id, or -1.
    /// </summary>
    public int GetCharInfoIndexByID(uint id)
    {
        int i = 0;
        foreach (CharInfo charInfo in listCharInfo)
        {
            if (charInfo.ID == id)
            {
                return i;
            }
            
            ++i;
        }

        return -1;
    }

    /// <summary>
    /// Returns the first character whose data marks it with SCENARIO 1 and the given nation.
    /// </summary>
    public CharInfo GetMainHeroByNation(ENation nation)
    {
        return this.listCharInfo.Find((CharInfo c) => (c.CharacterData.GetSCENARIO() == 1 && c.CharacterData.GetNATION() == (uint)nation));
    }

    public int GetCharInfoCount()
    {
        return listCharInfo.Count;
    }

    public List<CharInfo> characterListRef { get { return listCharInfo; } }
    public List<CharInfo> characterList { get { return new List<CharInfo>(listCharInfo); } }

    /// <summary>
    /// Uses &lt;=, so exactly at capacity still counts as enough. Example: 25 characters with a
    /// limit of 25 gives true.
    /// </summary>
    public bool isEnoughCharacterInventory()
    {
        return this.characterListRef.Count <= MaxCharacterInventoryCount;
    }

    /// <summary>
    /// A stack can occupy several inventory slots, so this counts the entries
    /// UIItemInventory.ToBundleList produces rather than the stacks.
    /// </summary>
    public int GetMaterialItemCount()
    {
        int num = 0;
        List<InvenItem> listMaterial = this.GetMaterialItemList();
        foreach (var mi in listMaterial)
        {
            num += UIItemInventory.ToBundleList(mi).Count;
        }

        return num;
    }

    /// <summary>
    /// Adds the slot counts of unequipped non-jewel equipment, jewels and materials, then compares
    /// the total to MaxItemInventoryCount with the same &lt;= rule.
    /// </summary>
    public bool isEnoughItemInventory()
    {
        List<InvenItem> retList = this.GetDontEquipedItemList();
        retList.AddRange(this.GetJewelItemList());

        int num = 0;
        foreach (var ii in retList)
        {
            num += UIItemInventory.ToBundleList(ii).Count;
        }

        num += this.GetMaterialItemCount();
        return num <= this.MaxItemInventoryCount;
    }

    #endregion Inven Char.

    #region deck

    /// <summary>
    /// Returns null for an empty list or a DeckIndex that is negative or past the end.
    /// </summary>
    public DeckInfo GetCurrentDeckInfo()
    {
        if (listDeckInfo.Count <= 0)
        {
            return null;
        }

        if (this.DeckIndex < 0)
        {
            return null;
        }

        if (listDeckInfo.Count <= this.DeckIndex)
        {
            return null;
        }
        return listDeckInfo[this.DeckIndex];
    }
    protected List<DeckInfo> listDeckInfo = new List<DeckInfo>();

    /// <summary>
    /// Rebuilds the list and sets DeckIndex to the position whose key equals SelectedDeckKey. When
    /// none matches, DeckIndex keeps its previous value.
    /// </summary>
    public void SettingDeckInfos(ArrayList decks)
    {
        listDeckInfo.Clear();
        for (int i = 0; i < decks.Count; ++i)
        {
            Hashtable d = (Hashtable)decks[i];
            DeckInfo di = new DeckInfo(i, d);
            if (di.Key == this.SelectedDeckKey)
            {
                this.DeckIndex = i;
            }
            this.listDeckInfo.Add(di);
        }
    }

    /// <summary>
    /// Appends without clearing. The number passed to DeckInfo is the position within this batch,
    /// not within listDeckInfo.
    /// </summary>
    public void AddDeckInfos(ArrayList decks)
    {
        for (int i = 0; i < decks.Count; ++i)
        {
            Hashtable d = (Hashtable)decks[i];
            DeckInfo di = new DeckInfo(i, d);

            this.listDeckInfo.Add(di);
        }
    }

    /// <summary>
    /// Bounded by both the deck cap and the actual list length. Returns null past either.
    /// </summary>
    public DeckInfo GetCurrentDeckInfo(int deckNo)
    {
        if (deckNo >= MaxCurrentDeckCount)
        {
            return null;
        }
        if (deckNo >= listDeckInfo.Count)
        {
            return null;
        }
        return listDeckInfo[deckNo];
    }

    public bool IsSettingDeck(CharInfo c)
    {
        foreach (DeckInfo di in listDeckInfo)
        {
            if (di.GetSlotNo(c) >= 0)
            {
                return true;
            }
        }
        return false;
    }

    public DeckInfo GetDeckIncludeCharacter(CharInfo c)
    {
        foreach (DeckInfo di in listDeckInfo)
        {
            if (di.GetSlotNo(c) >= 0)
            {
                return di;
            }
        }
        return null;
    }

    public DeckInfo GetDeck(uint deckKey)
    {
        foreach (DeckInfo di in listDeckInfo)
        {
            if (di.Key == deckKey)
            {
                return di;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the current count as the new index and raises MaxCurrentDeckCount to match. It copies
    /// slot 0 of the current deck into slot 0 of the new deck, so a valid current deck must exist.
    /// </summary>
    public DeckInfo AddNewDeckInfo(uint key)
    {
        DeckInfo di = new DeckInfo(this.listDeckInfo.Count);
        this.listDeckInfo.Add(di);
        MaxCurrentDeckCount = this.listDeckInfo.Count;

        di.Key = key;
        di.SetCharInfo(0, this.GetCurrentDeckInfo().GetCharInfo(0));
        return di;
    }

    /// <summary>
    /// Places the first character with the id into the slot, first emptying an occupied slot. The
    /// deck number is checked against MaxCurrentDeckCount, and slots 0 to 4 are allowed.
    /// </summary>
    public bool OnMoveCharInfoToDeck(uint id, int deckNo, int slotNo)
    {
        Debug.Log("OnMoveCharInfoToDeck() id=" + id);
        CharInfo charInfo = this.GetCharInfoByID(id);
        if (charInfo == null)
        {
            Debug.Log("OnMoveCharInfoToDeck(" + id + ") charInfo is Null");
            return false;
        }

        if (MaxCurrentDeckCount <= deckNo)
        {
            Debug.Log("OnMoveCharInfoToDeck() MaxCurrentDeckCount <= deckNo");
            return false;
        }

        if (5 <= slotNo)
        {
            Debug.Log("OnMoveCharInfoToDeck() deckInfos[deckNo].maxSlotCount <= slotNo");
            return false;
        }

        Debug.Log("OnMoveCharInfoToDeck() SlotNo : " + slotNo + "Name : " + charInfo.Name);

        CharInfo deckCharInfo = listDeckInfo[deckNo].GetCharInfo(slotNo);
        if (deckCharInfo != null)
        {
            listDeckInfo[deckNo].ResetCharInfo(slotNo);
            Debug.Log("lastCharInfo() SlotNo : " + slotNo + "Name : " + deckCharInfo.Name);
        }

        listDeckInfo[deckNo].SetCharInfo(slotNo, charInfo);
        return true;
    }

    #endregion deck

    public void AddExp(int exp)
    {
        // Goes through the Exp setter, so the total is clamped at the cap and level changes are
        // announced.
        Exp += exp;
    }

    /// <summary>
    /// Sets stamina to the absolute value given and subtracts the server's recharge price from Cash
    /// locally. The ByPresent variants below skip the charge.
    /// </summary>
    public void RechargeStamina(int stamina)
    {
        this.Stamina = stamina;
        this.Cash -= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "rechargeStamina");
    }

    public void RechargeStaminaByPresent(int stamina)
    {
        this.Stamina = stamina;
    }

    public void RechargePStamina(int pstamina)
    {
        this.PStamina = pstamina;
        this.Cash -= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "rechargeStamina");
    }

    public void RechargePStaminaByPresent(int pstamina)
    {
        this.PStamina = pstamina;
    }

    /// <summary>
    /// Stores the new absolute limit and subtracts the server's price from Cash locally.
    /// </summary>
    public void BuyCharacterInventory(int characterInventoryCount)
    {
        this.MaxCharacterInventoryCount = characterInventoryCount;
        this.Cash -= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "buyCharacterInventoryCount");
    }

    /// <summary>
    /// Adds the deck through AddNewDeckInfo, which needs a current deck, and then subtracts the
    /// server's deck price.
    /// </summary>
    public void BuyDeck(uint deckKey)
    {
        this.AddNewDeckInfo(deckKey);
        this.Cash -= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "buyDeckCount");
    }

    public void SetCash(int cash)
    {
        this.Cash = cash;
    }

    public void SetGold(int gold)
    {
        this.Gold = gold;
    }

    public void SetGoldAndCash(int gold, int cash)
    {
        this.Gold = gold;
        this.Cash = cash;
    }

    public void SetAllyPoint(int allyPoint)
    {
        this.AllyPoint = allyPoint;
    }

    public void SetGem(int gem)
    {
        this.Gem = gem;
    }

    public void SetSkullRing(int skullRing)
    {
        this.SkullRing = skullRing;
    }

    public void SetTrophy(int trophy)
    {
        this.Trophy = trophy;
    }

    public void SetSilver(int silver)
    {
        this.Silver = silver;
    }

    public void SetMaxItemInventoryCount(int maxItemInventoryCount)
    {
        this.MaxItemInventoryCount = maxItemInventoryCount;
    }

    public int MaxCharacterInventoryCount { get; private set; }

    public int MaxItemInventoryCount { get; private set; }

    /// <summary>
    /// Maps goods type codes to fields: 1 Gold, 2 Cash, 3 AllyPoint, 4 SkullRing, 5 Gem, 8 Trophy,
    /// 9 Silver, 12 EventMaterial. Any other code throws. Code 12 only updates an existing event
    /// material stack.
    /// </summary>
    public void SetGoods(int type, int goods)
    {
        if (type == 2)
        {
            Cash = goods;
        }
        else if (type == 3)
        {
            AllyPoint = goods;
        }
        else if (type == 5)
        {
            Gem = goods;
        }
        else if (type == 1)
        {
            Gold = goods;
        }
        else if (type == 4)
        {
            SkullRing = goods;
        }
        else if (type == 8)
        {
            this.Trophy = goods;
        }
        else if (type == 9)
        {
            this.Silver = goods;
        }
        else if (type == 12)
        {
            this.EventMaterial = goods;
        }
        else
        {
            throw new Exception(string.Format("SetGoods type({0}) is unknown. ", type));
        }
    }

    /// <summary>
    /// Counts characters whose data id matches, so several copies of one character all count.
    /// </summary>
    public int GetCharacterInfoCountByID(uint id)
    {
        int num = 0;
        for (int i = 0; i < this.listCharInfo.Count; ++i)
        {
            if (this.listCharInfo[i].CharacterData.GetID() == id)
            {
                ++num;
            }
        }
        return num;
    }

    /// <summary>
    /// Reads the USER_MAX_STAMINA threshold at index Level - 1. Example: Level 5 reads GetLEVEL(4).
    /// Before a level is known, the cap is 0.
    /// </summary>
    public int MaxStamina
    {
        get
        {
            if (Level <= 0)
            {
                return 0;
            }

            return DataBalance.GetByEnumID("USER_MAX_STAMINA").GetLEVEL(Level - 1);
        }
    }

    public int MaxPStamina
    {
        get
        {
            return NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "pstamina");
        }
    }

    public int MaxAllyCount
    {
        get
        {
            return NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "allyCount");
        }
    }

    public int MaxAllyPoint
    {
        get
        {
            return NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "allyPoint");
        }
    }

    public bool IsStaminaFull { get { return Stamina >= MaxStamina; } }

    /// <summary>
    /// False while a getMyStamina request is in flight. Its callback sets it back to true.
    /// </summary>
    public bool IsCheckStamina { get; private set; }

    public DateTime LastStaminaUpdateTime { get; private set; }

    public bool IsPStaminaFull { get { return PStamina >= MaxPStamina; } }

    public bool IsCheckPStamina { get; private set; }

    /// <summary>
    /// Two characters match when their root characters share an id. With checkPartySkillCharacter,
    /// only owners flagged as in the party skill group count. Data without a root character returns
    /// false.
    /// </summary>
    public bool IsExistCharacter(DataActor data, bool checkPartySkillCharacter = false)
    {
        DataActor dataActor = data.GetROOT_CHARACTER();
        if (dataActor != null)
        {
            for (int i = 0; i < listCharInfo.Count; ++i)
            {
                DataActor dataActor2 = listCharInfo[i].CharacterData.GetROOT_CHARACTER();

                if (dataActor2 != null && dataActor.GetID() == dataActor2.GetID())
                {
                    if (checkPartySkillCharacter)
                    {
                        if (listCharInfo[i].isInPartySkillGroup)
                            return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The remaining seconds are the server's recharge interval minus the seconds since
    /// StaminaUpdatedTime. Example: interval 300 and 120 seconds elapsed give 180, shown as
    /// "03:00". At 0 or below, or when the clock is behind, a refresh is requested unless one is in
    /// flight or one finished under 60 local seconds ago. The full message is returned in those
    /// cases.
    /// </summary>
    public string StaminaRestTimeToFull
    {
        get
        {
            int timeToIncreaseStamina = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "staminaRecharge");
            TimeSpan span = TimeHelper.GetDiffTimeFromCurrentTime(StaminaUpdatedTime);
            int restSec = timeToIncreaseStamina - (int)span.TotalSeconds;
            if ((int)span.TotalSeconds < 0 || restSec <= 0)
            {
                if (IsCheckStamina == true)
                {
                    if ((DateTime.Now - this.LastStaminaUpdateTime).TotalSeconds < 60)
                    {
                        return Localization.instance.Get("MSG_FULL_STAMINA");
                    }
                    IsCheckStamina = false;
                    // The callback stamps the throttle time, restores the flag, replaces stamina
                    // and its timestamp from the server, and asks the UI to refresh.
                    NetworkManager.Instance.Call((Hashtable data) =>
                    {
                        this.LastStaminaUpdateTime = DateTime.Now;
                        IsCheckStamina = true;
                        this.Stamina = (int)(long)data["stamina"];
                        this.StaminaUpdatedTime = Convert.ToDateTime((string)data["staminaUpdatedTime"]);
                        Messenger.Broadcast("OnRefreshStaminaUI", MessengerMode.DONT_REQUIRE_LISTENER);
                    }, "UserService.getMyStamina");
                    return Localization.instance.Get("MSG_FULL_STAMINA");
                }
            }
            // Reached with zero or negative remaining time while a request is in flight, in which
            // case the formatted text is not a positive countdown.
            return string.Format("{0:D2}:{1:D2}", restSec / 60, restSec % 60);
        }
    }


    /// <summary>
    /// Same countdown as StaminaRestTimeToFull using the "pstaminaRecharge" interval. It has no
    /// 60-second throttle, only the in-flight flag.
    /// </summary>
    public string PStaminaRestTimeToFull
    {
        get
        {
            int timeToIncreaseStamina = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "pstaminaRecharge");
            TimeSpan span = TimeHelper.GetDiffTimeFromCurrentTime(this.PStaminaUpdatedTime);
            int restSec = timeToIncreaseStamina - (int)span.TotalSeconds;
            if ((int)span.TotalSeconds < 0 || restSec <= 0)
            {
                if (IsCheckPStamina == true)
                {
                    IsCheckPStamina = false;
                    NetworkManager.Instance.Call((Hashtable data) =>
                    {
                        IsCheckPStamina = true;
                        this.PStamina = (int)(long)data["pstamina"];
                        this.PStaminaUpdatedTime = Convert.ToDateTime((string)data["pstaminaUpdatedTime"]);
                        Messenger.Broadcast("OnRefreshPStaminaUI", MessengerMode.DONT_REQUIRE_LISTENER);
                    }, "UserService.getMyPStamina");
                    return Localization.instance.Get("MSG_FULL_PSTAMINA");
                }
            }
            return string.Format("{0:D2}:{1:D2}", restSec / 60, restSec % 60);
        }
    }

    /// <summary>
    /// Compares loginDate with now using the attendance reset hour, as TimeHelper.IsChangeDay
    /// decides.
    /// </summary>
    public bool IsChangeDayByAttendance
    {
        get
        {
            if (TimeHelper.IsChangeDay(this.loginDate, "attendanceDailyResetHour") == true)
            {
                return true;   // file save time diff
            }
            return false;
        }
    }

    /// <summary>
    /// On a day change it sends applicationPause without retry and ignores the reply.
    /// serverLoginTime is reset at once rather than in the callback, so the method returns true
    /// once per rollover.
    /// </summary>
    public bool UpdateServerLoginTime()
    {
        if (TimeHelper.IsChangeDay(this.serverLoginTime) == true)
        {
            NetworkManager.Instance.CallNoRetry((Hashtable data) =>
            {
            }, "UserService.applicationPause", 0);
            this.serverLoginTime = TimeHelper.GetServerCurrentTime();
            return true;   // file save time diff
        }
        return false;
    }

    public bool IsChangeDayByCompletion
    {
        get
        {
            if (GetCompletionUpdateDateString() == string.Empty)
            {
                return false;
            }

            string updateDateString = GetCompletionUpdateDateString();
            // updateDate must be in yyyyMMddHHmmss form. Any other text makes ParseExact throw.
            DateTime date = DateTime.ParseExact(updateDateString, "yyyyMMddHHmmss", null);
            if (TimeHelper.IsChangeDay(date, "completionDailyResetHour") == true)
            {
                return true;   // file save time diff
            }
            return false;
        }
    }

    #region AllyList

    /// <summary>
    /// Keyed by ally user key and shared by both accept states and pending requests, distinguished
    /// by State.
    /// </summary>
    protected Dictionary<uint, AllyInfo> dicAllyInfo = new Dictionary<uint, AllyInfo>();
    /// <summary>
    /// Returns false and keeps the existing entry when the key is already present.
    /// </summary>
    public bool AddAlly(AllyInfo allyInfo)
    {
        if (dicAllyInfo.ContainsKey(allyInfo.Key))
            return false;

        dicAllyInfo[allyInfo.Key] = allyInfo;

        return true;
    }

    public AllyInfo GetAlly(uint userKey)
    {
        if (!dicAllyInfo.ContainsKey(userKey))
        {
            return null;
        }

        return dicAllyInfo[userKey];
    }

    public AllyInfo GetAllyByAccountKey(uint key)
    {
        foreach (KeyValuePair<uint, AllyInfo> pair in dicAllyInfo)
        {
            if (pair.Value.AccountKey == key)
            {
                return pair.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// string.Compare with no options is culture-sensitive and case-sensitive.
    /// </summary>
    public AllyInfo GetAllyByNickName(string nickName)
    {
        foreach (KeyValuePair<uint, AllyInfo> pair in dicAllyInfo)
        {
            if (string.Compare(pair.Value.Nickname, nickName) == 0)
            {
                return pair.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Builds a new dictionary of the Allied entries on each call.
    /// </summary>
    public Dictionary<uint, AllyInfo> GetMyAllyList()
    {
        Dictionary<uint, AllyInfo> retAllyList = new Dictionary<uint, AllyInfo>();

        foreach (KeyValuePair<uint, AllyInfo> pair in dicAllyInfo)
        {
            if (pair.Value.State == EAllyStateType.Allied)
            {
                retAllyList.Add(pair.Key, pair.Value);
            }
        }

        return retAllyList;
    }

    public List<uint> GetMyAllyKeys()
    {
        List<uint> retAllyList = new List<uint>();

        foreach (KeyValuePair<uint, AllyInfo> pair in dicAllyInfo)
        {
            if (pair.Value.State == EAllyStateType.Allied)
            {
                retAllyList.Add(pair.Key);
            }
        }

        return retAllyList;
    }

    /// <summary>
    /// Includes both Request and WaittingForAccept states.
    /// </summary>
    public Dictionary<uint, AllyInfo> GetRequestAllyList()
    {
        Dictionary<uint, AllyInfo> retAllyList = new Dictionary<uint, AllyInfo>();

        foreach (KeyValuePair<uint, AllyInfo> pair in dicAllyInfo)
        {
            if (pair.Value.State == EAllyStateType.Request || pair.Value.State == EAllyStateType.WaittingForAccept)
            {
                retAllyList.Add(pair.Key, pair.Value);
            }
        }

        return retAllyList;
    }

    public Dictionary<uint, AllyInfo> GetRequestAllyList(EAllyStateType type)
    {
        Dictionary<uint, AllyInfo> retAllyList = new Dictionary<uint, AllyInfo>();

        foreach (KeyValuePair<uint, AllyInfo> pair in dicAllyInfo)
        {
            if (pair.Value.State == type)
            {
                retAllyList.Add(pair.Key, pair.Value);
            }
        }

        return retAllyList;
    }

    /// <summary>
    /// Least recent LastWithPlayTime first. The empty private setter means assignment has no
    /// effect.
    /// </summary>
    public List<KeyValuePair<uint, AllyInfo>> sortedAllyListByLastWithPlayTime
    {
        get
        {
            List<KeyValuePair<uint, AllyInfo>> allyList = this.GetMyAllyList().ToList();
            allyList.Sort((KeyValuePair<uint, AllyInfo> x, KeyValuePair<uint, AllyInfo> y) => DateTime.Compare(x.Value.LastWithPlayTime, y.Value.LastWithPlayTime));
            return allyList;
        }

        private set
        {
        }
    }

    /// <summary>
    /// Orders by arenaTitle descending, which LINQ keeps stable, then moves allies played with
    /// within the server's "sendAllyPointWithPlay" minutes to the end, keeping their relative
    /// order. Example: an interval of 60 with an ally last played 30 minutes ago gives -30 &lt; 0,
    /// so that ally moves to the end.
    /// </summary>
    public List<KeyValuePair<uint, AllyInfo>> sortedAllyListByTitleAndWithPlay
    {
        get
        {
            List<KeyValuePair<uint, AllyInfo>> allyList = this.GetMyAllyList().ToList();

            allyList = allyList.OrderByDescending(x => x.Value.arenaTitle).ToList();

            List<KeyValuePair<uint, AllyInfo>> dummyAllies = new List<KeyValuePair<uint, AllyInfo>>();
            for (int i = 0; i < allyList.Count; ++i)
            {
                DateTime localtime = TimeHelper.GetServerCurrentTime();
                TimeSpan diff = localtime.Subtract(allyList[i].Value.LastWithPlayTime);
                int addFriendPointDate = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithPlay");
                if (0 > diff.TotalMinutes - addFriendPointDate)
                {
                    dummyAllies.Add(allyList[i]);
                }
            }

            for (int i = 0; i < dummyAllies.Count; ++i)
            {
                allyList.Remove(dummyAllies[i]);
            }

            allyList.AddRange(dummyAllies);

            dummyAllies.Clear();

            return allyList;
        }

        private set
        {
        }
    }
    #endregion

    #region MailList

    /// <summary>
    /// Keyed by mail key. SettingMailBox never replaces an existing entry.
    /// </summary>
    protected Dictionary<uint, MailInfo> dicMailInfo = new Dictionary<uint, MailInfo>();

    /// <summary>
    /// Mails not in ConfirmMessage state sort before confirmed ones. Within a group the newest
    /// receiveDate comes first.
    /// </summary>
    public List<KeyValuePair<uint, MailInfo>> sortedMailListByDate
    {
        get
        {
            List<KeyValuePair<uint, MailInfo>> mailList = dicMailInfo.ToList();
            mailList.Sort((KeyValuePair<uint, MailInfo> x, KeyValuePair<uint, MailInfo> y) =>
            {
                if (x.Value.confirm != y.Value.confirm)
                {
                    return (x.Value.confirm != EMailConfirmType.ConfirmMessage) ? -1 : 1;
                }
                return DateTime.Compare(y.Value.receiveDate, x.Value.receiveDate);
            });
            return mailList;
        }

        private set
        {
        }
    }

    #endregion

    #region battleInfo
    protected ArenaRecord arenaRecord = new ArenaRecord();

    public ArenaRecord ArenaRecord
    {
        get { return arenaRecord; }
    }

    /// <summary>
    /// A null table leaves the record unchanged. Each missing key becomes 0, and present values
    /// must be decimal strings.
    /// </summary>
    public void SettingArenaRecord(Hashtable data)
    {
        if (data == null)
        {
            return;
        }

        arenaRecord.lastArenaRank = data["lastArenaRank"] == null ? 0 : int.Parse((string)data["lastArenaRank"]);
        arenaRecord.lastArenaPoint = data["lastArenaPoint"] == null ? 0 : int.Parse((string)data["lastArenaPoint"]);
        arenaRecord.arenaTitle = data["arenaTitle"] == null ? 0 : int.Parse((string)data["arenaTitle"]);
        arenaRecord.totalArenaPoint = data["totalArenaPoint"] == null ? 0 : int.Parse((string)data["totalArenaPoint"]);
        arenaRecord.totalWin = data["totalWin"] == null ? 0 : int.Parse((string)data["totalWin"]);
        arenaRecord.totalDefence = data["totalDefence"] == null ? 0 : int.Parse((string)data["totalDefence"]);
        arenaRecord.totalMatchCount = data["totalMatchCount"] == null ? 0 : int.Parse((string)data["totalMatchCount"]);
        arenaRecord.bestArenaRank = data["bestArenaRank"] == null ? 0 : int.Parse((string)data["bestArenaRank"]);
        arenaRecord.bestArenaPoint = data["bestArenaPoint"] == null ? 0 : int.Parse((string)data["bestArenaPoint"]);
        arenaRecord.bestArenaTitle = data["bestArenaTitle"] == null ? 0 : int.Parse((string)data["bestArenaTitle"]);
        arenaRecord.bestConsecutiveWin = data["bestConsecutiveWin"] == null ? 0 : int.Parse((string)data["bestConsecutiveWin"]);
        arenaRecord.bestConsecutiveLose = data["bestConsecutiveLose"] == null ? 0 : int.Parse((string)data["bestConsecutiveLose"]);
    }
    #endregion

    #region 출석
    public bool IsAttendanceCheck { get; set; }

    public int AttendanceCount { get; set; }

    public int ReturnCount { get; set; }

    #endregion

    #region our json;

    public int heroEventID { get; set; }
    public int nextHeroEventID { get; set; }

    private int _heroEventCount = 0;
    public int heroEventCount { get { return _heroEventCount; } set { _heroEventCount = value; } }
    /// <summary>
    /// True only while an event id is set and fewer than 15 counts have been used.
    /// </summary>
    public bool haveHeroEvent
    {
        get
        {
            if (heroEventID != 0 && heroEventCount < 15)
            {
                return true;
            }
            return false;
        }
    }
    #endregion our json

    #region Fenvirio
    private List<string> googleAcceptQuests = new List<string>();
    public List<string> GoogleAcceptQuests { get { return googleAcceptQuests; } set { googleAcceptQuests = value; } }

    #endregion

    #region 한정 상품.
    private List<MonthlyInfo> myMonthlyItems = new List<MonthlyInfo>();
    /// <summary>
    /// Returns the first monthly entry with the id, or null.
    /// </summary>
    public MonthlyInfo GetMonthlyInfo(uint id)
    {
        for (int i = 0; i < myMonthlyItems.Count; ++i)
        {
            if (myMonthlyItems[i].id == id)
                return myMonthlyItems[i];
        }
        return null;
    }
    #endregion

    #region rebuy

    /// <summary>
    /// Rebuy state keyed by shop id. It is filled by the Rebuy setter and SetRebuyLocalInfo, and
    /// GetRebuyLocalInfo inserts defaults into it.
    /// </summary>
    Dictionary<uint, RebuyInfo> rebuyInfoList = new Dictionary<uint, RebuyInfo>();

    #region Product List

    /// <summary>
    /// Expects JSON shaped as type, then shop id, then eTime, rewardExpiredTime and cnt. Type keys
    /// 0 to 8 are scanned. Times in yyyyMMddHHmm form are re-rendered with the current culture's
    /// "G" format. Invalid JSON leaves the previous state. Only rebuyInfoList is cleared, so
    /// monthly entries accumulate across assignments. A shop id repeated under two types makes
    /// Dictionary.Add throw.
    /// </summary>
    public string Rebuy
    {
        set
        {
            Hashtable rebuyTable = MiniJsonExtensions.hashtableFromJson(value);
            if (rebuyTable == null)
                return;

            this.rebuyInfoList.Clear();
            for (int type = 0; type <= 8; type++)
            {
                Hashtable subTable = null;
                ICollection subKeys = null;
                if (rebuyTable[type.ToString()] != null)
                {
                    subTable = (Hashtable)rebuyTable[type.ToString()];
                    subKeys = subTable.Keys;
                }
                else
                    continue;
                foreach (object id in subKeys)
                {
                    Hashtable timeTable = null;
                    ICollection timeKeys = null;

                    if (subTable != null && subTable.Contains(id.ToString()) && subTable[id.ToString()] != null)
                    {
                        timeTable = (Hashtable)subTable[id.ToString()];
                        timeKeys = timeTable.Keys;
                    }
                    else
                        continue;

                    string purchaseDate = null;
                    string rewardDate = null;
                    int count = 0;
                    foreach (object key in timeKeys)
                    {
                        UnityEngine.Debug.Log(key.ToString());
                        string timeValue = timeTable[key.ToString()].ToString();
                        if ("eTime" == key.ToString())
                        {
                            DateTime date = DateTime.ParseExact(timeValue, "yyyyMMddHHmm", null);
                            purchaseDate = date.ToString("G");
                        }
                        else if ("rewardExpiredTime" == key.ToString())
                            rewardDate = DateTime.ParseExact(timeValue, "yyyyMMddHHmm", null).ToString("G");
                        else if ("cnt" == key.ToString())
                            count = int.Parse(timeValue);
                    }

                    // Monthly shop ids also get a MonthlyInfo carrying the two formatted times.
                    if (uint.Parse(id.ToString()) == (uint)DataShop.eShopID.MONTHLY ||
                        uint.Parse(id.ToString()) == (uint)DataShop.eShopID.MONTHLY_PREMIUM)
                    {
                        MonthlyInfo monthly = new MonthlyInfo();
                        monthly.id = uint.Parse(id.ToString());
                        monthly.expiredTime = purchaseDate;
                        monthly.rewardExpiredTime = rewardDate;
                        this.myMonthlyItems.Add(monthly);
                    }

                    rebuyInfoList.Add(uint.Parse(id.ToString()),
                        new RebuyInfo(purchaseDate, rewardDate, count));

                }
            }


        }
    }

    /// <summary>
    /// Inserts or replaces the entry. For the two monthly ids it also creates or updates the
    /// matching MonthlyInfo times.
    /// </summary>
    public void SetRebuyLocalInfo(uint id, RebuyInfo rebuyInfo)
    {
        if (rebuyInfoList.ContainsKey(id) == false)
            rebuyInfoList.Add(id, rebuyInfo);
        else
            rebuyInfoList[id] = rebuyInfo;

        if (id == (uint)DataShop.eShopID.MONTHLY ||
            id == (uint)DataShop.eShopID.MONTHLY_PREMIUM)
        {

            //Monthly Item Prev Data
            if (this.GetMonthlyInfo(id) == null)
            {
                MonthlyInfo monthly = new MonthlyInfo();
                monthly.id = id;
                monthly.expiredTime = rebuyInfo.expiredTime;
                monthly.rewardExpiredTime = rebuyInfo.rewardExpiredTime;
                this.myMonthlyItems.Add(monthly);
            }
            else
            {
                foreach (var monthly in this.myMonthlyItems)
                {
                    if (monthly.id == id)
                    {
                        monthly.expiredTime = rebuyInfo.expiredTime;
                        monthly.rewardExpiredTime = rebuyInfo.rewardExpiredTime;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Unknown ids get a default RebuyInfo inserted, so the final lookup cannot miss. For monthly
    /// ids with equal stored expiry times, the entry is returned as is. Otherwise a still-unexpired
    /// MONTHLY entry is copied over MONTHLY_PREMIUM, and then a still-unexpired MONTHLY_PREMIUM
    /// over MONTHLY. Example: MONTHLY expiring in two days with no premium time leaves both entries
    /// holding MONTHLY's data.
    /// </summary>
    public RebuyInfo GetRebuyLocalInfo(uint id)
    {
        if (rebuyInfoList.ContainsKey(id) == false)
            rebuyInfoList.Add(id, new RebuyInfo());

        if (id == (uint)DataShop.eShopID.MONTHLY ||
            id == (uint)DataShop.eShopID.MONTHLY_PREMIUM)
        {
            // Monthly Premium과 Monthly 가 Update Info가 다른다.
            if (rebuyInfoList.ContainsKey((uint)DataShop.eShopID.MONTHLY) &&
                rebuyInfoList.ContainsKey((uint)DataShop.eShopID.MONTHLY_PREMIUM))
            {
                RebuyInfo premiumInfo =
                      rebuyInfoList[(uint)DataShop.eShopID.MONTHLY];
                RebuyInfo monthlyInfo =
                       rebuyInfoList[(uint)DataShop.eShopID.MONTHLY_PREMIUM];
                if (premiumInfo.expiredTime ==
                    monthlyInfo.expiredTime)
                {
                    return rebuyInfoList[id];
                }
            }

            // Monthly Premium의 Expired된 Data
            if (rebuyInfoList.ContainsKey((uint)DataShop.eShopID.MONTHLY))
            {
                RebuyInfo monthlyInfo =
                    rebuyInfoList[(uint)DataShop.eShopID.MONTHLY];
                if (monthlyInfo.expiredTime != null)
                {
                    // expiredTime was written with the "G" format, so DateTime.Parse must run
                    // under the same culture to read it back.
                    TimeSpan remainTime =
                       System.DateTime.Parse(
                            this.rebuyInfoList[(uint)DataShop.eShopID.MONTHLY].expiredTime)
                       - TimeHelper.GetServerCurrentTime();
                    if (TimeSpan.Zero < remainTime)
                    {
                        Debug.LogError("MONTHLY expiredTime");

                        if (rebuyInfoList.ContainsKey((uint)DataShop.eShopID.MONTHLY_PREMIUM) == false)
                            rebuyInfoList.Add((uint)DataShop.eShopID.MONTHLY_PREMIUM, new RebuyInfo());
                        rebuyInfoList[(uint)DataShop.eShopID.MONTHLY_PREMIUM] =
                            rebuyInfoList[(uint)DataShop.eShopID.MONTHLY];
                    }
                }
            }

            //Monthly Item Expired되었을 경우
            if (rebuyInfoList.ContainsKey((uint)DataShop.eShopID.MONTHLY_PREMIUM))
            {
                RebuyInfo mothlyPreInfo =
                   rebuyInfoList[(uint)DataShop.eShopID.MONTHLY_PREMIUM];
                if (mothlyPreInfo.expiredTime != null)
                {
                    TimeSpan remainTime =
                        System.DateTime.Parse(
                             this.rebuyInfoList[(uint)DataShop.eShopID.MONTHLY_PREMIUM].expiredTime)
                        - TimeHelper.GetServerCurrentTime();
                    if (TimeSpan.Zero < remainTime)
                    {
                        Debug.LogError("MONTHLY_PREMIUM expiredTime");

                        if (rebuyInfoList.ContainsKey((uint)DataShop.eShopID.MONTHLY) == false)
                            rebuyInfoList.Add((uint)DataShop.eShopID.MONTHLY, new RebuyInfo());
                        rebuyInfoList[(uint)DataShop.eShopID.MONTHLY] =
                            rebuyInfoList[(uint)DataShop.eShopID.MONTHLY_PREMIUM];
                    }
                }
            }

        }


        return rebuyInfoList[id];

    }

    /// <summary>
    /// Iterates a snapshot of the keys, so writing entries back does not invalidate the enumerator.
    /// Reading, changing and storing again works whether RebuyInfo is a class or a struct.
    /// </summary>
    public void CountInitRebuyLocalInfo()
    {
        foreach (uint id in rebuyInfoList.Keys.ToList())
        {
            RebuyInfo tem = rebuyInfoList[id];
            tem.rebuyCount = 0;
            rebuyInfoList[id] = tem;
        }
    }

    #endregion

    #endregion

    #region 던젼 레이팅

    /// <summary>
    /// Each character of DungeonRating is one digit rating. Example: "0312" at index 2 gives 1. A
    /// null string or an index past the end gives 0.
    /// </summary>
    public int GetDungeonRating(int index)
    {
        if (DungeonRating == null)
        {
            return 0;
        }

        char[] c = DungeonRating.ToCharArray();
        if (c.Count() <= index)
        {
            return 0;
        }
        return c[index] - '0';
    }

    /// <summary>
    /// Shop tables are keyed by the shop type's integer value as a string.
    /// </summary>
    public Hashtable GetSpecialShop(ESpecialShopType shopType)
    {
        if (SpecialShop == null || !SpecialShop.ContainsKey(((int)shopType).ToString()))
        {
            return null;
        }

        return (Hashtable)SpecialShop[((int)shopType).ToString()];
    }

    /// <summary>
    /// A missing table or key yields local DateTime.Now. Stored values use "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    public DateTime GetSpecialShopLastResetDateTime()
    {
        if (SpecialShop == null || !SpecialShop.ContainsKey("lastResetDateTime"))
        {
            return DateTime.Now;
        }

        return DateTime.ParseExact((string)SpecialShop["lastResetDateTime"], "yyyy-MM-dd HH:mm:ss", null);
    }

    /// <summary>
    /// Stamps local time in the same format GetSpecialShopLastResetDateTime parses. A null table is
    /// left alone.
    /// </summary>
    public void UpdateSpecialShopLastResetDateTime()
    {
        if (SpecialShop == null)
            return;

        SpecialShop["lastResetDateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    public void SetSpecialShop(ESpecialShopType shopType, Hashtable table)
    {
        if (SpecialShop == null)
        {
            SpecialShop = new Hashtable();
        }

        SpecialShop[((int)shopType).ToString()] = table;
    }


    /// <summary>
    /// A per-dungeon lastUpdateDateTime overrides the table-wide one. After a daily rollover at
    /// "dungeonRetryDailyResetHour", the stored count is reset in place to a boxed 0L, so the long
    /// unbox below still works. If neither timestamp exists, ParseExact on the empty string throws.
    /// </summary>
    public int GetDungeonEnterCount(int dungeonID)
    {
        if (DungeonRetry == null)
        {
            return 0;
        }
        Hashtable retry = (Hashtable)DungeonRetry["dungeons"];
        if (retry == null)
        {
            return 0;
        }
        if (!retry.ContainsKey(dungeonID.ToString()))
        {
            return 0;
        }

        Hashtable dungeon = (Hashtable)retry[dungeonID.ToString()];
        int enterCount = (int)(long)dungeon["enterCount"];
        string lastUpdateDateTime = string.Empty;
        if (DungeonRetry.ContainsKey("lastUpdateDateTime"))
        {
            lastUpdateDateTime = (string)DungeonRetry["lastUpdateDateTime"];
        }
        if ((dungeon.ContainsKey("lastUpdateDateTime")))
        {
            lastUpdateDateTime = (string)dungeon["lastUpdateDateTime"];
        }

        bool isChange = TimeHelper.IsChangeDay(DateTime.ParseExact(lastUpdateDateTime, "yyyy-MM-dd HH:mm:ss", null), "dungeonRetryDailyResetHour");
        if (isChange == true)
        {
            dungeon["enterCount"] = 0L;
        }

        return (int)(long)dungeon["enterCount"];
    }

    /// <summary>
    /// Same rollover rule as GetDungeonEnterCount, applied to resetCount.
    /// </summary>
    public int GetDungeonEnterResetCount(int dungeonID)
    {
        if (DungeonRetry == null)
        {
            return 0;
        }
        Hashtable retry = (Hashtable)DungeonRetry["dungeons"];
        if (retry == null)
        {
            return 0;
        }
        if (!retry.ContainsKey(dungeonID.ToString()))
        {
            return 0;
        }

        Hashtable dungeon = (Hashtable)retry[dungeonID.ToString()];
        int retryCount = (int)(long)dungeon["resetCount"];
        string lastUpdateDateTime = string.Empty;
        if (DungeonRetry.ContainsKey("lastUpdateDateTime"))
        {
            lastUpdateDateTime = (string)DungeonRetry["lastUpdateDateTime"];
        }
        if ((dungeon.ContainsKey("lastUpdateDateTime")))
        {
            lastUpdateDateTime = (string)dungeon["lastUpdateDateTime"];
        }

        bool isChange = TimeHelper.IsChangeDay(DateTime.ParseExact(lastUpdateDateTime, "yyyy-MM-dd HH:mm:ss", null), "dungeonRetryDailyResetHour");
        if (isChange == true)
        {
            dungeon["resetCount"] = 0L;
        }

        return (int)(long)dungeon["resetCount"];
    }

    /// <summary>
    /// One entry of a special shop's goods string. count defaults to 1. costCash and price keep
    /// their defaults when built by GetSpecialShopGoodsList.
    /// </summary>
    public class SpecialShopGoods
    {
        public SpecialShopGoods()
        {
            index = 0;
            id = 0;
            count = 1;
            sold = false;
            costCash = false;
            price = 0;
        }

        public int index;
        public uint id;
        public EBattleRewardType type;
        public int count;
        public bool sold = false;
        public bool costCash;
        public int price;
    }

    /// <summary>
    /// Parses "id,count,sold" entries separated by ';'. Example: "X,3,1" gives count 3 and sold
    /// true. Ids with no data row are logged and skipped without advancing index, so index counts
    /// kept entries only. Reward types outside the three cases keep id 0.
    /// </summary>
    public List<SpecialShopGoods> GetSpecialShopGoodsList(ESpecialShopType shopType)
    {
        Hashtable table = GetSpecialShop(shopType);

        if (table == null)
        {
            return null;
        }

        List<SpecialShopGoods> goodsList = new List<SpecialShopGoods>();

        string[] goodsData = ((string)table["goods"]).Split(';');
        int index = 0;
        foreach (string data in goodsData)
        {
            string[] goods = data.Split(',');
            SpecialShopGoods ssg = new SpecialShopGoods();
            ssg.index = index;

            uint goodsID = (uint)UInt32.Parse(goods[0]);
            EBattleRewardType rewardType = GameHelper.GetBattleRewardTypeByID(goodsID);
            switch (rewardType)
            {
                case EBattleRewardType.Character:
                    DataActor actorData = DataActor.GetByID(goodsID);
                    if (actorData == null)
                    {
                        Debug.LogError("Not Exist Actor : " + goodsID);
                        // continue inside the switch moves on to the next goods entry of the
                        // foreach.
                        continue;
                    }
                    ssg.id = actorData.GetID();
                    break;
                case EBattleRewardType.Equipment:
                    DataEquipment equipData = DataEquipment.GetByID(goodsID);
                    if (equipData == null)
                    {
                        Debug.LogError("Not Exist Equipment : " + goodsID);
                        continue;
                    }
                    ssg.id = equipData.GetID();
                    break;
                case EBattleRewardType.Material:
                    DataMaterial materialData = DataMaterial.GetByID(goodsID);
                    if (materialData == null)
                    {
                        Debug.LogError("Not Exist DataMaterial : " + goodsID);
                        continue;
                    }
                    ssg.id = materialData.GetID();
                    break;
            }
            ssg.type = rewardType;
            ssg.count = int.Parse(goods[1]);
            ssg.sold = int.Parse(goods[2]) == 1 ? true : false;

            goodsList.Add(ssg);

            ++index;
        }

        return goodsList;
    }

    /// <summary>
    /// Copies the existing digits and grows the string to index + 1 when needed, leaving any gap
    /// positions as '\0'. Example: "012" with index 4 and rating 2 gives five characters ending in
    /// '\0' and '2'. DungeonRating must be non-null, and rating must be 0 to 9 because char.Parse
    /// needs a single character.
    /// </summary>
    public void SetDungeonRating(int index, int rating)
    {
        char[] newRating = new char[DungeonRating.Length];
        if (index >= DungeonRating.Length)
        {
            newRating = new char[index + 1];
        }
        int i = 0;
        foreach (char c in DungeonRating.ToCharArray())
        {
            newRating[i] = c;
            ++i;
        }
        newRating[index] = char.Parse(rating.ToString());
        DungeonRating = new string(newRating);
    }

    #endregion
}
