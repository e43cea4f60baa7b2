/*
 * Shows one package-shop offer and runs its purchase. Setting ID loads the package row, keeps only
 * the item keys that the current Android store can sell, and flags a change. The state machine
 * then downloads the background, fills the layout and slots, and idles. A purchase goes through a
 * confirmation box, an optional guest warning, a server pre-check, the store payment, the
 * OnCompletePay message, and a final server buy call. The reply to that buy call records the
 * package and closes the window. selectedItemID carries the chosen item across these asynchronous
 * steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;  //정규식

public class UIPackageShop : FSM<UIPackageShop.State>
{
    /// <summary>
    /// States advance DownloadBackground → Initialize → Idle through ChangeState;
    /// DownloadBackground jumps straight to Idle when nothing has changed since the last build.
    /// </summary>
    public enum State
    {
        DownloadBackground,
        Initialize,
        Idle,
    }

    /// <summary>
    /// Children of the active layout's Grid, collected in OnState_Initialize; SetPackage writes
    /// item i into slots[i], so the Grid needs at least as many children as there are items.
    /// </summary>
    List<GameObject> slots = new List<GameObject>();
    public List<DataShop> packageData = new List<DataShop>();
    bool showPopupCheck = true;
    /// <summary>
    /// Item enum IDs from the package row that have a key for the current store; their count picks
    /// the layout and is put into the background URL.
    /// </summary>
    private List<string> items = new List<string>();

    /// <summary>
    /// Shop ID of the item the player confirmed; set in OnMessageBoxCallback_BuyPackageItem and
    /// read by every later purchase step and callback.
    /// </summary>
    private uint selectedItemID;
    private DataPackageShop data;
    public uint ID
    {
        set
        {
            // Only a different ID reloads data; setting the same ID again leaves isChanged as it
            // is, so reopening shows the layout already built without a new download.
            if ( packageShopID != value)
            {
                data = DataPackageShop.GetByID( value);
                if( data != null)
                {
                    Debug.Log("items" + data.GetITEMS());
                    // ITEMS is a ';'-separated list of enum IDs, e.g. "A;B;C" gives three
                    // candidates before store filtering.
                    items = GetPlatformItems( data.GetITEMS().Split(';'));
                }
                packageShopID = value;
                // Cleared at the end of OnState_Initialize once the view has been rebuilt.
                isChanged = true;
            }
        }
    }

    private bool isChanged;
    private uint packageShopID;

    public XSUIState stateItemCount;
    public XSUIState stateRebuyType;
    public UILabel labelTitle;
    public UILabel labelDesc;
    public DownloadTexture downTex;
    public GameObject loading;
    void OnEnable()
    {
        // Added here and removed in OnDisable, so payment listeners do not pile up over repeated
        // openings.
        Messenger<string, string, bool>.AddListener("OnCompletePay", OnCompletePay);
        Messenger<string>.AddListener("OnFailedPay", OnFailedPay);
        
        StartFSM();
        // The close checkbox is reset to unchecked on every open, so OnCheckClose reacts to a
        // fresh tick.
        UICheckbox checkbox = transform.FindChild("Func").FindChild("btnClose").GetComponent<UICheckbox>();
        if( checkbox != null)
        {
            if( checkbox.isChecked == true)
            {
                checkbox.isChecked = false;
            }
        }
    }

    void OnDisable()
    {
        EndFSM();
        Messenger<string, string, bool>.RemoveListener("OnCompletePay", OnCompletePay);
        Messenger<string>.RemoveListener("OnFailedPay", OnFailedPay);
    }

    /// <summary>
    /// Looks up each named child under this object and toggles it; names that are not found are
    /// skipped.
    /// </summary>
    private void ActiveObjects(string[] names, bool active)
    {
        for (int i = 0, imax = names.Length; i < imax; ++i)
        {
            GameObject obj = GetControlGameObject(names[i], gameObject);
            if (obj != null)
            {
                obj.SetActive(active);
            }
        }
    }

    /// <summary>
    /// Hides the info parts and shows the loading indicator while the background downloads, then
    /// moves to Initialize. With unchanged data it goes straight to Idle. With no package row it
    /// stops the FSM and closes the window.
    /// </summary>
    IEnumerator OnState_DownloadBackground()
    {
        if( data != null)
        {
            if ( isChanged == true)
            {
                ActiveObjects(new string[] { "Info", "RebuyType", "ItemCount" }, false);
                loading.SetActive( true);
                // The background URL is a format string whose {0} gets the item count, e.g. 3
                // items put "3" there, so each layout size can have its own image.
                downTex.url = string.Format( data.GetBACKGRUOND_URL(), items.Count.ToString());
                Debug.Log( "[UIPackageShop] url = " + downTex.url);
                // An active downloader is started directly; an inactive one is only activated
                // here.
                if( downTex.gameObject.activeSelf == true)
                {
                    StartCoroutine( downTex.DownloadURLTexture());
                }
                else
                {
                    downTex.gameObject.SetActive( true);
                }
                
                // Polls once per frame until the downloader reports the texture loaded; until then
                // the loading indicator stays up.
                while(downTex.isLoadedTexture == false)
                {
                    yield return null;
                }
                loading.SetActive( false);
                ChangeState( State.Initialize, false);
            }
            else
            {
                ChangeState( State.Idle, false);
            }
        }
        else
        {
            Debug.LogError( "Not Exist PackageShop ID : " + packageShopID);
            EndFSM();
            gameObject.SetActive( false);
        }

        // Keeps the coroutine alive until the FSM has switched to another state.
        while (IsNotChangedState == true)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Fills title, description and rebuy text, activates the layout named after the item count,
    /// collects its slots and fills them, then clears isChanged and moves to Idle.
    /// </summary>
    IEnumerator OnState_Initialize()
    {
        ActiveObjects(new string[] { "Info", "RebuyType", "ItemCount" }, true);
        labelTitle.text = data.GetNAME();
        this.labelDesc.text = data.GetDESC();

        // 재구매 타입
        EPackageShopRebuyType type = (EPackageShopRebuyType)data.GetREBUY_TYPE();
        // stateRebuyType has children named after EPackageShopRebuyType values; the chosen one
        // supplies the label for the rebuy description.
        GameObject typeObj = stateRebuyType.SetActive(type.ToString());
        UILabel labelDesc = GetControlComponent<UILabel>("Label", typeObj);
        if (labelDesc != null)
        {
            labelDesc.text = data.GetREBUY_DESC();
        }

        slots.Clear();
        // 패키지 아이템 개수
        GameObject obj = stateItemCount.SetActive(items.Count.ToString());
        if (obj != null)
        {
            Transform trans = obj.transform.FindChild("Grid");
            for (int i = 0, imax = trans.childCount; i < imax; ++i)
            {
                slots.Add( trans.GetChild(i).gameObject);
            }
        }
        SetPackage();
        isChanged = false;
        ChangeState( State.Idle, false);

        while(IsNotChangedState == true)
        {
            yield return null;
        }
    }

    IEnumerator OnState_Idle()
    {
        while (IsNotChangedState == true)
        {
            yield return null;
        }
    }

    void Start () {
    
    }

    void Update()
    {

    }

    /// <summary>
    /// Keeps an item only on Android and only when its row has a key for the configured store
    /// (GooglePlay or TStore); on other platforms or store types the result is empty.
    /// </summary>
    private List<string> GetPlatformItems(string[] items)
    {
        List<string> _items = new List<string>();
        for (int i = 0; i < items.Length; ++i)
        {
            var data = DataShop.GetByEnumID(items[i]);
            Debug.Log("item : " + items[i]);
            if( Application.platform == RuntimePlatform.Android)
            {
                if(Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay && data.GetGOOGLE_STORE_KEY() != null)
                {
                    _items.Add(items[i]);
                }else if( Root.Instance.buildSettings.storeType == BuildSettings.StoreType.TStore && data.GetT_STORE_KEY() != null)
                {
                    _items.Add(items[i]);
                }
            }
        }
        return _items;
    }

    /// <summary>
    /// Builds the price text that is shown on a slot and also sent to the server in BuyPackage.
    /// </summary>
    private string GetShopCost(DataShop dataShop)
    {
        string cost = string.Empty;
        if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay)
        {
            // GooglePlay prefers the localized price from the store's SKU details; without them it
            // falls back to ANDROID_COST, split by ';'.
            var skuDetail = ExosAndroidManager.instance.GetSkuDetail(dataShop.GetGOOGLE_STORE_KEY());
            Debug.LogError(dataShop.GetGOOGLE_STORE_KEY());
            if( skuDetail == null)
            {
                Debug.LogError("GetSkuDetail detail == null , " + dataShop.GetGOOGLE_STORE_KEY());
                var costSplit = dataShop.GetANDROID_COST().Split(';');
                var countryCode = Root.Instance.UserInfo.CountryCode.ToLower();
                // The country code picks the column: "kr" → 0, "ph" → 1, anything else → 2, so
                // ANDROID_COST needs three entries for this path.
                switch (countryCode)
                {
                    case "kr":
                        cost = costSplit[0];
                        break;

                    case "ph":
                        cost = costSplit[1];
                        break;

                    default:
                        cost = costSplit[2];
                        break;
                }
            }else
            {
                cost = skuDetail.price;
                Debug.LogError("GetSkuDetail detail : " + skuDetail.price);
            }
        }
        else if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.TStore)
        {
            string[] valSplit = dataShop.GetANDROID_COST().Split(';');
            // TStore strips every non-digit from the first ANDROID_COST entry and adds ten percent
            // with integer division, e.g. "1,100" → 1100 + 110 = 1210 → "1,210"; an entry with no
            // digits makes int.Parse throw.
            string price = Regex.Replace(valSplit[0], @"\D", string.Empty);
            int priceInt = int.Parse(price);
            int newPriceInt = priceInt + priceInt / 10;
            cost = string.Format("\\ {0}", newPriceInt.ToString("#,##0"));
        }
        else if (Root.Instance.buildSettings.storeType != BuildSettings.StoreType.OneStore)
        {
            cost = dataShop.GetCOST();
        }
        return cost;
    }

    //생성한 슬롯에 정보 적용시켜주기
    void SetPackage()
    {
        for (int i = 0; i < items.Count; ++i)
        {
            DataShop dataShop = DataShop.GetByEnumID(items[i]);
            slots[i].name = dataShop.GetID().ToString();

            Transform infoTrans = GameObjectHelper.Search(slots[i].transform, "Info");
            if (infoTrans != null)
            {
                Transform labelDescObj = GameObjectHelper.Search(infoTrans, "LabelDesc");
                if (labelDescObj != null)
                {
                    UILabel labelDesc = labelDescObj.gameObject.GetComponent<UILabel>();
                    if (labelDesc != null)
                    {
                        labelDesc.text = dataShop.GetDESC();
                    }
                }

                Transform labelObj = GameObjectHelper.Search(infoTrans, "Label");
                if (labelObj != null)
                {
                    UILabel labelCost = labelObj.gameObject.GetComponent<UILabel>();
                    if (labelCost != null)
                    {
                        labelCost.text = GetShopCost(dataShop);
                    }
                }

                Transform labelDcObj = GameObjectHelper.Search(infoTrans, "LabelDC");
                if( labelDcObj != null)
                {
                    UILabel labelDC = labelDcObj.gameObject.GetComponent<UILabel>();
                    if (labelDC != null)
                    {
                        if( dataShop.GetDC() != null)
                        {
                            // DC is a fraction, e.g. "0.2" shows "20%"; an unparsable value shows
                            // "0%" because TryParse leaves 0.
                            float value = 0.0f;
                            float.TryParse(dataShop.GetDC(), out value);
                            labelDC.text = string.Format( "{0}%", (int)(value * 100.0f));
                        }else
                        {
                            labelDC.text = string.Empty;
                        }
                    }
                }
            }


        }
    }

    //서버에 패키지 구매를 요청하기
    private void BuyPackage(string purchaseData)
    {
        // Runs after a verified store payment. It attaches VIP completion checks for the level
        // this item's VIP points would reach, then asks the server to record the purchase with the
        // receipt data and the displayed cost.
        Debug.Log("PackageID : " + selectedItemID);

        string comp =   string.Empty;
        Dictionary<uint, DataShop> shopData = DataShop.GetDicDataShop();
        DataShop dataShop;
        shopData.TryGetValue(selectedItemID, out dataShop);

        int VipPoint = dataShop.GetVIP_POINT();
        // The level comes from current VIP experience plus the item's points, i.e. the level after
        // the purchase.
        int CurLv = GameHelper.CalculateLevel(1100012, Root.Instance.UserInfo.VipExp + VipPoint);
        string vipLevelBenefit = CompletionHelper.checkCompletion(ECompletionType.VipLevelBenefit, CurLv.ToString());
        
        // Non-empty completion strings are joined with ';'; comp starts empty, so the first one is
        // added without a separator.
        if (vipLevelBenefit != string.Empty)
        {
            if (comp != string.Empty)
                comp += ";";
            comp += vipLevelBenefit;
        }

        string vipLevelAchieve = CompletionHelper.checkCompletion(ECompletionType.VipLevelAchieve, CurLv.ToString());
        if (vipLevelAchieve != string.Empty)
        {
            if (comp != string.Empty)
                comp += ";";
            comp += vipLevelAchieve;
        }

        if(comp != string.Empty)
        {
            // Duplicates are removed and the list is added as a payload before the buyPackage call
            // below.
            comp = CompletionHelper.Distinct( comp);
            NetworkManager.Instance.AddPayload("checkCompletions", new object[] { comp });
            
        }

        string cost = GetShopCost(dataShop);
        Debug.Log("Use Cost : " + cost);
        NetworkManager.Instance.Call(OnNetworkCallback_BuyPackage, "ShopService.buyPackage", new object[] { selectedItemID, purchaseData, cost });
    }

    private void OnCompletePay( string purchaseData, string itemID, bool isPackage)
    {
        // Payment messages for purchases that are not packages are ignored here.
        if( isPackage == false)
        {
            return;
        }
        Dictionary<uint, DataShop> shopData = DataShop.GetDicDataShop();
        DataShop shop;
        if( shopData.TryGetValue(selectedItemID, out shop) == true)
        {
            if(shop == null)
            {
                Debug.LogError("PayError!!!!!!!!!!!!!!!!!!!!! ShopItemID = " + selectedItemID);
            }
            string key = string.Empty;
            // The expected key comes from the selected item's row for the current store; off
            // Android the key stays empty and matches only an empty itemID.
            if( Application.platform == RuntimePlatform.Android)
            {
                if ( Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay)
                {
                    key = shop.GetGOOGLE_STORE_KEY();
                }else if( Root.Instance.buildSettings.storeType == BuildSettings.StoreType.TStore)
                {
                    key = shop.GetT_STORE_KEY();
                }else
                {
                    Debug.LogError("Check Store Type!!!!");
                }
                
            }
            // Only a payment whose product ID equals the selected item's store key goes on to the
            // server; a mismatch hides the loading indicator and shows the pay-failed message.
            if( key == itemID)
            {
                Debug.Log("[Pay storeKey] : " + key);
                Debug.Log("[Pay Success] : " + purchaseData);
                Debug.Log("[itemID] : " + itemID);
                BuyPackage(purchaseData);
            }else 
            {
                Debug.LogError("PayError!!!!!!!!!!!!!!!!!!!!! itemID != storeKey = " + itemID + " != " + key);
                Root.Instance.CommonUIManager.HideServerLoading();
                MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_PAY_FAIL", "CONFIRM", null, string.Empty);
            }
        }else
        {
            Root.Instance.CommonUIManager.HideServerLoading();
            Debug.LogError("PayError!!!!!!!!!!!!!!!!!!!!! ShopItemID = " + selectedItemID);
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_PAY_FAIL", "CONFIRM", null, string.Empty);
        }
    }

    private void OnFailedPay( string error)
    {
        // Only logs and hides the loading indicator; no message box is shown.
        Debug.LogError("[Pay Error] : " + error);
        Root.Instance.CommonUIManager.HideServerLoading();
    }

    private void OnClickItemSlot(GameObject go)
    {
        // The slot name holds the shop ID set in SetPackage and travels as the message box data.
        MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "UI_MSG_BUY_PACKAGEITEM", "NO", "YES", OnMessageBoxCallback_BuyPackageItem, go.name);
    }

    void OnClickBack(GameObject go)
    {
        StopCoroutine( downTex.DownloadURLTexture());
        gameObject.SetActive(false);
    }

    void OnCheckClose( UICheckbox checkbox)
    {
        // Ticking the box stores this package ID in the popup setting and closes the window;
        // unticking does nothing.
        if( checkbox.isChecked == true)
        {
            SettingPrefs.Instance.CheckShowPackagePopupCheck((int)packageShopID);
            gameObject.SetActive( false);
        }
    }

    void OnMessageBoxCallback_BuyPackageItem(int buttonIndex, string data)
    {
        if(buttonIndex == (int)MessageBox.Button.Right)
        {
            Debug.Log("BuyPackageItem" + "  " + data);
            // Stored before any further prompt so that later callbacks know which item is being
            // bought; a non-numeric slot name makes uint.Parse throw.
            selectedItemID = uint.Parse( data);

            // Guest accounts must confirm an extra warning before the server pre-check runs.
            if( GameDataManager.Instance.IsLoginKind() == (int)UIAuth.eState.Guest)
            {
                MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_WARNING_BUY_XES_AS_A_GUEST", "NO", "YES", OnMessageBoxCallback_BuyGeustWarning, data);
            }
            else
            {
                NetworkManager.Instance.Call(OnNetworkCallback_CheckBuyPackage, "ShopService.checkBuyPackage", new object[] { uint.Parse(data) });
            }
        }
    }

    void OnMessageBoxCallback_BuyGeustWarning(int buttonIndex, string data)
    {
        if (buttonIndex == (int)MessageBox.Button.Right)
        {
            NetworkManager.Instance.Call(OnNetworkCallback_CheckBuyPackage, "ShopService.checkBuyPackage", new object[] { uint.Parse(data) });
        }
    }

    void OnNetworkCallback_CheckBuyPackage(Hashtable result)
    {
        // Runs once the server accepts the pre-check. On Android it shows the loading indicator
        // and starts the store payment for the item's key, and the outcome arrives through
        // OnCompletePay or OnFailedPay.
        Debug.Log("OnNetworkCallback_CheckBuyPackage");

        Root.Instance.CommonUIManager.ShowServerLoding();

        if (Application.platform == RuntimePlatform.Android)
        {
            Dictionary<uint, DataShop> shopData = DataShop.GetDicDataShop();
            DataShop dataShop;
            shopData.TryGetValue(selectedItemID, out dataShop);

            if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay && dataShop.GetGOOGLE_STORE_KEY() != null)
            {
                FenvirioSDKManager.Pay(dataShop.GetGOOGLE_STORE_KEY(), string.Empty, string.Empty);
            }
            else if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.TStore && dataShop.GetT_STORE_KEY() != null)
            {
                FenvirioSDKManager.Pay(dataShop.GetT_STORE_KEY(), string.Empty, string.Empty);
            }else
            {
                Debug.LogError("STORE_KEY is null!!");
                Root.Instance.CommonUIManager.HideServerLoading();
            }

        }
    }

    void OnNetworkCallback_BuyPackage(Hashtable result)
    {
        // Final step after the server records the purchase: updates VIP experience, registers the
        // package with its rebuy rules, closes the window and notifies listeners.
        Debug.Log("OnNetworkCallback_BuyPackage");

        // The value arrives boxed as a long, so it is unboxed to long before narrowing to int;
        // casting the boxed value straight to int would throw.
        int vipExp = (int)(long)result["vipExp"];
        Debug.Log("vipExp " + vipExp.ToString());
      
        Root.Instance.UserInfo.VipExp = vipExp;
        uint packageKey = uint.Parse(result["packageShopKey"].ToString());
        System.DateTime acuqireTime = System.DateTime.Parse(result["serverTime"].ToString());
         
        DataPackageShop packageShop = DataPackageShop.GetByID( packageShopID);
        DataShop dataShop = DataShop.GetByID( selectedItemID);
        // VALUE_TYPE holds a DataPackage.ePackageID name, which is parsed to its numeric value.
        uint enumID = (uint)(int)System.Enum.Parse(typeof(DataPackage.ePackageID), dataShop.GetVALUE_TYPE());
        Root.Instance.AddPackageItem(packageKey, packageShopID, enumID, acuqireTime, (EPackageShopRebuyType)packageShop.GetREBUY_TYPE(), packageShop.GetREBUY_PERIOD());

        gameObject.SetActive(false);

        DataShop item = DataShop.GetByID(selectedItemID);
        string desc = string.Format(Localization.Localize("UI_MSG_BUY_PACKAGEITEM_NOTICE"), item.GetNAME());
        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", desc, "CONFIRM", null, string.Empty);
        Messenger.Broadcast("SetVIPSlider", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("OnRefreshPackage", MessengerMode.DONT_REQUIRE_LISTENER);
    }
}
