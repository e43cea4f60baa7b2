/*
 * Lets the player pick an optional ally and then enter the dungeon chosen through Set. A
 * three-state machine drives the screen: ReceiveAlly reloads the ally list from the server when it
 * is stale, and Idle fills the scrolling panel and the count label. EnterDungeon marks that an
 * entry request is in progress. Ticking a row's checkbox sets selectedAlly. The Enter button runs
 * local checks and may download a stage file first. It then requests the deck's character info,
 * calls enterDungeon and changes scene. Download and quick-start messages are subscribed in
 * OnEnable and unsubscribed in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class UISelectAlly : FSM<UISelectAlly.State>
{
	public enum State
	{
		ReceiveAlly,
		Idle,
		EnterDungeon
	}

	public UILabel labelAllyCount;

	public XSUIList listAlly;

	public XSUIDraggablePanelInventory panelList;

	/// <summary>
	/// Set or cleared by OnCheckSelectAlly and cleared by OnQuickStart. When null, the entry
	/// request sends 0 for both the ally key and the ally character key.
	/// </summary>
	private AllyInfo selectedAlly;

	protected bool initialized;

	public GameObject btnEnter;

	/// <summary>
	/// Comes from Set or, on enable, from the current battle info. During the tutorial it may be
	/// shifted by 50000 in OnClickEnter.
	/// </summary>
	private uint dungeonID;

	/// <summary>
	/// Each key is an ally's user key. A row's position in this list is the slot index that
	/// RefreshAllyList stores on the AllyInfo.
	/// </summary>
	private List<KeyValuePair<uint, AllyInfo>> listAllyInfo = new List<KeyValuePair<uint, AllyInfo>>();

	public void Set(uint id)
	{
		dungeonID = id;
		// Re-arms the Enter button, which OnNetworkCallback_EnterDungeon disables once entry
		// succeeds.
		btnEnter.collider.enabled = true;
	}

	public override void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
	}

	private void OnTopPosition()
	{
		GameObject controlGameObject = GetControlGameObject("Automatic", base.gameObject);
		// Returns quietly if the Automatic control or its State child is absent.
		if (!(controlGameObject != null))
		{
			return;
		}
		XSUIState controlComponent = GetControlComponent<XSUIState>("State", controlGameObject);
		if (!(controlComponent != null))
		{
			return;
		}
		if (AutomaticDef.Service.isAvailable)
		{
			GameObject gameObject = controlComponent.SetActive("Available");
			UICheckbox controlComponent2 = GetControlComponent<UICheckbox>("btnAutomaticChallenge", gameObject);
			if (controlComponent2 != null)
			{
				// optionCanBeNone is forced to true while the saved option is written, so an
				// unchecked value is accepted. The earlier value is put back afterwards.
				bool optionCanBeNone = controlComponent2.optionCanBeNone;
				controlComponent2.optionCanBeNone = true;
				controlComponent2.isChecked = AutomaticDef.Option.instance.wave.active;
				controlComponent2.optionCanBeNone = optionCanBeNone;
			}
		}
		else
		{
			controlComponent.SetActive("Lock");
		}
	}

	private void OnEnable()
	{
		StartFSM();
		Messenger<string>.AddListener("OnStartDownload", OnStartDownload);
		Messenger<string>.AddListener("OnCompletedDownload", OnCompletedDownload);
		Messenger<string>.AddListener("OnFailedDownload", OnFailedDownload);
		Messenger.AddListener("OnQuickStart", OnQuickStart);
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		// The battle's dungeon is used only when no id has been set. For example, dungeonID 0 and
		// battle ID 1001 lead to Set(1001).
		if (dungeonID <= 0 && battleInfo.ID > 0)
		{
			Set(battleInfo.ID);
		}
	}

	private void OnDisable()
	{
		Messenger<string>.RemoveListener("OnStartDownload", OnStartDownload);
		Messenger<string>.RemoveListener("OnCompletedDownload", OnCompletedDownload);
		Messenger<string>.RemoveListener("OnFailedDownload", OnFailedDownload);
		Messenger.RemoveListener("OnQuickStart", OnQuickStart);
		StopCoroutine(QuickStartSequence());
		EndFSM();
	}

	private IEnumerator OnState_ReceiveAlly()
	{
		// Reloads from the server only when more than one second has passed since AllyReceiveTime.
		// Otherwise it goes straight to Idle with the ally data already held. The panel stays
		// hidden until OnNetworkCallback_GetAllies moves to Idle.
		if (TimeHelper.GetDiffTimeFromCurrentTime(Root.Instance.UserInfo.AllyReceiveTime).TotalSeconds > 1.0)
		{
			panelList.gameObject.SetActive(false);
			NetworkManager.Instance.Call(OnNetworkCallback_GetAllies, "AllyService.getAlliesOnlyAlly");
		}
		else
		{
			ChangeState(State.Idle, false);
		}
		// Keeps the state coroutine alive until another state is chosen.
		while (IsNotChangedState)
		{
			yield return null;
		}
	}

	private IEnumerator OnState_Idle()
	{
		panelList.gameObject.SetActive(true);
		// During the tutorial the list comes from the tutorial manager. Without a manager the
		// screen hides itself, and the list is still built from its current contents.
		if (Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial)
		{
			if (Root.Instance.tutorialUIManager != null)
			{
				listAllyInfo = Root.Instance.tutorialUIManager.tutorialAllyList;
			}
			else
			{
				base.gameObject.SetActive(false);
			}
			BuildAllyList();
			Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.1f, "ReadyAlly", MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			listAllyInfo = Root.Instance.UserInfo.sortedAllyListByTitleAndWithPlay;
			// sortedAllyListByTitleAndWithPlay builds a new list on each read, so the built-in
			// helpers are inserted once into this copy.
			listAllyInfo.InsertRange(0, ExosAlly.ExosAllies);
			BuildAllyList();
		}
		// The count includes any inserted built-in helpers. For example, 3 allies plus 2 helpers
		// with a maximum of 20 shows "5/20".
		labelAllyCount.text = listAllyInfo.Count.ToString() + "/" + Root.Instance.UserInfo.MaxAllyCount;
		while (IsNotChangedState)
		{
			yield return null;
		}
	}

	private IEnumerator OnState_EnterDungeon()
	{
		EndFSM();
		yield return null;
	}

	private void BuildAllyList()
	{
		if (listAllyInfo != null)
		{
			// RefreshAllyList is called back to fill each line of slots.
			panelList.BuildInventory(listAllyInfo.Count, RefreshAllyList, base.gameObject);
		}
	}

	private void RefreshAllyList(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; i++)
		{
			int num = line.idx * line.go.Length + i;
			if (num < listAllyInfo.Count)
			{
				line.go[i].SetActive(true);
				// Lets a selected helper be matched later by position, since helpers are compared
				// by index.
				listAllyInfo[num].Value.index = num;
				// OnCheckSelectAlly reads this name back from the checkbox's grandparent. It is
				// the user key for real allies and "Exos_<index>" for helpers.
				line.go[i].name = ((!listAllyInfo[num].Value.isExosAlly) ? listAllyInfo[num].Key.ToString() : string.Format("Exos_{0}", num.ToString()));
				UISelectAllyItem component = line.go[i].GetComponent<UISelectAllyItem>();
				RefreshAllyItem(component, listAllyInfo[num].Value);
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	private void RefreshAllyItem(UISelectAllyItem item, AllyInfo allyInfo)
	{
		// The card shows the first character of the ally's deck.
		CharInfo charInfo = allyInfo.GetDeck().GetCharInfo(0);
		item.characterFrame.Setup(charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate);
		// The title number is padded to two digits, so 7 becomes "Rank_07".
		item.spriteArenaTitle.spriteName = "Rank_" + allyInfo.arenaTitle.ToString("D2");
		item.labelAllyName.text = allyInfo.Nickname;
		item.labelArenaTitle.text = ((!allyInfo.isExosAlly) ? Localization.instance.Get("ARENA_" + (EArenaTitle)allyInfo.arenaTitle) : Localization.instance.Get("UI_LABEL_EXPERIENCE_EXOSALLY_TITLE"));
		item.labelLastDate.text = TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(allyInfo.LoginTime) + " " + Localization.instance.Get("BEFORE") + " " + Localization.instance.Get("LOGIN");
		Color white = Color.white;
		TimeSpan timeSpan = TimeHelper.GetServerCurrentTime().Subtract(allyInfo.LastWithPlayTime);
		int num = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithPlay");
		// The row is on cooldown while the minutes since last playing with this ally are fewer
		// than the server's sendAllyPointWithPlay value. It is then greyed, shows the time left,
		// and its checkbox is unchecked and not clickable. For example, a 60-minute cooldown after
		// 45 minutes leaves 15 and shows "00:15".
		if (0.0 > timeSpan.TotalMinutes - (double)num)
		{
			white = Color.grey;
			TimeSpan timeSpan2 = TimeSpan.FromMinutes((double)num - timeSpan.TotalMinutes);
			// Hours come from truncated TotalHours, so they can pass 24. For example, 1500 minutes
			// show "25:00".
			item.labelSelectAlly.text = string.Format("{0:00}:{1:00}", (int)timeSpan2.TotalHours, timeSpan2.Minutes);
			UICheckbox component = item.btnSelectAlly.GetComponent<UICheckbox>();
			if (component != null)
			{
				component.isChecked = false;
				component.useClick = false;
			}
		}
		else
		{
			item.labelSelectAlly.text = Localization.instance.Get("UI_LABEL_SELECT");
			UICheckbox component2 = item.btnSelectAlly.GetComponent<UICheckbox>();
			if (component2 != null)
			{
				// Outside cooldown the box is checked only for the current selection, so the
				// selection survives rows being rebuilt while scrolling.
				component2.isChecked = selectedAlly != null && selectedAlly.Key == allyInfo.Key;
				component2.useClick = true;
			}
		}
		UIManager.SetColor(item.spriteSelectAlly, white);
	}

	private void OnClickBack(GameObject go)
	{
		base.gameObject.SetActive(false);
	}

	private void OnClickEnter(GameObject go)
	{
		// Ignores taps while an entry is already under way.
		if (CurrentState == State.EnterDungeon)
		{
			return;
		}
		DataDungeon byID = DataDungeon.GetByID(dungeonID);
		// The stamina check subtracts the dungeon's cost. Any negative result offers the shop
		// instead of entering.
		if (Root.Instance.UserInfo.Stamina - byID.GetCOST_STAMINA() < 0)
		{
			MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge);
			return;
		}
		if (!Root.Instance.UserInfo.isEnoughCharacterInventory())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CHARACTER_SLOT_IS_FULL", "CONFIRM");
			return;
		}
		if (!Root.Instance.UserInfo.isEnoughItemInventory())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM");
			return;
		}
		UIDungeonEvent uIWindowComponent = UIWindowManager.Instance.GetUIWindowComponent<UIDungeonEvent>("DungeonEvent");
		// Event limits are checked only while the DungeonEvent window is shown. An invalid event
		// or zero remaining entries stops here, and event type 2 gets its own message.
		if (uIWindowComponent != null && uIWindowComponent.gameObject.activeSelf)
		{
			GameDungeonInfo currentGameDungeonInfo = uIWindowComponent.CurrentGameDungeonInfo;
			if (currentGameDungeonInfo != null)
			{
				if (!currentGameDungeonInfo.isValid)
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_NOTEXIST_EVENT", "CONFIRM");
					return;
				}
				if (currentGameDungeonInfo.remainCount <= 0)
				{
					if (currentGameDungeonInfo.battleAreaData.GetEVENT_TYPE() == 2)
					{
						MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_DUNGEON_EVENT_Special_CLEAR_DESC", "CONFIRM");
					}
					else
					{
						MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_TODAY_ENTERCOUNT", "CONFIRM");
					}
					return;
				}
			}
		}
		// Types 4 and 6 need their stage file downloaded first. Entry then continues from
		// OnCompletedDownload instead of here. The download runs on this screen and its end is
		// heard here, so a quick start from the hidden screen opens it first.
		if (byID.GetTYPE() == 4 || byID.GetTYPE() == 6)
		{
			base.gameObject.SetActive(true);
			StartCoroutine(DownloadDungeonFile(byID.GetIMPORT_FILE_NAME()));
		}
		else
		{
			if (Root.Instance.UserInfo != null)
			{
				if (!Root.Instance.UserInfo.isCompleteTutorial)
				{
					// The id is shifted by 50000 before the request. It is adjusted in place, so
					// an id already shifted by an earlier tap is not shifted again.
					if (dungeonID <= 850000)
					{
						dungeonID += 50000u;
					}
				}
				else if (dungeonID > 850000)
				{
					// After the tutorial, an id above 850000 is shifted back. For example, 820001
					// becomes 870001 in the tutorial and returns to 820001 afterwards.
					dungeonID -= 50000u;
				}
			}
			// Continues in OnNetworkCallback_GetCharactersSimpleInfo. On error it returns to Idle.
			NetworkManager.Instance.Call(OnNetworkCallback_GetCharactersSimpleInfo, OnNetworkCallback_Error, "CharacterService.getCharactersSimpleInfo", Root.Instance.UserInfo.GetCurrentDeckInfo().GetDeckCharacterKeys());
		}
		// The state changes at once on both paths, so further taps return early above until an
		// error sets Idle again.
		ChangeState(State.EnterDungeon, false);
	}

	private void OnClickHome(GameObject go)
	{
		UIWindowManager.Instance.OnHideAllWindow();
		UIWindowManager.Instance.OnShowUIWindow("LobbyMain");
	}

	private void OnClickUnit(GameObject go)
	{
		UIWindowManager.Instance.OnShowUIWindow("Unit");
	}

	private void OnCheckSelectAlly(UICheckbox check)
	{
		// The row root's name is set in RefreshAllyList.
		string name = check.gameObject.transform.parent.transform.parent.name;
		if (name.StartsWith("Exos_"))
		{
			int result = 0;
			string[] array = name.Split(new string[1]
			{
				"_"
			}, StringSplitOptions.RemoveEmptyEntries);
			// "Exos_3" splits into "Exos" and "3" and yields index 3. The index is bounds-checked
			// and the entry must be a helper before it is used.
			if (array.Length > 1 && int.TryParse(array[1], out result) && result < listAllyInfo.Count && listAllyInfo[result].Value != null && listAllyInfo[result].Value.isExosAlly)
			{
				ExosAlly exosAlly = listAllyInfo[result].Value as ExosAlly;
				if (check.isChecked)
				{
					selectedAlly = exosAlly;
				}
				else if (selectedAlly != null && selectedAlly.index == exosAlly.index)
				{
					selectedAlly = null;
				}
			}
		}
		else
		{
			uint result2 = 0u;
			if (uint.TryParse(name, out result2))
			{
				// Real allies are looked up by key in the user's ally data, not in listAllyInfo.
				// An unknown key leaves the selection unchanged.
				AllyInfo ally = Root.Instance.UserInfo.GetAlly(result2);
				if (ally == null)
				{
					return;
				}
				if (check.isChecked)
				{
					selectedAlly = ally;
					TimeSpan timeSpan = TimeHelper.GetServerCurrentTime().Subtract(ally.LastWithPlayTime);
					if (0.0 > timeSpan.TotalMinutes - (double)NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithPlay"))
					{
						return;
					}
				}
				else if (selectedAlly != null && selectedAlly.Key == ally.Key)
				{
					selectedAlly = null;
				}
			}
		}
	}

	private void OnClickVisitUser(GameObject go)
	{
		Debug.Log("OnClickVisitUser : " + go.name);
		string name = go.transform.parent.transform.parent.name;
		// The row name is parsed as the ally's user key and broadcast.
		uint userKey = uint.Parse(name);
		Messenger<uint>.Broadcast("OnVisitUser", userKey);
	}

	private void OnCheckAutomaticChallenge(UICheckbox checkbox)
	{
		// Writes to the shared option that OnTopPosition reads back into this checkbox.
		AutomaticDef.Option.instance.wave.active = checkbox.isChecked;
	}

	private void OnClickAutomaticOption(GameObject go)
	{
		UIWindowManager.Instance.OnShowUIWindow("AutomaticOption");
	}

	private void OnClickAutomaticLock(GameObject go)
	{
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "UI_LABEL_AUTOMATIC_LOCK_DESC", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge, 2.ToString());
	}

	private IEnumerator DownloadDungeonFile(string fileName)
	{
		// With an empty name nothing is fetched.
		if (fileName.Length > 0)
		{
			string[] downloadList = new string[1]
			{
				NetworkManager.Instance.ServerProperty.PatchDungeonUrl + "/" + fileName + ".bytes"
			};
			yield return StartCoroutine(RenvanixDownloadManager.Instance.DownloadList(downloadList));
		}
		yield return null;
	}

	private void OnStartDownload(string path)
	{
		Debug.Log("OnStartDownload() + path : " + path);
	}

	private void OnCompletedDownload(string path)
	{
		// Resumes the entry that OnClickEnter paused for the download. Like that path, this call
		// returns to Idle on error.
		NetworkManager.Instance.Call(OnNetworkCallback_GetCharactersSimpleInfo, OnNetworkCallback_Error, "CharacterService.getCharactersSimpleInfo", Root.Instance.UserInfo.GetCurrentDeckInfo().GetDeckCharacterKeys());
	}

	private void OnFailedDownload(string path)
	{
		Debug.Log("OnFailedDownload() + path : " + path);
		// Reports with code 10000 and returns to Idle so Enter works again.
		ErrorHandler.handle(10000, "OnFailedDownload() + path : " + path);
		ChangeState(State.Idle, false);
	}

	private IEnumerator QuickStartSequence()
	{
		// Waits for the loading screen and then any open level-up dialog to close. It gives up if
		// a mission popup is showing. It taps Enter after half a second only if this window is on
		// top.
		while (Root.Instance.CommonUIManager.sceneLoading.gameObject.activeSelf)
		{
			yield return null;
		}
		GameObject levelup = GetControlGameObject("LevelUpDialog", Root.Instance.CommonUIManager.gameObject);
		if (levelup != null)
		{
			UILevelUpDialog component = levelup.GetComponent<UILevelUpDialog>();
			if (component != null)
			{
				GameObject activeState = component.state.GetActive();
				if (activeState != null)
				{
					while (activeState.activeSelf)
					{
						yield return null;
					}
				}
			}
		}
		if (UIMissionPopup.head != null && UIMissionPopup.head.activeSelf)
		{
			yield break;
		}
		if (!(UIWindowManager.Instance.topWindowName != "SelectAlly"))
		{
			yield return new WaitForSeconds(0.5f);
			OnClickEnter(GetControlGameObject("btnEnter", base.gameObject));
		}
	}

	public void OnQuickStart()
	{
		// Quick start always enters without an ally.
		selectedAlly = null;
		if (base.gameObject.activeSelf)
		{
			StartCoroutine(QuickStartSequence());
		}
		else
		{
			// While hidden, it enters immediately. OnClickEnter shows the screen first for types
			// that need a download.
			OnClickEnter(GetControlGameObject("btnEnter", base.gameObject));
		}
	}

	private void OnNetworkCallback_Error(Hashtable result)
	{
		ChangeState(State.Idle, false);
		Debug.LogError("OnNetworkCallback_Error");
	}

	private void OnNetworkCallback_GetCharactersSimpleInfo(Hashtable result)
	{
		Root.Instance.UserInfo.GetCurrentDeckInfo().SetCharactersSimpleInfo(result);
		DataDungeon byID = DataDungeon.GetByID(dungeonID);
		uint key = 0u;
		UIDungeonEvent uIWindowComponent = UIWindowManager.Instance.GetUIWindowComponent<UIDungeonEvent>("DungeonEvent");
		if (uIWindowComponent != null && uIWindowComponent.gameObject.activeSelf)
		{
			GameDungeonInfo currentGameDungeonInfo = uIWindowComponent.CurrentGameDungeonInfo;
			if (currentGameDungeonInfo != null)
			{
				key = currentGameDungeonInfo.eventKey;
			}
		}
		// The ally's user key, or 0 when no ally is selected.
		uint key2 = (uint)((selectedAlly == null) ? 0 : ((int)selectedAlly.Key));
		uint key3 = 0u;
		if (selectedAlly != null && selectedAlly.GetMainCharInfo() != null)
		{
			key3 = selectedAlly.GetMainCharInfo().Key;
		}
		// Completion codes from the buff are deduplicated and attached with AddPayload before the
		// entry request.
		string stageCodes = CompletionHelper.checkBuff();
		if (stageCodes != string.Empty)
		{
			stageCodes = CompletionHelper.Distinct(stageCodes);
			NetworkManager.Instance.AddPayload("checkCompletions", stageCodes);
		}
		string pubkeyHash = string.Empty;
		int num = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "serverEvent");
		// Applies only when the build user is not LocalPC and serverEvent is 2 or 3. It reads the
		// whole file at Application.dataPath, looping until Read returns 0, and sends its MD5 as
		// 32 lowercase hex characters. Otherwise the hash stays empty.
		if (!Root.Instance.buildSettings.buildUser.Contains("LocalPC") && (num == 3 || num == 2))
		{
			string dataPath = Application.dataPath;
			byte[] array;
			using (FileStream fileStream = new FileStream(dataPath, FileMode.Open, FileAccess.Read))
			{
				int num2 = (int)fileStream.Length;
				array = new byte[num2];
				int num3;
				int num4;
				for (num3 = 0; (num4 = fileStream.Read(array, num3, num2 - num3)) > 0; num3 += num4)
				{
				}
				MD5 mD = new MD5CryptoServiceProvider();
				byte[] array2 = mD.ComputeHash(array);
				StringBuilder stringBuilder = new StringBuilder();
				for (int num5 = 0; num5 < array2.Length; num5++)
				{
					stringBuilder.Append(array2[num5].ToString("x2"));
				}
				pubkeyHash = stringBuilder.ToString();
			}
		}
		// The server receives the dungeon id, event key, ally key, ally main character key and the
		// hash, in that order.
		NetworkManager.Instance.Call(OnNetworkCallback_EnterDungeon, "DungeonService.enterDungeon", dungeonID, key, key2, key3, pubkeyHash);
	}

	private void OnNetworkCallback_EnterDungeon(Hashtable result)
	{
		// Stops further entries until Set enables the button again.
		btnEnter.collider.enabled = false;
		GameDataManager.Instance.GetPlayRecordInfo().Reset();
		GameDataManager.Instance.SettingDropInfosByEnterDungeon(result);
		// Remaining stamina arrives as a long and is narrowed to int.
		Root.Instance.UserInfo.Stamina = (int)(long)result["restStamina"];
		if (SettingPrefs.Instance.LocalPushAlarm)
		{
			LocalPush.GetInstance().RechargedStaminaPushOn();
		}
		// Ally data is refreshed only after the tutorial. Helpers take the player's own nation
		// skill. Real allies get their character, the equip entries whose userKey matches, and
		// their nation skills from the response.
		if (selectedAlly != null && selectedAlly.GetMainCharInfo() != null && Root.Instance.UserInfo.isCompleteTutorial)
		{
			if (selectedAlly.isExosAlly)
			{
				selectedAlly.NationSkill = Root.Instance.UserInfo.nationSkill;
			}
			else
			{
				Hashtable hashtable = (Hashtable)result["allyCharacter"];
				GameHelper.SetCharInfoByHashtable(selectedAlly.GetMainCharInfo(), hashtable);
				ArrayList arrayList = (ArrayList)result["allyEquipItems"];
				for (int i = 0; i < arrayList.Count; i++)
				{
					Hashtable hashtable2 = (Hashtable)arrayList[i];
					if (uint.Parse((string)hashtable2["userKey"]) == selectedAlly.Key)
					{
						selectedAlly.GetMainCharInfo().SetEquipItem(hashtable2);
					}
				}
				selectedAlly.NationSkill = (Hashtable)result["allyNationSkills"];
			}
		}
		Debug.Log("OnNetworkCallback_EnterDungeon()");
		DataDungeon byID = DataDungeon.GetByID((uint)(long)result["dungeonID"]);
		// Types 4 and 6 go to the dungeon scene. Every other type goes to the wave battle scene
		// with the shown event's info.
		if (byID.GetTYPE() != 4 && byID.GetTYPE() != 6)
		{
			GameDungeonInfo gameDungeonInfo = null;
			UIDungeonEvent uIWindowComponent = UIWindowManager.Instance.GetUIWindowComponent<UIDungeonEvent>("DungeonEvent");
			if (uIWindowComponent != null && uIWindowComponent.gameObject.activeSelf)
			{
				gameDungeonInfo = uIWindowComponent.CurrentGameDungeonInfo;
			}
			GameDataManager.Instance.GetBattleInfo().Enter((uint)(long)result["dungeonID"], Root.Instance.UserInfo.GetCurrentDeckInfo(), selectedAlly, gameDungeonInfo);
			SceneManager.Instance.ChangeScene("10.PlayWaveBattle");
		}
		else
		{
			GameDataManager.Instance.GetDungeonInfo().Enter((uint)(long)result["dungeonID"], selectedAlly);
			SceneManager.Instance.ChangeScene("10.PlayDungeon");
		}
	}

	private void OnNetworkCallback_GetAllies(Hashtable result)
	{
		// Old ally data is cleared before refilling, and Idle then rebuilds the list from it.
		Root.Instance.UserInfo.ClearAllyInfo();
		Root.Instance.UserInfo.SettingAllies((ArrayList)result["allies"]);
		ChangeState(State.Idle, false);
	}
}
