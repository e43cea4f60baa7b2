/*
 * Shows one dungeon entry chosen by enumID. Its label is colored by whether the user's stamina
 * covers the cost, and a clear mark appears for passed dungeons. It refreshes when the
 * OnRefreshDungeonListItem message arrives while the object is enabled.
 */
using UnityEngine;

public class UIDungeonListItem : UIManager
{
	#region // member variables

	public string enumID;
	#endregion

	#region // member methods (unity)

	public override void Awake()
	{
		base.Awake();
	}

	void OnEnable()
	{
		// The listener is added here and removed in OnDisable, so hidden items ignore the message.
		Messenger.AddListener("OnRefreshDungeonListItem", OnRefreshDungeonListItem);
	}

	void OnDisable()
	{
		GameObject goImgClear = GetControlGameObject("imgClear");
		if (null != goImgClear)
		{
			goImgClear.SetActive(false);
		}

		Messenger.RemoveListener("OnRefreshDungeonListItem", OnRefreshDungeonListItem);
	}
	
	public void OnRefreshDungeonListItem()
	{
		UILabel lbName = GetLabel("ItemName");
		UILabel lbDungeonName = GetLabel("DungeonName");
		UISlider slider = GetSlider("ResultValue");
		UILabel lbValue = GetLabel("Value", slider.gameObject);
		GameObject imgClear = GetControlGameObject("imgClear");

		slider.gameObject.SetActive(false);

		DataDungeon dungeonData = DataDungeon.GetByEnumID(enumID);
		if (null == dungeonData)
		{
			// An unknown enumID leaves the slider hidden and the texts unchanged.
			return;
		}

			// Stamina equal to the cost still uses the red format.
			if (Root.Instance.UserInfo.Stamina <= dungeonData.GetCOST_STAMINA())
				lbDungeonName.text = string.Format(Localization.Localize("UI_TEXT_DUNGEONLIST_ITEM_RED"), dungeonData.GetNAME(), dungeonData.GetCOST_STAMINA());
			else
				lbDungeonName.text = string.Format(Localization.Localize("UI_TEXT_DUNGEONLIST_ITEM_BLUE"), dungeonData.GetNAME(), dungeonData.GetCOST_STAMINA());

			imgClear.SetActive(false);

			//던전 보스가 공개 되었으면 다 클리어한걸로 표시
			if (dungeonData.GetID() < Root.Instance.UserInfo.LastDungeonID)
			{
				imgClear.SetActive(true);
			}
	}
	#endregion 
}
