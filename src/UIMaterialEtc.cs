/*
 * Runs the detail pane of the Etc inventory tab: while enabled it listens for selection refreshes
 * and shows the selected material's detail along with the craft and sell buttons. OnClickCraft
 * broadcasts a request to show crafting, passing a callback that rebuilds the Etc tab once
 * crafting finishes. OnRestoreWindow sets the same rebuild as the static craft-finished callback
 * when material navigation has recorded a dungeon.
 */
using UnityEngine;

public class UIMaterialEtc : MonoBehaviour {
	public UIItemInventory uiInven;
	public UIItemDetailInfo itemDetail;
	public UIItemDetailInfo equipDetail;
	public GameObject btnCraft;
	public GameObject btnSell;

	public XSUIState selectState;

	void OnClickCraft(GameObject go)
	{
		if (uiInven.selectedItem as MaterialItem != null)
		{
			// Sends the material's upgrade item ID. The craft button is only shown when that ID
			// exists (see OnRefreshInvenItem).
			Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.Broadcast("OnShowAllCraft", (uiInven.selectedItem as MaterialItem).data.GetUPGRADE_ITEM_ID().GetID(), ()=>
			{
				Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", UIItemInventory.Tab.Etc, true, MessengerMode.DONT_REQUIRE_LISTENER);
			}, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	void OnRefreshInvenItem(InvenItem item)
	{
		// Material items of type 4 are treated like an empty selection, so the pane is cleared and
		// both buttons are hidden.
		if (item != null && item as MaterialItem != null && (item as MaterialItem).data.GetTYPE() != 4)
		{
			selectState.SetActive("SelectOn");
			item.SetUI(itemDetail);
			if (DataMaterial.GetByID(item.id).GetUPGRADE_ITEM_ID() == null)
			{
				btnCraft.SetActive(false);
			}
			else
			{
				btnCraft.SetActive(true);
			}
			btnSell.SetActive(true);
		}
		else
		{
			selectState.SetActive("SelectOff");
			itemDetail.Reset();
			btnCraft.SetActive(false);
			btnSell.SetActive(false);
		}
	}

	void OnResetMaterialDetailInfo()
	{
		selectState.SetActive("SelectOff");
		itemDetail.Reset();
		btnCraft.SetActive(false);
		btnSell.SetActive(false);
	}

	void OnRestoreWindow(UIWindowManager.saveUIWindow w)
	{
		// UIMaterialNavigate sets the static navigatedDungeonID when a dungeon row is clicked, and
		// a nonzero value triggers this restore.
		if (UIMaterialNavigate.navigatedDungeonID != 0 )
		{
			UIMaterialCraft.callbackFinishCraft = ()=>
			{
				Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", UIItemInventory.Tab.Etc, true, MessengerMode.DONT_REQUIRE_LISTENER);
			};
		}
	}

	void OnEnable()
	{
		equipDetail.selectState.SetActive("SelectOff");

		selectState.SetActive("SelectOff");
		// The current selection is rendered before subscribing, so the pane is correct even if no
		// refresh message arrives.
		OnRefreshInvenItem(uiInven.selectedItem);
		Messenger<InvenItem>.AddListener("OnRefreshInvenItem", OnRefreshInvenItem);
		Messenger.AddListener("OnResetMaterialDetailInfo", OnResetMaterialDetailInfo);
	}

	void OnDisable()
	{
		Messenger<InvenItem>.RemoveListener ("OnRefreshInvenItem", OnRefreshInvenItem);
		Messenger.RemoveListener ("OnResetMaterialDetailInfo", OnResetMaterialDetailInfo);
	}

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
}
