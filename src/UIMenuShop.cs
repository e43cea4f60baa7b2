/*
 * Runs the main shop screen. Each purchase reads its price from the server's "prices" table,
 * checks it against the user's cash, calls a shop or user service, and applies the reply to
 * UserInfo before asking the top menu to refresh. Deck and character-slot purchases pass through a
 * NO/YES message box whose callback makes the network call; stamina recharges call the server
 * straight after the cash check. The cash and gold buttons activate separate panels and broadcast
 * to them. While enabled it answers the "OnChargeStaminaUI" broadcast, so other screens can start
 * a stamina recharge through it.
 */
using System.Collections;
using UnityEngine;


public class UIMenuShop : UIManager
{
	public UIMenuShop()
	{
	}
	
	public override void Awake()
	{
		base.Awake();
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnEnable()
	{
		RefreshLabels();
		// The listener is added here and removed in OnDisable, so a charge-stamina broadcast is
		// answered only while this shop is active.
		Messenger.AddListener("OnChargeStaminaUI", OnChargeStaminaUI);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("OnChargeStaminaUI", OnChargeStaminaUI);
	}

	#region Private Methods
	
	private void RefreshLabels()
	{
	}
	
	void OnClickBack(GameObject go)
	{
		Debug.Log ("UIMenuShop::OnClickBack()");
		
		// Hides the shop, shows the main menu again and ticks the bottom bar's main button so the
		// bar matches the visible screen.
		gameObject.SetActive(false);
		
		// Main 메뉴 버튼 활성화
		Root.Instance.GetUIManager("MainMenu").gameObject.SetActive(true);
		
		// BottomMenu 메인버튼 체크
		UIManager bottomMenu = Root.Instance.GetUIManager("BottomMenu");
		UICheckbox btnMain = bottomMenu.GetControlComponent<UICheckbox>("btnMain");
		btnMain.isChecked = true;
	}
	
	private void OnClickBuyDeckPreset(GameObject go)
	{
		Debug.Log ("UIMenuShop::OnClickBuyDeckPreset()");
		
		int cost = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "buyDeckCount");
		// A price equal to the balance passes: a cost of 100 with 100 cash goes on to the
		// confirmation box.
		if (cost > Root.Instance.UserInfo.Cash) {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH");
			return;
		}
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_QUESTION_BUY_DECKPRESET", "NO", "YES", OnMessageBoxCallback_BuyDeckPreset);
	}

	private void OnMessageBoxCallback_BuyDeckPreset(int buttonIndex, string data)
	{
		// The buttons are passed as NO then YES, and only index 1 is acted on; the loading
		// indicator is shown before the call goes out.
		if (1 == buttonIndex) {
			Root.Instance.CommonUIManager.ShowServerLoding();
			NetworkManager.Instance.Call(OnNetworkCallback_BuyUserDeck, "ShopService.buyUserDeck");
		}
	}
	
	
	
	
	private void OnClickBuyCharacterSlot(GameObject go)
	{
		Debug.Log ("UIMenuShop::OnClickBuyCharacterSlot()");
		
		int cost = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "buyCharacterInventoryCount");
		if (cost > Root.Instance.UserInfo.Cash) {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH");
			return;
		}
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_QUESTION_BUY_CHARACTERSLOT", "NO", "YES", OnMessageBoxCallback_BuyCharacterInventory);
	}
	
	private void OnMessageBoxCallback_BuyCharacterInventory(int buttonIndex, string data)
	{
		if (1 == buttonIndex) {
			NetworkManager.Instance.Call(OnNetworkCallback_BuyUserCharacterInventory, "ShopService.buyUserCharacterInventory");
		}
	}
	
	
	
	
	private void OnClickRechargeStamina(GameObject go)
	{
		Debug.Log ("UIMenuShop::OnClickRechargeStamina()");
		
		int cost = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "rechargeStamina");
		if (cost > Root.Instance.UserInfo.Cash) {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH");
			return;
		}
		// Unlike deck and slot purchases, the recharge asks no confirmation and calls the server
		// once the cash check passes.
		NetworkManager.Instance.Call(OnNetworkCallback_RechargeUserStamina, "UserService.rechargeUserStamina");
	}

	private void OnClickRechargePStamina(GameObject go)
	{
		Debug.Log ("UIMenuShop::OnClickRechargePStamina()");
		
		int cost = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "rechargeStamina");
		if (cost > Root.Instance.UserInfo.Cash) {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH");
			return;
		}
		NetworkManager.Instance.Call(OnNetworkCallback_RechargeUserPStamina, "UserService.rechargeUserPStamina");
	}
	
	
	private void OnClickMenuBuyCash(GameObject go)
	{
		Debug.Log ("UIMenuShop::OnClickMenuBuyCash()");
		
		GameObject ui_shop_cash = Root.Instance.CommonUIManager.GetControlGameObject("MenuShopCash");
		ui_shop_cash.SetActive(true);
		Messenger.Broadcast("OnShowChargeCashUI");
	}
	
	private void OnClickMenuBuyGold(GameObject go)
	{
		Debug.Log ("UIMenuShop::OnClickMenuBuyGold()");
		
		GameObject ui_shop_gold = Root.Instance.CommonUIManager.GetControlGameObject("MenuShopGold");
		ui_shop_gold.SetActive(true);
		Messenger.Broadcast("OnShowChargeGoldUI");
	}

	
	
	private void OnChargeStaminaUI()
	{
		Debug.Log ("UIMenuShop::OnChargeStaminaUI()");
		// The recharge handler never reads its button argument, so null is passed.
		OnClickRechargeStamina(null);
	}
	
	#endregion

	#region Network CallBack

	private void OnNetworkCallback_RechargeUserStamina(Hashtable result)
	{
		// The reply value is a boxed long, so it is unboxed as long and then narrowed to int;
		// unboxing it straight to int would throw InvalidCastException.
		Root.Instance.UserInfo.RechargeStamina((int)(long)result["stamina"]);
		Messenger.Broadcast("OnRefreshTopMenu");

		MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_RECHARGED_STAMINA");
	}

	private void OnNetworkCallback_RechargeUserPStamina(Hashtable result)
	{
		Root.Instance.UserInfo.RechargePStamina((int)(long)result["pstamina"]);
		Messenger.Broadcast("OnRefreshTopMenu");
		
		MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_RECHARGED_PSTAMINA");
	}	
	
	private void OnNetworkCallback_BuyUserCharacterInventory(Hashtable result)
	{
		// The slot count is read before the update so the message can show the added count, the
		// count before and the count after.
		int before = Root.Instance.UserInfo.MaxCharacterInventoryCount;
		Root.Instance.UserInfo.BuyCharacterInventory((int)(long)result["characterInventoryCount"]);
		Messenger.Broadcast("OnRefreshTopMenu");
		
		MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("CONFIRM"), 
		                                          string.Format(Localization.instance.Get("MSG_BUY_CHARACTERSLOT"), NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "addCharacterSlotCount").ToString(), before, Root.Instance.UserInfo.MaxCharacterInventoryCount), 
		                                          Localization.instance.Get("CONFIRM"));
	}
	
	private void OnNetworkCallback_BuyUserDeck(Hashtable result)
	{
		Root.Instance.UserInfo.BuyDeck((uint)(long)result["deckKey"]);
		Messenger.Broadcast("OnRefreshTopMenu");
		// Besides the top menu, the lobby deck list is asked to rebuild so the new deck is listed.
		Messenger.Broadcast("OnBuildLobbyDeckList");
		
		MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", Localization.instance.Get("MSG_BUY_DECK"), "CONFIRM");
	}


	#endregion
}
