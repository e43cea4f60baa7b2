/*
 * Runs the event-dungeon window, which has two views: Lobby lists the current hot-time events, and
 * Detail shows one event's dungeons, rewards and monsters. While enabled an FSM runs: Branch waits
 * for Start, force-opens Lobby and moves to Idle. Showing a view calls that view's delegate chain:
 * Earlier_Refresh_View sets the title and picks a per-frame updater, then a view builder fills the
 * lists. data_View holds a flag per view; when it is boxed true, the builders reset the scroll
 * position. Update calls the chosen updater, which rebuilds Lobby about every 0.4 s so counts and
 * timers stay current.
 */
using System;

using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class UIDungeonEvent : FSM<UIDungeonEvent.State>
{
    public enum State
    {
        Branch = 0,
        Idle = 1,
        Enter = 2,
        Max = 3,
    }

    /// <summary>
    /// force skips the updater's time throttle.
    /// </summary>
    delegate void _Update(bool force);
    /// <summary>
    /// Chosen by Earlier_Refresh_View for the shown view; null means nothing is polled.
    /// </summary>
    _Update update_View = null;

    /// <summary>
    /// Max means no view has been shown yet; a forced SetView turns Max into Lobby.
    /// </summary>
    HotTimeDef.DungeonDef.View currentView = HotTimeDef.DungeonDef.View.Max;

    public XSUIState uiViewState;

    delegate void _Refresh(GameObject go, object data);
    /// <summary>
    /// These arrays have two slots indexed by (int)View, so only view values 0 and 1 fit; Validate
    /// checks this range.
    /// </summary>
    _Refresh[] refresh_View = new _Refresh[2];

    /// <summary>
    /// Per-view flag handed to the builders: boxed true resets the list scroll, while false or null
    /// keeps it.
    /// </summary>
    object[] data_View = new object[2];
    System.DateTime[] receiveTime_view = new System.DateTime[2];
    /// <summary>
    /// Shared by both updaters as the time of the last periodic run.
    /// </summary>
    float viewUpdateTime = 0f;


    XSUIDraggablePanelInventory inventory_Events = null;
    XSUIDraggablePanelInventory inventory_Reward = null;
    XSUIDraggablePanelInventory inventory_Dungeon = null;
    XSUIDraggablePanelInventory inventory_Monster = null;
    /// <summary>
    /// Branch waits on this flag because OnEnable starts the FSM before Unity calls Start on the
    /// first activation.
    /// </summary>
    bool mStart = false;

    uint eventKey = 0;
    public uint CurrentEventKey { get { return eventKey; } }
    /// <summary>
    /// Looks up the event again on every access.
    /// </summary>
    public GameDungeonInfo CurrentGameDungeonInfo { get { return HotTimeDungeon.GetEvent(CurrentEventKey); } }

    uint dungeonID = 0;
    public uint CurrentDungeonID { get { return dungeonID; } }

    public override void Awake()
    {
        base.Awake();

        // Earlier_Refresh_View is added first, so the title and updater are set before the view
        // builder runs; delegates in a multicast run in the order they were added.
        for (int i = 0; i < 2; ++i) {
            refresh_View[i] = new _Refresh(Earlier_Refresh_View);
        }
        refresh_View[(int)HotTimeDef.DungeonDef.View.Lobby] += Refresh_View_Lobby;
        refresh_View[(int)HotTimeDef.DungeonDef.View.Detail] += Refresh_View_Detail;
    }

    // Use this for initialization
    void Start()
    {
        // Publishes this instance through a static field for the callback classes.
        HotTimeDef.DungeonDef.CallBackBase.ui = this;
        mStart = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (update_View != null) {
            update_View(false);
        }
    }

    void OnEnable()
    {
        StartFSM();
    }

    void OnDisable()
    {
        EndFSM();
    }

    void OnClickBack(GameObject go)
    {
        // In Lobby, Back closes the window. In Detail, it drops the Enter state back to Idle, or
        // else returns to Lobby with a scroll reset.
        if (currentView == HotTimeDef.DungeonDef.View.Lobby) {
            gameObject.SetActive(false);
        }
        else if (currentView == HotTimeDef.DungeonDef.View.Detail) {
            // 연출 이후 일때만.
            if (CurrentState == State.Enter) {
                ChangeState(State.Idle);
            }
            else {
                data_View[(int)HotTimeDef.DungeonDef.View.Lobby] = true;
                SetView(HotTimeDef.DungeonDef.View.Lobby);
            }
        }
    }

    IEnumerator OnState_Branch()
    {
        while (!mStart) {
            yield return null;
        }

        data_View[(int)HotTimeDef.DungeonDef.View.Lobby] = true;
        // Forced so the list is rebuilt even when the window is re-enabled with Lobby already
        // current.
        SetView(HotTimeDef.DungeonDef.View.Lobby, true);

        ChangeState(State.Idle);

        while (IsNotChangedState) {
            yield return null;
        }
    }

    IEnumerator OnState_Idle()
    {
        while (IsNotChangedState) {
            yield return null;
        }
    }

    IEnumerator OnState_Enter()
    {
        while (IsNotChangedState) {
            yield return null;
        }
    }

    void SetView(HotTimeDef.DungeonDef.View view, bool force = false)
    {
        // The view changes only on a real change or when forced.
        if (currentView != view ||
           force == true) {
            HotTimeDef.DungeonDef.View prev = currentView;
            if (force == true && view == HotTimeDef.DungeonDef.View.Max) {
                view = HotTimeDef.DungeonDef.View.Lobby;
            }
            currentView = view;

            // The state object shows the child named after the view and returns it, and the
            // refresh chain receives that object.
            GameObject go = uiViewState.SetActive(view.ToString());

            if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[(int)view]).TotalSeconds > 1 || force == true) {
                refresh_View[(int)view](go, data_View[(int)view]);
            }
            else {
                refresh_View[(int)view](go, data_View[(int)view]);
            }
        }
    }

    public void Validate()
    {
        // Refreshes the current view in place, without changing it, if the view has a slot.
        if ((int)currentView > -1 && (int)currentView < 2) {
            refresh_View[(int)currentView](uiViewState.GetActive(), data_View[(int)currentView]);
        }
    }

    void OnClickEventItem(GameObject go)
    {
        // The item's name holds the event key, set by Refresh_View_Lobby. TryParse sets eventKey
        // to 0 when parsing fails.
        if (uint.TryParse(go.name, out eventKey)) {
            GameDungeonInfo info = HotTimeDungeon.GetEvent(eventKey);
            if (info != null && info.isValid == true) {
                if (info.dungeons.Count > 0) {
                    // The event's first dungeon is selected by default, and Detail opens with a
                    // scroll reset.
                    dungeonID = info.dungeons[0].GetID();
                    data_View[(int)HotTimeDef.DungeonDef.View.Detail] = true;
                    SetView(HotTimeDef.DungeonDef.View.Detail);
                }
                else {
                    // Rebuilds the current view so the missing or empty event is replaced before
                    // the message shows.
                    Validate();
                    MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_NOTEXIST_EVENT", "CONFIRM");
                }
            }
            else {
                Validate();
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_NOTEXIST_EVENT", "CONFIRM");
            }
        }
    }

    void OnClickDungeonItem(GameObject go)
    {
        uint dungeonID = 0;
        // The dungeon item's name holds the dungeon ID, set by the Dungeon list builder.
        if (uint.TryParse(go.name, out dungeonID)) {
            this.dungeonID = dungeonID;
            // The flag is false, so the rebuild moves only the checkbox selection and keeps the
            // scroll position.
            data_View[(int)HotTimeDef.DungeonDef.View.Detail] = false;
            Validate();
        }
    }


    void OnClickUnit(GameObject go)
    {
        UIWindowManager.Instance.OnShowUIWindow("Unit");
    }

    void OnClickEnter(GameObject go)
    {
        // Clicks are ignored while in the Enter state.
        if (CurrentState == State.Enter) {
            return;
        }

        GameDungeonInfo info = HotTimeDungeon.GetEvent(eventKey);
        if (info != null && info.isValid == true) {
            if (info.remainCount > 0) {
                DataDungeon dungeon = DataDungeon.GetByID(dungeonID);
                // Checks run in order (stamina, character slots, item slots); the first failure
                // shows its message and stops before ally selection.
                if (dungeon != null) {
                    if (Root.Instance.UserInfo.Stamina - dungeon.GetCOST_STAMINA() < 0) {
                        MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM", "UI_LABEL_SHOP", new MessageBox.buttonDelegate(GameHelper.OnMessageBoxCallback_Recharge));
                        return;
                    }

                    if (Root.Instance.UserInfo.isEnoughCharacterInventory() == false) {
                        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CHARACTER_SLOT_IS_FULL", "CONFIRM");
                        return;
                    }
                    if (Root.Instance.UserInfo.isEnoughItemInventory() == false) {
                        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM");
                        return;
                    }


                    // The ally picker opens if the user has their own allies or Exos allies, or if
                    // the automatic service is available; otherwise the run quick-starts with the
                    // selected dungeon.
                    UISelectAlly selectAlly = UIWindowManager.Instance.GetUIWindowComponent<UISelectAlly>("SelectAlly");
                    if (selectAlly != null) {
                        selectAlly.Set(dungeonID);
                        if (Root.Instance.UserInfo.GetMyAllyKeys().Count + ExosAlly.ExosAllies.Count > 0 ||
                            AutomaticDef.Service.isAvailable) {
                            selectAlly.gameObject.SetActive(true);
                        }
                        else {
                            selectAlly.OnQuickStart();
                        }
                    }
                }
            }
            else {
                // When no entries remain, Special events show a cleared message and other events
                // show the daily-limit message.
                if (info.battleAreaData.GetEVENT_TYPE() == (uint)EBattleAreaEventType.Special) {
                    MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_DUNGEON_EVENT_Special_CLEAR_DESC", "CONFIRM");
                }
                else {
                    MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_TODAY_ENTERCOUNT", "CONFIRM");
                }
            }
        }
        else {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_NOTEXIST_EVENT", "CONFIRM");
        }
    }


    void Earlier_Refresh_View(GameObject go, object data)
    {
        // The title label is looked up under the window root, not under the view object.
        UILabel labelTitle = this.GetControlComponent<UILabel>("labelTitle", gameObject);
        if (labelTitle != null) {
            if (currentView == HotTimeDef.DungeonDef.View.Lobby) {
                labelTitle.text = Localization.instance.Get("UI_LABEL_EVENTDUNGEON");
            }
            else if (currentView == HotTimeDef.DungeonDef.View.Detail) {
                GameDungeonInfo info = HotTimeDungeon.GetEvent(eventKey);
                // Detail shows the event's battle-area name, or the generic title if the event is
                // gone.
                labelTitle.text = (info == null) ? Localization.instance.Get("UI_LABEL_EVENTDUNGEON") : info.battleAreaData.GetNAME();
            }
        }

        if (currentView == HotTimeDef.DungeonDef.View.Lobby) {
            update_View = new _Update(Update_View_Lobby);
        }
        else if (currentView == HotTimeDef.DungeonDef.View.Detail) {
            update_View = new _Update(Update_View_Detail);
        }
        else {
            update_View = null;
        }
        // Runs the new updater at once with force. For Lobby this rebuilds through
        // Update_View_Lobby, which first clears data_View[0]; the chain then still calls
        // Refresh_View_Lobby with the data it was given.
        if (update_View != null) {
            update_View(true);
        }
    }

    /// <summary>
    /// Reused across rebuilds; GetCurrentEvents fills it by ref.
    /// </summary>
    List<GameDungeonInfo> events = new List<GameDungeonInfo>();
    void Refresh_View_Lobby(GameObject go, object data)
    {
        if (inventory_Events == null) {
            inventory_Events = this.GetControlComponent<XSUIDraggablePanelInventory>("List", go);
        }
        if (inventory_Events != null) {
            HotTimeDungeon.GetCurrentEvents(ref events);

            inventory_Events.BuildInventory(events.Count, delegate (XSUIDraggablePanelInventory.Line line) {
                List<GameDungeonInfo> list = (List<GameDungeonInfo>)line.data;
                for (int i = 0; i < line.go.Length; ++i) {
                    int idx = line.idx * line.go.Length + i;
                    if (idx < list.Count) {
                        line.go[i].SetActive(true);

                        var info = list[idx];

                        // The name carries the event key so OnClickEventItem can parse it back.
                        line.go[i].name = info.eventKey.ToString();

                        UILabel labelTitle = this.GetControlComponent<UILabel>("labelTitle", line.go[i]);
                        if (labelTitle != null) {
                            labelTitle.text = info.title;
                        }

                        UILabel labelRemainCount = this.GetControlComponent<UILabel>("labelRemainCount", line.go[i]);
                        if (labelRemainCount != null) {
                            labelRemainCount.text = info.remainCountString;
                        }

                        GameObject remainTimeObject = GetControlGameObject("RemainTime", line.go[i]);
                        if (remainTimeObject != null) {
                            UISlider timeSlider = this.GetControlComponent<UISlider>("slider", remainTimeObject);
                            if (timeSlider != null) {
                                timeSlider.sliderValue = info.remainTimeRatio;
                            }

                            UILabel labelTime = this.GetControlComponent<UILabel>("labelValue", remainTimeObject);
                            if (labelTime != null) {
                                labelTime.text = info.remainTimeString;
                            }
                        }
                    }
                    else {
                        line.go[i].SetActive(false);
                    }
                }
            }, gameObject, delegate () {
                // The parameterless callback resets the scroll only when data is boxed true.
                if (data != null && (bool)data == true) {
                    inventory_Events.ResetPosition_V2();
                }
            }, events);
        }
    }
    void Refresh_View_Detail(GameObject go, object data)
    {
        // Detail has three panels (Reward, Monster, Dungeon), each bound to its list on first use
        // and skipped if missing.
        GameObject rewardObject = GetControlGameObject("Reward", go);
        if (rewardObject != null) {
            if (inventory_Reward == null) {
                inventory_Reward = this.GetControlComponent<XSUIDraggablePanelInventory>("List", rewardObject);
            }
            if (inventory_Reward != null) {
                List<uint> list = GameDropHelper.GetDropItemByDungeonID(dungeonID);
                inventory_Reward.BuildInventory(list.Count, delegate (XSUIDraggablePanelInventory.Line line) {
                    List<uint> list2 = (List<uint>)line.data;
                    for (int i = 0; i < line.go.Length; ++i) {
                        int idx = line.idx * line.go.Length + i;
                        if (idx < list2.Count) {
                            line.go[i].SetActive(true);
                            line.go[i].name = list2[idx].ToString();

                            XSUIState ui = this.GetControlComponent<XSUIState>("Type", line.go[i]);
                            // Character IDs get a character frame, Equipment and Material get an
                            // item frame, and any other type shows the raw list value as gold
                            // text.
                            EBattleRewardType currentRewardType = GameHelper.GetBattleRewardTypeByID(list2[idx]);
                            if (currentRewardType == EBattleRewardType.Character) {
                                GameObject characterObject = ui.SetActive("Character");
                                UICharacterFrameLow frame = characterObject.GetComponent<UICharacterFrameLow>();
                                if (frame != null) {
                                    frame.Setup(list2[idx], 1, 0, 0, null, true);
                                }
                            }
                            else if (currentRewardType == EBattleRewardType.Equipment || currentRewardType == EBattleRewardType.Material) {
                                GameObject itemObject = ui.SetActive("Item");
                                UIItemFrame frame = itemObject.GetComponent<UIItemFrame>();
                                if (frame != null) {
                                    frame.Setup(list2[idx], 0, UIItemFrame.EStateCurrent.Normal, true);
                                }
                            }
                            else {
                                GameObject goldObject = ui.SetActive("Gold");
                                UILabel goldLabel = this.GetControlComponent<UILabel>("GoldValue", goldObject);
                                if (goldLabel != null) {
                                    goldLabel.text = list2[idx].ToString();
                                }
                            }
                        }
                        else {
                            line.go[i].SetActive(false);
                        }
                    }
                }, gameObject, delegate () {
                    if (data != null && (bool)data == true) {
                        inventory_Reward.ResetPosition_V2();
                    }
                }, list);
            }
        }

        GameObject monsterObject = GetControlGameObject("Monster", go);
        if (monsterObject != null) {
            if (inventory_Monster == null) {
                inventory_Monster = this.GetControlComponent<XSUIDraggablePanelInventory>("List", monsterObject);
            }
            if (inventory_Monster != null) {
                // The dictionary is turned into a list for the lines, so entries appear in the
                // dictionary's enumeration order.
                Dictionary<uint, DataActor> dic = GameHelper.GetWaveBattleMonstersByDungeonID(dungeonID);

                inventory_Monster.BuildInventory(dic.Count, delegate (XSUIDraggablePanelInventory.Line line) {
                    List<KeyValuePair<uint, DataActor>> list2 = (List<KeyValuePair<uint, DataActor>>)line.data;
                    for (int i = 0; i < line.go.Length; ++i) {
                        int idx = line.idx * line.go.Length + i;
                        if (idx < list2.Count) {
                            DataActor id = list2[idx].Value;

                            line.go[i].SetActive(true);
                            line.go[i].name = id.GetID().ToString();

                            UICharacterFrameLow frame = line.go[i].GetComponent<UICharacterFrameLow>();
                            if (frame != null) {
                                // Monsters are shown in book mode at their maximum level.
                                frame.isBookUI = true;
                                frame.Setup(id.GetID(), id.GetMAX_LEVEL(), 0, 0, null, true);
                            }
                        }
                        else {
                            line.go[i].SetActive(false);
                        }
                    }
                }, gameObject, delegate () {
                    if (data != null && (bool)data == true) {
                        inventory_Monster.ResetPosition_V2();
                    }
                }, dic.ToList());
            }
        }


        GameObject dungeonObject = GetControlGameObject("Dungeon", go);
        if (dungeonObject != null) {
            if (inventory_Dungeon == null) {
                inventory_Dungeon = this.GetControlComponent<XSUIDraggablePanelInventory>("List", dungeonObject);
            }
            if (inventory_Dungeon != null) {
                GameDungeonInfo info = HotTimeDungeon.GetEvent(eventKey);

                if (info != null && info.isValid == true) {
                    inventory_Dungeon.BuildInventory(info.dungeons.Count, delegate (XSUIDraggablePanelInventory.Line line) {
                        List<DataDungeon> list2 = (List<DataDungeon>)line.data;
                        for (int i = 0; i < line.go.Length; ++i) {
                            int idx = line.idx * line.go.Length + i;
                            if (idx < list2.Count) {
                                line.go[i].SetActive(true);

                                var dungeon = list2[idx];

                                line.go[i].name = dungeon.GetID().ToString();

                                UILabel labelTitle = this.GetControlComponent<UILabel>("labelTitle", line.go[i]);
                                if (labelTitle != null) {
                                    labelTitle.text = dungeon.GetNAME();
                                }

                                UILabel labelStaminaValue = this.GetControlComponent<UILabel>("labelStaminaValue", line.go[i]);
                                if (labelStaminaValue != null) {
                                    labelStaminaValue.text = dungeon.GetCOST_STAMINA().ToString();
                                }

                                UILabel labelDesc = this.GetControlComponent<UILabel>("labelDesc", line.go[i]);
                                if (labelDesc != null) {
                                    labelDesc.text = dungeon.GetDESC();
                                }

                                UICheckbox checkbox = line.go[i].GetComponent<UICheckbox>();
                                if (checkbox != null) {
                                    // Only the selected dungeon is checked. optionCanBeNone is
                                    // raised so other boxes can be cleared, then restored to its
                                    // previous value.
                                    bool optionCanBeNone = checkbox.optionCanBeNone;
                                    checkbox.optionCanBeNone = true;
                                    checkbox.isChecked = (dungeon.GetID() == dungeonID);
                                    checkbox.optionCanBeNone = optionCanBeNone;
                                }
                            }
                            else {
                                line.go[i].SetActive(false);
                            }
                        }
                    }, gameObject, delegate () {
                        if (data != null && (bool)data == true) {
                            inventory_Dungeon.ResetPosition_V2();
                        }
                    }, info.dungeons);
                }
                else {
                    // If the event has become invalid, a message shows and Lobby is forced with a
                    // scroll reset, which reruns the Lobby chain.
                    MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_NOTEXIST_EVENT", "CONFIRM");
                    data_View[(int)HotTimeDef.DungeonDef.View.Lobby] = true;
                    SetView(HotTimeDef.DungeonDef.View.Lobby, true);
                }
            }
        }
    }

    void Update_View_Lobby(bool force)
    {
        // Rebuilds when over 0.4 s of real time has passed or when forced; e.g. last at 10.0, a
        // frame at 10.3 is skipped and one at 10.5 rebuilds. realtimeSinceStartup ignores
        // timeScale.
        if (Time.realtimeSinceStartup - viewUpdateTime > 0.4f ||
           force == true) {
            // Cleared so periodic rebuilds never reset the scroll.
            data_View[0] = false;

            Refresh_View_Lobby(uiViewState.GetActive(), data_View[(int)HotTimeDef.DungeonDef.View.Lobby]);

            viewUpdateTime = Time.realtimeSinceStartup;
        }
    }
    void Update_View_Detail(bool force)
    {
        // The Detail updater only records the time; Detail panels are rebuilt only through the
        // refresh chain or Validate.
        if (Time.realtimeSinceStartup - viewUpdateTime > 0.2f ||
           force == true) {

            viewUpdateTime = Time.realtimeSinceStartup;
        }
    }
}
