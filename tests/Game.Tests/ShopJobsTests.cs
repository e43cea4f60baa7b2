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
		shop.gameObject.SetActive(false);
	}
}
