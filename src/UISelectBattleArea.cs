/*
 * Drives the screen for choosing a region's difficulty, district and battle area. SetBattleArea
 * takes a region ID at any difficulty and sorts that region's battle areas into per-type lists. It
 * works out the highest unlocked district and binds to that region's UI objects (drag panel,
 * recenter, district trigger, cursor), then redraws districts, battle-wave, item and raid areas.
 * OnEnable restores difficulty and district from the current battle info when no region is set
 * yet, then refreshes checkboxes, EXP labels and the quest panel, and may play the area-clear
 * animation. Scrolling the district panel, from Update or the recenter callback, becomes district
 * selection through SelectDistrict.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UISelectBattleArea : UIManager
{
    /// <summary>
    /// Names are matched as substrings of region enum IDs, and every loop here only runs _EASY to
    /// _HARD, so _VERYHARD is never visited by them.
    /// </summary>
    public enum LevelOfDifficulty
    {
        _EASY = 0,
        _NORMAL = 1,
        _HARD = 2,
        _VERYHARD = 3,
    }

    /// <summary>
    /// The difficulty being shown, while lastDifficulty holds the highest explorable one found by
    /// SetBattleArea.
    /// </summary>
    private LevelOfDifficulty selectedDifficulty;
    private LevelOfDifficulty lastDifficulty;

    public UICheckbox[] difficultyCheckbox;
    public XSUIState regionState;

    /// <summary>
    /// Indices 0, 1 and 2 show clear EXP for Easy, Normal and Hard dungeons (see SetLabelExp).
    /// </summary>
    public UILabel[] labelExp;

    /// <summary>
    /// Region ID for the current region at selectedDifficulty; 0 before any region is set, which
    /// makes OnEnable restore the region from battle info, and also 0 when the lookup in
    /// SetBattleArea finds no region.
    /// </summary>
    private uint ID;
    private UIDraggablePanel dragPanel;
    private UICenterOnChild recenter;
    private XSUIState triggerDistrict;
    /// <summary>
    /// Zero-based index of the highest opened district, or -1 when none is opened; districts above
    /// it are drawn locked.
    /// </summary>
    private int lastDistrict;
    /// <summary>
    /// Zero-based district being viewed; the previous and next buttons keep it within 0 to 4.
    /// </summary>
    private int selectedDistrict;
    private GameObject cursor;
    /// <summary>
    /// Set by the previous/next buttons and cleared in OnFinishRecenter; it blocks repeated clicks
    /// and keeps Update following the panel while it scrolls.
    /// </summary>
    private bool isDragging;
    /// <summary>
    /// One list per battle-area type, indexed by the EBattleAreaType value; the lists stay null
    /// until the first SetBattleArea call creates them.
    /// </summary>
    private List<DataBattleArea>[] areaList = new List<DataBattleArea>[6];
    private GameObject goRegion;
	public GameObject goQuest;

    /// <summary>
    /// Objects found by RefreshBattleArea for the just-cleared area and the next one, consumed
    /// later by ShowClearSequence.
    /// </summary>
    private GameObject goClearSequencePrevious;
    private GameObject goClearSequenceNext;

	private UIDungeonListItem dungeonListItem;

    /// <summary>
    /// Scans the battle-wave list for the first area whose enum ID has, as its third
    /// underscore-separated field, the 1-based number of selectedDistrict; "03" parses to 3 and
    /// matches index 2. Returns 0 when nothing matches.
    /// </summary>
    public uint currentDistrictBattleAreaID
    {
        get
        {
            for (int i = 0, imax = areaList[(int)EBattleAreaType.BattleWave].Count; i < imax; ++i)
            {
                var battleArea = areaList[(int)EBattleAreaType.BattleWave][i];
                if(battleArea != null)
                {
                    var enumIDs = DataBattleArea.GetEnumIDByID(battleArea.GetID()).Split('_');
                    int district = 0;
                    if (int.TryParse(enumIDs[2], out district) && selectedDistrict == district - 1)
                    {
                        return battleArea.GetID();
                    }
                }
            }
            return 0;
        }
    }

    void Awake()
    {
        base.Awake();
    }

    void RefreshLabels()
    {
        base.RefreshLabels();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // While the user drags, a button scroll is running, or the SpringPanel is still settling,
        // the panel's start index is fed to SelectDistrict each frame; SelectDistrict ignores
        // unchanged values, so redraws only happen when the district changes.
        if (dragPanel != null)
        {
            SpringPanel spring = dragPanel.GetComponent<SpringPanel>();
            if (dragPanel.isDragging || isDragging || (spring != null && spring.enabled))
            {
                SelectDistrict(dragPanel.GetStartIndex(true));
            }
        }
    }

    void OnEnable()
    {
        // Delay before the clear animation; it becomes 2.5 seconds when the region is rebuilt from
        // battle info below.
        var transitionDelay = 1.5f;

        // ID is 0 only before any region was set, so the screen restores the region of the current
        // battle.
        if (ID == 0)
        {
            var info = GameDataManager.Instance.GetBattleInfo();
            if(info != null)
            {
                var battleAreaData = info.DataDungeon.GetBATTLEAREA_ID();
                // The third underscore-separated field of the battle-area enum ID is a 1-based
                // district number, converted to the zero-based index here.
                var enumIDs = DataBattleArea.GetEnumIDByID(battleAreaData.GetID()).Split('_');
                int district = 0;
                if (int.TryParse(enumIDs[2], out district))
                {
                    selectedDistrict = district - 1;
                }
                var regionData = battleAreaData.GetREGION_ID();
                var enumID = DataRegion.GetEnumIDByID(regionData.GetID());
                // The first difficulty name contained in the region enum ID wins; if none matches,
                // selectedDifficulty keeps its earlier value.
                for (var difficulty = LevelOfDifficulty._EASY; difficulty <= LevelOfDifficulty._HARD; ++difficulty)
                {
                    if (enumID.Contains(difficulty.ToString()))
                    {
                        selectedDifficulty = difficulty;
                        break;
                    }
                }
                // Passing false keeps the restored difficulty and district instead of jumping to
                // the latest unlocked ones.
                SetBattleArea(info.DataDungeon.GetBATTLEAREA_ID().GetREGION_ID().GetID(), false);
                transitionDelay = 2.5f;
            }
        }

        RefreshDifficulty();
        SetLabelExp();
        // dragPanel and triggerDistrict are only assigned in SetBattleArea, so one must have run
        // before this point.
        UIManagerHelper.SetDragPanelIndex(dragPanel.gameObject, selectedDistrict, false);
        triggerDistrict.SetActive(string.Format("{0:00}", selectedDistrict));
        if (AreaClearSequence.isShow)
            StartCoroutine(ShowClearSequence(transitionDelay));

        Refresh();
		RefreshQuest();
    }

    void OnDisable()
    {
        if (AreaClearSequence.isShow)
            StopCoroutine(ShowClearSequence(0));
        // Reset runs on every disable, whether or not the sequence was shown.
        AreaClearSequence.Reset();
    }

    private void SetLabelExp()
    {
        // For label i, takes CLEAR_EXP from the first dungeon, in dictionary order, whose
        // eDungeonID name starts with 'E', 'N' or 'H' for i = 0, 1, 2; any other index, or no
        // match, shows "EXP 0".
        for (int i = 0; i < labelExp.Length; i++)
        {
            int exp = 0;
            foreach (var dungeonData in DataDungeon.GetDicDataDungeon().Values)
            {
                if (i == 0 && ((DataDungeon.eDungeonID)dungeonData.GetID()).ToString()[0] == 'E')
                {
                    exp = dungeonData.GetCLEAR_EXP();
                    break;
                }
                else if (i == 1 && ((DataDungeon.eDungeonID)dungeonData.GetID()).ToString()[0] == 'N')
                {
                    exp = dungeonData.GetCLEAR_EXP();
                    break;
                }
                else if (i == 2 && ((DataDungeon.eDungeonID)dungeonData.GetID()).ToString()[0] == 'H')
                {
                    exp = dungeonData.GetCLEAR_EXP();
                    break;
                }
            }
            labelExp[i].text = "EXP " + exp;
        }
    }

    /// <summary>
    /// Removes the first of _EASY, _NORMAL, _HARD found in the region enum ID, so "X_NORMAL" gives
    /// "X"; returns an empty string when none is present.
    /// </summary>
    private string Id2Region(uint id)
    {
        var enumID = DataRegion.GetEnumIDByID(id);
        for (var difficulty = LevelOfDifficulty._EASY; difficulty <= LevelOfDifficulty._HARD; ++difficulty)
        {
            if (enumID.Contains(difficulty.ToString()))
            {
                return enumID.Replace(difficulty.ToString(), string.Empty);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Collects XSUIEnumIDItem components under the named child, inactive ones included, ordered by
    /// the numeric value of their GameObject names: "2", "10", "1" sort as 1, 2, 10. Names that
    /// fail to parse count as 0.
    /// </summary>
    private List<XSUIEnumIDItem> GetAreaObject(string name, GameObject parent)
    {
        var list = GetControlGameObject(name, parent);
        var comps = list.GetComponentsInChildren<XSUIEnumIDItem>(true);
        var items = comps.ToList();
        items.Sort((l, r) =>
        {
            int a = 0, b = 0;
            int.TryParse(l.gameObject.name, out a);
            int.TryParse(r.gameObject.name, out b);
            return a - b;
        });
        return items;
    }

    /// <summary>
    /// Accepts indices up to 4 that differ from the current one, shows the trigger state named by
    /// the two-digit index (2 becomes "02") and redraws the battle areas.
    /// </summary>
    private void SelectDistrict(int district)
    {
        if (district <= 4 && district != selectedDistrict)
        {
            selectedDistrict = district;
            triggerDistrict.SetActive(string.Format("{0:00}", selectedDistrict));
            RefreshBattleArea();
        }
    }

    /// <summary>
    /// Hooked to recenter.onFinished in SetBattleArea; clearing isDragging re-enables the
    /// previous/next buttons.
    /// </summary>
    private void OnFinishRecenter()
    {
        isDragging = false;
        SelectDistrict(UIManagerHelper.GetDragPanelIndex(dragPanel.gameObject));
    }

    /// <summary>
    /// regionID may be the region at any difficulty, since only its base string is kept. With
    /// initLastBattleArea true, difficulty and district jump to the highest unlocked ones; with
    /// false, the current selections are kept.
    /// </summary>
    public void SetBattleArea(uint regionID, bool initLastBattleArea = true)
    {
        var baseString = Id2Region(regionID);

        // Difficulties are checked in rising order, so lastDifficulty ends as the highest
        // explorable one; if none is explorable it keeps its previous value.
        for (var difficulty = LevelOfDifficulty._EASY; difficulty <= LevelOfDifficulty._HARD; ++difficulty)
        {
            var enumID = baseString + difficulty.ToString();
            if (GameHelper.isExplorableRegion(DataRegion.GetIDByEnumID(enumID)))
                lastDifficulty = difficulty;
        }

        if (initLastBattleArea)
            selectedDifficulty = lastDifficulty;

        var region = DataRegion.GetByEnumID(baseString + selectedDifficulty.ToString());
        ID = region == null ? (uint)0 : region.GetID();

        var battleArea = GameHelper.GetBattleAreaByRegionID(ID).ToList();
        // Sorts by ascending ID; subtracting the uint IDs and casting to int gives the right sign
        // as long as the IDs differ by less than int range.
        battleArea.Sort((l, r) => (int)(l.Value.GetID() - r.Value.GetID()));

        // Lists are created once and cleared on later calls, so stale areas from the previous
        // region or difficulty never remain.
        for (int i = 0, imax = areaList.Length; i < imax; ++i)
        {
            if (areaList[i] == null)
                areaList[i] = new List<DataBattleArea>();
            else
                areaList[i].Clear();
        }

        foreach (var kv in battleArea)
        {
            areaList[(int)kv.Value.GetTYPE()].Add(kv.Value);
        }

        // Walks battle waves in ascending ID; each opened one (ID at or below the opened ID and
        // OPEN_FLAG set) overwrites lastDistrict, so with opened districts 1, 1, 2 it ends as 1. A
        // failed parse makes TryParse set it to 0.
        lastDistrict = -1;
        var openedBattleAreaID = GameHelper.GetOpenedBattleAreaID();
        for (var i = 0; i < areaList[(int)EBattleAreaType.BattleWave].Count; i++)
        {
            var id = areaList[(int)EBattleAreaType.BattleWave][i].GetID();
            var battleAreaData = DataBattleArea.GetByID(id);

            if (id <= openedBattleAreaID && battleAreaData != null && battleAreaData.GetOPEN_FLAG())
            {
                var enumIDs = DataBattleArea.GetEnumIDByID(id).Split('_');
                if (int.TryParse(enumIDs[2], out lastDistrict))
                {
                    lastDistrict--;
                }
            }
        }

        if (initLastBattleArea)
            selectedDistrict = lastDistrict;

        // Activates the region's state child and returns it; every lookup below searches within
        // that object.
        goRegion = regionState.SetActive(baseString);
        dragPanel = GetControlComponent<UIDraggablePanel>("QuarterList", goRegion);
        dragPanel.Init();

        recenter = GetControlComponent<UICenterOnChild>("listQuarter", goRegion);
        recenter.onFinished = OnFinishRecenter;

        triggerDistrict = GetControlComponent<XSUIState>("Trigger", goRegion);

        cursor = GetControlGameObject("CharacterSlot", goRegion);

        // These run only after the lookups above, since RefreshDistrict reads recenter and
        // RefreshBattleArea reads goRegion, cursor and triggerDistrict.
        RefreshDistrict();
        RefreshBattleArea();

        RefreshItemArea();
        RefreshRaidArea();
    }

    /// <summary>
    /// Difficulties that are not explorable show "Locked" and have their BoxCollider disabled so
    /// they cannot be clicked.
    /// </summary>
    private void RefreshDifficulty()
    {
        for (var difficulty = LevelOfDifficulty._EASY; difficulty <= LevelOfDifficulty._HARD; ++difficulty)
        {
            var enumID = Id2Region(ID) + difficulty.ToString();
            var isOpened = GameHelper.isExplorableRegion(DataRegion.GetIDByEnumID(enumID));

            // optionCanBeNone is turned on briefly so the previously checked box may be unchecked,
            // then turned off to restore one-of-many behaviour.
            difficultyCheckbox[(int)difficulty].optionCanBeNone = true;
            difficultyCheckbox[(int)difficulty].isChecked = selectedDifficulty == difficulty;
            difficultyCheckbox[(int)difficulty].optionCanBeNone = false;

            var state = difficultyCheckbox[(int)difficulty].GetComponentInChildren<XSUIState>();
            state.SetActive(isOpened ? "Normal" : "Locked");

            var btn = difficultyCheckbox[(int)difficulty].GetComponent<BoxCollider>();
            btn.enabled = isOpened;
        }
    }

    /// <summary>
    /// Each child of the recenter list is named by a number compared directly with the zero-based
    /// lastDistrict; names that fail to parse show as locked.
    /// </summary>
    private void RefreshDistrict()
    {
        for (int i = 0; i < recenter.transform.childCount; i++)
        {
            var districtItem = recenter.transform.GetChild(i);
            var state = GetControlComponent<XSUIState>("State", districtItem.gameObject);
            var district = 0;
            if (int.TryParse(districtItem.name, out district) && district <= lastDistrict)
            {
                state.SetActive("UnLock");
            }
            else
            {
                state.SetActive("Locked");
            }
        }
    }

    /// <summary>
    /// After the delay, plays the clear effect on the just-cleared area, waits one second, shows
    /// its Clear mark, then activates the next area with a spawn effect and moves the cursor there;
    /// it finishes by resetting AreaClearSequence.
    /// </summary>
    IEnumerator ShowClearSequence(float delay)
    {
        BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();

        yield return new WaitForSeconds(delay);

        if (goClearSequencePrevious != null)
        {
            var clearEffect = ResourceHelper.Load("Prefab/Effect/UI/Eff_ClearArea") as GameObject;
            var effect = PathologicalGames.PoolManager.Pools["GUI"].Spawn(clearEffect.transform, Vector3.zero, Quaternion.identity);
            effect.transform.localScale = Vector3.one;
            effect.transform.position = goClearSequencePrevious.transform.position;

            var tw = effect.GetComponent<TweenPosition>();
            if (tw != null)
            {
                // The spawned tween starts where the effect was placed and moves by the prefab's
                // own "to" offset: from (10,0) with a prefab "to" of (0,50) ends at (10,50).
                tw.from = effect.transform.localPosition;
                var temp = clearEffect.GetComponent<TweenPosition>();
                if (temp != null)
                {
                    tw.to = temp.to + tw.from;
                }
            }

            yield return new WaitForSeconds(1.0f);
            // The Clear child two levels above the state object belongs to the area item whose
            // Clear mark RefreshBattleArea kept hidden for the current ID.
            GetControlGameObject("Clear", goClearSequencePrevious.transform.parent.parent.gameObject).SetActive(true);
        }

        if (goClearSequenceNext != null)
        {
            var state = GetControlComponent<XSUIState>("BtnState", goClearSequenceNext.transform.parent.gameObject);
            var go = state.SetActive("Active");

            var spawnEffect = ResourceHelper.Load("Prefab/Effect/UI/Eff_SpawnArea") as GameObject;
            var effect = PathologicalGames.PoolManager.Pools["GUI"].Spawn(spawnEffect.transform, Vector3.zero, Quaternion.identity);
            effect.transform.localScale = Vector3.one;
            effect.transform.position = goClearSequenceNext.transform.position;

            // The cursor takes the position of the state's parent, the next area item.
            cursor.transform.localPosition = state.transform.parent.localPosition;
            cursor.SetActive(true);
        }

        AreaClearSequence.Reset();

        yield return null;
    }

    /// <summary>
    /// Pairs scene items and battle-wave data by index, both in ascending order. Each area becomes
    /// "DeActive" when its district is locked, "Disable" when not yet opened (with an optional
    /// notice), or otherwise "Active" or "Disable". Along the way it also fills the clear-sequence
    /// objects and places the cursor.
    /// </summary>
    private void RefreshBattleArea()
    {
        goClearSequencePrevious = null;
        goClearSequenceNext = null;

        var areaData = areaList[(int)EBattleAreaType.BattleWave];
        var battleInfo = GameDataManager.Instance.GetBattleInfo();
        var battleAreaList = GetAreaObject("BattleArea", goRegion);
        for (var i = 0; i < battleAreaList.Count; i++)
        {
            if (i < areaData.Count)
            {
                var id = areaData[i].GetID();
                battleAreaList[i].enumID = DataBattleArea.GetEnumIDByID(id);
                var isCleared = GameHelper.isClearedBattleArea(id);

                var clear = GetControlGameObject("Clear", battleAreaList[i].gameObject);
                if (clear != null)
                {
                    // The just-cleared area keeps its Clear mark hidden so ShowClearSequence can
                    // reveal it after the effect.
                    clear.SetActive(isCleared && id != AreaClearSequence.currentID);
                }

                var state = GetControlComponent<XSUIState>("BtnState", battleAreaList[i].gameObject);
                var notice = GetControlGameObject("MapNotice", battleAreaList[i].gameObject);
                if (notice != null)
                {
                    notice.SetActive(false);
                }

                var enumIDs = battleAreaList[i].enumID.Split('_');
                var district = 0;
                // Converted to zero-based; a failed parse leaves 0.
                if (int.TryParse(enumIDs[2], out district))
                {
                    --district;
                }

                var labelName = GetControlComponent<UILabel>("labelName", state.gameObject);
                if (labelName != null)
                {
                    // Shown as district number, a dash and i % 4 + 1, so i = 5 in district 2 reads
                    // "2-2 " followed by the name.
                    labelName.text = (district + 1).ToString() + "-" + (i%4 + 1).ToString() + " " + areaData[i].GetNAME();
                }

                var openedBattleAreaID = GameHelper.GetOpenedBattleAreaID();
                // Checks run in order: locked district first, then not-yet-opened area, then
                // playable.
                if (district > lastDistrict)
                {
                    state.SetActive("DeActive");
                }
                else if (openedBattleAreaID < id)
                {
                    state.SetActive("Disable");

                    var boss = GameHelper.GetBossDungeonByBattleAreaID(id);
                    var contents = GameHelper.GetOpenContentsByBattleAreaID(battleAreaList[i].enumID);
                    // A notice is only shown for areas with a boss dungeon or unlockable contents;
                    // EContentsByLastDungeon.Max means no contents.
                    if (boss != null || contents != EContentsByLastDungeon.Max)
                    {
                        // The prefab is instantiated only once and named "MapNotice"; later
                        // refreshes find it by that name and skip the setup below, only re-showing
                        // it after it was hidden earlier in the pass.
                        if (notice == null)
                        {
                            var go = ResourceHelper.Load("Prefab/UI/MapNotice") as GameObject;
                            if (go != null)
                            {
                                go.transform.localPosition = Vector3.zero;
                                go.transform.localRotation = Quaternion.identity;
                                go.transform.localScale = Vector3.one;

                                battleAreaList[i].gameObject.SetActive(true);
                                notice = NGUITools.AddChild(battleAreaList[i].gameObject, go);
                                notice.name = "MapNotice";
                            }

                            var bossState = GetControlComponent<XSUIState>("Boss", notice);
                            bossState.gameObject.SetActive(boss != null);
                            if (boss != null)
                            {
                                var skyboxPrefab = bossState.SetActive(boss.GetSKYBOX_PREFAB_NAME());
                                var noticeButtons = skyboxPrefab.GetComponents<UIButtonMessage>();
                                foreach (var noticeButton in noticeButtons)
                                {
                                    // Routes the boss button messages to this screen.
                                    noticeButton.target = this.gameObject;
                                }

                                var effect = GetControlGameObject("Option", skyboxPrefab);
                                if (effect != null)
                                {
                                    // The boss Option effect is only shown on Easy.
                                    effect.SetActive(selectedDifficulty == LevelOfDifficulty._EASY);
                                }
                            }

                            var alarmState = GetControlComponent<XSUIState>("Alarm", notice);
                            alarmState.gameObject.SetActive(contents != EContentsByLastDungeon.Max);
                            if (contents != EContentsByLastDungeon.Max)
                            {
                                alarmState.SetActive(contents.ToString());
                            }
                        }

                        notice.SetActive(true);
                    }
                }
                else
                {
                    // Only areas of the viewed district are Active, except the next area of a
                    // pending clear sequence, which ShowClearSequence activates later.
                    var go = state.SetActive((district == selectedDistrict && id != AreaClearSequence.nextID) ? "Active" : "Disable");

                    if (AreaClearSequence.isShow)
                    {
                        if (AreaClearSequence.currentID == id)
                        {
                            goClearSequencePrevious = go;
                            cursor.transform.localPosition = battleAreaList[i].transform.localPosition;
                        }

                        if (AreaClearSequence.nextID == id)
                        {
                            goClearSequenceNext = go;
                        }
                        // The cursor stays hidden until the just-cleared area has been found in
                        // this loop.
                        cursor.SetActive(goClearSequencePrevious != null);
                    }
                    else
                    {
                        // Each playable area moves the cursor, so it ends on the last one in list
                        // order and is hidden if that area is already cleared.
                        cursor.transform.localPosition = battleAreaList[i].transform.localPosition;
                        cursor.SetActive(!isCleared);
                    }
                }
            }
            else
            {
                // Scene items beyond the data count are hidden.
                Debug.LogError(" secne's battleArea count more than data's BattleArea count");
                battleAreaList[i].gameObject.SetActive(false);
            }
        } //battleArea for end

        var areaLabel = GetControlComponent<UILabel>("AreaLabel", this.gameObject);
        if (areaLabel != null)
        {
            // Key is "TITLE_", the region enum ID, "_" and the two-digit 1-based district, so
            // index 0 gives "01".
            areaLabel.text = DatabaseHelper.OnLocalization("TITLE_" + DataRegion.GetEnumIDByID(ID) + "_" + (selectedDistrict + 1).ToString("00"));
        }

        var previous = GetControlGameObject("btnPrevious");
        // Buttons appear only where a neighbouring district exists in the range 0 to 4.
        previous.SetActive(selectedDistrict > 0);
        var next = GetControlGameObject("btnNext");
        next.SetActive(selectedDistrict < 4);

        var tip = GetControlGameObject("btnTipBoard", this.gameObject);
        if (tip != null)
        {
            // The tip board is only offered for unlocked districts.
            tip.SetActive(selectedDistrict <= lastDistrict);
        }
    }

    /// <summary>
    /// Marks each item area Active or DeActive by whether its trigger has opened it; scene items
    /// without data are shown DeActive rather than hidden.
    /// </summary>
    private void RefreshItemArea()
    {
        var areaData = areaList[(int)EBattleAreaType.ItemDungeon];
        var itemAreaList = GetAreaObject("ItemArea", goRegion);
        for (var i = 0; i < itemAreaList.Count; i++)
        {
            var state = GetControlComponent<XSUIState>("BtnState", itemAreaList[i].gameObject);
            if (i < areaData.Count)
            {
                var id = areaData[i].GetID();
                itemAreaList[i].enumID = DataBattleArea.GetEnumIDByID(id);

                var go = state.SetActive(!GameHelper.isOpenedBattleAreaByTrigger(id) ? "DeActive" : "Active");
                var labelName = GetControlComponent<UILabel>("labelName", go);
                if (labelName != null)
                {
                    labelName.text = areaData[i].GetNAME();
                }
            }
            else
            {
                state.SetActive("DeActive");
            }
        }
    }

    /// <summary>
    /// Same as RefreshItemArea for single raids, but scene items without data are left untouched.
    /// </summary>
    private void RefreshRaidArea()
    {
        var areaData = areaList[(int)EBattleAreaType.SingleRaid];
        var raidAreaList = GetAreaObject("RaidArea", goRegion);
        for (var i = 0; i < raidAreaList.Count; i++)
        {
            if (i < areaData.Count)
            {
                var id = areaData[i].GetID();
                raidAreaList[i].enumID = DataBattleArea.GetEnumIDByID(id);

                var state = GetControlComponent<XSUIState>("BtnState", raidAreaList[i].gameObject);
                var go = state.SetActive(!GameHelper.isOpenedBattleAreaByTrigger(id) ? "DeActive" : "Active");
                var labelName = GetControlComponent<UILabel>("labelName", go);
                if (labelName != null)
                {
                    labelName.text = areaData[i].GetNAME();
                }
            }
        }
    }

    /// <summary>
    /// Shows the quest for the latest opened battle area: the first Quest-category completion whose
    /// CONDITION equals the last dungeon's ID as text. It is only searched when that dungeon's
    /// battle area has OPEN_FLAG set, and all panel updates are skipped when no last dungeon
    /// exists.
    /// </summary>
    private void RefreshQuest()
    {
        var battleAreaID = GameHelper.GetOpenedBattleAreaID();
        var dungeon = GameHelper.GetLastDungeonByBattleAreaID(battleAreaID);
        if (dungeon != null)
        {
            DataCompletion completion = null;      
            var battleArea = dungeon.GetBATTLEAREA_ID();
            if (battleArea != null && battleArea.GetOPEN_FLAG())
            {
                var completionDict = DataCompletion.GetDicDataCompletion();
                foreach (var item in completionDict)
                {
                    if (item.Value.GetCATEGORY() != (uint)ECompletionCategory.Quest )
                    {
                        continue;
                    }

                    if (item.Value.GetCONDITION() == dungeon.GetID().ToString())
                    {
                        completion = item.Value;
                        break;
                    }
                }
            }

            var go = GetControlGameObject("Info", goQuest);
            if (go != null)
            {
                var labelTitle = GetControlComponent<UILabel>("labelTitle", go);
                if (labelTitle != null)
                {
                    labelTitle.text = completion == null ? "-" : completion.GetNAME();
                }

                var labelDesc = GetControlComponent<UILabel>("labelDesc", go);
                if (labelDesc != null)
                {
                    labelDesc.text = completion == null ? Localization.instance.Get("MSG_NOTEXIST_BATTLEAREA_COMPLETION") : completion.GetDESC();
                }
            }

            var slider = GetControlGameObject("Slider", goQuest);
            if (slider != null)
            {
                // The fifth and sixth underscore-separated fields of the last dungeon's enum ID
                // give the progress count and total, so fields "3" and "10" show "2 / 10" and a
                // bar of 0.2.
                var temp = DataDungeon.GetEnumIDByID((uint)Root.Instance.UserInfo.LastDungeonID);
                var tempString = temp.Split('_');
                var dungeonMaxCount = int.Parse(tempString[5]);
                var dungeonLastCount = int.Parse(tempString[4]);

                var labelSliderValue = GetControlComponent<UILabel>("labelSliderValue", slider);
                if (labelSliderValue != null)
                {
                    labelSliderValue.text = (dungeonLastCount - 1).ToString() + " / " + dungeonMaxCount.ToString();
                }

                var bar = GetControlComponent<UISlider>("Bar", slider);
                // The positive check on dungeonMaxCount avoids a division by zero.
                if (dungeonMaxCount > 0 && bar != null)
                {
                    bar.sliderValue = (float)(dungeonLastCount - 1) / (float)(dungeonMaxCount);
                }
            }
			
			var listReward = GetControlComponent<XSUIList>("listReward", goQuest);
			if (listReward != null)
			{
                if (completion != null)
                {
                    // Without a matching completion the reward list is cleared instead.
                    GameHelper.RefreshRewardList(listReward, (EGoodsType)completion.GetREWARD_TYPE(), completion.GetREWARD_VALUE(), this.gameObject);
                }
                else
                {
                    listReward.ClearItems();
                }
			}
		}
    }

    void OnClickPrevious(GameObject go)
    {
        // Direction 1 scrolls back one district; isDragging blocks further clicks until
        // OnFinishRecenter clears it.
        if (isDragging || selectedDistrict <= 0) return;

        isDragging = true;
        StartCoroutine(UIManagerHelper.ScrollDragPanel(dragPanel.gameObject, 1, 0, 0.5f, null));
    }

    void OnClickNext(GameObject go)
    {
        // Direction -1 scrolls forward one district, stopping at index 4.
        if (isDragging || selectedDistrict >= 4) return;

        isDragging = true;
        StartCoroutine(UIManagerHelper.ScrollDragPanel(dragPanel.gameObject, -1, 0, 0.5f, null));
    }

    void OnClickBack(GameObject go)
    {
       gameObject.SetActive(false);
    }

    void OnClickBattleAreaListItem(GameObject go)
    {
        // Clicks come from a button two levels below the area item that carries the enum ID.
        var xsui = go.transform.parent.parent.GetComponent<XSUIEnumIDItem>();
        var data = DataBattleArea.GetByEnumID(xsui.enumID);
        if (data == null)
        {
            Debug.LogError("Not Exist BattleArea " + xsui.enumID);
            return;
        }

        var type = (EBattleAreaType)data.GetTYPE();
        switch (type)
        {
            case EBattleAreaType.BattleWave:
                var uiSelectDungeonNew = UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>();
                if (xsui != null && uiSelectDungeonNew.SetDungeon(data.GetID(), 0, true))
                {
                    uiSelectDungeonNew.gameObject.SetActive(true);
                }
                break;

            case EBattleAreaType.ItemDungeon:
                {
                    // An item area needs at least one dungeon before the dungeon window opens.
                    var dungeons = GameHelper.GetDungeonByBattleAreaID(data.GetID());
                    if (dungeons.Count <= 0)
                    {
                        Debug.LogError("Not Exist ItemDungeon" + data.GetID());
                        return;
                    }
                }

                var uiSelectDungeonNewItem = UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>();
                if (uiSelectDungeonNewItem.SetDungeon(data.GetID(), 0, true))
                {
                    uiSelectDungeonNewItem.gameObject.SetActive(true);
                }
                break;

            case EBattleAreaType.SingleRaid:
            case EBattleAreaType.MultiRaid:
                {
                    var dungeons = GameHelper.GetDungeonByBattleAreaID(data.GetID());
                    if (dungeons.Count <= 0)
                    {
                        Debug.LogError("Not Exist RaidDungeon" + data.GetID());
                        return;
                    }
                    // Raids open with the first dungeon in the dictionary's value order.
                    UIRaid.DungeonID = (int)dungeons.Values.ToList()[0].GetID();
                    var uiRaid = UIWindowManager.Instance.GetUIWindowComponent<UIRaid>();
                    uiRaid.gameObject.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// ID still holds the current region, so SetBattleArea keeps its base string and swaps in the
    /// new difficulty while keeping the district.
    /// </summary>
    private void OnClickEasy(GameObject go)
    {
        if (selectedDifficulty == LevelOfDifficulty._EASY) return;

        selectedDifficulty = LevelOfDifficulty._EASY;
        SetBattleArea(ID, false);
    }

    private void OnClickNormal(GameObject go)
    {
        if (selectedDifficulty == LevelOfDifficulty._NORMAL) return;

        selectedDifficulty = LevelOfDifficulty._NORMAL;
        SetBattleArea(ID, false);
    }

    private void OnClickHard(GameObject go)
    {
        if (selectedDifficulty == LevelOfDifficulty._HARD) return;

        selectedDifficulty = LevelOfDifficulty._HARD;
        SetBattleArea(ID, false);
    }

	private void OnEnterDungeon(GameObject go)
	{
		// Stores the clicked list item and opens the special dungeon window for its enum ID.
		this.dungeonListItem = go.GetComponent<UIDungeonListItem> ();
        SelectSpecialDungeon (dungeonListItem.enumID);
    }

    private void SelectSpecialDungeon(string enumID)
    {
        var window = UIWindowManager.Instance.GetUIWindowComponent<UISelectSpecialDungeon>();
        // The window is shown only when SetDungeon accepts the dungeon.
        if (window.SetDungeon(DataDungeon.GetByEnumID(enumID).GetID()))
        {
            window.gameObject.SetActive(true);
        }
    }
}
