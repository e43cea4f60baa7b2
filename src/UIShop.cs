/*
 * Runs the shop screen as a tab state machine over Character, Item, Cash, VipRecharge and Package.
 * Awake sorts shop data into per-tab lists. OnEnable subscribes to messages, applies the daily
 * rebuy reset and refreshes the package list, the event notice and the VIP panel. SetShopState
 * switches tabs and rebuilds the tab's panel, whose line callbacks fill each UIShopItem from the
 * current list. Payment results arrive through messages and are matched against the static
 * selectedItem. VIP benefit browsing keeps its own level in benefitInfoLevel, clamped to 1–15.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIShop : FSM<UIShop.Tab>
{
	/// <summary>
	/// Range used by SetVIPInfo; a level outside it is reset to MIN_VIP_LEVEL, and the arrow
	/// buttons hide at each end.
	/// </summary>
	private const int MIN_VIP_LEVEL = 1;
	private const int MAX_VIP_LEVEL = 15;

    /// <summary>
    /// True while the benefit panel is shown instead of the tab contents; OnClickVIPBenefit toggles
    /// it.
    /// </summary>
    bool VIPBenefit = false;

    public enum Tab : int
    {
		Character = 0,
		Item,
		Cash,
		VipRecharge,
		Package,
		Max,
    }

	/// <summary>
	/// Starts at Max so the first SetShopState call always counts as a tab change.
	/// </summary>
	Tab currnetTab = Tab.Max;

	/// <summary>
	/// One list per tab from Character to VipRecharge (4 slots), indexed by the Tab value; Package
	/// items are held separately in listPackageShopInfo, and a tab with no items keeps a null slot.
	/// </summary>
	List<DataShop>[] listShopInfo = new System.Collections.Generic.List<DataShop>[((int)Tab.Max) - 1];

	/// <summary>
	/// Panels indexed by Tab value; BuildShopList checks the index against the array length before
	/// use.
	/// </summary>
	public XSUIDraggablePanelInventory[] penalList;

	/// <summary>
	/// Points at the listShopInfo entry for the current tab (not a copy), and RefreshShopList reads
	/// from it.
	/// </summary>
	List<DataShop> listCurrentShopInfo = new System.Collections.Generic.List<DataShop>();

	List<DataPackageShop> listPackageShopInfo = new List<DataPackageShop>();

	public XSUIState uiState;
	public GameObject currentVIPInfo;
    public GameObject VIPBenefitInfo;
	public GameObject btnBenefitRight;
	public GameObject btnBenefitLeft;
	public GameObject btnNoticeFlag;

	int benefitInfoLevel = 0;
	public UILabel labelVIPBenefit;

	public override void Awake()
	{
		base.Awake();

		Dictionary<uint, DataShop> dicDataShop = DataShop.GetDicDataShop();
		foreach(KeyValuePair<uint, DataShop> iter in dicDataShop)
		{
			UIShop.Tab tab = UIShop.Tab.Max;
			EShopCategory shopCat = (EShopCategory)iter.Value.GetCATEGORY();
			if(shopCat == EShopCategory.Character)			tab = UIShop.Tab.Character;
			else if(shopCat == EShopCategory.EquipItem)		tab = UIShop.Tab.Item;
			else if(shopCat == EShopCategory.Stamina)		tab = UIShop.Tab.VipRecharge;
			else if(shopCat == EShopCategory.PStamina)		tab = UIShop.Tab.VipRecharge;
			else if(shopCat == EShopCategory.Gold)			tab = UIShop.Tab.VipRecharge;
			else if(shopCat == EShopCategory.Cash)			tab = UIShop.Tab.Cash;

			// Categories that map to no tab keep Tab.Max, which is past the array, so those items
			// are dropped.
			if((int)tab >= listShopInfo.Length)	continue;

			if(listShopInfo[(int)tab] == null)	listShopInfo[(int)tab] = new System.Collections.Generic.List<DataShop>();
			
			listShopInfo[(int)tab].Add(iter.Value);
		}

		Debug.Log ("listPackageShopInfo count : " + listPackageShopInfo.Count);

		// Clears each tab's new-item marker at start.
		for(int i=0;i<tabs.Length;i++) {
			tabs[i].newObj.SetActive(false);
		}
	}

	void Start()
	{
		Debug.Log( this.name );

		// SetShopState also sets mStarted, so if a tab was chosen before Start runs, Start keeps
		// it instead of forcing Character.
		if(mStarted == false)
		{
			SetShopState(Tab.Character);
			mStarted = true;
		}
	}

	void Update()
	{
	}

	void OnEnable()
	{
		Messenger.AddListener( "SetVIPSlider", new Callback(SetVIPSlider) );
		Messenger.AddListener( "OnUpdateCompletion", new Callback(OnUpdateCompletion) );
		Messenger<string, string, bool>.AddListener("OnCompletePay", new Callback<string, string, bool>(OnCompletePay) );
		Messenger<string>.AddListener("OnFailedPay", new Callback<string>(OnFailedPay) );
		Messenger.AddListener( "OnRefreshPackage", new Callback(OnRefreshPackage) );

		Messenger<string>.Broadcast("PlaySound", "Shop", MessengerMode.DONT_REQUIRE_LISTENER);

		// Resets local rebuy counts once per day, with the reset hour read from server settings,
		// and stores the server time of the reset.
		bool isChangeDay = TimeHelper.IsChangeDay (RebuyInfo.updateDate, "rebuyDailyResetHour");
		if (isChangeDay) {
			Root.Instance.UserInfo.CountInitRebuyLocalInfo();
			RebuyInfo.updateDate = TimeHelper.GetServerCurrentTime();
		}
		UILabel label = GetLabel ("Init");
		int hour = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times","rebuyDailyResetHour");
		label.text = string.Format(Localization.Localize("UI_LABEL_SHOP_BUY_RESET_COUNT"), TimeHelper.GetTimeStringFromCurrentTimeByHour (hour));


		RefreshEvent();
		RefreshPackageList();
		ShowVipBenefit(false, Root.Instance.UserInfo.VipLevel);
		Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.LoginAndEnterShop);
		Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.EnterShop);
	}

	/// <summary>
	/// Rebuilds the package list from live entries that pass Root's condition check; it runs on
	/// each enable, so availability is recomputed whenever the shop opens.
	/// </summary>
	void RefreshPackageList()
	{
		if( null != listPackageShopInfo )
		{
			listPackageShopInfo.Clear();
		}
		
		Dictionary<uint, DataPackageShop> dicDataPackageShop = DataPackageShop.GetDicDataPackageShop();
		foreach(KeyValuePair<uint, DataPackageShop> iter in dicDataPackageShop)
		{
			if( iter.Value.GetSTATE() == (uint)EVisibleState.Live )
			{
				bool check = Root.Instance.CheckPackageCondition( iter.Value.GetID() );
				if(check == true)
				{
					listPackageShopInfo.Add( iter.Value );
				}
			}
		}
	}

	void RefreshEvent()
	{
		listCompletionInfo = Root.Instance.UserInfo.GetCompletionByCategory((int)ECompletionCategory.Event);
		// Keeps only PurchaseAdd event entries with rewardState 0; the notice shows the first
		// entry's rewardValue.
		listCompletionInfo = listCompletionInfo.FindAll(c => { return c.rewardState == 0 && c.type == (uint)ECompletionType.PurchaseAdd; } );

		btnNoticeFlag.SetActive(listCompletionInfo.Count > 0);
		if(listCompletionInfo.Count > 0)
		{
			UILabel label = this.GetControlComponent<UILabel>("labelDesc", btnNoticeFlag);
			if( null != label )
			{
				label.text = string.Format(Localization.instance.Get("UI_LABEL_CASH_PURCHASE_BONUS"), listCompletionInfo[0].rewardValue);
			}
		}
	}

	void OnUpdateCompletion()
	{
		RefreshEvent();
	}

	/// <summary>
	/// Removes the same five handlers added in OnEnable so a hidden shop receives no messages.
	/// </summary>
	void OnDisable()
	{
		Messenger.RemoveListener( "SetVIPSlider", new Callback(SetVIPSlider) );
		Messenger.RemoveListener( "OnUpdateCompletion", new Callback(OnUpdateCompletion) );
		Messenger<string, string, bool>.RemoveListener("OnCompletePay", new Callback<string, string, bool>(OnCompletePay) );
		Messenger<string>.RemoveListener("OnFailedPay", new Callback<string>(OnFailedPay) );
		Messenger.RemoveListener( "OnRefreshPackage", new Callback(OnRefreshPackage) );

		Messenger<string>.Broadcast("StopSound", "Shop", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	private bool isTutorialShopItem( uint id ){
		if( id >= 1420001 && id <= 1420002 ){
			return true;
		}
		return false;
	}

	/// <summary>
	/// For a player who has finished the tutorial, the Character tab drops shop ids 1420001 and
	/// 1420002. The list is then sorted so free items come first and ids ascend within each group.
	/// </summary>
	private void SortByFreeRebuy( Tab tab ){
		if( Root.Instance.UserInfo != null && Root.Instance.UserInfo.isCompleteTutorial && tab == Tab.Character ){
			for( uint i=1420001 ; i <= 1420002 ; i++ )
			{
				listShopInfo[(int)tab].Remove( DataShop.GetByID(i) );
			}
		}

		listShopInfo[(int)tab].Sort( 
			delegate(DataShop l, DataShop r){ 
				RebuyInfo leftInfo = Root.Instance.UserInfo.GetRebuyLocalInfo(l.GetID());
				RebuyInfo rightInfo = Root.Instance.UserInfo.GetRebuyLocalInfo(r.GetID());

				uint leftId = l.GetID();
				uint rightId = r.GetID();

				// Subtracting the larger id from a free item's id wraps the uint below the others.
				// For example, l=10 free and r=20 paid give leftId = 2^32−10; the difference cast
				// to int is −30, so l sorts first.
				uint compareVal = System.Math.Max(leftId, rightId);
				
				// Before the tutorial is done, "free" is decided by RebuyInfo.isFreeRebuy on the
				// item; afterwards by the player's rebuy record.
				if( Root.Instance.UserInfo != null && Root.Instance.UserInfo.isCompleteTutorial == false ){
					if( RebuyInfo.isFreeRebuy(l) ){
						leftId -= compareVal;
					}
					
					if( RebuyInfo.isFreeRebuy(r) ){
						rightId -= compareVal;
					}
				}
				else{
					if( leftInfo.canBePurchasedForFree(leftId) ){
						leftId -= compareVal;
					}
					
					if( rightInfo.canBePurchasedForFree(rightId) ){
						rightId -= compareVal;
					}
				}
				return (int)(leftId - rightId);
			} 
		);
	}

	private Tab currnetTabState = Tab.Max;

	float currentDayCheck = 1.0f;

	List<CompletionInfo> listCompletionInfo = new List<CompletionInfo>();

    [System.Serializable]
    public class ShopTap
    {
	    public UICheckbox checkbox;
	    public GameObject newObj;
    }
    public ShopTap[] tabs;

	bool mStarted = false;

	/// <summary>
	/// Tab switching, the state-machine change and the checkbox only happen on a real change, but
	/// the VIP slider and the list are rebuilt on every call.
	/// </summary>
	public void SetShopState( Tab tab )
	{
		if( currnetTab != tab )
		{
			currnetTab = tab;
			ChangeState(tab);

			uiState.SetActive(tab.ToString());

            CheckOn(tab);
		}

		SetVIPSlider();
			
		BuildShopList();

		mStarted = true;
	}
	
	public void SetShopStateByCurrent()
	{
		Tab tab = this.currnetTab;
		
		// Falls back to Character when no valid tab has been chosen yet, such as the initial Max.
		if(tab < 0 || tab >= Tab.Max)
		{
			tab = Tab.Character;
		}
		
		SetShopState(tab);
	}

    private void CheckOn(Tab tab)
    {
        tabs[(int)tab].checkbox.isChecked = true;
    }

	void OnRestrictList(){
		if( Root.Instance.UserInfo != null && Root.Instance.UserInfo.isCompleteTutorial == false && Root.Instance.tutorialUIManager != null ){
			// Only during the tutorial: gives the tutorial manager the current panel and its item
			// count, taken from the package list on the Package tab.
			Root.Instance.tutorialUIManager.RestrictShopList( penalList[(int)CurrentState], CurrentState == Tab.Package ? listPackageShopInfo.Count : listShopInfo[(int)CurrentState].Count );
		}
	}

	void BuildShopList()
	{
		if(CurrentState == Tab.Package)
		{
			if( null == listPackageShopInfo )
				return;

			if((int)CurrentState < penalList.Length)
			{
				penalList[(int)CurrentState].BuildInventory(listPackageShopInfo.Count, RefreshPackageShopList, this.gameObject, OnRestrictList, null);
			}
		}
		else
		{
			// A tab whose listShopInfo slot stays null builds nothing; otherwise the list is
			// sorted in place before the panel reads it.
			listCurrentShopInfo = listShopInfo[(int)CurrentState];
			if( null == listCurrentShopInfo )
				return;

			if((int)CurrentState < penalList.Length)
			{
				SortByFreeRebuy(CurrentState);

				penalList[(int)CurrentState].BuildInventory(listCurrentShopInfo.Count, RefreshShopList, this.gameObject, OnRestrictList, null);
			}
		}
	}

	//UpdateVIP
	public void SetVIPSlider()
	{
		UILabel vipLevel = this.GetLabel("VIPLevel", currentVIPInfo);
		UISlider userExp = this.GetSlider("UserExp", currentVIPInfo);
		UILabel vipExp = this.GetLabel("VIPExp", currentVIPInfo);

		vipLevel.text = "VIP " + Root.Instance.UserInfo.VipLevel;

		if(Root.Instance.UserInfo.VipExp >= Root.Instance.UserInfo.GetMaxVipLevelExp())
		{
			//max
			userExp.gameObject.GetComponent<XSUIAnimatedSlider>().Setup(1, 1, 1);
			vipExp.text = "Max";
		}
		else
		{
			DataBalance data = DataBalance.GetByEnumID("USER_VIP_EXP");
			
			// Converts cumulative thresholds into progress within the current level. If level 2's
			// threshold is 300, level 1's is 100 and exp is 150, the bar shows 50/200; level 0
			// uses zero as the base.
			int lv = data.GetLEVEL(Root.Instance.UserInfo.VipLevel) - (Root.Instance.UserInfo.VipLevel <= 0 ? 0 : data.GetLEVEL(Root.Instance.UserInfo.VipLevel-1));
			int vipExpCur = Root.Instance.UserInfo.VipExp - (Root.Instance.UserInfo.VipLevel <= 0 ? 0 : data.GetLEVEL(Root.Instance.UserInfo.VipLevel-1));
			
			userExp.gameObject.GetComponent<XSUIAnimatedSlider>().Setup(vipExpCur, lv, vipExpCur);	
			vipExp.text = vipExpCur + "/" + lv.ToString();
		}		
	}

	/// <summary>
	/// Refreshes the shop list.
	/// </summary>
	/// <param name="line">Line.</param>
	void RefreshShopList(XSUIDraggablePanelInventory.Line line)
	{
		for(int i = 0; i < line.go.Length; i++)
		{
			// Same slot-to-index mapping as the other line callbacks: line.idx times slots per
			// line plus the slot number.
			int index = line.idx * line.go.Length + i;
			if(index < listCurrentShopInfo.Count)
			{
				line.go[i].SetActive(true);
				// The object name carries the shop id, and shopItemID is set after SetRebuy.
				line.go[i].name =  listCurrentShopInfo[index].GetID().ToString();
				UIShopItem item = line.go[i].GetComponent<UIShopItem>();
				RefreshShopItem(item, listCurrentShopInfo[index]);
				item.SetRebuy();
				item.shopItemID = listCurrentShopInfo[index].GetID();
			}			
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	void RefreshPackageShopList( XSUIDraggablePanelInventory.Line line)
	{
		for(int i = 0; i < line.go.Length; i++)
		{
			int index = line.idx * line.go.Length + i;
			if(index < listPackageShopInfo.Count)
			{
				line.go[i].SetActive(true);
				line.go[i].name =  listPackageShopInfo[index].GetID().ToString();
				UIShopItem item = line.go[i].GetComponent<UIShopItem>();
				RefreshPackageShopItem(item, listPackageShopInfo[index]);
				item.shopItemID = listPackageShopInfo[index].GetID();
			}			
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}


	void RefreshShopItem(UIShopItem item, DataShop data)
	{
		item.state = data.GetCATEGORY();
		
		item.labelName.text = data.GetNAME();
		item.labelCost.text = item.GetShopCost( data );

		// Stamina items show COST times VALUE, e.g. cost "5" and value "10" show 50; if either
		// fails to parse, the GetShopCost text stays.
		if(item.state == (uint)EShopCategory.Stamina || item.state == (uint)EShopCategory.PStamina)
		{
			int costBase = 0;
			if(int.TryParse(data.GetCOST(), out costBase) == true)
			{
				int valueBase = 0;
				if(int.TryParse(data.GetVALUE(), out valueBase) == true)
				{
					item.labelCost.text = (costBase*valueBase).ToString();
				}
			}
		}

		if(item.state != (uint)EShopCategory.Character)
		{
			item.spriteNation.gameObject.SetActive(false);
			item.spriteItem.gameObject.SetActive(true);
			
			item.spriteItem.spriteName = data.GetICON();
			item.spriteItem.MakePixelPerfect();
		}
		else
		{
			item.spriteItem.gameObject.SetActive(false);
			item.spriteNation.gameObject.SetActive(true);
			
			item.spriteNation.spriteName = data.GetICON();
			item.spriteNation.MakePixelPerfect();
		}

		item.spriteCost.gameObject.SetActive(true);
		
		string spriteName = string.Empty;
		// Dollar prices hide the currency icon; any type not listed leaves the sprite name empty.
		switch((EGoodsType)data.GetCOST_TYPE())
		{
		case EGoodsType.Dollar:
			item.spriteCost.gameObject.SetActive(false);
			break;
		case EGoodsType.Cash:		spriteName = "Cash";			break;
		case EGoodsType.Gold:		spriteName = "Coin";			break;
		case EGoodsType.AllyPoint:	spriteName = "AllyPoint";		break;
		case EGoodsType.SkullRing:	spriteName = "SkullRing";		break;
		case EGoodsType.Trophy: 	spriteName = "Trophy"; 			break;
		case EGoodsType.Silver:		spriteName = "Silver";			break;
		case EGoodsType.Gem:		spriteName = "Gem";				break;
		}

		item.spriteCost.spriteName = spriteName;
		item.spriteCost.MakePixelPerfect();

		item.btnBuy.gameObject.SetActive(true);

		//네이션 보유중인 경우 비활성화
		if(data.GetCATEGORY() == (uint)EShopCategory.Nation)
		{
			// Nation items store the nation number in VALUE; an owned nation hides the buy button.
			ENation nation = (ENation)int.Parse(data.GetVALUE());

			if(Root.Instance.UserInfo.HaveNation(nation) == true)
				item.btnBuy.gameObject.SetActive(false);
		}

		string bonus = data.GetBONUS();
		int bonusVal = 0;
		// The bonus badge appears only when BONUS parses to a positive integer.
		if(int.TryParse(bonus, out bonusVal) == true && bonusVal>0)
		{
			item.goBonus.SetActive(true);

			UILabel label = this.GetControlComponent<UILabel>("labelDesc", item.goBonus);
			if( null != label )
			{
				label.text = string.Format(Localization.instance.Get("UI_LABEL_SHOP_CASH_BONUS"), bonus);
			}
		}
		else
		{
			item.goBonus.SetActive(false);
		}
	}

	void RefreshPackageShopItem(UIShopItem item, DataPackageShop data)
	{
		bool bIsShowPackage = Root.Instance.IsShowPackageItem( data.GetID() );

		item.state = (uint)EShopCategory.Package;
		
		item.labelName.text = data.GetNAME();

		// Package rows show no price; the cost label says either "show" or "sold out", depending
		// on IsShowPackageItem.
		if( true == bIsShowPackage )
		{
			item.labelCost.text = Localization.Localize("UI_LABEL_SHOP_ITEM_SHOW");
		}
		else
		{
			item.labelCost.text = Localization.Localize("UI_LABEL_SHOP_ITEM_SELLOUT");
		}

		item.spriteNation.gameObject.SetActive(false);
		item.spriteItem.gameObject.SetActive(false);


		// The image download runs as a coroutine on the shop, so it stops if the shop object is
		// deactivated.
		StartCoroutine(item.DownloadImage());

		item.spriteCost.gameObject.SetActive(false);
		
		item.btnBuy.gameObject.SetActive(true);
	}

	void SetVIPInfo(int vipLevel)
	{
		// Out-of-range levels, including level 0 or a value reached by stepping past an end, reset
		// to MIN_VIP_LEVEL.
		if(vipLevel < MIN_VIP_LEVEL || vipLevel > MAX_VIP_LEVEL)
			vipLevel = MIN_VIP_LEVEL;

		btnBenefitLeft.SetActive(true);
		btnBenefitRight.SetActive(true);

		UILabel labelTitle = this.GetLabel("VIPTitle", VIPBenefitInfo);
        UILabel labelDesc = this.GetLabel("VIPDesc", VIPBenefitInfo);
		UILabel labelPrev = this.GetLabel("VIPBenefit", btnBenefitLeft);
		UILabel labelNext = this.GetLabel("VIPBenefit", btnBenefitRight);

		labelTitle.text = string.Format(Localization.instance.Get("UI_LABEL_VIPBENEFIT_TITLE"), vipLevel.ToString());
		// Looks up a two-digit description key, e.g. level 3 gives "DESC_VIP03".
		string dataKey = "DESC_VIP" + string.Format("{0:D2}", vipLevel);
        labelDesc.text = DatabaseHelper.OnLocalization(dataKey);

		labelPrev.text = "<< " + (vipLevel-1) + "VIP";
		labelNext.text = "VIP" + (vipLevel+1) + " >>";


        //VIP min / max level
		if(vipLevel == MIN_VIP_LEVEL)
		{
			btnBenefitLeft.SetActive(false);
		}
		else if(vipLevel == MAX_VIP_LEVEL)
		{
			btnBenefitRight.SetActive(false);
		}
	}

    public void ShowVipBenefit(bool show, int vipLevel)
    {
        // Swaps the tab area and the benefit panel and flips the button caption; the benefit text
        // is refreshed for vipLevel either way.
        uiState.gameObject.SetActive(!show);
        VIPBenefitInfo.SetActive(show);

		labelVIPBenefit.text = (show == false) ? Localization.instance.Get("UI_LABEL_VIPBENEFIT") : Localization.instance.Get("UI_LABEL_VIPBENEFIT_EXIT");

        VIPBenefit = show;
		SetVIPInfo(vipLevel);
    }


	void OnRefreshPackage()
	{
		// Redraws the selected row only when it is a package item, since package data uses its own
		// table.
		if( null != selectedItem && selectedItem.state == (uint)EShopCategory.Package )
		{
			DataPackageShop data = DataPackageShop.GetByID( selectedItem.shopItemID );
			RefreshPackageShopItem(selectedItem, data);
		}
	}

	void OnCompletePay(string purchaseData, string itemID, bool isPackage)
	{
		// Package purchases are not handled here; this path only completes DataShop purchases.
		if( true == isPackage )
		{
			return;
		}

		Dictionary<uint, DataShop> dicDataShop = DataShop.GetDicDataShop();
		DataShop dataShop;

		if( null != selectedItem && dicDataShop.TryGetValue(selectedItem.shopItemID, out dataShop) == true)
		{
			if(dataShop == null)
			{
				Debug.LogError("PayError!!!!!!!!!!!!!!!!!!!!! ShopItemID = " + selectedItem.shopItemID );
			}

			string storeKey = string.Empty;
			// The expected product key depends on the store build type and is only chosen on
			// Android.
			if(Application.platform == RuntimePlatform.Android)
			{
				if(Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay)
				{
					storeKey = dataShop.GetGOOGLE_STORE_KEY();
				}
				else if(Root.Instance.buildSettings.storeType == BuildSettings.StoreType.TStore)
				{
					storeKey = dataShop.GetT_STORE_KEY();
				}
				else
					Debug.LogError("Check Store Type!!!!");
			}

			// The purchase is applied only when the store's item id matches the selected item's
			// key; otherwise loading is hidden and a failure box is shown.
			if(storeKey == itemID)
			{
				Debug.Log ("[Pay storeKey] : " + storeKey);
				Debug.Log ("[Pay Success]");
				Debug.Log ("[itemID] : " + itemID);
				
				selectedItem.BuyCash( purchaseData );
			}
			else
			{
				Debug.LogError("PayError!!!!!!!!!!!!!!!!!!!!! itemID != storeKey = " + itemID + " != " + storeKey);
				Root.Instance.CommonUIManager.HideServerLoading();
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_PAY_FAIL", "CONFIRM");
			}
		}
		else
		{
			Root.Instance.CommonUIManager.HideServerLoading();

			Debug.LogError("PayError!!!!!!!!!!!!!!!!!!!!! ShopItemID = " + (null != selectedItem ? selectedItem.shopItemID.ToString() : "null"));

			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_PAY_FAIL", "CONFIRM");
		}
	}

	/// <summary>
	/// Only logs and hides the loading indicator; the selection is kept.
	/// </summary>
	void OnFailedPay(string error)
	{
		if( null != selectedItem )
		{
			Debug.LogError("[Pay Error] : " + selectedItem.shopItemID + " : " + error );
		}
		else
		{
			Debug.LogError("[Pay Error] : OnFailedPay SelectedItem is NULL " + error );
		}

		Root.Instance.CommonUIManager.HideServerLoading();
	}


	//Handler
	void OnClickBack(GameObject go)
	{
		Debug.Log("UIShop::OnClickBack()");

		this.gameObject.SetActive(false);
	}

	void OnClickTabNation(GameObject go)
	{
	}

	void OnClickTabCharacter(GameObject go)
	{
		SetShopState(Tab.Character);
	}

	void OnClickTabItem(GameObject go)
	{
		SetShopState(Tab.Item);
	}

    void OnClickTabVipRecharge(GameObject go)
    {
        SetShopState(Tab.VipRecharge);
    }

	void OnClickTabCash(GameObject go)
	{
		SetShopState(Tab.Cash);
	}

	void OnClickTabPackage(GameObject go)
	{
		SetShopState(Tab.Package);
	}

	void OnClickVIPBenefit(GameObject go)
	{
		// Each opening starts browsing from the player's own VIP level.
		benefitInfoLevel = Root.Instance.UserInfo.VipLevel;

		ShowVipBenefit(!VIPBenefit, benefitInfoLevel);
	}

	void OnClickBenefitLeft(GameObject go)
	{
		// Stepping past level 1 or 15 is caught by the clamp in SetVIPInfo, and the arrow buttons
		// are hidden at those ends.
		benefitInfoLevel--;
		SetVIPInfo(benefitInfoLevel);
	}

	void OnClickBenefitRight(GameObject go)
	{
		benefitInfoLevel++;
		SetVIPInfo(benefitInfoLevel);
	}

	/// <summary>
	/// Static, so it is shared by every UIShop instance; this class only reads it to tie payment
	/// and refresh messages to a row.
	/// </summary>
	public static UIShopItem selectedItem = null;

	public GameObject btnEvent;
	public GameObject popupEvent;
	public XSUIDraggablePanelInventory panelEvent;
	public UILabel labelEmptyEvent;

	private void OnClickEvent(GameObject go)
	{
		popupEvent.gameObject.SetActive(true);
		RefreshEvent();

		// Refreshes the event list first so the popup and the notice flag use the same entries;
		// the empty label shows when none remain.
		panelEvent.BuildInventory(listCompletionInfo.Count, OnRefreshEventItem, this.gameObject, null, null);

		labelEmptyEvent.gameObject.SetActive(listCompletionInfo.Count <= 0);
	}

	void OnRefreshEventItem(XSUIDraggablePanelInventory.Line line)
	{
		for(int i = 0; i < line.go.Length; i++)
		{
			int index = line.idx * line.go.Length + i;
			if(index < listCompletionInfo.Count)
			{
				line.go[i].name =  listCompletionInfo[index].id.ToString();
				line.go[i].SetActive(true);
				
				UILabel labelTitle = this.GetControlComponent<UILabel>("labelTitle", line.go[i]);
				if( null != labelTitle )
				{
					labelTitle.text = listCompletionInfo[index].dataCompletion.GetNAME();
				}
				
				UILabel labelDesc = this.GetControlComponent<UILabel>("labelDesc", line.go[i]);
				if( null != labelDesc )
				{
					labelDesc.text = listCompletionInfo[index].dataCompletion.GetDESC();
				}
			}			
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	void OnNetworkCallback_Rebuy( System.Collections.Hashtable result ) {
		// Stores the server's new rebuy string, then asks the current tab's panel to rerun its
		// registered function so it can redraw with the new data.
		string newRebuy = (string)result["rebuy"];
		Debug.Log("OnNetworkCallback_Rebuy : " + newRebuy);
		Root.Instance.UserInfo.Rebuy = newRebuy;

		penalList[(int)CurrentState].callRegisteredFuntion();
	}

}
