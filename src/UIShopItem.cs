/*
 * Runs one shop entry whose GameObject name is its numeric shop ID. It shows the item's name,
 * description and price, counts down rebuy cooldowns, and carries a purchase from the click
 * through a confirmation dialog, a ShopService request and the handling of the result. A click
 * first passes the sell-out and balance checks. Free and zero-cost items are then bought at once,
 * and others get a confirmation dialog. After that, the category held in state picks the request,
 * and any completion payload is added before the call. Most result callbacks write the new goods
 * to the local user info, broadcast menu refreshes, store an updated rebuy record and then
 * recompute the display. SetRebuy must work out the rebuy state before it builds the widgets, and
 * the per-frame timer calls it again when a cooldown ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class UIShopItem : MonoBehaviour
{
    /// <summary>
    /// Shop table keyed by shop ID, fetched in the field initializer when the component is created.
    /// Every lookup in it here uses the GameObject name parsed with uint.Parse, which throws on a
    /// non-numeric name.
    /// </summary>
    private	Dictionary<uint, DataShop> dic = DataShop.GetDicDataShop();
    /// <summary>
    /// Turned on when a buy click gets past the package branch in OnClickBuy.
    /// </summary>
    public	GameObject		clickDelay;

    /// <summary>
    /// Countdown label and progress bar for the rebuy cooldown. SetUI always toggles the two
    /// together, and CountRebuyTimer writes the label text and the bar's UISlider value.
    /// </summary>
    public	GameObject		labelRebuy;
    public	GameObject		progressbarRebuy;

    public	UILabel			labelName;
    public	UILabel			labelDesc;
    public	UILabel			labelCost;
    public	UISprite		spriteNation;
    public	UISprite		spriteItem;
    public	UISprite		spriteCost;
    public	UIButtonActivate	btnBuy;

    /// 패키지용 이미지 다운로드 시 필요
    public	DownloadTexture	downTexPackage;

    /// <summary>
    /// Holds an EShopCategory value as a uint. Package makes SetRebuy do nothing and sends clicks
    /// to the package popup. Any other value picks the ShopService request in
    /// OnMessageBoxCallback_Buy, whatever category the shop row itself has.
    /// </summary>
    public uint state = 0;

    public	GameObject		goBonus;
    /// <summary>
    /// Turned on at the end of SetRebuyUI only when the cost label shows the localized free text
    /// and the buy button is active. Otherwise it is turned off.
    /// </summary>
    public	GameObject		freeEffect;

	// 리빌드
	private uint _shopItemID = 0;
	/// <summary>
	/// The shop row cached by the last accepted shopItemID. Update reads its raw description while
	/// a bonus hot time is running.
	/// </summary>
	private DataShop dataShop;
	/// <summary>
	/// Base description plus an optional bonus-grade line. Update shows it whenever no bonus gacha
	/// hot time applies to this item.
	/// </summary>
	private string dataShopDesc = string.Empty;
	/// <summary>
	/// The setter does work only when the ID changes. An ID with no shop row is still stored, but
	/// the cached row and description keep their earlier values. For a character item whose row
	/// names a bonus gacha, a localized grade line is added after a newline, so the text becomes
	/// the description, a line break, then the grade text.
	/// </summary>
	public uint shopItemID
	{
		set { 
			if(_shopItemID != value)
			{
				DataShop data = DataShop.GetByID(value);
				if(data != null)
				{
					dataShop = data;
					dataShopDesc = data.GetDESC();
					if(data.GetCATEGORY() == (uint)EShopCategory.Character)
					{
						if(data.GetBONUS() != null)
						{
							// The row's BONUS value is looked up as a gacha enum ID. If nothing is
							// found, the description stays as it is.
							DataGacha dg = DataGacha.GetByEnumID(data.GetBONUS());
							if(dg != null)
							{
								dataShopDesc += "\n";
								dataShopDesc += string.Format(Localization.instance.Get("UI_LABEL_NONE_BUFF_GACHA_GRADE_DESC"), dg.GetDESC());
							}
						}
					}

					// labelDesc can be unassigned when the ID is set early, so it is checked here.
					// Update then writes the same field without a check.
					if(labelDesc != null)
					{
						labelDesc.text = dataShopDesc;
					}
				}
				_shopItemID = value; 
			}
		}
		get {	return _shopItemID;	}
	}

    /// <summary>
    /// Subscribes to the "SetRebuy" broadcast, so a single broadcast, such as the one sent after a
    /// cash purchase, refreshes every enabled shop item. OnDisable removes the listener, so
    /// disabled items are left out.
    /// </summary>
    void OnEnable()
    {
        Messenger.AddListener("SetRebuy", SetRebuy);

        // The buff badge is found again by name under the Info child on every enable. If either
        // child is missing, goBuffCharacter keeps its earlier value, which starts as null.
        Transform t = GameObjectHelper.Search(this.transform, "Info");
        if(t != null)
        {
            Transform c = GameObjectHelper.Search(t, "Character");     // Prefab의 자식에서 컴포넌트 찾기
            if (c != null)
            {
                goBuffCharacter = c.gameObject;
            }
        }

        // Clearing the timestamp makes the first Update after enabling refresh the buff text as
        // soon as realtime since startup is past 0.1 s, without waiting on a timestamp from before
        // the item was disabled.
        updateBuffTime = 0;
    }
    
    void OnDisable()
    {
        Messenger.RemoveListener("SetRebuy", SetRebuy);
    }

    // Use this for initialization
    void Start () {
    }

    /// <summary>
    /// Remaining rebuy cooldown. SetRebuyState sets it from the stored expiry. It starts at zero,
    /// so CountRebuyTimer shows no countdown until SetRebuy has run at least once.
    /// </summary>
    System.TimeSpan	rebuyRemainTime;


	/// <summary>
	/// Real time of the last buff text refresh, used to throttle the work in Update.
	/// </summary>
	float updateBuffTime = 0;
    /// <summary>
    /// The "Info/Character" badge child. When it is null, Update skips the whole ratio-up badge
    /// block.
    /// </summary>
    GameObject goBuffCharacter = null;

    // Update is called once per frame
    void Update ()
    {
        // The rebuy countdown runs every frame. Only the hot-time description and badge below are
        // throttled.
        CountRebuyTimer();

		// realtimeSinceStartup is not scaled by Time.timeScale, so the throttle keeps working
		// while the game is paused. For example, with the last refresh at 5.00 s, a frame at 5.08
		// s is skipped and a frame at 5.11 s refreshes.
		if (Time.realtimeSinceStartup - updateBuffTime > 0.1f) {
			// While a bonus gacha hot time applies to this shop ID, the text is rebuilt from the
			// raw row description plus the grade and remaining time. The bonus line built in the
			// setter is not used then. Once the hot time ends, the cached description comes back.
			if(HotTime.isExist(ECompletionType.BuffBonusCharacterGacha, shopItemID))
			{
				string descText = dataShop.GetDESC();
				DataGacha dataGacha = HotTime.GetDataGacha(ECompletionType.BuffBonusCharacterGacha, shopItemID);
				if(dataGacha != null)
				{
					descText += "\n";
					descText += string.Format(Localization.instance.Get("UI_LABEL_BUFF_GACHA_GRADE_DESC"), dataGacha.GetDESC(), HotTime.GetRemainTimeToString(ECompletionType.BuffBonusCharacterGacha, shopItemID, true));
				}
				
				labelDesc.text = descText;
			}
			else
			{
				labelDesc.text = dataShopDesc;
			}

            if (goBuffCharacter != null)
            {
                // Each refresh sets the badge's visibility from whether a ratio-up hot time
                // exists. The child lookups below run only while it is visible.
                goBuffCharacter.SetActive(HotTime.isExist(ECompletionType.BuffCharacterGachaRatioUp, shopItemID));

				// 스페셜 가챠 우대권 정보 표시를 위한 내용 표기
                if (goBuffCharacter.activeSelf)
                {
                    // Children are found by name on every refresh. A missing child or component
                    // just skips that part.
                    Transform cDesc = GameObjectHelper.Search(goBuffCharacter.transform, "LabelTme");            // Prefab의 자식에서 컴포넌트 찾기
                    if (cDesc != null)
                    {
                        UILabel	descLabel = cDesc.gameObject.GetComponent<UILabel>();
                        if(descLabel != null)
                            descLabel.text = HotTime.GetRemainTimeToString(ECompletionType.BuffCharacterGachaRatioUp, shopItemID, true);
                    }

                    Transform cImg = GameObjectHelper.Search(goBuffCharacter.transform, "CharImg");            // Prefab의 자식에서 컴포넌트 찾기
                    if (cImg != null)
                    {
                        UISprite spr = cImg.gameObject.GetComponent<UISprite>();
                        if (spr != null)
                        {
							// With more than one icon the sprite becomes "Event". With exactly one
							// icon the loop sets its name. With an empty set the loop does not
							// run, and the sprite keeps whatever name it had.
							HashSet<string> sprites = HotTime.GetIcons(ECompletionType.BuffCharacterGachaRatioUp, shopItemID);
							if(sprites.Count > 1)
							{
								spr.spriteName = "Event";
							}
							else
							{
								foreach(string sprStr in sprites)
									spr.spriteName = sprStr;
							}
                        }
                    }

                    Transform cName = GameObjectHelper.Search(goBuffCharacter.transform, "LabelDesc");            // Prefab의 자식에서 컴포넌트 찾기
                    if (cName != null)
                    {
                        UILabel lab = cName.gameObject.GetComponent<UILabel>();
                        if (lab != null)
                        {
                            lab.text = Localization.instance.Get("UI_LABEL_BUFF_CHARACTER_GACHA_RATEUP_DESC");
                        }


                    }

                }
            }

            // The timestamp is stored after the refresh, so the next refresh comes at least 0.1 s
            // later.
            updateBuffTime = Time.realtimeSinceStartup;
        }
    }
		
	public IEnumerator DownloadImage()
	{
        // Coroutine that loads the package icon. The package ID comes from the GameObject name,
        // and "Icon" is put into the row's background URL format string. Callers that yield on it
        // wait until the texture reports it is loaded.
        DataPackageShop data = DataPackageShop.GetByID(uint.Parse(gameObject.name));
        downTexPackage.url = string.Format(data.GetBACKGRUOND_URL(), "Icon");
        Debug.Log("[UIPackageShop] url = " + downTexPackage.url); 

        // If a texture was loaded before, the flag is cleared and a new download coroutine is
        // started, so the wait loop below waits for the new texture. If not, the texture's object
        // is only activated.
        if (downTexPackage.isLoadedTexture)
        {
            downTexPackage.isLoadedTexture = false;
            StartCoroutine(downTexPackage.DownloadURLTexture());
        }
        else
            downTexPackage.gameObject.SetActive(true);

        // Checks the flag once per frame. The loop ends only when the DownloadTexture sets
        // isLoadedTexture to true.
        while (downTexPackage.isLoadedTexture == false)
            yield return null;
	}

    /// <summary>
    /// Refresh entry point, called directly after purchases and through the "SetRebuy" broadcast.
    /// Package items are skipped.
    /// </summary>
    public void SetRebuy()
    {
        if(state != (uint)EShopCategory.Package)
        {
            // The rebuy widgets are hidden first, so cases that never call SetUI, such as the
            // Normal limited type or an error log, leave them hidden.
            labelRebuy.SetActive(false);
            progressbarRebuy.SetActive(false);

            // SetRebuyState resets the state to Normal or RebuyDelay from the expiry. SetRebuyUI
            // reads that state and may raise it to Sellout, so this order is needed.
            SetRebuyState();
            SetRebuyUI();
        }
    }

    /// <summary>
    /// Normal means the item can be bought, RebuyDelay means a cooldown is running, and Sellout
    /// means the daily purchase limit is used up. Only SetRebuyUI sets Sellout.
    /// </summary>
    enum RebuyState
    {
        Normal = 0,
        RebuyDelay = 1,
        Sellout = 2
    }

    /// <summary>
    /// Shared state read by SetRebuyUI, ResetRebuyInfoLocal and OnClickBuy. It is recomputed on
    /// every SetRebuy.
    /// </summary>
    RebuyState checkRebuyState = RebuyState.Normal;

    /// <summary>
    /// With no shop row, a default RebuyInfo is used. A null expiry always gives Normal. For
    /// example, an expiry of 12:30 with server time 12:10 leaves 20 minutes and gives RebuyDelay,
    /// while zero or a negative span gives Normal. The expiry string is parsed with the current
    /// culture, the same culture ResetRebuyInfoLocal uses when it writes it.
    /// </summary>
    private void SetRebuyState()
    {
        DataShop data;
        RebuyInfo info = new RebuyInfo();

        if (dic.TryGetValue(uint.Parse(this.name), out data))
        {
            info = Root.Instance.UserInfo.GetRebuyLocalInfo(data.GetID());
        }

        if(info.expiredTime != null)
        {
            rebuyRemainTime = DateTime.Parse(info.expiredTime) - TimeHelper.GetServerCurrentTime();
            if (rebuyRemainTime > System.TimeSpan.Zero)
            {
                checkRebuyState = RebuyState.RebuyDelay;
            }
            else
            {
                checkRebuyState = RebuyState.Normal;
            }
        }
        else
        {
            checkRebuyState = RebuyState.Normal;
        }
    }

    /// 리빌드 구매제한 RebuyInfo (구매한 상품번호, 만료일, 프리변경일)  정보를 업데이트
    public RebuyInfo ResetRebuyInfoLocal()
	{
        // Builds the updated rebuy record after a purchase but does not save it. Callers pass the
        // result to SetRebuyLocalInfo and then refresh. The record changes only while
        // checkRebuyState is still Normal from the refresh before the purchase. During a cooldown
        // or sell-out it is returned unchanged.
        uint id = 0;
        uint.TryParse(this.gameObject.name, out id);
		RebuyInfo info = Root.Instance.UserInfo.GetRebuyLocalInfo(id);
		
		DataShop data;
		if (dic.TryGetValue(uint.Parse(this.name), out data))
		{
			if(checkRebuyState == RebuyState.Normal)
			{
				DateTime prevDate = TimeHelper.GetServerCurrentTime();
				// The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, so
				// REBUY_PERIOD counts minutes. A period of 90 at 10:00 gives an expiry of 11:30,
				// which matches the period * 60 seconds that CountRebuyTimer uses.
				DateTime date = prevDate + new TimeSpan(0,0, data.GetREBUY_PERIOD(),0,0); 
				
				info.expiredTime = date.ToString();
				// A missing or empty reward expiry starts from the server's current time. Each
				// purchase then adds 30 days to the stored value, so two purchases from empty give
				// now plus 60 days.
				if(info.rewardExpiredTime == string.Empty || info.rewardExpiredTime == null)
				{
                    DateTime currentServerTime = TimeHelper.GetServerCurrentTime();
					info.rewardExpiredTime = currentServerTime.ToString();
				}
				info.rewardExpiredTime = (DateTime.Parse(info.rewardExpiredTime) + new TimeSpan(30,0,0,0,0)).ToString();
				
				// This counter is compared with the limit in SetRebuyUI and picks the price step
				// for VIP items in GetShopCost.
				info.rebuyCount++;
				
				Debug.Log(info.rebuyCount);
			}
		}
		
		return info;
	}

    /// 리빌드 구매제한 세팅
    void SetRebuyUI()
    {
        // Loads the shop row and stored rebuy record, works out the limit and cost text, and then
        // sets the widgets according to the limited type and checkRebuyState. Without a shop row,
        // limitedType stays None and only an error is logged.
        DataShop data;
        EShopLimitedType limitedType = EShopLimitedType.None;

        RebuyInfo info = Root.Instance.UserInfo.GetRebuyLocalInfo(uint.Parse(this.gameObject.name));

        // Common
        string labelCostText = string.Empty;
        string labelSpriteName = string.Empty;
        string labelFontName = string.Empty;
        int limitedCount = 0;

        if (dic.TryGetValue(uint.Parse(this.name), out data))
        {
            limitedType = (EShopLimitedType)data.GetLIMITED_TYPE();
            limitedCount = GetShopLimitedCount(data);
            labelCostText = GetShopCost(data);
            labelFontName = data.GetNAME();

            // Sellout
            if (limitedType == EShopLimitedType.DailyFreeRebuy ||
                limitedType == EShopLimitedType.DailyRebuy ||
                limitedType == EShopLimitedType.DailyRebuyVip)
            {
                // Only the three daily types can sell out. For example, a limit of 3 with a
                // rebuyCount of 3 gives Sellout, and a count of 2 does not.
                if (info.rebuyCount >= limitedCount)
                {
                    checkRebuyState = RebuyState.Sellout;
                }
            }

            // Common
            switch ((EGoodsType)data.GetCOST_TYPE())
            {
                case EGoodsType.Dollar:
                    break;
                case EGoodsType.Cash:		
                    labelSpriteName = "Cash";	
                    break;
                case EGoodsType.Gold:			
                    labelSpriteName = "Coin";		
                    break;
                case EGoodsType.AllyPoint:	
                    labelSpriteName = "AllyPoint";	
                    break;
                case EGoodsType.SkullRing:	
                    labelSpriteName = "SkullRing";	
                    break;
                case EGoodsType.Trophy:		
                    labelSpriteName = "Trophy";		
                    break;
                case EGoodsType.Silver:		
                    labelSpriteName = "Silver";	
                    break;
                case EGoodsType.Gem:		
                    labelSpriteName = "Gem";		
                    break;   			
            }
        }

		// Set UI
        switch (limitedType)
        {
            case EShopLimitedType.None:
                Debug.LogError("EShopLimitedType is None!");
                break;
            case EShopLimitedType.Normal:
                break;
            case EShopLimitedType.Rebuy:
                if (checkRebuyState == RebuyState.RebuyDelay)
                {
                    // During a cooldown the button is hidden and the countdown label and bar are
                    // shown.
                    SetUI(labelCostText, "RenvanixNumber", true, false, true, true);
                }
                else if (checkRebuyState == RebuyState.Normal)
                {
                    SetUI(labelCostText, "RenvanixNumber", true, true, false, false);
                }
                else if (checkRebuyState == RebuyState.Sellout)
                {
                    Debug.LogError("Items that can not be sold");
                }
                break;
            case EShopLimitedType.DailyRebuy:
                if (checkRebuyState == RebuyState.RebuyDelay)
                {
                    SetUI(labelCostText, "RenvanixNumber", true, false, true, true);
                }
                else if (checkRebuyState == RebuyState.Normal)
                {
                    // In the daily type's ready state, the button and currency sprite are shown
                    // with the price.
                    SetUI(labelCostText, "RenvanixNumber", true, true, true, false);
                }
                else if (checkRebuyState == RebuyState.Sellout)
                {
                    // When sold out, the price is replaced by the localized sell-out text, shown
                    // without the currency sprite.
                    labelCostText = Localization.instance.Get("UI_LABEL_SHOP_ITEM_SELLOUT");
                    SetUI(labelCostText, "RenvanixFont", true, true, false, false);
                }
                // The name shows how many purchases are left. For example, a limit of 5 with 2
                // bought gives "Name (2 left as 3)", shown as "Name (3)". data is set here because
                // the limited type can only leave None when the row was found.
                labelName.text = data.GetNAME() + " (" + (limitedCount - Root.Instance.UserInfo.GetRebuyLocalInfo(uint.Parse(this.gameObject.name)).rebuyCount).ToString() + ")";
                break;
            case EShopLimitedType.FreeRebuy:
                if (checkRebuyState == RebuyState.RebuyDelay)
                {
                    // A free rebuy during its cooldown keeps the button visible along with the
                    // countdown. OnClickBuy takes its free shortcut only in the Normal state.
                    SetUI(labelCostText, "RenvanixNumber", true, true, true, true);
                }
                else if (checkRebuyState == RebuyState.Normal)
                {

                    // When the item is ready, the localized free text takes the place of the
                    // price, which also meets the freeEffect condition below.
                    labelCostText = Localization.instance.Get("UI_LABEL_SHOP_ITEM_FREE");
                    SetUI(labelCostText, "RenvanixFont", true, true, false, false);
                }
                else if (checkRebuyState == RebuyState.Sellout)
                {
                    Debug.LogError("Items that can not be sold");
                }
                break;
            case EShopLimitedType.DailyFreeRebuy:
                if (checkRebuyState == RebuyState.RebuyDelay)
                {
                    SetUI(labelCostText, "RenvanixNumber", true, true, true, true);
                }
                else if (checkRebuyState == RebuyState.Normal)
                {
                    labelCostText = Localization.instance.Get("UI_LABEL_SHOP_ITEM_FREE");
                    SetUI(labelCostText, "RenvanixFont", true, true, false, false);
                }
                else if (checkRebuyState == RebuyState.Sellout)
                {
                    labelCostText = Localization.instance.Get("UI_LABEL_SHOP_ITEM_SELLOUT");
                    SetUI(labelCostText, "RenvanixFont", true, true, false, false);
                }

                labelName.text = data.GetNAME() + " (" + (limitedCount - Root.Instance.UserInfo.GetRebuyLocalInfo(uint.Parse(this.gameObject.name)).rebuyCount).ToString() + ")";
                break;
            case EShopLimitedType.Monthly:
                if (checkRebuyState == RebuyState.RebuyDelay)
                {
                    // A monthly item during its cooldown hides both the button and the currency
                    // sprite and shows only the countdown.
                    SetUI(labelCostText, "RenvanixNumber", true, false, false, true);  // 구매불가능상태
                }
                else if (checkRebuyState == RebuyState.Normal)
                {
                   SetUI(labelCostText, "RenvanixNumber", true, true, false, false);
                }
                else if (checkRebuyState == RebuyState.Sellout)
                {
                    Debug.LogError("Items that can not be sold");
                }
                break;
            case EShopLimitedType.RebuyVip:
                // The RebuyVip case sets no widgets, so they keep the hidden state from SetRebuy.
                Debug.Log("current not used");
                if (checkRebuyState == RebuyState.Sellout)
                {
                    Debug.LogError("Items that can not be sold");
                }
                break;
            case EShopLimitedType.DailyRebuyVip:
                if (checkRebuyState == RebuyState.RebuyDelay)
                {
                    SetUI(labelCostText, "RenvanixNumber", true, false, true, true);
                }
                else if (checkRebuyState == RebuyState.Normal)
                {
                    SetUI(labelCostText, "RenvanixNumber", true, true, true, false);
                }
                else if (checkRebuyState == RebuyState.Sellout)
                {
                    labelCostText = Localization.instance.Get("UI_LABEL_SHOP_ITEM_SELLOUT");
                    SetUI(labelCostText, "RenvanixFont", true, true, false, false);
                }

                labelName.text = data.GetNAME() + " (" + (limitedCount - Root.Instance.UserInfo.GetRebuyLocalInfo(uint.Parse(this.gameObject.name)).rebuyCount).ToString() + ")";
                break;
        }


		// The check compares against the localized free text. GetShopCost also returns that text
		// for a numeric zero cost, so zero-cost items turn the effect on as well, as long as the
		// buy button is active.
		if(labelCostText == Localization.instance.Get("UI_LABEL_SHOP_ITEM_FREE") &&this.btnBuy.gameObject.activeSelf)
		{
			freeEffect.SetActive(true);
		}
		else
			freeEffect.SetActive(false);

    }

    /// <summary>
    /// The collider and the button's active state are set separately, so a button can be visible
    /// but not clickable or the other way round. One flag drives both rebuy widgets.
    /// </summary>
    void SetUI(string labelCostText, string labelFontName, bool buttonColliderEnabled, bool buttonActive, bool costSpriteActive, bool rebuyProgressbarActive)
    {
        this.labelCost.text = labelCostText;
        this.spriteCost.gameObject.SetActive(costSpriteActive);
        this.btnBuy.GetComponent<BoxCollider>().enabled = buttonColliderEnabled;
        this.btnBuy.gameObject.SetActive(buttonActive);

        labelRebuy.SetActive(rebuyProgressbarActive);
        progressbarRebuy.SetActive(rebuyProgressbarActive);

    }

    /// 다시 구매할수 있는 까지 시간을 보여줌
    void CountRebuyTimer()
    {
        // The stored record is read every frame. A non-numeric object name throws here.
        RebuyInfo info = Root.Instance.UserInfo.GetRebuyLocalInfo(uint.Parse(this.gameObject.name));

        // The countdown branch runs only while the remaining time is positive. It becomes positive
        // only through SetRebuyState.
        if (rebuyRemainTime > System.TimeSpan.Zero && info.expiredTime != null)
        {
            // The remaining time is worked out again from the stored expiry each frame. On the
            // frame it reaches zero, this branch still runs one last time.
            rebuyRemainTime = DateTime.Parse(info.expiredTime) - TimeHelper.GetServerCurrentTime();
            labelRebuy.GetComponent<UILabel>().text = TimeHelper.GetDiffTimeToCurrentTimeAnGetFullString(DateTime.Parse(info.expiredTime));

            DataShop data;
            if (dic.TryGetValue(uint.Parse(this.name), out data))
            {
                if (0 < data.GetREBUY_PERIOD())
                {
                    float currentTime = (float)rebuyRemainTime.TotalSeconds;
                    // The period is in minutes, so it is turned into seconds. The bar falls toward
                    // 0: with a period of 60 the total is 3600 s, and 900 s left gives 0.25. A
                    // period of 0 skips the division.
                    int rebuyTotalTime = data.GetREBUY_PERIOD() * 60;
                    float progressbarValue = (float)currentTime / (float)rebuyTotalTime;

                    progressbarRebuy.GetComponent<UISlider>().sliderValue = progressbarValue;
                }
            }
            // Records that a countdown was seen, so the branch below refreshes only once when it
            // ends.
            checkRebuyCompletion = true;
        }
        else if (rebuyRemainTime <= System.TimeSpan.Zero && info.expiredTime != null && checkRebuyCompletion == true)
        {
            // On the first frame after the remaining time drops to zero or below, SetRebuy runs
            // once and the flag is cleared. Later frames with no countdown do nothing.
            SetRebuy();
            checkRebuyCompletion = false;
        }
    }

    /// <summary>
    /// True from the last countdown frame until SetRebuy has run for the expiry.
    /// </summary>
    private bool	checkRebuyCompletion;

    string cashCost = string.Empty;

    /// <summary>
    /// Builds and shows the Yes/No purchase confirmation. A null row shows nothing.
    /// </summary>
    void ShowWarnning(DataShop data)
    {
        if (data == null)
            return;

        // cost can be digits, a store-formatted price or the free text. The currency word is added
        // first, and the result is then wrapped in that currency's color format.
        string cost = GetShopCost(data);
        switch ((EGoodsType)data.GetCOST_TYPE())
        {
            case EGoodsType.Dollar:
                break;
            case EGoodsType.Cash:
                cost += Localization.instance.Get("MSG_CASH");
                cost = string.Format(Localization.instance.Get("MSG_CASH_COLOR"), cost); ;
                break;
            case EGoodsType.Gold:
                cost += Localization.instance.Get("MSG_GOLD");
                cost = string.Format(Localization.instance.Get("MSG_GOLD_COLOR"), cost); ;
                break;
            case EGoodsType.AllyPoint:
                cost += Localization.instance.Get("MSG_ALLYPOINT");
                cost = string.Format(Localization.instance.Get("MSG_ALLYPOINT_COLOR"), cost); ;
                break;
            case EGoodsType.SkullRing:
                cost += Localization.instance.Get("MSG_SKULLRING");
                cost = string.Format(Localization.instance.Get("MSG_SKULLRING_COLOR"), cost); ;
                break;
            case EGoodsType.Trophy:
                cost += Localization.instance.Get("MSG_TROPHY");
                cost = string.Format(Localization.instance.Get("MSG_TROPHY_COLOR"), cost); ;
                break;
            case EGoodsType.Silver:
                cost += Localization.instance.Get("MSG_SILVER");
                cost = string.Format(Localization.instance.Get("MSG_SILVER_COLOR"), cost); ;
                break;
            case EGoodsType.Gem:
                cost += Localization.instance.Get("MSG_GEM");
                cost = string.Format(Localization.instance.Get("MSG_GEM_COLOR"), cost); ;
                break;
        }

        string itemName = data.GetNAME();
        // Only stamina, friend stamina, gold and cash items get a colored name. Other categories
        // use the plain name.
        switch ((EShopCategory)data.GetCATEGORY())
        {
            case EShopCategory.Nation:
                break;
            case EShopCategory.Character:
                break;
            case EShopCategory.EquipItem:
                break;
            case EShopCategory.Stamina:
                itemName = string.Format(Localization.instance.Get("MSG_STAMINA_COLOR"), itemName);
                break;
            case EShopCategory.PStamina:
                itemName = string.Format(Localization.instance.Get("MSG_PSTEMINA_COLOR"), itemName);
                break;
            case EShopCategory.Gold:
                itemName = string.Format(Localization.instance.Get("MSG_GOLD_COLOR"), itemName);
                break;
            case EShopCategory.Cash:
                itemName = string.Format(Localization.instance.Get("MSG_CASH_COLOR"), itemName);
                break;
        }

		// The warning format takes the cost as {0} and the item name as {1}.
		string resultMsg = string.Format(Localization.instance.Get("MSG_SHOP_BUY_WARNNING"), cost, itemName);

		// 리빌드일 경우 추가 문구를 더 출력
		if(data.GetLIMITED_TYPE() == (uint)EShopLimitedType.DailyRebuyVip || data.GetLIMITED_TYPE() == (uint)EShopLimitedType.RebuyVip)
		{
			int count = Root.Instance.UserInfo.GetRebuyLocalInfo(data.GetID()).rebuyCount;
			int vipCount = GetShopLimitedCount(data);
			resultMsg += "\n\n";
			resultMsg += string.Format(Localization.instance.Get("MSG_SHOP_DAILY_REBUY_VIP_WARNNING"), count, vipCount - count);
		}

		// Real-money items get the refund policy text after a blank line.
		if(data.GetCOST_TYPE() == (uint)EGoodsType.Dollar)
		{
			resultMsg += string.Format("\n\n{0}", Localization.instance.Get("UI_LABEL_SHOPITEM_BUYXES_REFUND_POLICY"));
		}

		// The buttons are NO and then YES. OnMessageBoxCallback_Buy acts only on button index 1.
		MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), resultMsg, Localization.instance.Get("NO"), Localization.instance.Get("YES"), OnMessageBoxCallback_Buy, string.Empty);
    }

    /// <summary>
    /// Also called directly with index 1 by OnClickBuy for free and zero-cost items, which skips
    /// the dialog. The request is chosen from the state field, not from the row's category.
    /// </summary>
    void OnMessageBoxCallback_Buy(int buttonIndex, string data)
    {
        if (buttonIndex == 1)
        {
            switch ((EShopCategory)state)
            {
                case EShopCategory.Nation:
                    // Each request sends the shop ID parsed from the GameObject name.
                    NetworkManager.Instance.Call(OnNetworkCallback_BuyNation, "ShopService.buyNation", uint.Parse(this.name));
                    break;
                case EShopCategory.Character:													// 캐릭터
                    {
						DataShop dataShop;
						dic.TryGetValue(uint.Parse(this.name), out dataShop);
						// VALUE is parsed as the number of draws used for the BuyGacha completion.
						// int.Parse throws if it is not an integer.
						int buyCount = int.Parse(dataShop.GetVALUE());

						// For Completion
						string sendStr = CompletionHelper.checkCompletion(ECompletionType.BuyGacha, "0", buyCount);

						// For Buff
						string sendStrBuff = CompletionHelper.checkCompletion(ECompletionType.BuffBonusCharacterGacha, "0", 1);
						// A ';' is added only when both parts are non-empty, so there is never a
						// leading separator. For example, "A" and "B" join to "A;B", and an empty
						// string and "B" give "B".
						if(sendStrBuff != string.Empty)
						{
							if(sendStr != string.Empty)
							{ sendStr += ";"; }
							sendStr += sendStrBuff;
						}

						string sendStrBuff2 = CompletionHelper.checkCompletion(ECompletionType.BuffCharacterGachaRatioUp, "0", 1);
						if(sendStrBuff2 != string.Empty)
						{
							if(sendStr != string.Empty)
							{ sendStr += ";"; }
							sendStr += sendStrBuff2;
						}

						if(sendStr != string.Empty)
						{
							// Duplicates are removed, and the payload is set before the Call below
							// is made.
							sendStr = CompletionHelper.Distinct(sendStr);
							NetworkManager.Instance.AddPayload("checkCompletions", sendStr);
						}

                        NetworkManager.Instance.Call(OnNetworkCallback_BuyCharacter, "ShopService.buyCharacter", uint.Parse(this.name));
					}
                    break;
                case EShopCategory.EquipItem:			                                        // 장비
					{
						DataShop dataShop;
						dic.TryGetValue(uint.Parse(this.name), out dataShop);
						int buyCount = int.Parse(dataShop.GetVALUE());
						
						// For Completion
						string sendStr = CompletionHelper.checkCompletion(ECompletionType.BuyGacha, "0", buyCount);
						if(sendStr != string.Empty)
						{
							sendStr = CompletionHelper.Distinct(sendStr);
							NetworkManager.Instance.AddPayload("checkCompletions", sendStr);
						}
					}
                    // The buy request is sent whether or not a completion payload was added.
                    NetworkManager.Instance.Call(OnNetworkCallback_BuyItem, "ShopService.buyItem", uint.Parse(this.name));

                    break;
                case EShopCategory.Stamina:
                case EShopCategory.PStamina:
                    NetworkManager.Instance.Call(OnNetworkCallback_BuyStamina, "ShopService.buyStamina", uint.Parse(this.name));
                    break;
                case EShopCategory.Gold:
					{
						// For Completion
						string sendStr = CompletionHelper.checkCompletion(ECompletionType.BuyGold, this.name, 1);
						// Gold completions use this item's shop ID as the key, where the gacha
						// completions use "0".
						if(sendStr != string.Empty)
						{
							sendStr = CompletionHelper.Distinct(sendStr);
							NetworkManager.Instance.AddPayload("checkCompletions", sendStr);
						}
					}

					NetworkManager.Instance.Call(OnNetworkCallback_BuyGold, "ShopService.buyGold", uint.Parse(this.name));
                    break;
                case EShopCategory.Cash:                                
                    // Guests get one more confirmation. Both paths lead to the same checkBuyCash
                    // request, whose callback starts the store payment.
                    if(GameDataManager.Instance.IsLoginKind() == (int)UIAuth.eState.Guest)
                    {
                        MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_WARNING_BUY_XES_AS_A_GUEST", "NO"
                            , "YES", OnMessageBoxCallback_BuyGeustWarning, string.Empty);
                    }
                    else
                    {
                        NetworkManager.Instance.Call(OnNetworkCallback_CheckBuyCash, "ShopService.checkBuyCash", uint.Parse(this.name));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Sends the cash purchase with the store's purchase data. Completion strings for purchase
    /// counts, first purchase, VIP benefit and achievement at the expected new VIP level, and
    /// purchase buffs are joined with ';' and attached first.
    /// </summary>
    public void BuyCash(string purchaseData)
    {
        // For Completion
        string sendStr = CompletionHelper.checkCompletion(ECompletionType.PurchaseAdd, "0", 1);
        string sendStrFirst = CompletionHelper.checkCompletion(ECompletionType.PurchaseFirst, "0", 1);
        if(sendStrFirst != string.Empty)
        {
            if(sendStr != string.Empty)
            { sendStr += ";"; }
            sendStr += sendStrFirst;
        }

        DataShop data;
        dic.TryGetValue(uint.Parse(this.name), out data);
        int buyVipPoint = data.GetVIP_POINT();
        // The level is worked out from the current VIP exp plus this item's VIP points, so the VIP
        // checks aim at the level after the purchase. For example, 950 exp plus 100 points asks
        // for the level at 1050.
        int additionVipLevel = GameHelper.CalculateLevel(1100012u, (Root.Instance.UserInfo.VipExp + buyVipPoint));
        string sendStrVip = CompletionHelper.checkCompletion(ECompletionType.VipLevelBenefit, additionVipLevel.ToString(), 1);
        if(sendStrVip != string.Empty)
        {
            if(sendStr != string.Empty)
            { sendStr += ";"; }
            sendStr += sendStrVip;
        }

        string sendStrAchieve = CompletionHelper.checkCompletion(ECompletionType.VipLevelAchieve, additionVipLevel.ToString(), 1);
        if (sendStrAchieve != string.Empty)
        {
            if (sendStr != string.Empty)
            { sendStr += ";"; }
            sendStr += sendStrAchieve;
        }

        string sendStrBuff = CompletionHelper.checkCompletion(ECompletionType.BuffPurchaseAdd, "0", 1);
        if (sendStrBuff != string.Empty)
        {
            if (sendStr != string.Empty)
            { sendStr += ";"; }
            sendStr += sendStrBuff;
        }

        if(sendStr != string.Empty)
        {
            sendStr = CompletionHelper.Distinct(sendStr);
            NetworkManager.Instance.AddPayload("checkCompletions", sendStr);
        }

		// The cost string sent to the server is the same text GetShopCost shows. It can be a
		// store-formatted price rather than digits.
		string dolloeCost = GetShopCost(data);
		Debug.Log("Use Cost : " + dolloeCost);
		NetworkManager.Instance.Call(OnNetworkCallback_BuyCash, "ShopService.buyCash", uint.Parse(this.name), purchaseData, dolloeCost);
    }

	/// <summary>
	/// Only the first matching rule applies: VIP-limited items use balance steps, equipment and
	/// character items use unit cost × count, real-money items use store-dependent prices, and
	/// everything else uses the raw COST. Amazon builds get an empty string. A numeric zero result
	/// becomes the localized free text.
	/// </summary>
	public string GetShopCost(DataShop data)
	{
		string cost = string.Empty;

		RebuyInfo info = Root.Instance.UserInfo.GetRebuyLocalInfo(data.GetID());
		int rebuyCount = info.rebuyCount;

		if(data.GetLIMITED_TYPE() == (uint)EShopLimitedType.DailyRebuyVip || data.GetLIMITED_TYPE() == (uint)EShopLimitedType.RebuyVip)
		{
			Dictionary<uint, DataBalance> dicDataBalance = DataBalance.GetDicDataBalance();
			DataBalance dataBalance;
			if (dicDataBalance.TryGetValue(DataBalance.GetIDByEnumID(data.GetCOST()), out dataBalance))
			{
				// The step index is the rebuy count, capped at the last level. With 5 levels, a
				// count of 2 reads index 2 and a count of 7 reads index 4. With no balance row,
				// the cost stays empty.
				int orignalCost = dataBalance.GetLEVEL(dataBalance.GetLEVELCount() <= rebuyCount ? dataBalance.GetLEVELCount() - 1 : rebuyCount);
				cost = orignalCost.ToString();
			}
		}
		else if(data.GetCATEGORY() == (uint)EShopCategory.EquipItem || data.GetCATEGORY() == (uint)EShopCategory.Character)
		{
			int dataCost = 0;
			// For example, a unit cost of 300 with VALUE 10 gives "3000". If either value is not
			// an integer, the cost stays empty.
			if(int.TryParse(data.GetCOST(), out dataCost))
			{
				int dataVal = 0;
				if(int.TryParse(data.GetVALUE(), out dataVal))
				{
					cost = (dataCost * dataVal).ToString();
				}
			}
		}
		else if(data.GetCOST_TYPE() == (uint)EGoodsType.Dollar)
		{
			//구글 스토어인경우
			if(Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay)
			{
				// On Google Play, the store's own price string is used when it has a SKU detail.
				// Otherwise the ';' list is used: "kr" takes the first entry, "ph" the second, and
				// any other country the third.
				SkuDetail skuDetail = ExosAndroidManager.instance.GetSkuDetail(data.GetGOOGLE_STORE_KEY());
				if(skuDetail == null)
				{
					string[] aOS_Cost = data.GetANDROID_COST().Split(';');
					string countryCode = Root.Instance.UserInfo.CountryCode.ToLower();
					switch(countryCode)
					{
						case "kr":cost = aOS_Cost[0];break;
						case "ph":cost = aOS_Cost[1];break;
						default:cost = aOS_Cost[2];break;
					}
				}
				else
				{
					cost = skuDetail.price;
				}
				
			}
			else if(Root.Instance.buildSettings.storeType == BuildSettings.StoreType.TStore)
			{
				string[] aOS_Cost = data.GetANDROID_COST().Split(';');
				
				// TStore removes every non-digit from the first entry and adds a tenth using
				// integer division. For example, "1,000" becomes 1000, then 1100, and is formatted
				// as a backslash, a space and "1,100".
				string realPrice = System.Text.RegularExpressions.Regex.Replace(aOS_Cost[0],@"\D",string.Empty);
				int currentPrice = int.Parse(realPrice) + (int.Parse(realPrice) / 10);
				cost = string.Format("\\ {0}",currentPrice.ToString("#,##0"));
			}
			else if(Root.Instance.buildSettings.storeType == BuildSettings.StoreType.AmazonStore)
			{
			}
			else
			{
				cost = data.GetCOST();
			}
		}
		else
		{
			cost = data.GetCOST();
		}

		int costVal;
		// Only a numeric zero is replaced. Store prices, formatted text and empty strings are
		// returned as they are.
		if(int.TryParse(cost, out costVal))
		{
			if(costVal == 0)
			{
				cost = Localization.instance.Get("UI_LABEL_SHOP_ITEM_FREE");
			}
		}

		return cost;
	}

	/// <summary>
	/// VIP-limited items read the balance level at the user's current VIP level, so VIP level 3
	/// reads GetLEVEL(3), and a missing balance row gives 0. Other types parse LIMITED_COUNT
	/// directly, which throws if it is not an integer.
	/// </summary>
	public static int GetShopLimitedCount(DataShop data)
	{
		int limitedCount = 0;
		if(data.GetLIMITED_TYPE() == (uint)EShopLimitedType.DailyRebuyVip || data.GetLIMITED_TYPE() == (uint)EShopLimitedType.RebuyVip)
		{
            Dictionary<uint, DataBalance> dicDataBalance = DataBalance.GetDicDataBalance();
            DataBalance dataBalance;
            if (dicDataBalance.TryGetValue(DataBalance.GetIDByEnumID(data.GetLIMITED_COUNT()), out dataBalance))
            {
                limitedCount = dataBalance.GetLEVEL(Root.Instance.UserInfo.VipLevel);
            }
		}
		else
		{
			limitedCount = int.Parse(data.GetLIMITED_COUNT());
		}

		return limitedCount;
	}

    void OnNetworkCallback_BuyNation(Hashtable result)
    {
        // The (int)(long) casts need the values to be boxed longs. Any other boxed type throws
        // InvalidCastException.
        int nations = (int)(long)result["nations"];
        int bonusNation = (int)(long)result["nation"];
        int cash = (int)(long)result["cash"];

        ArrayList characterKeys = (ArrayList)result["characterKeys"];

        int i = 0;
        foreach (string characterKey in characterKeys)
        {
            // i counts up with each key, so the first key gets the bonus nation's default
            // character at index 0, the next gets index 1, and so on.
            uint characterID = GameHelper.GetDefaultCharacterIDByNation(bonusNation, i++);
            CharInfo characterInfo = Root.Instance.UserInfo.AddNewCharInfo(uint.Parse(characterKey), characterID);
        }
                
        Root.Instance.UserInfo.SetCash(cash);
        Messenger.Broadcast("OnRefreshTopMenu");

        // The buy button is hidden here before the rebuy record is updated and SetRebuy recomputes
        // the widgets.
        btnBuy.gameObject.SetActive(false);

        Root.Instance.UserInfo.Nations = nations;

        MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), Localization.instance.Get("MSG_BUY_NATION"), Localization.instance.Get("CONFIRM"));

		// 구매한 아이템의 rebuyInfo 업데이트
		Root.Instance.UserInfo.SetRebuyLocalInfo(uint.Parse(this.gameObject.name), ResetRebuyInfoLocal());
		// The refresh runs after the new record is stored, so SetRebuyState sees the new expiry
		// and switches to the cooldown display.
		SetRebuy();
    }

    void OnNetworkCallback_BuyCharacter(Hashtable result)
    {
        // Both strings are comma-separated lists, and each key is paired with the ID at the same
        // index.
        string[] characterKeys = ((string)result["characterKeys"]).Split(',');
        string[] characterIDs = ((string)result["characterIDs"]).Split(',');

        int costType = (int)(long)result["costType"];
        int resultGoods = (int)(long)result["resultGoods"];

        // The remaining amount of whatever currency paid for the draw is written under the
        // server's cost type.
        Root.Instance.UserInfo.SetGoods(costType, resultGoods);

        List<CharInfo> characters = new List<CharInfo>();
        for (int i = 0; i < characterKeys.Length; i++)
        {
            characters.Add(Root.Instance.UserInfo.AddNewCharInfo(uint.Parse(characterKeys[i]), uint.Parse(characterIDs[i])));
        }

        Messenger.Broadcast("OnRefreshTopMenu");
        Messenger<List<CharInfo>, bool>.Broadcast("OnSummonNewCharacter", characters, false);
		Messenger.Broadcast("OnCharacterEnchantInit", MessengerMode.DONT_REQUIRE_LISTENER);

		// 구매한 아이템의 rebuyInfo 업데이트
		Root.Instance.UserInfo.SetRebuyLocalInfo(uint.Parse(this.gameObject.name), ResetRebuyInfoLocal());
		SetRebuy();

		// Sent after the local refresh, so the shop listener sees the updated rebuy record.
		Messenger.Broadcast("OnSetRebuyItemID"); // UI_Shop에서 Update Message 받기 위한 메시지

		if(SettingPrefs.Instance.LocalPushAlarm)
		{
			LocalPush.GetInstance().CharGachaNormalPushOn();
			LocalPush.GetInstance().CharGachaAdvancedPushOn();
		}

		// The server's raw comma-separated ID string is passed as it is to the CollectCharacter
		// check.
		string sendStr = CompletionHelper.checkCompletion(ECompletionType.CollectCharacter, result["characterIDs"].ToString());
		CompletionHelper.Send(sendStr);
    }

    void OnNetworkCallback_BuyItem(Hashtable result)
    {
        int costType = (int)(long)result["costType"];
        int resultGoods = (int)(long)result["resultGoods"];

        Root.Instance.UserInfo.SetGoods(costType, resultGoods);

		int buyCount = 0;
        string itemIds = string.Empty;
        // Records are separated by ';' and fields by ','. Field 0 and field 1 build the item
        // together with the count in field 2, and the upsert gets field 3 instead. Only equipment
        // and material IDs are handled, and other goods types are skipped. For example,
        // "11,200,2,5;12,300,1,1" gives a buyCount of 3 when both are handled types.
        string[] itemDatas = ((string)result["items"]).Split(';');
        List<InvenItem> items = new List<InvenItem>();
        for (int i = 0; i < itemDatas.Length; i++)
        {
            string[] itemData = itemDatas[i].Split(',');
            if (GameHelper.GetGoodsTypeByID(uint.Parse(itemData[1])) == EGoodsType.Equipment)
            {
                items.Add(new EquipItem(uint.Parse(itemData[0]), uint.Parse(itemData[1]), int.Parse(itemData[2])));
                Root.Instance.UserInfo.UpsertEquipItem(uint.Parse(itemData[0]), uint.Parse(itemData[1]), int.Parse(itemData[3]));
                if (itemIds != string.Empty)
                { itemIds += ","; }
                itemIds += uint.Parse(itemData[1]);

				buyCount += int.Parse(itemData[2]);
            }
            else if (GameHelper.GetGoodsTypeByID(uint.Parse(itemData[1])) == EGoodsType.Material)
            {
                items.Add(new MaterialItem(uint.Parse(itemData[0]), uint.Parse(itemData[1]), int.Parse(itemData[2])));
                Root.Instance.UserInfo.UpsertMaterialItem(uint.Parse(itemData[0]), uint.Parse(itemData[1]), int.Parse(itemData[3]));
				buyCount += int.Parse(itemData[2]);
            }
        }
            
        Messenger.Broadcast("OnRefreshTopMenu");
        Messenger<List<InvenItem>, bool>.Broadcast("OnSummonNewItem", items, false);
        // DONT_REQUIRE_LISTENER lets this broadcast go out when no inventory listener is
        // registered.
        Messenger.Broadcast("OnBuildInventoryAll", MessengerMode.DONT_REQUIRE_LISTENER);

        // 구매한 아이템의 rebuyInfo 업데이트
        Root.Instance.UserInfo.SetRebuyLocalInfo(uint.Parse(this.gameObject.name), ResetRebuyInfoLocal());
        SetRebuy();

        Messenger.Broadcast("OnSetRebuyItemID"); // UI_Shop에서 Update Message 받기 위한 메시지

        if(SettingPrefs.Instance.LocalPushAlarm)
        {
            LocalPush.GetInstance().ItemGachaNormalPushOn();
            LocalPush.GetInstance().ItemGachaAdvancedPushOn();
        }

		// For Completion
		string sendStr = CompletionHelper.checkCompletion(ECompletionType.CollectItem, "0", buyCount);
		CompletionHelper.Send(sendStr);
    }

    void OnNetworkCallback_BuyStamina(Hashtable result)
    {
        // stamina is the total after the purchase. The cost is read from the "cash" field and
        // stored under costGoodsType.
        int value = (int)(long)result["stamina"];
        int goodsType = (int)(long)result["goodsType"];
        int costGoodsType = (int)(long)result["costGoodsType"];

        Root.Instance.UserInfo.SetGoods(costGoodsType, (int)(long)result["cash"]);

        string messageMoneySting = string.Empty;

        if (goodsType == (int)EGoodsType.Stamina)   // 일반
        {
            // The message must be built before the recharge, because it shows new total minus
            // current. For example, 20 current and 80 new shows 60.
            messageMoneySting = string.Format(Localization.instance.Get("MSG_SHOP_BUY_STAMINA_SUCCEEDED"), value - Root.Instance.UserInfo.Stamina);
            Root.Instance.UserInfo.RechargeStaminaByPresent(value);
        }
        else if (goodsType == (int)EGoodsType.PStamina)     // 프렌드
        {
            messageMoneySting = string.Format(Localization.instance.Get("MSG_SHOP_BUY_PSTAMINA_SUCCEEDED"), value - Root.Instance.UserInfo.PStamina);
            Root.Instance.UserInfo.RechargePStaminaByPresent(value);
        }

        MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", messageMoneySting, "CONFIRM");

        Messenger.Broadcast("OnRefreshTopMenu");

		// 구매한 아이템의 rebuyInfo 업데이트
		Root.Instance.UserInfo.SetRebuyLocalInfo(uint.Parse(this.gameObject.name), ResetRebuyInfoLocal());
		SetRebuy();
    }

    void OnNetworkCallback_BuyGold(Hashtable result)
    {
        int gold = (int)(long)result["gold"];
        int cash = (int)(long)result["cash"];

        // The gained amount is worked out before SetGoldAndCash overwrites the local gold, in the
        // same way as the stamina message.
        string messageString = string.Format(Localization.instance.Get("MSG_SHOP_BUY_GOLD_SUCCEEDED"), gold - Root.Instance.UserInfo.Gold);

        Root.Instance.UserInfo.SetGoldAndCash(gold, cash);

        MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", messageString, "CONFIRM");
        Messenger.Broadcast("OnRefreshTopMenu");

		// 구매한 아이템의 rebuyInfo 업데이트
		Root.Instance.UserInfo.SetRebuyLocalInfo(uint.Parse(this.gameObject.name), ResetRebuyInfoLocal());
		SetRebuy();

        if(SettingPrefs.Instance.LocalPushAlarm)
        {
            LocalPush.GetInstance().FreeGoldPushOn();
        }

		// Posts the updated gold total, read after SetGoldAndCash, to the gold leaderboard.
		FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold);
    }

    void OnNetworkCallback_CheckBuyCash(Hashtable result)
    {
		// The loading overlay goes up before the store payment starts. Here it is hidden only when
		// the store key is missing, and on non-Android platforms nothing else happens in this
		// method.
		Root.Instance.CommonUIManager.ShowServerLoding();
		if(Application.platform == RuntimePlatform.Android){
			DataShop data;
			dic.TryGetValue(uint.Parse(this.name), out data);

			// The store key is chosen by build store type. A null key for that store falls to the
			// error branch.
			if(Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay && data.GetGOOGLE_STORE_KEY() != null)
			{
				FenvirioSDKManager.Pay(data.GetGOOGLE_STORE_KEY(),string.Empty,string.Empty);
			}
			else if(Root.Instance.buildSettings.storeType == BuildSettings.StoreType.TStore && data.GetT_STORE_KEY() != null)
			{
				FenvirioSDKManager.Pay(data.GetT_STORE_KEY(),string.Empty,string.Empty);
			}
			else
			{
				Debug.LogError("STORE_KEY is null!!");
				Root.Instance.CommonUIManager.HideServerLoading();
			}
		}
    }

    void OnNetworkCallback_BuyCash(Hashtable result)
    {
        int cash = (int)(long)result["cash"];
        int vipExp = (int)(long)result["vipExp"];

        string messageString = string.Empty;
        string messageBonus = string.Empty;

        int totalBonus = 0;
        ArrayList bonus = (ArrayList)result["bonus"];
        // Each bonus entry adds one localized line and adds to the total that is taken out of the
        // purchased amount below.
        if (bonus.Count != 0)
        {
            for (int i = 0; i < bonus.Count; i++)
            {
                Hashtable bonusData = (Hashtable)bonus[i];
                int type = int.Parse(bonusData["type"].ToString());
                int addBonus = int.Parse(bonusData["addBonus"].ToString());

                messageBonus += "\n";
				messageBonus += string.Format(Localization.instance.Get("MSG_SHOP_BUY_BONUS"), Localization.instance.Get(((ECompletionType)type).ToString()), Localization.instance.Get(EGoodsType.Cash.ToString()), addBonus);
                totalBonus += addBonus;
            }
        }

        // The shown amount leaves out bonuses. For example, old cash 100, new cash 1300 and
        // bonuses 200 show 1000.
        messageString = string.Format(Localization.instance.Get("MSG_SHOP_BUY_CASH_SUCCEEDED"), cash - Root.Instance.UserInfo.Cash - totalBonus);
        messageString += messageBonus;
       
        Root.Instance.UserInfo.SetCash(cash);

		// The level is captured before VipExp is assigned and passed as the dialog's data, so the
		// level-up check runs against it after the dialog closes.
		int prevLevel = Root.Instance.UserInfo.VipLevel;
		Root.Instance.UserInfo.VipExp = vipExp;

		MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", messageString, "CONFIRM", OnMessageBoxCallback_CheckVIPLevelUp, prevLevel.ToString());

        Messenger.Broadcast("OnRefreshTopMenu");
        Messenger.Broadcast("SetVIPSlider"); // To UIShop

		// 구매한 아이템의 rebuyInfo 업데이트
		Root.Instance.UserInfo.SetRebuyLocalInfo(uint.Parse(this.gameObject.name), ResetRebuyInfoLocal());
		// Broadcast rather than a direct SetRebuy call, so every enabled shop item refreshes.
		Messenger.Broadcast("SetRebuy");
    }

    void OnMessageBoxCallback_BuyGeustWarning(int buttonIndex, string data)
    {
        if (buttonIndex == 1)
        {
            // Confirming the guest warning sends the same checkBuyCash request as the non-guest
            // path.
            NetworkManager.Instance.Call(OnNetworkCallback_CheckBuyCash, "ShopService.checkBuyCash", uint.Parse(this.name));
        }
    }

    void OnMessageBoxCallback_CheckVIPLevelUp(int buttonIndex, string data)
    {
        // data holds the VIP level from before the purchase. A rise triggers the level-up dialog
        // with the old and new levels.
        if (Root.Instance.UserInfo.VipLevel > int.Parse(data))
        {
            Messenger<UILevelUpDialog.ELevelUp, int, int>.Broadcast("OnShowLevelUp", UILevelUpDialog.ELevelUp.Vip, int.Parse(data), Root.Instance.UserInfo.VipLevel);
            Messenger.Broadcast("RefreshInfo");
        }
    }

    void OnClickBuy(GameObject go)
	{

        // The static selection is set before any branch, so package clicks also become the
        // selected item.
        UIShop.selectedItem = this;


        if (state == (uint)EShopCategory.Package)
        {
            // Package items never reach the rebuy or cost checks. They either open the package
            // popup or show a cannot-purchase message.
            if(Root.Instance.IsShowPackageItem(uint.Parse(this.gameObject.name)))
            {
                Root.Instance.CommonUIManager.OnShowPackagePopup(uint.Parse(this.gameObject.name));
			}else{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CANNOT_PURCHASED", "CONFIRM");
			}
            return;
        }

        this.clickDelay.SetActive(true);

        #region 가격 정보 확인 후 구매 가능 여부 확인(재화 조건)
        string labelCostText = string.Empty;
        EShopLimitedType limitedType;
        DataShop data;


        if (dic.TryGetValue(uint.Parse(this.name), out data))
        {
            limitedType = (EShopLimitedType)data.GetLIMITED_TYPE();

            // 판매 수량 확인(무한판매 제외)
            if (checkRebuyState == RebuyState.Sellout)
            {
                // When sold out, LIMITED_COUNT is tried as a balance enum. If it is found and a
                // higher VIP level gives more purchases, a Show-VIP dialog is offered with that
                // enum as its data. If it is found with no higher level, the item cannot be
                // bought. If it is not found, the item is reported as already sold.
                string rebuyString = data.GetLIMITED_COUNT();
                DataBalance limitedCount = DataBalance.GetByEnumID(rebuyString);
                if (limitedCount != null)
                {
                    int currentVipLevel = GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, limitedCount);
					if(currentVipLevel >= 0)
					{
                        MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", string.Format(Localization.instance.Get("ERROR_GAME_NOTENOUGH_VIPLEVEL"), GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, limitedCount)).ToString(), "NO", "SHOW_VIP", OnMessageBoxCallback_ShowVip, rebuyString);
					}else{
						MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CANNOT_PURCHASED", "CONFIRM");
					}
                }
                else
                {
                    MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_SOLDITEM_ALREADY", "CONFIRM");
                }
                return;
            }
            // 프리 상품(무료리빌드, 일일무한리빌드) 구매
            else if ((limitedType == EShopLimitedType.FreeRebuy && checkRebuyState == RebuyState.Normal) ||
                (limitedType == EShopLimitedType.DailyFreeRebuy && checkRebuyState == RebuyState.Normal))
            {
                // Free items in the ready state skip both the balance checks and the confirmation
                // dialog.
                OnMessageBoxCallback_Buy(1, string.Empty);
                return;
            }
            else
            {
                // 일반 구입 가능성 체크
                if (data.GetCOST_TYPE() == (uint)EGoodsType.Cash)
                {
                    // GetShopCost may return the free label or a formatted price; those are not
                    // parsed, so this check only applies when the cost is numeric.
                    int shopCost;
                    if (int.TryParse(GetShopCost(data), out shopCost) && shopCost > Root.Instance.UserInfo.Cash)
                    {
                        MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM");
                        return;
                    }
                }
                else if (data.GetCOST_TYPE() == (uint)EGoodsType.AllyPoint)
                {
                    // Same balance check against the ally point total, with the cost parsed
                    // directly.
                    if (int.Parse(GetShopCost(data)) > Root.Instance.UserInfo.AllyPoint)
                    {
                        MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_ALLYPOINT", "CONFIRM");
                        return;
                    }
                }
            }
        }
        #endregion

        //0원인경우, 게스트 구매 Warning 체크 하지 않음
        int costVal;
        if(int.TryParse(data.GetCOST(), out costVal))
        {
            // A non-zero numeric cost shows the confirmation, and a cost of "0" buys at once. A
            // non-numeric cost also shows the confirmation.
            if(int.Parse(data.GetCOST()) != 0)      
            {
                ShowWarnning(data);
            }
            else
            {
                OnMessageBoxCallback_Buy(1, string.Empty);
            }
        }
        else
        {
		    ShowWarnning(data);
	    }
    }

    /// <summary>
    /// data is the limit's balance enum ID passed from OnClickBuy. The VIP benefit screen opens
    /// only for a non-negative next level. A negative result is logged.
    /// </summary>
    void OnMessageBoxCallback_ShowVip(int buttonIndex, string data)
    {
        if (buttonIndex == 1)
        {
            DataBalance db = DataBalance.GetByEnumID(data);
            int nextVIPLevel = GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, db);
			if(nextVIPLevel >= 0)
			{
            	GameHelper.ShowVipBenefit(GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, db));
			}else{
				Debug.LogError("OnMessageBoxCallback_ShowVip nextVIPLevel == -1");
			}
        }
    }
}
