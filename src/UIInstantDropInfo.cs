/*
 * Shows the rewards from a series of instant battles as a scrolling list. The list is rebuilt each
 * time the object is enabled, from listInstantDropInfoItem, listExtraInstantDropInfoItem and
 * gainExp, so these must be filled before it is activated. Each battle gets a row whose layout
 * depends on which kinds of reward it has. A final Total row sums gold and experience and lists
 * the extra materials. Both buttons only hide the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIInstantDropInfo : UIManager
{
    public XSUIList listDropItem;
    /// <summary>
    /// Total user experience for all battles; OnEnable gives each battle an equal integer share of
    /// it.
    /// </summary>
    public int gainExp = 0;

    /// <summary>
    /// One entry per battle, in display order; row i is labelled with the BATTLE text plus i + 1.
    /// </summary>
    public List<InstantDropInfoItem> listInstantDropInfoItem = new List<InstantDropInfoItem>();
    /// <summary>
    /// Extra rewards appear only in the Total row, and only their material items are used.
    /// </summary>
    public List<InstantDropInfoItem> listExtraInstantDropInfoItem = new List<InstantDropInfoItem>();

    public int userExp { get; set; }

    /// <summary>
    /// Rewards of one battle: gold, plus lists of materials, equipment and characters.
    /// </summary>
    public class InstantDropInfoItem
    {
        public int gold = 0;
        public List<MaterialItem> listMaterialItems = new List<MaterialItem>();
        public List<EquipItem> listEquipItems = new List<EquipItem>();
        public List<CharInfo> listCharInfos = new List<CharInfo>();
    }

    public override void Awake()
    {
        base.Awake();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {
        // Clearing first makes each enable rebuild the list instead of adding to it.
        listDropItem.ClearItems();

        int totalUserExp = 0;
        int totalGold = 0;

        //여러 게임 시나리오 조각 루프.
        for (int i = 0; i < listInstantDropInfoItem.Count; i++)
        {
            InstantDropInfoItem instantDropInfoItem = listInstantDropInfoItem[i];

            //개별 아이템 생성
            GameObject oItem = listDropItem.AddItem(i.ToString(), null);
            oItem.SetActive(true);

            XSUIState mState = GetControlGameObject("RewardCount", oItem).GetComponent<XSUIState>();


            GameObject oState = null;

            //보상내역이 하나도 없을경우..
            if (instantDropInfoItem.listCharInfos.Count + instantDropInfoItem.listMaterialItems.Count + instantDropInfoItem.listEquipItems.Count + instantDropInfoItem.gold <= 0)
            {
                // A row counts as empty when its character, material and equipment counts plus
                // gold add up to zero or less. Such a row sets no labels and adds nothing to the
                // totals, not even its share of experience.
                oState = mState.SetActive("RewardZero");
            }
            else
            {
                //캐릭터 재화 보상중 하나만 있을경우.
                if (instantDropInfoItem.listCharInfos.Count <= 0 || (instantDropInfoItem.listMaterialItems.Count + instantDropInfoItem.listEquipItems.Count) <= 0)
                {
                    // RewardOne covers rows that lack either characters or items, including
                    // gold-only rows. RewardTwo needs at least one character and at least one
                    // material or equipment item.
                    oState = mState.SetActive("RewardOne");
                }
                //캐릭터재화보상이 둘다 있는경우.
                else
                {
                    oState = mState.SetActive("RewardTwo");
                }

                // Both child lists are looked up and cleared whichever layout was chosen.
                XSUIList listCharacter = GetControlGameObject("listCharacter", oState).GetComponent<XSUIList>();
                XSUIList listItem = GetControlGameObject("listItem", oState).GetComponent<XSUIList>();

                listCharacter.ClearItems();
                listItem.ClearItems();

                foreach (CharInfo charinfo in instantDropInfoItem.listCharInfos)
                {
                    GameObject oCharacter = listCharacter.AddItem(charinfo.Name, null);
                    oCharacter.SetActive(true);
                    oCharacter.GetComponent<UICharacterFrameLow>().Setup(charinfo.ID, charinfo.Level, charinfo.LvEnchant, charinfo.ultimate, null, false);
                    oCharacter.SetActive(false);
                }

                foreach (MaterialItem materialitem in instantDropInfoItem.listMaterialItems)
                {
                    // Entries without data are logged and skipped, so a row can show fewer icons
                    // than its lists hold.
                    if (materialitem.data == null)
                    {
                        Debug.LogError("Not Exist MaterialItem : " + materialitem.id);
                        continue;
                    }

                    GameObject oMaterial = listItem.AddItem(materialitem.data.GetID().ToString(), null);
                    oMaterial.SetActive(true);
                    UIItemFrame frame = oMaterial.GetComponent<UIItemFrame>();
                    frame.Setup(materialitem.data, 0, UIItemFrame.EStateCurrent.Normal, false);
                    // Materials are set up with a count of 0 and then get their bundle count
                    // written into the label; equipment passes bundleCount to Setup directly.
                    frame.labelBundleCount.text = materialitem.bundleCount.ToString();
                    oMaterial.SetActive(false);
                }

                foreach (EquipItem equipItem in instantDropInfoItem.listEquipItems)
                {
                    if (equipItem.data == null)
                    {
                        Debug.LogError("Not Exist EquipItem : " + equipItem.id);
                        continue;
                    }

                    GameObject oEquipItem = listItem.AddItem(equipItem.data.GetID().ToString(), null);
                    oEquipItem.SetActive(true);
                    UIItemFrame frame = oEquipItem.GetComponent<UIItemFrame>();
                    frame.Setup(equipItem.data, equipItem.bundleCount, UIItemFrame.EStateCurrent.Normal, false);
                    oEquipItem.SetActive(false);
                }

                UILabel BattleName = GetLabel("BattleName", oState);
                BattleName.text = Localization.instance.Get("BATTLE") + (i + 1).ToString();

                UILabel Gold = GetLabel("Gold", oState);
                Gold.text = instantDropInfoItem.gold + "Gold";

                // Integer division: a gainExp of 100 over 3 battles gives 33 per row and a total
                // of 99, and a gainExp below the battle count gives 0 per row.
                int itemUserExp = gainExp / listInstantDropInfoItem.Count;

                UILabel UserExp = GetLabel("UserExp", oState);
                UserExp.text = itemUserExp + "Exp";

                totalGold += instantDropInfoItem.gold;
                totalUserExp += itemUserExp;

                listCharacter.OnReposition();
                listItem.OnReposition();
            }
        }

        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

        //마지막칸 추가.======
        GameObject oResult = listDropItem.AddItem("Total", null);
        oResult.SetActive(true);

        XSUIState state = GetControlGameObject("RewardCount", oResult).GetComponent<XSUIState>();
        GameObject oExt = state.SetActive("Result");

        XSUIList listExt = GetControlGameObject("listExt", oExt).GetComponent<XSUIList>();
        listExt.ClearItems();

        // Extra rewards appear only in the Total row. As in the per-battle rows, a null data
        // entry is logged and skipped here.
        for (int gi = 0; gi < listExtraInstantDropInfoItem.Count; gi++)
        {
            InstantDropInfoItem instantDropInfoItem = listExtraInstantDropInfoItem[gi];

            // Unlike the per-battle icons, these material icons are left active.
            foreach (MaterialItem materialItem in instantDropInfoItem.listMaterialItems)
            {
                if (materialItem.data == null)
                {
                    Debug.LogError("Not Exist MaterialItem : " + materialItem.id);
                    continue;
                }

                GameObject oMaterial = listExt.AddItem(materialItem.data.GetID().ToString(), null);
                oMaterial.SetActive(true);
                UIItemFrame frame = oMaterial.GetComponent<UIItemFrame>();
                frame.Setup(materialItem.data, 0, UIItemFrame.EStateCurrent.Normal, false);
                frame.labelBundleCount.text = materialItem.bundleCount.ToString();
            }
        }

        listExt.OnReposition();

        UILabel userExp = GetLabel("TotalGetUserExp", oExt);
        UILabel gold = GetLabel("TotalGetGold", oExt);
        // The totals include only the non-empty rows.
        gold.text = totalGold.ToString() + "Gold";
        userExp.text = totalUserExp.ToString() + "Exp";

        // The drag panel sits on the list's parent, and its position is reset before the list is
        // repositioned.
        Transform t = listDropItem.transform.parent;
        t.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
        listDropItem.OnReposition();
    }

    /// <summary>
    /// Closing does not clear the reward lists; the next OnEnable rebuilds the rows from whatever
    /// they hold then.
    /// </summary>
    void OnClickBack(GameObject go)
    {
        base.gameObject.SetActive(false);
    }

    void OnClickConfirm(GameObject go)
    {
        base.gameObject.SetActive(false);
    }
}
