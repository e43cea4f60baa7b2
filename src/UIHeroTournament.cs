/*
 * Runs the hero tournament screen. It keeps the player's tournament record in sync with the server
 * and shows rank, remaining entries, accrued and daily trophy rewards, and the countdown to the
 * rank reset. It also lets the player arrange the three defense parties, pick an opponent and
 * enter a fight. OnEnable starts two repeating timers and requests the player's tournament info.
 * That reply fills myTournamentInfo, the TournamentInfo object that nearly every other method
 * reads, and triggers the first full redraw; after that the half-second timer keeps the labels
 * current. Button handlers send HeroTournamentService calls through NetworkManager, and each reply
 * callback updates myTournamentInfo or the user info before redrawing the part it affects. The
 * rank reset time lives in static fields copied from the server properties on Awake and OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIHeroTournament : UIManager
{
    private const int PERIOD_BEFORE_UPDATE_HERO_TOURNAMENT_RANK = 30;
    private const int PERIOD_AFTER_UPDATE_HERO_TOURNAMENT_RANK = 30;
    // 클래스 초기화 (static 보다 우선 초기화가 되어야함)
    static UIHeroTournament ()
    {
    }

    /// <summary>
    /// Reads the raw flag directly, skipping the time-window checks that the
    /// IsResetHeroTournamentRank property applies first.
    /// </summary>
    public static bool GetIsResetHeroTournamentRank()
    {
        return _IsResetHeroTournamentRank;
    }

    /// <summary>
    /// Writes the same raw flag as the property setter. The flag only decides the result outside
    /// the reset windows the property checks.
    /// </summary>
    public static void SetIsResetHeroTournamentRank(bool value)
    {
        _IsResetHeroTournamentRank = value;
    }

    /// <summary>
    /// Index of the defense party currently highlighted. It is broadcast as OnSelectPartyIndex
    /// whenever it changes.
    /// </summary>
    protected int selectedPartyIndex = 0;
    public GameObject changeDeckMode;
    public UILabel labelSelectTarget;
    public UILabel labelInit;
    public XSUIState popupState;
    public UIRaidPartySlot[] partyInfoSlots;
    public UISelectEnterCharacter SelectEnterCharacter;

    /// <summary>
    /// First party picked while swapping decks; -1 means no pick yet. SelectParty stores the first
    /// pick here and swaps on the second.
    /// </summary>
    protected int changePartyIndex = -1;
    /// <summary>
    /// Assigned in Awake from GameDataManager and read by almost every refresh and handler below,
    /// so they rely on Awake having run.
    /// </summary>
    protected TournamentInfo myTournamentInfo = null;
    /// <summary>
    /// Set by the OnChangedDeckInfo message or by removing a character from a party. Closing the
    /// defense deck popup uploads the deck only while it is true, and a successful save clears it.
    /// </summary>
    protected bool isChangedDefenseDeck = false;
    public GameObject myInfo;
    public GameObject enableRewardInfo;
    public GameObject accureRewardInfo;
    public GameObject btnInit;
    /// <summary>
    /// False until the first getMyHeroTournament reply after each enable. It decides between a full
    /// redraw and a my-info-only redraw, and its negation is passed to SetTournamentInfo.
    /// </summary>
    protected bool init = false;
    public GameObject popupRefreshTarget;

    /// <summary>
    /// Opponent chosen in OnClickChallengeTarget. The enter reply uses it to find the enemy record,
    /// and a value of 0 or less makes that reply do nothing.
    /// </summary>
    protected int targetUserKey = 0;
    /// <summary>
    /// Recomputed in RefreshMyInfo as the dungeon entry limit minus entries used. It gates opponent
    /// selection, the cooldown label and what the init button sells.
    /// </summary>
    protected int remainEnterCount = 0;

    /// <summary>
    /// True while the player is choosing two defense parties to swap. SelectParty then treats
    /// clicks as swap picks instead of plain selection.
    /// </summary>
    protected bool isPartyChangeMode = false;
    private static bool _IsResetHeroTournamentRank = false;
    /// <summary>
    /// Next rank reset moment, shared by all instances. DateTime.MinValue means it is unknown, and
    /// both time properties then return neutral values.
    /// </summary>
    private static DateTime HeroTournamentRankResetUpdateTime;
    /// <summary>
    /// True from 30 minutes before the stored reset until 30 minutes after it. The after-window
    /// relies on WeeklyRankRestTime having already moved the stored time one day forward once the
    /// reset passed.
    /// </summary>
    public static bool IsResetHeroTournamentRank
    {
        get
        {
            if (UIHeroTournament.HeroTournamentRankResetUpdateTime == DateTime.MinValue)
            {
                return false;
            }

            // Time until 30 minutes before the reset. For a reset at 12:00, any time from 11:30 on
            // gives a span whose parts are all zero or negative, so the rank counts as resetting.
            var timeRemain = UIHeroTournament.HeroTournamentRankResetUpdateTime.AddMinutes(-30).Subtract(TimeHelper.GetChatServerCurrentTime());
            if (timeRemain.Days <= 0 && timeRemain.Hours <= 0 && timeRemain.Minutes <= 0 && timeRemain.Seconds <= 0)
            {
                return true;
            }

            var timeRemain2 = UIHeroTournament.HeroTournamentRankResetUpdateTime.AddMinutes(30).Subtract(TimeHelper.GetChatServerCurrentTime());
            // Once the stored time has advanced to tomorrow's 12:00, the span to 12:30 tomorrow
            // stays at least one day long only up to 12:30 today. This covers the half hour after
            // the reset just passed.
            if (timeRemain2.Days >= 1)
            {
                return true;
            }

            // Outside both windows the answer falls back to whatever the setter last stored.
            return _IsResetHeroTournamentRank;
        }
        set { _IsResetHeroTournamentRank = value; }
    }
    
    /// <summary>
    /// Time left until the stored reset. Once the reset has passed, the stored time is pushed one
    /// day later and written back to ServerProperty, so later Awake and OnEnable copies pick up the
    /// advanced time.
    /// </summary>
    public TimeSpan WeeklyRankRestTime
    {
        get
        {
            if (UIHeroTournament.HeroTournamentRankResetUpdateTime == DateTime.MinValue)
            {
                return TimeSpan.Zero;
            }

            TimeSpan timeRemain = UIHeroTournament.HeroTournamentRankResetUpdateTime.Subtract(TimeHelper.GetChatServerCurrentTime());

            // Returns zero for any stored time in year 1, not only for the exact MinValue checked
            // above.
            if (UIHeroTournament.HeroTournamentRankResetUpdateTime.Year == 1)
            {
                return TimeSpan.Zero;
            }

            // Example: reset 12:00, now 12:00:05. The span is negative, so the reset becomes 12:00
            // the next day and about 23:59:55 is returned.
            if (timeRemain.Days <= 0 && timeRemain.Hours <= 0 && timeRemain.Minutes <= 0 && timeRemain.Seconds <= 0)
            {
                UIHeroTournament.HeroTournamentRankResetUpdateTime = UIHeroTournament.HeroTournamentRankResetUpdateTime.AddDays(1);
                NetworkManager.Instance.ServerProperty.NextHeroTournamentRankUpdateDateTime = HeroTournamentRankResetUpdateTime;
                return UIHeroTournament.HeroTournamentRankResetUpdateTime.Subtract(TimeHelper.GetChatServerCurrentTime());
            }

            return timeRemain;
        }
    }
    public override void Awake()
    {
        base.Awake();
        // Copied here and again in OnEnable, so the time properties start from the server's value
        // each time the screen is created or shown.
        UIHeroTournament.HeroTournamentRankResetUpdateTime = NetworkManager.Instance.ServerProperty.NextHeroTournamentRankUpdateDateTime;
        this.myTournamentInfo = GameDataManager.Instance.GetTouramentInfo();
    }

    void OnEnable()
    {
        // Makes the next getMyHeroTournament reply do a full redraw instead of the lighter
        // periodic one.
        this.init = false;
        // Cancelling before each InvokeRepeating keeps repeated enables from stacking duplicate
        // timers. RefreshOneSecond actually fires every 0.5 s.
        CancelInvoke("RefreshOneSecond");
        InvokeRepeating("RefreshOneSecond", 0.0f, 0.5f);
        CancelInvoke("GetMyHeroTournamentInfo");
        // The poll starts after 30 s because the first fetch is sent directly at the end of this
        // method.
        InvokeRepeating("GetMyHeroTournamentInfo", 30.0f, 30.0f);
        UIHeroTournament.HeroTournamentRankResetUpdateTime = NetworkManager.Instance.ServerProperty.NextHeroTournamentRankUpdateDateTime;
        // 초기화
        for (int n = 0; n < this.partyInfoSlots.Length; n++)
        {
            // Clears the party slots so stale parties do not show before the server reply arrives.
            this.partyInfoSlots[n].Reset();
        }
        // Hidden until RefreshButtonLabels or RefreshMyInfo decides which purchase it offers.
        btnInit.SetActive(false);
        NetworkManager.Instance.Call(OnNetworkCallback_GetMyHeroTournament, "HeroTournamentService.getMyHeroTournament");

        // These listeners are removed in OnDisable, so the two lists must stay matched.
        Messenger.AddListener("RefreshPartyInfo", RefreshPartyInfo);
        Messenger.AddListener("OnChangedDeckInfo", this.OnChangedDeckInfo);
    }

    void OnDisable()
    {
        CancelInvoke("RefreshOneSecond");
        CancelInvoke("GetMyHeroTournamentInfo");
        Messenger.RemoveListener("RefreshPartyInfo", RefreshPartyInfo);
        Messenger.RemoveListener("OnChangedDeckInfo", this.OnChangedDeckInfo);
    }

    void GetMyHeroTournamentInfo()
    {
        // Periodic poll started by OnEnable. Its reply goes through the same callback, which only
        // refreshes my info once init is true.
        NetworkManager.Instance.CallNoRetry(OnNetworkCallback_GetMyHeroTournament, "HeroTournamentService.getMyHeroTournament");
    }

    void OnChangedDeckInfo()
    {
        // Marks the defense deck as edited so closing the deck popup will upload it.
        this.isChangedDefenseDeck = true;
    }

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
	
    }

    /// <summary>
    /// Full redraw, used after the first info reply and after buying extra entries.
    /// </summary>
    private void RefreshAll()
    {
        RefreshMyInfo();
        RefreshPartyInfo();
        RefreshButtonLabels();
        RefreshRankRestTime();
    }

    /// <summary>
    /// Timer tick. It leaves out RefreshPartyInfo because party changes arrive through the
    /// RefreshPartyInfo message instead.
    /// </summary>
    void RefreshOneSecond()
    {
        RefreshMyInfo();
        RefreshRankRestTime();
        RefreshButtonLabels();
    }

    void RefreshRankRestTime()
    {
        // Read before IsResetHeroTournamentRank on purpose, because this getter advances the
        // stored reset time that the window check depends on.
        var restTime = this.WeeklyRankRestTime;
        if (UIHeroTournament.IsResetHeroTournamentRank)
        {
            // The updating message wins over the countdown. When the countdown is zero and no
            // reset is running, the label is left unchanged.
            GetLabel("RewardDesc", enableRewardInfo).text = Localization.instance.Get("UI_LABEL_TOURNAMENT_RANK_UPDATING");
        }
        else if (restTime != TimeSpan.Zero)
        {
            GetLabel("RewardDesc", enableRewardInfo).text = string.Format(Localization.instance.Get("UI_LABEL_TOURNAMENT_RANK_RESET_TIME"), restTime.Days, restTime.Hours, restTime.Minutes, restTime.Seconds);
        }
    }

    void RefreshButtonLabels()
    {
        // Only runs while entries remain; with none left, RefreshMyInfo sets up btnInit instead.
        if (remainEnterCount > 0)
        {
            Color color = Color.white;
            // Time elapsed since the last fight ended. It is compared with the server's cooldown,
            // given in minutes.
            TimeSpan timeRemain = TimeHelper.GetServerCurrentTime().Subtract(this.myTournamentInfo.endPlayTime);
            int retryCoolTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "heroTouranmentRetryCoolTime");
            // Example: a 10-minute cooldown with 3.5 minutes elapsed leaves 6.5 minutes, or 390 s,
            // shown as "06:30". btnInit then offers to pay to skip the wait.
            if (0 > timeRemain.TotalMinutes - retryCoolTime)
            {
                color = Color.grey;
                TimeSpan restTime = TimeSpan.FromMinutes(retryCoolTime - timeRemain.TotalMinutes);
                labelSelectTarget.text = string.Format("{0:00}:{1:00}", (int)(restTime.TotalSeconds / 60), (int)(restTime.TotalSeconds % 60));
                btnInit.SetActive(true);
            }
            else
            {
                // OnClickSelectTarget checks for this text, so this label doubles as the cooldown
                // gate.
                labelSelectTarget.text = Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_READY");
                btnInit.SetActive(false);
            }
        }
    }

    void ResetSelectTarget()
    {
        // Clears the opponent list in whichever popup state is currently active.
        GameObject go = popupState.GetActive();
        XSUIList target = GetXSUIList(@"Target", go);
        target.ClearItems();
    }

    /// <summary>
    /// Rebuilds the opponent list from the enemy records, in the order SortByRank left them.
    /// </summary>
    void RefreshSelectTarget()
    {
        GameObject go = popupState.GetActive();
        XSUIList target = GetXSUIList(@"Target", go);
        target.ClearItems();
        for (int n = 0; n < myTournamentInfo.GetEnemyInfoCount(); ++n)
        {
            TournamentInfo tournamentInfo = myTournamentInfo.GetEnemyInfoByIndex(n);
            // Each item is added under the opponent's user key; OnClickChallengeTarget and
            // OnClickVisitAlly parse a user key from the clicked button's grandparent name.
            GameObject resultItem = target.AddItem(tournamentInfo.userKey.ToString(), null);
            resultItem.SetActive(true);

            UICharacterFrameLow frame = resultItem.GetComponentInChildren<UICharacterFrameLow>();
            frame.Setup((uint)tournamentInfo.characterID, GameHelper.GetCharacterLevel((uint)tournamentInfo.characterID, tournamentInfo.characterExp),
                tournamentInfo.characterEnchantCount, 0, null, false);
            
            UILabel labelArenaTitle = GetLabel("ArenaTitle", resultItem);
            GameObject goArenaTitleIcon = GetControlGameObject("IconArenaTitle", resultItem);
            goArenaTitleIcon.SetActive(true);
            UIFilledSprite iconArenaTitle = goArenaTitleIcon.GetComponent<UIFilledSprite>();
            // Title 3 gives sprite "Rank_03". A title of zero or less shows a dash and "Rank_00".
            if (tournamentInfo.arenaTitle > 0)
            {
                labelArenaTitle.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)tournamentInfo.arenaTitle).ToString());
                iconArenaTitle.spriteName = "Rank_" + tournamentInfo.arenaTitle.ToString("D2");
            }
            else
            {
                labelArenaTitle.text = "-";
                iconArenaTitle.spriteName = "Rank_00";
            }
            GetLabel("NickName", resultItem).text = tournamentInfo.nickName;
            GetLabel("TournamentRank", resultItem).text = string.Format(Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_RANK"), tournamentInfo.rank);

            // Opponents whose beforeRank is 1 get their attack power shown as "?" and their deck
            // covered by blind overlays. Only the first defense party is read.
            if (tournamentInfo.beforeRank != 1)
            {
                GetLabel("AttackPowerValue", resultItem).text = tournamentInfo.defensePartyInfos[0].GetAttackPower(false).ToString();
            }
            else
            {
                GetLabel("AttackPowerValue", resultItem).text = "?";
            }
            GameObject goDeck = GetControlGameObject("Deck", resultItem);

            Debug.LogError("## nickName " + tournamentInfo.nickName);
            // The deck holds five frames, whose child objects are named "0" to "4".
            for (int k = 0; k < 5; k++)
            {
                GameObject goCharacterFrame = GetControlGameObject(k.ToString(), goDeck);
                UICharacterFrameLow charFrame = goCharacterFrame.GetComponent<UICharacterFrameLow>();
                CharInfo charInfo = tournamentInfo.defensePartyInfos[0].GetCharInfo(k);
                GameObject goBlind = GetControlGameObject("Blind", goCharacterFrame);
                // Empty slots, key 0, or a hidden deck reset the frame. The blind overlay turns on
                // only for the hidden case.
                if (charInfo == null || charInfo.Key == 0 || tournamentInfo.beforeRank == 1)
                {
                    charFrame.Reset();

                    if (tournamentInfo.beforeRank == 1)
                    {
                        goBlind.SetActive(true);
                    }

                    continue;
                }
                else
                {
                    goBlind.SetActive(false);
                }

                // 속성, 레벨
                charFrame.Setup(charInfo.ID,
                    charInfo.Level,
                    charInfo.LvEnchant,
                    charInfo.ultimate,
                    null,
                    false);
            }
        }
        // Repositions the list once, after every item has been added.
        target.OnReposition();
    }
    void RefreshMyInfo()
    {
        // Nothing to draw before the first reply fills the rank.
        if (myTournamentInfo == null || myTournamentInfo.GetHashTournamentInfoString("rank") == string.Empty)
        {
            return;
        }

        // A rank of 0 or less means unranked: the rank shows "-" and the accrued reward panel is
        // hidden.
        int myRank = int.Parse(myTournamentInfo.GetHashTournamentInfoString("rank"));
        if (myRank > 0)
        {
            GetLabel("MyRankValue", myInfo).text = myTournamentInfo.GetHashTournamentInfoString("rank") + Localization.instance.Get("UI_LABEL_PLACE");
            accureRewardInfo.SetActive(true);
        }
        else
        {
            GetLabel("MyRankValue", myInfo).text = "-";
            accureRewardInfo.SetActive(false);
        }

        DataDungeon tournamentDungoen = DataDungeon.GetByEnumID("HERO_TOURNAMENT");

        // Example: a limit of 5 with 2 entries used leaves 3, shown through the count format with
        // 3 and 5.
        this.remainEnterCount = tournamentDungoen.GetENTER_COUNT() - Root.Instance.UserInfo.GetDungeonEnterCount((int)tournamentDungoen.GetBATTLEAREA_ID().GetID());
        GetLabel("ChallengeValue", this.gameObject).text = string.Format(Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_COUNT"), this.remainEnterCount, tournamentDungoen.GetENTER_COUNT());

        // Keys are rank thresholds sent as strings, and values are trophies earned per hour. After
        // the ascending sort, the first threshold at or above the player's rank picks the rate.
        Hashtable dt = (Hashtable)NetworkManager.Instance.ServerProperty.GameExtraInfos<Hashtable>("etc", "heroTournamentAccumTrophyAmountPerHourByRank");
        List<int> rewardRank = new List<int>();
        foreach (DictionaryEntry i in dt)
        {
            rewardRank.Add(int.Parse(i.Key.ToString()));
        }
        rewardRank.Sort();

        int getIndex = 0;
        int getReward = 0;
        // Example: thresholds 1, 10 and 100 with rank 7 pick "10", so getIndex is 1. Rank 500
        // matches none, leaving getReward 0 and getIndex 3. Unranked players get -1.
        if (myTournamentInfo.rank > 0)
        {
            foreach (int i in rewardRank)
            {
                if (myTournamentInfo.rank <= i)
                {
                    // The numbers arrive boxed as long, so the value is unboxed as long before
                    // narrowing to int.
                    getReward = (int)(long)dt[i.ToString()];
                    break;
                }
                getIndex++;
            }
        }
        else
        {
            getIndex = -1;
        }

        TimeSpan timeRemain = TimeHelper.GetServerCurrentTime().Subtract(this.myTournamentInfo.lastAccumTrophyUpdateTime);
        
        // Whole minutes elapsed times the per-minute rate, truncated. Example: 90.5 minutes at 120
        // per hour gives 90 × 2 = 180, which is added to the stored accumTrophy as a live
        // estimate.
        int point = (int)((int)(timeRemain.TotalSeconds / 60) * (getReward / 60f));
        GetLabel("Reward2Value", accureRewardInfo).text = (this.myTournamentInfo.accumTrophy + point).ToString();
        GetLabel("Reward1Value", accureRewardInfo).text = string.Format(Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_ACCURE_REWARD_VALUE"), getReward);
        

        // 일일 보상(문서에 없는 등수면 0으로)
        DataPackage dayAwards = DataPackage.GetByEnumID("P_HEROTOURNAMENT_DAILYREWARD_" + (getIndex + 1));
        // The package ID is getIndex + 1. The second threshold maps to _2, and an unranked player
        // maps to _0.
        if (dayAwards == null)
        {
            GetLabel("RewardValue", enableRewardInfo).text = string.Format(Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_TROPHY_VALUE"), "0");
        }
        else
        {
            GetLabel("RewardValue", enableRewardInfo).text = string.Format(Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_TROPHY_VALUE"), dayAwards.GetREWARD_VALUE(0).ToString());
        }

        // With no entries left, btnInit sells another batch. Its price comes from the balance row
        // at the level given by how many resets were already bought. Otherwise btnInit shows the
        // price to skip the cooldown.
        if (remainEnterCount <= 0)
        {
            btnInit.gameObject.SetActive(true);
            labelInit.text = Localization.instance.Get("UI_LABEL_TOURNAMENT_BATTLETIME_BUY");

            int resetCount = Root.Instance.UserInfo.GetDungeonEnterResetCount((int)tournamentDungoen.GetBATTLEAREA_ID().GetID());
            DataBalance retryResetCountBalance = DataBalance.GetByEnumID("USER_VIP_HEROTOURNAMENT_BUY_COST");
            int resetCost = retryResetCountBalance.GetLEVEL(resetCount);
            GetLabel("Value", btnInit).text = resetCost.ToString();
        }
        else
        {
            int costRefresh = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "refreshHeroTournamentRetryCoolTime");
            GetLabel("Value", btnInit).text = costRefresh.ToString();
        }
    }

    /// <summary>
    /// Finds the defense party that already holds this character, or another card with the same
    /// root character. It returns null when the key is unknown to the user or no party matches.
    /// </summary>
    TournamentInfo.PartyInfo GetExistPartyInfo(int key)
    {
        CharInfo selectedCharInfo = Root.Instance.UserInfo.GetCharInfoByKey((uint)key);
        if (selectedCharInfo == null)
            return null;

        // Checks every party and all five slots; the first match found is returned.
        TournamentInfo.PartyInfo[] partyInfos = this.myTournamentInfo.defensePartyInfos;
        for (int n = 0; n < partyInfos.Length; n++)
        {
            for (int m = 0; m < 5; m++)
            {
                var charInfo = partyInfos[n].GetCharInfo(m);
                if (charInfo == null)
                    continue;

                // 선택한 캐릭터의 카드 종류가 이미 편성 되어 있는가?
                if (charInfo.CharacterData.GetROOT_CHARACTER() != null && selectedCharInfo.CharacterData.GetROOT_CHARACTER() != null &&
                    charInfo.CharacterData.GetROOT_CHARACTER().GetID() == selectedCharInfo.CharacterData.GetROOT_CHARACTER().GetID())
                    return partyInfos[n];

                // 동일한 캐릭터 선택
                if ((long)charInfo.Key == key)
                    return partyInfos[n];
            }
        }

        return null;
    }
    /// <summary>
    /// Assumes partyInfoSlots has at least as many slots as there are defense parties.
    /// </summary>
    void RefreshPartyInfo()
    {
        Debug.LogError("&^^&&&^&^&^&^&^&^&^&^");
        TournamentInfo.PartyInfo[] partyInfos = this.myTournamentInfo.defensePartyInfos;
        for (int n = 0; n < partyInfos.Length; n++)
        {
            partyInfoSlots[n].Show(partyInfos[n]);
        }
    }

    void OnClickFormation(GameObject go)
    {
        SelectEnterCharacter.gameObject.SetActive(true);
        // Opens the character picker in defense-deck mode for the currently selected party, then
        // tells it to refresh.
        SelectEnterCharacter.Set(UISelectEnterCharacter.PopupType.DefenceDeck, this.selectedPartyIndex);
        Messenger.Broadcast("OnRefreshSelectEnterCharacter", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnClickBack(GameObject go)
    {
        this.gameObject.SetActive(false);
    }

    void OnClickRefreshTarget(GameObject go)
    {
        
        // Only works while the SelectTarget popup is showing.
        if (!this.popupState.GetActive().name.Contains("SelectTarget"))
        {
            return;
        }
        // Started by name so that OnClickCloseRefreshTarget can stop it with the same string.
        StartCoroutine("OnRefreshGetEnemyInfoByDelay", 3f);
    }

    void OnClickCloseRefreshTarget(GameObject go)
    {
        StopCoroutine("OnRefreshGetEnemyInfoByDelay");
        popupRefreshTarget.SetActive(false);
    }

    /// <summary>
    /// Shows the refresh popup during the delay, then hides it and requests opponents around the
    /// player's rank. If the coroutine is stopped during the wait, no request is sent.
    /// </summary>
    IEnumerator OnRefreshGetEnemyInfoByDelay(float delayTime)
    {
        popupRefreshTarget.SetActive(true);
        if (delayTime > 0.0f)
        {
            yield return new WaitForSeconds(delayTime);
        }
        popupRefreshTarget.SetActive(false);

        NetworkManager.Instance.Call(OnNetworkCallback_GetEnemyInfos, "HeroTournamentService.getEnemyInfos", myTournamentInfo.rank);
    }

    void OnClickClosePopup(GameObject go)
    {
        // The button's grandparent is the popup root; its name tells whether the popup is the
        // character picker.
        if (go.transform.parent.parent.name.Contains("SelectEnterCharacter"))
        {
            var ui = go.transform.parent.parent.gameObject.GetComponent<UISelectEnterCharacter>();
            if (ui.popupType == UISelectEnterCharacter.PopupType.DefenceDeck)
            {
                // Before uploading, every defense party must hold at least one character. One
                // empty party keeps the popup open and shows an alert.
                if (this.isChangedDefenseDeck)
                {
                    bool isErrorDefenseDeck = false;
                    TournamentInfo.PartyInfo[] partyInfos = this.myTournamentInfo.defensePartyInfos;
                    for (int n = 0; n < partyInfos.Length; n++)
                    {
                        if (partyInfos[n].GetCharCount() <= 0)
                        {
                            isErrorDefenseDeck = true;
                            break;
                        }
                    }
                    if (isErrorDefenseDeck == true)
                    {
                        // Returns early, so the popup root stays active and is not hidden at the
                        // end of the method.
                        go.gameObject.SetActive(true); // 아이템셋팅 박스에서 인지 다시호출한다
                        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_HEROTOURNAMENT_EMPTYDECK_COUNT", "CONFIRM");
                        return;
                    }

                    Debug.LogError(partyInfos[0].GetCharacterKeysString() + "/" + partyInfos[1].GetCharacterKeysString() + "/" + partyInfos[2].GetCharacterKeysString());
                    // The upload sends exactly parties 0 to 2, plus their attack powers joined
                    // with commas.
                    NetworkManager.Instance.Call(OnNetworkCallback_UpdateHeroTournamentDefenseDeck
                        , "HeroTournamentService.updateHeroTournamentDefenseDeck"
                        , partyInfos[0].GetCharacterKeysString()
                        , partyInfos[1].GetCharacterKeysString()
                        , partyInfos[2].GetCharacterKeysString()
                        , (partyInfos[0].GetAttackPower(true) + "," + partyInfos[1].GetAttackPower(true) + "," + partyInfos[2].GetAttackPower(true)));
                }
                this.popupState.Reset();
            }
            else
            {
                // Saves the offense formation locally. Each party becomes five keys, with 0 for an
                // empty slot, joined by commas; parties are separated by ';' and the trailing ';'
                // is removed. Example: "11,0,0,0,0;12,13,0,0,0".
                string formationKeys = string.Empty;
                TournamentInfo.PartyInfo[] partyInfos = this.myTournamentInfo.offensePartyInfos;
                for (int n = 0; n < partyInfos.Length; n++)
                {
                    for (int m = 0; m < 5; m++)
                    {
                        if (partyInfos[n].GetCharInfo(m) == null)
                        {
                            formationKeys = formationKeys + "0";
                        }
                        else
                        {
                            formationKeys = formationKeys + partyInfos[n].GetCharInfo(m).Key;
                        }
                        if(m < 4)
                        {
                            formationKeys = formationKeys + ",";
                        }
                    }
                    formationKeys = formationKeys + ";";
                }
                formationKeys = formationKeys.Remove(formationKeys.Length-1);
                SettingPrefs.Instance.HERO_TOUNAMENT_DECK = formationKeys;
            }
        }
        else
        {
            this.popupState.Reset();
        }
        
        // Every path except the empty-deck alert ends by hiding the popup root.
        go.transform.parent.parent.gameObject.SetActive(false);
    }

    void OnClickViewRecord(GameObject go)
    {
        // The reply builds the Record popup from the returned history.
        NetworkManager.Instance.Call(OnNetworkCallback_GetMyHeroTournamentHistory, "HeroTournamentService.getMyHeroTournamentHistory");
    }
    
    void OnClickViewHelp(GameObject go)
    {
        GameObject obj = popupState.SetActive("Help");
        GetLabel("Desc", obj).text = DatabaseHelper.OnLocalization("HELP_HEROTOURNAMENT");
    }

    void OnClickViewReward(GameObject go)
    {
        GameObject obj = popupState.SetActive("Reward");
    }

    void OnClickViewRank(GameObject go)
    {
        GameObject obj = popupState.SetActive("Rank");
    }
    
    void OnClickChangeDeck(GameObject go)
    {
        changeDeckMode.SetActive(true);

        // Entering swap mode shows the normal marker of all three decks and hides their
        // highlighted markers.
        GameObject normalPart = GetControlGameObject("State", changeDeckMode);
        GameObject collisionOnPart = GetControlGameObject("CollisionOn", changeDeckMode);
        for (int n = 0; n < 3; ++n)
        {
            GetControlGameObject("Deck" + (n + 1), normalPart).SetActive(true);
            GetControlGameObject("Deck" + (n + 1), collisionOnPart).SetActive(false);
        }

        GameObject go1 = popupState.GetActive();
        // When BattleReady is the active popup, the swap is handled by that popup's own handler
        // instead.
        if (go1 != null && go1.name == "BattleReady")
        {
            UIHeroTournamentBattleReady ui = go1.GetComponent<UIHeroTournamentBattleReady>();
            ui.OnClickChangeDeck(go);
        }
        else
        {
            this.isPartyChangeMode = true;
            this.changePartyIndex = -1;
            // Starts swap mode with no first pick yet, and clears the checkboxes so any party can
            // be clicked.
            this.ResetSelectParty(true);
        }
    }

    void OnClickCancelChangeDeck(GameObject go)
    {
        this.changeDeckMode.SetActive(false);

        GameObject go1 = popupState.GetActive();
        if (go1 != null && go1.name == "BattleReady")
        {
            UIHeroTournamentBattleReady ui = go1.GetComponent<UIHeroTournamentBattleReady>();
            ui.OnClickCancelChangeDeck(go);
        }
        else
        {
            this.isPartyChangeMode = false;
            // With no first pick made, the previous selection is restored. Otherwise the first
            // pick becomes the selected party.
            if (this.changePartyIndex < 0)
            {
                this.SelectParty(this.selectedPartyIndex);
            }
            else
            {
                this.selectedPartyIndex = this.changePartyIndex;
                Messenger<int>.Broadcast("OnSelectPartyIndex", this.selectedPartyIndex, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
    }

    /// <summary>
    /// Puts every slot back to the Normal state. Checkboxes are cleared only when asked;
    /// SelectParty passes false so the box just checked stays on.
    /// </summary>
    void ResetSelectParty(bool resetCheckbox)
    {
        TournamentInfo.PartyInfo[] partyInfos = this.myTournamentInfo.defensePartyInfos;
        for (int n = 0; n < partyInfos.Length; n++)
        {
            XSUIState state = GetControlComponent<XSUIState>("State", partyInfoSlots[n].gameObject);
            state.SetActive("Normal");
            if (resetCheckbox)
            {
                UIManager.CheckOn(partyInfoSlots[n].gameObject.GetComponent<UICheckbox>(), false);
            }
        }
    }

    void SelectParty(int index)
    {
        this.ResetSelectParty(false);
        XSUIState state = GetControlComponent<XSUIState>("State", partyInfoSlots[index].gameObject);
        state.SetActive("Selected");
        
        // Outside swap mode a click simply selects the party and announces it.
        if (this.isPartyChangeMode == false)
        {
            this.selectedPartyIndex = index;
            Messenger<int>.Broadcast("OnSelectPartyIndex", this.selectedPartyIndex, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else
        {
            // Highlights the clicked deck in the swap overlay.
            GameObject collisionOnPart = GetControlGameObject("CollisionOn", this.changeDeckMode);
            GetControlGameObject("Deck" + (index + 1), collisionOnPart).SetActive(true);
            GameObject normalPart = GetControlGameObject("State", this.changeDeckMode);
            GetControlGameObject("Deck" + (index + 1), normalPart).SetActive(false);
            if (this.changePartyIndex < 0)
            {
                this.changePartyIndex = index;
            }
            else
            {
                // Example: picking party 0 and then party 2 swaps them, selects 2 and leaves swap
                // mode. Picking the same party twice swaps it with itself.
                this.ChangeParty(this.changePartyIndex, index);
                this.selectedPartyIndex = index;
                Messenger<int>.Broadcast("OnSelectPartyIndex", this.selectedPartyIndex, MessengerMode.DONT_REQUIRE_LISTENER);
                this.isPartyChangeMode = false;
                this.changeDeckMode.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Refuses the swap if any defense party is empty. Otherwise it exchanges the two parties,
    /// fixes their stored indices and uploads the new order right away.
    /// </summary>
    void ChangeParty(int index1, int index2)
    {
        bool isErrorDefenseDeck = false;
        TournamentInfo.PartyInfo[] partyInfos = this.myTournamentInfo.defensePartyInfos;
        for (int n = 0; n < partyInfos.Length; n++)
        {
            if (partyInfos[n].GetCharCount() <= 0)
            {
                isErrorDefenseDeck = true;
                break;
            }
        }

        if (isErrorDefenseDeck == true)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_HEROTOURNAMENT_EMPTYDECK_COUNT", "CONFIRM");
            return;
        }

        // Swaps the array entries, then rewrites partyIndex so each party matches its new
        // position.
        TournamentInfo.PartyInfo temp = this.myTournamentInfo.defensePartyInfos[index1];
        this.myTournamentInfo.defensePartyInfos[index1] = this.myTournamentInfo.defensePartyInfos[index2];
        this.myTournamentInfo.defensePartyInfos[index1].partyIndex = index1;
        this.myTournamentInfo.defensePartyInfos[index2] = temp;
        this.myTournamentInfo.defensePartyInfos[index2].partyIndex = index2;

        this.RefreshPartyInfo();

        // partyInfos points to the same array, so the upload below sends the order after the swap.
        Debug.LogError(partyInfos[0].GetCharacterKeysString() + "/" + partyInfos[1].GetCharacterKeysString() + "/" + partyInfos[2].GetCharacterKeysString());
        NetworkManager.Instance.Call(OnNetworkCallback_UpdateHeroTournamentDefenseDeck
            , "HeroTournamentService.updateHeroTournamentDefenseDeck"
            , partyInfos[0].GetCharacterKeysString()
            , partyInfos[1].GetCharacterKeysString()
            , partyInfos[2].GetCharacterKeysString()
            , (partyInfos[0].GetAttackPower(true) + "," + partyInfos[1].GetAttackPower(true) + "," + partyInfos[2].GetAttackPower(true)));
    }

    /// <summary>
    /// Checkbox objects are named "Party&lt;N&gt;", so "Party2" selects index 2. Unchecking does
    /// nothing.
    /// </summary>
    void OnSelectParty(UICheckbox check)
    {
        if (check.isChecked)
        {
            this.SelectParty(int.Parse(check.gameObject.name.Replace("Party", string.Empty)));
        }
    }

    /// <summary>
    /// Removes the clicked character from its party, but only while the character picker is open.
    /// </summary>
    void OnClickPartyCharacter(GameObject go)
    {
        if (this.SelectEnterCharacter.gameObject.activeSelf == false)
        {
            return;
        }
        // The button is named after its slot number, and its great-grandparent is named
        // "Party<N>".
        int partyIndex = int.Parse(go.transform.parent.parent.parent.name.Replace("Party", string.Empty));
        int charSlotNo = int.Parse(go.name);

        TournamentInfo.PartyInfo[] partyInfos = this.myTournamentInfo.defensePartyInfos;
        // In the offense picker, the offense parties are edited instead of the defense parties.
        if (this.SelectEnterCharacter.popupType == UISelectEnterCharacter.PopupType.OffecseDeck)
        {
            Debug.LogError("$$$#@#@#@@@@");
            partyInfos = this.myTournamentInfo.offensePartyInfos;
        }
        CharInfo charInfo = partyInfos[partyIndex].GetCharInfo(charSlotNo);

        if (charInfo != null)
        {
            partyInfos[partyIndex].RemoveCharInfoBySlotNo(charSlotNo);
            // The flag is set for offense edits as well. Both broadcasts tell the party slots and
            // the picker which key was freed.
            this.isChangedDefenseDeck = true;
            Debug.LogError("$$$#@#@#@@@@");
            Messenger.Broadcast("RefreshPartyInfo", MessengerMode.DONT_REQUIRE_LISTENER);
            Messenger<uint>.Broadcast("RefreshTargetOnly", charInfo.Key, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    void OnClickTournamentShop(GameObject go)
    {
        UISpecialShop ui = UIWindowManager.Instance.GetUIWindowComponent<UISpecialShop>("SpecialShop");
        // The shop type is set before the window is shown.
        ui.Set(ESpecialShopType.HeroTournament);
        UIWindowManager.Instance.OnShowUIWindow("SpecialShop", true);
    }

    void OnClickSelectTarget(GameObject go)
    {
        // Checks run in this order: non-empty defense, entries left, cooldown over, and no rank
        // reset in progress. The first failure shows its alert and stops.
        if (this.myTournamentInfo.isEmptyDefenseParty())
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_EMPTY_DEFENSEDECK_TOURNAMENT", "CONFIRM");
            return;
        }
        if (this.remainEnterCount <= 0)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_NOTENOUGH_REMAINCOUNT_TOURNAMENT", "CONFIRM");
            return;
        }
        
        // Relies on the label text written by RefreshButtonLabels; while the cooldown runs, the
        // label shows a countdown instead.
        if (labelSelectTarget.text.Contains(Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_READY")) == false)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_HEROTOURNAMENT_RETRY_COOL_TIME", "CONFIRM");
            return;
        }

        if (UIHeroTournament.IsResetHeroTournamentRank)
        {
            MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"),
                Localization.instance.Get("UI_LABEL_TOURNAMENT_RANK_RESET_TIME_DESC"),
                Localization.instance.Get("CONFIRM"), this.OnMessageBoxCallback_ResetArenaRank);
            return;
        }

        // Opens the popup first; the opponent list fills in when OnNetworkCallback_GetEnemyInfos
        // arrives.
        GameObject sss = popupState.SetActive("SelectTarget");
        NetworkManager.Instance.Call(OnNetworkCallback_GetEnemyInfos, "HeroTournamentService.getEnemyInfos", this.myTournamentInfo.rank);
    }

    void OnClickChallengeTarget(GameObject go)
    {
        // The user key is parsed from the name of the clicked button's grandparent.
        int userKey = int.Parse(go.transform.parent.parent.name);
        this.targetUserKey = userKey;

        TournamentInfo enemyTournament = this.myTournamentInfo.GetEnemyInfo(this.targetUserKey);

        if (enemyTournament == null) // 랭킹이 바뀌면 인포가 null일 수 있다.
        {
            Debug.LogError("TournamentInfo iS NULL " + this.targetUserKey);
            return;
        }

        if (UIHeroTournament.IsResetHeroTournamentRank)
        {
            MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"),
                Localization.instance.Get("UI_LABEL_TOURNAMENT_RANK_RESET_TIME_DESC"),
                Localization.instance.Get("CONFIRM"), this.OnMessageBoxCallback_ResetArenaRank);
            return;
        }

        // Sends the player's three defense decks and powers together with the opponent's leader,
        // experience and nickname, and the player's own leader.
        NetworkManager.Instance.Call(OnNetworkCallback_EnterHeroTournament, "HeroTournamentService.enterHeroTournament"
            , userKey
            , myTournamentInfo.defensePartyInfos[0].GetCharacterKeysString()
            , myTournamentInfo.defensePartyInfos[1].GetCharacterKeysString()
            , myTournamentInfo.defensePartyInfos[2].GetCharacterKeysString()
            , (myTournamentInfo.defensePartyInfos[0].GetAttackPower(true) + "," + myTournamentInfo.defensePartyInfos[1].GetAttackPower(true) + "," + myTournamentInfo.defensePartyInfos[2].GetAttackPower(true))
            , enemyTournament.GetLeaderCharacterInfoString()
            , enemyTournament.userExp
            , enemyTournament.nickName
            , myTournamentInfo.GetLeaderCharacterInfoString());
    }

    /// <summary>
    /// Used only to close the reset notice; pressing the button triggers nothing more.
    /// </summary>
    private void OnMessageBoxCallback_ResetArenaRank(int buttonIndex, string data)
    {
    }

    void OnNetworkCallback_EnterHeroTournament(Hashtable result)
    {
        // Ignores replies when no opponent has been chosen.
        if (this.targetUserKey <= 0)
        {
            return;
        }

        // USER_19는 랭킹이 바뀌었다... 그래서 타겟이 찾아지질 않아서 에러뿜고 잘 안들어간 것
        if (result.ContainsKey("error"))
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_GAME_TOURNAMENT_CHANGED_TARGETRANK", "CONFIRM");
            return;
        }

        // Stores the updated retry data, then fills the enemy record with characters, equipment
        // and nation skill before BattleReady reads it.
        Root.Instance.UserInfo.DungeonRetry = (Hashtable)result["dungeonRetry"];

        TournamentInfo enemyTournamentInfo = this.myTournamentInfo.GetEnemyInfo(this.targetUserKey);
        enemyTournamentInfo.SettingCharacterInfos((ArrayList)result["characters"]);

        ArrayList equipItems = (ArrayList)result["equipItems"];
        enemyTournamentInfo.SetEnemyEquipItems(equipItems);
        enemyTournamentInfo.NationSkill = (Hashtable)result["nationSkill"];

        GameObject go = popupState.SetActive("BattleReady");
        UIHeroTournamentBattleReady ui = go.GetComponent<UIHeroTournamentBattleReady>();
        ui.Set(this.targetUserKey);
    }

    void OnNetworkCallback_GetCharactersSimpleInfoWithoutState(Hashtable result)
    {
        // Only looks up the chosen opponent and logs when the record is missing.
        TournamentInfo enemyTournament = this.myTournamentInfo.GetEnemyInfo(this.targetUserKey);
        if (enemyTournament == null) // 랭킹이 바뀌면 인포가 null일 수 있다.
        {
            Debug.LogError("TournamentInfo iS NULL " + this.targetUserKey);
            return;
        }
    }

    void OnClickReceiveReward(GameObject go)
    {
        int myRank = int.Parse(this.myTournamentInfo.GetHashTournamentInfoString("rank"));
        // Unranked players have nothing to claim.
        if (myRank < 1 )
        {
            return;
        }
        NetworkManager.Instance.Call(OnNetworkCallback_ReceiveAccumTrophy, "HeroTournamentService.receiveAccumTrophy");
    }
    
    void OnClickVisitAlly(GameObject go)
    {
        // Visits the user whose key is parsed from the button's grandparent name.
        uint userKey = uint.Parse(go.transform.parent.parent.name);

        Messenger<uint>.Broadcast("OnVisitUser", userKey);
    }

    void OnClickInitRemainTime(GameObject go)
    {
        // The same button either buys more entries, when none remain, or pays to skip the
        // cooldown.
        if (this.remainEnterCount <= 0)
        {
            ///  횟수초기화 구매
            if (Root.Instance.UserInfo.VipLevel <= 0)
            {
                MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", string.Format(Localization.instance.Get("ERROR_GAME_NOTENOUGH_VIPLEVEL"), Root.Instance.UserInfo.VipLevel.ToString()), "NO", "SHOW_VIP", OnMessageBoxCallback_ShowVip);
                return;
            }

            DataDungeon data = DataDungeon.GetByEnumID("HERO_TOURNAMENT");
            int resetCount = Root.Instance.UserInfo.GetDungeonEnterResetCount((int)data.GetBATTLEAREA_ID().GetID());
            int discountCount = Root.Instance.UserInfo.GetDungeonEnterCount((int)data.GetBATTLEAREA_ID().GetID());

            DataBalance retryResetCountBalance = DataBalance.GetByEnumID("USER_VIP_HEROTOURNAMENT_LIMITED_COUNT");
            DataBalance retryCntBalance = DataBalance.GetByEnumID("USER_VIP_HEROTOURNAMENT_BUY_COST");
            // The price row is indexed by resets already bought. The message shows that count, the
            // price and the entries used.
            int resetCost = retryCntBalance.GetLEVEL(resetCount);

            string text = string.Format(Localization.instance.Get("MSG_GAME_TOURNAMENT_BATTLECOUNT_BUY"), resetCount, resetCost, discountCount);
            MessageBoxHelper.ShowMessageBox_TwoButton("CONFIRM", text, Localization.instance.Get("NO"), Localization.instance.Get("YES"), this.OnMessageBoxCallback_ResetEnterCount);

        }
        else
        {
            int costRefresh = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "refreshHeroTournamentRetryCoolTime");
            string text = string.Format(Localization.instance.Get("MSG_QUESTION_REFRESH_TOURNAMENT"), costRefresh);
            MessageBoxHelper.ShowMessageBox_TwoButton("CONFIRM", text, Localization.instance.Get("NO"), Localization.instance.Get("YES"), this.OnMessageBoxCallback_ResetEnterTime);
        }
    }

    private void OnMessageBoxCallback_ShowVip(int buttonIndex, string data)
    {
        if (buttonIndex == 1)
        {
        }
    }

    private void OnMessageBoxCallback_ResetEnterTime(int buttonIndex, string data)
    {
        // Index 1 is the second button, the one labeled YES.
        if (buttonIndex == 1)
        {
            NetworkManager.Instance.Call(OnNetworkCallback_RefreshRetryCoolTime, "HeroTournamentService.refreshRetryCoolTime");
        }
    }

    private void OnMessageBoxCallback_ResetEnterCount(int buttonIndex, string data)
    {
        if (buttonIndex == 1)
        {
            // Setting the last fight end far in the past makes the cooldown read as finished once
            // entries are restored.
            myTournamentInfo.endPlayTime = DateTime.ParseExact("1900-01-01 00:00:00", "yyyy-MM-dd HH:mm:ss", null);

            DataDungeon data1 = DataDungeon.GetByEnumID("HERO_TOURNAMENT");
            NetworkManager.Instance.Call(OnNetworkCallback_ResetEnterCount, "DungeonService.resetEnterCount", data1.GetID());
        }
    }

    void OnNetworkCallback_ReceiveAccumTrophy(Hashtable result)
    {
        // Applies the new trophy total and restarts accrual from the server's time. Clearing
        // accumTrophy makes RefreshMyInfo's estimate start again from zero.
        Root.Instance.UserInfo.SetTrophy((int)(long)result["trophy"]);
        this.myTournamentInfo.lastAccumTrophyUpdateTime = DateTime.ParseExact((string)result["lastAccumTrophyUpdateTime"], "yyyy-MM-dd HH:mm:ss", null);
        this.myTournamentInfo.accumTrophy = 0;
        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", string.Format(Localization.instance.Get("MSG_GAME_TOURNAMENT_SUCCESS_RECEIVE_TROPHY"), (string)result["accumTrophy"]), "CONFIRM");
        RefreshMyInfo();
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnNetworkCallback_ResetEnterCount(Hashtable result)
    {
        DataBalance retryCntBalance = DataBalance.GetByEnumID("USER_VIP_DAILY_LIMITED_COUNT");

        // Stores the new retry data and cash, then does a full redraw so remainEnterCount is
        // recomputed.
        Root.Instance.UserInfo.DungeonRetry = (Hashtable)result["dungeonRetry"];
        Root.Instance.UserInfo.SetCash((int)(long)result["cash"]);
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
        RefreshAll();
    }

    void OnNetworkCallback_RefreshRetryCoolTime(Hashtable result)
    {
        GameHelper.SetMyGoods(result);
        // The cooldown reads as over at once. The button label follows on the next timer tick.
        myTournamentInfo.endPlayTime = DateTime.ParseExact("1900-01-01 00:00:00", "yyyy-MM-dd HH:mm:ss", null);
        RefreshMyInfo();
    }

    void OnNetworkCallback_GetEnemyInfos(Hashtable result)
    {
        // Replaces the whole enemy list, skipping null entries, and sorts by rank before
        // redrawing.
        this.popupRefreshTarget.SetActive(false);
        myTournamentInfo.ClearEnemyInfo();
        
        ArrayList enemyInfos = (ArrayList)result["enemyInfos"];
        foreach (Hashtable enemyInfo in enemyInfos)
        {
            if (enemyInfo == null)
                continue;

            myTournamentInfo.AddEnemyInfo(enemyInfo);
        }

        myTournamentInfo.SortByRank();

        RefreshSelectTarget();
    }
    
    void OnNetworkCallback_UpdateHeroTournamentDefenseDeck(Hashtable result)
    {
        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_GUILD_MANAGE_SAVE_SUCCESS_DESC", "CONFIRM");
        // Only a successful save clears the pending-change flag.
        this.isChangedDefenseDeck = false;
    }

    void OnNetworkCallback_GetMyHeroTournament(Hashtable result)
    {
        // The third argument is true only for the first reply after each enable.
        this.myTournamentInfo.SetTournamentInfo((Hashtable)result["myHeroTournamentInfo"], true, !this.init);

        if (this.init == false)
        {
            this.RefreshAll();
        }
        else
        {
            this.RefreshMyInfo();
        }
        this.init = true;
    }

    void OnNetworkCallback_GetMyHeroTournamentHistory(Hashtable result)
    {
        ArrayList myHistory = (ArrayList)result["myHeroTournamentHistory"];

        this.myTournamentInfo.SetArrayHistory(myHistory);

        GameObject obj = popupState.SetActive("Record");
        XSUIList target = GetXSUIList(@"History", obj);
        target.ClearItems();

        for (int n = 0; n < this.myTournamentInfo.GetHistoryCount(); ++n)
        {
            TournamentInfo.History tournamentInfo = this.myTournamentInfo.GetHistoryByIndex(n);
            
            GameObject resultItem = target.AddItem(tournamentInfo.userKey.ToString(), null);
            resultItem.SetActive(true);

            UICharacterFrameLow frame = GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", resultItem);
            frame.Setup((uint)tournamentInfo.leaderCharacterID, 
                tournamentInfo.leaderCharacterLevel,
                tournamentInfo.leaderCharacterEnchantCount,
                0,
                null,
                false);

            GetLabel("ArenaTitle", resultItem).text = Localization.instance.Get("ARENA_" + ((EArenaTitle)tournamentInfo.arenaTitle).ToString());
            GetLabel("NickName", resultItem).text = tournamentInfo.nickName;
            GetLabel("Time", resultItem).text = string.Format(Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_RECORD_TIME"), 
                TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(tournamentInfo.endPlayTime));

            XSUIState state = GetControlComponent<XSUIState>("State", resultItem);
            // A larger myRank than targetRank means the opponent held the better rank. Example: a
            // win at 15 against 8 shows MyWin with 7.
            if (tournamentInfo.myRank > tournamentInfo.targetRank)
            {
                if (tournamentInfo.isWin)
                {
                    GetLabel("RankValue", state.SetActive("MyWin")).text = (tournamentInfo.myRank - tournamentInfo.targetRank).ToString();
                }
                else
                {
                    state.SetActive("MyLose");
                }
            }
            else
            {
                if (tournamentInfo.isWin)
                {
                    state.SetActive("Win");
                }
                else
                {
                    // Opponent ranked the same or lower: a loss shows Lose with the gap,
                    // targetRank minus myRank.
                    GetLabel("RankValue", state.SetActive("Lose")).text = (tournamentInfo.targetRank - tournamentInfo.myRank).ToString();
                }
            }
        }
        target.OnReposition();

        // Redraws the cooldown label after the history arrives.
        RefreshButtonLabels();
    }
}
