/*
 * Runs the post-battle reward pick, where three shell items hold battle result rewards and the
 * player picks one, then either confirms or pays cash to retry for a shuffle and a second pick.
 * The `state` and `trigger` XSUIStates are always switched together through named steps "0.Ready"
 * to "5.Result2" by the handler methods. Alongside them, FSM states run coroutines that mostly
 * just wait for the next state change. Confirming or retrying sends the dungeon-clear request, and
 * its response updates the user info and fills the BattleResult window. When the automatic service
 * is working, two states pick a chest and press confirm after one real-time second each.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIRewardShellGame : FSM<UIRewardShellGame.State> 
{
	/// <summary>
	/// Each value has a matching OnState_ coroutine below; READY is entered from OnEnable, Idle
	/// after a pick or confirm, and the two Automatic states only while
	/// AutomaticDef.Service.isWorking is set.
	/// </summary>
	public enum State
	{
		READY,
		CLEARED,
		AutomaticReward,
		AutomaticClear,
		Idle,
	}
	
	/// <summary>
	/// Expected to hold three shells, because READY indexes a three-entry shuffled array by shell
	/// position and the chest handlers map names to indexes 0 to 2.
	/// </summary>
	public UIShellItem[] shellItem ;
	/// <summary>
	/// Its SetActive returns the activated step object, which OnFinishedSelect1 and
	/// OnState_AutomaticClear search for their buttons.
	/// </summary>
	public XSUIState state;
	/// <summary>
	/// Switched to the same step name as `state`; OnState_AutomaticReward looks up the chest
	/// colliders under its active object.
	/// </summary>
	public XSUIState trigger;
	/// <summary>
	/// First-pick colliders, turned off once a chest is chosen, or as soon as automatic picking
	/// starts, so a second click cannot pick again.
	/// </summary>
	public BoxCollider[] collisionSelect1 ;
	/// <summary>
	/// Indexed by firstSelectedIndex, so the entry for the first-picked shell is hidden before the
	/// second pick.
	/// </summary>
	public BoxCollider[] collisionSelect2 ;
	/// <summary>
	/// Their colliders are turned off when the clear response arrives, so the confirm buttons stop
	/// taking clicks once the result is applied.
	/// </summary>
	public GameObject[] btnConfirms ;
	public GameObject characterFrameList;
	
	/// <summary>
	/// Index 0 to 2 of the first-picked shell, used later to hide that shell's second-pick
	/// collider.
	/// </summary>
	protected int firstSelectedIndex;
	
	/// <summary>
	/// Keeps the first-picked shell out of the "Disable" pass and out of the second-pick reward
	/// fill.
	/// </summary>
	protected UIShellItem selectedShellItem;
	
	public UILabel labelRetryXes;
	
	/// <summary>
	/// Set only in Start and only when GameDataManager exists; while it is null the shells keep
	/// whatever they already show.
	/// </summary>
	protected BattleInfo battleInfo = null;
	public XSUIState portrait;
	public UILabel[] labelReward ;
		  
	// Use this for initialization
	void Start () 
	{
		// Check GameDataManager instance
		if (GameDataManager.Instance != null) 
		{
			// GameDataManager에서 battleInfo를 리턴한다.
			battleInfo = GameDataManager.Instance.GetBattleInfo();
		}
		
		// Started after battleInfo is read, so the READY coroutine can fill the shells from it.
		StartFSM();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnEnable()
	{
		// Every activation restarts at READY, which reshuffles and refills the shells and labels.
		ChangeState(State.READY, false);
		characterFrameList.SetActive(false);
	}
	
	/// <summary>
	/// Returns 0 when no guerrilla special shop is available for the user's level and last dungeon;
	/// the value goes straight into the clear request.
	/// </summary>
	protected uint GetGuerrillaShopID()
	{
		uint guerrillaShopID = 0;
		DataSpecialShop dataSpecialShop = GameHelper.GetAvailableSpecialShop(ESpecialShopType.Guerrilla, Root.Instance.UserInfo.Level, Root.Instance.UserInfo.LastDungeonID);
		if (dataSpecialShop != null)
			guerrillaShopID = dataSpecialShop.GetID();
		return guerrillaShopID;
	}
	
	/// <summary>
	/// Builds "index,rating" only for normal dungeons, e.g. dungeon index 4 with rating 3 gives
	/// "4,3"; other dungeons give an empty string. As a side effect it raises the stored best
	/// rating when this run scored higher, so calling it more than once is harmless but not
	/// read-only.
	/// </summary>
	protected string GetRatingPointString()
	{
		string ratingPointString = string.Empty;
		
		// 던전의 타입이 일반 던전은 던전의 인덱스와 레이팅 포인트를 넣어준다.
		if (GameHelper.IsNormalDungeon(battleInfo.DataDungeon.GetID())) {
			int dungeonIndex = GameHelper.GetNormalDungeonIndex(battleInfo.DataDungeon.GetID());
			ratingPointString = dungeonIndex.ToString()+","+battleInfo.resultRatingPoint.ToString();
			
			// userInfo에 던전의 별 갯수가 이전꺼보다 높을 경우 갱신 해준다. 
			if (battleInfo.bestRatingPoint < battleInfo.resultRatingPoint) {
				battleInfo.bestRatingPoint = battleInfo.resultRatingPoint;
				Root.Instance.UserInfo.SetDungeonRating(GameHelper.GetNormalDungeonIndex(battleInfo.DataDungeon.GetID()), battleInfo.bestRatingPoint);
			}
		}
		return ratingPointString;
	}
	
	/// <summary>
	/// The price comes from the server property "prices/retryRandomCard". With 50 cash and a price
	/// of 100 the error box is shown and nothing else happens. With enough cash a YES/NO box asks
	/// first, and the retry goes through only after YES.
	/// </summary>
	private void OnClickRetry(GameObject go)
	{
		if(GameDataManager.Instance != null)
		{
			// 갯수가 부족할 경우 경고
			int cash = (int)NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices","retryRandomCard");
			if(Root.Instance.UserInfo.Cash < cash)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM","ERROR_GAME_NOTENOUGH_CASH","CONFIRM",null, string.Empty);
				return;
			}
			else 
			{
				// 유료 알림
				MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT"
					, string.Format(Localization.instance.Get("MSG_QUESTION_RETRY_SHUFFLE"),cash.ToString()) 
					, "NO"
					, "YES"
					, new MessageBox.buttonDelegate(OnMessageBoxCallback_RetryShuffle)
					, string.Empty);
			}
		}
		else
		{
			// Without GameDataManager no request is made and the shuffle step starts right away.
			state.SetActive("3.Shuffle") ;	
			trigger.SetActive("3.Shuffle");	
		}
	}
			
	/// <summary>
	/// The buttons are passed as "NO" then "YES", so index 1 is YES. The retry still goes through
	/// the clear request, and the shuffle only starts if the response reports a nonzero
	/// retryRandomCard.
	/// </summary>
	private void OnMessageBoxCallback_RetryShuffle(int buttonIndex, string data)
	{
		// Yes
		if(buttonIndex == 1)
		{
			// 한번 더 뽑으면 종료 패킷을 보낸다.
			OnSendPacketClearDungeon(true);
		}
	}
	
	// ResultOK
	private void OnClickConfirmSelect(GameObject go)
	{
		// Sends the non-retry clear request and parks the FSM in Idle, so an automatic state stops
		// waiting; what shows next is decided by the response.
		if(GameDataManager.Instance != null)
		{
			OnSendPacketClearDungeon(false);
			ChangeState(State.Idle, false);
		}
		else
		{
			// Result
			gameObject.SetActive(false);
		}
	}
	
	// ResultOK
	private void OnClickConfirmResult(GameObject go)
	{
		// Result
		gameObject.SetActive(false);
		
		// BattleResult
		UIWindowManager.Instance.OnShowUIWindow("BattleResult", true);
	}
	
	/// <summary>
	/// Advances both XSUIStates to the first selection step, tells the tutorial flow to go on, and
	/// hands control to AutomaticReward when automatic play is on.
	/// </summary>
	private void OnFinishedReady(GameObject go)
	{
		state.SetActive("1.Select1") ;	
		trigger.SetActive("1.Select1");	
		
		if(!Root.Instance.UserInfo.isCompleteTutorial)
		{
			Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0, "ReadyShellGame", MessengerMode.DONT_REQUIRE_LISTENER);
		}
		
		if (AutomaticDef.Service.isWorking) {
			ChangeState(UIRewardShellGame.State.AutomaticReward, false);
		}
	}
	
	/// <summary>
	/// Turns off the first-pick colliders so only the automatic click can choose. It then waits one
	/// second of real time, unaffected by time scale, and exits early if the state changes. The
	/// chest comes from the wave reward option plus one, e.g. option 0 clicks "ChestCollision1".
	/// </summary>
	IEnumerator OnState_AutomaticReward()
	{
		foreach (BoxCollider collision in collisionSelect1) {
			collision.enabled = false;
		}
		
		float realTimeStartUp = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - realTimeStartUp < 1f) {
			if (IsNotChangedState) {
				yield return null;
			} else {
				yield break;
			}
		}
		
		// Delivered as an "OnClick" message, so the chest goes through the same handler as a
		// player click.
		GameObject go = GetControlGameObject(string.Format("ChestCollision{0}", AutomaticDef.Option.instance.wave.reward + 1), trigger.GetActive());
		if (go != null) {
			// 컬렉션 클릭 노티파이
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		
		while (IsNotChangedState) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Maps "ChestCollision1" to 0, "ChestCollision2" to 1 and any other name to 2. The picked
	/// shell always gets reward index 0. The other two get indexes 1 and 2 in an order that starts
	/// randomly.
	/// </summary>
	private void OnSelectChest1(GameObject go)
	{
		int index = 0;
		if (go.name.Equals("ChestCollision1")) {
			index = 0;
		}
		else if (go.name.Equals("ChestCollision2")) {
			index = 1;
		} else {
			index = 2;
		}
		
		foreach (BoxCollider collision in collisionSelect1)
		{
			collision.enabled = false;
		}
		if(battleInfo != null)
		{
			
			uint id = battleInfo.GetBattleResultRewardIDByIndex(0);		// 텍스트 있음.
			int count = battleInfo.GetBattleResultRewardCountByIndex(0);
			shellItem[index].Setup(id,count);
			
			// Range(0, 2) returns 0 or 1, so the first other shell gets reward 1 or 2 and the
			// toggle gives the next one the other value. For example, a start of 2 gives 2 then 1.
			int count2 = UnityEngine.Random.Range(0, 2) + 1;
			foreach (UIShellItem shell in shellItem)
			{
				if (shellItem[index] == shell) {
					continue;
				}
				
				id = battleInfo.GetBattleResultRewardIDByIndex(count2);		// 텍스트 있음.
				count = battleInfo.GetBattleResultRewardCountByIndex(count2);
				
				shell.Setup(id, count);
				
				count2 = count2 == 1 ? 2 : 1;
			}
			
		}
		selectedShellItem = shellItem[index];
		firstSelectedIndex = index;
		
		ChangeState(State.Idle, false);
	}
	
	/// <summary>
	/// Same name mapping as the first pick; that shell's collider is already hidden here, so the
	/// pick is one of the two other shells. It gets reward index 1, and the loop gives reward index
	/// 2 to the single shell that is neither pick, stopping at the break.
	/// </summary>
	private void OnSelectChest2(GameObject go)
	{
		Debug.LogError("OnSelectChest2()");
		int index = 0;
		if (go.name.Equals("ChestCollision1")) {
			index = 0;
		}
		else if (go.name.Equals("ChestCollision2")) {
			index = 1;
		} else {
			index = 2;
		}
		
		foreach (BoxCollider collision in collisionSelect2)
		{
			collision.enabled = false;
		}
		
		if(battleInfo != null)
		{
			uint id = battleInfo.GetBattleResultRewardIDByIndex(1);		// 텍스트 있음.
			int count = battleInfo.GetBattleResultRewardCountByIndex(1);
			shellItem[index].id = id;
			shellItem[index].count = count;
			shellItem[index].Setup(id,count);
			
			foreach (UIShellItem shell in shellItem)
			{
				if (selectedShellItem == shell) {
					continue;
				}
				if (shellItem[index] == shell) {
					continue;
				}
				
				id = battleInfo.GetBattleResultRewardIDByIndex(2);		// 텍스트 있음.
				count = battleInfo.GetBattleResultRewardCountByIndex(2);
				
				shell.Setup(id, count);
				break;
			}
		}
	}
	
	/// <summary>
	/// After the first pick, the retry button is hidden for event dungeons and during automatic
	/// play. The confirm button is also hidden during automatic play, because AutomaticClear
	/// presses it itself.
	/// </summary>
	private void OnFinishedSelect1(GameObject go)
	{
		GameObject target = state.SetActive("2.Result1") ;	
		
		if (target != null) {
			GameObject btnObj = GetControlGameObject("btnRetry", target);
			if (btnObj != null) {
				BattleInfo info = GameDataManager.Instance.GetBattleInfo();
				if (info != null) {
					btnObj.SetActive(HotTimeDungeon.isEventDungeon(info.DataDungeon.GetID()) == false && AutomaticDef.Service.isWorking == false);
				}
			}
			
			btnObj = GetControlGameObject("btnConfirmSelect", target);
			if (btnObj != null) {
				btnObj.SetActive(AutomaticDef.Service.isWorking == false);
			}
		}
		
		trigger.SetActive("2.Result1");	
		
		if(!Root.Instance.UserInfo.isCompleteTutorial)
		{
			Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0, "SelectShellGame", MessengerMode.DONT_REQUIRE_LISTENER);
		}
		
		if (AutomaticDef.Service.isWorking) {
			ChangeState(UIRewardShellGame.State.AutomaticClear, false);
		}
	}
	
	/// <summary>
	/// Waits one real-time second, leaving early on a state change, then calls OnClickConfirmSelect
	/// directly; that handler ignores the object it is given, so the lookup only checks that the
	/// button exists.
	/// </summary>
	IEnumerator OnState_AutomaticClear()
	{
		float realTimeStartUp = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - realTimeStartUp < 1f) {
			if (IsNotChangedState) {
				yield return null;
			} else {
				yield break;
			}
		}
		
		GameObject go = GetControlGameObject("btnConfirmSelect", state.GetActive());
		if (go != null) {
			OnClickConfirmSelect(go);
		}
		
		while (IsNotChangedState) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Waits until another state is entered; used after a pick so the FSM stays quiet.
	/// </summary>
	IEnumerator OnState_Idle()
	{
		while (IsNotChangedState) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Greys out every shell except the first pick.
	/// </summary>
	private void OnDisableItem(GameObject go)
	{
		foreach (UIShellItem shell in shellItem)
		{
			if (shell == selectedShellItem) {
				continue;
			}
			
			shell.state.SetActive("Disable");
		}
			
	}
	
	/// <summary>
	/// Hides the first-picked shell's second-pick collider so the same shell cannot be chosen
	/// twice.
	/// </summary>
	private void OnFinishedShuffle(GameObject go)
	{
		state.SetActive("4.Select2") ;	
		trigger.SetActive("4.Select2");	
		collisionSelect2[firstSelectedIndex].gameObject.SetActive(false);
	}
	
	private void OnFinishedSelect2(GameObject go)
	{
		state.SetActive("5.Result2") ;	
		trigger.SetActive("5.Result2");	
		Debug.LogError("OnFinishedSelect2()");
	}
		
	/// <summary>
	/// The play record is filled first, then any completion checks are deduplicated and attached as
	/// a payload. Non-boss runs send ally key 0. The arguments are positional, so their order is
	/// what the clearDungeon service receives. isRetry is sent as 1 or 0.
	/// </summary>
	private void OnSendPacketClearDungeon(bool isRetry)
	{
		int b = isRetry == false ? 0 : 1;

		// GameDataManager에 playRecordInfo에 적으며 갱신.
		SettingPlayRecordInfo();

		// completionUpdateInfo에 체크 리스트를 담아서 보낸다.
		string completionUpdateInfo = CompletionHelper.checkCompletionByClearDungeon();
		if (completionUpdateInfo != string.Empty) {
			completionUpdateInfo = CompletionHelper.Distinct(completionUpdateInfo);
			
			NetworkManager.Instance.AddPayload("checkCompletions", completionUpdateInfo);
		}

		// 보스전이 아닌 경우엔 allykey가 0이 와야 한다.
		AllyInfo targetAllyInfo = GameDataManager.Instance.GetBattleInfo().AllyInfo;
		uint allyKey = (targetAllyInfo == null || targetAllyInfo.IsSummonAlly == false) ? 0 : targetAllyInfo.Key;
		int playTime = (int)BattleSystem.Instance.BattlePlayTime;
		
		int power = Root.Instance.UserInfo.GetCurrentDeckInfo().GetAttackPower();
		
		NetworkManager.Instance.Call(this.OnNetworkCallback_ClearDungeon
			, "DungeonService.clearDungeon"
			, new object[]{
			b
			, BattleInfo.GetCharactersKeyString(battleInfo.DataDungeon.GetCLEAR_EXP(), true)
			, battleInfo.GetTotalClearGold()
			, string.Empty	//acquiredMaterials
			, string.Empty	//acquiredEquipments
			, GetRatingPointString()
			, battleInfo.ContinueCount
			, playTime
			, power
			, GetGuerrillaShopID()
			, allyKey
			, TimeHelper.GetServerCurrentTime()
			, GameDataManager.Instance.GetSibalsakiString()
		});
	}
	
	/// <summary>
	/// Numeric fields arrive as long and are cast to int throughout. Rewards are cleared and
	/// rebuilt from this response only, then applied to inventory, deck experience, currencies,
	/// unlock flags and the result window.
	/// </summary>
	private void OnNetworkCallback_ClearDungeon(Hashtable result)
	{
		foreach (GameObject button in btnConfirms) {
			button.collider.enabled = false;
		}

		// allyPoint
		int newAllyPoint = (int)((long)result["allyPoint"]);
		if (newAllyPoint != 0) {
			Root.Instance.UserInfo.SetAllyPoint(newAllyPoint);
			Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		}
		
		// 리젠트 얻은 캐릭터 NEW 표시 초기화
		Root.Instance.UserInfo.ClearCharNewFlag();
		
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		if (battleInfo.AllyInfo != null && battleInfo.AllyInfo.isExosAlly && battleInfo.AllyInfo.IsSummonAlly) {
			GameDataManager.Instance.UpdateExosAllyPlayTime(battleInfo.AllyInfo.GetMainCharInfo().ID);
		}
		
		battleInfo.ClearServerRewards();
		
		// rewardCharacterInfos
		ArrayList rewardCharacterInfos = (ArrayList)result["rewardCharacterInfos"];
		if (rewardCharacterInfos != null && rewardCharacterInfos.Count > 0)
		{
			foreach (string rewardCharacterInfo in rewardCharacterInfos)
			{
				// A level of 6 sets Exp to the table value at index 5. AddNewCharInfo takes the
				// key from the first field and the ID from the second.
				string[] buff = rewardCharacterInfo.Split(',');					// 16,100011,6,20 - key,id,level,exp
				uint characterID = uint.Parse(buff[1]);							// ID
				CharInfo charInfo = Root.Instance.UserInfo.AddNewCharInfo(uint.Parse(buff[0]), characterID);	// ID, Key
				int level = int.Parse(buff[2]);
				charInfo.Exp = charInfo.CharacterData.GetEXP_TABLE().GetLEVEL(level - 1);	// EXP 1큼 차이남 -- Test 서버
				
				battleInfo.AddServerReward(characterID, 1);
			}
		}
		
		// rewardItemInfos
		ArrayList rewardItemInfos = (ArrayList)result["rewardItemInfos"];
		if (rewardItemInfos != null && rewardItemInfos.Count > 0)
		{
			foreach (string rewardItemInfo in rewardItemInfos)
			{
				string[] buff = rewardItemInfo.Split(',');						// 11,100210011,2 - key,id,count
				uint rewardItemkey = uint.Parse(buff[0]);
				// The key is unsigned, so only a zero key is skipped.
				if (rewardItemkey <= 0)															// ItemID가 -1인것은 골드다(예전에 만들어진 데이터)
					continue;
				uint rewardItemID = uint.Parse(buff[1]);
				EBattleRewardType type = GameHelper.GetBattleRewardTypeByID(rewardItemID);	
				int count = int.Parse(buff[2]);
				// Only equipment and materials go into the inventory; every kept entry, any type,
				// is still recorded as a server reward for display.
				if (type == EBattleRewardType.Equipment)
				{
					Root.Instance.UserInfo.AddNewEquipItem(rewardItemkey, rewardItemID, count);
				}
				else if (type == EBattleRewardType.Material) {
					Root.Instance.UserInfo.AddNewMaterialItem(rewardItemkey, rewardItemID, count);
				}
				
				// 획득할 아이템들 BattleInfo에 저장
				battleInfo.AddServerReward(rewardItemID, count);
			}
		}
		
		// result
		UIBattleResult result_ =  UIWindowManager.Instance.GetUIWindowComponent<UIBattleResult>("BattleResult");

		// expUpCharacterKeysString
		string[] expUpCharacterKeys = ((string)result["expUpCharacterKeysString"]).Split(',');	// Keys
		
		// 덱 경험치 정보 업데이트
		DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
		// Five deck slots; a slot gets dropCharacterExp only if its key string is among the
		// returned keys. For example, keys "12,15" and a character with key 15 gets the
		// experience, while key 7 is shown with 0.
		for (int index = 0 ; index < 5 ; index++)
		{
			CharInfo charInfo = deckInfo.GetCharInfo(index);
			if (charInfo != null)
			{
				// KeyString에 캐릭터의 Key가 있다면 
				string isExpUpKey = Array.Find(expUpCharacterKeys, delegate (string element) {
			    	return element.Equals(charInfo.Key.ToString());
				});

				if (isExpUpKey != null) {
					result_.SetResultDeckItem(index, charInfo, battleInfo.dropCharacterExp);
					charInfo.Exp += battleInfo.dropCharacterExp;
				} else {
					result_.SetResultDeckItem(index, charInfo, 0);
				}
			}
		}
		
		// maxLevelRewardCharacterIDs
		string maxLevelRewardCharacterIDs = (string)result["maxLevelRewardCharacterIDs"];
		// One master flag and one completion popup for each returned character ID.
		if (maxLevelRewardCharacterIDs != string.Empty)
		{
			string[] maxLevelIDs = maxLevelRewardCharacterIDs.Split(',');
			for (int index = 0 ; index < maxLevelIDs.Length ; index++)
			{
				Root.Instance.UserInfo.SetCharacterMaster(uint.Parse(maxLevelIDs[index]));
				
				CompletionHelper.AddCompletionPopup(Localization.instance.Get("UI_LABEL_CHARACTER_MASTER_SYSTEM_REWARD_TITLE")
					, EGoodsType.Cash
					, "10"
					, "1"
					, Localization.instance.Get("UI_LABEL_CHARACTER_MASTER_SYSTEM_REWARD_DESC"));
			}
		}
		
		// LastDungeonID only moves forward; a smaller nextDungeonID leaves it unchanged.
		if (Root.Instance.UserInfo.LastDungeonID < (int)((long)result["nextDungeonID"])) {
			Root.Instance.UserInfo.LastDungeonID = (int)((long)result["nextDungeonID"]);
		}
		
		// userInfo !!!
		Root.Instance.UserInfo.Gold = (int)((long)result["gold"]);
		Root.Instance.UserInfo.SetCash((int)((long)result["cash"]));
		Root.Instance.UserInfo.Stamina = (int)((long)result["stamina"]);
		
		if (SettingPrefs.Instance.LocalPushAlarm)
			LocalPush.GetInstance().RechargedStaminaPushOn();
		
		// dungeonRetry
		if(result["dungeonRetry"] != null)
			Root.Instance.UserInfo.DungeonRetry = (Hashtable)result["dungeonRetry"];

		// Old experience and level are saved before the overwrite, so UserExp becomes the gain
		// (1200 to 1450 gives 250) and the level-up flag compares Level read after the update with
		// the saved one.
		int lastuserExp = Root.Instance.UserInfo.Exp;
		
		int lastUserLevel = Root.Instance.UserInfo.Level;
		Root.Instance.UserInfo.Exp = (int)((long)result["userExp"]);	// == UserExp : result["userExp"] (long type!!)
	
		battleInfo.UserExp = Root.Instance.UserInfo.Exp - lastuserExp;
		
		// characterExp
		battleInfo.CharacterExp = (int)((long)result["rewardCharacterExp"]);
		
		// Result (Stat, Level Up)
		result_.SetUserInfo(lastuserExp, Root.Instance.UserInfo.Exp, (Root.Instance.UserInfo.Level > lastUserLevel));
		
		// Zero closes this window and shows the result with a gold count-up; nonzero starts the
		// shuffle step for the second pick.
		if ((int)((long)result["retryRandomCard"]) == 0) {
			gameObject.SetActive(false);
			result_.gameObject.SetActive(true);
			result_.labelGold.Setup(0, battleInfo.GetTotalClearGold(), 1.5f, "##");
		} else {
			state.SetActive("3.Shuffle") ;	
			trigger.SetActive("3.Shuffle");	
		}
		
//retryCount
		battleInfo.retryCount = (int)((long)result["retryRandomCard"]);	// Rand Count
		
		// guerrilla - gorrilla여야 하지만 server type이 guerrilla으로 넘어와서 그에 따른다. 
		if((Hashtable)result["specialShop"] != null)
		{
			Root.Instance.UserInfo.SetSpecialShop(ESpecialShopType.Guerrilla, (Hashtable)result["specialShop"]);
			Messenger<string>.Broadcast("OnPushNotice", Localization.instance.Get("UI_LABEL_GUERRILLA_TITLE") + ";Carlos", MessengerMode.DONT_REQUIRE_LISTENER);
		}
		
		// Battle Post Process
		for (int i = 0;i < 32;i++) {
			int bit = Root.Instance.UserInfo.LastDungeonContentsOpenFlag & (1 << i);
			if (bit == 0 && Root.Instance.UserInfo.IsEnterContentByLastDungeon((EContentsByLastDungeon)i, false)) {
				Root.Instance.UserInfo.LastDungeonContentsOpenFlag |= (1 << (i & 31));

				string text_ = Localization.instance.Get("UI_LABEL_OPEN_NOTICE_" + ((EContentsByLastDungeon)i).ToString());
				
				if (i == (int)EContentsByLastDungeon.Arena) {
					text_ += ";Arena";
					
					GameDataManager.Instance.SetOpenContents(1, true);
				} else if (i == (int)EContentsByLastDungeon.MultiRaidNormal
						|| i == (int)EContentsByLastDungeon.MultiRaidHard
						|| i == (int)EContentsByLastDungeon.SingleRaidEasy
						|| i == (int)EContentsByLastDungeon.MultiRaidEasy
						|| i == (int)EContentsByLastDungeon.SingleRaidNormal
						|| i == (int)EContentsByLastDungeon.SingleRaidHard
						|| i == (int)EContentsByLastDungeon.MultiRaidSpiderQueenEasy
						|| i == (int)EContentsByLastDungeon.SingleRaidSpiderQueenEasy
						|| i == (int)EContentsByLastDungeon.MultiRaidSpiderQueenNormal || i == (int)EContentsByLastDungeon.SingleRaidSpiderQueenNoraml) {
					text_ += ";Raid";
					
					if (i == (int)EContentsByLastDungeon.MultiRaidEasy) {
						GameDataManager.Instance.SetOpenContents(2, true);
					}
				} else if (i == (int)EContentsByLastDungeon.Treasure) {
					text_ += ";TreasureIsland";
					
					GameDataManager.Instance.SetOpenContents(0, true);
				} else if (i == (int)EContentsByLastDungeon.Daily) {
					text_ += ";DailyDungeon";
					
					GameDataManager.Instance.SetOpenContents(5, true);
				}
				
				GameDataManager.Instance.Save();
				
				Messenger<string>.Broadcast("OnPushNotice", text_, MessengerMode.DONT_REQUIRE_LISTENER);
			} 
		}
		
		// Event type 0 counts a normal clear and 1 a daily clear, and 2 records the battle area as
		// cleared locally.
		if (battleInfo.DataDungeon.GetBATTLEAREA_ID().GetEVENT_TYPE() == 0) {
			FenvirioSDKManager.IncrementEvent(ECompletionType.ClearDungeon, 1);
		} else if (battleInfo.DataDungeon.GetBATTLEAREA_ID().GetEVENT_TYPE() == 1) {
			FenvirioSDKManager.IncrementEvent(ECompletionType.ClearDaysDungeon, 1);
		} else if (battleInfo.DataDungeon.GetBATTLEAREA_ID().GetEVENT_TYPE() == 2) {
			GameDataManager.Instance.AddClearedDungeonID(battleInfo.DataDungeon.GetBATTLEAREA_ID().GetID());
		}
		
		FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.UserEXP, Root.Instance.UserInfo.Exp);
		FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold);
		Messenger.Broadcast("OnShowNotice", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	IEnumerator OnState_READY()
	{
		if(Root.Instance != null)
			portrait.SetActive(((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
		
		
		
		// 순서를 섞는다.
		int[] rewardIndexs = new int[]{0, 1, 2};
		rewardIndexs.Shuffle();
		
		// Check GameDataManager instance
		if (GameDataManager.Instance != null) 
		{
			int index = 0;
			foreach (UIShellItem shell in shellItem)
			{
				if(battleInfo != null)
				{
					uint rewardID = battleInfo.GetBattleResultRewardIDByIndex(rewardIndexs[index]);		// 텍스트 있음.
					shell.Setup(rewardID, battleInfo.GetBattleResultRewardCountByIndex(rewardIndexs[index]));
				}
				index++;
			}
			
			labelRetryXes.text = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices","retryRandomCard").ToString();
		}
		
		if (Root.Instance != null) 
		{
			foreach (UILabel label in labelReward)
			{
				int index = UnityEngine.Random.Range(0,3);
				label.text = Localization.instance.Get("UI_LABEL_REWARD_" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString()+index);
				
				PlayCharacterSoundOnEnable playSound = label.GetComponent<PlayCharacterSoundOnEnable>();
				if (playSound != null) {
					playSound.soundFileName = "UI/" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString()+"_SelectCard" + (index + 1) + ".wav";
				}
			}
		}
		trigger.SetActive("0.Ready");	
		while (IsNotChangedState) 
		{
			yield return null;
		}
		yield return null;
	}
	
	IEnumerator OnState_CLEARED()
	{
		while (IsNotChangedState) 
		{
			yield return null;
		}
		yield return null;
	}
	
	/// <summary>
	/// Rebuilds the play record from scratch: gold, items and characters are reset. Then come
	/// result rewards 0 to retryCount, e.g. retryCount 1 reads indexes 0 and 1, then monster
	/// rewards, wave clear gold, continue count and killed monster IDs. Characters always count as
	/// one, whatever the reward count.
	/// </summary>
	private void SettingPlayRecordInfo()
	{
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo() ;
		PlayRecordInfo playRecordInfo = GameDataManager.Instance.GetPlayRecordInfo() ;
		
		playRecordInfo.GainGold = 0;
		playRecordInfo.ClearItemList();
		playRecordInfo.ClearCharacterList();

		for (int i = 0 ; i < battleInfo.retryCount + 1 ; i ++)
		{
			uint id = battleInfo.GetBattleResultRewardIDByIndex(i) ;	
			int count = battleInfo.GetBattleResultRewardCountByIndex(i) ;
			
			EBattleRewardType type = GameHelper.GetBattleRewardTypeByID(id);
			// 보상의 종류 : 장비, 재료, 캐릭터, 돈
			if(type == EBattleRewardType.Gold)
			{
				playRecordInfo.GainGold += (int)id ;
			}
			else if(type == EBattleRewardType.Character)
			{
				playRecordInfo.AddCharacter(id, 1);
			}
			else if(type == EBattleRewardType.Equipment)
			{
				playRecordInfo.AddItem(id, count);
			}
			else if(type == EBattleRewardType.Material)
			{
				playRecordInfo.AddItem(id, count);
			}
		}
		
		for (int i = 0 ; i < battleInfo.GetBattleMonsterRewardCount() ; i ++)
		{
			uint id = battleInfo.GetBattleMonsterRewardIDByIndex(i) ;	
			int count = battleInfo.GetBattleMonsterRewardCountByIndex(i) ;
			
			EBattleRewardType type = GameHelper.GetBattleRewardTypeByID(id);
			// 보상의 종류 : 장비, 재료, 캐릭터, 돈
			if(type == EBattleRewardType.Gold)
			{
				playRecordInfo.GainGold += (int)id ;
			}
			else if(type == EBattleRewardType.Character)
			{
				playRecordInfo.AddCharacter(id, 1);
			}
			else if(type == EBattleRewardType.Equipment)
			{
				playRecordInfo.AddItem(id, count);
			}
			else if(type == EBattleRewardType.Material)
			{
				playRecordInfo.AddItem(id, count);
			}
		}
		
		// 클리어 던전 보상 저장. (ID, 시간은 서버에서 갱신)
		playRecordInfo.clearDungeonID = battleInfo.ID;
		
		playRecordInfo.GainGold += battleInfo.WaveClearGold ;
		
		// ContinueCount 저장
		playRecordInfo.ContinueCount = battleInfo.ContinueCount;

		// 잡은 몬스터 리스트에 저장
		foreach (uint monsterID in BattleSystem.Instance.monsterIDList)
		{
			playRecordInfo.AddKilledMonsterID(monsterID);
		}
	}
}
