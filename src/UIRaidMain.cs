/*
 * Drives the raid battle screen through message listeners. OnEnable subscribes to raid, skill
 * effect and battle messages, and OnDisable removes the same set, so the handlers run only while
 * the screen is active. The usual path is this: OnReadyRaidMain fills the boss, HP bars and skill
 * items for the raid mode and shows the ready state. OnStartBattle then either asks the server to
 * play in Multi mode or goes straight to OnPlayBattle, which switches to the play state. OnRaidEnd
 * shows victory or defeat. raidInfo, read from GameDataManager, is shared state, and auto-play is
 * kept in step across the master checkbox, the unit checkboxes and the battle actors.
 */
using System;
using UnityEngine;

public class UIRaidMain : UIManager
{
    [Serializable]
    public class UIReadyUserInfo
    {
        public GameObject newObj;
        public UILabel labelRaidTitleValue;
        public UILabel labelUserNickName;
        public UISprite IconRaidTitle;
    }

    [Serializable]
    public class UIResultInfo
    {
        public GameObject newObj;
        public UILabel labelRankingValue;
        public UILabel labelRaidPointValue;
    }

    /// <summary>
    /// Holds the raid description from GameDataManager. It is set in OnEnable and again in
    /// OnReadyRaidMain, and while it is null Update skips the HP bar refresh.
    /// </summary>
    protected RaidInfo raidInfo = null;

    public GameObject goScore;
    public XSUIIncrementNumberLabel labelScore;

    public UITotalHPSlider totalAllyHPSlider;
    public UITotalHPSlider totalEnemyHPSlider;

    public UIReadyUserInfo[] uiReadyRaidInfo;

    public UIResultInfo[] uiResultInfo;

    public XSUIState raidState;
    public XSUIState skillState;
    public XSUIState mode;

    /// <summary>
    /// Indexed by each single-mode party's partyIndex. Each entry holds children named
    /// ActiveSkillItem0 to ActiveSkillItem3.
    /// </summary>
    public GameObject[] goSingleParty;

    //신규 자동전투 버튼
    public UICheckbox btnCheckAutoPlay;

    //캐릭터 액티브 스킬 정보
    public ActiveSkillItem[] activeSkillItem;
    public UILabel raidMonsterName;
    #region member

    //총 획득 레이드 포인트
    private Int32 raidPoint = 0;

    //결과창 내 랭킹 정보
    private Int32 rank = 0;
    #endregion

    #region MonoBehaviour

    void Start()
    {

    }

    /// <summary>
    /// Re-reads the total and maximum HP of both sides every frame, so the two bars follow damage
    /// and healing without a message for each change.
    /// </summary>
    void Update()
    {
        if (raidInfo == null)
            return;

        if (BattleSystem.Instance != null)
        {
            totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally),
            BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
            totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy),
            BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));
        }
    }

    void OnEnable()
    {
        Messenger.AddListener("OnRaidStart", OnRaidStart);
        Messenger<bool>.AddListener("OnRaidEnd", OnRaidEnd);

        Messenger<UInt32>.AddListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
        Messenger.AddListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);

        Messenger.AddListener("OnReadyRaidMain", OnReadyRaidMain);
        Messenger.AddListener("OnPlayBattle", OnPlayBattle);

        // Starts the raid music. DONT_REQUIRE_LISTENER lets the broadcast go out even when nothing
        // is listening for PlaySound.
        Messenger<string>.Broadcast("PlaySound", "Raid", MessengerMode.DONT_REQUIRE_LISTENER);

        raidInfo = GameDataManager.Instance.GetRaidInfo();

        // A missing raid info leaves mode unchanged. Any mode other than Single, Guild included,
        // shows the Multi layout.
        if (raidInfo != null && raidInfo.mode == RaidInfo.Mode.Single)
            mode.SetActive("Single");
        else if (raidInfo != null)
            mode.SetActive("Multi");

        //오토 기능
        {
            // Restores the stored auto-play choice, copies it onto every unit checkbox and pushes
            // it to the battle system once, so the actors match the checkbox from the start.
            btnCheckAutoPlay.isChecked = GameDataManager.Instance.IsAutoPlay();
            RefreshUnitAutoUIs(btnCheckAutoPlay.isChecked);
            BattleSystem.Instance.OnChangeAutoPlay(GameDataManager.Instance.IsAutoPlay()); //일단 갱신한번.
        }

        // 패배창 일때 자동 도전 사용 활성 처리.
        {

            // The automatic-challenge option on the defeat panel is shown only in Multi mode. When
            // shown, its checkbox is loaded from the shared raid automatic setting.
            GameObject defeat = GetControlGameObject("Defeat", raidState.gameObject);
            if (defeat != null)
            {
                GameObject automatic = GetControlGameObject("Automatic", defeat);
                if (automatic != null)
                {
                    automatic.SetActive(raidInfo != null && raidInfo.mode == RaidInfo.Mode.Multi);

                    if (automatic.activeSelf)
                    {
                        UICheckbox checkbox = GetControlComponent<UICheckbox>("btnAutomaticChallenge", automatic);
                        if (checkbox != null)
                        {
                            // 토글 처리.
                            bool optionCanBeNone = checkbox.optionCanBeNone;
                            // optionCanBeNone is raised for this assignment so the checkbox can
                            // also be set to unchecked, and its previous value is put back right
                            // after.
                            checkbox.optionCanBeNone = true;
                            checkbox.isChecked = AutomaticDef.Option.instance.raid.active;
                            checkbox.optionCanBeNone = optionCanBeNone;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes exactly the listeners OnEnable added, so a disabled screen keeps no subscriptions,
    /// and stops the raid music started there.
    /// </summary>
    void OnDisable()
    {
        Messenger.RemoveListener("OnRaidStart", OnRaidStart);
        Messenger<bool>.RemoveListener("OnRaidEnd", OnRaidEnd);

        Messenger<UInt32>.RemoveListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
        Messenger.RemoveListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);

        Messenger.RemoveListener("OnReadyRaidMain", OnReadyRaidMain);
        Messenger.RemoveListener("OnPlayBattle", OnPlayBattle);

        Messenger<string>.Broadcast("StopSound", "Raid", MessengerMode.DONT_REQUIRE_LISTENER);
        
    }

    #endregion

    #region event

    void OnEnableBattleSystem(GameObject go)
    {
        Debug.LogError("OnEnableBattleSystem");
        Messenger.Broadcast("OnEnableBattleSystem", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Handles the ready message. It hides the loading overlay and reloads raidInfo, returning
    /// early if there is none. It then fills the HP bars, the boss name and head, the per-mode
    /// skill items and the guild score, and ends by showing the ready state through OnRaidStart.
    /// </summary>
    void OnReadyRaidMain()
    {
        if (Root.Instance != null && Root.Instance.CommonUIManager != null)
        {
            Root.Instance.CommonUIManager.HideServerLoading();
        }

        raidInfo = GameDataManager.Instance.GetRaidInfo();
        if (raidInfo == null) return;

        totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally),
            BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
        totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy),
            BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));

        // dungeonID is cast to uint for the lookup, and the boss actor comes from that dungeon's
        // data.
        DataDungeon dataDungeon = DataDungeon.GetByID((uint)raidInfo.dungeonID);

        DataActor dataActor = dataDungeon.GetDUNGEON_BOSS_MONSTER_ID();

        raidMonsterName.text = dataActor.GetNAME();

        string headName = string.Empty;
        // Pairs of boss IDs share one head name. An ID not listed keeps the initial headName,
        // which is still passed to SetBossHead.
        switch(dataActor.GetID())
        {
            case 201429:
            case 201433:
                headName = "CyclopsHead1";
                break;

            case 201430:
            case 201434:
                headName = "CyclopsHead2";
                break;

            case 201431:
            case 201435:
                headName = "CyclopsHead3";
                break;

            case 201766:
            case 201767:
                headName = "SpiderHead02";
                break;

            case 201953:
            case 201954:
                headName = "SpiderHead03";
                break;

            case 201432:
                headName = "CyclopsHead4";
                break;
        }

        totalEnemyHPSlider.SetBossHead(headName);



        // Multi and Guild modes fill the first five activeSkillItem entries from deck slots 0 to
        // 4: Multi from the player's current deck, Guild from the guild raid deck.
        if (raidInfo.mode == RaidInfo.Mode.Multi)
        {
            DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();

            for (int i = 0; i < 5; ++i)
            {
                CharInfo charInfo = deckInfo.GetCharInfo(i);

                activeSkillItem[i].Setup(charInfo);
            }

            // The grid under the active mode's object is told to reposition, so the items lay out
            // again after setup.
            UIGrid uiGrid = GetControlComponent<UIGrid>("ActiveSkillList", mode.GetActive());
            if (uiGrid != null)
                uiGrid.repositionNow = true;
        }
        else if (raidInfo.mode == RaidInfo.Mode.Guild)
        {
            DeckInfo deckInfo = GuildDef.Member.instance.raid.deck;

            for (int i = 0; i < 5; ++i)
            {
                CharInfo charInfo = deckInfo.GetCharInfo(i);

                activeSkillItem[i].Setup(charInfo);
            }

            UIGrid uiGrid = GetControlComponent<UIGrid>("ActiveSkillList", mode.GetActive());
            if (uiGrid != null)
                uiGrid.repositionNow = true;
        }
        else
        {
            //단독
            foreach (UISingleRaid.RaidPartyInfo partyInfo in raidInfo.listRaidSinglePartyInfo)
            {
                // In single mode, a party with no characters has its panel hidden. Otherwise its
                // four skill items are found by name under that party's panel and filled from
                // character slots 0 to 3.
                if (partyInfo.GetCharCount() <= 0)
                {
                    goSingleParty[partyInfo.partyIndex].SetActive(false);
                }
                else
                {
                    goSingleParty[partyInfo.partyIndex].SetActive(true);

                    for (int i = 0; i < 4; ++i)
                    {
                        ActiveSkillItem uiActiveSkill = GetControlGameObject("ActiveSkillItem" + i.ToString(), goSingleParty[partyInfo.partyIndex]).GetComponent<ActiveSkillItem>();

                        uiActiveSkill.Setup(partyInfo.GetCharInfo(i));
                    }
                }
            }
        }

        // The score display is shown only for Guild raids. The label starts at "0", which lets
        // OnRefreshScore pass its length check, and OnRefreshScore is assigned as the record's
        // damage callback, replacing any callback set before.
        if (goScore != null)
        {
            goScore.SetActive(raidInfo.mode == RaidInfo.Mode.Guild);
            if (goScore.activeSelf == true)
            {
                labelScore.label.text = "0";
                GuildDef.Siege.Record.instance.refresh_AddDamage = new GuildDef.Siege.Record.Refresh_Event(OnRefreshScore);
            }
        }

        // Ends with the same step the OnRaidStart message triggers, switching to the ready state.
        OnRaidStart();
    }

    /// <summary>
    /// Picks the boss model for the ready state: the child of 01.Ready named after the boss prefab
    /// becomes that state's enableActive object. Any lookup that returns null skips the model
    /// choice, but 01.Ready is still shown.
    /// </summary>
    void OnRaidStart()
    {
        XSUIState xsUIState = GetControlComponent<XSUIState>("01.Ready", raidState.gameObject);
        if (xsUIState != null)
        {
            //자신의 Ready에 보스 모델 셋팅
            RaidInfo raidInfo = GameDataManager.Instance.GetRaidInfo();
            if (raidInfo != null)
            {
                DataDungeon dungeon = DataDungeon.GetByID((uint)raidInfo.dungeonID);
                if (dungeon != null)
                {
                    DataActor bossMonster = dungeon.GetDUNGEON_BOSS_MONSTER_ID();

                    if (bossMonster != null)
                    {
                        xsUIState.enableActive = this.GetControlGameObject(bossMonster.GetPREFAB_NAME(), xsUIState.gameObject);
                    }
                }
            }
        }
        raidState.SetActive("01.Ready");
    }

    void OnAllyMoveToPoint(GameObject go)
    {
        Messenger<float>.Broadcast("OnAllyMoveToBattlePoint", 0.0f, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnShowRaidMonster(GameObject go)
    {
        Messenger<string>.Broadcast("OnChangeRaidMonsterState", "Show", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// 레이드 Victory, Defeat State 처리.
    /// </summary>
    /// <param name="isWin"></param>
    void OnRaidEnd(bool isWin)
    {
        // isWin selects both the result state and the matching sound.
        if (isWin)
        {
            raidState.SetActive("Victory");
            Messenger<string>.Broadcast("PlaySound", "Victory", MessengerMode.DONT_REQUIRE_LISTENER);

        }
        else
        {
            raidState.SetActive("Defeat");
            Messenger<string>.Broadcast("PlaySound", "Defeat", MessengerMode.DONT_REQUIRE_LISTENER);

        }
    }

    /// <summary>
    /// Reached by the OnPlayBattle message after a Multi request, or called directly in other
    /// modes. It hides the loading overlay, announces battle start and switches to 03.Play.
    /// </summary>
    void OnPlayBattle()
    {
        if (Root.Instance != null && Root.Instance.CommonUIManager != null)
        {
            Root.Instance.CommonUIManager.HideServerLoading();
        }

        Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
        raidState.SetActive("03.Play");
    }


    void OnBuffAlly(GameObject go)
    {
    }

    void OnBuffNation(GameObject go)
    {
    }

    /// <summary>
    /// Loads the per-unit auto flags from the bitmask raid.auto. Bit i controls activeSkillItem[i],
    /// setting both its checkbox and its actor's autoReadySkill. For example, auto = 5 (binary 101)
    /// gives 5 &amp; 1 = 1 and 5 &amp; 4 = 4, so units 0 and 2 are on, while 5 &amp; 2 = 0 leaves
    /// unit 1 off.
    /// </summary>
    void OnRefreshAutomaticalUIs(GameObject go)
    {
        for (int i = 0, max = activeSkillItem.Length; i < max; ++i)
        {
            if (activeSkillItem[i] != null)
            {
                UICheckbox checkbox = GetControlComponent<UICheckbox>("btnUnitAuto", activeSkillItem[i].gameObject);
                if (checkbox != null)
                {
                    checkbox.isChecked = (AutomaticDef.Option.instance.raid.auto & (1 << i)) > 0;
                }

                // Items with no matching actor only get their checkbox updated.
                BattleActor actor = BattleSystem.Instance.GetActorByCharInfo(activeSkillItem[i].charInfo);
                if(actor != null)
                {
                    actor.autoReadySkill = ((AutomaticDef.Option.instance.raid.auto & (1 << i)) > 0);
                }
            }
        }
    }

    /// <summary>
    /// Broadcasts both buff messages first. In Multi mode it then asks the server to start: a
    /// failed send returns with no loading overlay, and a sent one shows loading until the
    /// OnPlayBattle message arrives. Other modes start at once.
    /// </summary>
    void OnStartBattle(GameObject go)
    {
        Messenger.Broadcast("OnBuffAlly", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("OnBuffEnemy", MessengerMode.DONT_REQUIRE_LISTENER);

        if (GameDataManager.Instance.GetRaidInfo().mode == RaidInfo.Mode.Multi)
        {
            if (!NetworkManager.BattleInterface.SendPlayBattle())
                return;

            Root.Instance.CommonUIManager.ShowServerLoding();
        }
        else
        {
            OnPlayBattle();
        }
    }

    /// <summary>
    /// Passes the effect id to GameHelper together with skillState.
    /// </summary>
    void OnPlaySkillUIEffect(UInt32 id)
    {
        GameHelper.OnPlaySkillUIEffect(this, skillState, id);
    }

    void OnDisableSkillUIEffect()
    {
        skillState.SetActive("SkillOff");
    }

    /// <summary>
    /// Broadcasts and saves the master auto-play choice, then sets every unit checkbox to match.
    /// </summary>
    void OnCheckAuto(UICheckbox checkbox)
    {
        Messenger<bool>.Broadcast("OnChangeAutoPlay", checkbox.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
        GameDataManager.Instance.SetAutoPlay(checkbox.isChecked);

        RefreshUnitAutoUIs(checkbox.isChecked);
    }

    /// <summary>
    /// go is a unit auto checkbox whose parent carries the ActiveSkillItem. A click flips that
    /// unit's actor autoReadySkill and mirrors it on the checkbox. Nothing changes if the parent,
    /// item, battle system or actor is missing.
    /// </summary>
    void OnClickUnitAuto(GameObject go)
    {
        Transform trans = go.transform;

        if (trans.parent != null)
        {
            ActiveSkillItem item = trans.parent.GetComponent<ActiveSkillItem>();

            if (item != null)
            {
                if (BattleSystem.Instance != null)
                {
                    BattleActor actor = BattleSystem.Instance.GetActorByCharInfo(item.charInfo);
                    if (actor != null)
                    {
                        actor.autoReadySkill = !actor.autoReadySkill;

                        UICheckbox checkbox = go.GetComponent<UICheckbox>();

                        if (checkbox != null)
                        {
                            checkbox.isChecked = actor.autoReadySkill;
                        }

                        // For a non-summon unit, the loop scans the allies, and isTotalAuto turns
                        // true as soon as one non-summon ally differs from the clicked unit. Only
                        // when all of them agree is the master checkbox set to their shared value.
                        // For example, with three allies on, turning one off leaves the master
                        // checked.
                        if (!actor.isSummonAlly)
                        {
                            bool isTotalAuto = false;

                            for(int i = 0, max = BattleSystem.Instance.allyList.Count; i < max; ++i)
                            {
                                BattleActor target = BattleSystem.Instance.allyList[i];
                                if (target != null && !target.isSummonAlly && target.autoReadySkill != actor.autoReadySkill)
                                {
                                    isTotalAuto = true;
                                    break;
                                }
                            }

                            if (!isTotalAuto)
                            {
                                btnCheckAutoPlay.isChecked = actor.autoReadySkill;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 채팅창.
    /// </summary>
    /// <param name="go"></param>
    void OnClickChat(GameObject go)
    {
        Messenger.Broadcast("OnShowChatting", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Turning speed-up on first checks the VIP content gate and returns without broadcasting or
    /// saving if that check fails. Turning it off is never gated.
    /// </summary>
    void OnCheckSpeedUp(UICheckbox check)
    {
        if(check.isChecked == true)
		{
			// check can speed up?
			if(!GameHelper.CanUseContentByVIPLevel("SpeedUp"))
				return;
		}

        Messenger<bool>.Broadcast("OnChangeSpeedUp", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
        GameDataManager.Instance.SetSpeedUp(check.isChecked);
    }

    /// <summary>
    /// 나가기
    /// </summary>
    /// <param name="go"></param>
    void OnClickMenu(GameObject go)
    {
        //홈에 나가기
        MessageBoxHelper.ShowMessageBoxKey_TwoButton(
          "ALERT",
          "MSG_EXIT_RAID",
          "NO",
          "YES",
          OnMessageBoxCallback_RetryRequestRaid,
          string.Empty
        );


    }

    /// <summary>
    /// 나가기 메세지 박스 콜백 처리.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="data"></param>
    void OnMessageBoxCallback_RetryRequestRaid(int index, string data)
    {
        // Only index 1 exits, with reason quit. Every other index sends Play to resume the raid.
        if (index == 1) // Yes
        {
            Messenger<PlayRaid.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayRaid.EPlayState.Exit, "quit", string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        else // No
        {
            Messenger<PlayRaid.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayRaid.EPlayState.Play, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    /// <summary>
    /// Guild raids open the RaidResult window, and other modes request the Exit state with reason
    /// defeat.
    /// </summary>
    void OnExitRaid(GameObject go)
    {
        RaidInfo raidInfo = GameDataManager.Instance.GetRaidInfo();

        if (raidInfo.mode == RaidInfo.Mode.Guild)
        {
            // 최종 결과창으로 이동
            UIWindowManager.Instance.OnShowUIWindow("RaidResult", true);
        }
        else
        {
            Messenger<PlayRaid.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayRaid.EPlayState.Exit, "defeat", string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    // 패베 시 추가 자동 도전
    void OnCheckAutomaticChallenge(UICheckbox checkbox)
    {
        // Writes straight to the shared raid automatic setting, which OnEnable reads back into
        // this checkbox.
        AutomaticDef.Option.instance.raid.active = checkbox.isChecked;
    }
    #endregion

    #region method

    /// <summary>
    /// Changes only the unit checkbox display. Actor autoReadySkill values are not touched here.
    /// </summary>
    void RefreshUnitAutoUIs(bool auto)
    {
        for (int i = 0, max = activeSkillItem.Length; i < max; ++i)
        {
            if (activeSkillItem[i] != null)
            {
                UICheckbox checkbox = GetControlComponent<UICheckbox>("btnUnitAuto", activeSkillItem[i].gameObject);
                if (checkbox != null)
                {
                    checkbox.isChecked = auto;
                }
            }
        }
    }

    /// <summary>
    /// Runs when the guild record reports new damage, and the label check skips it while the label
    /// text is empty. It animates from the shown value, rounded away from zero, to the recorded
    /// damage over 2f with "##,#" grouping. For example, a current value of 1234.5 starts the
    /// animation at 1235, where default banker's rounding would give 1234.
    /// </summary>
    void OnRefreshScore()
    {
        if (labelScore != null && labelScore.label.text.Length > 0)
        {
            labelScore.Setup((int)Math.Round(labelScore.currentValue, MidpointRounding.AwayFromZero), GuildDef.Siege.Record.instance.damage, 2f, "##,#");
        }

    }
    #endregion
}
