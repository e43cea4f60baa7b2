/*
 * Runs the guild window as a state machine over UIGuild.State. After initialization it binds its
 * input fields and sub-state widgets by child name, picks a starting state from the saved or
 * visiting context, and routes back-button presses through popups and views. Each view and each
 * tab group owns parallel arrays indexed by its enum, holding a refresh delegate and the last data
 * object for every slot. The enum's Max value both sizes these arrays and marks that nothing is
 * selected yet. Initialize must finish before the Branch state proceeds, and Branch waits for it.
 * Two panel callbacks fill pooled row objects from the cached lists of the Office tabs and the Log
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using View = GuildDef.View;
using OfficeTab = GuildDef.OfficeTab;
using MainTab = GuildDef.MainTab;
using ManageTab = GuildDef.ManageTab;
using DetailTab = GuildDef.DetailTab;
using SiegeTab = GuildDef.SiegeTab;
using RaidTab = GuildDef.RaidTab;
using RankTab = GuildDef.RankTab;

using Object = UnityEngine.Object;

public partial class UIGuild : FSM<UIGuild.State>
{
	public const float HalfOfAttendanceDelayMinutes = 10f;
	public const float HalfOfRaidDelayMinutes = 30f;
	public const float HalfOfSiegeDelayMinutes = 30f;

	/// <summary>
	/// Cached singleton, set by Initialize or fetched from the window manager under the name
	/// "Guild" the first time instance is read while it is still null.
	/// </summary>
	static UIGuild _instance;

	/// <summary>
	/// Max means no view is selected, so a fresh window compares unequal to every real view; the
	/// three arrays below have one slot per real view, indexed by (int)View.
	/// </summary>
	GuildDef.View currentView = GuildDef.View.Max;
	_Refresh[] refresh_View = new _Refresh[(int)View.Max];
	object[] data_View = new object[(int)View.Max];
	/// <summary>
	/// Every entry starts at DateTime.MinValue until something assigns it.
	/// </summary>
	public DateTime[] receiveTime_view = new DateTime[(int)View.Max];
	/// <summary>
	/// Per-frame hook for the active view; Update calls it with false whenever it is non-null.
	/// </summary>
	_Update update_View;

	/// <summary>
	/// Each tab group below repeats the view pattern: a current tab starting at Max, one refresh
	/// delegate per tab and one cached data object per tab.
	/// </summary>
	GuildDef.OfficeTab currentOfficeTab = GuildDef.OfficeTab.Max;
	_Refresh[] refresh_OfficeTab = new _Refresh[(int)OfficeTab.Max];
	object[] data_OfficeTab = new object[(int)OfficeTab.Max];

	GuildDef.MainTab currentMainTab = GuildDef.MainTab.Max;
	_Refresh[] refresh_MainTab = new _Refresh[(int)MainTab.Max];
	object[] data_MainTab = new object[(int)MainTab.Max];

	GuildDef.ManageTab currentManageTab = GuildDef.ManageTab.Max;
	_Refresh[] refresh_ManageTab = new _Refresh[(int)ManageTab.Max];
	object[] data_ManageTab = new object[(int)ManageTab.Max];

	GuildDef.DetailTab currentDetailTab = GuildDef.DetailTab.Max;
	_Refresh[] refresh_DetailTab = new _Refresh[(int)DetailTab.Max];
	object[] data_DetailTab = new object[(int)DetailTab.Max];

	GuildDef.SiegeTab currentSiegeTab = GuildDef.SiegeTab.Max;
	_Refresh[] refresh_SiegeTab = new _Refresh[(int)SiegeTab.Max];
	object[] data_SiegeTab = new object[(int)SiegeTab.Max];

	GuildDef.RaidTab currentRaidTab = GuildDef.RaidTab.Max;
	_Refresh[] refresh_RaidTab = new _Refresh[(int)RaidTab.Max];
	object[] data_RaidTab = new object[(int)RaidTab.Max];

	GuildDef.RankTab currentRankTab = GuildDef.RankTab.Max;
	_Refresh[] refresh_RankTab = new _Refresh[(int)RankTab.Max];
	object[] data_RankTab = new object[(int)RankTab.Max];

	public GameObject goPortrait;

	public UILabel labelViewTitle;

	public XSUIState uiViewState;
	public XSUIState uiOfficeTabState;
	public XSUIState uiMainTabState;
	public XSUIState uiManageTabState;
	public XSUIState uiDetailTabState;
	public XSUIState uiSiegeTabState;
	public XSUIState uiRaidTabState;
	public XSUIState uiRankTabState;

	public GuildDef.Rank guildLevelRank = new GuildDef.Rank();

	public XSUIDraggablePanelInventory[] officeTabPanelList;
	public XSUIDraggablePanelInventory logPanelList;

	public XSUIDraggablePanelInventory[] mainTabPanelList;
	public XSUIDraggablePanelInventory[] manageTabPanelList;

	UIDraggablePanel panelListMainTabBoard;
	UITable tableMainTabBoard;

	XSUIDraggablePanelInventory inventoryDetail_Member;

	XSUIDraggablePanelInventory inventoryRank_Top;
	XSUIDraggablePanelInventory inventoryRank_My;

	UIInput inputCreateGuildName;
	UIInput inputCreateIntro;
	UIInput inputManageNotice;
	UIInput inputManageIntro;
	UIInput inputOfficeSearch;
	UIInput inputMainSearch;
	UIInput inputMainPosting;
	UIInput inputMainEdit;
	UIInput inputManageName;

	/// <summary>
	/// Set only at the very end of Initialize; Start and OnState_Branch read it so that
	/// initialization runs once and the FSM waits for it.
	/// </summary>
	bool isInitialized;
	float viewUpdateTime;
	/// <summary>
	/// popupObj is the popup treated as open by Back; popupTemp holds a popup that becomes current
	/// again when the Detail popup is closed.
	/// </summary>
	GameObject popupObj;
	GameObject popupTemp;
	XSUIState uiAttendanceState;
	/// <summary>
	/// Starts at Max; filled by OnRestoreWindow or by OnEnable, then read by OnState_Branch and
	/// OnState_Idle to resume ToVisit, Siege or Raid.
	/// </summary>
	State LastState = State.Max;

	XSUIDraggablePanelInventory inventoryRaid_Member;
	XSUIDraggablePanelInventory inventoryRaid_Grade;
	XSUIDraggablePanelInventory inventoryRaid_Detail;
	XSUIDraggablePanelInventory inventoryRaid_Rank;
	XSUIState uiRaidBattleState;
	XSUIState uiRaidRewardState;

	public GuildDef.Rank guildRaidRank = new GuildDef.Rank();

	DataActor actor;

	SkeletonAnimation skeletonAnimation;

	XSUIDraggablePanelInventory inventorySiege_Member;
	XSUIDraggablePanelInventory inventorySiege_Monster;
	XSUIDraggablePanelInventory inventorySiege_Unit;
	UIGrid gridSiege_Unit;
	XSUIDraggablePanelInventory inventorySiege_Grade;
	XSUIDraggablePanelInventory inventorySiege_Detail;
	XSUIDraggablePanelInventory inventorySiege_Rank;
	XSUIState uiSiegeBattleState;

	public GuildDef.Rank guildSiegeRank = new GuildDef.Rank();

	public int DebugSiegeDungeonID;

	/// <summary>
	/// Cleared whenever the Unit popup is closed with Back.
	/// </summary>
	List<CharInfo> characters;
	HashSet<int> penalties;
	GuildDef.Buff buffTarget;

	public static UIGuild instance
	{
		get
		{
			if (_instance == null)
				_instance = UIWindowManager.Instance.GetUIWindowComponent<UIGuild>("Guild");
			return _instance;
		}
	}

	public GuildDef.View CurrentView
	{
		get
		{
			return currentView;
		}
	}

	public string currentActivePopup
	{
		get
		{
			// Popups are identified by their GameObject name; a missing or inactive popup reads as
			// the empty string, which OnClickBack treats as no popup.
			return (popupObj == null || !popupObj.activeSelf) ? string.Empty : popupObj.name;
		}
	}

	public string inputCreateGuildNameString
	{
		get
		{
			// Like the getters below, this returns the label text of the input, or an empty string
			// while OnState_Branch has not yet bound the control.
			return inputCreateGuildName == null ? string.Empty : inputCreateGuildName.label.text;
		}
	}

	public string inputCreateIntroString
	{
		get
		{
			return inputCreateIntro == null ? string.Empty : inputCreateIntro.label.text;
		}
	}

	public string inputNoticeString
	{
		get
		{
			return inputManageNotice == null ? string.Empty : inputManageNotice.label.text;
		}
	}

	public string inputIntroString
	{
		get
		{
			return inputManageIntro == null ? string.Empty : inputManageIntro.label.text;
		}
	}

	public string inputOfficeSearchString
	{
		get
		{
			return inputOfficeSearch == null ? string.Empty : inputOfficeSearch.label.text;
		}
	}

	public string inputMainSearchString
	{
		get
		{
			return inputMainSearch == null ? string.Empty : inputMainSearch.label.text;
		}
	}

	public string inputPostingString
	{
		get
		{
			return inputMainPosting == null ? string.Empty : inputMainPosting.label.text;
		}
	}

	public string inputEditBoxString
	{
		get
		{
			return inputMainEdit == null ? string.Empty : inputMainEdit.label.text;
		}
	}

	public string inputManageNameString
	{
		get
		{
			return inputManageName == null ? string.Empty : inputManageName.label.text;
		}
	}

	public bool mStart
	{
		get
		{
			return isInitialized;
		}
	}

	/// <summary>
	/// Window manager save hook: stores only the current FSM state, which OnRestoreWindow hands
	/// back as LastState.
	/// </summary>
	void OnSaveWindow(UIWindowManager.saveUIWindow w)
	{
		var data = new saveData();
		data.LastState = CurrentState;

		w.data = data;
	}

	/// <summary>
	/// Casts the stored object back to saveData, so it expects data written by OnSaveWindow.
	/// </summary>
	void OnRestoreWindow(UIWindowManager.saveUIWindow w)
	{
		var data = (saveData)w.data;
		LastState = data.LastState;
	}

	/// <summary>
	/// Builds the refresh tables. Every view gets a multicast chain with Earlier_Refresh_View first
	/// and its own handler appended, so the shared step runs before the specific one. Every tab
	/// gets its own handler assigned and Last_Refresh_Tab appended, so the shared step runs after
	/// it. A tab slot with no handler of its own ends up holding only Last_Refresh_Tab.
	/// </summary>
	public void Initialize()
	{
		for (int i = 0; i < (int)View.Max; ++i)
			refresh_View[i] = Earlier_Refresh_View;
		// Views not named below keep only Earlier_Refresh_View.
		refresh_View[(int)View.Office] += Refresh_View_Office;
		refresh_View[(int)View.Detail] += Refresh_View_Detail;
		refresh_View[(int)View.Emblem] += Refresh_View_Emblem;
		refresh_View[(int)View.Main] += Refresh_View_Main;
		refresh_View[(int)View.Log] += Refresh_View_Log;
		refresh_View[(int)View.Manage] += Refresh_View_Manage;
		refresh_View[(int)View.Siege] += Refresh_View_Siege;
		refresh_View[(int)View.Skill] += Refresh_View_Skill;
		refresh_View[(int)View.Raid] += Refresh_View_Raid;

		refresh_OfficeTab[(int)OfficeTab.Search] = Refresh_OfficeTab_Search;
		refresh_OfficeTab[(int)OfficeTab.Request] = Refresh_OfficeTab_Request;
		refresh_OfficeTab[(int)OfficeTab.Create] = Refresh_OfficeTab_Create;
		for (int i = 0; i < (int)OfficeTab.Max; ++i)
			refresh_OfficeTab[i] += Last_Refresh_Tab;

		refresh_MainTab[(int)MainTab.Lobby] = Refresh_MainTab_Lobby;
		refresh_MainTab[(int)MainTab.Member] = Refresh_MainTab_Member;
		refresh_MainTab[(int)MainTab.Search] = Refresh_MainTab_Search;
		refresh_MainTab[(int)MainTab.Board] = Refresh_MainTab_Board;
		for (int i = 0; i < (int)MainTab.Max; ++i)
			refresh_MainTab[i] += Last_Refresh_Tab;

		refresh_ManageTab[(int)ManageTab.Member] = Refresh_ManageTab_Member;
		refresh_ManageTab[(int)ManageTab.Guild] = Refresh_ManageTab_Guild;
		refresh_ManageTab[(int)ManageTab.Permission] = Refresh_ManageTab_Permission;
		for (int i = 0; i < (int)ManageTab.Max; ++i)
			refresh_ManageTab[i] += Last_Refresh_Tab;

		refresh_DetailTab[(int)DetailTab.Lobby] = Refresh_DetailTab_Lobby;
		refresh_DetailTab[(int)DetailTab.Member] = Refresh_DetailTab_Member;
		for (int i = 0; i < (int)DetailTab.Max; ++i)
			refresh_DetailTab[i] += Last_Refresh_Tab;

		refresh_SiegeTab[(int)SiegeTab.Member] = Refresh_SiegeTab_Member;
		refresh_SiegeTab[(int)SiegeTab.Rank] = Refresh_SiegeTab_Rank;
		for (int i = 0; i < (int)SiegeTab.Max; ++i)
			refresh_SiegeTab[i] += Last_Refresh_Tab;

		refresh_RaidTab[(int)RaidTab.Member] = Refresh_RaidTab_Member;
		refresh_RaidTab[(int)RaidTab.Rank] = Refresh_RaidTab_Rank;
		for (int i = 0; i < (int)RaidTab.Max; ++i)
			refresh_RaidTab[i] += Last_Refresh_Tab;

		refresh_RankTab[(int)RankTab.Top] = Refresh_RankTab_Top;
		refresh_RankTab[(int)RankTab.My] = Refresh_RankTab_My;
		for (int i = 0; i < (int)RankTab.Max; ++i)
			refresh_RankTab[i] += Last_Refresh_Tab;

		// The instance and the callback target are published before the flag is raised, so code
		// waiting on isInitialized finds them already set.
		_instance = this;

		GuildDef.CallBackBase.ui = this;

		GuildDef.Balance.Initialize();

		isInitialized = true;
	}

	/// <summary>
	/// Initialize is public and may already have run; the flag skips a second pass.
	/// </summary>
	void Start()
	{
		if (!isInitialized)
			Initialize();
	}

	void Update()
	{
		if (update_View != null)
			update_View(false);
	}

	/// <summary>
	/// Records the current state in LastState before the state machine restarts, so the branch
	/// logic can consult it.
	/// </summary>
	void OnEnable()
	{
		LastState = CurrentState;

		StartFSM();
	}

	void OnDisable()
	{
		EndFSM();
	}

	/// <summary>
	/// Back first closes the active popup, with special cases chosen by popup name. Only when no
	/// popup is active does it step the view back, closing the whole window from the top-level
	/// views or after entering from a visit.
	/// </summary>
	void OnClickBack(GameObject go)
	{
		if (!string.IsNullOrEmpty(currentActivePopup))
		{
			if (currentActivePopup == "Unit")
			{
				characters = null;

				if (currentView == View.Siege)
				{
					// The deck is sent only when the edited string differs from the stored one, so
					// closing the popup without changes makes no network call.
					if (GuildDef.Member.instance.siege.currentDeckString != GuildDef.Member.instance.siege.deckString)
						NetworkManager.Instance.Call(GuildDef.NetworkCallback.UpdateSiegeWarfareDeck, "GuildService.updateSiegeWarfareDeck", GuildDef.Member.instance.siege.currentDeckString);
				}
				else if (currentView == View.Raid)
				{
					if (GuildDef.Member.instance.raid.currentDeckString != GuildDef.Member.instance.raid.deckString)
						NetworkManager.Instance.Call(GuildDef.NetworkCallback.UpdateRaidDeck, "GuildService.updateRaidDeck", GuildDef.Member.instance.raid.currentDeckString);
				}

				popupObj.SetActive(false);
			}
			else if (currentActivePopup == "Rank" && currentView == View.Detail)
			{
				// In the Detail view the Rank popup leaves the view instead of hiding itself,
				// going to Main when the player has a guild and to Office otherwise.
				SetView(GuildDef.Guild.isExist ? View.Main : View.Office, false);
			}
			else if (currentActivePopup == "Detail")
			{
				popupObj.SetActive(false);

				// A popup stashed in popupTemp becomes current again, so the next Back closes that
				// one.
				if (popupTemp != null)
				{
					popupObj = popupTemp;
					popupTemp = null;
				}
			}
			else
				popupObj.SetActive(false);
		}
		else
		{
			// Entered from a visit, the window closes outright regardless of the view.
			if (CurrentState == State.FromVisit)
				gameObject.SetActive(false);
			else if (currentView == View.Office || currentView == View.Main)
				gameObject.SetActive(false);
			else if (currentView == View.Detail)
				SetView(GuildDef.Guild.isExist ? View.Main : View.Office, false);
			else if (currentView == View.Emblem)
				SetView(GuildDef.Guild.isExist ? View.Manage : View.Office, false);
			else if (currentView == View.Siege || currentView == View.Raid)
			{
				// Leaving Siege or Raid also drops the FSM back to Idle, then returns to Main
				// through SetViewWithoutNetworkCall rather than SetView.
				if (CurrentState == State.Siege || CurrentState == State.Raid)
					ChangeState(State.Idle);

				SetViewWithoutNetworkCall(View.Main, true);
			}
			else if (currentView == View.Log || currentView == View.Skill)
				SetView(View.Main);
			else if (currentView == View.Manage)
				SetView(View.Main, true);
			else
				gameObject.SetActive(false);
		}
	}

	#region FSM

	#region State.Branch

	/// <summary>
	/// Entry state: waits for Initialize, binds any controls that are still null, then picks the
	/// next state.
	/// </summary>
	IEnumerator OnState_Branch()
	{
		while (!isInitialized)
			yield return null;

		// Each group of controls is searched only if one of its members is still null, so later
		// passes through Branch skip the search; any missing child node leaves its field null.
		if (inputOfficeSearch == null || inputCreateGuildName == null || inputCreateIntro == null)
		{
			GameObject go = GetControlGameObject("Search", uiOfficeTabState.gameObject);
			if (go != null)
			{
				go = GetControlGameObject("Title", go);
				if (go != null)
					inputOfficeSearch = GetControlComponent<UIInput>("imgEditbox", go);
			}

			go = GetControlGameObject("Create", uiOfficeTabState.gameObject);
			if (go != null)
			{
				GameObject temp;

				temp = GetControlGameObject("NickName", go);
				if (temp != null)
					inputCreateGuildName = GetControlComponent<UIInput>("imgEditbox", temp);

				temp = GetControlGameObject("Introduction", go);
				if (temp != null)
					inputCreateIntro = GetControlComponent<UIInput>("imgEditbox", temp);
			}
		}

		if (inputMainSearch == null || inputMainPosting == null || panelListMainTabBoard == null || tableMainTabBoard == null || inputMainEdit == null
			|| uiAttendanceState == null || uiRankTabState == null)
		{
			GameObject go = GetControlGameObject("Search", uiMainTabState.gameObject);
			if (go != null)
			{
				go = GetControlGameObject("Title", go);
				if (go != null)
					inputMainSearch = GetControlComponent<UIInput>("imgEditbox", go);
			}

			go = GetControlGameObject("Lobby", uiMainTabState.gameObject);
			if (go != null)
			{
				GameObject temp;

				temp = GetControlGameObject("Attendance", go);
				if (temp != null)
					uiAttendanceState = GetControlComponent<XSUIState>("State", temp);

				temp = GetControlGameObject("Popup", go);
				if (temp != null)
				{
					temp = GetControlGameObject("Rank", temp);
					if (temp != null)
						uiRankTabState = GetControlComponent<XSUIState>("State", temp);
				}
			}

			go = GetControlGameObject("Board", uiMainTabState.gameObject);
			if (go != null)
			{
				GameObject temp;

				temp = GetControlGameObject("Title", go);
				if (temp != null)
				{
					inputMainPosting = GetControlComponent<UIInput>("imgEditbox", temp);
					if (inputMainPosting != null)
						inputMainPosting.onSubmit = OnSubmitMainPosting;
				}

				panelListMainTabBoard = GetControlComponent<UIDraggablePanel>("List", go);
				if (panelListMainTabBoard != null)
				{
					tableMainTabBoard = GetControlComponent<UITable>("tableBoard", panelListMainTabBoard.gameObject);
					// The posting page size follows the number of row children placed in the board
					// table, so changing the rows in the layout changes
					// GuildDef.Posting.countPerPage.
					if (tableMainTabBoard != null)
						GuildDef.Posting.countPerPage = tableMainTabBoard.transform.childCount;
				}

				temp = GetControlGameObject("EditBox", go);
				if (temp != null)
					inputMainEdit = GetControlComponent<UIInput>("imgEditbox", temp);
			}
		}

		if (inputManageNotice == null || inputManageIntro == null || inputManageName == null)
		{
			GameObject go = GetControlGameObject("Guild", uiManageTabState.gameObject);
			if (go != null)
			{
				GameObject temp;

				temp = GetControlGameObject("Notice", go);
				if (temp != null)
				{
					inputManageNotice = GetControlComponent<UIInput>("btnEditNotice", temp);
					// The notice and intro fields get their own submit handlers; the name field
					// does not.
					if (inputManageNotice != null)
						inputManageNotice.onSubmit = OnSubmitManageNotice;
				}

				temp = GetControlGameObject("Intro", go);
				if (temp != null)
				{
					inputManageIntro = GetControlComponent<UIInput>("btnEditIntro", temp);
					if (inputManageIntro != null)
						inputManageIntro.onSubmit = OnSubmitManageIntro;
				}

				temp = GetControlGameObject("EditBox", go);
				if (temp != null)
					inputManageName = GetControlComponent<UIInput>("imgEditbox", temp);
			}
		}

		if (uiSiegeBattleState == null || uiSiegeTabState == null)
		{
			GameObject goSiege = GetControlGameObject("Siege", uiViewState.gameObject);

			if (goSiege != null)
			{
				uiSiegeTabState = GetControlComponent<XSUIState>("State", goSiege);

				GameObject go = GetControlGameObject("Battle", goSiege);
				if (go != null)
				{
					uiSiegeBattleState = GetControlComponent<XSUIState>("TimeState", go);
				}
			}
		}

		if (uiRaidBattleState == null || uiRaidRewardState == null || uiRaidTabState == null)
		{
			GameObject goRaid = GetControlGameObject("Raid", uiViewState.gameObject);

			if (goRaid != null)
			{
				uiRaidTabState = GetControlComponent<XSUIState>("State", goRaid);

				GameObject go = GetControlGameObject("Battle", goRaid);
				if (go != null)
				{
					uiRaidBattleState = GetControlComponent<XSUIState>("TimeState", go);

					go = GetControlGameObject("Grade", go);
					if (go != null)
					{
						uiRaidRewardState = GetControlComponent<XSUIState>("RewardState", go);
					}
				}
			}
		}

		viewUpdateTime = 0f;

		// Coming back from ToVisit resumes in Idle; a visiting user goes to FromVisit; otherwise
		// Find asks the server for the player's own guild.
		if (LastState == State.ToVisit)
			ChangeState(State.Idle);
		else if (Root.IsVisitUser)
			ChangeState(State.FromVisit);
		else
			ChangeState(State.Find);

		// Stays suspended until some other code changes the state.
		while (IsNotChangedState)
			yield return null;
	}

	#endregion

	#region State.Find

	// 1. 뭐라도 서버에 정보를 다시한번 요청한다.

	IEnumerator OnState_Find()
	{
		// Sends getMyGuild with GetMyGuild as the callback; this coroutine never changes state
		// itself, so leaving Find depends on code elsewhere.
		NetworkManager.Instance.Call(GuildDef.NetworkCallback.GetMyGuild, "GuildService.getMyGuild");

		while (IsNotChangedState)
			yield return null;
	}

	#endregion

	#region State.Idle

	IEnumerator OnState_Idle()
	{
		// Reopens the Siege or Raid view when LastState says the window was in that state;
		// otherwise the view is left as it is.
		if (LastState == State.Siege)
			SetView(View.Siege);
		else if (LastState == State.Raid)
			SetView(View.Raid);

		while (IsNotChangedState)
			yield return null;
	}

	#endregion

	#region State.FromVisit

	IEnumerator OnState_FromVisit()
	{
		// A visitor lands directly on the Detail view.
		SetView(View.Detail, true);

		while (IsNotChangedState)
			yield return null;
	}

	#endregion

	#region State.ToVisit

	/// <summary>
	/// This state and the Siege and Raid states below only wait; OnClickBack and other code act on
	/// them through CurrentState.
	/// </summary>
	IEnumerator OnState_ToVisit()
	{
		while (IsNotChangedState)
			yield return null;
	}

	#endregion

	#region State.Siege

	IEnumerator OnState_Siege()
	{
		while (IsNotChangedState)
			yield return null;
	}

	#endregion

	#region State.Raid

	IEnumerator OnState_Raid()
	{
		while (IsNotChangedState)
			yield return null;
	}

	#endregion

	#endregion

	#region OnRefreshPanelContents

	/// <summary>
	/// Fills one row of an Office tab list. line.data carries the tab as an int, and a null cache
	/// for that tab is read as an empty list, so every slot in the row is hidden.
	/// </summary>
	void OnRefreshOfficeTabPanelContents(XSUIDraggablePanelInventory.Line line)
	{
		OfficeTab officeTab = (OfficeTab)(int)line.data;
		List<GuildDef.Guild> datas = data_OfficeTab[(int)officeTab] == null ? new List<GuildDef.Guild>() : (List<GuildDef.Guild>)data_OfficeTab[(int)officeTab];

		for (int i = 0; i < line.go.Length; i++)
		{
			// Slots map to list indices row by row: with 3 slots per row, row 2 covers items 6, 7
			// and 8, and any slot past the end of the list is hidden.
			int rIndex = line.idx * line.go.Length + i;

			if (rIndex < datas.Count)
			{
				GuildDef.Guild guild = datas[rIndex];

				line.go[i].SetActive(true);
				// The guild key is stored as the slot's name.
				line.go[i].name = guild.key.ToString();

				UILabel labelName = GetControlComponent<UILabel>("labelName", line.go[i]);
				if (labelName != null)
					labelName.text = guild.name;

				UIGrid gridFunc = GetControlComponent<UIGrid>("Func", line.go[i]);
				if (gridFunc != null)
				{
					// 요청
					GameObject goRequest = GetControlGameObject("btnRequest", gridFunc.gameObject);
					if (goRequest != null)
					{
						// A guild counts as already requested only if its key appears in the
						// cached Request tab list; with no such list cached, every guild counts as
						// not requested.
						bool bRequested = false;

						object temp = null;
						if (GetDataRef((int)View.Office, (int)OfficeTab.Request, ref temp, typeof(List<GuildDef.Guild>)))
						{
							List<GuildDef.Guild> listGuild = (List<GuildDef.Guild>)temp;
							for (int j = 0, jMax = listGuild.Count; j < jMax; ++j)
							{
								if (listGuild[j].key == guild.key)
								{
									bRequested = true;
									break;
								}
							}
						}

						// The request button appears only on the Search tab, and only for guilds
						// not yet requested.
						goRequest.SetActive(officeTab == OfficeTab.Search && !bRequested);
					}

					// 요청 취소
					GameObject goRequestCancel = GetControlGameObject("btnRequestCancel", gridFunc.gameObject);
					if (goRequestCancel != null)
						goRequestCancel.SetActive(officeTab == OfficeTab.Request);

					// Button visibility has changed, so the grid lays its children out again.
					gridFunc.repositionNow = true;
				}

				GameObject goNoPermission = GetControlGameObject("NoPermission", line.go[i]);
				if (goNoPermission != null)
					goNoPermission.SetActive(guild.signUpType == EGuildSignUpType.Free);

				UISprite imgEmblem = GetControlComponent<UISprite>("imgEmblem", line.go[i]);
				if (imgEmblem != null)
				{
					imgEmblem.spriteName = GuildDef.Helper.EmblemValue(imgEmblem.atlas, guild.emblem, "SaintWest");
					// The emblem sprite is chosen from the slot's own atlas and then resized to
					// its native pixel size.
					imgEmblem.MakePixelPerfect();
				}
			}
			else
				line.go[i].SetActive(false);
		}
	}


	void OnRefreshLogPanelContents(XSUIDraggablePanelInventory.Line line)
	{
		// Uses the same row-to-index mapping as the Office list, over the log list cached for the
		// Log view; a null cache hides every slot.
		List<GuildDef.Log> datas = data_View[(int)View.Log] == null ? new List<GuildDef.Log>() : (List<GuildDef.Log>)data_View[(int)View.Log];

		for (int i = 0; i < line.go.Length; i++)
		{
			int rIndex = line.idx * line.go.Length + i;

			if (rIndex < datas.Count)
			{
				GuildDef.Log log = datas[rIndex];

				line.go[i].SetActive(true);
				line.go[i].name = log.key.ToString();

				UILabel labelDesc = GetControlComponent<UILabel>("labelDesc", line.go[i]);
				if (labelDesc != null)
					labelDesc.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_LOG_TYPE_DESC"), log.name, Localization.instance.Get("UI_LABEL_GUILD_LOG_" + log.type));

				UILabel labelTime = GetControlComponent<UILabel>("labelTime", line.go[i]);
				if (labelTime != null)
					labelTime.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_TIME_DESC"), TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(log.date));
			}
			else
				line.go[i].SetActive(false);
		}
	}

	#endregion
}
