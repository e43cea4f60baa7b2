/*
 * Shows the monthly attendance reward calendar and, on confirm, announces the reward for today's
 * attendance count once. The reward table row for the current server month is read into a list of
 * day items, which the draggable panel shows through RefreshAttendanceList. Confirm builds the
 * reward text from the same row, or uses a gold fallback past day 28. The dialog appears only
 * while the user's attendance check flag is set, and the flag is cleared afterwards. The dialog's
 * callback opens the mission popup and closes this window.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class UIAttendance : UIManager
{
    public XSUIDraggablePanelInventory paneRewardList;
    public UILabel labelToDay;

    /// <summary>
    /// Loaded once when the component is created, and shared by OnEnable and OnClickConfirm.
    /// </summary>
    Dictionary<uint, DataAttendance> dic = DataAttendance.GetDicDataAttendance();
    private List<UIAttendanceItem.AttendanceItemInfo> list = new List<UIAttendanceItem.AttendanceItemInfo>();

	void Start()
	{

	}

	void Update()
	{
	
	}   

    void OnEnable()
    {
        // Cleared so that reopening the window does not append the month's days a second time.
        list.Clear();
        DataAttendance data;
        // The table key is a fixed base plus the server's current month, so in March it reads key
        // 1600003.
        uint value = (uint)(1600000 + TimeHelper.GetServerCurrentTime().Month);
        if (dic.TryGetValue(value, out data))
        {
            for (int i = 0; i < data.GetREWARD_TYPECount(); i++)
            {
                // Day numbers start at 1 for reward index 0.
                list.Add(new UIAttendanceItem.AttendanceItemInfo(i + 1, (EGoodsType)data.GetREWARD_TYPE(i), data.GetREWARD_VALUE(i), DatabaseHelper.OnLocalization(data.GetNAME(i))));
            }
        }
        if (labelToDay != null)
        {
            labelToDay.text = Root.Instance.UserInfo.AttendanceCount.ToString();
        }
        BuildAttendanceList();
    }

    void OnDisable()
    {
       
    }

    void BuildAttendanceList()
    {
        paneRewardList.BuildInventory(list.Count, RefreshAttendanceList, gameObject, null, null);
    }

    private void RefreshAttendanceList(XSUIDraggablePanelInventory.Line line)
    {
        int toDay;
        toDay = Root.Instance.UserInfo.AttendanceCount;
        for (int i = 0; i < line.go.Length; i++)
        {
            int index = line.idx * line.go.Length + i;

            if (index < list.Count)
            {
                line.go[i].name = list[index].day.ToString();
                line.go[i].SetActive(true);
                UIAttendanceItem item = line.go[i].GetComponent<UIAttendanceItem>();
                // Each item also gets today's count so it can choose its stamp.
                item.RefreshRewardItem(list[index], toDay);
            }
            else
                line.go[i].SetActive(false);
        }
    }

    #region button callback methods

    void OnClickConfirm(GameObject go)
    {
        int toDay = Root.Instance.UserInfo.AttendanceCount;

        // With no attendance counted, the window closes without showing a dialog.
        if (toDay <= 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // 획득 보상 설정
			string reward = Localization.instance.Get("MSG_GOLD");
			// The fallback reward is gold of the configured amount. It is kept when the count is
			// above 28 or when the month has no row.
			string rewardValue = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("rewards", "attendanceOverSheet").ToString();
			DataAttendance data;
            uint value = (uint)(1600000 + TimeHelper.GetServerCurrentTime().Month);
            // Counts above 28 skip the table. A count of 30 keeps the fallback, while a count of 5
            // reads reward index 4.
            if (toDay <= 28 && dic.TryGetValue(value, out data))
            {
                rewardValue = data.GetREWARD_VALUE(toDay - 1).ToString();
                switch ((EGoodsType)data.GetREWARD_TYPE(toDay - 1))
                {
                    case EGoodsType.Cash:
                        reward = Localization.instance.Get("MSG_CASH");
                        break;
                    case EGoodsType.Gold:
                        reward = Localization.instance.Get("MSG_GOLD");
                        break;
                    case EGoodsType.SkullRing:
                        reward = Localization.instance.Get("MSG_SKULLRING");
                        break;
                    case EGoodsType.Trophy:
                        reward = Localization.instance.Get("MSG_TROPHY");
                        break;
                    case EGoodsType.Silver:
                        reward = Localization.instance.Get("MSG_SILVER");
                        break;
                    case EGoodsType.Gem:
                        reward = Localization.instance.Get("MSG_GEM");
                        break;
                    case EGoodsType.AllyPoint:
                        reward = Localization.instance.Get("MSG_ALLYPOINT");
                        break;
                    case EGoodsType.Stamina:
                        reward = Localization.instance.Get("MSG_STEMINA");
                        break;
                    case EGoodsType.PStamina:
                        reward = Localization.instance.Get("MSG_PSTEMINA");
                        break;
                    case EGoodsType.Character:
                        // For character, equipment, material, gacha and package rewards, the unit
                        // is blank and the value becomes a type label, because the dialog shows
                        // the value followed by the unit.
                        reward = string.Empty;
                        rewardValue = Localization.instance.Get("UI_LABEL_CHARACTER");
                        break;
                    case EGoodsType.CharacterGacha:
                        reward = string.Empty;
                        rewardValue = Localization.instance.Get("UI_LABEL_CHARACTER") + Localization.instance.Get("UI_LABEL_GACHA");
                        break;
                    case EGoodsType.Equipment:
                        reward = string.Empty;
                        rewardValue = Localization.instance.Get("UI_LABEL_ITEM");
                        break;
                    case EGoodsType.EquipmentGacha:
                        reward = string.Empty;
                        rewardValue = Localization.instance.Get("UI_LABEL_ITEM") + Localization.instance.Get("UI_LABEL_GACHA");
                        break;
                    case EGoodsType.Material:
                        reward = string.Empty;
                        rewardValue = Localization.instance.Get("UI_LABEL_ITEM");
                        break;
                    case EGoodsType.MaterialGacha:
                        reward = string.Empty;
                        rewardValue = Localization.instance.Get("UI_LABEL_ITEM") + Localization.instance.Get("UI_LABEL_GACHA");
                        break;
                    case EGoodsType.ItemGacha:
                        reward = string.Empty;
                        rewardValue = Localization.instance.Get("UI_LABEL_ITEM") + Localization.instance.Get("UI_LABEL_GACHA");
                        break;
                    case EGoodsType.Package:
                        reward = string.Empty;
                        rewardValue = Localization.instance.Get("MSG_PACKAGE");
                        break;
                    // Any other type keeps the gold unit with the table value.
                    default:
                        break;
                }
            }

			// 획득 조건을 만족했는지 확인
			if (!Root.Instance.UserInfo.IsAttendanceCheck)
			{
				gameObject.SetActive(false);
				return;
			}

			// 확인 창
			MessageBoxHelper.ShowMessageBox_OneButton(
				string.Format(Localization.Localize("MSG_ATTENDANCE_TITLE"), toDay),
				string.Format(Localization.Localize("MSG_ATTENDANCE_CONFIRM"), rewardValue, reward),
				Localization.Localize("CONFIRM"),
				OnMessageBoxCallback_Attendance,string.Empty);

			// Cleared after showing, so the reward dialog appears only once until the flag is set
			// again.
			Root.Instance.UserInfo.IsAttendanceCheck = false;
		}
    }

    private void OnMessageBoxCallback_Attendance(int buttonIndex, string data)
    {
        // Dismissing the reward dialog hands over to the mission popup and closes this window.
        UIMissionPopup.TurnUp();
        gameObject.SetActive(false);
    }
    #endregion
}
