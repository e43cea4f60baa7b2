using System;
using System.Linq;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The special shop as a user runs it: the game in the lobby (SocialLobby) against the game server
/// stand-in; the lobby's shop button opens the window by name, its rows come from the server's
/// goods of the DataSpecialShop record, a row's tap opens the buy window and its buy button buys.
/// </summary>
[Collection("Social lobby")]
public class ShopJobsTests
{
	readonly GameHost host;

	public ShopJobsTests(SocialLobby lobby)
	{
		host = lobby.Host;
	}

	GameServerStandIn.User Me { get { return host.Server.Accounts.ByUserKey(Root.Instance.UserInfo.Key).User; } }

	static UserInfo Client { get { return Root.Instance.UserInfo; } }

	static MessageBox Box()
	{
		return Root.Instance.CommonUIManager.GetControlGameObject("MessageBox").GetComponent<MessageBox>();
	}

	static void Answered()
	{
		Assert.True(EngineLoop.RunUntil(() => NetworkManager.Instance.IsEmptyRequest(), 600), "no answer");
	}

	/// <summary>The player's tap on the lobby's normal shop button: the special shop it opened, with its goods.</summary>
	static UISpecialShop OpenNormalShop()
	{
		UnityEngine.Object.FindObjectOfType<UILobbyMain>().transform.Find("btnNormalShop").SendMessage("OnClick");
		Answered();
		Assert.True(UIWindowManager.Instance.IsShow("SpecialShop"), "SpecialShop did not open");
		return UIWindowManager.Instance.GetUIWindowComponent<UISpecialShop>("SpecialShop");
	}

	/// <summary>The player's tap on a goods row, then on the buy window's buy button.</summary>
	static void Buy(UISpecialShop shop, int index)
	{
		shop.listShopItem.transform.Find(index.ToString()).SendMessage("OnClick");
		Assert.True(UIWindowManager.Instance.IsShow("BuyShopItemInfo"), "BuyShopItemInfo did not open");
		UIWindowManager.Instance.GetUIWindowComponent<UIBuyShopItemInfo>("BuyShopItemInfo").transform.Find("btnBuy").SendMessage("OnClick");
		Answered();
	}

	/// <summary>The player's tap on a window's back button.</summary>
	static void Back(Component window)
	{
		window.transform.Find("btnBack").SendMessage("OnClick");
	}

	// Special shop: the lobby's button opens it with the shop's static goods first (5 character
	// potions, 100 gold each); buying them takes 500 gold and gives the potions, the row sold.
	[Fact]
	public void SpecialShopBuyWithGold()
	{
		Me.Gold = Math.Max(Me.Gold, 1000);
		Client.Gold = Me.Gold;
		UISpecialShop shop = OpenNormalShop();
		SpecialShopState state = Me.SpecialShops[(int)ESpecialShopType.Normal];
		Assert.Equal(2, shop.listShopItem.GetItemCount());
		Assert.Equal(2200106u, state.Goods[0].ID);

		int gold = Client.Gold;
		int potions = Client.GetMaterialItemCountByID(2200106);
		Buy(shop, 0);
		Assert.Equal(gold - 500, Client.Gold);
		Assert.Equal(Me.Gold, Client.Gold);
		Assert.Equal(potions + 5, Client.GetMaterialItemCountByID(2200106));
		Assert.Equal(potions + 5, Me.CountOf(2200106));
		Assert.True(Client.GetSpecialShopGoodsList(ESpecialShopType.Normal)[0].sold);
		// The other row's item frame opens its buy window too.
		shop.listShopItem.transform.Find("1/Type/Item/ItemFrame/spriteFrame").SendMessage("OnClick");
		Assert.True(UIWindowManager.Instance.IsShow("BuyShopItemInfo"));
		Back(UIWindowManager.Instance.GetUIWindowComponent<UIBuyShopItemInfo>("BuyShopItemInfo"));
		Back(shop);
		Assert.False(UIWindowManager.Instance.IsShow("SpecialShop"));
	}

	// The server's rule: goods the account can't pay for are refused (the client believing it
	// has the gold), nothing taken or given, the goods still on sale.
	[Fact]
	public void SpecialShopRefusesGoodsNotPaidFor()
	{
		UISpecialShop shop = OpenNormalShop();
		int index = Client.GetSpecialShopGoodsList(ESpecialShopType.Normal).First(g => !g.sold).index;
		uint id = Me.SpecialShops[(int)ESpecialShopType.Normal].Goods[index].ID;
		Me.Gold = 1;
		Client.Gold = 100000;
		int count = Me.CountOf(id);
		Buy(shop, index);
		Assert.True(Box().gameObject.activeSelf);
		Box().oneButton.SendMessage("OnClick");
		Assert.Equal(1, Me.Gold);
		Assert.Equal(count, Me.CountOf(id));
		Assert.False(Me.SpecialShops[(int)ESpecialShopType.Normal].Goods[index].Sold);
		Assert.False(Client.GetSpecialShopGoodsList(ESpecialShopType.Normal)[index].sold);
		Client.Gold = Me.Gold;
		Back(UIWindowManager.Instance.GetUIWindowComponent<UIBuyShopItemInfo>("BuyShopItemInfo"));
		Assert.False(UIWindowManager.Instance.IsShow("BuyShopItemInfo"));
		Assert.True(UIWindowManager.Instance.IsShow("SpecialShop"));
		Back(shop);
		Assert.False(UIWindowManager.Instance.IsShow("SpecialShop"));
	}

	// Package shop: the shop's package tab offers the package shop's package. Its store receipt
	// (sent as the package window sends a paid one) brings the package by mail, and the server's
	// package list, read as at login, has it bought: the tab shows it sold out and refuses it.
	[Fact]
	public void PackageShopListsBoughtPackage()
	{
		UnityEngine.Object.FindObjectOfType<UIBottomMenu>().transform.Find("btnShop").SendMessage("OnClick");
		UIShop shop = UIWindowManager.Instance.GetUIWindowComponent<UIShop>("Shop");
		shop.SetShopState(UIShop.Tab.Package);
		Transform row = shop.penalList[(int)UIShop.Tab.Package].GetComponentInChildren<UIGrid>().transform.Find("2600001");
		Assert.True(Root.Instance.IsShowPackageItem(2600001));
		// The row's icon comes from the served address.
		Assert.True(EngineLoop.RunUntil(() => row.GetComponent<UIShopItem>().downTexPackage.isLoadedTexture, 300), "the package icon did not load");

		// The row's buy button opens the package popup; its background come, the item's slot,
		// tapped and confirmed, asks the server and the store, which answers unpaid: nothing is bought.
		row.Find("btnBuy").SendMessage("OnClick");
		Transform popup = Root.Instance.CommonUIManager.GetUI("PackagePopupList").transform.Find("2600001");
		Assert.True(popup.gameObject.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => popup.Find("ItemCount/1/Grid/1490011") != null, 300), "the package popup did not load");
		Assert.Equal(DataPackageShop.GetByID(2600001).GetNAME(), popup.Find("Info/labelTitle").GetComponent<UILabel>().text);
		int mails = Me.Mails.Count;
		popup.Find("ItemCount/1/Grid/1490011").SendMessage("OnClick");
		Box().twoButton2.SendMessage("OnClick");
		Answered();
		Assert.Equal("ShopService.checkBuyPackage", host.Server.Calls.Last());
		Assert.Equal(mails, Me.Mails.Count);
		Assert.True(Root.Instance.IsShowPackageItem(2600001));
		popup.Find("Func/btnBack").SendMessage("OnClick");
		Assert.False(popup.gameObject.activeSelf);

		string receipt = "{\"orderId\":\"" + Guid.NewGuid() + "\",\"productId\":\"package_01\"}";
		NetworkManager.Instance.Call(r => { }, "ShopService.buyPackage", 1490011u, receipt, "2.99");
		Answered();
		Assert.Contains(Me.Mails, m => m.MainType == Api.MailPackageShop && m.Value == "1300069");

		Callback ready = () => { };
		Messenger.AddListener("OnReadyState", ready);
		try
		{
			NetworkManager.Instance.Call(Intro.OnNetworkCallback_PackageShop, "ShopService.getPackageShop");
			Answered();
		}
		finally
		{
			Messenger.RemoveListener("OnReadyState", ready);
		}
		Assert.False(Root.Instance.IsShowPackageItem(2600001));

		shop.SetShopState(UIShop.Tab.Package);
		row = shop.penalList[(int)UIShop.Tab.Package].GetComponentInChildren<UIGrid>().transform.Find("2600001");
		Assert.Equal(Localization.Localize("UI_LABEL_SHOP_ITEM_SELLOUT"), row.GetComponent<UIShopItem>().labelCost.text);
		row.Find("btnBuy").SendMessage("OnClick");
		Assert.True(Box().gameObject.activeSelf);
		Box().oneButton.SendMessage("OnClick");
		Back(shop);
		Assert.False(UIWindowManager.Instance.IsShow("Shop"));
	}
}
