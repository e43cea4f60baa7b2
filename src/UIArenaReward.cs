/*
 * Shows the arena rewards in two tabs, Weekly and Season, both built once in Awake. Weekly entries
 * come from the package table, one for each package whose ID name contains P_ARENA_REWARD_VIP.
 * Season entries are tiers 15 down to 1, with their numbers from SetRewardInfo. SetRewardState
 * switches the FSM state and the visible group, then BuilRewardList rebuilds only the current
 * tab's panel, whose rows are filled by RefreshWeeklyList or RefreshSeasonList.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIArenaReward : FSM<UIArenaReward.State> {

    public enum State
    {
        Weekly,
        Season
    }

    public XSUIDraggablePanelInventory penalListWeekly;
    public XSUIDraggablePanelInventory penalListSeason;

    List<UIMailBoxItem.SimpleInfo> listWeeklyInfo = new List<UIMailBoxItem.SimpleInfo>();
    List<RewardInfo> listSeasonInfo = new List<RewardInfo>();
    /// <summary>
    /// Package data keyed by package ID; SetDicData fills it with only the weekly reward packages.
    /// </summary>
    Dictionary<uint, DataPackage> dicData = new Dictionary<uint, DataPackage>();

    /// <summary>
    /// One season row: its tier, the number passed to its rank text, the icon sprite name and a
    /// value.
    /// </summary>
    public class RewardInfo
    {
        public int arenaRewardTier;
        public int seasonRate;
        public string rewardType;
        public int rewardValue;

        public RewardInfo(int tier)
        {
            arenaRewardTier = tier;
        }
    }

    public XSUIState uiState;
	// Use this for initialization

    void Awake()
    {
        SetDicData();
        // Builds one entry per matching package and expects their names to run from
        // P_ARENA_REWARD_VIP_1 upward without gaps; a missing number makes Enum.Parse or the
        // dictionary lookup throw.
        for (int i = 0; i < dicData.Count; i++)
        {
            UIMailBoxItem.SimpleInfo info = new UIMailBoxItem.SimpleInfo();
            SetRewardWeeklyInfo(info, i);
            listWeeklyInfo.Add(info);
        }

        // Tier 15 is listed first and tier 1 last.
        for (int i = 15; i >= 1; i--)
        {
            RewardInfo info = new RewardInfo(i);
            SetRewardInfo(info, State.Season);
            listSeasonInfo.Add(info);
        }
    }

	void Start ()
    {
        SetRewardState(State.Weekly);
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnEnable()
    {
        BuilRewardList();
    }


    void SetRewardState(State state)
    {
        ChangeState(state, false);
        // Activates the UI group named after the state, 'Weekly' or 'Season'.
        uiState.SetActive(state.ToString());
        BuilRewardList();
    }

    void BuilRewardList()
    {
        // Only the current tab's panel is rebuilt.
        if (CurrentState == State.Season)
            penalListSeason.BuildInventory(listSeasonInfo.Count, RefreshSeasonList, gameObject);
        else if (CurrentState == State.Weekly)
            penalListWeekly.BuildInventory(listWeeklyInfo.Count, RefreshWeeklyList, gameObject);
    }

    // 오름차순 정렬, 데이터 꽉차게 처리
    void RefreshSeasonList(XSUIDraggablePanelInventory.Line line)
    {
        for (int i = 0; i < line.go.Length; i++)
        {
            // Slot i of line idx maps to element idx * slots + i; slots past the end are hidden
            // and renamed 'item'.
            int listIndex = line.idx * line.go.Length + i;
            if (listIndex < listSeasonInfo.Count)
            {

                line.go[i].SetActive(true);
                line.go[i].name = listSeasonInfo[listIndex].arenaRewardTier.ToString();

                UIArenaRewardItem item = line.go[i].GetComponent<UIArenaRewardItem>();
                RefreshRankListItem(item, listSeasonInfo[listIndex]);
            }
            else
            {
                line.go[i].name = "item";
                line.go[i].SetActive(false);
            }
        }
    }

    void RefreshWeeklyList(XSUIDraggablePanelInventory.Line line)
    {
        for (int i = 0; i < line.go.Length; i++)
        {
            int listIndex = line.idx * line.go.Length + i;
            if (listIndex < listWeeklyInfo.Count)
            {

                line.go[i].SetActive(true);
                line.go[i].name = listWeeklyInfo[listIndex].packageID.ToString();

                UIMailBoxItem item = line.go[i].GetComponent<UIMailBoxItem>();
                item.SimpleSetup(listWeeklyInfo[listIndex]);
            }
            else
            {
                line.go[i].name = "item";
                line.go[i].SetActive(false);
            }
        }
    }

    void RefreshRankListItem(UIArenaRewardItem item, RewardInfo info)
    {
        // Only the second reward slot is filled, so each row's reward array needs at least two
        // entries.
        item.reward[1].newObj.SetActive(true);
        item.reward[1].imgIcon.spriteName = info.rewardType;
        // On the season tab, the value label shows the localized name of the title whose enum
        // value equals the tier.
        item.reward[1].labelValue.text = (CurrentState == State.Season) ?
            Localization.instance.Get(((EArenaTitle)info.arenaRewardTier).ToString()) : info.rewardValue.ToString();

        // Tiers 1 to 8 and tiers 9 and up use different format strings, each filled with
        // seasonRate.
        if (info.arenaRewardTier <= 8)
        {
            item.labelRank.text = string.Format(Localization.instance.Get("UI_LABEL_ARENA_REWARD_RATE"), info.seasonRate.ToString());
        }
        else
        {
            item.labelRank.text = string.Format(Localization.instance.Get("UI_LABEL_ARENA_REWARD_RANK"), info.seasonRate.ToString());
        }
    }

    void SetDicData()
    {
        foreach (DataPackage value in DataPackage.GetDicDataPackage().Values)
        {
            // Matches on a substring of the enum name, so every package ID whose name contains
            // this text is included.
            if (((DataPackage.ePackageID)value.GetID()).ToString().IndexOf("P_ARENA_REWARD_VIP") != -1)
            {
                dicData.Add(value.GetID(), value);
            }
        }
    }
    void SetRewardWeeklyInfo(UIMailBoxItem.SimpleInfo info, int num)
    {
        // num is 0-based while the names start at 1: num 0 looks up P_ARENA_REWARD_VIP_1.
        DataPackage.ePackageID id = (DataPackage.ePackageID)System.Enum.Parse(typeof(DataPackage.ePackageID), "P_ARENA_REWARD_VIP_" + (num + 1));
        DataPackage data = dicData[(uint)id];

        info.title = data.GetNAME();
        info.packageID = data.GetID();
        // Titles count down as num rises: num 0 gets title value 15 and num 14 gets 1.
        info.arenaTitleValue = (EArenaTitle)(15 - num);   
    }
    void SetRewardInfo(RewardInfo info, State state)
    {
        // Season icons are named by the two-digit tier, so tier 7 uses 'Rank_07'; the Weekly state
        // uses 'Cash'.
        info.rewardType = (state == State.Season) ? "Rank_" + info.arenaRewardTier.ToString("D2") : "Cash";
        info.rewardValue = info.arenaRewardTier;

        // seasonRate comes from a per-tier table. In the Weekly state, rewardValue is also
        // replaced by the table's second number, while Season keeps rewardValue equal to the tier.
        // Tiers outside 1 to 15 keep seasonRate at 0.
        switch (info.arenaRewardTier)
        {
            case 1:
                info.seasonRate = 100;
                if (state == State.Weekly) { info.rewardValue = 1; }
                break;
            case 2:
                info.seasonRate = 90;
                if (state == State.Weekly) { info.rewardValue = 2; }
                break;
            case 3:
                info.seasonRate = 60;
                if (state == State.Weekly) { info.rewardValue = 4; }
                break;
            case 4:
                info.seasonRate = 40;
                if (state == State.Weekly) { info.rewardValue = 6; }
                break;
            case 5:
                info.seasonRate = 24;
                if (state == State.Weekly) { info.rewardValue = 8; }
                break;
            case 6:
                info.seasonRate = 12;
                if (state == State.Weekly) { info.rewardValue = 10; }
                break;
            case 7:
                info.seasonRate = 6;
                if (state == State.Weekly) { info.rewardValue = 15; }
                break;
            case 8:
                info.seasonRate = 3;
                if (state == State.Weekly) { info.rewardValue = 20; }
                break;
            case 9:
                info.seasonRate = 500;
                if (state == State.Weekly) { info.rewardValue = 30; }
                break;
            case 10:
                info.seasonRate = 250;
                if (state == State.Weekly) { info.rewardValue = 40; }
                break;
            case 11:
                info.seasonRate = 100;
                if (state == State.Weekly) { info.rewardValue = 50; }
                break;
            case 12:
                info.seasonRate = 30;
                if (state == State.Weekly) { info.rewardValue = 90; }
                break;
            case 13:
                info.seasonRate = 10;
                if (state == State.Weekly) { info.rewardValue = 120; }
                break;
            case 14:
                info.seasonRate = 3;
                if (state == State.Weekly) { info.rewardValue = 140; }
                break;
            case 15:
                info.seasonRate = 1;
                if (state == State.Weekly) { info.rewardValue = 150; }
                break;
            default:
                break;
        }
    }



    void OnClickWeeklyReward(GameObject go)
    {
        SetRewardState(State.Weekly);
    }
    void OnClickSeasonReward(GameObject go)
    {
        SetRewardState(State.Season);
    }

}
