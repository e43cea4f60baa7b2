/*
 * Draws one day of the attendance calendar: the day number, a reward picture chosen by reward
 * type, the reward name and a stamp marking the day as past, today or upcoming. UIAttendance
 * builds an AttendanceItemInfo for each day and calls RefreshRewardItem with the current
 * attendance count. The first switch fills the character or item frames, and for packages works
 * out a special state name. The second switch then picks which reward state is visible.
 */
using System;

using UnityEngine;

public class UIAttendanceItem : UIManager
{
    public XSUIState rewardState;
    public XSUIState stampState;
    public UILabel labelDay;
    public UILabel labelReward;

    void Start () {
	}
	
	void Update () {
	
	}

    #region private function
    public void RefreshRewardItem(AttendanceItemInfo info, int attendanceCount)
    {
        this.labelDay.text = info.day.ToString();
        // Stays empty unless the reward is a package whose first reward selects a character. In
        // that case it holds the name of the state the second switch shows.
        String packageIndex = string.Empty;

        switch (info.rewardType)
        {
            case EGoodsType.Character:
                {
                    DataActor dataActor;
                    // For characters the reward value is an ID, shown at level 1 in the low
                    // character frame.
                    DataActor.GetDicDataActor().TryGetValue(uint.Parse(info.rewardValue), out dataActor);
                    if (rewardState != null)
                    {
                        GameObject objCharacter = rewardState.SetActive("Character");
                        UICharacterFrameLow characterFrame = GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", objCharacter);
                        characterFrame.Setup(uint.Parse(info.rewardValue), 1, 0, 0, null, false);
                    }
                }
                break;
            case EGoodsType.CharacterGacha:
                break;
            case EGoodsType.Equipment:
                {
                    DataEquipment dataItem;
                    DataEquipment.GetDicDataEquipment().TryGetValue(uint.Parse(info.rewardValue), out dataItem);
                    if (rewardState != null)
                    {
                        GameObject objItem = rewardState.SetActive("Item");
                        UIItemFrame itemFrame = GetControlComponent<UIItemFrame>("ItemFrame", objItem);
                        itemFrame.Setup(dataItem, 0, UIItemFrame.EStateCurrent.Normal, false);
                    }
                }
                break;
            case EGoodsType.Material:
                {
                    // Material rewards store "id,count" in the value. The first part is looked up
                    // and the second is shown as the quantity, so "5,3" shows material 5 with a
                    // count of 3.
                    string[] values = info.rewardValue.Split(',');
                    DataMaterial material;
                    DataMaterial.GetDicDataMaterial().TryGetValue(uint.Parse(values[0]), out material);
                    if (rewardState != null)
                    {
                        GameObject objItem = rewardState.SetActive("Item");
                        UIItemFrame itemFrame = GetControlComponent<UIItemFrame>("ItemFrame", objItem);
                        itemFrame.Setup(material, int.Parse(values[1]), UIItemFrame.EStateCurrent.Normal, false);
                    }
                }
                break;
            case EGoodsType.EquipmentGacha:
            case EGoodsType.MaterialGacha:
            case EGoodsType.ItemGacha:
                break;
            case EGoodsType.Package:
                {
                    DataPackage dataItem;
                    DataPackage.GetDicDataPackage().TryGetValue(uint.Parse(info.rewardValue), out dataItem);
                    // Only the package's first reward type decides how the package is shown.
                    EGoodsType rewardType = (EGoodsType)dataItem.GetREWARD_TYPE(0);
                    if (rewardType == EGoodsType.SelectCharacter)
                    {
                        // The state name joins "SelectCharacter" with the package's first enum ID.
                        packageIndex = "SelectCharacter" + DataPackage.GetEnumIDByID(uint.Parse(info.rewardValue))[0];
                        Debug.LogError("name :" + packageIndex);
                    }
                    else
                    {
                        labelReward.text = Localization.instance.Get("UI_LABEL_ITEM") + "\n" + Localization.instance.Get("UI_LABEL_GACHA"); ;
                    }
                    break;
                }
        }

        // Set after the switch, so every reward type ends with the item name as its label.
        this.labelReward.text =info.name;
        
        if (stampState != null)
        {
            // With a count of 5, days 1 to 4 get PastDay, day 5 gets ToDay, and day 6 onward gets
            // NextDay.
            if (info.day < attendanceCount)
            {
                stampState.SetActive("PastDay");
            }
            else if (info.day == attendanceCount)
            {
                stampState.SetActive("ToDay");
            }
            else
            {
                stampState.SetActive("NextDay");
            }
        }

        if (rewardState != null)
        {
            // Gacha types share one state, equipment and material share Item, and every other type
            // uses a state named after its enum value.
            switch (info.rewardType)
            {
                case EGoodsType.EquipmentGacha:
                case EGoodsType.MaterialGacha:
                case EGoodsType.ItemGacha:
                    rewardState.SetActive("EquipmentGacha");
                    break;
                case EGoodsType.Equipment: 
                case EGoodsType.Material:
                    rewardState.SetActive("Item");
                    break;
                case EGoodsType.Package:
                    // A select-character package uses the state named in the first switch. Other
                    // packages fall back to the state named Package.
                    if (!string.IsNullOrEmpty(packageIndex))
                    {
                        rewardState.SetActive(packageIndex);
                    }
                    else
                    {
                        rewardState.SetActive(info.rewardType.ToString());
                    }
                    break;
                default:
                    rewardState.SetActive(info.rewardType.ToString());
                    break;
            }
        }
    }
    #endregion

    #region AttendanceItemInfo class
    /// <summary>
    /// Holds one calendar day: the day number starting at 1, the reward type, the raw reward value
    /// as text, and the localized name.
    /// </summary>
    public class AttendanceItemInfo
    {
        public AttendanceItemInfo(int _day, EGoodsType _type, string _value, string _name)
        {
            day = _day;
            rewardType = _type;
            rewardValue = _value;
            name = _name;
        }

        public int day { get; set; }
        public EGoodsType rewardType { get; set; }
        public string rewardValue { get; set; }
        public string name { get; set; }
    }
    #endregion
}
