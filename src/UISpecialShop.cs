/*
 * Shows a special shop window. Set picks the shop for a shop type, either from the cached data in
 * Root.Instance.UserInfo or by asking the server through ShopService.getSpecialShop, and then
 * fills the goods list and the currency labels. RefreshShopGoods builds one row per goods entry
 * and writes each entry's price and cash flag onto the goods object, which OnClickGoodsItem later
 * passes to the buy window. Server replies replace UserInfo.SpecialShop and read currentDataShop
 * and refreshCount from it again. isUpdateNow pauses Update's periodic availability check while a
 * getSpecialShop request is pending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UISpecialShop : UIManager
{
	public UILabel[] labelGolds;
	
	public UILabel[] labelCashs;

	public UILabel labelSkullRing;

	public UILabel labelTrophy;

	public UILabel labelSilver;

	public UILabel labelGem;

	public UILabel labelMaterial;

	public GameObject talkBox;

	public GameObject btnRefresh;

	/// <summary>
	/// Each state object is switched to the child named after the current shop type. In the Event
	/// shop, entries 0 and 1 are also read for the currency icon and for the NPC portrait and
	/// title.
	/// </summary>
	public XSUIState[] stateType;

	public ESpecialShopType currentShopType;

	/// <summary>
	/// Paid refreshes used so far, read from the server's "refresh" field. It indexes the refresh
	/// cost table and is set to zero locally once the daily reset hour has passed.
	/// </summary>
	protected int refreshCount;

	public XSUIList listShopItem;

	/// <summary>
	/// Stays null until Set or a server reply finds a shop definition, and OnClickRefresh returns
	/// at once while it is null.
	/// </summary>
	protected DataSpecialShop currentDataShop = null;

	/// <summary>
	/// Rows are named by goods.index, but OnClickGoodsItem looks entries up by list position, so
	/// the two agree only when each entry's index equals its position.
	/// </summary>
	protected List<UserInfo.SpecialShopGoods> goodsList = new List<UserInfo.SpecialShopGoods>();

	public UILabel labelShopDesc;

	public UILabel labelRefeshCountDesc;

	public UILabel labelRefeshCount;

	/// <summary>
	/// Seconds since Update's last availability check; a check runs every 5 seconds.
	/// </summary>
	protected float updateShopListTime = 0.0f;

	/// <summary>
	/// Set true when Set or Update sends getSpecialShop and cleared by either server callback;
	/// Update skips its check while it is true.
	/// </summary>
	protected bool isUpdateNow = false;
	
	/// <summary>
	/// Guerrilla close time: the server's lastUpdateTime plus the configured show minutes.
	/// </summary>
	protected DateTime shopCloseTime;
	
	/// <summary>
	/// Seconds since Update last redrew the description label.
	/// </summary>
	protected float updateCloseTime = 0.0f;

	/// <summary>
	/// Member names become part of the localization key in OnTalkNPCScript, so renaming one changes
	/// which text and sound are looked up.
	/// </summary>
	public enum ETalkType
	{
		HELLO,
		BUY_SUCCESS,
		SELECT_SOLD,
		REFRESH
		
	}

	public override void Awake()
	{
		base.Awake ();
	}
	
	public bool Set(ESpecialShopType shopType)
	{
		// Resetting the timer delays Update's first availability check until 5 seconds after
		// opening.
		updateShopListTime = 0.0f;
		foreach (XSUIState xsui in stateType)
		{
			xsui.SetActive(shopType.ToString());
		}
		currentShopType = shopType;

		// Null when the user has no cached data for this type, which forces a server request
		// below.
		Hashtable data = Root.Instance.UserInfo.GetSpecialShop(shopType);
		bool refresh = false;
		DataSpecialShop currentShop = null;
		if (data != null) {
			// The server's numbers arrive boxed as long, so they must be unboxed as long before
			// being narrowed to uint.
			currentShop = DataSpecialShop.GetByID ((uint)(long)data ["shopID"]);
		}
		// Only a missing shop definition sets refresh; the level and dungeon checks leave it
		// false, so a known shop always takes the else branch.
		if (currentShop == null) {
			refresh = true;
		} else if (currentShop.GetLIMIT_USER_LEVEL () > Root.Instance.UserInfo.Level) {
			refresh = false;
		} else if (currentShop.GetLAST_DUNGEON_ID() == null || Root.Instance.UserInfo.LastDungeonID < currentShop.GetLAST_DUNGEON_ID().GetID()) {
			refresh = false;
		}
		
		if (refresh) {
			// Both branches ask GameHelper for the shop that fits the user's level and last
			// dungeon. If none fits, Set returns false without touching the list or the labels.
			DataSpecialShop availableSpecialShop = GameHelper.GetAvailableSpecialShop (shopType, Root.Instance.UserInfo.Level, Root.Instance.UserInfo.LastDungeonID);
			if (availableSpecialShop == null) {
				Debug.LogError ("Not Exist Available SpecialShop " + shopType);
				return false;
			}
			Debug.LogError(availableSpecialShop.GetID());
			NetworkManager.Instance.Call (OnNetworkCallback_GetSpecialShop, "ShopService.getSpecialShop", availableSpecialShop.GetID());
			isUpdateNow = true;
		} else {
			DataSpecialShop availableSpecialShop = GameHelper.GetAvailableSpecialShop (shopType, Root.Instance.UserInfo.Level, Root.Instance.UserInfo.LastDungeonID);
			if (availableSpecialShop == null) {
				Debug.LogError ("Not Exist Available SpecialShop");
				return false;
			}
			
			// An unavailable shop type is requested again, and its list is filled later in
			// OnNetworkCallback_GetSpecialShop. Otherwise the cached goods are shown at once, with
			// refreshCount taken from the cached "refresh" field.
			if (!GameHelper.IsAvailableSpecialShop (currentShopType)) {
				NetworkManager.Instance.Call (OnNetworkCallback_GetSpecialShop, "ShopService.getSpecialShop", availableSpecialShop.GetID());
				isUpdateNow = true;
			} else {
				currentDataShop = availableSpecialShop;
				refreshCount = (int)(long)data ["refresh"];
				RefreshShopGoods ();
			}
		}
		// The guerrilla countdown reads data["lastUpdateTime"] only when cached shop data exists.
		if (currentShopType == ESpecialShopType.Guerrilla && data != null) {
			// Minutes the guerrilla shop stays open after its last update, read from the server's
			// extra info.
			int guerrillaShowMinuteTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times","guerrillaShopShowTime");
			string lastUpdateTime = (string)data["lastUpdateTime"];
			// lastUpdateTime has minute precision. For example, with 30 show minutes, a shop
			// updated at 12:00 closes at 12:30.
			DateTime lastDateTime = DateTime.ParseExact(lastUpdateTime,"yyyyMMddHHmm",null);
			shopCloseTime = lastDateTime.AddMinutes(guerrillaShowMinuteTime);
			updateCloseTime = 0.0f;
		}
		RefreshLabels ();
		// A list with rows is scrolled back to its start by letting the parent SpringPanel spring
		// to zero.
		if (listShopItem.GetItemCount () > 0) {
			SpringPanel sp = listShopItem.transform.parent.GetComponent<SpringPanel>();
			if(sp != null)
			{
				sp.target = Vector3.zero;
				sp.enabled = true;
			}
		}
		
		// True means the shop was shown or requested, not that goods are already on screen.
		return true;
	}

	/// <summary>
	/// Splits the shop's XES_ITEM_ID on ';' and converts each part with
	/// GameHelper.GetItemIDByEnumID; for example, "A;B" checks two IDs. A null shop or a null list
	/// means that no item costs cash.
	/// </summary>
	protected bool IsCashPriceItem(uint itemID)
	{
		if (this.currentDataShop == null || this.currentDataShop.GetXES_ITEM_ID() == null)
		{
			return false;
		}
		
		string[] items = this.currentDataShop.GetXES_ITEM_ID().Split(';');
		foreach (string item in items)
		{
			if (itemID == GameHelper.GetItemIDByEnumID(item)) {
				return true;
			}
		}
		return false;
	}
	
	private void OnTalkNPCScript(ETalkType type)
	{
		UILabel label = this.GetLabel ("Talk", talkBox);
		// Random.Range with int bounds excludes the upper bound, so rand is 1, 2 or 3 and keys end
		// in 01, 02 or 03.
		int rand = UnityEngine.Random.Range (1, 4);
		if (currentShopType != ESpecialShopType.Event) {
			// For example, Treasure with HELLO and rand 2 gives UI_LABEL_SPSHOP_TREASURE_HELLO02.
			// The same key names the voice clip under UI/.
			string key = "UI_LABEL_SPSHOP_"+currentShopType.ToString().ToUpper()+"_"+type.ToString()+"0"+rand.ToString();
			label.text = Localization.instance.Get (key);
			StartCoroutine (GameHelper.PlayCharacterSound (gameObject, ECharacterSoundType.Custom, null, "UI/" + key + ".wav", 0f));
		} else {
			// Event talk uses one shared key set, gets its text through DatabaseHelper and plays
			// no sound.
			string key = "UI_LABEL_SPSHOP_EVENT_"+type.ToString()+"0"+rand.ToString();
			label.text = DatabaseHelper.OnLocalization(key);
		}
		
		
		talkBox.SetActive (true);
	}
	
	/// <summary>
	/// Rebuilds every row from UserInfo's goods list for the current type. It runs on open, after
	/// server replies and on the OnRefreshSpecialShopList message, whose flag makes the NPC say the
	/// purchase line.
	/// </summary>
	private void RefreshShopGoods(bool isBuy = false)
	{
		listShopItem.ClearItems ();
		goodsList = Root.Instance.UserInfo.GetSpecialShopGoodsList (currentShopType);
		if (isBuy) {
			this.OnTalkNPCScript (ETalkType.BUY_SUCCESS);
		}
		foreach (UserInfo.SpecialShopGoods goods in goodsList) {
			// The row name is the goods index, which OnClickListItem and OnClickListItemFrame
			// parse back into a goodsList position.
			GameObject item = listShopItem.AddItem(goods.index.ToString());
			UILabel labelName = this.GetControlComponent<UILabel>("labelName", item);
			XSUIState stateItem = this.GetControlComponent<XSUIState>("Type", item);
			XSUIState stateSale = this.GetControlComponent<XSUIState>("StateSale", item);
			XSUIState stateCost = this.GetControlComponent<XSUIState>("StateCost", item);
			UILabel labelCost = this.GetControlComponent<UILabel>("labelCost", item);
			if (goods.type == EBattleRewardType.Character) {
				DataActor character = DataActor.GetByID(goods.id);
				if (character == null) {
					Debug.LogError("Not Exist Character : " + goods.id);
					// An ID missing from the data tables logs an error and skips the rest of this
					// row's setup, including its activation.
					continue;
				}
				GameObject charFrame = stateItem.SetActive("Character");
				UICharacterFrameLow frame = this.GetControlComponent<UICharacterFrameLow>("CharacterFrame", charFrame);
				frame.Setup(goods.id, 1, 0, 0, null, true);
				labelName.text = character.GetNAME();
			} else if (goods.type == EBattleRewardType.Equipment) {
				DataEquipment equipment = DataEquipment.GetByID(goods.id);
				if (equipment == null) {
					Debug.LogError("Not Exist Equipment : " + goods.id);
					continue;
				}
				GameObject itemFrame = stateItem.SetActive("Item");
				UIItemFrame frame = this.GetControlComponent<UIItemFrame>("ItemFrame", itemFrame);
				frame.Setup(equipment, goods.count, UIItemFrame.EStateCurrent.Normal, true);
				labelName.text = equipment.GetNAME() + "x" + goods.count;
			} else if (goods.type == EBattleRewardType.Material) {
				DataMaterial material = DataMaterial.GetByID(goods.id);
				if (material == null) {
					Debug.LogError("Not Exist Material : " + goods.id);
					continue;
				}
				GameObject itemFrame = stateItem.SetActive("Item");
				UIItemFrame frame = this.GetControlComponent<UIItemFrame>("ItemFrame", itemFrame);
				frame.Setup(material, goods.count, UIItemFrame.EStateCurrent.Normal, true);
				labelName.text = material.GetNAME() + "x" + goods.count;
			}
			if (goods.sold) {
				stateSale.SetActive("Sold");
			} else {
				stateSale.SetActive("Sale");
			}

			// Price and costCash are stored on the goods object itself, so the buy window receives
			// them through goodsList. Cash items are priced for a quantity of 1, while the other
			// currencies are priced with goods.count.
			if (IsCashPriceItem (goods.id)) {
				stateCost.SetActive ("imgCash");
				goods.price = GameHelper.GetBuyItemPrice(goods.id, EGoodsType.Cash, 1);
				labelCost.text = goods.price.ToString();
				goods.costCash = true;
			} else {
				goods.costCash = false;
				// The currency follows the shop type: Treasure uses skull rings, HeroTournament
				// trophies, Guild silver, Arena gems, Event the event material, and any other type
				// gold.
				if (currentShopType == ESpecialShopType.Treasure) {
					stateCost.SetActive("imgSkullRing");
					goods.price = GameHelper.GetBuyItemPrice(goods.id, EGoodsType.SkullRing, goods.count);
					labelCost.text = goods.price.ToString();
				} else if (currentShopType == ESpecialShopType.HeroTournament) {
					stateCost.SetActive("imgTrophy");
					goods.price = GameHelper.GetBuyItemPrice(goods.id, EGoodsType.Trophy, goods.count);
					labelCost.text = goods.price.ToString();
				} else if (currentShopType == ESpecialShopType.Guild) {
					stateCost.SetActive("imgSilver");
					goods.price = GameHelper.GetBuyItemPrice(goods.id, EGoodsType.Silver, goods.count);
					labelCost.text = goods.price.ToString();
				} else if (currentShopType == ESpecialShopType.Arena) {
					stateCost.SetActive("imgGem");
					goods.price = GameHelper.GetBuyItemPrice(goods.id, EGoodsType.Gem, goods.count);
					labelCost.text = goods.price.ToString();
				} else if (currentShopType == ESpecialShopType.Event) {
					// The icon is the current event item's icon with _Item replaced by _Cash. If
					// no material matches CurrentEventItemID, the default Event_Item becomes
					// Event_Cash.
					string imgSpriteName = "Event_Item";
					Dictionary<uint,DataMaterial> materialList = DataMaterial.GetDicDataMaterial();
					foreach(KeyValuePair<uint,DataMaterial> pair in materialList)
					{
						if(pair.Value.GetID() == HotTime.CurrentEventItemID)
						{
							imgSpriteName = pair.Value.GetICON();
						}
					}
					UISprite sprite = stateCost.SetActive("imgEventMaterial").GetComponent<UISprite>();
					sprite.spriteName = imgSpriteName.Replace("_Item","_Cash");
					sprite.MakePixelPerfect();
					goods.price = GameHelper.GetBuyItemPrice(goods.id, EGoodsType.Material, goods.count);
					labelCost.text = goods.price.ToString();
				} else {
					stateCost.SetActive("imgGold");
					goods.price = GameHelper.GetBuyItemPrice(goods.id, EGoodsType.Gold, goods.count);
					labelCost.text = goods.price.ToString();
				}
			}

			item.SetActive(true);
		}
		listShopItem.OnReposition ();
	}
	
	private void RefreshDesc()
	{
		if (currentShopType == ESpecialShopType.Guerrilla) {
			DateTime now = TimeHelper.GetServerCurrentTime();
			// Shows the distance to shopCloseTime. Duration makes it positive on either side of
			// the close time, and only its Minutes and Seconds parts are printed, so 1 h 5 m 7 s
			// shows 05 and 07.
			TimeSpan diff = (now - shopCloseTime);
			labelShopDesc.text = string.Format(Localization.instance.Get("UI_LABEL_GUERRILLASHOP_UPDATEDESC"),diff.Duration().Minutes.ToString("D2"),diff.Duration().Seconds.ToString("D2"));
		} else {
			labelShopDesc.text = GameHelper.GetNextUpdateTimeString(currentShopType);
		}
	}
	private void RefreshLabels()
	{
		foreach (UILabel label in labelGolds) {
			label.text = Root.Instance.UserInfo.Gold.ToString();
		}
		
		foreach (UILabel label in labelCashs) {
			label.text = Root.Instance.UserInfo.Cash.ToString();
		}
		
		foreach (XSUIState xsui in stateType)
		{
			xsui.SetActive(currentShopType.ToString());
		}
		
		labelSkullRing.text = Root.Instance.UserInfo.SkullRing.ToString ();
		labelGem.text = Root.Instance.UserInfo.Gem.ToString ();
		// The trophy, silver and material labels are optional and are written only when assigned.
		if(labelTrophy != null)
			labelTrophy.text = Root.Instance.UserInfo.Trophy.ToString ();
		if(labelSilver != null)
			labelSilver.text = Root.Instance.UserInfo.Silver.ToString ();
		if (labelMaterial != null)
			labelMaterial.text = Root.Instance.UserInfo.EventMaterial.ToString ();

		// Once the specialShopDailyResetHour has passed since the last reset, the displayed count
		// starts again from zero.
		if (TimeHelper.IsChangeDay(Root.Instance.UserInfo.GetSpecialShopLastResetDateTime(), "specialShopDailyResetHour"))
		{
			this.refreshCount = 0;
		}
		
		this.labelRefeshCount.text = this.refreshCount.ToString();

		// The Event shop hides the refresh button and both refresh count labels.
		btnRefresh.SetActive (currentShopType != ESpecialShopType.Event);
		labelRefeshCount.gameObject.SetActive (currentShopType != ESpecialShopType.Event);
		labelRefeshCountDesc.gameObject.SetActive (currentShopType != ESpecialShopType.Event);


		if (currentShopType == ESpecialShopType.Event) {
			string imgSpriteName = "Star03";
			string npcSpriteName = "EventNPC";
			string title = String.Empty;
			Dictionary<uint,DataMaterial> materialList = DataMaterial.GetDicDataMaterial();
			foreach(KeyValuePair<uint,DataMaterial> pair in materialList)
			{
				if(pair.Value.GetID() == HotTime.CurrentEventItemID)
				{
					imgSpriteName = pair.Value.GetICON();
				}
			}
			Dictionary<uint, DataSpecialShop> dic = DataSpecialShop.GetDicDataSpecialShop();
			foreach(KeyValuePair<uint, DataSpecialShop> pair in dic)
			{
				if(pair.Value.GetID() == HotTime.CurrentEventShopID)
				{
					title = pair.Value.GetNAME();
					npcSpriteName = pair.Value.GetPORTRAIT_NAME();
				}
			}
		

			// Reads the active child of stateType[0] for the currency icon and of stateType[1] for
			// the portrait and title, so both must already be switched to Event above. Without a
			// matching event shop, the title stays empty and the portrait stays EventNPC.
			UISprite sprite = this.GetControlComponent<UISprite>("Sprite",stateType[0].GetActiveSelf());
			sprite.spriteName = imgSpriteName.Replace("_Item","_Cash");
			sprite.MakePixelPerfect();

			UISprite npcSprite = this.GetControlComponent<UISprite>("Sprite",stateType[1].GetActiveSelf());
			npcSprite.spriteName = npcSpriteName;

			UILabel labelTitle = this.GetControlComponent<UILabel>("labelTitle",stateType[1].GetActiveSelf());
			labelTitle.text = title;

		}

		


		
		this.RefreshDesc();
	}
		
	private void Update()
	{
		// Redraws the description about once a second so that the guerrilla countdown ticks.
		updateCloseTime += Time.deltaTime;
		if(updateCloseTime > 1.0f)
		{
			RefreshDesc();
			updateCloseTime = 0.0f;
		}
		this.updateShopListTime += Time.deltaTime;
		// Every 5 seconds, when no request is pending, this checks whether the shop is still
		// available. A closed guerrilla shop hides the window, and any other type requests its
		// shop again.
		if (this.updateShopListTime >= 5.0f && this.isUpdateNow == false)
		{
			this.updateShopListTime = 0.0f;
			if (GameHelper.IsAvailableSpecialShop(currentShopType) == false)
			{
				if (currentShopType == ESpecialShopType.Guerrilla) {
					this.gameObject.SetActive(false);
				} else {
					NetworkManager.Instance.Call (OnNetworkCallback_GetSpecialShop, "ShopService.getSpecialShop", currentDataShop.GetID());
					this.isUpdateNow = true;
				}
			}
		}
	}

	protected void OnEnable()
	{
		// Listens for list refreshes only while visible, and greets with a HELLO line each time
		// the window opens.
		Messenger<bool>.AddListener ("OnRefreshSpecialShopList", OnRefreshSpecialShopList);
		this.OnTalkNPCScript (ETalkType.HELLO);
	}
	
	protected void OnDisable()
	{
		Messenger<bool>.RemoveListener ("OnRefreshSpecialShopList", OnRefreshSpecialShopList);
	}

	private void OnRefreshSpecialShopList(bool isBuy)
	{
		this.RefreshShopGoods (isBuy);
	}

	private void OnConfirmBuySpecialShopItem()
	{
		
	}
	
	private void OnClickBack(GameObject go)
	{
		Debug.Log ("UIShop::OnClickBack()");
		this.gameObject.SetActive (false);
	}

	private void OnClickGoodsItem(int index)
	{
		// An event shop whose BuffEventShop hot time has ended shows an error instead, and
		// confirming the error closes the window.
		if (currentShopType == ESpecialShopType.Event) {
			if(!HotTime.isExist(ECompletionType.BuffEventShop))
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM","ERROR_GAME_SHOPEVENT_FINISHED","CONFIRM",OnMessageBoxCallback_ShopEventFinished,String.Empty);
				return;
			}
		}
		// Sold goods only trigger the NPC's sold line. Unsold goods open the buy window with the
		// shop ID, the shop type and the goods entry, including its price.
		UserInfo.SpecialShopGoods sold = goodsList [index];
		if (sold.sold) {
			OnTalkNPCScript (ETalkType.SELECT_SOLD);
			return;
		}
		
		UIBuyShopItemInfo window = UIWindowManager.Instance.GetUIWindowComponent<UIBuyShopItemInfo>("BuyShopItemInfo");

		window.Set(this.currentDataShop.GetID(), this.currentShopType, goodsList [index]);
		UIWindowManager.Instance.OnShowUIWindow("BuyShopItemInfo", true);
	}

	private void OnClickListItemFrame(GameObject go)
	{
		// The clicked frame sits four levels below its row, and the row's name is the goods index.
		int index = int.Parse (go.transform.parent.parent.parent.parent.gameObject.name);
		OnClickGoodsItem (index);
	}

	private void OnClickListItem(GameObject go)
	{
		Debug.Log ("UIShop::OnClickListItem()");
		OnClickGoodsItem (int.Parse (go.name));
	}
	
	private void OnClickRefresh(GameObject go)
	{
		if (currentDataShop == null) {
			return;
		}

		string notEnoughKey = string.Empty;
		string messageKey = string.Empty;
		int remain = 0;

		// Picks the balance to check and the message keys by shop type; any type not listed here,
		// Guerrilla included, uses cash.
		if (currentShopType == ESpecialShopType.Treasure)
		{
			remain = Root.Instance.UserInfo.SkullRing;
			notEnoughKey = "ERROR_GAME_NOTENOUGH_SKULLRING";
			messageKey = "MSG_SPECIALSHOP_REFRESH_SKULLRING";
		}
		else if (currentShopType == ESpecialShopType.Arena)
		{
			remain = Root.Instance.UserInfo.Gem;
			notEnoughKey = "ERROR_GAME_NOTENOUGH_GEM";
			messageKey = "MSG_SPECIALSHOP_REFRESH_GEM";
		}
		else if (currentShopType == ESpecialShopType.HeroTournament)
		{
			remain = Root.Instance.UserInfo.Trophy;
			notEnoughKey = "ERROR_GAME_NOTENOUGH_TROPHY";
			messageKey = "MSG_SPECIALSHOP_REFRESH_TROPHY";
		}
		else if (currentShopType == ESpecialShopType.Guild)
		{
			remain = Root.Instance.UserInfo.Silver;
			notEnoughKey = "ERROR_GAME_NOTENOUGH_SILVER";
			messageKey = "MSG_SPECIALSHOP_REFRESH_SILVER";
		}
		else
		{
			remain = Root.Instance.UserInfo.Cash;
			notEnoughKey = "ERROR_GAME_NOTENOUGH_CASH";
			messageKey = "MSG_SPECIALSHOP_REFRESH_CASH";
		}


		int cost = 0;

		if (TimeHelper.IsChangeDay(Root.Instance.UserInfo.GetSpecialShopLastResetDateTime(), "specialShopDailyResetHour"))
		{
			this.refreshCount = 0;
		}
		
		// Cost is the COST_TABLE level at refreshCount, capped at the last level. With three
		// levels and refreshCount 5, for example, the third level's cost is used.
		if (currentDataShop.GetCOST_TABLE().GetLEVELCount() > this.refreshCount)
		{
			cost = currentDataShop.GetCOST_TABLE().GetLEVEL(this.refreshCount);
		}
		else
		{
			cost = currentDataShop.GetCOST_TABLE().GetLEVEL(currentDataShop.GetCOST_TABLE().GetLEVELCount() - 1);
		}

		// The balance check happens locally; the confirm dialog formats the cost into its message
		// and continues in OnMessageBoxCallback_RefreshSpecialShop.
		if (remain < cost) {
			MessageBoxHelper.ShowMessageBoxKey_OneButton ("CONFIRM", notEnoughKey, "CONFIRM", null, string.Empty);
			return;
		}
		
		MessageBoxHelper.ShowMessageBoxKey_TwoButton ("ALERT", string.Format(Localization.instance.Get(messageKey), cost), "CANCEL", "CONFIRM", OnMessageBoxCallback_RefreshSpecialShop, string.Empty);
	}

	private void OnMessageBoxCallback_ShopEventFinished(int buttonIndex, string data)
	{
		// Button 0 is the single confirm button, and it closes the shop.
		if (buttonIndex == 0) {
			this.gameObject.SetActive(false);
			return;
		}
	}

	private void OnMessageBoxCallback_RefreshSpecialShop(int buttonIndex, string data)
	{
		// Button 1 is CONFIRM, because the buttons are passed as CANCEL then CONFIRM. The refresh
		// is sent for the shop GameHelper currently finds for the user, which can differ from
		// currentDataShop.
		if (buttonIndex == 1) {
			DataSpecialShop currentEventShop = GameHelper.GetAvailableSpecialShop(currentShopType, Root.Instance.UserInfo.Level, Root.Instance.UserInfo.LastDungeonID);
			if (currentEventShop != null) {
				Debug.LogError("OnMessageBoxCallback_RefreshSpecialShop : "+currentShopType.ToString()+", level : " + Root.Instance.UserInfo.LastDungeonID + ", shop.GetID() : "+ currentEventShop.GetID());
				NetworkManager.Instance.Call (OnNetworkCallback_RefreshSpecialShop, "ShopService.refreshSpecialShop", currentEventShop.GetID());
			} else {
				Debug.LogError("Not Exist AvailableSpecialShop : " + currentShopType.ToString() + ", level : " + Root.Instance.UserInfo.Level);
			}
		} 
	}
	
	private void OnClickTalkBox(GameObject go)
	{
		talkBox.SetActive (false);
	}

	private void OnNetworkCallback_GetSpecialShop(Hashtable data)
	{	
		if (data ["specialShop"] == null) {
			return;
		}
		// Replaces the whole cached shop table with the server's, then reads this type's shop and
		// refresh count from it.
		Root.Instance.UserInfo.SpecialShop = (Hashtable)data ["specialShop"];
		Hashtable shopData = Root.Instance.UserInfo.GetSpecialShop (currentShopType);
		
		currentDataShop = DataSpecialShop.GetByID ((uint)(long)shopData ["shopID"]);
		refreshCount = (int)(long)shopData ["refresh"];
		RefreshShopGoods (false);
		RefreshLabels();
		this.isUpdateNow = false;
		
		// An open buy window for a different shop ID is closed, because its goods belonged to the
		// replaced shop.
		UIBuyShopItemInfo window = UIWindowManager.Instance.GetUIWindowComponent<UIBuyShopItemInfo>("BuyShopItemInfo");
		if (window.gameObject.activeSelf == true && window.GetShopID() != this.currentDataShop.GetID())
		{
			window.gameObject.SetActive(false);
		}
	}

	private void OnNetworkCallback_RefreshSpecialShop(Hashtable data)
	{
		Root.Instance.UserInfo.SpecialShop = (Hashtable)data ["specialShop"];
		Hashtable shopData = Root.Instance.UserInfo.GetSpecialShop (currentShopType);
		currentDataShop = DataSpecialShop.GetByID ((uint)(long)shopData ["shopID"]);
		refreshCount = (int)(long)shopData ["refresh"];
		
		// The reply's goods field is the new balance of the currency that paid for the refresh,
		// chosen by shop type as in OnClickRefresh; the top menu is then told to redraw it.
		if (currentShopType == ESpecialShopType.Treasure) {
			Root.Instance.UserInfo.SkullRing = (int)(long)data ["goods"];
		} else if (currentShopType == ESpecialShopType.HeroTournament) {
			Root.Instance.UserInfo.Trophy = (int)(long)data ["goods"];
		} else if (currentShopType == ESpecialShopType.Guild) {
			Root.Instance.UserInfo.Silver = (int)(long)data ["goods"];
		} else if (currentShopType == ESpecialShopType.Arena) {
			Root.Instance.UserInfo.Gem = (int)(long)data ["goods"];
		} else {
			Root.Instance.UserInfo.SetCash((int)(long)data ["goods"]);
		}
		Messenger.Broadcast("OnRefreshTopMenu",MessengerMode.DONT_REQUIRE_LISTENER);
		RefreshLabels ();
		RefreshShopGoods ();
		this.OnTalkNPCScript (ETalkType.REFRESH);	
		this.isUpdateNow = false;
	}
}
