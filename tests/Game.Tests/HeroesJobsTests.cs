using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The hero, item and formation jobs, each through the screen code that runs it, against the game
/// server stand-in.
/// </summary>
public class HeroesJobsTests : IDisposable
{
	GameHost host;
	Account account;

	public HeroesJobsTests()
	{
		EngineLoop.Reset();
		DatabaseHelper.bInitDatabaseLoader = true;
		DatabaseHelper.UnloadDatabase();
	}

	public void Dispose()
	{
		foreach (Action remove in listeners)
			remove();
		if (host != null)
			host.Stop();
		EngineLoop.Reset();
	}

	readonly List<Action> listeners = new List<Action>();

	/// <summary>Listens to a message the screen under test sends (the unit screen's state), until the test ends.</summary>
	void Listen<T>(string message, Callback<T> handler)
	{
		Messenger<T>.AddListener(message, handler);
		listeners.Add(() => Messenger<T>.RemoveListener(message, handler));
	}

	/// <summary>
	/// Starts the game as the Player does and runs it to the lobby; setup first fills the account
	/// this device will log in to.
	/// </summary>
	User LogIn(Action<User> setup = null)
	{
		host = GameHost.Start();
		bool created;
		account = host.Server.Accounts.Login(SystemInfo.deviceUniqueIdentifier, out created);
		if (setup != null)
			setup(account.User);
		Assert.True(host.RunToLobby(3000));
		RunUntilIdle();
		return account.User;
	}

	/// <summary>The player's YES on the message box the screen asked with.</summary>
	static void Yes()
	{
		GameObject box = Root.Instance.CommonUIManager.GetUI("MessageBox");
		Assert.True(box.activeSelf);
		box.GetComponent<MessageBox>().twoButton2.SendMessage("OnClick");
	}

	void RunUntilIdle()
	{
		Assert.True(EngineLoop.RunUntil(() => NetworkManager.Instance.IsEmptyRequest(), 2000));
	}

	CharInfo Hero(Character c)
	{
		return Root.Instance.UserInfo.GetCharInfoByKey(c.Key);
	}

	/// <summary>
	/// The heroes window opened by the bottom menu's button (on top it loads its deck cache and hero
	/// list), the hero's row in its list tapped.
	/// </summary>
	static UIUnit Heroes(CharInfo pick = null)
	{
		GameObject.Find("BottomMenu/btnUnit").SendMessage("OnClick");
		UIUnit unit = UIWindowManager.Instance.GetUIWindowComponent<UIUnit>("Unit");
		if (pick != null)
			Tap(unit, pick.Key);
		return unit;
	}

	/// <summary>The player's tap on the heroes list's row of the hero with that key.</summary>
	static void Tap(UIUnit unit, uint key)
	{
		Tap(unit.panelInventory, key.ToString());
	}

	/// <summary>The player's tap on a list's row (by the name the list gave it) or a part of it.</summary>
	static void Tap(Component list, string row)
	{
		list.GetComponentInChildren<UIGrid>().transform.Find(row).SendMessage("OnClick");
	}

	/// <summary>The hero's enchant tab, opened with the formation's enchant button.</summary>
	static UICharacterEnchant EnchantTab(CharInfo hero)
	{
		Press(Heroes(hero), "BottomButtons/btnChangeEnchant");
		return UIWindowManager.Instance.GetUIWindow("CharacterDetailInfo").GetComponentInChildren<UICharacterEnchant>();
	}

	/// <summary>The player's tap on one of the formation panel's buttons.</summary>
	static void Press(UIUnit unit, string button)
	{
		unit.uiFormation.transform.Find(button).SendMessage("OnClick");
	}

	// Enchanting: the hero's enchant tab takes two material heroes; the server spends them and the
	// gold and the hero's enchant level and points come from its answer.
	[Fact]
	public void EnchantSpendsMaterialHeroesAndGold()
	{
		Character first = null, second = null;
		User u = LogIn(user => { first = user.AddHero(100009); second = user.AddHero(100017); second.CreateDate = second.CreateDate.AddDays(1); });
		CharInfo target = Hero(u.Characters[0]);
		UICharacterEnchant enchant = EnchantTab(target);
		enchant.transform.Find("btnAlignGet").SendMessage("OnClick");
		Assert.Equal(second.Key.ToString(), enchant.invenList.GetComponentInChildren<UIGrid>().transform.GetChild(0).name);

		Tap(enchant.invenList, first.Key + "/Line/CharacterFrame");
		Tap(enchant.invenList, second.Key + "/Line/CharacterFrame");
		Assert.Equal("240", enchant.labelCost.text);
		enchant.transform.Find("btnEnchant").SendMessage("OnClick");
		RunUntilIdle();

		Assert.Equal(1, target.LvEnchant);
		Assert.Equal(20f, target.EnchantPoint);
		Assert.Equal(9760, Root.Instance.UserInfo.Gold);
		Assert.Null(Hero(first));
		Assert.Null(Hero(second));
		Assert.Equal(1, u.Characters[0].EnchantCount);
	}

	// Upgrading: a hero at its top level and enchant becomes its next form for gold and its
	// upgrade material, as the upgrade screen asks. The result's confirm goes back to the
	// formation, whose back closes the heroes window.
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
		UIUnit unit = Heroes(hero);
		List<UIUnit.State> unitStates = new List<UIUnit.State>();
		Listen<UIUnit.State>("OnChangeState", unitStates.Add);
		Press(unit, "BottomButtons/btnChangeUpgrade");
		EngineLoop.RunFrames(2);
		Assert.Equal("1000", unit.uiUpgrade.labelDoUpgrade.text);

		unit.uiUpgrade.labelDoUpgrade.transform.parent.SendMessage("OnClick");
		RunUntilIdle();

		Assert.Equal(100018u, hero.ID);
		Assert.Equal(0, hero.LvEnchant);
		Assert.Equal(9000, Root.Instance.UserInfo.Gold);
		Assert.Equal(0, Root.Instance.UserInfo.GetMaterialItemByID(2200226).bundleCount);
		Assert.Equal(100018u, u.Characters[0].ID);
		EngineLoop.RunFrames(2);
		Assert.Equal(new[] { UIUnit.State.UPGRADE_SELECT_MATERIAL, UIUnit.State.UPGRADE_RESULT }, unitStates);

		Assert.True(EngineLoop.RunUntil(() => unit.uiResultPopup.gameObject.activeSelf, 30 * 5));
		unit.uiResultPopup.transform.Find("btnConfirm").SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		Assert.False(unit.uiResultPopup.gameObject.activeSelf);
		Assert.Equal("Formation", unit.uiState.GetActive().name);
		unit.transform.Find("btnBack").SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		Assert.False(unit.gameObject.activeSelf);
	}

	// Super enchant: a second S-grade copy of the hero opens its first extra equipment slot.
	[Fact]
	public void SuperEnchantOpensAnEquipmentSlot()
	{
		Character target = null, material = null, ultimate = null, copy = null;
		LogIn(user =>
		{
			target = user.AddHero(100021);
			material = user.AddHero(100021);
			ultimate = user.AddHero(100022);
			ultimate.Exp = 53250;
			ultimate.EnchantCount = 5;
			copy = user.AddHero(100022);
		});
		UIUnit unit = Heroes(Hero(target));
		Press(unit, "BottomButtons/btnChangeSuperEnchant");
		EngineLoop.RunFrames(2);

		Tap(unit, material.Key);
		UISuperEnchant superEnchant = unit.uiSuperEnchant;
		Assert.Equal("2000", superEnchant.labelDoEnchant.text);
		superEnchant.labelDoEnchant.transform.parent.SendMessage("OnClick");
		RunUntilIdle();

		Assert.Equal("100", Hero(target).OpenEquipmentSlot);
		Assert.Null(Hero(material));
		Assert.Equal(8000, Root.Instance.UserInfo.Gold);

		// The ultimate: a grade 6 hero at its top level and enchant takes a copy of itself (picked in
		// the list) for its price, once the player confirms.
		unit.transform.Find("btnBack").SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		Tap(unit, ultimate.Key);
		Press(unit, "BottomButtons/btnChangeUltimate");
		EngineLoop.RunFrames(2);
		Tap(unit, copy.Key);
		Assert.Equal("3000", unit.uiUltimate.transform.Find("btnUltimate/labelGoldValue").GetComponent<UILabel>().text);
		unit.uiUltimate.transform.Find("btnUltimate").SendMessage("OnClick");
		Yes();
		RunUntilIdle();
		Assert.Equal(1, Hero(ultimate).ultimate);
		Assert.Null(Hero(copy));
		Assert.Equal(5000, Root.Instance.UserInfo.Gold);
	}

	// Combining: two fully enchanted heroes of one grade make a hero of the next grade, once the
	// player confirms combining main heroes.
	[Fact]
	public void CombineMakesAHeroOfTheNextGrade()
	{
		Character target = null, material = null;
		LogIn(user =>
		{
			target = user.AddHero(100009);
			material = user.AddHero(100009);
			target.EnchantCount = material.EnchantCount = 5;
		});
		UIUnit unit = Heroes(Hero(target));
		Press(unit, "BottomButtons/btnChangeCombine");
		EngineLoop.RunFrames(2);

		Tap(unit, material.Key);
		unit.uiCombine.labelDoCombine.transform.parent.SendMessage("OnClick");
		Yes();
		RunUntilIdle();

		Assert.Null(Hero(target));
		Assert.Null(Hero(material));
		CharInfo result = unit.SelectedCharacterInfo;
		Assert.Equal(EGrade.C, result.GetGrade());
		Assert.Same(result, Root.Instance.UserInfo.GetCharInfoByKey(result.Key));
		Assert.Equal(9500, Root.Instance.UserInfo.Gold);

		// The result popup offers to draw the new hero again, for its grade's cash price.
		Transform recombine = unit.uiResultPopup.btnRecombine.transform;
		Assert.True(EngineLoop.RunUntil(() => recombine.gameObject.activeInHierarchy, 30 * 5));
		Assert.Equal("10", recombine.Find("labelCashValue").GetComponent<UILabel>().text);
		Assert.Equal("100", recombine.Find("labelRemainCashValue").GetComponent<UILabel>().text);
		// Answered NO, the offer leaves its button to be tapped again.
		recombine.SendMessage("OnClick");
		Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>().twoButton1.SendMessage("OnClick");
		Assert.True(recombine.GetComponent<BoxCollider>().enabled);
		recombine.SendMessage("OnClick");
		Yes();
		RunUntilIdle();
		Assert.Null(Root.Instance.UserInfo.GetCharInfoByKey(result.Key));
		Assert.Equal(EGrade.C, unit.SelectedCharacterInfo.GetGrade());
		Assert.Equal(90, Root.Instance.UserInfo.Cash);
		Assert.Equal(90, account.User.Cash);
	}

	// Memorize combine: three hero memories of one tier make the memory the upgrade asks for; the
	// panel's back closes it.
	[Fact]
	public void MemorizeCombineMakesTheUpgradeMemory()
	{
		User u = LogIn(user => { user.AddItem(2200223, 2); user.AddItem(2200220, 1); });
		UIUnit unit = Heroes(Hero(u.Characters[0]));
		Press(unit, "BottomButtons/btnChangeUpgrade");
		EngineLoop.RunFrames(2);
		unit.uiUpgrade.btnMemorizeCombine.SendMessage("OnClick");
		UIUnitMemofizeCombine memorize = unit.uiUpgrade.unitMemorizeCombine.GetComponent<UIUnitMemofizeCombine>();

		foreach (uint id in new uint[] { 2200223, 2200223, 2200220 })
			Tap(memorize.listMaterialItem, id + "/Frame");
		Assert.Equal("300", memorize.labelCost.text);
		memorize.btnCombine.SendMessage("OnClick");
		RunUntilIdle();

		Assert.Equal(1, Root.Instance.UserInfo.GetMaterialItemCountByID(2200226));
		Assert.Null(Root.Instance.UserInfo.GetMaterialItemByID(2200223));
		Assert.Null(Root.Instance.UserInfo.GetMaterialItemByID(2200220));
		Assert.Equal(9700, Root.Instance.UserInfo.Gold);

		memorize.transform.Find("btnBack").SendMessage("OnClick");
		Assert.False(memorize.gameObject.activeSelf);
	}

	// Skills: a skill at its top level offers its reset, which takes it back to its first level
	// for gold once confirmed; the skill panel then raises it one level for gold and the level's
	// material; the hero's skill levels come from the server's answers.
	[Fact]
	public void SkillUpgradeRaisesTheSkillLevel()
	{
		User u = LogIn(user => { user.AddItem(2200129, 1); user.Characters[0].SkillLevel = "45000000"; });
		CharInfo hero = Hero(u.Characters[0]);
		UICharacterDetailInfo detail = DetailOf();
		detail.skill[0].SendMessage("OnClick");
		detail.skillUpgradeInfo.transform.Find("Upgrade/State/MaxLevel/btnResetSkill").SendMessage("OnClick");
		Yes();
		RunUntilIdle();
		Assert.Equal(1, hero.GetSkillLevel(0));
		Assert.Equal(9500, Root.Instance.UserInfo.Gold);

		detail.skillUpgradeInfo.btnUpgradeSkill.SendMessage("OnClick");
		RunUntilIdle();

		Assert.Equal(2, hero.GetSkillLevel(0));
		Assert.Equal(9217, Root.Instance.UserInfo.Gold);
		Assert.Equal(0, Root.Instance.UserInfo.GetMaterialItemByID(2200129).bundleCount);
		Assert.Equal("02000000", u.Characters[0].SkillLevel);
		// The panel's help button opens the talks window with the skill upgrade's help.
		detail.skillUpgradeInfo.transform.Find("btnHelp").SendMessage("OnClick");
		Assert.Equal(Localization.Localize("HELP_SKILLUP").Split(';'), UIWindowManager.Instance.GetUIWindowComponent<UIScriptPortrait>("UIScriptPortrait").scriptList);
	}

	// Nation skills: the first skill, tapped by a user of its level, is learned for cash, then
	// raised a level for gold with the raise button; the back closes the window.
	[Fact]
	public void NationSkillIsLearnedThenRaised()
	{
		User u = LogIn(user => user.Exp = 4000);
		GameObject.Find("BottomMenu/btnNationSkill").SendMessage("OnClick");
		UINationSkillInfo nation = UIWindowManager.Instance.GetUIWindowComponent<UINationSkillInfo>("NationSkillInfo");

		nation.skillFrames[0].SendMessage("OnClick");
		RunUntilIdle();
		Assert.Equal(10, Root.Instance.UserInfo.NationSkillUserLevel);
		Assert.Equal(1, Root.Instance.UserInfo.GetNationSkillLevelByIndex(0));
		Assert.Equal(90, Root.Instance.UserInfo.Cash);

		nation.btnSkillLevelup.SendMessage("OnClick");
		RunUntilIdle();
		Assert.Equal(2, Root.Instance.UserInfo.GetNationSkillLevelByIndex(0));
		Assert.Equal(9991, Root.Instance.UserInfo.Gold);
		Assert.Equal("9991", GameObject.Find("TopMenu/Gold/labelGoldValue").GetComponent<UILabel>().text);
		Assert.Equal(new[] { 2, 0, 0, 0, 0, 0, 0, 0 }, u.NationSkillLevels);

		nation.transform.Find("btnBack").SendMessage("OnClick");
		Assert.False(nation.gameObject.activeSelf);
	}

	// The hero list, as the heroes button opens it: the heroes of the shown deck first, in slot
	// order, then the others by grade (the default order).
	[Fact]
	public void HeroListPutsTheDeckFirstThenSortsByGrade()
	{
		Character low = null, high = null;
		User u = LogIn(user => { low = user.AddHero(100010); high = user.AddHero(100021); });
		UIUnit unit = Heroes();
		List<CharInfo> list = (List<CharInfo>)typeof(UIUnit).GetField("listCharInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(unit);
		Assert.Equal(new[] { u.Characters[0].Key, u.Characters[1].Key, high.Key, low.Key }, list.ConvertAll(c => c.Key));
	}

	// The hero detail: the random exp button spends cash and the hero gains the exp the server
	// drew.
	[Fact]
	public void DetailRandomExpRaisesTheHero()
	{
		User u = LogIn();
		CharInfo hero = Hero(u.Characters[0]);
		UICharacterDetailInfo detail = DetailOf();

		detail.btnRandomExpUp.SendMessage("OnClick");
		Yes();
		RunUntilIdle();

		Assert.Equal(90, Root.Instance.UserInfo.Cash);
		Assert.Contains(hero.Exp, new[] { 100, 200, 400 });
		Assert.Equal(u.Characters[0].Exp, hero.Exp);
		Assert.True(detail.btnRandomExpUp.GetComponent<BoxCollider>().enabled);

		// The hero picker (the hero's frame button) shows the tapped hero; the previous hero goes back.
		detail.btnSelectCharacter.SendMessage("OnClick");
		Tap(detail.uiSelectChar.GetComponent<UIInventorySelectCharacter>().panelInventory, u.Characters[1].Key + "/Line/CharacterFrame");
		Assert.Same(Hero(u.Characters[1]), detail.GetCharInfo());
		detail.transform.Find("btnPrevCharacter").SendMessage("OnClick");
		Assert.Same(hero, detail.GetCharInfo());
		Assert.Equal(Localization.Localize("HUMAN_RACHEL01"), detail.characterFrame.labelName.text);
	}

	// The book (the lobby's book button): each main hero is listed once, at its highest grade;
	// heroes the player has collected (any grade) are drawn in full colour, the others greyed. A
	// hero's skill held shows its detail. A collected hero's rating board takes the user's posting.
	[Fact]
	public void BookShowsCollectedHeroesInColour()
	{
		LogIn();
		GameObject.Find("LobbyMain/btnCollectionBook").SendMessage("OnClick");
		UICharacterBook book = UIWindowManager.Instance.GetUIWindowComponent<UICharacterBook>("CollectionBook");
		EngineLoop.RunFrames(1);

		XSUIDraggablePanelInventory.Line line = book.uiCharacter.panelList.lineList.Find(l => l.idx == 1);
		UICharacterFrameLow[] frames = Array.ConvertAll(line.go, go => go.GetComponent<UIBookItem>().frameCharacter);
		Assert.Equal(new[] { "100021", "100010", "100586" }, Array.ConvertAll(frames, f => f.name));
		Assert.Equal(new[] { Color.white, Color.white, Color.gray }, Array.ConvertAll(frames, f => f.gradeFrame.color));

		frames[0].SendMessage("OnClick");
		// A skill held shows its detail; let go it hides.
		Transform skill = book.uiCharacter.transform.Find("Skills/0");
		skill.SendMessage("OnPress", true);
		Assert.True(Root.Instance.CommonUIManager.GetUI("SkillDetail").activeSelf);
		skill.SendMessage("OnPress", false);
		Assert.False(Root.Instance.CommonUIManager.GetUI("SkillDetail").activeSelf);
		book.uiCharacter.transform.Find("btnRatingBoard").SendMessage("OnClick");
		Transform board = UIWindowManager.Instance.GetUIWindow("RatingBoard").transform;
		RunUntilIdle();
		Assert.Equal(DataActor.GetByID(100021).GetNAME(), board.Find("Info/CharacterInfo/labelName").GetComponent<UILabel>().text);
		board.Find("Posting/Input").SendMessage("OnSelect", true);
		board.Find("Posting/Input").SendMessage("OnInput", "Strong");
		board.Find("Posting/btnPosting").SendMessage("OnClick");
		RunUntilIdle();
		Assert.Equal("Strong", board.GetComponentInChildren<UITable>().transform.GetChild(0).Find("labelDesc").GetComponent<UILabel>().text);
		// The grade buttons step through the hero's forms; the stat button shows its detailed stats.
		frames[1].SendMessage("OnClick");
		book.uiCharacter.transform.Find("btnGradeDown").SendMessage("OnClick");
		Assert.Equal(100009u, book.uiCharacter.targetID);
		book.uiCharacter.transform.Find("btnStatDetail").SendMessage("OnClick");
		Assert.True(book.uiCharacter.statDetail.gameObject.activeSelf);

		// The item tab lists each weapon line once, at its top grade; a tapped one shows its page and
		// what upgrades into it.
		book.bookTab[1].SendMessage("OnClick");
		Assert.Equal("Item", book.uiState.GetActive().name);
		line = book.uiEquipment.panelList.lineList.Find(l => l.idx == 1);
		UIItemFrame[] items = Array.ConvertAll(line.go, go => go.GetComponent<UIBookItem>().frameEquipment);
		Assert.Equal(new[] { "400049", "400002", "400001" }, Array.ConvertAll(items, f => f.name));
		items[1].SendMessage("OnClick");
		Assert.Equal(400002u, book.uiEquipment.targetID);
		Assert.Contains(DataEquipment.GetByID(400002).GetNAME(), book.uiEquipment.detailItem.labelName.text);
		Assert.Equal("400001", book.uiEquipment.upgradeMaterial[0].name);
		// The axe's grade down shows the lower grade of its line.
		items[0].SendMessage("OnClick");
		book.uiEquipment.transform.Find("btnGradeDown").SendMessage("OnClick");
		Assert.Equal(400043u, book.uiEquipment.targetID);
	}

	// Selling: the sell screen totals the picked heroes and the server pays their price by grade;
	// the heroes leave the list. The back goes back to the formation.
	[Fact]
	public void SellPaysForThePickedHeroes()
	{
		Character extra = null;
		User u = LogIn(user => extra = user.AddHero(100009));
		UIUnit unit = Heroes();
		Press(unit, "BottomButtons/btnChangeSell");
		EngineLoop.RunFrames(2);

		Tap(unit, extra.Key);
		unit.uiSell.transform.Find("btnSell").SendMessage("OnClick");
		RunUntilIdle();

		Assert.Null(Root.Instance.UserInfo.GetCharInfoByKey(extra.Key));
		Assert.Equal(10050, Root.Instance.UserInfo.Gold);
		Assert.Equal(u.Gold, Root.Instance.UserInfo.Gold);

		unit.transform.Find("btnBack").SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		Assert.Equal("Formation", unit.uiState.GetActive().name);
	}

	/// <summary>The hero page on the deck's leader, opened by the lobby's inventory button, on the tab tapped.</summary>
	static UICharacterDetailInfo DetailOf(UICharacterDetailInfo.ESideInfo tab = UICharacterDetailInfo.ESideInfo.Info)
	{
		GameObject.Find("BottomMenu/btnInventory").SendMessage("OnClick");
		UICharacterDetailInfo detail = UIWindowManager.Instance.GetUIWindowComponent<UICharacterDetailInfo>("CharacterDetailInfo");
		EngineLoop.RunFrame();
		detail.sideInfoTab[(int)tab].SendMessage("OnClick");
		return detail;
	}

	/// <summary>A sword worn in the hero's first slot, on the server account.</summary>
	static WornItem WearSword(User user, int enchantExp = 0)
	{
		WornItem sword = new WornItem { Key = user.NewKey(), ID = 400001, CharacterKey = user.Characters[0].Key, SlotNo = 0, EnchantExp = enchantExp };
		user.Worn.Add(sword);
		return sword;
	}

	/// <summary>The item tab's enchant panel on the leader's weapon: the weapon slot tapped, then the enchant button.</summary>
	static UIEquipEnchant EquipEnchantPanel()
	{
		UICharacterDetailInfo detail = DetailOf(UICharacterDetailInfo.ESideInfo.Item);
		detail.itemSlot[0].SendMessage("OnClick");
		UIItem item = detail.uiItem;
		item.btnEnchant.SendMessage("OnClick");
		return item.uiEnchant;
	}

	// The inventory: stacks are listed in bundles of 99 on their tabs and counted against the slots;
	// buying slots spends cash and raises the count, for good.
	[Fact]
	public void InventoryCountsBundlesAndBuysSlots()
	{
		LogIn(user => { user.AddItem(2200001, 250); user.AddItem(400001, 2); user.AddItem(2200106, 3); });
		UIItemInventory inventory = DetailOf(UICharacterDetailInfo.ESideInfo.Item).uiInventory;

		Assert.Equal("(5/50)", inventory.labelInventoryCount.text);
		Assert.Equal(new[] { 99, 99, 52 }, Array.ConvertAll(new[] { 0, 1, 2 }, i => inventory.GetInvenItem(UIItemInventory.Tab.Etc, i).bundleCount));

		inventory.btnExtensionInventory.SendMessage("OnClick");
		Yes();
		RunUntilIdle();
		Assert.Equal("(5/55)", inventory.labelInventoryCount.text);
		Assert.Equal(80, Root.Instance.UserInfo.Cash);
		Assert.Equal(string.Format(Localization.instance.Get("MSG_BUY_ITEM_INVENTORY"), 5, 50, 55), Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>().labelMessage.text);

		// The slots bought stay at the next login: the page closed, the options' logout, the intro's sign-in.
		GameObject.Find("CharacterDetailInfo/btnBack").SendMessage("OnClick");
		GameObject.Find("LobbyMain/btnOption").SendMessage("OnClick");
		GameObject.Find("Option/Account/btnLogOut").SendMessage("OnClick");
		Yes();
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Intro/Auth") != null, 600));
		GameObject.Find("Intro/Auth/btnFenvirioLogin").SendMessage("OnClick");
		Assert.True(host.RunToLobby(3000));
		Assert.Equal(55, Root.Instance.UserInfo.MaxItemInventoryCount);
	}

	// Equipping: the sword picked in the inventory goes into the hero's weapon slot once the player
	// confirms; one sword leaves the stack.
	[Fact]
	public void EquipPutsTheSwordInTheWeaponSlot()
	{
		User u = LogIn(user => user.AddItem(400001, 2));
		CharInfo hero = Hero(u.Characters[0]);
		UICharacterDetailInfo detail = DetailOf(UICharacterDetailInfo.ESideInfo.Item);
		PickFirst(detail.uiInventory, UIItemInventory.Tab.Equip);

		detail.uiItemEquip.btnEquip.SendMessage("OnClick");
		Yes();
		RunUntilIdle();

		Assert.Equal(400001u, hero.GetEquipItemBySlotNo(0).id);
		Assert.Equal(1, Root.Instance.UserInfo.GetDontEquipedItemByID(400001).bundleCount);
		Assert.Equal(hero.Key, u.Worn[0].CharacterKey);

		detail.uiItem.btnUnEquip.SendMessage("OnClick");
		Yes();
		RunUntilIdle();
		Assert.Null(hero.GetEquipItemBySlotNo(0));
		Assert.Equal(2, Root.Instance.UserInfo.GetDontEquipedItemByID(400001).bundleCount);
	}

	/// <summary>The player's taps on an inventory tab and its first row.</summary>
	static void PickFirst(UIItemInventory inventory, UIItemInventory.Tab tab)
	{
		inventory.invenTab[(int)tab].SendMessage("OnClick");
		Tap(inventory.invenList[(int)tab], "0/Frame");
	}

	// Equipment enchant: two weapon materials and an enchant potion feed the worn sword 100 exp,
	// one enchant; the price is the sword's enchant price per material.
	[Fact]
	public void EquipEnchantFeedsMaterialsToTheWornSword()
	{
		User u = LogIn(user => { WearSword(user); user.AddItem(2200001, 2); user.AddItem(2200112, 1); });
		CharInfo hero = Hero(u.Characters[0]);
		EquipItem sword = hero.GetEquipItemBySlotNo(0);
		UIEquipEnchant enchant = EquipEnchantPanel();

		foreach (int index in new[] { 0, 1, 1 })
			Tap(enchant.invenList, index + "/Frame");
		Assert.Equal("+1", enchant.labelEnchantCount.text);
		Assert.Equal("300", enchant.labelGold.text);
		enchant.btnEnchant.SendMessage("OnClick");
		RunUntilIdle();

		Assert.Equal(100, sword.EnchantExp);
		Assert.Equal(1, sword.EnchantCount);
		Assert.Equal(9700, Root.Instance.UserInfo.Gold);
		Assert.Null(Root.Instance.UserInfo.GetMaterialItemByID(2200001));
		Assert.Equal(100, u.Worn[0].EnchantExp);
		// The result plays by itself: the three materials' effect, the spent materials taken off the
		// panel, the exp bar counted up to the new enchant, the effect off again.
		UIEquipEnchantResult result = enchant.uiEnchantResult;
		GameObject effect = result.sequence.transform.Find("03").gameObject;
		Assert.True(effect.activeSelf);
		Assert.Equal("0", enchant.labelGold.text);
		Assert.True(EngineLoop.RunUntil(() => !effect.activeSelf && !result.goSuccessType.activeSelf, 30 * 3));
		Assert.Equal(sword.EnchantCountToString, result.exp[1].labelCount.text);
	}

	// Equipment upgrade: the fully enchanted sword becomes its next level for gold and its upgrade
	// materials.
	[Fact]
	public void EquipUpgradeRaisesTheWornSword()
	{
		User u = LogIn(user => { WearSword(user, 200); user.AddItem(2200001, 2); });
		CharInfo hero = Hero(u.Characters[0]);
		EquipItem sword = hero.GetEquipItemBySlotNo(0);
		UICharacterDetailInfo detail = DetailOf(UICharacterDetailInfo.ESideInfo.Item);
		detail.itemSlot[0].SendMessage("OnClick");
		detail.uiItem.btnUpgrade.SendMessage("OnClick");
		UIEquipUpgrade upgrade = detail.uiItem.uiUpgrade;
		Assert.Equal("300", upgrade.labelGold.text);
		Assert.Equal("2 / 2", upgrade.material[0].label.text);
		upgrade.treeItemFrame[0].SendMessage("OnClick");
		Assert.Equal(400001u, upgrade.detailInfo.itemFrame.GetID());

		upgrade.btnUpgrade.SendMessage("OnClick");
		RunUntilIdle();
		// The upgrade's effect (its one material's) plays until the skip box's tap; the result shows the new sword.
		Assert.True(upgrade.sequence.transform.Find("02").gameObject.activeSelf);
		upgrade.skipBox.SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		Assert.False(upgrade.skipBox.activeSelf);
		Assert.Equal(400002u, upgrade.uiUpgradeResult.detailInfo.itemFrame.GetID());

		Assert.Equal(400002u, sword.id);
		Assert.Equal(0, Root.Instance.UserInfo.GetMaterialItemCountByID(2200001));
		Assert.Equal(9700, Root.Instance.UserInfo.Gold);
		Assert.Equal(400002u, u.Worn[0].ID);

		// The result's re-roll draws the new sword's stat anew, within its range, and shows it.
		EquipItem rerolled = null;
		Listen<EquipItem>("OnCompleteReassginStat", e => rerolled = e);
		upgrade.uiUpgradeResult.transform.Find("btnReAssign").SendMessage("OnClick");
		RunUntilIdle();
		Assert.Same(sword, rerolled);
		Assert.InRange(sword.StatValues[0], 20f, 40f);
		Assert.Equal(sword.StatValues[0].ToString(), upgrade.uiUpgradeResult.detailInfo.stat.stat[0].labelValue.text);
	}

	// Material craft: three weapon materials of the lower step, picked in the inventory, make one
	// of the next step for its gold price.
	[Fact]
	public void CraftMakesTheNextStepMaterial()
	{
		LogIn(user => user.AddItem(2200001, 3));
		PickFirst(DetailOf(UICharacterDetailInfo.ESideInfo.Item).uiInventory, UIItemInventory.Tab.Etc);
		GameObject.Find("MaterialEtc/btnCraft").SendMessage("OnClick");
		UIMaterialCraft craft = UIWindowManager.Instance.GetUIWindowComponent<UIMaterialCraft>("MaterialCraft");

		craft.btnCraft.SendMessage("OnClick");
		RunUntilIdle();

		// Once its effect has ended, the craft window shows the materials left.
		Assert.True(EngineLoop.RunUntil(() => craft.labelOwnCount[0].text == "[FF3333]0[-]/3", 100));
		Assert.Equal(1, Root.Instance.UserInfo.GetMaterialItemCountByID(2200002));
		Assert.Equal(0, Root.Instance.UserInfo.GetMaterialItemCountByID(2200001));
		Assert.Equal(9900, Root.Instance.UserInfo.Gold);
	}

	// Material sale: two of three potions sell for their price each; the stack keeps one.
	[Fact]
	public void MaterialSellPaysPerItem()
	{
		LogIn(user => user.AddItem(2200106, 3));
		UIItemInventory inventory = DetailOf(UICharacterDetailInfo.ESideInfo.Item).uiInventory;
		PickFirst(inventory, UIItemInventory.Tab.Consume);
		inventory.btnSell.SendMessage("OnClick");
		UIMaterialSell sell = inventory.uiMaterialSell;
		// Held, plus counts up to the stack and minus back down to none.
		sell.btnPlus.SendMessage("OnPress", true);
		Assert.True(EngineLoop.RunUntil(() => sell.labelTotalPrice.text == "30", 100));
		sell.btnPlus.SendMessage("OnPress", false);
		sell.btnMinus.SendMessage("OnPress", true);
		Assert.True(EngineLoop.RunUntil(() => sell.labelTotalPrice.text == "0", 100));
		sell.btnMinus.SendMessage("OnPress", false);
		sell.btnPlus.SendMessage("OnClick");
		sell.btnPlus.SendMessage("OnClick");

		sell.btnSell.SendMessage("OnClick");
		RunUntilIdle();

		Assert.Equal(1, Root.Instance.UserInfo.GetMaterialItemCountByID(2200106));
		Assert.Equal(1, sell.uiInven.selectedItem.bundleCount);
		Assert.Equal(10020, Root.Instance.UserInfo.Gold);
	}

	// Consuming: a hero potion from the inventory gives the shown hero its exp.
	[Fact]
	public void ConsumePotionGivesTheHeroExp()
	{
		User u = LogIn(user => user.AddItem(2200106, 3));
		CharInfo hero = Hero(u.Characters[0]);
		UIItemInventory inventory = DetailOf(UICharacterDetailInfo.ESideInfo.Item).uiInventory;
		PickFirst(inventory, UIItemInventory.Tab.Consume);

		inventory.GetComponentInParent<UIItem>().uiNormal.GetComponentInChildren<UIMaterialConsume>().btnConsume.SendMessage("OnClick");
		RunUntilIdle();

		Assert.Equal(100, hero.Exp);
		Assert.Equal(2, Root.Instance.UserInfo.GetMaterialItemCountByID(2200106));
		Assert.Equal(100, u.Characters[0].Exp);

		// Held, the consume button goes on feeding potions until released.
		GameObject consume = inventory.GetComponentInParent<UIItem>().uiNormal.GetComponentInChildren<UIMaterialConsume>().btnConsume;
		consume.SendMessage("OnPress", true);
		Assert.True(EngineLoop.RunUntil(() => hero.Exp == 200, 200));
		consume.SendMessage("OnPress", false);
		RunUntilIdle();
		EngineLoop.RunFrames(30);
		Assert.Equal(200, u.Characters[0].Exp);
		Assert.Equal(1, Root.Instance.UserInfo.GetMaterialItemCountByID(2200106));
	}

	// A potion that brings the hero to his top level makes him master: the reward's popup shows,
	// and its mailbox button opens the mailbox.
	[Fact]
	public void ConsumePotionToTheTopLevelShowsTheMasterReward()
	{
		LogIn(user => { user.AddItem(2200106, 1); user.Characters[0].Exp = 1400; });
		UIItemInventory inventory = DetailOf(UICharacterDetailInfo.ESideInfo.Item).uiInventory;
		PickFirst(inventory, UIItemInventory.Tab.Consume);
		inventory.GetComponentInParent<UIItem>().uiNormal.GetComponentInChildren<UIMaterialConsume>().btnConsume.SendMessage("OnClick");
		RunUntilIdle();
		UIMissionPopup popup = UIMissionPopup.head.GetComponent<UIMissionPopup>();
		Assert.True(popup.btnGoMailBox.activeInHierarchy);
		popup.btnGoMailBox.SendMessage("OnClick");
		Assert.True(UIWindowManager.Instance.IsShow("MailBox"));
	}

	// Navigation: the material the sword's upgrade lacks, tapped, opens its page, which lists the
	// stages that drop it (two story stages and a raid's chest), by stage; a stage the player has
	// not opened yet answers with the lock message.
	[Fact]
	public void NavigateListsTheStagesThatDropTheMaterial()
	{
		LogIn(user => WearSword(user, 200));
		UICharacterDetailInfo detail = DetailOf(UICharacterDetailInfo.ESideInfo.Item);
		detail.itemSlot[0].SendMessage("OnClick");
		detail.uiItem.btnUpgrade.SendMessage("OnClick");
		detail.uiItem.uiUpgrade.material[0].frame.SendMessage("OnClick");
		UIMaterialNavigate navigate = UIWindowManager.Instance.GetUIWindowComponent<UIMaterialCraft>("MaterialCraft").goNavigate.GetComponent<UIMaterialNavigate>();

		List<DataDungeon> stages = (List<DataDungeon>)typeof(UIMaterialNavigate).GetField("dungeonList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(navigate);
		Assert.Equal(new uint[] { 800002, 800003, 820001 }, stages.ConvertAll(d => d.GetID()));
		Assert.Equal(Localization.Localize("UI_LABEL_ITEM_MATERIAL_NAVIGATE_DESC"), navigate.labelDesc.text);

		Tap(navigate.panelList, "800003");
		MessageBox box = Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>();
		Assert.True(box.gameObject.activeSelf);
		Assert.Equal(Localization.instance.Get("MSG_LOCK_DUNGEON"), box.labelMessage.text);
		Assert.Equal(0u, UIMaterialNavigate.navigatedDungeonID);
	}

	// Jewels: a ruby goes into the worn sword's first socket once confirmed, and comes out again
	// for gold; a socket tapped is picked; the ruby's upgrade crafts E_JE_RUBY_MAGIC of three
	// rubies and gold; the back closes the window.
	[Fact]
	public void JewelSocketsIntoTheSwordAndComesOut()
	{
		User u = LogIn(user => { WearSword(user); user.AddItem(430000, 3); });
		CharInfo hero = Hero(u.Characters[0]);
		UICharacterDetailInfo detail = DetailOf(UICharacterDetailInfo.ESideInfo.Item);
		detail.itemSlot[0].SendMessage("OnClick");
		detail.uiItem.btnJewel.SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		UIJewel jewel = UIWindowManager.Instance.GetUIWindowComponent<UIJewel>("Jewel");

		Tap(jewel, "0/Func/Grid/btnSocket");
		Yes();
		RunUntilIdle();
		EquipItem sword = hero.GetEquipItemBySlotNo(0);
		Assert.Equal(430000u, sword.GetJewel(0).id);
		Assert.Equal(2, Root.Instance.UserInfo.GetEquipItemCountByID(430000));

		jewel.transform.Find("View/Lobby/Func/btnUnSocket").SendMessage("OnClick");
		Yes();
		RunUntilIdle();
		Assert.Null(sword.GetJewel(0));
		Assert.Equal(9900, Root.Instance.UserInfo.Gold);
		Assert.Equal(new uint[] { 0, 0 }, u.Worn[0].Sockets);
		// The second socket, tapped, is picked.
		jewel.transform.Find("View/Lobby/Jewel/Socket/1").SendMessage("OnClick");
		Assert.Equal(1, jewel.jewelSocketIndex);

		// The ruby's upgrade opens the craft of the next ruby: its three rubies and their gold.
		Tap(jewel, "0/Func/Grid/btnUpgrade");
		UIMaterialCraft craft = UIWindowManager.Instance.GetUIWindowComponent<UIMaterialCraft>("MaterialCraft");
		Assert.Equal("430001", craft.targetFrame.name);
		Assert.Equal("430000", craft.materialFrame[0].name);
		Assert.Equal("3/3", craft.labelOwnCount[0].text);
		Assert.Equal("300", craft.labelCost.text);
		craft.btnCraft.SendMessage("OnClick");
		RunUntilIdle();
		Assert.Equal(1, Root.Instance.UserInfo.GetEquipItemCountByID(430001));
		Assert.Equal(0, Root.Instance.UserInfo.GetEquipItemCountByID(430000));
		Assert.Equal(9600, Root.Instance.UserInfo.Gold);
		Assert.Equal(1, u.CountOf(430001));
		Assert.Equal(0, u.CountOf(430000));
		// The back key (its first press closes the lobby's full banner) closes the craft window.
		for (int i = 0; i < 2; i++)
		{
			Input.PressKey(KeyCode.Escape);
			EngineLoop.RunFrames(10);
		}
		Assert.False(craft.gameObject.activeSelf);

		jewel.transform.Find("btnBack").SendMessage("OnClick");
		Assert.False(jewel.gameObject.activeSelf);
	}

	// Formation: a hero picked in the list joins the shown deck in the slot tapped (a cancel first
	// leaves the pick); the server's answer fills the slot and the panel goes back to its normal mode.
	[Fact]
	public void FormationPutsTheHeroInTheTappedSlot()
	{
		Character hero = null;
		User u = LogIn(user => hero = user.AddHero(100001));
		List<UIUnit.State> unitStates = new List<UIUnit.State>();
		Listen<UIUnit.State>("OnChangeState", unitStates.Add);
		UIFormation formation = Heroes(Hero(hero)).uiFormation;

		Press(formation.uiUnit, "btnJoinDeck");
		Press(formation.uiUnit, "State/JoinParty/btnCancel");
		Assert.Equal("Normal", formation.state.GetActive().name);
		Press(formation.uiUnit, "btnJoinDeck");
		Assert.Equal("JoinParty", formation.state.GetActive().name);
		Tap(formation.panelFormation, "0/CharacterFrame2");
		RunUntilIdle();

		Assert.Same(Hero(hero), Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(2));
		Assert.True(formation.IsExistCharacterInCurrentDeck(Hero(hero)));
		Assert.Equal("Normal", formation.state.GetActive().name);
		Assert.Equal(new[] { UIUnit.State.FORMATION_SELECT_DECKSLOT, UIUnit.State.NORMAL, UIUnit.State.FORMATION_SELECT_DECKSLOT, UIUnit.State.NORMAL }, unitStates);
		Assert.Equal(hero.Key, u.Decks[0].Slots[2]);
		Press(formation.uiUnit, "btnAlign");
		Assert.Equal("Align", formation.state.GetActive().name);
		Press(formation.uiUnit, "State/Align/btnCloseAlign");
		Assert.Equal("Normal", formation.state.GetActive().name);
	}

	// Decks: a bought deck starts with the selected deck's leader; paged to and its hero's page
	// opened, it is the selected deck on the server and in UserInfo.
	[Fact]
	public void BoughtDeckCanBeSelected()
	{
		User u = LogIn();
		UIFormation formation = Heroes().uiFormation;

		Press(formation.uiUnit, "btnAddDeckCount");
		Yes();
		RunUntilIdle();
		DeckInfo bought = Root.Instance.UserInfo.GetCurrentDeckInfo(1);
		Assert.Equal(u.Decks[1].Key, bought.Key);
		Assert.Same(Root.Instance.UserInfo.GetCurrentDeckInfo(0).GetCharInfo(0), bought.GetCharInfo(0));
		Assert.Equal(70, Root.Instance.UserInfo.Cash);

		Press(formation.uiUnit, "btnFormationNext");
		EngineLoop.RunFrames(60);
		Press(formation.uiUnit, "BottomButtons/btnDetailInfo");
		RunUntilIdle();
		Assert.Equal(1, Root.Instance.UserInfo.DeckIndex);
		Assert.Equal((int)bought.Key, u.SelectedDeckKey);
	}

	// ---- Rules the hero, item and formation jobs rest on ----

	// The upgrade hint: a hero shows as upgradable only at its top level and enchant with its
	// upgrade materials held.
	[Fact]
	public void UpgradeHintNeedsAMaxedHeroWithItsMaterials()
	{
		User u = LogIn(user => { user.Characters[0].Exp = 1500; user.Characters[0].EnchantCount = 5; });
		CharInfo hero = Hero(u.Characters[0]);
		Assert.False(NavigateHelper.UpgradeIsPossibleCharacter(hero));
		Root.Instance.UserInfo.UpsertItem(7, 2200226, 1);
		Assert.True(NavigateHelper.UpgradeIsPossibleCharacter(hero));
	}

	// The upgrade screen refuses a hero below its top level with its message and asks the server
	// nothing.
	[Fact]
	public void UpgradeRefusesAHeroBelowItsTopLevel()
	{
		User u = LogIn(user => { user.Characters[0].EnchantCount = 5; user.AddItem(2200226, 1); });
		UIUnit unit = Heroes(Hero(u.Characters[0]));
		Press(unit, "BottomButtons/btnChangeUpgrade");
		EngineLoop.RunFrames(2);
		int calls = host.Server.Calls.Count;

		unit.uiUpgrade.labelDoUpgrade.transform.parent.SendMessage("OnClick");

		MessageBox box = Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>();
		Assert.Equal(Localization.Localize("MSG_ERROR_UPGRADE_MAX_LEVEL"), box.labelMessage.text);
		RunUntilIdle();
		Assert.Equal(calls, host.Server.Calls.Count);
	}

	// The enchant preview counts 100 points a level and stops at the grade's maximum: one level
	// short of it, two levels' worth of material shows +1 and MAX, and a further material is
	// refused.
	[Fact]
	public void EnchantPreviewStopsAtTheGradeMaximum()
	{
		Character[] materials = new Character[3];
		User u = LogIn(user =>
		{
			user.Characters[0].EnchantCount = 4;
			for (int i = 0; i < 3; i++)
				materials[i] = user.AddHero(100009);
		});
		UICharacterEnchant enchant = EnchantTab(Hero(u.Characters[0]));

		Tap(enchant.invenList, materials[0].Key + "/Line/CharacterFrame");
		Assert.Equal("+0", enchant.labelPlusLv.text);
		Assert.Equal("60%", enchant.labelExp.text);
		Tap(enchant.invenList, materials[1].Key + "/Line/CharacterFrame");
		Assert.Equal("+1", enchant.labelPlusLv.text);
		Assert.Equal("MAX", enchant.labelExp.text);
		Tap(enchant.invenList, materials[2].Key + "/Line/CharacterFrame");
		Assert.Equal(Localization.Localize("MSG_ERROR_MAX_ENCHANT_COUNT_SET_MATERIAL"), Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>().labelMessage.text);
		Assert.Equal("498", enchant.labelCost.text);
	}

	// The equipment enchant preview shows the progress past the last whole step: with 100 exp a
	// step, three 50-exp potions make one step and half of the next.
	[Fact]
	public void EquipEnchantPreviewShowsTheProgressPastAStep()
	{
		LogIn(user => { WearSword(user); user.AddItem(2200112, 3); });
		UIEquipEnchant enchant = EquipEnchantPanel();

		for (int i = 0; i < 3; i++)
			Tap(enchant.invenList, "0/Frame");

		Assert.Equal("+1", enchant.labelEnchantCount.text);
		Assert.Equal("50%", enchant.labelExp.text);
	}

	// Equipment stats: the enchant count is whole steps of exp, capped at level times the
	// server's count; the enchant bonus (rounded up) goes to the first stat line only, a socketed
	// jewel's stat is added as it is.
	[Fact]
	public void EquipEnchantBonusGoesToTheFirstStatLine()
	{
		User u = LogIn(user => { WearSword(user, 150).Sockets[0] = 430000; });
		CharInfo hero = Hero(u.Characters[0]);
		EquipItem sword = hero.GetEquipItemBySlotNo(0);
		Assert.Equal(1, sword.EnchantCount);
		Assert.Equal(0.5f, sword.currentExpRatio);
		Assert.Equal(2, EquipItem.s_enchant(1, 900));
		Assert.True(EquipItem.s_isMaxEnchant(1, 200));

		Assert.Equal(21f, sword.GetStatValue(EAppliableStat.AS_AverDamage, true));
		Assert.Equal(26, hero.ItemMinDamage);
		Assert.Equal(26, hero.ItemMaxDamage);
	}

	// Sorting the hero list: by grade up, then id, then key; by time got, newest first, equal
	// times by id.
	[Fact]
	public void HeroListSortsByGradeAndByTimeGot()
	{
		LogIn();
		DateTime now = new DateTime(2026, 1, 1);
		CharInfo[] heroes = { new CharInfo(5, 100017), new CharInfo(4, 100021), new CharInfo(3, 100009), new CharInfo(2, 100009) };
		heroes[0].CreateDate = now;
		heroes[1].CreateDate = now.AddDays(-1);
		heroes[2].CreateDate = now;
		heroes[3].CreateDate = now.AddDays(1);
		List<CharInfo> list = new List<CharInfo>(heroes);

		GameHelper.Sort(ref list, ECharacterListAlign.GradeUp);
		Assert.Equal(new uint[] { 2, 3, 5, 4 }, list.ConvertAll(c => c.Key));
		GameHelper.Sort(ref list, ECharacterListAlign.GetDown);
		Assert.Equal(new uint[] { 2, 3, 5, 4 }, list.ConvertAll(c => c.Key));
	}

	// Super enchant materials: the same root hero, grade S or more and not above the target; each
	// grade opens its own slot once.
	[Fact]
	public void SuperEnchantTakesOnlyTheSameHeroForAClosedSlot()
	{
		Character target = null, copy = null, other = null;
		LogIn(user => { target = user.AddHero(100021); copy = user.AddHero(100021); other = user.AddHero(100010); });
		UIUnit unit = Heroes(Hero(target));
		Press(unit, "BottomButtons/btnChangeSuperEnchant");
		EngineLoop.RunFrames(2);
		UISuperEnchant superEnchant = unit.uiSuperEnchant;

		Assert.True(superEnchant.CanBeMaterial(Hero(copy)));
		Assert.False(superEnchant.CanBeMaterial(Hero(other)));
		Assert.Equal(1, Hero(target).GetPossibleOpenSlotCount());
		Hero(target).OpenEquipmentSlot = "100";
		Assert.False(superEnchant.CanBeMaterial(Hero(copy)));
		Assert.Equal(0, Hero(target).GetPossibleOpenSlotCount());
	}
}
