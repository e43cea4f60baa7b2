/*
 * Defines the data holders that GameDataManager keeps. SaveInfo serializes itself to a binary
 * stream, ArenaInfo holds an arena opponent's characters and nation skill levels, and RaidInfo
 * holds raid party state. SaveInfo.Save writes fields in a fixed order and Load reads them back in
 * that same order, reading three flags only for file versions above 1, so the two methods must
 * change together. ArenaInfo and RaidInfo are filled from server hashtables and cleared by their
 * constructors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

#region SaveData
[System.Serializable]
public class SaveInfo : IRenvanixSaveData
{
    public bool autoPlay = false;
    public bool speedUp = false;
    public DungeonInfo DungeonInfo = new DungeonInfo();
    public List<uint> ListAllyLike = new List<uint>();
    public List<uint> ListCharacterLike = new List<uint>();
    public Dictionary<uint, DateTime> characterRatings = new Dictionary<uint, DateTime>();
    public Dictionary<uint, DateTime> exosAlliesPlayTimes = new Dictionary<uint, DateTime>();
    public bool is60Fps = true;
    public int loginKind = -1;
    /// <summary>
    /// Written and read one flag at a time in index order, so changing the length changes the file
    /// layout.
    /// </summary>
    public bool[] openContents = new bool[6];

    /// <summary>
    /// Written at the start of every file. A layout change needs a new number and a matching
    /// version check in Load.
    /// </summary>
    public static int CurrentVersion = 2;
    public static string FileName;
    /// <summary>
    /// Static and set by the most recent Load. Load compares it with 1 to skip fields that version
    /// 1 files lack.
    /// </summary>
    public static int LoadedFileVersion = 0;

    /// <summary>
    /// new 에서 사용할 load함수
    /// </summary>
    public IRenvanixSaveData Load(BinaryReader br)
    {
        // A version mismatch is only logged, and reading goes on with the same layout. Values are
        // added to the existing lists rather than replacing them.
        LoadedFileVersion = br.ReadInt32();

        Debug.Log(string.Format("Start to load the game save file(version:{0}).", LoadedFileVersion));
        if (SaveInfo.CurrentVersion != LoadedFileVersion)
        {
            Debug.LogError(string.Format("SaveFile({2}) version({0}) mismatches current version({1}).", LoadedFileVersion, SaveInfo.CurrentVersion, SaveInfo.FileName));
        }

        // Each list is a count followed by that many UInt32 values.
        int count = br.ReadInt32();
        for (int i = 0; i < count; ++i)
        {
            ListAllyLike.Add(br.ReadUInt32());
        }

        count = br.ReadInt32();
        for (int i = 0; i < count; ++i)
        {
            ListCharacterLike.Add(br.ReadUInt32());
        }

        // Version 1 files lack these three flags, so they keep their defaults of false, false and
        // true.
        if (LoadedFileVersion > 1)
        {
            autoPlay = br.ReadBoolean();
        }
        if (LoadedFileVersion > 1)
        {
            speedUp = br.ReadBoolean();
        }
        if (LoadedFileVersion > 1)
        {
            is60Fps = br.ReadBoolean();
        }

        // loginKind and openContents are read for every version.
        loginKind = br.ReadInt32();

        for (int i = 0; i < openContents.Length; i++)
        {
            openContents[i] = br.ReadBoolean();
        }

        DungeonInfo.Load(br);

        // Each entry is a length-prefixed UTF-8 string "id|time". Entries that fail to parse are
        // skipped: "12|" splits into two parts, but the empty time fails TryParse.
        count = br.ReadInt32();
        for (int i = 0, iMax = count; i < iMax; ++i)
        {
            int byteSize = br.ReadInt32();
            byte[] byteArray = br.ReadBytes(byteSize);
            string val = System.Text.Encoding.UTF8.GetString(byteArray);
            string[] vals = val.Split('|');
            if (vals.Length > 1)
            {
                uint id = 0;
                DateTime time;
                if (uint.TryParse(vals[0], out id) && System.DateTime.TryParse(vals[1], out time))
                {
                    characterRatings[id] = time;
                }
            }
        }

        count = br.ReadInt32();
        for (int i = 0, iMax = count; i < iMax; ++i)
        {
            int byteSize = br.ReadInt32();
            byte[] byteArray = br.ReadBytes(byteSize);
            string val = System.Text.Encoding.UTF8.GetString(byteArray);
            string[] vals = val.Split('|');
            if (vals.Length > 1)
            {
                uint id = 0;
                DateTime time;
                if (uint.TryParse(vals[0], out id) && System.DateTime.TryParse(vals[1], out time))
                {
                    exosAlliesPlayTimes[id] = time;
                }
            }
        }

        return this;
    }

    public void Save(BinaryWriter bw)
    {
        // Always writes CurrentVersion, so a loaded version 1 file is saved as version 2.
        bw.Write(SaveInfo.CurrentVersion);

        int count = ListAllyLike.Count;
        bw.Write(count);
        for (int i = 0; i < count; ++i)
        {
            bw.Write(ListAllyLike[i]);
        }

        count = ListCharacterLike.Count;
        bw.Write(count);
        for (int i = 0; i < count; ++i)
        {
            bw.Write(ListCharacterLike[i]);
        }

        bw.Write(autoPlay);
        bw.Write(speedUp);
        bw.Write(is60Fps);

        bw.Write(loginKind);

        for (int i = 0; i < openContents.Length; i++)
        {
            bw.Write(openContents[i]);
        }

        DungeonInfo.Save(bw);

        bw.Write(characterRatings.Count);
        foreach (var kvp in characterRatings)
        {
            // The time is written with the default ToString and read back with DateTime.TryParse,
            // both under the current culture.
            string val = string.Format("{0}|{1}", kvp.Key, kvp.Value.ToString());
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(val);
            bw.Write(byteArray.Length);
            bw.Write(byteArray);
        }

        bw.Write(exosAlliesPlayTimes.Count);
        foreach (var kvp in exosAlliesPlayTimes)
        {
            string val = string.Format("{0}|{1}", kvp.Key, kvp.Value.ToString());
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(val);
            bw.Write(byteArray.Length);
            bw.Write(byteArray);
        }

        // Twenty zero Int32 values (80 bytes) follow the data; Load does not read them.
        for (int i = 0; i < 20; i++)
            bw.Write(0);
    }

    public void Reset()
    {
        // Resets the three flags and clears the like lists and ratings. loginKind, openContents,
        // DungeonInfo and ally play times are left as they are.
        autoPlay = false;
        speedUp = false;
        is60Fps = true;
        ListAllyLike.Clear();
        ListCharacterLike.Clear();
        characterRatings.Clear();
    }
}
#endregion
#region ArenaInfo
public class ArenaInfo
{
    public uint enemyKey
    {
        get;
        set;
    }
    public uint battleResult = (uint)0;
    public int rank = 0;
    public int addPoint
    {
        set;
        get;
    }
    public bool isFriendship = false;
    public ArenaUserInfo enemyUserInfo = null;
    public ArenaUserInfo myUserInfo = null;

    public CharInfo[] enemyInfos = new CharInfo[4];
    /// <summary>
    /// One level per nation skill position. It is empty until NationSkill is set or after a reset.
    /// </summary>
    private int[] nationSkillLevel = new int[0];

	public Hashtable NationSkill
	{
		set
		{
            // Array length comes from server levels as (max - min) / step + 1. For example, min
            // 10, max 50 and step 10 give 5 entries, read from skillNo1 to skillNo5. A null table
            // sets every entry to 0, and a missing key throws on ToString.
            int minLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMinUserLevel");
            int maxLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMaxUserLevel");
            int stepLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillUserLevelStep");
            nationSkillLevel = new int[(maxLevel - minLevel) / stepLevel + 1];
            for (int i = 0; i < nationSkillLevel.Length; i++)
            {
                nationSkillLevel[i] = (value == null) ? 0 : int.Parse(value["skillNo" + (i+1).ToString()].ToString());
            }
        }
	}

    public int GetNationSkillLevelByIndex(int idx)
    {
        // -1 marks an index outside the current level array.
        if (idx <= -1 || idx >= nationSkillLevel.Length)
            return -1;

        return nationSkillLevel[idx];
    }

    public int GetNationSkillLevelById(uint id)
    {
        // Looks up the skill's position in the SaintWest nation's skill list and uses that
        // position as the level index. It returns -1 if the nation or skill is not found.
        DataNation nation = DataNation.GetByEnumID(ENation.SaintWest.ToString().ToUpper());

        if (nation != null)
        {
            for (int i = 0; i < nation.GetSKILL_IDCount(); i++)
            {
                DataSkill skill = nation.GetSKILL_ID(i);

                if (skill != null && skill.GetID() == id)
                    return GetNationSkillLevelByIndex(i);
            }
        }

        return -1;
    }

    public void ResetNationSkill()
    {
        nationSkillLevel = new int[0];
    }

    public List<DataSkill> GetNationSkillList()
    {
        DataNation nation = DataNation.GetByEnumID(ENation.SaintWest.ToString().ToUpper());
        List<DataSkill> list = new List<DataSkill>();

        if (nation != null)
        {
            for (int i = 0; i < nation.GetSKILL_IDCount(); i++)
            {
                DataSkill skill = nation.GetSKILL_ID(i);

                // Lists only skills whose level is above zero, in the nation's order.
                if (skill != null && i < nationSkillLevel.Length && nationSkillLevel[i] > 0)
                    list.Add(skill);
            }
        }

        return list;
    }
    public ArenaInfo()
    {
        Reset();
    }

    public void Reset()
    {
        battleResult = (uint)0;
        rank = 0;
        enemyKey = (uint)0;
        isFriendship = false;
        // Five enemy slots, all null until SettingCharacterInfos or SetEnemyInfo fills them.
        enemyInfos = new CharInfo[5];
        for (int i = 0; i < 5; ++i)
        {
            enemyInfos[i] = null;
        }
        enemyUserInfo = null;
        myUserInfo = null;
        addPoint = 0;
        nationSkillLevel = new int[0];
    }

    public void SettingCharacterInfos(ArrayList characters)
    {
        // Slots follow the server list's order. An entry whose characterID is unknown to DataActor
        // leaves its slot null.
        for (int i = 0; i < characters.Count; i++)
        {
            Hashtable infos = (Hashtable)characters[i];
            uint dataID = uint.Parse((string)infos["characterID"]);

            if (isValidCharacterData(dataID))
            {
                CharInfo info = new CharInfo(uint.Parse((string)infos["characterKey"]), dataID);
                info.Exp = int.Parse((string)infos["exp"]);
                info.CreateDate = Convert.ToDateTime((string)infos["createDate"]);
                info.LvEnchant = int.Parse((string)infos["enchantCount"]);
                enemyInfos[i] = info;
            }
            else
            {
                enemyInfos[i] = null;
            }
        }
    }

    private bool isValidCharacterData(uint id)
    {
        DataActor data = DataActor.GetByID(id);
        if(data == null)
        {
            Debug.LogError("not exist charData : " + id);
            return false;
        }
        return true;
    }

    public void SetEnemyInfo(CharInfo c, int index)
    {
        // Indexes of five or more are ignored here and give null in GetEnemyInfo.
        if (index >= 5)
        { return; }

        enemyInfos[index] = c;
    }

    public CharInfo GetEnemyInfo(int index)
    {
        if (index >= 5)
        { return null; }

        return enemyInfos[index];
    }

    public CharInfo GetEnemyInfoByKey(uint key)
    {
        foreach (CharInfo element in enemyInfos)
        {
            if (element == null)
                continue;

            if (element.Key == key)
            {
                return element;
            }
        }
        return null;
    }

    public void SetEnemyEquipItems(ArrayList equipItems)
    {
        // Items are matched to enemies by characterKey, so SettingCharacterInfos must run first.
        // Items for unknown keys are dropped.
        for (int i = 0; i < equipItems.Count; i++)
        {
            Hashtable infos = (Hashtable)equipItems[i];
            uint characterKey = uint.Parse((string)infos["characterKey"]);
            CharInfo enemy = GetEnemyInfoByKey(characterKey);
            if (enemy != null)
            {
                enemy.SetEquipItem(infos);
            }
        }
    }

    public float GetEnemyNationSkillAttackPower()
    {
        // Sums 0.066667 times the grow value of each positive level. For example, grow values 3
        // and 6 give about 0.6.
        float unitCorrectionValue = 0.066667f;
        float attackPower = 0;
        for (int i = 0; i < nationSkillLevel.Length; i++)
        {
            if (nationSkillLevel[i] > 0)
                attackPower += unitCorrectionValue * GameHelper.GetSkillLevelGrowValue(nationSkillLevel[i]);
        }
        return attackPower;
    }
}
#endregion
#region RaidInfo
public class RaidInfo
{
    public enum Mode
    {
        Multi = 0,
        Single,
        Guild,
    }

    public Mode mode
    {
        get;
        set;
    }
    public bool isRetry;
    public bool isInvite;
    public int inviteDungeonID;
    public int inviteChannelID;
    public int inviteUserKey;
    public string inviteNickName;

    public bool isPlay;
    public int dungeonID;
    public int channelID;
    public int clearGold;
    public List<UIRaid.RaidPartyInfo> listRaidPartyInfo;
    public List<UISingleRaid.RaidPartyInfo> listRaidSinglePartyInfo = new List<UISingleRaid.RaidPartyInfo>();
    public List<UIRaid.RaidPartyInfo> listBeforeRaidPartyInfo = new List<UIRaid.RaidPartyInfo>();
    public List<string> listInvitedNickNames = new List<string>();
    public int dropEquipItemID;

    public RaidInfo()
    {
        Init();
    }

    public void Init()
    {
        // mode, the invite target fields and listRaidSinglePartyInfo are not reset here.
        isRetry = false;
        isInvite = false;
        isPlay = false;
        dungeonID = 0;
        channelID = 0;
        listRaidPartyInfo = null;
        listBeforeRaidPartyInfo.Clear();
        listInvitedNickNames.Clear();
        dropEquipItemID = 0;
        clearGold = 0;
    }

    /// <summary>
    /// Joins members other than the local user as "key,serverID" pairs separated by ";". For
    /// example, others 11 on server 1 and 12 on server 2 give "11,1;12,2". A null list gives an
    /// empty string.
    /// </summary>
    public string GetPartyUserKeysWithoutMe()
    {
        string partyKeys = string.Empty;
        if (listRaidPartyInfo == null)
            return partyKeys;

        listRaidPartyInfo.ForEach(partyInfo =>
        {
            if (partyInfo.userKey != Root.Instance.UserInfo.Key)
            {
                partyKeys += partyKeys == string.Empty ? partyInfo.userKey.ToString() + "," + partyInfo.gameDBServerID.ToString() : ";" + partyInfo.userKey.ToString() + "," + partyInfo.gameDBServerID.ToString();
            }
        });

        return partyKeys;
    }

    public UIRaid.RaidPartyInfo GetRaidPartyInfo(int key)
    {
        if (listRaidPartyInfo == null)
            return null;

        foreach (UIRaid.RaidPartyInfo info in listRaidPartyInfo)
        {
            if (info.userKey == key)
                return info;
        }
        return null;
    }

    /// <summary>
    /// Counts as solo when there is no party list or at most one member is online.
    /// </summary>
    public bool IsSoloPlay()
    {
        if (listRaidPartyInfo == null)
            return true;

        int count = 0;
        listRaidPartyInfo.ForEach(info =>
        {
            if (info.online)
            {
                count++;
            }
        });

        if (count > 1)
        {
            return false;
        }
        return true;
    }
}
#endregion
