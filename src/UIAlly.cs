/*
 * Runs the ally screen as a small state machine, with one dictionary of AllyInfo per tab, keyed by
 * account key. The Receive and ReceiveRecommend states fetch lists from the server, and their
 * network callbacks fill the dictionaries and switch to Idle, which rebuilds the visible panel.
 * Row objects are renamed to their account key, and every button handler recovers that key from
 * the button's great-grandparent name before calling a service. Callbacks update the shared
 * UserInfo and the dictionaries, then rebuild. SendAllyPointToAll sends to allies one at a time,
 * waiting each round for the send callback to set per-key flags.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Each OnState_ coroutine loops on IsNotChangedState, so it keeps running until another state is
/// requested through ChangeState.
/// </summary>
public class UIAlly  : FSM<UIAlly.State>
{
	public enum State
	{
		Receive,
		ReceiveRecommend,
		Idle,
		SendAllyPointToAll,
	}

	Tab currentTab;
	/// <summary>
	/// Tab values double as indexes into listAllyInfo, penalList, tab and labelTab, and their names
	/// as uiState child names; RefreshSendAll compares the active child's name with "My", so scene
	/// object order and names must match this enum.
	/// </summary>
	public enum Tab
	{
		My,
		Recommend,
		Receive,
		RequestAlly,
	}

	public XSUIState uiState;

	/// <summary>
	/// One inventory panel per Tab, indexed by (int)Tab.
	/// </summary>
	public XSUIDraggablePanelInventory[] penalList;
	/// <summary>
	/// Size 4 matches the Tab count. My, Receive and RequestAlly are replaced by UserInfo lists in
	/// callbacks; Recommend is cleared and refilled; a find result replaces the current tab's
	/// contents.
	/// </summary>
	Dictionary<uint, AllyInfo>[] listAllyInfo = new Dictionary<uint, AllyInfo>[4];
	public UICheckbox[] tab;
	public GameObject[] goNotice;

	public UILabel[] labelTab;

	/// <summary>
	/// Set in OnNetworkCallback_GetRecommendedAllies; OnState_ReceiveRecommend refetches only when
	/// more than one second separates it from now.
	/// </summary>
	public DateTime recommendReceiveTime;


	/// <summary>
	/// Creating empty dictionaries here lets BuildAllyList read Count on every tab before any
	/// network data has arrived.
	/// </summary>
	void Awake()
	{
		base.Awake();
		for (int i = 0; i < listAllyInfo.Length; ++i)
		{
			listAllyInfo[i] = new Dictionary<uint, AllyInfo>();
		}
	}

	// Use this for initialization
	void Start ()
	{
		// currentTab defaults to Tab.My, the first enum value, so without force the currentTab !=
		// tab test in SetAllyTab would fail and nothing would be built.
		SetAllyTab(Tab.My, true);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnEnable()
	{
		for (int i = 0; i < goNotice.Length; ++i)
		{
			goNotice[i].SetActive(false);
		}

		// Random.Range with int bounds excludes the maximum, so num is 1, 2 or 3; for 2 the text
		// key is "UI_LABEL_ALLY_HELLO02" and the sound path uses the same name.
		int num = UnityEngine.Random.Range(1, 4);
		UILabel talkLb = GetLabel("Talk", gameObject);
		talkLb.text = Localization.instance.Get("UI_LABEL_ALLY_HELLO0" + num.ToString());
		StartCoroutine(GameHelper.PlayCharacterSound(gameObject, ECharacterSoundType.Custom, null, "UI/UI_LABEL_ALLY_HELLO0" + num.ToString() + ".wav"));

		StartFSM();
	}

	void OnDisable()
	{
		// Ending the FSM here stops the state coroutines while the screen is hidden; OnEnable
		// starts them again.
		EndFSM();
	}

	/// <summary>
	/// Requests the ally list only when AllyReceiveTime differs from now by more than a second; the
	/// callback then moves to Idle. Otherwise it goes straight to Idle with the cached lists.
	/// </summary>
	IEnumerator OnState_Receive()
	{
		TimeSpan diff = TimeHelper.GetDiffTimeFromCurrentTime(Root.Instance.UserInfo.AllyReceiveTime);
		if (diff.TotalSeconds > 1)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_GetAllies, "AllyService.getMyAllies");
		}
		else
		{
			ChangeState(State.Idle, false);
		}
		while (IsNotChangedState)
			yield return null;
	}

	IEnumerator OnState_ReceiveRecommend()
	{
		// The same one-second test as OnState_Receive, applied to recommendReceiveTime. The
		// request sends the build's language type in lower case.
		TimeSpan diff = TimeHelper.GetDiffTimeFromCurrentTime(recommendReceiveTime);
		if (diff.TotalSeconds > 1)
		{
			NetworkManager.Instance.Call(
				OnNetworkCallback_GetRecommendedAllies, 
				"AllyService.getRecommendedAllies",
				Root.Instance.buildSettings.languageType.ToString().ToLower()
				);
		}
		else
		{
			ChangeState(State.Idle, false);
		}
		while (IsNotChangedState)
			yield return null;
	}

	IEnumerator OnState_Idle()
	{
		// Rebuilds the current tab once on entry. The loop below only keeps the coroutine alive
		// until the next state change.
		BuildAllyList(currentTab);

		while (IsNotChangedState)
			yield return null;
	}

	/// <summary>
	/// Set by the cancel message box callback and polled by every wait loop in
	/// OnState_SendAllyPointToAll.
	/// </summary>
	bool isCancelSendAllyPointToAll;

	/// <summary>
	/// True when the batch last put a result into the Sending panel or showed the full-points box.
	/// The end of the batch hides the panel only in that case.
	/// </summary>
	bool lastBoxStateSendAllyPointToall = false;
	void OnMessageBoxCallback_CancelSendAllyPointToAll()
	{
		// Acts only while a batch is running. It hides the Sending control under the active
		// uiState child itself, because the batch loop then breaks out with this flag already
		// false.
		if (CurrentState == State.SendAllyPointToAll)
		{
			isCancelSendAllyPointToAll = true;
			lastBoxStateSendAllyPointToall = false;

			var cg = GetControlGameObject("Sending", uiState.GetActive());
			if (cg != null)
			{
				cg.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Per-ally "callback arrived" flags that the batch waits on; receivedResults records whether
	/// that send succeeded. Both are written by OnNetworkCallback_SendPresentToAlly only while the
	/// state is SendAllyPointToAll.
	/// </summary>
	Dictionary<uint, bool> receivedKeys = new Dictionary<uint, bool>();
	Dictionary<uint, bool> receivedResults = new Dictionary<uint, bool>();
	IEnumerator OnState_SendAllyPointToAll()
	{
		// Real time is used so the one-second pause between allies does not depend on
		// Time.timeScale.
		float realTimeStartUp = Time.realtimeSinceStartup;
		bool isExistLastMessageBox = false;
		isCancelSendAllyPointToAll = false;
		lastBoxStateSendAllyPointToall = false;

		// Clearing both maps stops flags left from an earlier batch from ending a wait early.
		receivedKeys.Clear();
		receivedResults.Clear();

		GameObject sending = GetControlGameObject("Sending", uiState.GetActive());
		UILabel labelMessage = null;
		if (sending != null)
		{
			labelMessage = GetControlComponent<UILabel>("labelMessage", sending);
		}
		else
		{
			Debug.LogError("[UIAlly] all sending ui not exist..");
			yield break;
		}

		// Iterates a copy of the My tab's entries in dictionary order; nothing here sorts them.
		List<KeyValuePair<uint, AllyInfo>> sorted = listAllyInfo[(int)Tab.My].ToList();
		for (int i = 0, imax = sorted.Count; i < imax; ++i)
		{
			AllyInfo info = sorted[i].Value;
			if (info != null)
			{
				// Both flags are created as false before the call, so the wait loop below can
				// index the key before the callback writes it.
				receivedKeys[info.Key] = false;
				receivedResults[info.Key] = false;
				TimeSpan diff = TimeHelper.GetServerCurrentTime().Subtract(info.AllyPointSendTimeWithMessage);
				// An ally is sendable only when the minutes since the last send exceed the
				// server's cooldown. With a cooldown of 1440 and a last send 1000 minutes ago, the
				// test gives -440 and the ally is skipped without a call.
				if (diff.TotalMinutes - NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithMessage") > 0)
				{
					// If the user's own ally points are already at the server maximum, the
					// full-points box is shown and the whole batch stops, not just this ally.
					if (Root.Instance.UserInfo.AllyPoint >= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "allyPoint"))
					{
						string point = string.Format(Localization.instance.Get("MSG_ALLYPOINT_COLOR"), Localization.instance.Get("MSG_ALLYPOINT"));
						string desc = string.Format(Localization.instance.Get("MSG_CONFIRM_MAIL_FAILED_TO_FULL"), point);
						MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), desc, Localization.instance.Get("CONFIRM"));

						lastBoxStateSendAllyPointToall = true;
						break;
					}

					sending.SetActive(true);
					if (labelMessage != null)
					{
						labelMessage.text = info.Nickname + " .....";
					}
					
					// The completion payload is added before Call so it goes out with this send
					// request.
					string completionData = CompletionHelper.checkCompletion(ECompletionType.SendPresent, ((int)EGoodsType.AllyPoint).ToString(), 1);
					if (completionData != string.Empty)
					{
						completionData = CompletionHelper.Distinct(completionData);
						NetworkManager.Instance.AddPayload("checkCompletions", completionData);
					}

					NetworkManager.Instance.Call(
						OnNetworkCallback_SendPresentToAlly,
						"MailService.sendPresentToAlly",
						info.Key, 1, (int)EGoodsType.AllyPoint, string.Empty, string.Empty
						);


					// Waits one frame at a time until the callback marks this key; a cancel breaks
					// out at once.
					while (!receivedKeys[info.Key])
					{
						if (isCancelSendAllyPointToAll)
							break;
						yield return null;
					}

					if (isCancelSendAllyPointToAll)
						break;

					// On success, shows the nickname and the success text in the Sending panel.
					// Failures are reported by the callback's own message box.
					if (receivedResults[info.Key])
					{
						string msg = string.Format("{0}\n{1}", info.Nickname, Localization.instance.Get("MSG_SEND_MAIL_SUCCEEDED"));
						sending.SetActive(true);

						if (labelMessage != null)
						{
							labelMessage.text = msg;
						}

						lastBoxStateSendAllyPointToall = true;
					}

					// Holds each result on screen for one real-time second before moving to the
					// next ally; a cancel cuts the pause short.
					realTimeStartUp = Time.realtimeSinceStartup;
					while (Time.realtimeSinceStartup - realTimeStartUp < 1.0f)
					{
						if (isCancelSendAllyPointToAll)
							break;
						yield return null;
					}
					if (isCancelSendAllyPointToAll)
						break;
				}
			}
		}

		if (lastBoxStateSendAllyPointToall)
		{
			sending.SetActive(false);
		}

		// Returning to Idle rebuilds the list, which also shows the new cooldowns.
		ChangeState(State.Idle, false);
		while (IsNotChangedState)
			yield return null;
	}

	/// <summary>
	/// Works only when the active uiState child is the My tab. It counts allies past the same
	/// cooldown test as the batch and grays out and locks the send-all button when that count is
	/// zero.
	/// </summary>
	void RefreshSendAll()
	{
		GameObject goActiveUI = uiState.GetActive();
		if (goActiveUI != null)
		{
			if (goActiveUI.name == Tab.My.ToString())
			{
				goActiveUI = GetControlGameObject("btnSendAllyPointToAll", goActiveUI);
				if (goActiveUI != null)
				{
					int availableCount = 0;
					List<KeyValuePair<uint, AllyInfo>> sorted = listAllyInfo[(int)Tab.My].ToList();
					for (int i = 0, imax = sorted.Count; i < imax; ++i)
					{
						AllyInfo info = sorted[i].Value;
						if (info != null)
						{
							TimeSpan diff = TimeHelper.GetServerCurrentTime().Subtract(info.AllyPointSendTimeWithMessage);
							if (diff.TotalMinutes - NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithMessage") > 0)
							{
								availableCount++;
							}
						}
					}

					UIManager.Lock(goActiveUI, availableCount < 1, UIManager.LockStyle.Gray);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing when the tab is unchanged unless force is set. Choosing Recommend also starts a
	/// fetch, and that fetch's Idle state rebuilds the list again. this.tab is the checkbox array,
	/// because the parameter hides the field.
	/// </summary>
	void SetAllyTab(Tab tab, bool force = false)
	{
		if (currentTab != tab || force)
		{
			currentTab = tab;

			this.tab[(int)currentTab].isChecked = true;
			uiState.SetActive(currentTab.ToString());
			BuildAllyList(currentTab);

			if (currentTab == Tab.Recommend)
			{
				ChangeState(State.ReceiveRecommend, false);
			}
		}
	}

	/// <summary>
	/// Refreshes the RequestAlly dictionary from UserInfo on every call. It then updates the four
	/// tab captions, with counts on every tab except Recommend, refreshes the send-all button and
	/// builds the chosen panel with RefreshAllyList as its row callback.
	/// </summary>
	void BuildAllyList(Tab tab)
	{
		for (int i = 0; i < goNotice.Length; ++i)
		{
			goNotice[i].SetActive(false);
		}

		// collect request
		listAllyInfo[(int)Tab.RequestAlly] = Root.Instance.UserInfo.GetRequestAllyList(EAllyStateType.Request);

		labelTab[(int)Tab.My].text = Localization.instance.Get("UI_LABEL_MY_ALLY") + "(" + listAllyInfo[(int)Tab.My].Count.ToString() + ")";
		labelTab[(int)Tab.Recommend].text = Localization.instance.Get("UI_LABEL_RECOMMEND_ALLY");
		labelTab[(int)Tab.Receive].text = Localization.instance.Get("UI_LABEL_RECEIVE_ALLY") + "(" + listAllyInfo[(int)Tab.Receive].Count.ToString() + ")";
		labelTab[(int)Tab.RequestAlly].text = Localization.instance.Get("UI_LABEL_REQUEST_ALLY") + "(" + listAllyInfo[(int)Tab.RequestAlly].Count.ToString() + ")";

		RefreshSendAll();

		penalList[(int)tab].BuildInventory(listAllyInfo[(int)tab].Count, RefreshAllyList, gameObject, null, (int)tab);
	}

	void RefreshAllyList(XSUIDraggablePanelInventory.Line line)
	{
		// Uses the tab index stored in the line's data when there is one, otherwise currentTab.
		int tab = line.data == null ? (int)currentTab : (int)line.data;
		List<KeyValuePair<uint, AllyInfo>> sorted = listAllyInfo[tab].ToList();
		for (int i = 0; i < line.go.Length; ++i)
		{
			int realIndex = (line.idx * line.go.Length) + i;

			if (realIndex < sorted.Count)
			{
				line.go[i].SetActive(true);
				// The slot name becomes the account key. Click handlers parse it from
				// go.transform.parent.parent.parent.name, so buttons must stay three levels below
				// the slot.
				line.go[i].name = sorted[realIndex].Key.ToString();
				UIAllyItem allyItem = line.go[i].GetComponent<UIAllyItem>();
				RefreshAllyItem(allyItem, sorted[realIndex].Value);
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	void RefreshAllyItem(UIAllyItem item, AllyInfo allyInfo)
	{
		string state = string.Empty;
		// The item layout follows currentTab, not the tab index the line came from.
		switch (currentTab)
		{
			case Tab.My:
				state = "MyAlly";
				{
					TimeSpan diff = TimeHelper.GetServerCurrentTime().Subtract(allyInfo.AllyPointSendTimeWithMessage);
					Color color = Color.white;
					// Still on cooldown, so the button is grayed and shows whole hours left. With
					// a cooldown of 1440 and 100 minutes elapsed, (int)1340 / 60 gives 22;
					// anything under 60 minutes left shows 0.
					if (0 > diff.TotalMinutes - NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithMessage"))
					{
						color = Color.grey;
						item.labelSendAllyPoint.text = string.Format(Localization.instance.Get("MSG_TIME_HOUR"),
							(int)(NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithMessage") - diff.TotalMinutes) / 60);
					}
					else
					{
						item.labelSendAllyPoint.text = Localization.instance.Get("UI_LABEL_SENDALLYPOINT");
					}

					UIManager.SetColor(item.spriteSendAllyPoint, color);
				}
				break;
			case Tab.Recommend:
				state = "Recommend";
				break;
			case Tab.Receive:
				state = "Receive";
				break;
			case Tab.RequestAlly:
				state = "RequestAlly";
				break;
		}


		item.uiState.SetActive(state);

		item.labelAllyName.text = allyInfo.Nickname;

		item.labelArenaTitle.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)allyInfo.arenaTitle).ToString());
		// "D2" pads the title number to two digits, so title 3 uses the sprite "Rank_03".
		item.spriteArenaTitle.spriteName = "Rank_" + allyInfo.arenaTitle.ToString("D2");


		// Incoming requests show the time since the request was created; every other tab shows the
		// time since last login.
		if (currentTab == Tab.Receive)
		{
			item.labelLastDate.text = TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(allyInfo.CreateTime) + " " + Localization.instance.Get("BEFORE") + " " + Localization.instance.Get("APPLY");
		}
		else
		{
			item.labelLastDate.text = TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(allyInfo.LoginTime) + " " + Localization.instance.Get("BEFORE") + " " + Localization.instance.Get("LOGIN");
		}

		// Deck slot 0 is treated as the leader. The frame is left untouched when that slot is
		// empty.
		CharInfo leaderChar = allyInfo.GetDeck().GetCharInfo(0);
		if (leaderChar != null)
		{
			item.characterFrame.Setup(leaderChar.ID, leaderChar.Level, leaderChar.LvEnchant, leaderChar.ultimate);
		}


		UISprite imgNation = GetControlComponent<UISprite>("imgNation", item.gameObject);
		if (imgNation != null)
		{
			// Looks up the emblem by the upper-cased country code, with "XX" passed as the
			// fallback.
			imgNation.spriteName = GuildDef.Helper.EmblemValue(imgNation.atlas, allyInfo.CountryCode.ToUpper(), "XX");
		}
	}

	void OnClickTabMyAlly(GameObject go)
	{
		SetAllyTab(Tab.My);
	}
	void OnClickTabRecommend(GameObject go)
	{
		SetAllyTab(Tab.Recommend);
	}
	void OnClickTabReceive(GameObject go)
	{
		SetAllyTab(Tab.Receive);
		// Opening incoming requests clears the user's new-ally flag.
		Root.Instance.UserInfo.ClearAllyNewFlag();
	}
	void OnClickTabRequestAlly(GameObject go)
	{
		SetAllyTab(Tab.RequestAlly);
	}
	/// <summary>
	/// The search text is rejected when empty, when it still equals the localized prompt text, or
	/// when it is the user's own nickname. A user already in UserInfo opens the AllyRequest popup
	/// directly; otherwise the server is asked to find them by nickname.
	/// </summary>
	void OnClickFind(GameObject go)
	{
		// check
		UILabel idLabel = GetLabel("ID");
		string id = idLabel.text.Trim();
		if (id == string.Empty)
			return;

		if (id == Localization.instance.Get("UI_LABEL_FINDALLYID_MESSAGE"))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(
				"ALERT",
				"MSG_ALLY_FIND_NICKNAME_ERROR",
				"CONFIRM"
				);
			return;
		}

		if (id == Root.Instance.UserInfo.Nickname)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(
				"ALERT",
				"ERROR_GAME_YOURSELF_NOT_TARGET",
				"CONFIRM"
				);
			return;
		}

		AllyInfo info = Root.Instance.UserInfo.GetAllyByNickName(id);
		if (info == null)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_FindAlly, "UserService.findUser", (int)EFindUserType.NickName, id);
		}
		else
		{
			UIAllyRequest popup = Root.Instance.CommonUIManager.GetControlGameObject("AllyRequest").GetComponent<UIAllyRequest>();
			popup.AllyInfo = info;
			popup.gameObject.SetActive(true);

			idLabel.text = string.Empty;
		}
	}

	void OnClickListItem(GameObject go)
	{
		Debug.Log("OnClickListItem");
	}

	void OnClickVisitAlly(GameObject go)
	{
		Debug.Log("OnClickVisitUser");
		// Broadcasts the visited account key to any listener of "OnVisitUser".
		uint key = uint.Parse(go.transform.parent.parent.parent.name);

		Messenger<uint>.Broadcast("OnVisitUser", key);
	}

	void OnClickDeleteAlly(GameObject go)
	{
		Debug.Log("OnClickDeleteAlly");
		uint key = uint.Parse(go.transform.parent.parent.parent.name);

		AllyInfo info = Root.Instance.UserInfo.GetAlly(key);
		if (info != null)
		{
			// The ally key travels as the box's data string and comes back to
			// OnMessageBoxCallback_DeleteAlly.
			MessageBoxHelper.ShowMessageBoxKey_TwoButton(
				"ALERT",
				string.Format(Localization.instance.Get("MSG_ALLY_REMOVE_QUESTION"), info.Nickname),
				"NO", "YES",
				OnMessageBoxCallback_DeleteAlly, info.Key.ToString());
		}
	}

	void OnMessageBoxCallback_DeleteAlly(int buttonIndex, string data)
	{
		// Index 1 is the second button, "YES".
		if (buttonIndex == 1)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_RemoveAlly, "AllyService.removeAlly", int.Parse(data), (int)EAlly_RemoveType.NORMAL);
		}
	}

	void OnClickSendMessage(GameObject go)
	{
		Debug.Log("OnClickSendMessage");
		uint key = uint.Parse(go.transform.parent.parent.parent.name);
		
		AllyInfo info = Root.Instance.UserInfo.GetAlly(key);
		if (info == null)
			return;

		UIMessage popup = Root.Instance.CommonUIManager.GetControlGameObject("Message").GetComponent<UIMessage>();
		if (popup == null)
			return;

		popup.popupType = UIMessage.PopupType.send;
		popup.allyInfo = info;
		popup.gameObject.SetActive(true);
	}

	void OnClickSendAllyPoint(GameObject go)
	{
		Debug.Log("OnClickSendAllyPoint");
		uint key = uint.Parse(go.transform.parent.parent.parent.name);

		AllyInfo info = Root.Instance.UserInfo.GetAlly(key);
		if (info == null)
			return;

		TimeSpan diff = TimeHelper.GetServerCurrentTime().Subtract(info.AllyPointSendTimeWithMessage);
		if (0 > diff.TotalMinutes - NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithMessage"))
		{
			return;
		}

		if (Root.Instance.UserInfo.AllyPoint >= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "allyPoint"))
		{
			string point = string.Format(Localization.instance.Get("MSG_ALLYPOINT_COLOR"), Localization.instance.Get("MSG_ALLYPOINT"));
			string desc = string.Format(Localization.instance.Get("MSG_CONFIRM_MAIL_FAILED_TO_FULL"), point);
			MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), desc, Localization.instance.Get("CONFIRM"));
			return;
		}

		string completionData = CompletionHelper.checkCompletion(ECompletionType.SendPresent, ((int)EGoodsType.AllyPoint).ToString(), 1);
		if (completionData != string.Empty)
		{
			completionData = CompletionHelper.Distinct(completionData);
			NetworkManager.Instance.AddPayload("checkCompletions", completionData);
		}

		NetworkManager.Instance.Call(OnNetworkCallback_SendPresentToAlly,
			"MailService.sendPresentToAlly", key, 1, (int)EGoodsType.AllyPoint, string.Empty, string.Empty);
	}

	void OnClickSendAllyPointToAll(GameObject go)
	{
		// Only starts from Idle, so a batch that is running or still fetching cannot be started
		// again.
		if (CurrentState == State.Idle)
		{
			ChangeState(State.SendAllyPointToAll, false);
		}
	}

	void OnClickAllyConfirm(GameObject go)
	{
		// ok
		Debug.Log("OnClickAllyConfirm");

		// check
		if (Root.Instance.UserInfo.GetMyAllyList().Count >= Root.Instance.UserInfo.MaxAllyCount)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(
				Localization.Localize("ALERT"),
				Localization.Localize("ERROR_GAME_ALLY_MAX_ALLY_COUNT"),
				Localization.Localize("CONFIRM"));
			return;
		}

		NetworkManager.Instance.Call(OnNetworkCallback_AcceptAlly, "AllyService.acceptAlly", uint.Parse(go.transform.parent.parent.parent.name));
	}
	void OnClickAllyCancel(GameObject go)
	{
		// ok
		Debug.Log("OnClickAllyCancel");
		uint key = uint.Parse(go.transform.parent.parent.parent.name);

		AllyInfo info = Root.Instance.UserInfo.GetAlly(key);
		if (info != null)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_RemoveAlly, "AllyService.removeAlly", key, (int)EAlly_RemoveType.REFUSE);
		}
	}

	/// <summary>
	/// Holds the entry being applied for, so OnNetworkCallback_ApplyAlly can add it to UserInfo.
	/// Being a single field, it tracks only the latest apply.
	/// </summary>
	AllyInfo applyAllyInfo = new AllyInfo();
	void OnClickApplyAlly(GameObject go)
	{
		if (Root.Instance.UserInfo.GetMyAllyList().Count >= Root.Instance.UserInfo.MaxAllyCount)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(
				"ALERT",
				"ERROR_GAME_ALLY_MAX_ALLY_COUNT",
				"CONFIRM");
			return;
		}

		// Outgoing requests are capped by the server's allyRequestCount maximum.
		if (listAllyInfo[(int)Tab.RequestAlly].Count >= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "allyRequestCount"))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(
				"ALERT",
				"ERROR_GAME_ALLY_MAX_APPLY_COUNT",
				"CONFIRM");
			return;
		}


		uint accountKey = uint.Parse(go.transform.parent.parent.parent.name);
		
		// Someone already known to UserInfo is dropped from the current tab's list instead of
		// being applied for again.
		if (Root.Instance.UserInfo.GetAllyByAccountKey(accountKey) != null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(
				"ALERT",
				"ERROR_GAME_ALLY_ALREADY",
				"CONFIRM");
			listAllyInfo[(int)currentTab].Remove(accountKey);			// remove list
			BuildAllyList(currentTab);
			return;
		}

		applyAllyInfo = listAllyInfo[(int)currentTab][accountKey];
		NetworkManager.Instance.Call(OnNetworkCallback_ApplyAlly, "AllyService.applyAlly", accountKey);
	}

	void OnClickRequestCancel(GameObject go)
	{
		// cancel
		uint key = uint.Parse(go.transform.parent.parent.parent.name);
		AllyInfo info = Root.Instance.UserInfo.GetAlly(key);
		if (info != null)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_RemoveAlly, "AllyService.removeAlly", info.Key, (int)EAlly_RemoveType.REFUSE);
		}
	}

	void OnNetworkCallback_GetAllies(Hashtable result)
	{
		// Rebuilds UserInfo's ally data from the "allies" array, then reloads the three tabs that
		// derive from it. Recommend is left alone.
		Root.Instance.UserInfo.ClearAllyInfo();
		Root.Instance.UserInfo.SettingAllies((ArrayList)result["allies"]);

		listAllyInfo[(int)Tab.My] = Root.Instance.UserInfo.GetMyAllyList();
		listAllyInfo[(int)Tab.Receive] = Root.Instance.UserInfo.GetRequestAllyList(EAllyStateType.WaittingForAccept);
		listAllyInfo[(int)Tab.RequestAlly] = Root.Instance.UserInfo.GetRequestAllyList(EAllyStateType.Request);

		if (currentTab == Tab.Receive)
		{
			Root.Instance.UserInfo.ClearAllyNewFlag();
		}


		ChangeState(State.Idle, false);
	}

	void OnNetworkCallback_GetRecommendedAllies(Hashtable result)
	{
		listAllyInfo[(int)Tab.Recommend].Clear();
		ArrayList allyList = (ArrayList)result["recommendAllies"];
		for (int i = 0; i < allyList.Count; ++i)
		{
			Hashtable recommend = (Hashtable)allyList[i];

			uint key = uint.Parse((string)recommend["allyUserKey"]);
			AllyInfo allyInfo = Root.Instance.UserInfo.GetAlly(key);
			if (allyInfo != null)
			{
				// Skips recommended users who already have any ally relationship, meaning any
				// state other than None.
				if (allyInfo.State != EAllyStateType.None)
					continue;
			}
			// Recommendations are stored only in this tab's dictionary, not in UserInfo.
			listAllyInfo[(int)Tab.Recommend].Add(key, new AllyInfo(recommend, AllyInfo.AllyType.MERCENARY));
		}

		recommendReceiveTime = TimeHelper.GetServerCurrentTime();
		ChangeState(State.Idle, false);
	}

	void OnNetworkCallback_FindAlly(Hashtable reuslt)
	{
		AllyInfo newAlly = new AllyInfo(reuslt, AllyInfo.AllyType.FIND);

		// A found user replaces everything the current tab held with a single entry.
		listAllyInfo[(int)currentTab].Clear();
		listAllyInfo[(int)currentTab].Add(newAlly.Key, newAlly);
		BuildAllyList(currentTab);

		GetLabel("ID").text = string.Empty;
	}

	void OnNetworkCallback_SendPresentToAlly(Hashtable result)
	{
		uint key = 0;
		if (result["allyKey"] != null)
		{
			if (uint.TryParse(result["allyKey"].ToString(), out key))
			{
				AllyInfo allyInfo = Root.Instance.UserInfo.GetAlly(key);
				if (allyInfo != null)
				{
					// A positive result means the send succeeded. It stamps the send time, which
					// restarts the cooldown, and marks the result for a running batch.
					if (int.Parse(result["result"].ToString()) > 0)
					{
						allyInfo.AllyPointSendTimeWithMessage = TimeHelper.GetServerCurrentTime();

						if (CurrentState == State.SendAllyPointToAll)
						{
							receivedResults[key] = true;
						}

						// Finds the visible slot whose name matches the key, then grays its send
						// button and shows the full cooldown in hours.
						List<XSUIDraggablePanelInventory.Line> lines = penalList[(int)currentTab].lineList;
						for (int i = 0; i < lines.Count; ++i)
						{
							XSUIDraggablePanelInventory.Line l = lines[i];
							for (int j = 0; j < l.go.Length; ++j)
							{
								uint lineKey = 0;
								if (uint.TryParse(l.go[j].name, out lineKey))
								{
									if (lineKey == key)
									{
										GameObject btnSendAllyPoint = GetControlGameObject("btnSendAllyPoint", l.go[j]);
										if (btnSendAllyPoint != null)
										{
											UILabel labelName = GetControlComponent<UILabel>("labelName", btnSendAllyPoint);
											if (labelName != null)
											{
												labelName.text = string.Format(Localization.instance.Get("MSG_TIME_HOUR"),
													NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithMessage") / 60);
											}

											UISprite image = GetControlComponent<UISprite>("Image", btnSendAllyPoint);
											if (image != null)
											{
												UIManager.SetColor(image, Color.grey);
											}
										}
									}
								}
							}
						}

						if (result["allyPoint"] != null)
						{
							// The point count arrives boxed as a long, so it is unboxed to long
							// before narrowing to int.
							Root.Instance.UserInfo.SetAllyPoint((int)(long)result["allyPoint"]);
							Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
						}

						FenvirioSDKManager.IncrementEvent(ECompletionType.SendPresent, 1);
					}
					else
					{
						string msg = string.Empty;
						// remainTime is in seconds and is shown in the largest whole unit. 5400
						// gives "1 hour"; 600 gives 0 hours and 10 minutes; 45 gives 45 seconds.
						int time = int.Parse(result["remainTime"].ToString());
						int hour = int.Parse(result["remainTime"].ToString()) / (60 * 60);
						if (hour > 0)
						{
							msg = string.Format(Localization.instance.Get("MSG_TIME_HOUR"), hour);
						}
						else
						{
							int min = time / 60;
							if (min > 0)
							{
								msg = string.Format(Localization.instance.Get("MSG_TIME_MINUTE"), min);
							}
							else
							{
								msg = string.Format(Localization.instance.Get("MSG_TIME_SECOND"), time % 60);
							}
						}

						msg = string.Format(Localization.instance.Get("MSG_SEND_MAIL_REMAIN_TIME"), msg);
						MessageBoxHelper.ShowMessageBox_OneButton(
							Localization.instance.Get("ALERT"),
							msg,
							Localization.instance.Get("CONFIRM")
							);
					}

					if (CurrentState == State.SendAllyPointToAll)
					{
						// Set on success and failure alike, so the batch's wait loop ends either
						// way.
						receivedKeys[key] = true;
					}
				}
			}
		}
	}

	void OnNetworkCallback_AcceptAlly(Hashtable result)
	{
		// permit
		AllyInfo ai = Root.Instance.UserInfo.GetAlly((uint)(long)result["allyUserKey"]);
		// The accepted user becomes Allied and is no longer new. Removing them from the current
		// tab and reloading My moves the row between tabs.
		ai.State = EAllyStateType.Allied;
		ai.isNew = false;
		listAllyInfo[(int)currentTab].Remove(ai.Key);
		BuildAllyList(currentTab);

		listAllyInfo[(int)Tab.My] = Root.Instance.UserInfo.GetMyAllyList();
		BuildAllyList(Tab.My);
		Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnNetworkCallback_RemoveAlly(Hashtable result)
	{
		// refuse, remove
		int size = (int)(long)result["removeAllyUserKey"];
		// The sign of removeAllyUserKey carries the outcome, and its absolute value is the key;
		// -42 means key 42. A positive value removes the ally from UserInfo.
		uint key = ((uint)Mathf.Abs(size));
		if (size > 0)
		{
			Root.Instance.UserInfo.RemoveAllyInfo(key);
		}
		listAllyInfo[(int)currentTab].Remove(key);
		BuildAllyList(currentTab);

		// A negative value means the pair is already allied, so the ally is marked Allied, the My
		// tab is rebuilt and the refusal is reported as not possible.
		if (size < 0)
		{
			AllyInfo ai = Root.Instance.UserInfo.GetAlly(key);
			ai.State = EAllyStateType.Allied;
			ai.isNew = false;
			listAllyInfo[(int)Tab.My] = Root.Instance.UserInfo.GetMyAllyList();
			BuildAllyList(Tab.My);
			MessageBoxHelper.ShowMessageBoxKey_OneButton(
				"ALERT",
				"ERROR_GAME_ALLY_AREADY_ALLIED_NO_REFUSE",
				"CONFIRM");
		}

		BuildAllyList(currentTab);
		Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnNetworkCallback_ApplyAlly(Hashtable result)
	{
		// apply
		uint allyKey = uint.Parse((string)result["allyKey"]);
		// A nonzero key means the application is pending and is stored as Request. Zero means the
		// pair became allies at once: the entry is stored as Allied, a message is shown and the My
		// tab is reloaded.
		if (allyKey != 0)
		{
			applyAllyInfo.State = EAllyStateType.Request;
		
			Root.Instance.UserInfo.AddAlly(applyAllyInfo);
		
			listAllyInfo[(int)currentTab].Remove(applyAllyInfo.Key);		// remove list
			BuildAllyList(currentTab);
		}
		else
		{ 
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ALLY_APPLIED", "CONFIRM");

			applyAllyInfo.State = EAllyStateType.Allied;
			Root.Instance.UserInfo.AddAlly(applyAllyInfo);

			listAllyInfo[(int)currentTab].Remove(applyAllyInfo.Key);		// remove list
			BuildAllyList(currentTab);
			listAllyInfo[(int)Tab.My] = Root.Instance.UserInfo.GetMyAllyList();
			BuildAllyList(Tab.My);
		}
	}
}
