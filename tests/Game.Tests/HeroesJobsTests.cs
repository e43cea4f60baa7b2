using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The hero, item and formation jobs, each through the screen code that runs it, against the game
/// server stand-in.
/// </summary>
public class HeroesJobsTests : IDisposable
{
	GameServer server;
	Account account;

	public HeroesJobsTests()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		Application.dataPath = CoreRulesTests.RepoFile("src");
		GameObject root = new GameObject("[Root]");
		root.AddComponent<Root>();
		new GameObject("[Manager] GameData").AddComponent<GameDataManager>().transform.parent = root.transform;
		server = GameServer.Start();
		server.Log = line => Console.WriteLine(line);
	}

	public void Dispose()
	{
		server.Stop();
		DatabaseHelper.UnloadDatabase();
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}

	/// <summary>Logs the test user in through the intro's callback chain, after setup has filled its account.</summary>
	User LogIn(Action<User> setup = null)
	{
		bool created;
		account = server.Accounts.Login("heroes-test", out created);
		if (setup != null)
			setup(account.User);
		DatabaseHelper.LoadDatabase(new StreamReader(new MemoryStream(server.DataFile.Bytes)));
		NetworkManager.Instance.ServerProperty.ApiServerUrl = server.ApiUrl;
		Messenger.AddListener("OnReadyState", () => { });
		NetworkManager.Instance.Call(r =>
		{
			NetworkManager.Instance.ServerProperty.AccountKey = (uint)(long)r["accountKey"];
			NetworkManager.Instance.ServerProperty.SessionKey = (string)r["sessionKey"];
			NetworkManager.Instance.CallWithoutProgressUI(Intro.OnNetworkCallback_GetGameExtraInfos, "GlobalService.getGameExtraInfos", "google", "ko", "1");
		}, "LoginService.login", 1, "heroes-test");
		Assert.True(EngineLoop.RunUntil(() => server.Calls.Contains("DungeonService.getMyClearedDungeonIDs") && NetworkManager.Instance.IsEmptyRequest(), 2000));
		return account.User;
	}

	void RunUntilIdle()
	{
		Assert.True(EngineLoop.RunUntil(() => NetworkManager.Instance.IsEmptyRequest(), 2000));
	}

	static T Screen<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>A component on a new object under parent, the object inactive when asked (no Awake or OnEnable yet).</summary>
	static T Part<T>(string name, GameObject parent = null, bool active = true) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>A hero frame with its state part (element), which Setup switches unchecked.</summary>
	static UICharacterFrameLow Frame(string name, GameObject parent)
	{
		UICharacterFrameLow frame = Part<UICharacterFrameLow>(name, parent);
		frame.element = Part<XSUIState>("Element", frame.gameObject);
		return frame;
	}

	/// <summary>A large hero frame with the slot its model goes in and no element marks.</summary>
	static UICharacterFrameMid MidFrame(string name, GameObject parent)
	{
		UICharacterFrameMid frame = Part<UICharacterFrameMid>(name, parent);
		frame.slot = new GameObject("Slot").transform;
		frame.slot.parent = frame.transform;
		frame.goElement = new GameObject[0];
		frame.itemFrame = new UIItemFrame[0];
		frame.skillFrame = new UISkillFrame[0];
		return frame;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>An inventory list with no items, as the screens' lists before their rows load.</summary>
	static XSUIDraggablePanelInventory EmptyList(GameObject parent)
	{
		XSUIDraggablePanelInventory list = Part<XSUIDraggablePanelInventory>("List", parent);
		Part<UIGrid>("Grid", list.gameObject);
		return list;
	}

	/// <summary>A list cell named after a key, two levels above the tapped button, as the lists name their rows.</summary>
	static GameObject Cell(uint key)
	{
		GameObject row = new GameObject(key.ToString());
		GameObject frame = new GameObject("Frame");
		frame.transform.parent = row.transform;
		GameObject button = new GameObject("Button");
		button.transform.parent = frame.transform;
		return button;
	}

	CharInfo Hero(Character c)
	{
		return Root.Instance.UserInfo.GetCharInfoByKey(c.Key);
	}

	// Enchanting: the hero's enchant tab takes two material heroes; the server spends them and the
	// gold and the hero's enchant level and points come from its answer.
	[Fact]
	public void EnchantSpendsMaterialHeroesAndGold()
	{
		Character first = null, second = null;
		User u = LogIn(user => { first = user.AddHero(100009); second = user.AddHero(100017); });
		CharInfo target = Hero(u.Characters[0]);
		UICharacterDetailInfo detail = Part<UICharacterDetailInfo>("CharacterDetailInfo", null, false);
		Set(detail, "current_info", target);
		UICharacterEnchant enchant = Part<UICharacterEnchant>("Enchant");
		enchant.uiCharDetailInfo = detail;
		enchant.uiSelectCharacter = Part<UIInventorySelectCharacter>("SelectCharacter", enchant.gameObject, false);
		enchant.invenList = EmptyList(enchant.gameObject);
		enchant.materialFrames = new UICharacterFrameLow[6];
		for (int i = 0; i < 6; i++)
			enchant.materialFrames[i] = Frame("Material" + i, enchant.gameObject);
		enchant.labelCost = Part<UILabel>("labelCost", enchant.gameObject);
		enchant.labelPlusLv = Part<UILabel>("labelPlusLv", enchant.gameObject);
		enchant.labelExp = Part<UILabel>("labelExp", enchant.gameObject);
		enchant.sliderExp = Part<UISlider>("sliderExp", enchant.gameObject);
		enchant.sliderExpExpect = Part<UISlider>("sliderExpExpect", enchant.gameObject);
		enchant.imgSuccessType = Part<UISprite>("imgSuccessType", enchant.gameObject);
		enchant.enchantSeq = new GameObject("EnchantSeq");
		new GameObject("2").transform.parent = enchant.enchantSeq.transform;
		enchant.expSliderSeq = new GameObject("ExpSliderSeq");

		Messenger.Broadcast("OnCharacterEnchantInit");
		enchant.SendMessage("OnClickInvenItem", Cell(first.Key));
		enchant.SendMessage("OnClickInvenItem", Cell(second.Key));
		Assert.Equal("240", enchant.labelCost.text);
		enchant.SendMessage("OnClickEnchantCharacter", enchant.gameObject);
		RunUntilIdle();

		Assert.Equal(1, target.LvEnchant);
		Assert.Equal(20f, target.EnchantPoint);
		Assert.Equal(9760, Root.Instance.UserInfo.Gold);
		Assert.Null(Hero(first));
		Assert.Null(Hero(second));
		Assert.Equal(1, u.Characters[0].EnchantCount);
	}

	// Upgrading: a hero at its top level and enchant becomes its next form for gold and its
	// upgrade material, as the upgrade screen asks.
	[Fact]
	public void UpgradeTurnsAMaxedHeroIntoItsNextForm()
	{
		User u = LogIn(user =>
		{
			user.Characters[0].Exp = 1500;
			user.Characters[0].EnchantCount = 5;
			user.AddItem(2200226, 1);
		});
		CharInfo hero = Hero(u.Characters[0]);
		UIUnit unit = Part<UIUnit>("Unit", null, false);
		unit.SelectedCharacterInfo = hero;
		UIUpgrade upgrade = Part<UIUpgrade>("Upgrade", null, false);
		upgrade.uiUnit = unit;
		upgrade.sequence = new GameObject("Sequence");
		upgrade.disableGameObject = new GameObject[0];
		upgrade.material = new GameObject[0];
		upgrade.materialTable = Part<UITable>("MaterialTable", upgrade.gameObject);
		upgrade.labelDoUpgrade = Part<UILabel>("labelDoUpgrade", upgrade.gameObject);
		upgrade.uiTargetCharacterFrame = MidFrame("Target", upgrade.gameObject);
		upgrade.uiResultCharacterFrame = MidFrame("Result", upgrade.gameObject);
		upgrade.btnMemorizeCombine = new GameObject("btnMemorizeCombine");
		upgrade.popupResult = Part<UIResultPopup>("ResultPopup", null, false);
		upgrade.gameObject.SetActive(true);
		List<UIUnit.State> unitStates = new List<UIUnit.State>();
		Messenger<UIUnit.State>.AddListener("OnChangeState", unitStates.Add);
		EngineLoop.RunFrames(2);
		Assert.Equal("1000", upgrade.labelDoUpgrade.text);

		upgrade.SendMessage("OnClickUpgrade", upgrade.gameObject);
		RunUntilIdle();

		Assert.Equal(100018u, hero.ID);
		Assert.Equal(0, hero.LvEnchant);
		Assert.Equal(9000, Root.Instance.UserInfo.Gold);
		Assert.Equal(0, Root.Instance.UserInfo.GetMaterialItemByID(2200226).bundleCount);
		Assert.Equal(100018u, u.Characters[0].ID);
		EngineLoop.RunFrames(2);
		Assert.Equal(new[] { UIUnit.State.UPGRADE_RESULT }, unitStates);
	}

	// Selling: the sell screen totals the picked heroes and the server pays their price by grade;
	// the heroes leave the list.
	[Fact]
	public void SellPaysForThePickedHeroes()
	{
		Character extra = null;
		User u = LogIn(user => extra = user.AddHero(100009));
		Messenger<ECharacterListAlign>.AddListener("OnRefreshInventoryList", align => { });
		UIUnitSell sell = Screen<UIUnitSell>("Sell");

		Messenger<CharInfo>.Broadcast("OnSelectedInventoryCharacter", Root.Instance.UserInfo.GetCharInfoByKey(extra.Key));
		sell.SendMessage("OnClickSell", sell.gameObject);
		RunUntilIdle();

		Assert.Null(Root.Instance.UserInfo.GetCharInfoByKey(extra.Key));
		Assert.Equal(10050, Root.Instance.UserInfo.Gold);
		Assert.Equal(u.Gold, Root.Instance.UserInfo.Gold);
	}
}
