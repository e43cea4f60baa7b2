/*
 * Shows today's daily dungeon at the chosen difficulty and handles entry to it. The day of week
 * and currentState build an enum ID that selects currentDungeonData. OnRefreshAll then fills in
 * the stamina cost, the reward and monster lists, the entry count and each level button's
 * description. Entering checks entries, stamina and both inventories, requests the deck's
 * character info, adds an optional hash, calls enterDungeon and changes scene. When no entries
 * remain, message boxes gated by VIP level and cash offer a paid reset, and the server reply
 * refreshes the count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Security.Cryptography;
using System.Text;
using System.IO;

public class UIDailyDungeon : UIManager
{
	#region // member variables

	public UILabel labelTitle;                                      //던전 이름
	public UILabel labelEnterCount;                                 //던전 입장 횟수
	public UILabel labelStamina;                                    //던전 입장 비용

	/// <summary>
	/// Set only in OnRefreshAll and read by every other refresh, click and callback, so
	/// OnRefreshAll must run before them.
	/// </summary>
	private DataDungeon currentDungeonData = null;                  //현재 보여주는 던전 데이터

	public XSUIDraggablePanelInventory monsterList;					//몬스터 리스트
	public XSUIList monsterItemList;								//몬스터 리스트
	public XSUIList rewardItemList;									//보상 아이템 리스트

	private List<DataActor> listMonsterInfo = new List<DataActor>();				//출현 몬스터 리스트

	/// <summary>
	/// Recomputed by OnRefreshDailyDungeonInfo; OnClickEnter blocks entry at zero or below.
	/// </summary>
	public int remainEnterCount = 1;

	public GameObject btnRefreshEnterCount;

	/// <summary>
	/// Resets already made today for this battle area; it is also the index into the
	/// USER_VIP_DAILY_BUY_COST row.
	/// </summary>
	public int resetCount;

	/// <summary>
	/// Starts as Easy. Its value indexes levelBtns, and value + 1 is the difficulty digit in the
	/// dungeon enum ID.
	/// </summary>
	private eLevelState currentState;

	/// <summary>
	/// Index i stands for difficulty i + 1, so the buttons must be ordered Easy, Normal, Hard.
	/// </summary>
	public UICheckbox[] levelBtns;

	public UIScriptPortrait scriptPortrait;
	#endregion

	#region // member methods
	/// <summary>
	/// Reads 0 until a dungeon has been resolved.
	/// </summary>
	public uint currentDungeonID { get { return (currentDungeonData == null) ? 0 : currentDungeonData.GetID(); } }
	#endregion   

	public enum eLevelState
	{
		Easy,
		Normal,
		Hard
	}

	#region // member methods (unity)

	void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	void Start()
	{

	}

	/// <summary>
	/// Rebuilds the reward list from the current dungeon's drop IDs and picks a layout for each
	/// one. Characters and equipment or materials get their frames; any other type shows the ID
	/// itself in the gold label.
	/// </summary>
	void OnRefreshRewardList()
	{
		rewardItemList.ClearItems();
		List<uint> ids = GameDropHelper.GetDropItemByDungeonID(currentDungeonData.GetID());

		foreach (uint id in ids)
		{
			GameObject go = rewardItemList.AddItem(id.ToString(), null);
			go.SetActive(true);
			
			XSUIState stateType = GetControlComponent<XSUIState>("Type", go);

			EBattleRewardType type = GameHelper.GetBattleRewardTypeByID(id);
			if (type == EBattleRewardType.Character)
			{
				GameObject goType = stateType.SetActive("Character");
				goType.GetComponent<UICharacterFrameLow>().Setup(id, 1, 1);
			}
			else if (type == EBattleRewardType.Equipment || type == EBattleRewardType.Material)
			{
				GameObject goType = stateType.SetActive("Item");
				goType.GetComponent<UIItemFrame>().Setup(id);
			}
			else
			{
				GameObject goType = stateType.SetActive("Gold");
				GetLabel("GoldValue", goType).text = id.ToString();
			}
		}

		rewardItemList.OnReposition();
	}

	/// <summary>
	/// Lists each distinct wave monster once; an actor whose ID already has an entry is skipped by
	/// the name lookup.
	/// </summary>
	void OnRefreshMonsterList()
	{
		monsterItemList.ClearItems();

		Dictionary<uint, DataActor> monsterInfo = GameHelper.GetWaveBattleMonstersByDungeonID(currentDungeonData.GetID());

		foreach (DataActor actor in monsterInfo.Values)
		{
			if (monsterItemList.GetItemByName(actor.GetID().ToString()) != null)
				continue;

			GameObject go = monsterItemList.AddItem(actor.GetID().ToString(), null);
			go.SetActive(true);

			UICharacterFrameLow charFrameLow = go.GetComponentInChildren<UICharacterFrameLow>();
			charFrameLow.Setup(actor.GetID());
		}

		monsterItemList.OnReposition();
	}

	void OnRefreshAll()
	{
		string day = TimeHelper.DayOfWeek("dungeonRetryDailyResetHour").ToString();

		// E.g. a day string of Monday with state Normal gives DAILY_MONDAY01_2_3.
		string dungeonEnumID = "DAILY_" + day.ToUpper() + "01_" + ((int)currentState+1).ToString() + "_3";
		
		// The ID must exist in the dungeon table, because the lines below use the result directly.
		currentDungeonData = DataDungeon.GetByEnumID(dungeonEnumID);

		labelStamina.text = currentDungeonData.GetCOST_STAMINA().ToString();

		OnRefreshRewardList();
		OnRefreshMonsterList();

		OnRefreshDailyDungeonInfo();

		// Each button's description comes from the same day's dungeon at difficulty i + 1,
		// whatever state is currently selected.
		for (int i = 0 ; i < levelBtns.Length ; ++i)
		{
			UILabel lbDesc = GetLabel("Desc", levelBtns[i].gameObject);
			string level = "DAILY_" + day.ToUpper() + "01_" + (i+1).ToString() + "_3";

			DataDungeon levelDungeonData = DataDungeon.GetByEnumID(level);
			lbDesc.text = levelDungeonData.GetDESC();
		}

		// 드레커블 패널리스트에 위치보정
		monsterItemList.transform.parent.localPosition = Vector3.zero;
		// The panel goes back to the origin and its clip offset is zeroed while the clip size is
		// kept, so the list shows from its start after each refresh.
		Vector4 clipRange = monsterItemList.transform.parent.GetComponent<UIPanel>().clipRange;
		monsterItemList.transform.parent.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, clipRange.z, clipRange.w);

		// 드레커블 패널리스트에 위치보정
		rewardItemList.transform.parent.localPosition = Vector3.zero;
		Vector4 clipRange_Reward = rewardItemList.transform.parent.GetComponent<UIPanel>().clipRange;
		rewardItemList.transform.parent.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, clipRange_Reward.z, clipRange_Reward.w);
	}

	void OnRefreshDailyDungeonInfo()
	{
		// Remaining entries are the daily limit minus today's entries into the dungeon's battle
		// area; e.g. a limit of 3 with 3 entries gives 0, which shows the reset button.
		remainEnterCount = currentDungeonData.GetENTER_COUNT() - Root.Instance.UserInfo.GetDungeonEnterCount((int)currentDungeonData.GetBATTLEAREA_ID().GetID());
		resetCount = Root.Instance.UserInfo.GetDungeonEnterResetCount((int)currentDungeonData.GetBATTLEAREA_ID().GetID());

		if (remainEnterCount <= 0)
			btnRefreshEnterCount.SetActive(true);
		else
			btnRefreshEnterCount.SetActive(false);

		labelEnterCount.text = string.Format(Localization.instance.Get("UI_LABEL_DAILYDUNGEON_ENTERCOUNT"), remainEnterCount.ToString(), currentDungeonData.GetENTER_COUNT().ToString());

		labelTitle.text = Localization.instance.Get("UI_LABEL_DAILYDUNGEON") + " (" + Localization.instance.Get(TimeHelper.DayOfWeek("dungeonRetryDailyResetHour").ToString()) + ")";
	}

	void OnEnable()
	{
		// OnRefreshAll is called directly because OnCheckLevel skips a state that has not changed.
		levelBtns[(int)currentState].isChecked = true;

		OnRefreshAll();
	}

	// Update is called once per frame
	void Update()
	{

	}

	void OnTopPosition()
	{
		DailyTutorial();
	}

	void DailyTutorial()
	{
		// The open-contents flag is cleared and saved right after the portrait is shown, so the
		// tutorial does not repeat.
		if (GameDataManager.Instance.IsOpenContents((int)EContentsByLastDungeon.Daily))
		{
			UIWindowManager.Instance.OnShowUIWindow("UIScriptPortrait", true);
			scriptPortrait.Set("TUTORIAL_OPEN_DAYWK_01", true);
			GameDataManager.Instance.SetOpenContents((int)EContentsByLastDungeon.Daily, false);
			GameDataManager.Instance.Save();
		}
	}

	void OnClickBack(GameObject go)
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The reset count is re-read before use. If the VIP level's reset limit is used up, the user
	/// is pointed to the next VIP level that raises it.
	/// </summary>
	void OnClickRefreshEnterCount(GameObject go)
	{
		// 일일 던전 재입장?카운트 갱신
		resetCount = Root.Instance.UserInfo.GetDungeonEnterResetCount((int)currentDungeonData.GetBATTLEAREA_ID().GetID());

		DataBalance balanceCount = DataBalance.GetByEnumID("USER_VIP_DAILY_LIMITED_COUNT");
		// E.g. a limit of 2 at the user's VIP level with 2 resets already made blocks another
		// reset.
		if (balanceCount.GetLEVEL(Root.Instance.UserInfo.VipLevel) <= resetCount)
		{
			int nextLevel = GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, balanceCount);

			// A negative next level shows the cannot-purchase message; zero or above names that
			// level in the VIP prompt.
			if (nextLevel < 0)
				MessageBoxHelper.ShowMessageBoxKey_OneButton(	"ALERT", 
																"MSG_CANNOT_PURCHASED", 
																"CONFIRM");
			else if (nextLevel >= 0)
				MessageBoxHelper.ShowMessageBoxKey_TwoButton(	"ALERT",
																string.Format(Localization.instance.Get("ERROR_GAME_NOTENOUGH_VIPLEVEL"), nextLevel.ToString()),
																"NO", 
																"SHOW_VIP",
																OnMessageBoxCallback_ShowVip);
			else
				MessageBoxHelper.ShowMessageBoxKey_OneButton(	"ALERT",
																"MSG_CANNOT_PURCHASED",
																"CONFIRM");
			return;
		}

		DataBalance balance = DataBalance.GetByEnumID("USER_VIP_DAILY_BUY_COST");

		// The price is the cost row entry at index resetCount, so each further reset can cost a
		// different amount.
		MessageBoxHelper.ShowMessageBoxKey_TwoButton(	"CONFIRM",
														string.Format(Localization.instance.Get("MSG_QUESTION_REFRESH_DAILYDUNGEON"), balance.GetLEVEL(resetCount), resetCount),
														"NO",
														"YES",
														OnMessageBoxCallback_RefreshEnterCount);
	}
	
	private void OnMessageBoxCallback_ShowVip(int buttonIndex, string data)
	{
		if (buttonIndex == 1)
		{
			DataBalance balanceCount = DataBalance.GetByEnumID("USER_VIP_DAILY_LIMITED_COUNT");
			// The next benefit level is recomputed here rather than kept from the prompt.
			GameHelper.ShowVipBenefit(GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, balanceCount));
		}
	}

	void OnMessageBoxCallback_RefreshEnterCount(int buttonIndex, string data)
	{
		if (buttonIndex == 1)
		{
			DataBalance balance = DataBalance.GetByEnumID("USER_VIP_DAILY_BUY_COST");

			// Cash is checked on the client before the server call; when it falls short, the shop
			// prompt passes the cash tab index as its data.
			if (balance.GetLEVEL(resetCount) > Root.Instance.UserInfo.Cash)
			{
				MessageBoxHelper.ShowMessageBoxKey_TwoButton(	"CONFIRM",
																"ERROR_GAME_NOTENOUGH_CASH",
																"CONFIRM",
																"UI_LABEL_SHOP",
																GameHelper.OnMessageBoxCallback_Recharge, ((int)UIShop.Tab.Cash).ToString());
			}
			else
			{
				NetworkManager.Instance.Call(OnNetworkCallback_ResetEnterCount,
											 "DungeonService.resetEnterCount",
											 currentDungeonData.GetID());
			}
		}
	}

	/// <summary>
	/// Maps a checked box to a difficulty by the substring in its object name, defaulting to Easy.
	/// It refreshes only when the state really changes, and uncheck events do nothing.
	/// </summary>
	void OnCheckLevel(UICheckbox box)
	{
		if (box.isChecked == true)
		{
			eLevelState state= eLevelState.Easy;

			if (box.gameObject.name.Contains("Normal"))
				state = eLevelState.Normal;
			else if (box.gameObject.name.Contains("Hard"))
				state = eLevelState.Hard;

			if(state != currentState)
			{
				currentState = state;
				OnRefreshAll();
			}
		}
	}

	public void ChangeLevel(eLevelState level)
	{
		//	BUGFIX - 무한 레벨 선택. 현재 레벨이면 제외하는 로직
		if (levelBtns[(int)level].isChecked == false)
		{
			// optionCanBeNone is raised only around the assignment and restored right after it.
			levelBtns[(int)level].optionCanBeNone = true;
			levelBtns[(int)level].isChecked = true;
			levelBtns[(int)level].optionCanBeNone = false;
		}
	}

	void OnClickEnter(GameObject go)
	{
		// Checks run in order: entries, stamina, character slots, then item slots. The first
		// failure shows its message and stops, and only a full pass requests the deck's character
		// info.
		if(remainEnterCount <= 0)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(	"CONFIRM",
															"ERROR_GAME_NOTENOUGH_TODAY_ENTERCOUNT",
															"CONFIRM");
			return;
		}

		// Stamina equal to the cost is allowed and leaves zero.
		if (Root.Instance.UserInfo.Stamina - currentDungeonData.GetCOST_STAMINA() < 0)
		{
			MessageBoxHelper.ShowMessageBoxKey_TwoButton(   "CONFIRM",
															"ERROR_GAME_NOTENOUGH_STAMINA",
															"CONFIRM",
															"UI_LABEL_SHOP",
															GameHelper.OnMessageBoxCallback_Recharge);
			return;
		}

		// 캐릭터 슬롯 인벤 체크
		if (Root.Instance.UserInfo.isEnoughCharacterInventory() == false)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(	"ALERT",
															"MSG_CHARACTER_SLOT_IS_FULL",
															"CONFIRM");
			return;
		}

		// 아이템 슬롯 인벤 체크
		if (Root.Instance.UserInfo.isEnoughItemInventory() == false)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(	"ALERT",
															"MSG_ITEM_SLOT_IS_FULL",
															"CONFIRM");
			return;
		}

		NetworkManager.Instance.Call(OnNetworkCallback_GetCharactersSimpleInfo,
									"CharacterService.getCharactersSimpleInfo",
									Root.Instance.UserInfo.GetCurrentDeckInfo().GetDeckCharacterKeys());
	}

	/// <summary>
	/// Attaches any pending completions as a payload and stores the deck info from the reply. It
	/// then calls enterDungeon with an MD5 hex string of the application data, or with an empty
	/// string.
	/// </summary>
	void OnNetworkCallback_GetCharactersSimpleInfo(Hashtable result)
	{
		// Completions Check
		string completion = CompletionHelper.checkBuff();

		if (completion != string.Empty)
		{
			// distinct
			completion = CompletionHelper.Distinct(completion);
			NetworkManager.Instance.AddPayload("checkCompletions", completion);
		}

		Root.Instance.UserInfo.GetCurrentDeckInfo().SetCharactersSimpleInfo(result);

		/* GP 또는 AT 버전 위변조 체크 */
		string clientCheckSum = string.Empty;
		int eventType = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "serverEvent");

		// The hash is computed only when the build user lacks LocalPC and the server event is one
		// of the two store types.
		if (!Root.Instance.buildSettings.buildUser.Contains("LocalPC"))
		{
			if (eventType == (int)NetworkManager.EventType.GoogleMarket ||
				eventType == (int)NetworkManager.EventType.AppleAppStore)
			{
				string dirJar = "jar:ﬁle://";
				string source = Application.dataPath;
				string separate = "!/";
				string clientAPKPath = "classes.dex";

				string path = dirJar + source + separate;

				byte[] buffer = null;

				using (var fileStream = new FileStream(Application.dataPath, FileMode.Open, FileAccess.Read))
				{
					int size = (int)fileStream.Length;
					buffer = new byte[size];

					int bytesRead;
					int offset = 0;

					// Read can return fewer bytes than requested, so the loop keeps reading until
					// the stream yields nothing more.
					while ((bytesRead = fileStream.Read(buffer, offset, size - offset)) > 0)
					{
						offset += bytesRead;
					}
				}
				
				MD5 md5 = new MD5CryptoServiceProvider();

				byte[] checkSum = md5.ComputeHash(buffer);

				StringBuilder sb = new StringBuilder();
				
				for (int i=0; i < checkSum.Length; i++)
				{
					// Each byte becomes two lowercase hex digits, so the 16-byte hash gives a
					// 32-character string.
					sb.Append(checkSum[i].ToString("x2"));
				}

				clientCheckSum = sb.ToString();
			}
		}

		NetworkManager.Instance.Call(OnNetworkCallback_EnterDungeon,
									 "DungeonService.enterDungeon",
									 currentDungeonData.GetID(), 
									 0, 
									 0, 
									 0,
									 clientCheckSum);
	}

    void OnNetworkCallback_EnterDungeon(Hashtable result)
	{
		// The play record is reset before the new drop info is stored.
		GameDataManager.Instance.GetPlayRecordInfo().Reset();
		GameDataManager.Instance.SettingDropInfosByEnterDungeon(result);

		// Server numbers arrive boxed as long, so they are unboxed to long before narrowing to
		// int.
		Root.Instance.UserInfo.Stamina = (int)(long)result["restStamina"];

		if(SettingPrefs.Instance.LocalPushAlarm)
		{
			LocalPush.GetInstance().RechargedStaminaPushOn();
		}

		Debug.Log("OnNetworkCallback_EnterDungeon()");

		// The battle uses the dungeon ID the server returned.
		GameDataManager.Instance.GetBattleInfo().Enter((uint)(long)result["dungeonID"], Root.Instance.UserInfo.GetCurrentDeckInfo());

		SceneManager.Instance.ChangeScene("10.PlayWaveBattle", true);
	}

	/// <summary>
	/// Stores the server's retry table and cash and asks the top menu to refresh, with no listener
	/// required. It then recomputes the remaining entries so the count label and reset button
	/// update.
	/// </summary>
	void OnNetworkCallback_ResetEnterCount(Hashtable result)
	{
		DataBalance balanceCount = DataBalance.GetByEnumID("USER_VIP_DAILY_LIMITED_COUNT");

		Root.Instance.UserInfo.DungeonRetry = (Hashtable)result["dungeonRetry"];
		Root.Instance.UserInfo.SetCash((int)(long)result["cash"]);

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

		OnRefreshDailyDungeonInfo();
	}
	#endregion   
}
