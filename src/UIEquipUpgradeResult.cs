/*
 * Result window shown after an upgrade. On enable it resolves the upgraded item the same way the
 * upgrade window does, shows its details and listens for stat reassignment. On confirm at max
 * upgrade count, it closes the flow and refreshes whichever view holds the item. Otherwise it
 * broadcasts the refresh events the upgrade window handles, so that window redraws for the next
 * step.
 */
using UnityEngine;

public class UIEquipUpgradeResult : MonoBehaviour
{
	public UIEquipUpgrade 	uiUpgrade;
	public UIItemDetailInfo detailInfo;
	public UIItem			uiItem;
	private EquipItem		targetEquip;

	void OnClickOK(GameObject go)
	{
		CharInfo chrInfo = uiUpgrade.uiEquip.uiCharDetailInfo.GetCharInfo();
		// At max upgrade count the item window returns to normal and only the equip slot or
		// inventory is refreshed; the returns skip the upgrade-window refreshes below.
		if (targetEquip.IsMaxUpgradeCount)
		{
			uiItem.ChangeState(UIItem.State.Normal);
			
			if (uiItem.currentUpgradeState == UIItem.EUpgradeState.Equiped)
			{			
				Messenger<CharInfo>.Broadcast("OnRefreshEquipSlot", chrInfo, MessengerMode.DONT_REQUIRE_LISTENER);
				return;
			}
			else if (uiItem.currentUpgradeState == UIItem.EUpgradeState.Inventory)
			{
				Messenger.Broadcast("OnRefreshInventory", MessengerMode.DONT_REQUIRE_LISTENER);
				return;
			}
		}
		
		Messenger<EquipItem>.Broadcast("OnRefreshUpgradeInfo", targetEquip, MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger<EquipItem>.Broadcast("OnRefreshUpgradeTree", targetEquip, MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnRefreshMaterial", MessengerMode.DONT_REQUIRE_LISTENER);
		
		if (uiItem.currentUpgradeState == UIItem.EUpgradeState.Equiped)
		{
			Messenger<int>.Broadcast("OnRefreshSelectedItemSlot", targetEquip.SlotNo, MessengerMode.DONT_REQUIRE_LISTENER);

			DataEquipment prevData = null;
			// Scans every equipment entry for one whose upgrade link is the new item. If several
			// match, the last one found wins; prevData stays null when none matches.
			foreach (DataEquipment data in DataEquipment.GetDicDataEquipment().Values)
			{
				if (data.GetUPGRADE_ITEM_ID() != null && data.GetUPGRADE_ITEM_ID().GetID() == targetEquip.id)
				{
					prevData = data;
				}
			}
			Messenger<DataEquipment, DataEquipment>.Broadcast("OnShowEquipUpgradeSequence", prevData, targetEquip.data , MessengerMode.DONT_REQUIRE_LISTENER);

            Messenger.Broadcast("RefreshButtonMenuNavigation", MessengerMode.DONT_REQUIRE_LISTENER);
            Messenger.Broadcast("RefreshCharSelectButtonNavigation", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
	
	void OnClickReAssign(GameObject go)
	{
		targetEquip.ReassignStat();
	}
	
	/// <summary>
	/// Handler for OnCompleteReassginStat, subscribed in OnEnable; replaces targetEquip with the
	/// delivered item and redraws the details.
	/// </summary>
	void CompleteReassginStat(EquipItem equip)
	{
		targetEquip = equip;
		detailInfo.Setup(targetEquip);
	}
	
	#region UNITY
	void OnEnable()
	{		
		// With no default branch, any other state keeps the previous targetEquip.
		switch(uiItem.currentUpgradeState)
		{
		case UIItem.EUpgradeState.Equiped:
			targetEquip = Root.Instance.UserInfo.GetEquipItem(uiUpgrade.uiEquip.selectedEquipKey, uiUpgrade.uiEquip.uiCharDetailInfo.GetCharInfo().Key);
			break;
		case UIItem.EUpgradeState.Inventory:
			targetEquip = Root.Instance.UserInfo.GetEquipItem(uiItem.uiInven.selectedItem.key, 0U);
			break;
		}
		
		detailInfo.Setup(targetEquip);
		Messenger<EquipItem>.AddListener("OnCompleteReassginStat", CompleteReassginStat);
	}
	void OnDisable()
	{
		Messenger<EquipItem>.RemoveListener("OnCompleteReassginStat", CompleteReassginStat);
	}	
	// Use this for initialization
	void Start() {}
	// Update is called once per frame
	void Update() {}
	#endregion
}
