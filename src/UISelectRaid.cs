/*
 * Drives the raid menu through two states: choosing a mode, then choosing a monster and level.
 * Picking Multi or Single resets the monster to Cyclop, switches to level select and redraws it
 * with Refresh_Levels. Refresh_Levels redraws only the parts whose bits are set in its flag:
 * monster checkboxes, single-raid stamina, and which levels exist. Two switch tables map mode,
 * monster and level to a dungeon ID and an unlock key; the DUNGEON_MAX and Max results mark
 * combinations with no dungeon. Clicking a level checks unlocks, and in single mode also remaining
 * entries, before opening uiRaid or uiSingleRaid. Charging stamina asks for a VIP-limited
 * purchase, calls the server, then redraws the stamina display.
 */
using UnityEngine;
using System.Collections;

public class UISelectRaid : UIManager
{
    /// <summary>
    /// These names match the child objects switched by state; the code compares GetActive().name
    /// against ToString() of these values.
    /// </summary>
    public enum eState
    {
        SelectMode = 0,
        SelectLevel,
    }

    public enum eMode
    {
        Multi = 0,
        Single,
    }

    /// <summary>
    /// Level children under each monster's table are named after these values; Max is the fallback
    /// for names that do not match.
    /// </summary>
    public enum eLevelState
    {
        Easy = 0,
        Normal,
        Hard,
        Max,
    }

    /// <summary>
    /// Bit positions inside the refresh flag: MonsterCheckbox is 1, MonsterStamina is 2 and Level
    /// is 4. The default uint.MaxValue sets every bit.
    /// </summary>
    enum eRefreshFlag
    {
        MonsterCheckbox = 0,
        MonsterStamina,
        Level,
        Max,
    }

    /// <summary>
    /// Children of the "Monsters" container are named after these values; Max is the fallback for
    /// unknown names.
    /// </summary>
    enum Monster
    {
        Cyclop		= 0,
        SpiderQueen	= 1,
        Max			= 2,
    }

    /// <summary>
    /// The monster whose level table is shown; it is reset to Cyclop whenever a mode is picked.
    /// </summary>
    Monster monster;

    public eMode currentMode = eMode.Single;
    
    public UIRaid	uiRaid;
    public UISingleRaid	uiSingleRaid;
    public XSUIState state;
    public UILabel labelEnterCount;

    protected eState currentState;
    public eLevelState  currentLevel;

    public UIScriptPortrait scriptPortrait;

    /// <summary>
    /// Real time of the last throttled stamina redraw in Update; realtimeSinceStartup keeps ticking
    /// when Time.timeScale is zero.
    /// </summary>
    float viewUpdateTime;

    void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        // Each opening resets to single mode, Easy and the mode-select screen, so
        // OnRefreshSingleRaidInfo below draws only if SelectLevel is already active.
        currentMode = eMode.Single;
        currentLevel = eLevelState.Easy;
        
        state.SetActive(eState.SelectMode.ToString());

       OnRefreshSingleRaidInfo();
		
		Messenger<string>.Broadcast("PlaySound", "RaidMenu", MessengerMode.DONT_REQUIRE_LISTENER);
    }

	void OnDisable()
	{
		Messenger<string>.Broadcast("StopSound", "RaidMenu", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
    // Update is called once per frame
    void Update()
    {
        // Runs about five times a second. It redraws only the stamina bit (1 << 1 = 2), so the
        // reset countdown keeps ticking without rebuilding checkboxes or levels.
        if ( Time.realtimeSinceStartup - viewUpdateTime > 0.2f)
        {
            GameObject goActive = state.GetActive();
            if (goActive.name.Equals(eState.SelectLevel.ToString()) && currentMode == eMode.Single)
            {
                uint refreshFlag = (uint)(1 << (int)eRefreshFlag.MonsterStamina);
                Refresh_Levels(goActive, refreshFlag);
            }

            viewUpdateTime = Time.realtimeSinceStartup;
        }
    }

    void OnTopPosition()
    {
        RaidTutorial();
    }

    void RaidTutorial()
    {
        // Shows the tutorial script once. Clearing content flag 2 and saving stops it from showing
        // again on later openings.
        if (GameDataManager.Instance.IsOpenContents(2))
        {
            scriptPortrait.gameObject.SetActive(true);
            scriptPortrait.Set("TUTORIAL_OPEN_RAID_01", true);

            GameDataManager.Instance.SetOpenContents(2, false);
            GameDataManager.Instance.Save();

            return;
        }
    }

    void OnRefreshSingleRaidInfo()
    {
        GameObject goActive = state.GetActive();
        if (goActive.name.Equals(eState.SelectLevel.ToString()) && currentMode == eMode.Single)
        {
            uint refreshFlag = (uint)(1 << (int)eRefreshFlag.MonsterStamina);
            Refresh_Levels(goActive, refreshFlag);
        }
    }

    void OnClickBack(GameObject go)
    {
        // From level select, Back returns to mode select; from mode select, it closes the panel.
        if (state.GetActive().name.Equals(eState.SelectLevel.ToString()))
        {
            state.SetActive(eState.SelectMode.ToString());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnClickSelectMulti(GameObject go)
    {
        currentMode = eMode.Multi;
        monster = Monster.Cyclop;
        // SetActive returns the newly active level-select object, which is redrawn with every flag
        // bit set.
        Refresh_Levels(state.SetActive(eState.SelectLevel.ToString()));
    }

    void OnClickSelectSingle(GameObject go)
    {
        currentMode = eMode.Single;
        monster = Monster.Cyclop;
        Refresh_Levels(state.SetActive(eState.SelectLevel.ToString()));
    }

    /// <summary>
    /// Example: Multi, SpiderQueen, Normal gives N_SWN_RAID_MULTI. SpiderQueen with Hard and
    /// Monster.Max both reach the break and return DUNGEON_MAX, which callers treat as "no such
    /// level".
    /// </summary>
    DataDungeon.eDungeonID RaidLevel2DungeonID(eMode mode, Monster monster, eLevelState level)
    {
        switch (monster)
        {
            case Monster.Cyclop:
                switch (level)
                {
                    case eLevelState.Easy: return mode == eMode.Multi ? DataDungeon.eDungeonID.E_MULTI_RAID : DataDungeon.eDungeonID.E_SINGLE_RAID;
                    case eLevelState.Normal: return mode == eMode.Multi ? DataDungeon.eDungeonID.N_MULTI_RAID : DataDungeon.eDungeonID.N_SINGLE_RAID;
                    case eLevelState.Hard: return mode == eMode.Multi ? DataDungeon.eDungeonID.H_MULTI_RAID : DataDungeon.eDungeonID.H_SINGLE_RAID;
                }
                break;
            case Monster.SpiderQueen:
                switch (level)
                {
                    case eLevelState.Easy: return mode == eMode.Multi ? DataDungeon.eDungeonID.E_SWN_RAID_MULTI : DataDungeon.eDungeonID.E_SWN_RAID_SINGLE;
                    case eLevelState.Normal: return mode == eMode.Multi ? DataDungeon.eDungeonID.N_SWN_RAID_MULTI : DataDungeon.eDungeonID.N_SWN_RAID_SINGLE;
                }
                break;
        }
        return DataDungeon.eDungeonID.DUNGEON_MAX;
    }

    /// <summary>
    /// Mirrors RaidLevel2DungeonID case for case. OnClickRaidLevel needs both results to be valid,
    /// so a combination added to one table must be added to the other.
    /// </summary>
    EContentsByLastDungeon RaidLevel2Contents(eMode mode, Monster monster, eLevelState level)
    {
        switch (monster)
        {
            case Monster.Cyclop:
                switch (level)
                {
                    case eLevelState.Easy: return mode == eMode.Multi ? EContentsByLastDungeon.MultiRaidEasy : EContentsByLastDungeon.SingleRaidEasy;
                    case eLevelState.Normal: return mode == eMode.Multi ? EContentsByLastDungeon.MultiRaidNormal : EContentsByLastDungeon.SingleRaidNormal;
                    case eLevelState.Hard: return mode == eMode.Multi ? EContentsByLastDungeon.MultiRaidHard : EContentsByLastDungeon.SingleRaidHard;
                }
                break;
            case Monster.SpiderQueen:
                switch (level)
                {
                    case eLevelState.Easy: return mode == eMode.Multi ? EContentsByLastDungeon.MultiRaidSpiderQueenEasy : EContentsByLastDungeon.SingleRaidSpiderQueenEasy;
                    case eLevelState.Normal: return mode == eMode.Multi ? EContentsByLastDungeon.MultiRaidSpiderQueenNormal : EContentsByLastDungeon.SingleRaidSpiderQueenNoraml;
                }
                break;
        }
        return EContentsByLastDungeon.Max;
    }
    
    /// <summary>
    /// flag selects which parts to redraw, using bits from eRefreshFlag; go is the level-select
    /// object. The checkbox and stamina bits share one loop over the monster children.
    /// </summary>
    void Refresh_Levels(GameObject go, uint flag = uint.MaxValue)
    {
        //Monsters
        if ((flag & (1 << (int)eRefreshFlag.MonsterCheckbox)) > 0
            || (flag & (1 << (int)eRefreshFlag.MonsterStamina)) > 0 )
        {
            GameObject goMonsters = this.GetControlGameObject("Monsters", go);
            if (goMonsters != null)
            {
                Transform parent = goMonsters.transform;
                for (int i = 0, imax = parent.childCount; i < imax; ++i)
                {
                    Transform child = parent.GetChild(i);

                    // Setup Monster Name
                    Monster m = (Monster)EnumHelper.EnumValue(typeof(Monster), child.name, Monster.Max.ToString());

                    //Stamina
                    if ((flag & (1 << (int)eRefreshFlag.MonsterStamina)) > 0)
                    {
                        // Stamina is always read from the Easy dungeon of each monster under the
                        // current mode.
                        DataDungeon.eDungeonID tempID = RaidLevel2DungeonID(currentMode, m, eLevelState.Easy);
                        DataDungeon dd = DataDungeon.GetByEnumID(tempID.ToString());

                        UnityEngine.GameObject goStamina = this.GetControlGameObject("Stamina", child.gameObject);
                        if (goStamina != null)
                        {
                            // The stamina panel is shown only in single mode and only when dungeon
                            // data exists, so dd is non-null inside the block.
                            goStamina.SetActive(dd != null && currentMode == eMode.Single);
                            if (goStamina.activeSelf)
                            {
                                if (Root.Instance.UserInfo != null)
                                {
                                    int enterCount = Root.Instance.UserInfo.GetDungeonEnterCount((int)dd.GetBATTLEAREA_ID().GetID());

                                    UILabel labelStaminaValue = this.GetControlComponent<UILabel>("labelStaminaValue", goStamina);
                                    if (labelStaminaValue != null)
                                    {
                                        // When every entry is used, the label shows the charge
                                        // title. Otherwise it shows remaining over limit; with
                                        // limit 3 and 1 used it reads "2[baaa83]/3[-]", where the
                                        // colour tag tints the total.
                                        labelStaminaValue.text = enterCount == dd.GetENTER_COUNT()
                                            ? Localization.instance.Get("UI_LABEL_RAID_CHARGE_STAMINA_TITLE")
                                            : string.Format("{0}[baaa83]/{1}[-]", dd.GetENTER_COUNT()- enterCount, dd.GetENTER_COUNT());
                                    }

                                    labelStaminaValue = this.GetControlComponent<UILabel>("labelStaminaUpdatedTime", goStamina);
                                    if (labelStaminaValue != null)
                                    {
                                        if (enterCount > 0)
                                        {
                                            int resetHour = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "dungeonRetryDailyResetHour");
                                            System.DateTime dt = TimeHelper.GetServerCurrentTime();
                                            // Counts down to the daily reset by shifting server
                                            // time back by the reset hour and taking one day minus
                                            // that time of day. Example: reset hour 5 at server
                                            // time 03:00 shifts to 22:00, leaving 02:00:00.
                                            dt = dt.Subtract(System.TimeSpan.FromMinutes(resetHour * 60));

                                            System.TimeSpan ts1 = System.TimeSpan.FromDays(1);
                                            System.TimeSpan ts2 = ts1.Subtract(dt.TimeOfDay);
                                            labelStaminaValue.text = string.Format("{0:d2}:{1:d2}:{2:d2}", ts2.Hours, ts2.Minutes, ts2.Seconds);
                                        }
                                        else
                                        {
                                            labelStaminaValue.text = string.Empty;
                                        }
                                    }

                                    UISlider sliderIcon = this.GetControlComponent<UISlider>("SliderIcon", goStamina);
                                    if (sliderIcon != null)
                                    {
                                        // Fraction of entries left; with limit 3 and 1 used it is
                                        // 0.667. A limit of zero or less gives 0 instead of
                                        // dividing by zero.
                                        sliderIcon.sliderValue = dd.GetENTER_COUNT() <= 0 ? 0 : 1 - (float)enterCount / (float)dd.GetENTER_COUNT();
                                    }

                                    GameObject goBtnCharge = this.GetControlGameObject("btnChargeStamina", goStamina);
                                    if (goBtnCharge != null)
                                    {
                                        // The charge button appears only when every entry is used.
                                        goBtnCharge.SetActive(enterCount == dd.GetENTER_COUNT());
                                    }

                                }
                            }
                        }
                    }

                    //Checkbox
                    if ((flag & (1 << (int)eRefreshFlag.MonsterCheckbox)) > 0)
                    {
                        // Find the checkbox and determine whether it's checked or not by its name
                        UICheckbox chk = this.GetControlComponent<UICheckbox>("Checkbox", child.gameObject);
                        if (chk != null)
                        {
                            // optionCanBeNone is allowed for a moment so the unselected monsters'
                            // boxes can be cleared, then the original setting is restored.
                            var canBeNone = chk.optionCanBeNone;
                            chk.optionCanBeNone = true;
                            chk.isChecked = m == monster;
                            chk.optionCanBeNone = canBeNone;

                            GameObject goArrow = this.GetControlGameObject("Arrow", chk.gameObject);
                            if (goArrow != null)
                            {
                                goArrow.SetActive(chk.isChecked);
                            }
                        }
                    }
                }
            }
        }

        //Level
        if ((flag & (1 << (int)eRefreshFlag.Level)) > 0)
        {
            XSUIState comLevel = this.GetControlComponent<XSUIState>("Levels", go);
            if (comLevel != null)
            {
                // Setup Monster
                GameObject goLevel = comLevel.SetActive(monster.ToString());
                UITable table = goLevel.GetComponent<UITable>();
                if (table != null)
                {
                    Transform parent = table.transform;
                    for (int i = 0, imax = parent.childCount; i < imax; ++i)
                    {
                        Transform child = parent.GetChild(i);

                        // Setup Level Name
                        eLevelState lv = (eLevelState)EnumHelper.EnumValue(typeof(eLevelState), child.name, eLevelState.Max.ToString());

                        DataDungeon.eDungeonID tempID = RaidLevel2DungeonID(currentMode, monster, lv);
                        child.gameObject.SetActive(tempID != DataDungeon.eDungeonID.DUNGEON_MAX);
                    }
                    // Asks the table to lay out again so hidden rows leave no gaps.
                    table.repositionNow = true;
                }
            }
        }
    }

    void OnClickRaidMonster(GameObject go)
    {
        // The clicked object's parent is named after the monster. Unknown names and clicks on the
        // current monster do not trigger a redraw.
        Monster m = (Monster)EnumHelper.EnumValue(typeof(Monster), go.transform.parent.name, Monster.Max.ToString());
        if (m != Monster.Max && monster != m)
        {
            monster = m;

            Refresh_Levels(state.GetActive());
        }
    }

    void OnClickRaidLevel(GameObject go)
    {
        // The button's own name is the level. Levels with no dungeon for the current mode and
        // monster are ignored.
        eLevelState level = (eLevelState)EnumHelper.EnumValue(typeof(eLevelState), go.name, eLevelState.Max.ToString());
        DataDungeon.eDungeonID tempID = RaidLevel2DungeonID(currentMode, monster, level);
        if (tempID != DataDungeon.eDungeonID.DUNGEON_MAX)
        {
            currentLevel = level;

            EContentsByLastDungeon cbld = RaidLevel2Contents(currentMode, monster, currentLevel);
            if (cbld != EContentsByLastDungeon.Max)
            {
                if (currentMode == eMode.Multi)
                {
                    //해금체크
                    if (Root.Instance.UserInfo.IsEnterContentByLastDungeon(cbld, true) == false)
                    {
                        return;
                    }
                    // The static dungeon ID is set before the raid window is activated.
                    UIRaid.DungeonID = (int)tempID;
                    uiRaid.gameObject.SetActive(true);
                }
                else if (currentMode == eMode.Single)
                {
                    // 해금체크
                    DataDungeon dd = DataDungeon.GetByEnumID(tempID.ToString());
                    if (dd != null)
                    {
                        int enterCount = Root.Instance.UserInfo.GetDungeonEnterCount((int)dd.GetBATTLEAREA_ID().GetID());

                        // In single mode, the entry limit is checked before the unlock check, so a
                        // player with no entries left sees that message first.
                        if (enterCount >= dd.GetENTER_COUNT())
                        {
                            string msg = string.Format("[{0}]\n\n{1}", dd.GetNAME(), Localization.instance.Get("ERROR_GAME_SINGLERAID_ENTERCOUNT_ZERO"));
                            MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), msg, Localization.instance.Get("CONFIRM"));
                            return;
                        }

                        if (Root.Instance.UserInfo.IsEnterContentByLastDungeon(cbld, true) == false)
                        {
                            return;
                        }
                        // Set is called before activation so the window has its dungeon when it
                        // enables.
                        uiSingleRaid.Set((uint)tempID);
                        uiSingleRaid.gameObject.SetActive(true);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_UNDER_CONSTRUCTION", "CONFIRM");
                    }
                }
            }
        }
    }

    /// <summary>
    /// The button sits two levels below the monster child. A purchase is offered while the VIP
    /// limit for the user's VIP level is above the resets already bought, and the cost is looked up
    /// with resetCount.
    /// </summary>
    void OnClickChargeStamina(GameObject go)
    {
        Monster m = (Monster)EnumHelper.EnumValue(typeof(Monster), go.transform.parent.parent.name, Monster.Max.ToString());
        if (m != Monster.Max)
        {
            DataDungeon.eDungeonID tempID = RaidLevel2DungeonID(eMode.Single, m, eLevelState.Easy);
            DataDungeon dd = DataDungeon.GetByEnumID(tempID.ToString());
            if (dd != null)
            {
                int resetCount = Root.Instance.UserInfo.GetDungeonEnterResetCount((int)dd.GetBATTLEAREA_ID().GetID());

                DataBalance db = DataBalance.GetByEnumID("USER_VIP_SINGLE_RAID_LIMITED_COUNT");
                if (db.GetLEVEL(Root.Instance.UserInfo.VipLevel) > resetCount)
                {
                    DataBalance dbCost = DataBalance.GetByEnumID("USER_VIP_SINGLE_RAID_BUY_COST");
                    int amount = dbCost.GetLEVEL(resetCount);

                    string msg = string.Format(Localization.instance.Get("MSG_QUESTION_REFRESH_DAILYDUNGEON"), amount, resetCount);
                    msg = string.Format("[{0}]\n\n{1}", dd.GetNAME(), msg);
                    // Packs "amount;dungeonID" into the callback data; the callback splits it on
                    // ';'.
                    MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", msg, "NO", "YES", OnMessageBoxCallback_RefreshEnterCount, string.Format("{0};{1}", amount, (int)tempID));
                }
                else
                {
                    // If the limit is reached, the player is pointed to the next VIP level with a
                    // benefit; a negative result means none, so a plain refusal is shown.
                    int nextVipLevel = GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, db);
                    if (nextVipLevel >= 0)
                    {
                        MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", string.Format(Localization.instance.Get("ERROR_GAME_NOTENOUGH_VIPLEVEL"), nextVipLevel.ToString()), "NO", "SHOW_VIP", OnMessageBoxCallback_ShowVip, string.Empty);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CANNOT_PURCHASED", "CONFIRM");
                    }
                }
            }
        }
    }

    void OnMessageBoxCallback_RefreshEnterCount(int buttonIndex, string data)
    {
        // Only the Right button acts. The cost is checked against local cash before any network
        // call; a missing or unparsable dungeon ID sends nothing.
        if (buttonIndex == (int)MessageBox.Button.Right)
        {
            // Parsing
            string[] token = data.Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);

            // Cash
            int cash = int.MaxValue;
            if (token.Length > 0 && int.TryParse(token[0], out cash))
            {
                if (cash <= Root.Instance.UserInfo.Cash)
                {
                    // Request Network
                    uint singleRaidDungeonID = 0;
                    if (token.Length > 1 && uint.TryParse(token[1], out singleRaidDungeonID))
                    {
                        NetworkManager.Instance.Call(OnNetworkCallback_ResetEnterCount, "DungeonService.resetEnterCount", (int)singleRaidDungeonID);
                    }
                }
                else
                {
                    // A cash shortage opens a recharge prompt whose data is the Cash tab index of
                    // the shop.
                    MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge, ((int)UIShop.Tab.Cash).ToString());
                }
            }
        }
    }

    void OnMessageBoxCallback_ShowVip(int buttonIndex, string data)
    {
        if (buttonIndex == (int)MessageBox.Button.Right)
        {
            DataBalance db = DataBalance.GetByEnumID("USER_VIP_SINGLE_RAID_LIMITED_COUNT");
            int nextVipLevel = GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, db);
            GameHelper.ShowVipBenefit(nextVipLevel);
        }
    }

    void OnNetworkCallback_ResetEnterCount(System.Collections.Hashtable result)
    {
        // Applies the server's new retry table and cash, then redraws the stamina display; the
        // cash value is unboxed as long before narrowing to int.
        Root.Instance.UserInfo.DungeonRetry = (System.Collections.Hashtable)result["dungeonRetry"];
        Root.Instance.UserInfo.SetCash((int)(long)result["cash"]);

        OnRefreshSingleRaidInfo();
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
    }
}
