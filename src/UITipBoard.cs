/*
 * Drives a dungeon message board UI: a list of player postings for the current dungeon, with one
 * tab per difficulty level. Awake builds a per-tab refresh chain and one Board cache per tab. When
 * the object is enabled, the Branch state picks the dungeon from whichever window is open, selects
 * the matching tab with a forced server request, and then moves to Idle. SetLODTab either asks the
 * server for the board or redraws cached data through the chain, which fills rows, paging controls
 * and tab buttons. Click handlers post, like, delete, page or load more, each using the Board
 * cached for the current tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Text;

using UnityEngine;

using Tip;

public class UITipBoard : FSM<UITipBoard.State>
{
    /// <summary>
    /// Found by child name in Awake; the table's child count sets how many posting rows each Board
    /// holds.
    /// </summary>
    UITable table;
    /// <summary>
    /// Passed to Board.ResetPosition after each redraw.
    /// </summary>
    UIDraggablePanel draggablePanel;
    UIInput input;    

    public XSUIState uiLODTabState;

    /// <summary>
    /// Starts at Max, meaning no tab has been chosen yet; Validate does nothing until SetLODTab
    /// picks a real tab.
    /// </summary>
    private LODTab currentLODTab = LODTab.Max;    

    public LODTab CurrentLODTab { get { return currentLODTab; } }

    /// <summary>
    /// Dungeon whose board is shown; tab clicks replace it with the same dungeon's counterpart at
    /// another difficulty.
    /// </summary>
    private uint currentDungeonID;

    public string currentTitle
    {
        get
        {
            // The header is chosen by battle type, and is empty when the type is Max or the
            // dungeon or its area is missing.
            Battle battleType = Helper.DungeonValue(currentDungeonID);
            if (battleType != Battle.Max)
            {
                DataDungeon dungeon = DataDungeon.GetByID(currentDungeonID);
                if (dungeon != null)
                {
                    DataBattleArea battleArea = dungeon.GetBATTLEAREA_ID();
                    if (battleArea != null)
                    {
                        if (battleType == Battle.Wave)
                        {
                            // Wave titles use a localization key built from the region's enum ID
                            // and the one-based district padded to two digits, so a district index
                            // of 2 gives the suffix 03.
                            int areaDistrictCount = GameHelper.GetDistrict(battleArea.GetID()) + 1;
                            return DatabaseHelper.OnLocalization(string.Format("TITLE_{0}_{1}", DataRegion.GetEnumIDByID(battleArea.GetREGION_ID().GetID()), areaDistrictCount.ToString("00")));
                        }
                        else if (battleType == Battle.Daily || battleType == Battle.Siege)
                        {
                            return dungeon.GetNAME();
                        }
                        else if (battleType == Battle.Item || battleType == Battle.Multi || battleType == Battle.Single)
                        {
                            return battleArea.GetNAME();
                        }

                        // Any other battle type with a valid area gets a fixed literal title.
                        return "F.R.E.E";
                    }
                }
            }
            return string.Empty;
        }
    }

    [HideInInspector]
    public string filteredString = string.Empty;
    /// <summary>
    /// Reads the input's label text, which also holds the placeholder written in Awake, so callers
    /// compare against that placeholder.
    /// </summary>
    public string inputString
    {
        get
        {
            if (input != null)
            {
                return input.label.text;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Holds one time per tab; Branch backdates them and SetLODTab compares against them to decide
    /// whether to ask the server again.
    /// </summary>
    public DateTime[] receiveTime = new DateTime[(int)LODTab.Max];
    /// <summary>
    /// Branch runs once on enable to choose the dungeon and tab, then hands off to Idle.
    /// </summary>
    public enum State
    {
        Branch = 0,
        Idle,
        Max,
    }
    
    /// <summary>
    /// Set in Start; Branch waits on it because OnEnable, which starts the state machine, runs
    /// before Start on first activation.
    /// </summary>
    private bool mStart;

    void Awake()
    {
        base.Awake();
        // Multicast delegates run in subscription order, so each tab's chain is
        // Earlier_Refresh_Tab, then its tab-specific handler, then Last_Refresh_Tab.
        for (var temp = LODTab.Easy; temp < LODTab.Max; ++temp)
        {
            refresh_LODTab[(int)temp] += Earlier_Refresh_Tab;
        }
        refresh_LODTab[(int)LODTab.Easy] += Refresh_LODTab_Easy;
        refresh_LODTab[(int)LODTab.Normal] += Refresh_LODTab_Normal;
        refresh_LODTab[(int)LODTab.Hard] += Refresh_LODTab_Hard;
        refresh_LODTab[(int)LODTab.VeryHard] += Refresh_LODTab_VeryHard;
        for (var temp = LODTab.Easy; temp < LODTab.Max; ++temp)
        {
            refresh_LODTab[(int)temp] += Last_Refresh_Tab;
        }
        if (table == null)
        {
            table = GetControlComponent<UITable>("list", this.gameObject);
        }
        if (draggablePanel == null)
        {
            draggablePanel = GetControlComponent<UIDraggablePanel>("List", this.gameObject);
        }
        if(input == null)
        {
            input = GetControlComponent<UIInput>("imgTypeSqure", this.gameObject);
            // The placeholder goes into the label, which is what inputString and OnClickPosting
            // later read.
            input.label.text = Localization.instance.Get("UI_LABEL_GUILD_MAIN_BOARD_DESC"); ;
        }
        for (var temp = LODTab.Easy; temp < LODTab.Max; ++temp)
        {            
            // Each tab gets its own Board sized to the number of row objects under the table, so
            // table must be found before this loop.
            data_LODTab[(int)temp] = new Board(table.transform.childCount);
        }

        // Publishes this instance through the static CallBackBase.ui.
        CallBackBase.ui = this;
    }
    void Start()
    {
        mStart = true;
    }
	
	void Update () 
    {     
	}
    void OnEnable()
    {
        StartFSM();
    }
    void OnDisable()
    {
        EndFSM();
    }

    IEnumerator OnState_Branch()
    {
        while (mStart == false)
        {
            yield return null;
        }

        // Open windows are checked in a fixed priority: daily dungeon, guild siege, multi raid,
        // single raid, then the dungeon and area selectors.
        if (UIWindowManager.Instance.IsShow("DailyDungeon"))
        {
            UIDailyDungeon daily = UIWindowManager.Instance.GetUIWindowComponent<UIDailyDungeon>("DailyDungeon");
            if (daily != null)
            {
                // The daily window's dungeon is mapped to its Easy counterpart; if none exists, no
                // dungeon or tab is set here.
                DataDungeon dungeon = Helper.GetDungeonByLOD(daily.currentDungeonID, LODTab.Easy);
                if (dungeon != null)
                {
                    currentDungeonID = dungeon.GetID();
                    SetLODTab(LODTab.Easy, true);
                }
            }
        }
        else if (UIWindowManager.Instance.IsShow("Guild"))
        {
            UIGuild guild = UIWindowManager.Instance.GetUIWindowComponent<UIGuild>("Guild");
            if (guild != null)
            {
                currentDungeonID = guild.currentSiegeDungeonID;
                SetLODTab(LODTab.Easy, true);
            }
        }
        else if (UIWindowManager.Instance.IsShow("Raid"))
        {            
            // Raid boards use fixed dungeons looked up by enum ID.
            currentDungeonID = DataDungeon.GetIDByEnumID("E_MULTI_RAID");
            SetLODTab(LODTab.Easy, true);
        }
        else if (UIWindowManager.Instance.IsShow("SingleRaid"))
        {            
            currentDungeonID = DataDungeon.GetIDByEnumID("E_SINGLE_RAID");
            SetLODTab(LODTab.Easy, true);
        }
        else
        {            
            
            uint currBattleAreaID = 0;
            if (UIWindowManager.Instance.IsShow("SelectDungeon"))
            {
                UISelectDungeonNew selectDungeonNew = UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>("SelectDungeon");
                if (selectDungeonNew != null)
                {
                    currBattleAreaID = selectDungeonNew.battleAreaID;
                }
            }
            else if (UIWindowManager.Instance.IsShow("SelectBattleArea"))
            {
                UISelectBattleArea selectBattleArea = UIWindowManager.Instance.GetUIWindowComponent<UISelectBattleArea>("SelectBattleArea");
                if (selectBattleArea != null)
                {
                    currBattleAreaID = selectBattleArea.currentDistrictBattleAreaID;
                }
            }
            else
            {
                // With no selector window open, the board falls back to the opened battle area
                // reported by GameHelper.
                currBattleAreaID = GameHelper.GetOpenedBattleAreaID();
            }

            int district = GameHelper.GetDistrict(currBattleAreaID);
            int prevDistrict = district;
            int temp = (int)currBattleAreaID;
            // Walks the area ID down while the district stays the same, to reach the district's
            // first area. Example: areas 5, 6 and 7 are in district 2 and area 4 is in district 1;
            // starting at 7, the loop takes 7, 6 and then 5, and the lookup of 4 returns 1 and
            // ends it at area 5. A lookup returning -1 also stops the walk, and a first district
            // of -1 skips it.
            while (prevDistrict > -1 && prevDistrict == district)
            {
                currBattleAreaID = (uint)temp;
                prevDistrict = GameHelper.GetDistrict((uint)(temp -= 1));
            }

            Dictionary<uint, DataDungeon> dic = GameHelper.GetDungeonByBattleAreaID(currBattleAreaID);
            if (dic.Count > 0)
            {
                List<KeyValuePair<uint, DataDungeon>> list = dic.ToList();
                // Sorting by key makes the lowest dungeon ID in the area the board's dungeon.
                list.Sort((x, y) => { return (int)(x.Key - y.Key); });
                currentDungeonID = list[0].Key;

                DataDungeon currDungeon = DataDungeon.GetByID(currentDungeonID);
                if (currDungeon != null)
                {
                    DataBattleArea currBattleArea = currDungeon.GetBATTLEAREA_ID();
                    if (currBattleArea != null)
                    {
                        DataRegion currDataRegion = currBattleArea.GetREGION_ID();
                        if (currDataRegion != null)
                        {
                            var regionDIF = (ERegionDifficulty)(int)currDataRegion.GetDIFFICULTY();
                            // The region's difficulty is matched to a LODTab by enum name, with
                            // Easy's name passed as the fallback, so the opening tab follows the
                            // region's difficulty.
                            SetLODTab((LODTab)(int)EnumHelper.EnumValue(typeof(LODTab), regionDIF.ToString(), LODTab.Easy.ToString()), true);
                        }
                    }
                }
            }           
        }
        for (int index = 0, max = receiveTime.Length; index < max; ++index)
        {
            // Every tab's receive time is set ten seconds before current server time, so the
            // comparison in SetLODTab starts from a time well past its one-second limit.
            receiveTime[index] = TimeHelper.GetServerCurrentTime().Subtract(TimeSpan.FromSeconds(10));
        }
        
        // After requesting Idle, Branch keeps yielding until the state machine reports the change.
        ChangeState(State.Idle);

        while (IsNotChangedState)
        {
            yield return null;
        }
    }

    IEnumerator OnState_Idle()
    {
        while (IsNotChangedState)
        {
            yield return null;            
        }        
    }

    /// <summary>
    /// Does nothing when the tab is unchanged unless forced; forcing also turns Max into Easy.
    /// </summary>
    void SetLODTab(LODTab tab, bool force = false)
    {
        if (currentLODTab != tab || force)
        {
            if(force)
            {
                if(tab == LODTab.Max)
                {
                    tab = LODTab.Easy;
                }
            }

            currentLODTab = tab;

            // The tab's UI state object is activated by name and is the target handed to the
            // refresh chain.
            var uistateGo = uiLODTabState.SetActive(tab.ToString());

            // A fresh server request is made when more than one second has passed since the tab's
            // receive time, or when the call is forced; otherwise the cached Board is redrawn
            // without a round trip.
            if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime[(int)currentLODTab]).TotalSeconds > 1d 
                || force )
            {
                object data = null;
                if (GetDataRef((int)currentLODTab, ref data, typeof(Board)))
                {
                    Board board = (Board)data;
                    // Paging and request indexes reset and cached postings are cleared before the
                    // request, so the reply fills an empty board from page 0.
                    board.changePageIndex = 0;
                    board.changeRequestIndex = 0;
                    board.postings.Clear();

                    // Requests use order 0 here; OnClickMore passes the board's own order instead.
                    NetworkManager.Instance.Call(NetworkCallback.GetDungeonBoards,
                        "DungeonBoardService.getDungeonBoards",
                        currentDungeonID,
                        Root.Instance.buildSettings.languageType.ToString(),
                        0,
                        board.requestIndex);
                }
            }
            else
            {
                refresh_LODTab[(int)tab](uistateGo, data_LODTab[(int)tab]); //갱신
            }
        }
    }

    /// <summary>
    /// Returns the cached object for a tab only when the index is in range, the slot is filled and
    /// its runtime type equals type exactly, so a subclass of Board would not match; on failure
    /// data is set to null.
    /// </summary>
    public bool GetDataRef(int tab, ref object data, Type type)
    {
        if (tab > -1 && tab < (int)LODTab.Max
            && data_LODTab[tab] != null
            && data_LODTab[tab].GetType() == type)
        {
            data = data_LODTab[tab];
            return true;
        }
        else
        {
            data = null;
            return false;
        }
    }

    /// <summary>
    /// Redraws the current tab from cache without contacting the server, and returns early while no
    /// tab is chosen, because currentLODTab then equals Max.
    /// </summary>
    public void Validate()
    {
        if(currentLODTab >= LODTab.Max || currentLODTab < LODTab.Easy)
        {
            return;
        }
        // Passes the active UI state object and the tab's cached data, the same arguments
        // SetLODTab gives on a cached redraw.
        refresh_LODTab[(int)currentLODTab](uiLODTabState.GetActive(), data_LODTab[(int)currentLODTab]);
    }

    /// <summary>
    /// Fills one row from a posting; each control is looked up by name and skipped when missing.
    /// </summary>
    void RefreshSinglePosting(Transform child, RatingBoard.Posting data)
    {
        GameObject userGo = GetControlGameObject("User", child.gameObject);
        if (userGo != null)
        {
            var target = GetControlComponent<UILabel>("labelName", userGo);
            if (target != null)
            {
                target.text = data.nickName;
            }
            target = GetControlComponent<UILabel>("labelLevel", userGo);
            if (target != null)
            {
                target.text = string.Format("{0}Lv", data.level);
            }
            var sprTarget = GetControlComponent<UISprite>("Sprite (Rank_15)", userGo);
            if (sprTarget != null)
            {
                // The rank badge shows only for a positive highRank; a highRank of 3 sets the
                // sprite name Rank_3.
                sprTarget.gameObject.SetActive(data.highRank > 0);
                if (data.highRank > 0)
                {
                    sprTarget.spriteName = string.Format("Rank_{0}", data.highRank);
                }
            }
        }

        GameObject funcGo = GetControlGameObject("Func", child.gameObject);
        if (funcGo != null)
        {
            GameObject funcChildGo = GetControlGameObject("btnLike", funcGo);
            if (funcChildGo != null)
            {
                // Liking is offered only on other players' postings whose like count is below
                // 99999; deleting is offered only on the player's own.
                funcChildGo.SetActive(data.like < 99999 && data.userKey != Root.Instance.UserInfo.Key);
            }
            funcChildGo = GetControlGameObject("btnDelete", funcGo);
            if (funcChildGo != null)
            {                
                funcChildGo.SetActive(data.userKey == Root.Instance.UserInfo.Key);
            }
        }

        var target2 = GetControlComponent<UILabel>("labelLike", child.gameObject);
        if (target2 != null)
        {
            target2.text = data.like.ToString();
        }

        var target3 = GetControlComponent<UILabel>("labelDesc", child.gameObject);
        if (target3 != null)
        {
            target3.text = data.text;
            
            var variable = child.GetComponentInChildren<VariableBackground>();

            if(variable != null)
            {
                // The row background is resized to the description label's bounds relative to the
                // row, so it tracks the text's measured size.
                Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(child, target3.transform);
                variable.Variable(bounds.size, 20f, true, false);
            }
        }

    }
    
    /// <summary>
    /// Refresh signature shared by the per-tab chains: the tab's UI state object and that tab's
    /// cached Board.
    /// </summary>
    delegate void _Refresh(GameObject go, object data);
    _Refresh[] refresh_LODTab = new _Refresh[(int)LODTab.Max];

    /// <summary>
    /// Holds one Board per tab, typed as object and read back through GetDataRef.
    /// </summary>
    object[] data_LODTab = new object[(int)LODTab.Max];

    #region callback
    void OnClickPosting(GameObject go)
    {
        // Posting needs a dungeon; with an ID of 0 the click is ignored and no message is shown.
        if (currentDungeonID > 0)
        {
            // The player's own key, Base64-encoded from its UTF-8 text, is built so that a message
            // containing that encoded key is refused.
            string userKey = Root.Instance.UserInfo.Key.ToString();
            byte[] bytes = Encoding.UTF8.GetBytes(userKey);
            string s1 = Convert.ToBase64String(bytes);
            
            // Empty text, the unchanged placeholder, and text containing the encoded key all end
            // in the same chat message box.
            if (!string.IsNullOrEmpty(inputString)
                && inputString != Localization.instance.Get("UI_LABEL_GUILD_MAIN_BOARD_DESC")
                && inputString.Contains(s1) == false)
            {
                // Text of up to 150 characters is passed through FilterChat and sent, and the
                // filtered result is kept in filteredString.
                if (inputString.Length <= 150)
                {
                    filteredString = Root.Instance.FilterChat(inputString);
                    NetworkManager.Instance.Call(NetworkCallback.Posting,
                                "DungeonBoardService.posting",
                                currentDungeonID,
                                Root.Instance.buildSettings.languageType.ToString(),
                                filteredString);
                }
                else
                {
                    MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_RATINGBOARD_POSTING_LIMIT_WORD_DESC");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_CHATTING_MSG");
            }
        }
    }
    void OnClickDelete(GameObject go)
    {
        uint id = 0;
        // Rows are named by posting ID in Earlier_Refresh_Tab and the button sits two levels below
        // its row, so the grandparent's name yields the ID; a non-numeric name ends the click.
        if (uint.TryParse(go.transform.parent.parent.name, out id))
        {
            object data = null;
            if (GetDataRef((int)CurrentLODTab, ref data, typeof(Board)))
            {
                Board board = (Board)data;
                if (board.postings.ContainsKey(id))
                {
                    // Deletion waits for the player's answer, and the posting ID travels as text
                    // to the DeletePosting callback.
                    MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "UI_LABEL_RATINGBOARD_POSTING_DELETE_DESC", "NO", "YES",
                        MessageBoxCallback.DeletePosting, id.ToString());
                }
            }
        }
    }
    void OnClickLike(GameObject go)
    {
        uint id = 0;
        if (uint.TryParse(go.transform.parent.parent.name, out id))
        {
            object data = null;
            if (GetDataRef((int)CurrentLODTab, ref data, typeof(Board)))
            {
                Board board = (Board)data;
                if (board.postings.ContainsKey(id))
                {
                    // A like is sent only for a posting present in the current tab's cache.
                    NetworkManager.Instance.Call(NetworkCallback.LikeDungeonBoard,
                        "DungeonBoardService.likeDungeonBoard",
                        id);
                }
            }
        }
    }
    void OnClickNext(GameObject go)
    {
        object data = null;
        if (GetDataRef((int)CurrentLODTab, ref data, typeof(Board)))
        {
            Board board = (Board)data;
            // Sets the wanted page one past the current page and redraws from cache through
            // Validate; no server request is made.
            board.changePageIndex = board.pageIndex + 1;
            Validate();
        }
    }
    void OnClickPrev(GameObject go)
    {
        object data = null;
        if (GetDataRef((int)CurrentLODTab, ref data, typeof(Board)))
        {
            Board board = (Board)data;
            board.changePageIndex = board.pageIndex - 1;
            Validate();
        }
    }
    void OnClickFirst(GameObject go)
    {
        object data = null;
        if (GetDataRef((int)CurrentLODTab, ref data, typeof(Board)))
        {
            Board board = (Board)data;
            board.changePageIndex = 0;
            Validate();
        }
    }
    void OnClickMore(GameObject go)
    {
        object data = null;
        if (GetDataRef((int)CurrentLODTab, ref data, typeof(Board)))
        {
            Board board = (Board)data;

            // The page size comes from the server's extra game info. changeRequestIndex is the
            // number of whole pages already loaded: 45 cached postings with a size of 20 give 2,
            // and a size of zero or less gives 0, which avoids dividing by zero.
            var count = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "characterBoardPageCount");

            board.changeRequestIndex = (count <= 0) ? 0 : board.postings.Count / count;

            NetworkManager.Instance.Call(NetworkCallback.GetDungeonBoards,
                "DungeonBoardService.getDungeonBoards",
                currentDungeonID,
                Root.Instance.buildSettings.languageType.ToString(),
                (int)board.order,
                board.requestIndex);
        }
    }
    /// <summary>
    /// Each tab click moves to the same dungeon's counterpart at that difficulty; when there is
    /// none, neither the dungeon nor the tab changes.
    /// </summary>
    void OnClickTabEasy(GameObject go)
    {
        var data = Helper.GetDungeonByLOD(currentDungeonID, LODTab.Easy);
        if (data != null)
        {
            currentDungeonID = data.GetID();
            SetLODTab(LODTab.Easy);
        }
    }
    void OnClickTabNormal(GameObject go)
    {
        DataDungeon dungeon = Helper.GetDungeonByLOD(currentDungeonID, LODTab.Normal);
        if (dungeon != null)
        {
            currentDungeonID = dungeon.GetID();
            SetLODTab(LODTab.Normal);
        }
    }
    void OnClickTabHard(GameObject go)
    {
        var data = Helper.GetDungeonByLOD(currentDungeonID, LODTab.Hard);
        if (data != null)
        {
            currentDungeonID = data.GetID();
            SetLODTab(LODTab.Hard);
        }
    }
    void OnClickTabVeryHard(GameObject go)
    {
        var data = Helper.GetDungeonByLOD(currentDungeonID, LODTab.VeryHard);
        if (data != null)
        {
            currentDungeonID = data.GetID();
            SetLODTab(LODTab.VeryHard);
        }
    }
    #endregion

    #region refresh
    /// <summary>
    /// Runs first for every tab: it sets the title, fills the fixed set of rows from the current
    /// page, updates the paging controls and restores the input placeholder.
    /// </summary>
    void Earlier_Refresh_Tab(GameObject go, object data)
    {        
        UILabel areaTitleLabel = GetControlComponent<UILabel>("labelTitle", this.gameObject);
        if (areaTitleLabel != null)
        {
            areaTitleLabel.text = currentTitle;
        }

        object childData = null;
        if (GetDataRef((int)currentLODTab, ref childData, typeof(Board)))
        {
            Board board = (Board)childData;
            List<KeyValuePair<uint, RatingBoard.Posting>> list = board.sortedList;

            Transform trans = table.transform;
            for (int i = 0, max = trans.childCount; i < max; ++i)
            {
                Transform child = trans.GetChild(i);

                // Row i shows posting pageIndex * countPerPage + i of the sorted list, so page 2
                // with 10 per page puts posting 23 in row 3; rows past the list's end are hidden.
                int index = board.pageIndex * board.countPerPage + i;
                child.gameObject.SetActive(index < list.Count);
                if (index < list.Count)
                {
                    // The row is renamed to the posting ID, which OnClickDelete and OnClickLike
                    // parse back.
                    child.name = list[index].Key.ToString();
                    RatingBoard.Posting posting = list[index].Value;                    
                    RefreshSinglePosting(child, posting);
                }
            }
            table.repositionNow = true;
            // The table reposition is flagged before the Board resets the scroll panel.
            board.ResetPosition(draggablePanel);

            GameObject pageGo = GetControlGameObject("Page", this.gameObject);
            if (pageGo != null)
            {
                var target = GetControlComponent<UILabel>("labelPage", pageGo);
                if (target != null)
                {
                    // Page numbers are shown one-based.
                    target.text = string.Format("{0} / {1}", board.pageIndex + 1, board.totalPageCount);                    
                }
                GameObject goTarget = GetControlGameObject("btnFirst", pageGo);
                if (goTarget != null)
                {
                    goTarget.SetActive(board.pageIndex > 0);                    
                }
                goTarget = GetControlGameObject("btnMore", pageGo);
                if (goTarget != null)
                {
                    // More appears only on the last loaded page, and only while the board has not
                    // reached its last posting.
                    goTarget.SetActive(!board.isLastPosting && board.pageIndex + 1 >= board.totalPageCount);                    
                }
            }

            // The placeholder is restored only when the field is not focused, so text being typed
            // is kept.
            if (!input.selected)
            {
                input.text = Localization.instance.Get("UI_LABEL_GUILD_MAIN_BOARD_DESC");
            }            
        }        
    }
    /// <summary>
    /// The per-tab steps of the chain are empty, so each tab's redraw consists of the shared first
    /// and last steps.
    /// </summary>
    void Refresh_LODTab_Easy(GameObject go, object data)
    {
    }
    void Refresh_LODTab_Normal(GameObject go, object data)
    {
    }
    void Refresh_LODTab_Hard(GameObject go, object data)
    {
    }
    void Refresh_LODTab_VeryHard(GameObject go, object data)
    {
    }
    /// <summary>
    /// Runs last for every tab: it shows or hides each difficulty tab button by battle type,
    /// repositions the tab grid and checks the current tab's checkbox.
    /// </summary>
    void Last_Refresh_Tab(GameObject go, object data)
    {
        GameObject tabGo = GetControlGameObject("Tab", this.gameObject);
        if (tabGo != null)
        {
            Battle dungeonValue = Helper.DungeonValue(currentDungeonID);

            for (int i = (int)LODTab.Easy, max = (int)LODTab.Max; i < max; ++i)
            {
                // Tab buttons are looked up by the name btnTab plus the LODTab name, with no
                // parent passed.
                GameObject goTarget = GetControlGameObject("btnTab" + ((LODTab)i).ToString(), null);
                if (goTarget != null)
                {
                    if(dungeonValue == Battle.Wave)
                    {
                        DataDungeon tmpDataDungeon = Helper.GetDungeonByLOD(currentDungeonID, (LODTab)i);
                        // Wave tabs show once UserInfo.LastDungeonID is at least that difficulty's
                        // dungeon ID.
                        goTarget.SetActive(tmpDataDungeon != null ? (Root.Instance.UserInfo.LastDungeonID >= tmpDataDungeon.GetID()) : false);
                    }
                    else if (dungeonValue == Battle.Daily)
                    {
                        // Daily dungeons show every tab up to and including Hard.
                        goTarget.SetActive(i < ((int)LODTab.Hard + 1));
                    }
                    else if (dungeonValue == Battle.Siege)
                    {
                        goTarget.SetActive(false);
                    }
                    else if (dungeonValue == Battle.Item)
                    {
                        var tmpDataDungeon = Helper.GetDungeonByLOD(currentDungeonID, (LODTab)i);
                        // Item dungeons require LastDungeonID to be strictly past the difficulty's
                        // open trigger dungeon.
                        goTarget.SetActive(tmpDataDungeon != null ? (Root.Instance.UserInfo.LastDungeonID > tmpDataDungeon.GetOPEN_TRIGGER_DUNGEON_ID().GetID()) : false);
                    }
                    else if (dungeonValue == Battle.Multi)
                    {
                        EContentsByLastDungeon multiRaidType = EContentsByLastDungeon.Max;

                        if(i == (int)LODTab.Easy)
                        {
                            multiRaidType = EContentsByLastDungeon.MultiRaidEasy;
                        }
                        else if(i == (int)LODTab.Normal)
                        {
                            multiRaidType = EContentsByLastDungeon.MultiRaidNormal;
                        }                       
                        else if(i == (int)LODTab.Hard)
                        {
                            multiRaidType = EContentsByLastDungeon.MultiRaidHard;
                        }

                        // Raids never show VeryHard; each other tab depends on the content check
                        // for that difficulty, asked without a message box.
                        goTarget.SetActive(i != (int)LODTab.VeryHard &&
                                            Root.Instance.UserInfo.IsEnterContentByLastDungeon(multiRaidType, showMessageBox: false));
                    }
                    else if (dungeonValue == Battle.Single)
                    {
                        EContentsByLastDungeon singleRaidType = EContentsByLastDungeon.Max;
                        if (i == (int)LODTab.Easy)
                        {
                            singleRaidType = EContentsByLastDungeon.SingleRaidEasy;
                        }
                        else if (i == (int)LODTab.Normal)
                        {
                            singleRaidType = EContentsByLastDungeon.SingleRaidNormal;
                        }
                        else if (i == (int)LODTab.Hard)
                        {
                            singleRaidType = EContentsByLastDungeon.SingleRaidHard;
                        }
                                                
                        goTarget.SetActive(i != (int)LODTab.VeryHard &&
                                            Root.Instance.UserInfo.IsEnterContentByLastDungeon(singleRaidType, showMessageBox: false));
                    }
                    else
                    {
                        goTarget.SetActive(false);
                    }                  
                }
            }
            // The grid is repositioned because shown and hidden buttons change its layout.
            UIGrid tabUigrid = tabGo.GetComponent<UIGrid>();
            if( tabUigrid != null )
            {
                tabUigrid.repositionNow = true;                    
            }

            var target = "btnTab" + currentLODTab.ToString();
            UICheckbox uiCheckBox = GetControlComponent<UICheckbox>(target, tabGo);
            if (uiCheckBox != null)
            {
                // optionCanBeNone is raised only while the current tab's checkbox is forced on,
                // and its saved value is put back afterwards.
                var optionCanBeNone = uiCheckBox.optionCanBeNone;
                uiCheckBox.optionCanBeNone = true;
                uiCheckBox.isChecked = true;
                uiCheckBox.optionCanBeNone = optionCanBeNone;
            }
        }
    }
    #endregion
}
