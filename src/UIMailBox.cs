/*
 * Runs the mailbox screen: it loads the player's mail, splits it into four tabs by goods subtype,
 * and lets the player claim one mail or every claimable mail in a tab. On enable the FSM starts.
 * The Receive state either asks the server for mail or goes straight to Idle, and Idle redraws the
 * current tab. A claim picks a MailService call by subtype. Its callback writes the returned
 * goods, characters or items into Root.Instance.UserInfo, removes the keys held in selectedKeys,
 * rebuilds the list and broadcasts RefreshButtonMenuNotice. selectedKeys and currentMail are
 * filled before each call and read again in the callback, so they link the request to its reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


using UI_Message_Box = UIMessage;

public class UIMailBox : FSM<UIMailBox.State>
{
	/// <summary>
	/// Receive fetches mail or skips the fetch, then switches to Idle. Idle redraws the current tab
	/// and waits for the next state change.
	/// </summary>
	public enum State
	{
		Receive,
		Idle,
	}

	/// <summary>
	/// The underlying values 0 to 3 index iCount, bExist, goNotice and penalList, so those arrays
	/// must hold at least four entries in this order.
	/// </summary>
	public enum Tab
	{
		Message,
		Recovery,
		Gacha,
		Present,
	}

	/// <summary>
	/// SetActive is given the Tab member name, so its states must be named Message, Recovery, Gacha
	/// and Present.
	/// </summary>
	public XSUIState uiState;
	/// <summary>
	/// One scroll panel per tab, indexed by (int)currentTab; only the current tab's panel is
	/// rebuilt.
	/// </summary>
	public XSUIDraggablePanelInventory[] penalList;

	public GameObject btnGetAll;
	public UILabel	labelGetAll;
	public UILabel	labelMessage;
	public UILabel	labelRecovery;
	public UILabel	labelGacha;
	public UILabel	labelPresent;
	public GameObject goEmpty;
	/// <summary>
	/// Indexed by Tab value; BuildMailList only ever switches these off.
	/// </summary>
	public GameObject[] goNotice;	// 알림 동그라미

	public GameObject goTab;

	/// <summary>
	/// Set by OnClickGet. isFixedReward and ShowPackageReward read it after the server replies, so
	/// it must still name the mail being claimed when those run.
	/// </summary>
	MailInfo				currentMail;
	/// <summary>
	/// Matches the tab Start selects, so the first build shows the Present list.
	/// </summary>
	Tab						currentTab = Tab.Present;
	/// <summary>
	/// Keys that the next confirm callback removes from UserInfo. OnClickGet puts in a single key;
	/// MessageBoxCallback_GetAll puts in every qualifying key of the tab.
	/// </summary>
	List<uint> 				selectedKeys = new List<uint>();
	/// <summary>
	/// Mails of the current tab in date order. RefreshMailList maps scroll slots to indices of this
	/// list.
	/// </summary>
	List<KeyValuePair<uint, MailInfo>>	listMailInfo = new List<KeyValuePair<uint, MailInfo>>();


	public override void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		// Builds the Present tab from whatever mail UserInfo already holds; the FSM's Idle state
		// later redraws it after any fetch.
		SetMailState(Tab.Present);
	}

	void OnEnable()
	{
		UILabel label = GetLabel("Talk", gameObject);
		// Random.Range with int arguments excludes the upper bound, so i is 1, 2 or 3. The same i
		// picks both the greeting key and the sound file, so text and voice match.
		var i = UnityEngine.Random.Range(1, 4);
		label.text = Localization.instance.Get("UI_LABEL_MAILBOX_HELLO0"+ i);
        StartCoroutine(GameHelper.PlayCharacterSound(gameObject, ECharacterSoundType.Custom, null, "UI/UI_LABEL_MAILBOX_HELLO0" + i + ".wav", 0f));

		// Added on every enable and removed in OnDisable, so catalogue package confirmations are
		// only handled while the mailbox is active.
		Messenger<string, uint>.AddListener("OnConfirmCataloguePackageMail", OnConfirmCataloguePackageMail);
		StartFSM();
	}

	void OnDisable()
	{
		Messenger<string, uint>.RemoveListener("OnConfirmCataloguePackageMail", OnConfirmCataloguePackageMail);
		EndFSM();
	}

	void Update()
	{
	}


	#region FSM
	IEnumerator OnState_Receive()
	{
		// The server is asked for mail when the reported difference from MailReceiveTime exceeds
		// one second, or at any time while the tutorial is unfinished. Otherwise the cached mail
		// is reused.
		TimeSpan diff = TimeHelper.GetDiffTimeFromCurrentTime(Root.Instance.UserInfo.MailReceiveTime);
		if (diff.TotalSeconds > 1 || !Root.Instance.UserInfo.isCompleteTutorial)
		{
			// OnNetworkCallback_GetMails switches to Idle when the reply arrives; until then this
			// state keeps waiting below.
			NetworkManager.Instance.Call(OnNetworkCallback_GetMails, "MailService.getMails");

			// 끝나고.. Idle..
		}
		else
		{
			ChangeState(State.Idle, false);
		}

		// Keeps the state coroutine alive until either branch above has switched state.
		while (IsNotChangedState)
			yield return null;
	}

	IEnumerator OnState_Idle()
	{
		// Redraws the current tab so mail just stored by OnNetworkCallback_GetMails appears.
		SetMailState(currentTab);

		if (!Root.Instance.UserInfo.isCompleteTutorial)
		{
			// During the tutorial this signals the ReadyMail step after a 0.1 second delay.
			Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.1f, "ReadyMail", MessengerMode.DONT_REQUIRE_LISTENER);
		}

		while (IsNotChangedState)
			yield return null;
	}
	#endregion


	public void SetMailState(Tab tab)
  	{
		// Shows the UI state for the tab before building, so BuildMailList fills the panel that is
		// now visible.
		uiState.SetActive(tab.ToString());
		currentTab = tab;
		// The tab button must be a child of goTab named btnTab plus the member name, for example
		// btnTabGacha.
		GameObject go = GetControlGameObject("btnTab" + tab.ToString(), goTab);
		go.GetComponent<UICheckbox>().optionCanBeNone = true;
		go.GetComponent<UICheckbox>().isChecked = true;
		go.GetComponent<UICheckbox>().optionCanBeNone = false;

		BuildMailList();
	}

 	/// <summary>
 	/// Walks all mails sorted by date. Every mail counts toward its tab's total, but only mails of
 	/// currentTab are kept for display. Example: three Gold mails and one Stamina mail with Present
 	/// selected give the labels Present(3) and Recovery(1), and the list holds the three Gold
 	/// mails. Subtypes not named in the switch count toward no tab and never appear.
 	/// </summary>
 	void BuildMailList()
	{
		int[]  iCount = new int[4];
 		bool[] bExist = new bool[4];

		List<KeyValuePair<uint, MailInfo>> listInfo = Root.Instance.UserInfo.sortedMailListByDate;
		List<KeyValuePair<uint, MailInfo>> listRefresh = new List<KeyValuePair<uint, MailInfo>>();

		// 날짜로 소팅된 리스트

		foreach ( KeyValuePair<uint, MailInfo> kv in listInfo )
		{
			switch ((EGoodsType)kv.Value.subType)
			{
			// Subtype None is a plain message and belongs to the Message tab.
			case EGoodsType.None:
				if (currentTab == Tab.Message)
					listRefresh.Add (kv);
				++iCount [(int)Tab.Message];
				bExist [(int)Tab.Message] = kv.Value.confirm == EMailConfirmType.UnConfirm;
					break;

			// Currency-like goods belong to the Present tab.
			case EGoodsType.Cash:
			case EGoodsType.Gold:
			case EGoodsType.SkullRing:
			case EGoodsType.Trophy:
			case EGoodsType.AllyPoint:
			case EGoodsType.Gem:
			case EGoodsType.Silver:
					if (currentTab == Tab.Present)
						listRefresh.Add (kv);
					++iCount [(int)Tab.Present];
					bExist [(int)Tab.Present] = true;
					break;

			// Both stamina kinds belong to the Recovery tab.
			case EGoodsType.Stamina:
			case EGoodsType.PStamina:
					if (currentTab == Tab.Recovery)
						listRefresh.Add (kv);
					++iCount [(int)Tab.Recovery];
					bExist [(int)Tab.Recovery] = true;
					break;

			// Characters, items, every gacha kind and packages belong to the Gacha tab. These are
			// claimed one at a time through OnClickGet.
			case EGoodsType.Character:
			case EGoodsType.Equipment:
			case EGoodsType.Material:
			case EGoodsType.CharacterGacha:
			case EGoodsType.EquipmentGacha:
			case EGoodsType.MaterialGacha:
			case EGoodsType.ItemGacha:
			case EGoodsType.Package:
					if (currentTab == Tab.Gacha)
						listRefresh.Add (kv);
					++iCount [(int)Tab.Gacha];
					bExist [(int)Tab.Gacha] = true;
					break;
			}


		}

		// Each label is the localized tab name followed by its count in parentheses.
		labelMessage.text  = Localization.instance.Get("UI_LABEL_MESSAGE") + "(" + iCount[(int)Tab.Message].ToString() + ")";
		labelRecovery.text = Localization.instance.Get("UI_LABEL_RECOVERY") + "(" + iCount[(int)Tab.Recovery].ToString() + ")";
		labelGacha.text    = Localization.instance.Get("UI_LABEL_SUMMON") + "(" + iCount[(int)Tab.Gacha].ToString() + ")";
		labelPresent.text  = Localization.instance.Get("UI_LABEL_PRESENT") + "(" + iCount[(int)Tab.Present].ToString() + ")";

		for (Tab tab = Tab.Message; (int)tab <= (int)Tab.Present; tab++)
		{
			goNotice[(int)tab].SetActive(false);
		}

		// 날짜로 소팅된 리스트에서 Tab에 맞는 리스트 재구성
		listMailInfo = listRefresh;

		// The panel is told how many entries exist and calls RefreshMailList for each line that
		// becomes visible.
		penalList[(int)currentTab].BuildInventory(listMailInfo.Count, RefreshMailList, gameObject, null, null);

		goEmpty.SetActive(listMailInfo.Count <= 0);

		// 자신이 가지고 있는 메일리스트중에서 받지않은 우편이 있을때에만 모두받기 버튼을 갱신해준다.
		bool bNoConfirm = false;
		// Any confirm value below 10 counts as not yet claimed; OnClickGet and
		// MessageBoxCallback_GetAll use the same threshold.
		foreach ( KeyValuePair<uint, MailInfo> kv in listMailInfo )
		{
			if ((int)kv.Value.confirm < 10)
				bNoConfirm = true;
		}
		btnGetAll.SetActive(bNoConfirm);

		// Message shows a delete-all label and Recovery and Present show a get-all label. Gacha
		// always hides the button, even when it has unclaimed mail.
		if (currentTab == Tab.Message)
		{
			labelGetAll.text = Localization.instance.Get("UI_LABEL_MESSAGE_DELETEALL");
		}
		else if (currentTab == Tab.Recovery || currentTab == Tab.Present)
		{
			labelGetAll.text = Localization.instance.Get("UI_LABEL_MESSAGE_GETALL2");
		}
		else
		{
			btnGetAll.SetActive(false);
		}
	}

	// 스크롤해서 보이는 영역이 하나 변경되었을때 해당 라인의 아이템을 갱신하는 코드
	void RefreshMailList(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; ++i)
		{
			int idx = line.idx * line.go.Length + i;
 			if (idx < listMailInfo.Count)
			{
				// The slot is named after the mail key. OnClickGet and OnClickListItem parse the
				// key back from object names, so this naming must stay numeric.
				line.go[i].name = listMailInfo[idx].Value.key.ToString();
				line.go[i].SetActive(true);
				UIMailBoxItem item = line.go[i].GetComponent<UIMailBoxItem>();
				item.RefreshMailItem(currentTab, listMailInfo[idx].Value);
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clicking the tab that is already open does nothing, so the list is not rebuilt.
	/// </summary>
	void OnClickTabMessage(GameObject go)		{ if (currentTab == Tab.Message) return; SetMailState(Tab.Message); }
	void OnClickTabRecovery(GameObject go)	{ if (currentTab == Tab.Recovery) return; SetMailState(Tab.Recovery); }
	void OnClickTabGacha(GameObject go)		{ if (currentTab == Tab.Gacha) return; SetMailState(Tab.Gacha); }
	void OnClickTabPresent(GameObject go)		{ if (currentTab == Tab.Present) return; SetMailState(Tab.Present); }

	/// <summary>
	/// Claims one mail. The key comes from the name of the button's grandparent, which is the slot
	/// named in RefreshMailList, and uint.Parse throws if that name is not numeric. selectedKeys is
	/// reset to this key so the callback removes only this mail.
	/// </summary>
	void OnClickGet(GameObject go)
	{
		selectedKeys.Clear();
		string strMailKey = go.transform.parent.transform.parent.name;
		selectedKeys.Add(uint.Parse(strMailKey));

		currentMail = Root.Instance.UserInfo.GetMailInfo(uint.Parse(strMailKey));
		if(currentMail == null)
			return;

		// Only unclaimed mails send a request; the subtype selects which service and callback
		// handle the reply.
		if ((int)currentMail.confirm < 10)
		{
			switch ((EGoodsType)currentMail.subType)
			{
				case EGoodsType.Character:
				case EGoodsType.CharacterGacha:
					NetworkManager.Instance.Call(OnNetworkCallback_ConfirmCharacter, "MailService.confirmCharacterMail", strMailKey);
					break;

				case EGoodsType.Equipment:
				case EGoodsType.Material:
				case EGoodsType.EquipmentGacha:
				case EGoodsType.MaterialGacha:
				case EGoodsType.ItemGacha:
					NetworkManager.Instance.Call(OnNetworkCallback_ConfirmItem, "MailService.confirmItemMail", strMailKey);
					break;

				case EGoodsType.Package:
					// The package definition is looked up by the mail's value. When no definition
					// exists, nothing is sent.
					DataPackage dataPackage = DataPackage.GetByID((uint)currentMail.value);
					if (dataPackage != null)
					{
						bool isToShowCatalogueSelectUI = false;
						for (int i = 0; i < dataPackage.GetREWARD_TYPECount(); ++i)
						{
							// For reward type 3 the reward value is added to the current AllyPoint
							// and checked against MaxAllyPoint. Example: AllyPoint 950, reward 100
							// and max 1000 give 1050, which is over the cap, so a warning shows
							// and no request is sent.
							if (dataPackage.GetREWARD_TYPE(i) == 3u)
							{
							    int goodsValue;
								if (int.TryParse(dataPackage.GetREWARD_VALUE(i), out goodsValue)
									&& Root.Instance.UserInfo.AllyPoint + goodsValue > Root.Instance.UserInfo.MaxAllyPoint
									)
								{
								    string tempStr1 = string.Format(Localization.instance.Get("MSG_ALLYPOINT_COLOR"), Localization.instance.Get("MSG_ALLYPOINT"));
								    string tempStr2 = string.Format(Localization.instance.Get("MSG_CONFIRM_MAIL_FAILED_TO_FULL"), tempStr1);
									MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), tempStr2, Localization.instance.Get("CONFIRM"), null, string.Empty);
									return;
								}
							}
							else if (dataPackage.GetREWARD_TYPE(i) == 25u
									|| dataPackage.GetREWARD_TYPE(i) == 26u
									)
							{
								// Reward types 25 and 26 open the catalogue selection window with
								// the mail key and package id instead of confirming here.
								// OnConfirmCataloguePackageMail is the handler that sends the key
								// together with an id.
								var uiSelectCatalogue = UIWindowManager.Instance.OnShowUIWindow("SelectCatalogue", true).GetComponent<UISelectCatalogue>();
								uiSelectCatalogue.Set(strMailKey, (uint)currentMail.value);
								isToShowCatalogueSelectUI = true;
							}
						}
						if (!isToShowCatalogueSelectUI)
						{
							NetworkManager.Instance.Call(OnNetworkCallback_ConfirmPackage, "MailService.confirmPackageMail", strMailKey);
						}
					}
					break;

				default:
					// Plain messages, currencies and stamina go through the generic confirm, whose
					// reply reports any keys the server refused.
					NetworkManager.Instance.Call(OnNetworkCallback_ConfirmMail, "MailService.confirmMail", strMailKey);
					break;
			}
		}
	}


	/// <summary>
	/// Only button index 1 proceeds; OnClickGetAll passes NO and then YES as the two button labels.
	/// </summary>
	void MessageBoxCallback_GetAll(int buttonIndex, string data)
	{
		if (buttonIndex == 1)
		{
			string fields = string.Empty;

			selectedKeys.Clear();

			foreach ( KeyValuePair<uint, MailInfo> kv in listMailInfo )
			{
				if (kv.Value.subType > 9)
				{
					continue;	// 전체받기시 소환보상은 제외한다. 개별로 해야한다.
				}

				// Every remaining key of the tab goes into selectedKeys, including already-claimed
				// ones. The confirm callback removes all of them that the server did not refuse.
				selectedKeys.Add(kv.Key);
			}


			for (int i = 0; i < selectedKeys.Count; ++i)
			{
				MailInfo mailInfo = Root.Instance.UserInfo.GetMailInfo(selectedKeys[i]);
				// Only unclaimed mails are sent. Example: keys 5 and 8 unclaimed and key 9 claimed
				// give fields "5,8", yet key 9 is also removed locally afterwards.
				if ((int)mailInfo.confirm < 10)
				{
					if (mailInfo.subType > 9)
					{
						continue;	// 전체받기시 소환보상은 제외한다. 개별로 해야한다.
					}

					if (fields.Length > 0)
						fields += ",";
					fields += mailInfo.key.ToString();
				}
			}

			// When nothing is left to claim, no request is made.
			if (fields != string.Empty)
			{
				NetworkManager.Instance.Call(OnNetworkCallback_ConfirmMail, "MailService.confirmMail", fields);
			}
		}
	}

	void OnClickGetAll(GameObject go)
	{
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT",
												"UI_LABEL_MAILBOX_GETALL_DESC",
												"NO",
												"YES",
												MessageBoxCallback_GetAll,
												string.Empty);
	}


	void OnClickListItem(GameObject go)
	{
		// Opening a message marks it read locally, rebuilds the list and refreshes the menu notice
		// before the server call. The reply then opens the message popup.
		if (currentTab == Tab.Message)
		{
			uint key = uint.Parse(go.transform.name);

			MailInfo mailInfo = Root.Instance.UserInfo.GetMailInfo(key);
			mailInfo.confirm = EMailConfirmType.ConfirmMessage;

			BuildMailList();

			Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);

			NetworkManager.Instance.Call(OnNetworkCallback_ReadMail, "MailService.readMail", key);
		}
	}

	public void OnNetworkCallback_GetMails(Hashtable result)
	{
		// The server list replaces the stored mailbox. Switching to Idle ends the waiting loop in
		// OnState_Receive and redraws the tab.
		ArrayList lists = (ArrayList)result["mails"];

		Root.Instance.UserInfo.SettingMailBox(lists);

		ChangeState(State.Idle, false);
	}

	void OnNetworkCallback_ReadMail(Hashtable data)
	{
		// 쪽지팝업..

		UIMessage uiMessage = Root.Instance.CommonUIManager.GetControlGameObject("Message", null).GetComponent<UIMessage>();	// 쪽지
		// If the shared Message control has no UIMessage component, the popup is skipped.
		if ( uiMessage == null )		return;

		// The server returns the key as a string, so it is parsed before the lookup.
		uint key = uint.Parse((string)data["mailKey"]);
		MailInfo mailInfo = Root.Instance.UserInfo.GetMailInfo(key);

		if ( mailInfo != null )
		{
			AllyInfo allyInfo = Root.Instance.UserInfo.GetAlly(mailInfo.sendUserKey);

			uiMessage.allyInfo = allyInfo;
			uiMessage.popupType = UI_Message_Box.PopupType.recv;
			uiMessage.mailInfo = mailInfo;

			uiMessage.gameObject.SetActive(true);
		}
	}

	void OnNetworkCallback_ConfirmMail(Hashtable data)
	{
		// The result is true whenever any balance changed or the Message tab is open. The refusal
		// popup below only shows when it is false.
		bool isMaxGoods = UpdateByConfirmation((Hashtable)data["goods"]);

		// error인 애들을 알려주기위해
		string[] deleteMailKeys = null;

		// notConfirmMailKeys is a comma-separated key list. An empty string leaves deleteMailKeys
		// null, which DeleteByConfirmation treats as no refusals.
		if (data ["notConfirmMailKeys"].ToString ().Length > 0) {
			deleteMailKeys = data ["notConfirmMailKeys"].ToString ().Split (',');
		}

		// Refused mails stay in UserInfo, so GetMailInfo below can still find them while the
		// message is built.
		DeleteByConfirmation(selectedKeys, deleteMailKeys);

		if (!isMaxGoods && deleteMailKeys != null && deleteMailKeys.Length > 0)
		{
			string failedConfirmMessage = string.Empty;
			for (int i = 0; i < deleteMailKeys.Length; ++i)
			{
				MailInfo failedMail = Root.Instance.UserInfo.GetMailInfo(uint.Parse(deleteMailKeys[i]));
				// Refused plain messages add nothing to the text.
				if (failedMail.subType == (int)EGoodsType.None)
				{
					continue;
				}

				string goodsColortype = string.Empty;
				switch ((EGoodsType)failedMail.subType)
				{
				case EGoodsType.Cash:
					goodsColortype = string.Format(Localization.instance.Get("MSG_CASH_COLOR"), Localization.instance.Get("MSG_CASH"));
					break;
				case EGoodsType.Gold:
					goodsColortype = string.Format(Localization.instance.Get("MSG_GOLD_COLOR"), Localization.instance.Get("MSG_GOLD"));
					break;
				case EGoodsType.Stamina:
					goodsColortype = string.Format(Localization.instance.Get("MSG_STAMINA_COLOR"), Localization.instance.Get("MSG_STEMINA"));
					break;
				case EGoodsType.PStamina:
					goodsColortype = string.Format(Localization.instance.Get("MSG_PSTEMINA_COLOR"), Localization.instance.Get("MSG_PSTEMINA"));
					break;
				case EGoodsType.SkullRing:
					goodsColortype = string.Format(Localization.instance.Get("MSG_SKULLRING_COLOR"), Localization.instance.Get("MSG_SKULLRING"));
					break;
				case EGoodsType.Trophy:
					goodsColortype = string.Format(Localization.instance.Get("MSG_TROPHY_COLOR"), Localization.instance.Get("MSG_TROPHY"));
					break;
				case EGoodsType.Silver:
					goodsColortype = string.Format(Localization.instance.Get("MSG_SILVER_COLOR"), Localization.instance.Get("MSG_SILVER"));
					break;
				case EGoodsType.Gem:
					goodsColortype = string.Format(Localization.instance.Get("MSG_GEM_COLOR"), Localization.instance.Get("MSG_GEM"));
					break;
				case EGoodsType.AllyPoint:
					goodsColortype = string.Format(Localization.instance.Get("MSG_ALLYPOINT_COLOR"), Localization.instance.Get("MSG_ALLYPOINT"));
					break;
				default:
					Debug.LogError("It is not EGoodsType or none!!");
					break;
				}

				// Each goods name is added once. Example: two refused Gold mails and one refused
				// Gem mail produce the colored Gold and Gem names joined by a comma.
				if (!failedConfirmMessage.Contains(goodsColortype))
				{
					if (failedConfirmMessage.Length > 0)
						failedConfirmMessage += ", ";
					failedConfirmMessage += goodsColortype;
				}
			}

		    string finalOutput = string.Format(Localization.instance.Get("MSG_CONFIRM_MAIL_FAILED_TO_FULL"), failedConfirmMessage);
			MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), finalOutput, Localization.instance.Get("CONFIRM"), null, string.Empty);
		}

		BuildMailList();

		Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnNetworkCallback_ConfirmCharacter(Hashtable data)
	{
		// The numbers arrive boxed as long, so they are unboxed to long before narrowing to uint.
		uint key = (uint)(long)data["characterKey"];
		uint id  = (uint)(long)data["characterID"];

		List<CharInfo> sendCharInfoList = new List<CharInfo>();
		sendCharInfoList.Add(Root.Instance.UserInfo.AddNewCharInfo(key, id));

		// The fixed-reward flag comes from currentMail, which OnClickGet set for this request.
		Messenger<List<CharInfo>, bool>.Broadcast("OnSummonNewCharacter", sendCharInfoList, isFixedReward(currentMail), MessengerMode.DONT_REQUIRE_LISTENER);
		// Removal comes after AddNewCharInfo and the broadcast, so the list rebuild reflects the
		// claim.
		DeleteByConfirmation(selectedKeys, null);
		BuildMailList();

		Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnNetworkCallback_ConfirmItem(Hashtable data)
	{
		uint key = uint.Parse(data["itemKey"].ToString());
		uint id  = uint.Parse(data["itemID"].ToString());
		int count = int.Parse(data["count"].ToString());

		List<InvenItem> sendItemInfoList = new List<InvenItem>();
		if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Equipment)
		{
			EquipItem equipItem = Root.Instance.UserInfo.GetEquipItem(key, 0);
			// The server count is the new stack total, so the amount gained is that total minus
			// the current bundleCount. Example: holding 4 with a server count of 7 shows 3 gained.
			// The lookup must run before UpsertItem stores 7.
			int newItemCount = count - (equipItem == null ? 0 : equipItem.bundleCount);
			sendItemInfoList.Add(new EquipItem(key, id, newItemCount));
		}
		else if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Material)
		{
			MaterialItem materialItem = Root.Instance.UserInfo.GetMaterialItem(key);
			int newItemCount = count - (materialItem == null ? 0 : materialItem.bundleCount);
			sendItemInfoList.Add(new MaterialItem(key, id, newItemCount));
		}
		// This runs for any goods type, even when neither branch added an entry to the broadcast
		// list.
		Root.Instance.UserInfo.UpsertItem(key, id, count);

		Messenger<List<InvenItem>, bool>.Broadcast("OnSummonNewItem", sendItemInfoList, isFixedReward(currentMail), MessengerMode.DONT_REQUIRE_LISTENER);

		DeleteByConfirmation(selectedKeys, null);
		BuildMailList();

		Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Decides the flag passed with summon broadcasts. Subtypes 10, 11 and 12 are true. For a
	/// package mail it is true when any reward type of the package, cast to EGoodsType, is
	/// Character, Equipment or Material. Every caller passes currentMail.
	/// </summary>
	bool isFixedReward(MailInfo mail)
	{
		bool result = false;
		if (mail.subType == 10 || mail.subType == 11 || mail.subType == 12)//Character, Equipment, Material
		{
			result = true;
		}
		else if(currentMail.subType == 24)//소환 패키지
		{
			DataPackage tempData;
			if(DataPackage.GetDicDataPackage().TryGetValue((uint)mail.value, out tempData))
			{
				for(int i=0; i<tempData.GetREWARD_TYPECount(); ++i)
				{
					EGoodsType type = (EGoodsType)(int)tempData.GetREWARD_TYPE(i);
					if(type == EGoodsType.Character
						|| type == EGoodsType.Equipment
						|| type == EGoodsType.Material)
					{
						result = true;
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Plays the character presentation first and polls each frame until the SummonSequence window
	/// is inactive. It then does the same for items, so the two never overlap. Last comes the
	/// package reminder for the claimed package id.
	/// </summary>
	IEnumerator ShowPackageReward(List<CharInfo> charaInfolist, List<InvenItem> itemInfolist)
	{
		if (charaInfolist.Count > 0)
		{
			Messenger<List<CharInfo>, bool>.Broadcast("OnSummonNewCharacter", charaInfolist, isFixedReward(currentMail), MessengerMode.DONT_REQUIRE_LISTENER);
			var window = UIWindowManager.Instance.GetUIWindow("SummonSequence");
			while (window.gameObject.activeInHierarchy)
				yield return null;
		}

		if (itemInfolist.Count > 0)
		{
			Messenger<List<InvenItem>, bool>.Broadcast("OnSummonNewItem", itemInfolist, isFixedReward(currentMail));
			var window = UIWindowManager.Instance.GetUIWindow("SummonSequence");
			while (window.gameObject.activeInHierarchy)
				yield return null;
		}
        
        UIRemind.Invoke_Package((uint)currentMail.value);

		yield return null;
	}

	/// <summary>
	/// Applies a package reply: balance changes first, then new characters, equipment and
	/// materials. Each item's gained amount is computed as server total minus current bundleCount
	/// before UpsertItem stores the total. selectedKeys still holds the key from OnClickGet,
	/// including when the claim came through the catalogue window.
	/// </summary>
	void OnNetworkCallback_ConfirmPackage(Hashtable data)
	{
		UpdateByConfirmation((Hashtable)data["goods"]);

		List<CharInfo> sendCharInfoList = new List<CharInfo>();
		ArrayList charaList = (ArrayList)data["characters"];
		for (int i = 0; i < charaList.Count; ++i)
		{
			Hashtable charaitem = (Hashtable)charaList[i];
			var newChara = Root.Instance.UserInfo.AddNewCharInfo(uint.Parse(charaitem["characterKey"].ToString()), uint.Parse(charaitem["characterID"].ToString()));
			sendCharInfoList.Add(newChara);
		}

		List<InvenItem> sendItemInfoList = new List<InvenItem>();
		ArrayList equipList = (ArrayList)data["equipments"];
		for (int i = 0; i < equipList.Count; ++i)
		{
			Hashtable equipItem = (Hashtable)equipList[i];
			int count = int.Parse(equipItem["count"].ToString());
			EquipItem curItem = Root.Instance.UserInfo.GetEquipItem(uint.Parse(equipItem["equipmentKey"].ToString()), 0);
			int newEquipCount = count - (curItem == null ? 0 : curItem.bundleCount);
			sendItemInfoList.Add(new EquipItem(uint.Parse(equipItem["equipmentKey"].ToString()), uint.Parse(equipItem["equipmentID"].ToString()), newEquipCount));
			Root.Instance.UserInfo.UpsertItem(uint.Parse(equipItem["equipmentKey"].ToString()), uint.Parse(equipItem["equipmentID"].ToString()), int.Parse(equipItem["count"].ToString()));
		}
		ArrayList materialList = (ArrayList)data["materials"];
		for (int i = 0; i < materialList.Count; ++i)
		{
			Hashtable materialItem = (Hashtable)materialList[i];
			int count = int.Parse(materialItem["count"].ToString());
			MaterialItem curItem = Root.Instance.UserInfo.GetMaterialItem(uint.Parse(materialItem["materialKey"].ToString()));
			int newMaterialCount = count - (curItem == null ? 0 : curItem.bundleCount);
			sendItemInfoList.Add(new MaterialItem(uint.Parse(materialItem["materialKey"].ToString()), uint.Parse(materialItem["materialID"].ToString()), newMaterialCount));
			Root.Instance.UserInfo.UpsertItem(uint.Parse(materialItem["materialKey"].ToString()), uint.Parse(materialItem["materialID"].ToString()), int.Parse(materialItem["count"].ToString()));
		}

		if (sendCharInfoList.Count > 0 || sendItemInfoList.Count > 0)
		{
			// The coroutine reads currentMail later, so it must stay unchanged until the
			// presentation ends.
			StartCoroutine(ShowPackageReward(sendCharInfoList, sendItemInfoList));
		}

		DeleteByConfirmation(selectedKeys, null);
		BuildMailList();

		Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
		// Closes the catalogue window in case the claim came from it.
		UIWindowManager.Instance.OnShowUIWindow("SelectCatalogue", false);
	}

	/// <summary>
	/// For each currency and stamina the server total is compared with the local value. The gain is
	/// formatted before the setter runs, for example Gold 1000 to 1500 reports 500. Gains go one
	/// per line into a single popup. On the Message tab the text is replaced by the delete notice.
	/// Returns whether any text was shown.
	/// </summary>
	bool UpdateByConfirmation(Hashtable data)
	{
		string result = string.Empty;
		int cash = int.Parse(data["cash"].ToString());
		if (Root.Instance.UserInfo.Cash != cash)
		{
			string goodsColortype = string.Format(Localization.instance.Get("MSG_CASH_COLOR"), Localization.instance.Get("MSG_CASH"));
			result = string.Format(Localization.instance.Get("MSG_CONFIRM_CASHMAIL_SUCCEEDED"), cash - Root.Instance.UserInfo.Cash);
			Root.Instance.UserInfo.SetCash(cash);
		}

		int gold = int.Parse(data["gold"].ToString());
		if (Root.Instance.UserInfo.Gold != gold)
		{
			string goodsColortype = string.Format(Localization.instance.Get("MSG_GOLD_COLOR"), Localization.instance.Get("MSG_GOLD"));
			if (result != string.Empty)
				result += "\n";
			result += string.Format(Localization.instance.Get("MSG_CONFIRM_GOLDMAIL_SUCCEEDED"), gold - Root.Instance.UserInfo.Gold);
			Root.Instance.UserInfo.SetGold(gold);
		}

		int allyPoint = int.Parse(data["allyPoint"].ToString());
		if (Root.Instance.UserInfo.AllyPoint != allyPoint)
		{
			string goodsColortype = string.Format(Localization.instance.Get("MSG_ALLYPOINT_COLOR"), Localization.instance.Get("MSG_ALLYPOINT"));
			if (result != string.Empty)
				result += "\n";
			result += string.Format(Localization.instance.Get("MSG_CONFIRM_ALLYPOINTMAIL_SUCCEEDED"), allyPoint - Root.Instance.UserInfo.AllyPoint);
			Root.Instance.UserInfo.SetAllyPoint(allyPoint);
		}

		int stamina = int.Parse(data["stamina"].ToString());
		if (Root.Instance.UserInfo.Stamina != stamina)
		{
			string goodsColortype = string.Format(Localization.instance.Get("MSG_STAMINA_COLOR"), Localization.instance.Get("MSG_STEMINA"));
			if (result != string.Empty)
				result += "\n";
			result += string.Format(Localization.instance.Get("MSG_CONFIRM_STAMINAMAIL_SUCCEEDED"), stamina - Root.Instance.UserInfo.Stamina);
			// Stamina and PStamina are stored through the recharge-by-present methods instead of
			// plain setters.
			Root.Instance.UserInfo.RechargeStaminaByPresent(stamina);
		}

		int pstamina = int.Parse(data["pstamina"].ToString());
		if (Root.Instance.UserInfo.PStamina != pstamina)
		{
			string goodsColortype = string.Format(Localization.instance.Get("MSG_PSTEMINA_COLOR"), Localization.instance.Get("MSG_PSTEMINA"));
			if (result != string.Empty)
				result += "\n";
			result += string.Format(Localization.instance.Get("MSG_CONFIRM_PSTAMINAMAIL_SUCCEEDED"), pstamina - Root.Instance.UserInfo.PStamina);
			Root.Instance.UserInfo.RechargePStaminaByPresent(pstamina);
		}

		int gem = int.Parse(data["gem"].ToString());
		if (Root.Instance.UserInfo.Gem != gem)
		{
			string goodsColortype = string.Format(Localization.instance.Get("MSG_GEM_COLOR"), Localization.instance.Get("MSG_GEM"));
			if (result != string.Empty)
				result += "\n";
			result += string.Format(Localization.instance.Get("MSG_CONFIRM_GEM_SUCCEEDED"), gem - Root.Instance.UserInfo.Gem);
			Root.Instance.UserInfo.SetGem(gem);
		}

		int skullRing = int.Parse(data["skullRing"].ToString());
		if (Root.Instance.UserInfo.SkullRing != skullRing)
		{
			string goodsColortype = string.Format(Localization.instance.Get("MSG_SKULLRING_COLOR"), Localization.instance.Get("MSG_SKULLRING"));
			if (result != string.Empty)
				result += "\n";
			result += string.Format(Localization.instance.Get("MSG_CONFIRM_SKULLRING_SUCCEEDED"), skullRing - Root.Instance.UserInfo.SkullRing);
			Root.Instance.UserInfo.SetSkullRing(skullRing);
		}

		int trophy = int.Parse(data["trophy"].ToString());
		if (Root.Instance.UserInfo.Trophy != trophy)
		{
			string goodsColortype = string.Format(Localization.instance.Get("MSG_TROPHY_COLOR"), Localization.instance.Get("MSG_TROPHY"));
			if (result != string.Empty)
				result += "\n";
			result += string.Format(Localization.instance.Get("MSG_CONFIRM_TROPHY_SUCCEEDED"), trophy - Root.Instance.UserInfo.Trophy);
			Root.Instance.UserInfo.SetTrophy(trophy);
		}

		int silver = int.Parse(data["silver"].ToString());
		if (Root.Instance.UserInfo.Silver != silver)
		{
			string goodsColortype = string.Format(Localization.instance.Get("MSG_SILVER_COLOR"), Localization.instance.Get("MSG_SILVER"));
			if (result != string.Empty)
				result += "\n";
			result += string.Format(Localization.instance.Get("MSG_CONFIRM_SILVER_SUCCEEDED"), silver - Root.Instance.UserInfo.Silver);
			Root.Instance.UserInfo.SetSilver(silver);
		}

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

		if (currentTab == Tab.Message)
			result = Localization.instance.Get("UI_LABEL_MESSAGE_DELETE_TEXT");

		if (result != string.Empty)
		{
			MessageBoxHelper.ShowMessageBox_OneButton(
				Localization.instance.Get("ALERT"),
				result,
				Localization.instance.Get("CONFIRM"),
				null,
				string.Empty);
		}
		return result.Length > 0;
	}

	/// <summary>
	/// Removes each key unless it appears in notConfirmKeys; null removes all. Example: keys 5 and
	/// 8 with refused ["8"] remove only 5.
	/// </summary>
	void DeleteByConfirmation(List<uint> deleteKeys, string[] notConfirmKeys)
	{
		foreach ( uint key in deleteKeys)
		{
			bool isFailedMail = false;
			for (int i = 0; notConfirmKeys != null && i < notConfirmKeys.Length; ++i)
			{
				if (key == uint.Parse(notConfirmKeys[i]))
				{
					isFailedMail = true;
					break;
				}
			}

			if (!isFailedMail)
				Root.Instance.UserInfo.RemoveMailInfo(key);
		}
	}

	void OnConfirmCataloguePackageMail(string key, uint id)
	{
		// The reply goes to OnNetworkCallback_ConfirmPackage, which relies on selectedKeys and
		// currentMail set by the OnClickGet that opened the catalogue window.
		NetworkManager.Instance.Call(OnNetworkCallback_ConfirmPackage, "MailService.confirmPackageMail", key, id);
	}
}
