/*
 * Drives the victory screen shown after a battle. It is a small state machine that fills in
 * rewards, experience counters and buttons when enabled, then either waits for input or, while
 * automatic play runs, counts down five seconds and presses quick start itself. SetUserInfo and
 * OnArrivedUserExpSlider share the level and experience fields to animate the user experience bar,
 * restarting it once if a level is crossed. Each click handler first moves to LoadScene so that a
 * second press is ignored. Quick start sends an enter-dungeon request whose callback reloads the
 * current scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleResult : FSM<UIBattleResult.State>
{
	public UIResultDeckItem[] resultDeckItem;
	public XSUIIncrementNumberLabel labelExp;
	public XSUIIncrementNumberLabel labelUserExp;
	public XSUIIncrementNumberLabel labelGold;
	public XSUIList listReward;
	public XSUIState portrait;
	public XSUIState resultRating;
	public UILabel labelWin;
	public UILabel labelUserLevel;
	public UILabel labelUserExpPercent;
	public XSUIAnimatedSlider sliderUserExp;

	/// <summary>
	/// Set by SetUserInfo and read by OnArrivedUserExpSlider when the bar fills: the level before
	/// and after the battle, the experience total to animate toward, and whether a level was
	/// gained.
	/// </summary>
	protected int finalUserLevel = 0;
	protected int currentUserLevel = 0;
	protected int targetExp = 0;
	protected bool isLevelUP = false;

	public GameObject btnNextBattle;
	public GameObject btnSelectBattle;
	public GameObject btnRetryBattle;
	public GameObject btnQuickStart;
	/// <summary>
	/// The button passed to OnClickQuickStart, kept so the enter-dungeon callback can turn off its
	/// collider.
	/// </summary>
	GameObject btnEnter;

	public enum State
	{
		Branch = 0,
		Automatic,
		Idle,
		LoadScene,
	}

	void Awake()
	{
		base.Awake();
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Restarts the state machine each time the window is shown, so the result data is refreshed on
	/// every showing.
	/// </summary>
	void OnEnable()
	{
		this.StartFSM();
	}

	IEnumerator OnState_Branch()
	{
		// Refresh runs before the branch so that isLevelUP and the buttons, including
		// btnQuickStart, are already set when Automatic reads them.
		this.Refresh();

		// Automatic play is chosen only when the service is both available and working and no
		// scenario is running; otherwise the screen waits for the player.
		if(AutomaticDef.Service.isAvailable && AutomaticDef.Service.isWorking && !ScenarioRoot.isExsit)
		{
			this.ChangeState(State.Automatic);
		}
		else
		{
			this.ChangeState(State.Idle);
		}

		// Keeps the coroutine alive until the requested state change takes effect.
		while(IsNotChangedState)
			yield return 0;
    }

	IEnumerator OnState_Automatic()
	{
		// Stops repeating once the wave count is reached: with repeat 3 and current 3 it goes
		// Idle, while repeat 0 never stops on count.
		if(AutomaticDef.Option.instance.wave.repeat > 0 && AutomaticDef.Option.instance.wave.current >= AutomaticDef.Option.instance.wave.repeat)
		{
			this.ChangeState(State.Idle);
			yield break;
		}

		// The ignore option is a bit mask; bit value 2 stops automatic play on a level up. With
		// ignore 6, both this check and the notice check below apply.
		if((AutomaticDef.Option.instance.wave.ignore & 2) > 0 && this.isLevelUP)
		{
			this.ChangeState(State.Idle);
			yield break;
		}

		// Waits one frame before looking at the game notice.
		yield return 0;

		if((AutomaticDef.Option.instance.wave.ignore & 4) > 0 && UIGameNotice.current != null && UIGameNotice.current.activeSelf)
		{
			this.ChangeState(State.Idle);
			yield break;
		}

		var m_labelAutomaticDesc = this.GetControlComponent<UILabel>("labelAutomaticDesc", this.gameObject);
		// Real time since startup is used, so the five-second countdown runs even if the time
		// scale is changed.
		var startTime = Time.realtimeSinceStartup;
		while((Time.realtimeSinceStartup - startTime) < 5.0f) {
			if(m_labelAutomaticDesc != null) {
				// Shows whole seconds left: after 1.3 s, (int)(5.0 - 1.3) = 3 is shown.
				m_labelAutomaticDesc.text = string.Format(Localization.instance.Get("UI_LABEL_AUTOMATIC_WAIT_DESC"), (int)(5.0f - (Time.realtimeSinceStartup - startTime)));
			}
			// Leaves the countdown at once if another state was requested meanwhile, for example
			// by a click handler.
			if (IsNotChangedState) {
				yield return 0;
			} else {
				yield break;
			}
		}

		if(this.btnQuickStart != null) {
			// Triggers the quick start button as if clicked; DontRequireReceiver means no error is
			// raised if nothing handles OnClick.
			this.btnQuickStart.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		while(IsNotChangedState)
			yield return 0;
	}
    IEnumerator OnState_Idle()
    {
		var m_labelAutomaticDesc = this.GetControlComponent<UILabel>("labelAutomaticDesc", this.gameObject);
		if(m_labelAutomaticDesc != null) {
			m_labelAutomaticDesc.text = string.Empty;
		}

		// Turns off the wave's active flag and clears the countdown text, so automatic repetition
		// ends here.
		AutomaticDef.Option.instance.wave.active = false;
		while(IsNotChangedState)
			yield return 0;
    }

    IEnumerator OnState_LoadScene()
    {
        this.EndFSM();
        while (IsNotChangedState)
            yield return 0;
    }

	public void SetResultDeckItem(int slotNo, CharInfo charInfo, int gainExp)
	{
		// slotNo indexes resultDeckItem directly, so it must be below the array's length.
		resultDeckItem[slotNo].SetResultDeckItem(charInfo, gainExp);
		resultDeckItem[slotNo].gameObject.SetActive(true);
	}

	/// <summary>
	/// Prepares the experience bar and the fields used when it finishes animating; currrentExp is
	/// the total after the battle and beforeExp the total before it.
	/// </summary>
	public void SetUserInfo(int beforeExp, int currrentExp, bool isLevelUp)
	{
		// 이전 유저 래밸 설정
		this.currentUserLevel = GameHelper.GetUserLevel(beforeExp);
		this.labelUserLevel.text = "LV."+currentUserLevel.ToString();

		// Area_LevelUpExp.xls 에서 레벨마다 필요한 경험치가 다르기 때문에 경험치 게이지를 이전 유저 레벨로 나누어서 적용해줘야함
		// 전체 Exp가 아닌 이전 Exp에서 전 레벨의 누적 경험치를 뺀 값이 된다. ex) 50(전 레벨의 누적 경험치) - 170(레벨 3에서의 누적 경험치) = -120
		sliderUserExp.Setup(beforeExp - GameHelper.GetMaxExpByUserLevel(currentUserLevel - 1), GameHelper.GetUserLevelUpNeedExp(currentUserLevel), currrentExp - GameHelper.GetMaxExpByUserLevel(currentUserLevel - 1), labelUserExpPercent);

		this.isLevelUP = isLevelUp;
		this.finalUserLevel = GameHelper.GetUserLevel(currrentExp);
		this.targetExp = currrentExp;
	}

	/// <summary>
	/// Called when the bar reaches its target. Only a full bar with a level up restarts it: the
	/// remaining experience is measured from the start of the final level and animated from 0.
	/// </summary>
	void OnArrivedUserExpSlider(XSUIAnimatedSlider slider)
	{
		if(slider.slider.sliderValue >= 1.0f && isLevelUP)
		{
			// 누적 경험치에서 전 레벨의 경험치를 뺀 값 - ex)170 - 120
			targetExp -= GameHelper.GetMaxExpByUserLevel(finalUserLevel - 1);

			sliderUserExp.Setup(0, GameHelper.GetUserLevelUpNeedExp(finalUserLevel), targetExp, labelUserExpPercent);
			sliderUserExp.Play();

			if(Root.Instance.UserInfo.IsMaxLevel())
				this.labelUserLevel.text = "LV.MAX";
            else
				this.labelUserLevel.text = "LV."+finalUserLevel.ToString();

			// Announces the user level up from the old level to the new one to any listener.
			Messenger<UILevelUpDialog.ELevelUp, int, int>.Broadcast("OnShowLevelUp", UILevelUpDialog.ELevelUp.User, currentUserLevel, finalUserLevel);
		}
	}

	void OnSliderChange(float val)
	{
		// Truncates the slider value to a whole percent: 0.756 shows "75%".
		labelUserExpPercent.text = string.Format("{0}%", (int)(val * 100.0f));
	}

	/// <summary>
	/// Fills the whole screen from the current battle info; if none exists, nothing is changed.
	/// </summary>
	void Refresh()
	{
		var battleInfo = GameDataManager.Instance.GetBattleInfo();
		if(battleInfo == null)
			return;

		this.portrait.SetActive(((ENation)Root.Instance.UserInfo.SelectedNation).ToString());

		// Random.Range with int bounds excludes the maximum, so rand is 0, 1 or 2. The text key
		// uses 0 to 2, while the sound file name uses 1 to 3.
		int rand = UnityEngine.Random.Range(0, 3);
		this.labelWin.text = Localization.instance.Get("UI_LABEL_WIN_" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString() + rand.ToString());
		var nationSoundComponent = this.labelWin.GetComponent<PlayCharacterSoundOnEnable>();
		if(nationSoundComponent != null) {
			nationSoundComponent.soundFileName = "UI/"+((ENation)Root.Instance.UserInfo.SelectedNation).ToString()+"_Victory"+(rand + 1).ToString()+".wav";
			// Disabling and then enabling the object re-runs OnEnable on its components, so the
			// sound component sees the new file name.
			nationSoundComponent.gameObject.SetActive(false);
			nationSoundComponent.gameObject.SetActive(true);
		}

		DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();

		int deckItemIndex = 0;
		// Each result slot matches the deck slot with the same index; a slot with no character is
		// hidden.
		foreach(var item in resultDeckItem)
		{
			var charInfo = deckInfo.GetCharInfo(deckItemIndex);
			if(charInfo != null)
			{
				item.gameObject.SetActive(true);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
			++deckItemIndex;
		}

		this.labelUserExp.Setup(0, battleInfo.UserExp, 1.5f, "##");
		this.labelExp.Setup(0, battleInfo.CharacterExp, 1.5f, "##");
		this.labelGold.Setup(0, battleInfo.GetTotalClearGold(), 1.5f, "##");
		this.sliderUserExp.Play();

		var gold = 0;

		// 드롭리스트를 갱신해준다.
		var serverRewards = battleInfo.serverRewards;
		// Checks one reward per attempt (retryCount + 1 entries). For gold rewards the reward ID
		// value itself is added as the amount.
		for(var index = 0;index < (battleInfo.retryCount+1);++index)
		{
			var rewardId = battleInfo.GetBattleResultRewardIDByIndex(index);
			var rewardType = GameHelper.GetBattleRewardTypeByID(rewardId);
			if(rewardType == EBattleRewardType.Gold)
				gold += (int)rewardId;
		}
		// The list is cleared first so that showing the screen again does not duplicate entries.
		this.listReward.ClearItems();
		foreach(var item in serverRewards)
		{
			var go = this.listReward.AddItem(item.itemID.ToString());
			go.SetActive(true);

			var rewardState = go.GetComponentInChildren<XSUIState>();

			switch(item.type)
			{
			case EBattleRewardType.Material:
				var materialItemFrame = rewardState.SetActive("Item").GetComponentInChildren<UIItemFrame>();
				materialItemFrame.Setup(DataMaterial.GetByID(item.itemID), item.count);
				Debug.LogError("#### " + item.itemID + ", count : " + item.count);
				break;
			case EBattleRewardType.Equipment:
				var equipmentItemFrame = rewardState.SetActive("Item").GetComponentInChildren<UIItemFrame>();
				equipmentItemFrame.Setup(DataEquipment.GetByID(item.itemID), item.count);
				break;
			case EBattleRewardType.Character:
				var characterGo = rewardState.SetActive("Character");
				var charFrameLow = characterGo.GetComponentInChildren<UICharacterFrameLow>();
				UIManagerHelper.SetCharacterFrameLowByID(charFrameLow.gameObject, item.itemID);
				this.GetLabel("BundleCount", characterGo).text = string.Empty;
				break;
			}
		}

		// Gold is added as a single entry after the server rewards, and only when the sum is above
		// zero.
		if(gold > 0) {
			var goldGo = this.listReward.AddItem("Gold");
			goldGo.SetActive(true);

			var goldState = goldGo.GetComponentInChildren<XSUIState>();

			var goldgo = goldState.SetActive("Gold");
			this.GetControlComponent<UILabel>("labelGold", goldgo).text = "+"+gold.ToString();
		}

		// Repositions once, after every entry has been added.
		this.listReward.OnReposition();

		// A battle area with a nonzero day limit counts as an event area, and all four battle
		// buttons are hidden for it.
		var IsEventArea = battleInfo.DataDungeon.GetBATTLEAREA_ID().GetLIMIT_DAYS() != (uint)0;
		if(!IsEventArea)
		{
			var bHotPotDungeon = HotTimeDungeon.isEventDungeon(battleInfo.DataDungeon.GetID());
			var isScenarioExist = ScenarioRoot.isExsit;

			// Next and select stay hidden when the dungeon was reached through material
			// navigation, is a hot-time event dungeon, or a scenario is running.
			this.btnNextBattle.SetActive(UIMaterialNavigate.navigatedDungeonID == 0 && !bHotPotDungeon && !isScenarioExist);
			this.btnSelectBattle.SetActive(UIMaterialNavigate.navigatedDungeonID == 0 && !bHotPotDungeon && !isScenarioExist);

			this.btnQuickStart.SetActive(!isScenarioExist);
			this.btnRetryBattle.SetActive(!isScenarioExist);

			if(isScenarioExist)
			{
				// While a scenario runs, the alarm marker on the home button is switched on
				// instead of the battle buttons.
				var btnHome = this.GetControlGameObject("btnHome", this.gameObject);
				if(btnHome != null)
				{
					var alarm = this.GetControlGameObject("Alarm", btnHome);
					if(alarm != null)
						alarm.SetActive(true);
				}
			}
		}
		else
		{
			this.btnNextBattle.SetActive(false);
			this.btnSelectBattle.SetActive(false);
			this.btnRetryBattle.SetActive(false);
			this.btnQuickStart.SetActive(false);
		}

		this.resultRating.SetActive(battleInfo.resultRatingPoint.ToString());
	}

	/// <summary>
	/// Each click handler checks for LoadScene and then switches to it before doing any work, so
	/// repeated clicks are ignored.
	/// </summary>
	void OnClickHome()
	{
		if(CurrentState == State.LoadScene)
			return;

		this.ChangeState(State.LoadScene);
		var battleInfo = GameDataManager.Instance.GetBattleInfo();
		if(battleInfo != null)
			battleInfo.MoveNextDungeon(true, false);

		// The window lists for after the exit are reserved only when the battle was reached
		// through material navigation.
		if (UIMaterialNavigate.navigatedDungeonID != 0)
		{
			UIWindowManager.Instance.AddReservedDisableUIWindow(new string[]{"SelectDungeon", "SelectAlly"});
			UIWindowManager.Instance.RestoreSceneWindow = true;
		}

		Messenger<PlayWave.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayWave.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnClickRetry()
	{
		if(CurrentState == State.LoadScene)
			return;
		this.ChangeState(State.LoadScene);
		AreaClearSequence.Reset();

		var battleInfo = GameDataManager.Instance.GetBattleInfo();
		if(battleInfo != null)
			battleInfo.MoveNextDungeon(true, false);

		UIWindowManager.Instance.RestoreSceneWindow = true;
		UIWindowManager.Instance.AddReservedDisableUIWindow(new string[]{"SelectAlly"});
		Messenger<PlayWave.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayWave.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnClickNextBattle()
	{
		if(CurrentState == State.LoadScene)
			return;
		this.ChangeState(State.LoadScene);
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		if(battleInfo != null)
			battleInfo.MoveNextDungeon(false, false);

		// When the area clear sequence is showing, the world selection windows are reserved to be
		// shown again instead of restoring the scene window.
		if(AreaClearSequence.isShow)
		{
			// AreaInfo 를 SelectWorld가 보유하고 있지만 AreaClearSequence 완료 전에 사전 삭제하여 버그를 발생했지만....
			// 위로 가는 창들이 NGUI 를 화면에서 빼버리니까 임시로 이전창을 보여줌
			UIWindowManager.Instance.AddReservedEnableUIWindow(new string[]{
				"LobbyMain",
				"SelectWorld",
				"SelectBattleArea",
			});
		}
		else
		{
			UIWindowManager.Instance.RestoreSceneWindow = true;
			UIWindowManager.Instance.AddReservedDisableUIWindow(new string[]{"SelectAlly"});
		}
		Messenger<PlayWave.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayWave.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnClickSelectBattle()
	{
		if(CurrentState == State.LoadScene)
			return;
		this.ChangeState(State.LoadScene);

		// 선택화면에서 클리어 된 보상을 해제해주는 작업
		if(AreaClearSequence.isShow)
		{
			BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
			if(battleInfo != null)
				battleInfo.MoveNextDungeon(false, false);
		}

		UIWindowManager.Instance.AddReservedEnableUIWindow(new string[]{
			"LobbyMain",
			"SelectWorld",
			"SelectBattleArea",
		});
		Messenger<PlayWave.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayWave.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Result of the enter-dungeon request made by OnClickQuickStart; it sets up the new battle and
	/// reloads the current scene.
	/// </summary>
	void OnNetworkCallback_EnterDungeon(Hashtable result)
	{
		btnEnter.collider.enabled = false;
		GameDataManager.Instance.GetPlayRecordInfo().Reset();
		GameDataManager.Instance.SettingDropInfosByEnterDungeon(result);

		// The boxed value must be unboxed as long before narrowing, because unboxing straight to
		// int fails for a boxed long.
		Root.Instance.UserInfo.Stamina = (int)(long)result["restStamina"];
		if(SettingPrefs.Instance.LocalPushAlarm)
		{
			LocalPush.GetInstance().RechargedStaminaPushOn();
		}

		Debug.Log("OnNetworkCallback_EnterDungeon()");
		this.gameObject.SetActive(false);
		
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		// The ID is read before Reset, so Enter is given the same dungeon with the current deck
		// and event dungeon.
		uint dungeonId = battleInfo.ID;
		battleInfo.Reset();
		battleInfo.Enter(dungeonId, Root.Instance.UserInfo.GetCurrentDeckInfo(), null, battleInfo.eventDungeon);

		Application.LoadLevel(Application.loadedLevel);
	}

	/// <summary>
	/// Checks stamina, both inventories and event entry rules, showing a message and stopping at
	/// the first failure, and only then starts the request.
	/// </summary>
	void OnClickQuickStart(GameObject go)
	{
		var battleInfo = GameDataManager.Instance.GetBattleInfo();

		// With 5 stamina and a cost of 6, the difference is -1, so the not-enough-stamina message
		// is shown.
		if((Root.Instance.UserInfo.Stamina - battleInfo.DataDungeon.GetCOST_STAMINA()) < 0) {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM");
			return;
		}

		if(!Root.Instance.UserInfo.isEnoughCharacterInventory())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CHARACTER_SLOT_IS_FULL", "CONFIRM");
			return;
		}
		if(!Root.Instance.UserInfo.isEnoughItemInventory())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM");
			return;
		}

		var eventDungeonInfo = battleInfo.eventDungeon;
		if(eventDungeonInfo != null) {
			if(eventDungeonInfo.isValid)
			{
				// A valid event dungeon with no entries left shows a special message for event
				// type 2 and the daily limit message for other types.
				if(eventDungeonInfo.remainCount <= 0) {
					if(eventDungeonInfo.battleAreaData.GetEVENT_TYPE() == 2u) {
						MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_DUNGEON_EVENT_Special_CLEAR_DESC", "CONFIRM");
					} else {
						MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_TODAY_ENTERCOUNT", "CONFIRM");
					}
					return;
				}
			}
			else
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_NOTEXIST_EVENT", "CONFIRM");
				return;
			}
		} else {
			var battleArea = battleInfo.DataDungeon.GetBATTLEAREA_ID();
			if(battleArea != null) {
				// Without event dungeon info, battle areas of event types 2, 3 or 4 cannot be
				// entered from here.
				if((battleArea.GetEVENT_TYPE() == 2u) || (battleArea.GetEVENT_TYPE() == 3u) || (battleArea.GetEVENT_TYPE() == 4u)) {
					MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_DUNGEON_ENTER_TIME", "CONFIRM");
					return;
				}
			}
		}

		// This state check comes after validation, so the messages above can still appear, but
		// only one request is sent.
		if(CurrentState == State.LoadScene)
			return;
		ChangeState(State.LoadScene);

		btnEnter = go;
		uint eventTime = 0u;
		if (eventDungeonInfo != null)
			eventTime = eventDungeonInfo.eventKey;

		string completionsIDSet = CompletionHelper.checkBuff(); // 뽑기 버프
		// The completion ID set is sent with the request only when checkBuff returns a non-empty
		// string, after removing duplicates.
		if(!completionsIDSet.Equals(string.Empty))
		{
			completionsIDSet = CompletionHelper.Distinct(completionsIDSet);

			NetworkManager.Instance.AddPayload("checkCompletions", (System.Object)completionsIDSet);
		}

		// 이벤트 던전중 개발서버 T3 내용이 올라가서 얼기는 문제 수정 (테스트 환경 필드 체크)
		var _serverEvent = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "serverEvent");
		string apkHashMD5 = string.Empty;
		// The hash is computed only outside builds whose user contains "LocalPC", and only when
		// serverEvent is 2 or 3; otherwise an empty string is sent.
		if(!Root.Instance.buildSettings.buildUser.Contains("LocalPC"))
		{
			if (_serverEvent == 3 || _serverEvent == 2) {
				string apkFilePath = Application.dataPath;

				byte[] byteArray;
				using (System.IO.FileStream fs = new System.IO.FileStream(apkFilePath,  System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{   
					int length;
					byteArray = new byte[(int)fs.Length];            

					int i = 0;
					// Read may return fewer bytes than asked, so it loops until it returns 0,
					// filling the whole buffer.
					while((length = fs.Read(byteArray, i, byteArray.Length - i)) > 0)
						i += length;

					var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

					byte[] hash = md5.ComputeHash(byteArray);

					var sb = new System.Text.StringBuilder();
					for (int k = 0; k < hash.Length; k++)
					{
						// Each byte becomes two lowercase hex digits, so the 16-byte digest gives
						// a 32-character string.
						sb.Append(hash[k].ToString("x2"));
					}

					apkHashMD5 = sb.ToString();
				}
			}
		}

		// Sends the dungeon ID, the event key (0 without an event dungeon) and the hash; the reply
		// comes back through OnNetworkCallback_EnterDungeon.
		NetworkManager.Instance.Call(OnNetworkCallback_EnterDungeon, "DungeonService.enterDungeon", battleInfo.DataDungeon.GetID(), eventTime, 0, 0, apkHashMD5);
	}
}
