/*
 * Builds an equipment catalogue and a detail pane for one selected item. Awake groups every
 * equipment entry with a nonzero scenario value by type and by base item. For types 1 to 3 it
 * keeps the highest-grade entry of each group and gives the type a header line plus enough item
 * lines to hold its entries. OnEnable hands the summed slot count and OnRefreshItem to the
 * scrolling panel, which calls back with each line to fill. Start and the item, grade and enchant
 * click handlers call Setup, which redraws the detail pane and upgrade materials for the shared
 * target item.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBookDetailItem : MonoBehaviour
{
    public XSUIDraggablePanelInventory panelList;
    public UIGrid panelGrid;
    public UIGrid materialGrid;

    public UIItemDetailInfo detailItem;
    public UIItemFrame[] upgradeMaterial;
    public UILabel labelEnchant;
    public UILabel labelGrade;

    /// <summary>
    /// One entry per equipment type value 0 to 4, indexed by the type cast to int. Awake fills the
    /// groups of all five types but gives a list and line range only to types 1 to 3.
    /// </summary>
    UICharacterBook.EquipItemCategory[] itemCategory = new UICharacterBook.EquipItemCategory[5];

    /// <summary>
    /// Types 0 and 4 keep an itemCount of 0, so the sum is the header and item slots of types 1 to
    /// 3 only.
    /// </summary>
    int itemCategoryTotalCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i <= 4; ++i)
            {
                count += itemCategory[i].itemCount;
            }
            return count;
        }
    }

    /// <summary>
    /// The item shown in the detail pane; it stays null until targetID is first set.
    /// </summary>
    EquipItem target;
    public uint targetID
    {
        get
        {
            return target == null ? 0 : target.id;
        }
        // Each assignment builds a fresh EquipItem from the id alone, so any enchant set on the
        // previous target is not carried over. OnClickGrade reads the enchant count before
        // assigning.
        set
        {
            target = new EquipItem(0, value);
        }
    }

    /// <summary>
    /// Setup names material slots with their ids, so a name that fails to parse sends nothing. The
    /// broadcast passes an empty finish callback and is allowed to have no listener.
    /// </summary>
    void OnClickMaterial(GameObject go)
    {
        uint id;
        if (uint.TryParse(go.name, out id))
        {
            Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.Broadcast("OnShowAllCraft", id, () => { }, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }
    /// <summary>
    /// OnRefreshItem names list slots with their equipment id, so a parsed name selects that item
    /// and redraws the pane.
    /// </summary>
    void OnClickItem(GameObject go)
    {
        uint id;
        if (uint.TryParse(go.name, out id))
        {
            targetID = id;
            Setup(target);
        }
    }
    void OnClickGrade(GameObject go)
    {
        if (target.id != 0)
        {
            // The step is up when the clicked object's name contains "Up" and down otherwise, and
            // the search stays inside the target's base-item group. Lowering from grade 0 wraps
            // the unsigned sum to its maximum, which matches no item, so the click does nothing.
            uint targetGrade = target.data.GetGRADE() + (uint)(go.name.Contains("Up") ? 1 : -1);
            var items = itemCategory[(int)target.data.GetTYPE()].dic[GetRootEquipmentId(target.id)];
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i].GetGRADE() == targetGrade)
                {
                    // Saved before targetID replaces the item, then clamped to the new item's
                    // maximum. For example, an enchant of 12 on a level that allows 10 becomes the
                    // experience for 10.
                    int enchant = target.EnchantCount;
                    targetID = items[i].GetID();
                    int maxEnchantCount = EquipItem.s_maxEnchantCount(target.GetLEVEL());
                    target.EnchantExp = (enchant <= maxEnchantCount ? EquipItem.s_exp(target.GetLEVEL(), enchant) : EquipItem.s_exp(target.GetLEVEL(), maxEnchantCount));
                    //target.EnchantExp 최대 강화레벨을 넘어서지 않도록 
                    labelGrade.text = GameHelper.GetEquipGradeToString((EEquipItemGrade)target.data.GetGRADE());
                    labelEnchant.text = "+" + target.EnchantCount.ToString();
                    Setup(target);
                    break;
                }
            }
        }
    }
    void OnClickEnchant(GameObject go)
    {
        if (target.id != 0)
        {
            // Steps of one that would go below 0 or above the level's maximum are ignored.
            int enchant = target.EnchantCount + (go.name.Contains("Up") ? 1 : -1);
            if (enchant >= 0 && enchant <= EquipItem.s_maxEnchantCount(target.GetLEVEL()))
            {
                target.EnchantExp = EquipItem.s_exp(target.GetLEVEL(), enchant);
                labelEnchant.text = "+" + target.EnchantCount.ToString();
                Setup(target);
            }
        }
    }

    /// <summary>
    /// Fills the labels and the detail frame from info, then looks for an equipment entry whose
    /// upgrade result is info. That entry takes slot 0 with count 0, and its material group fills
    /// the following slots. If no entry upgrades into info, every material slot is hidden.
    /// </summary>
    void Setup(EquipItem info)
    {
        labelGrade.text = GameHelper.GetEquipGradeToString((EEquipItemGrade)info.data.GetGRADE());
        labelEnchant.text = "+" + info.EnchantCount.ToString();

        info.SetUI(detailItem);

        int materialCount = 0;
        foreach (var t in DataEquipment.GetDicDataEquipment())
        {
            DataEquipment upgradeItem = t.Value.GetUPGRADE_ITEM_ID();
            if (upgradeItem != null && upgradeItem.GetID() == info.id)
            {
                upgradeMaterial[materialCount].Setup(t.Value, 0);
                upgradeMaterial[materialCount].gameObject.SetActive(true);
                // Slots are named with ids so OnClickMaterial can parse them back.
                upgradeMaterial[materialCount].gameObject.name = t.Value.GetID().ToString();
                materialCount++;
                var materialGroup = t.Value.GetUPGRADE_MATERIAL_GROUP();
                if (materialGroup != null)
                {
                    for (int j = 0; j < materialGroup.GetMATERIAL_IDCount(); ++j)
                    {
                        // The text before the first underscore picks the table: "E" reads
                        // equipment, "M" reads materials. The slot index advances for every group
                        // entry either way.
                        string[] id = materialGroup.GetMATERIAL_ID(j).Split('_');
                        if (id[0] == "E")
                        {
                            DataEquipment e = DataEquipment.GetByEnumID(materialGroup.GetMATERIAL_ID(j));
                            upgradeMaterial[materialCount].Setup(e, materialGroup.GetMATERIAL_COUNT(j));
                            upgradeMaterial[materialCount].gameObject.SetActive(true);
                            upgradeMaterial[materialCount].gameObject.name = e.GetID().ToString();
                        }
                        else if (id[0] == "M")
                        {
                            DataMaterial m = DataMaterial.GetByEnumID(materialGroup.GetMATERIAL_ID(j));
                            upgradeMaterial[materialCount].Setup(m, materialGroup.GetMATERIAL_COUNT(j));
                            upgradeMaterial[materialCount].gameObject.SetActive(true);
                            upgradeMaterial[materialCount].gameObject.name = m.GetID().ToString();
                        }
                        materialCount++;
                    }
                }
                // Only the first entry that upgrades into info is used.
                break;
            }
        }
        // Hides slots left over from an earlier call that showed more materials; repositionNow
        // makes the grid lay out the visible slots again.
        for (int i = materialCount; i < upgradeMaterial.Length; ++i)
        {
            upgradeMaterial[i].gameObject.SetActive(false);
        }
        materialGrid.repositionNow = true;
    }

    /// <summary>
    /// Called by the panel for each line it displays, trying types 1 to 3 in order. A line past a
    /// type's last line index is cleared and passed to the next type. A line at or before the
    /// type's first index becomes its header, and any other line is filled with items. The loop
    /// ends at the first type that keeps the line, and a line beyond every type stays cleared.
    /// </summary>
    void OnRefreshItem(XSUIDraggablePanelInventory.Line line)
    {
        for (int i = 0; i <= 4; ++i)
        {
            if (i == 0 || i == 4)
            {
                continue;
            }
            if (line.idx > itemCategory[i].lastLineIdx)
            {
                // Next Category
                for (int k = 0; k < line.go.Length; k++)
                {
                    var item = line.go[k].GetComponentsInChildren<UIBookItem>(true);
                    if (item.Length > 0)
                    {
                        item[0].frameCharacter.ResetScale();
                        item[0].frameEquipment.ResetScale();
                    }
                    line.go[k].SetActive(false);
                }
                continue;
            }
            if (line.idx <= itemCategory[i].firstLineIdx)
            {
                // Head
                for (int k = 0; k < line.go.Length; k++)
                {
                    // Only the first slot of a header line shows the title; the others are reset
                    // and hidden.
                    if (k > 0)
                    {
                        var item = line.go[k].GetComponentsInChildren<UIBookItem>(true);
                        if (item.Length > 0)
                        {
                            item[0].frameCharacter.ResetScale();
                            item[0].frameEquipment.ResetScale();
                        }
                        line.go[k].SetActive(false);
                        continue;
                    }
                    line.go[k].SetActive(true);
                    UIBookItem frame = line.go[k].GetComponent<UIBookItem>();
                    frame.frameCharacter.gameObject.SetActive(false);
                    frame.frameCharacter.ResetScale();
                    frame.frameEquipment.gameObject.SetActive(false);
                    frame.frameEquipment.ResetScale();
                    frame.goTitle.SetActive(true);
                    Vector3 pos = frame.goTitle.transform.localPosition;
                    pos.y = 0;
                    frame.goTitle.transform.localPosition = pos;
                    // Shows the type name and the user's collected count out of the number of base
                    // items listed for the type.
                    frame.labelTitle.text = UIItemFrame.GetTitle((EEquipItemType)i) + "  " + Root.Instance.UserInfo.CollectedCount((EEquipItemType)i) + "/" + itemCategory[i].list.Count;
                    frame.imgRole.gameObject.SetActive(false);
                    frame.labelDesc.gameObject.SetActive(false);
                }
            }
            else
            {
                // List
                for (int k = 0; k < line.go.Length; k++)
                {
                    int n = (line.idx - itemCategory[i].firstLineIdx - 1) * line.go.Length + k;
                    // The last line of a type can be partly filled; slots past the end of the list
                    // are hidden.
                    if (n < itemCategory[i].list.Count)
                    {
                        line.go[k].SetActive(true);
                        UIBookItem frame = line.go[k].GetComponent<UIBookItem>();
                        DataEquipment targetEquipment = itemCategory[i].list[n];
                        frame.frameEquipment.gameObject.SetActive(true);
                        frame.frameEquipment.gameObject.name = targetEquipment.GetID().ToString();
                        
                        frame.frameEquipment.Setup(targetEquipment, 0);                        
                        
                        UICheckbox checkbox = frame.frameEquipment.GetComponent<UICheckbox>();
                        if (checkbox != null)
                        {
                            // optionCanBeNone is raised while the state is set so the box can be
                            // cleared as well as checked, then lowered again. Only the current
                            // target's frame ends up checked.
                            checkbox.optionCanBeNone = true;
                            checkbox.isChecked = (target.id == targetEquipment.GetID());                            
                            checkbox.optionCanBeNone = false;
                        }
                        
                        
                        frame.frameCharacter.gameObject.SetActive(false);
                        frame.frameCharacter.ResetScale();
                        frame.goTitle.SetActive(false);

                        // A base item counts as collected when any grade in its group is in the
                        // user's book; otherwise its frame is drawn grey.
                        bool bIsInBook = false;
                        uint rootEquipmentId = GetRootEquipmentId(targetEquipment.GetID());
                        if (itemCategory[i].dic.ContainsKey(rootEquipmentId))
                        {
                            List<DataEquipment> items = itemCategory[i].dic[rootEquipmentId];
                            for (int j = 0; j < items.Count; ++j)
                            {
                                if (Root.Instance.UserInfo.isInBook(items[j].GetID()))
                                {
                                    bIsInBook = true;
                                    break;
                                }
                            }
                        }
						frame.frameEquipment.ResetColor(bIsInBook ? Color.white : Color.gray);
                    }
                    else
                    {
                        var item = line.go[k].GetComponentsInChildren<UIBookItem>(true);
                        if (item.Length > 0)
                        {
                            item[0].frameCharacter.ResetScale();
                            item[0].frameEquipment.ResetScale();
                        }
                        line.go[k].SetActive(false);
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// Runs when the window is restored; while a navigated dungeon id is set, the craft finish
    /// callback is replaced with an empty one.
    /// </summary>
    void OnRestoreWindow(UIWindowManager.saveUIWindow w)
    {
        if (UIMaterialNavigate.navigatedDungeonID != 0)
        {
            UIMaterialCraft.callbackFinishCraft = () => { };
        }
    }

    /// <summary>
    /// Unity runs Awake before OnEnable, so the categories and their slot counts are ready when the
    /// panel is built.
    /// </summary>
    void OnEnable()
    {
        panelList.BuildInventory(itemCategoryTotalCount, OnRefreshItem, gameObject, null, null);
    }

    void OnDisable()
    {
        System.GC.Collect();
    }

    /// <summary>
    /// Maps an equipment id to its base item's id. The first grade name, upper-cased, found in the
    /// item's enum id is replaced with "NORMAL", and the result is looked up again. Grades are
    /// tried from Normal up to value 5, so an enum id that contains no grade name maps to itself.
    /// </summary>
    public static uint GetRootEquipmentId(uint id)
    {
        string enumId = DataEquipment.GetEnumIDByID(id);
        for (EEquipItemGrade grade = EEquipItemGrade.Normal; (int)grade <= 5; ++grade)
        {
            string gradeName = grade.ToString().ToUpper();
            if (enumId.Contains(gradeName))
            {
                enumId = enumId.Replace(gradeName, "NORMAL");
                break;
            }
        }
        DataEquipment rootEquipment = DataEquipment.GetByEnumID(enumId);
        return rootEquipment.GetID();
    }

    void Awake()
    {
        for (int i = 0; i <= 4; ++i)
        {
            itemCategory[i] = new UICharacterBook.EquipItemCategory();
        }

        // Entries with type 5 or higher and entries whose scenario value is 0 are left out; the
        // rest are grouped under their base item id.
        foreach (var t in DataEquipment.GetDicDataEquipment())
        {
            int type = (int)t.Value.GetTYPE();
            if (type < itemCategory.Length)
            {
                if (t.Value.GetSCENARIO() == 0)
                {
                    continue;
                }
                uint rootEquipmentId = GetRootEquipmentId(t.Key);
                if (!itemCategory[type].dic.ContainsKey(rootEquipmentId))
                {
                    itemCategory[type].dic.Add(rootEquipmentId, new List<DataEquipment>());
                }
                itemCategory[type].dic[rootEquipmentId].Add(t.Value);
            }
        }

        int lineIdx = 0;
        for (int i = 0; i <= 4; ++i)
        {
            if (i == 0 || i == 4)
            {
                continue;
            }
            foreach (var pair in itemCategory[i].dic)
            {
                // Each group is sorted highest grade first, and only its first entry joins the
                // list, so the list holds one item per base item.
                pair.Value.Sort((l, r) => (int)(r.GetGRADE() - l.GetGRADE()));
                if (pair.Value.Count > 0)
                {
                    itemCategory[i].list.Add(pair.Value[0]);
                }
            }
            // Higher grade first, and higher level first within a grade.
            itemCategory[i].list.Sort((l, r) => r.GetGRADE() != l.GetGRADE() ? (int)(r.GetGRADE() - l.GetGRADE()) : r.GetLEVEL() - l.GetLEVEL());

            itemCategory[i].itemCount += panelGrid.maxPerLine;
            itemCategory[i].firstLineIdx = lineIdx;
            int lineCount = itemCategory[i].list.Count / panelGrid.maxPerLine;
            if (itemCategory[i].list.Count % panelGrid.maxPerLine > 0)
            {
                lineCount++;
            }
            itemCategory[i].itemCount += lineCount * panelGrid.maxPerLine;
            itemCategory[i].lastLineIdx = lineIdx + lineCount;
            lineIdx = itemCategory[i].lastLineIdx + 1;
        }

        // Defaults the selection to the first, highest-ranked item of type 1; if that type is
        // empty, target stays null.
        if (itemCategory[1].list.Count > 0)
        {
            targetID = itemCategory[1].list[0].GetID();
        }
    }

    /// <summary>
    /// Draws the detail pane for the target chosen in Awake or set since.
    /// </summary>
    void Start()
    {
        Setup(target);
    }

    void Update()
    {
    }
}
