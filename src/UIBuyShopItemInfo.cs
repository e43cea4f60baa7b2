/*
 * Detail popup for one special-shop item, from display through purchase. Set fills in the name,
 * description, owned count, icon frame and price currency icon from a goods record and keeps that
 * record, its shop type and shop ID for later calls. OnClickBuy rejects sold goods, an ended event
 * shop or a low balance, then calls ShopService.buySpecialShopGoods. The network callback updates
 * shop data and currency, adds the received item, reports achievement progress, marks the goods
 * sold, broadcasts refreshes for the shop list and top menu, and closes the popup. Set has to run
 * before a purchase can start.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIBuyShopItemInfo : UIManager
{
    public enum Type
    {
        Character = 0,
        Item = 1,
    }


    /// <summary>
    /// Null until Set runs; OnClickBuy returns without action while it is null.
    /// </summary>
    protected UserInfo.SpecialShopGoods currentGoods = null;
    protected ESpecialShopType currentShopType;
    /// <summary>
    /// Sent with the goods index and ID in the purchase request.
    /// </summary>
    protected uint shopID;

    public UILabel labelName;
    public UILabel labelOwnCount;
    public UILabel labelDesc;

    public UILabel labelBuyCount;

    /// <summary>
    /// Shows the icon of the currency the price is paid in.
    /// </summary>
    public XSUIState statePriceType;
    public UILabel labelBuyPrice;

    /// <summary>
    /// Switches between the Character and Item layouts.
    /// </summary>
    public XSUIState state;

    public uint GetShopID()
    {
        return shopID;
    }

    public void Set(uint shopID, ESpecialShopType shopType, 
                    UserInfo.SpecialShopGoods goods)
    {
        this.shopID = shopID;
        currentGoods = goods;
        currentShopType = shopType;

        EBattleRewardType brewType = GameHelper.GetBattleRewardTypeByID(goods.id);
        switch (brewType)
        {
            case EBattleRewardType.Character:

		        // SetActive returns the shown layout object, which is then searched for its frame.
		        GameObject character = state.SetActive("Character");
                DataActor actor = DataActor.GetByID(goods.id);
				// The labels change only when the actor is found, otherwise earlier text stays;
				// the frame is set up either way.
				if (actor != null)
				{
					labelName.text = actor.GetNAME();
					labelDesc.text = actor.GetDESC();
	                labelOwnCount.text = string.Format(Localization.instance.Get("UI_LABEL_OWNCOUNT"), Root.Instance.UserInfo.GetCharacterInfoCountByID(goods.id));
				}
                UICharacterFrameLow cframe = GetControlComponent<UICharacterFrameLow>("CharacterFrame", character);
                cframe.Setup(goods.id, 1, 0, 0, null, false);
                break;

            case EBattleRewardType.Equipment:
                {
                    GameObject item = state.SetActive("Item");
                    var data = DataEquipment.GetByID(goods.id);
                    labelName.text = data.GetNAME();
                    labelDesc.text = data.GetDESC();
                    labelOwnCount.text = string.Format(Localization.instance.Get("UI_LABEL_OWNCOUNT"), Root.Instance.UserInfo.GetEquipItemCountByID(goods.id));
                    UIItemFrame iframe = GetControlComponent<UIItemFrame>("ItemFrame", item);
				    iframe.Setup(data, goods.count, UIItemFrame.EStateCurrent.Normal, false);
                }
                break;

            case EBattleRewardType.Material:
                {
                    GameObject item = state.SetActive("Item");
                    var data = DataMaterial.GetByID(goods.id);
                    labelName.text = data.GetNAME();
                    labelDesc.text = data.GetDESC();
                    labelOwnCount.text = string.Format(Localization.instance.Get("UI_LABEL_OWNCOUNT"), Root.Instance.UserInfo.GetMaterialItemCountByID(goods.id));
                    UIItemFrame iframe = GetControlComponent<UIItemFrame>("ItemFrame", item);
                    iframe.Setup(data, goods.count, UIItemFrame.EStateCurrent.Normal, false);
                }
                break;

            // Other reward types only show the Item layout; the labels and frame keep whatever
            // they held before.
            default:
                state.SetActive("Item");
                break;
        }

        // Cash goods always show the Cash icon; otherwise the shop type picks the icon, and any
        // type not listed falls back to Gold.
        if (goods.costCash == true)
        {
            statePriceType.SetActive("Cash");
        }
        else if (shopType == ESpecialShopType.Arena)
        {
            statePriceType.SetActive("Gem");
        }
        else if (shopType == ESpecialShopType.Treasure)
        {
            statePriceType.SetActive("SkullRing");
        }
        else if(shopType == ESpecialShopType.HeroTournament)
        {
            statePriceType.SetActive("Trophy");
        }
        else if(shopType == ESpecialShopType.Guild)
        {
            statePriceType.SetActive("Silver");
        }
        else if (shopType == ESpecialShopType.Event)
        {
            string spriteName = "Event_Item";
            {
                Dictionary<uint, DataMaterial> mdic = DataMaterial.GetDicDataMaterial();
                // Looks through every material for the current event item's ID; if none matches,
                // the "Event_Item" default stays.
                foreach (KeyValuePair<uint, DataMaterial> m in mdic)
                {
                    if (m.Value.GetID() == HotTime.CurrentEventItemID)
                        spriteName = m.Value.GetICON();
                }
            }

            UISprite eventSprite = (statePriceType.SetActive("EventMaterial").GetComponent<UISprite>());
            // Example: an icon named "Event_Item" becomes "Event_Cash"; every "_Item" in the name
            // is replaced.
            eventSprite.spriteName = spriteName.Replace("_Item", "_Cash");
            // Resizes the sprite to its native pixel size after the sprite is swapped.
            eventSprite.MakePixelPerfect();
        }
        else
        {
            statePriceType.SetActive("Gold");
        }

        labelBuyCount.text = string.Format(Localization.instance.Get("UI_LABEL_ITEMCOUNT"), goods.count);
        labelBuyPrice.text = goods.price.ToString();
    }

    public override void Awake()
    {
        base.Awake();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnClickBack(GameObject go)
    {
        Debug.Log("UIShop::OnClickBack()");

        gameObject.SetActive(false);
    }

    void OnClickBuy(GameObject go)
    {
        if (currentGoods == null)
        {
            return;
        }

        // The sold check comes first, so no request is ever sent for goods already bought.
        if (currentGoods.sold == true)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_SOLDITEM_ALREADY", "CONFIRM");
            return;
        }

        // Event goods cannot be bought once the BuffEventShop hot time is gone; the message's
        // callback sends the player back to the SpecialShop window.
        if (currentShopType == ESpecialShopType.Event && !HotTime.isExist(ECompletionType.BuffEventShop))
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_SHOPEVENT_FINISHED", "CONFIRM", OnMessageBoxCallback_ShopEventFinished);
            return;
        }

        Debug.Log("UIShop::OnClickBuy()");
            
        // 가격 체크
        string error = string.Empty;
        // Holds the player's balance in the currency the goods cost, not the goods price.
        int price = 0;
        // Each special shop type reads its own currency and error key; other shop types choose
        // between cash and gold.
        switch (currentShopType)
        {
            case ESpecialShopType.Treasure:
                price = Root.Instance.UserInfo.SkullRing;
                error = "ERROR_GAME_NOTENOUGH_SKULLRING";
                break;
        	    
            case ESpecialShopType.Arena:
                price = Root.Instance.UserInfo.Gem;
                error = "ERROR_GAME_NOTENOUGH_GEM";
                break;

            case ESpecialShopType.HeroTournament:
                price = Root.Instance.UserInfo.Trophy;
                error = "ERROR_GAME_NOTENOUGH_TROPHY";
                break;

            case ESpecialShopType.Guild:
                price = Root.Instance.UserInfo.Silver;
                error = "ERROR_GAME_NOTENOUGH_SILVER";
                break;
            
            case ESpecialShopType.Event:
                price = Root.Instance.UserInfo.EventMaterial;
                error = "ERROR_GAME_NOTENOUGH_MATERIAL";
                break;

            default:
                if (currentGoods.costCash)
                {
                    price = Root.Instance.UserInfo.Cash;
                    error = "ERROR_GAME_NOTENOUGH_CASH";
                }
                else
                {
                    price = Root.Instance.UserInfo.Gold;
                    error = "ERROR_GAME_NOTENOUGH_GOLD";
                }
                break;
        }

        // Goods costing cash are checked against cash whatever the shop type.
        if (currentGoods.costCash)
        {
            price = Root.Instance.UserInfo.Cash;
            error = "ERROR_GAME_NOTENOUGH_CASH";
        }

        // Example: a balance of 90 against a price of 100 shows the error; a balance of exactly
        // 100 goes ahead.
        if (price < currentGoods.price)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", error, "CONFIRM");
            return;
        }

        // 스페셜 상점 구매
        NetworkManager.Instance.Call(OnNetworkCallback_BuySpecialShopGoods, "ShopService.buySpecialShopGoods", new object[] { shopID, currentGoods.index, currentGoods.id });
    }

    void OnMessageBoxCallback_ShopEventFinished(int buttonIndex, string data)
    {
        // Only button index 0 acts; any other button leaves the popup open.
        if(buttonIndex == 0)
        {
            UIWindowManager.Instance.OnShowUIWindow("SpecialShop", false);
            gameObject.SetActive(false);
        }
    }

    void OnNetworkCallback_BuySpecialShopGoods(System.Collections.Hashtable data)
    {
        // The response must carry specialShop, goodsType, goods, itemID, itemKey and itemCount;
        // (int)(long) only unboxes a boxed long and throws for any other boxed type.
        Root.Instance.UserInfo.SetSpecialShop(currentShopType, (System.Collections.Hashtable)data["specialShop"]);
        int goodsType = (int)(long)data["goodsType"];
        int goods = (int)(long)data["goods"];
        Root.Instance.UserInfo.SetGoods(goodsType, goods);

        // Parsing the ToString text accepts any numeric boxed type, but throws if the value is
        // missing or not a number.
        uint itemID = uint.Parse(data["itemID"].ToString());
        uint itemKey = uint.Parse(data["itemKey"].ToString());
        int itemCount = int.Parse(data["itemCount"].ToString());

        string completionString = string.Empty;

        // Only equipment, characters and materials are added here; for any other type
        // completionString stays empty and is still passed to Send.
        EBattleRewardType brewType = GameHelper.GetBattleRewardTypeByID(itemID);
        switch (brewType)
        {
            case EBattleRewardType.Equipment:
                {
                    EquipItem item = Root.Instance.UserInfo.AddNewEquipItem(itemKey, itemID, itemCount);

                    // 업적(장비 아이템수 수집)
                    completionString = CompletionHelper.checkCompletion(ECompletionType.CollectItem, "0", itemCount);
                }
                break;
            case EBattleRewardType.Character:
                {
                    //유닛 획득 속성 구할 필요 없음
                    CharInfo charInfo = Root.Instance.UserInfo.AddNewCharInfo(itemKey, itemID);

                    // 업적(캐릭터 수집)
                    completionString = CompletionHelper.checkCompletion(ECompletionType.CollectCharacter, itemID.ToString());
                }
                break;
            case EBattleRewardType.Material:
                {
                    InvenItem item = Root.Instance.UserInfo.AddNewMaterialItem(itemKey, itemID, itemCount);

                    // 업적(스킬-재료 수집)
                    completionString = CompletionHelper.checkCompletion(ECompletionType.CollectItem, "0", itemCount);
                }
                break;
        }

        CompletionHelper.Send(completionString);

        // Marking the goods sold locally makes a later buy click on this popup show the
        // already-sold message.
        currentGoods.sold = true;

        // Sent with DONT_REQUIRE_LISTENER, so the broadcasts still go out when no window is
        // listening.
        Messenger<bool>.Broadcast("OnRefreshSpecialShopList", true, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

        // Detail 창 닫기
        gameObject.SetActive(false);
    }
}
