/*
 * Runs the lobby scene as a chain of coroutine states and also listens for lobby messages and
 * server replies. The states step from TUTORIAL through SHOW_BANNER, NOTICE, REWARD_ALLY_POINT,
 * RECEIVE_BADGE_COUNT and ATTENDANCE_CHECK to LOBBY. Several states wait on IsNotChangedState
 * until a network or message-box callback calls ChangeState for them. Apart from the states,
 * OnCheckReset runs every ten seconds to redo daily completions, attendance and the server login
 * time. Messenger listeners added in OnEnable start summon sequences and user visits, and
 * OnDisable removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Lobby : FSM<Lobby.State>
{
	public enum State
	{
		TUTORIAL,
		SHOW_BANNER,
		NOTICE,
		REWARD_ALLY_POINT,
		RECEIVE_BADGE_COUNT,
		ATTENDANCE_CHECK,
		LOBBY,
		LOAD_OPENNING,
		LOBBY_VISIT_USER
	}

	/// <summary>
	/// Set true when the completions reply arrives and cleared when the attendance reply arrives,
	/// so attendance is requested on a later tick than the completions refresh.
	/// </summary>
	private bool IsReset;
	/// <summary>
	/// Realtime of the last server login time update, compared in OnCheckReset.
	/// </summary>
	private float startServerLoginTime;

	private void Awake()
	{
		// Calls the FSM base Awake explicitly because this private Awake hides it.
		base.Awake();
		startServerLoginTime = Time.realtimeSinceStartup;
		// Cancelling first keeps a repeat Awake from stacking a second ten-second schedule.
		CancelInvoke("OnCheckReset");
		InvokeRepeating("OnCheckReset", 0f, 10f);
	}

	private void Start()
	{
		// 극단적으로 빨리 종료시 몇몇 파괴되지 않는 파티클이 존재하므로 파티클을 연출 도중 선택시 파괴되도록 하기
		UIWindowManager.Instance.CullingParticle = true;
		GameDataManager.Instance.GetDungeonInfo().Exit();
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		if (battleInfo != null)
			battleInfo.QuickStart();
		Debug.Log("Lobby::Start()");

		StartFSM();

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger<int>.Broadcast("OnRefreshOption", -1, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	private void OnEnable()
	{
		Messenger<bool>.AddListener("SetDelayCollision", SetDelayCollision);
		Messenger<uint>.AddListener("OnVisitUser", OnVisitUser);
		Messenger<uint>.AddListener("ShowSelectBattleUI", ShowSelectBattleUI);
		Messenger<List<CharInfo>, bool>.AddListener("OnSummonNewCharacter", OnSummonNewCharacter);
		Messenger<List<InvenItem>, bool>.AddListener("OnSummonNewItem", SummonNewItem);

		if (GameDataManager.Instance.GetDungeonInfo() != null && GameDataManager.Instance.GetDungeonInfo().ID != 0)
		{
			DataBattleArea battleArea = DataDungeon.GetByID(GameDataManager.Instance.GetDungeonInfo().ID).GetBATTLEAREA_ID();
			EBattleAreaType battleAreaType = (EBattleAreaType)((int)battleArea.GetTYPE());
		}

		GameDataManager.Instance.Save();

		Messenger.Broadcast("OnLoadedSceneObject", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("ClearBGM", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger<string>.Broadcast("PlaySound", "Lobby", MessengerMode.DONT_REQUIRE_LISTENER);

		// 로비에 들어오면 시간관련 설정 초기화하기
		TimeHelper.ResetDefaultTimeScale();
	}

	private void OnDisable()
	{
		Messenger<bool>.RemoveListener("SetDelayCollision", SetDelayCollision);
		Messenger<uint>.RemoveListener("OnVisitUser", OnVisitUser);
		Messenger<List<CharInfo>, bool>.RemoveListener("OnSummonNewCharacter", OnSummonNewCharacter);
		Messenger<List<InvenItem>, bool>.RemoveListener("OnSummonNewItem", SummonNewItem);
		Messenger<uint>.RemoveListener("ShowSelectBattleUI", ShowSelectBattleUI);
	}

	/// <summary>
	/// Skips everything until the user info exists and the tutorial is complete. A day change first
	/// refreshes completions. Attendance runs only on a later tick, once IsReset is set.
	/// </summary>
	private void OnCheckReset()
	{
		if (Root.Instance == null) return;
		if (Root.Instance.UserInfo == null) return;
		if (!Root.Instance.UserInfo.isCompleteTutorial)
			return;

		if (Root.Instance.UserInfo.IsChangeDayByCompletion)
		{
			NetworkManager.Instance.CallNoRetry(OnNetworkCallback_GetMyCompetionsByJson, "CompletionService.getMyCompetionsByJson");
		}

		if (IsReset && Root.Instance.UserInfo.IsChangeDayByAttendance)
		{
			// Joins the non-empty completion strings with ";". For example, attendance "A", an
			// empty VIP result and cashback "C" give "A;C".
			string batchCompletions = CompletionHelper.checkCompletion(ECompletionType.Attendance, "1", 1);
			string batchVIP = CompletionHelper.checkCompletion(ECompletionType.VipLevelBenefit
				, Root.Instance.UserInfo.VipLevel.ToString(), 1);
			if (batchVIP != string.Empty)
			{
				if (batchCompletions != string.Empty)
					batchCompletions += ";";

				batchCompletions += batchVIP;
			}

			if (Root.Instance.UserInfo.VipLevel > 0)
			{
				string batchVIPCashBack = CompletionHelper.checkCompletion(ECompletionType.VipCashBack, "0", 1);
				if (batchVIPCashBack != string.Empty)
				{
					if (batchCompletions != string.Empty)
						batchCompletions += ";";

					batchCompletions += batchVIPCashBack;
				}
			}

			// The payload is added only when something is batched. The attendance call is made
			// either way.
			if (batchCompletions != string.Empty)
			{
				batchCompletions = CompletionHelper.Distinct(batchCompletions);
				NetworkManager.Instance.AddPayload("checkCompletions"
					, batchCompletions);
			}

			NetworkManager.Instance.CallNoRetry(OnNetworkCallback_Attendance, "UserService.attendance");
		}

		// 주기적으로 로그인 체크(하루 1번이지만, 날짜가 바뀌면 다시 완료를 해준다.)
		string batchLogin = CompletionHelper.checkCompletion(ECompletionType.Login, "0", 1);
		CompletionHelper.Send(batchLogin);

		// With the ten-second schedule, a start at 0 is not past 60 at the 60 s tick, so the
		// update lands at about 70 s and the timer restarts.
		if (Time.realtimeSinceStartup - startServerLoginTime > 60f)
		{
			Root.Instance.UserInfo.UpdateServerLoginTime();
			startServerLoginTime = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// 일일 미션 정보를 조회한다.
	/// </summary>
	/// <param name="data">Data.</param>
	private void OnNetworkCallback_GetMyCompetionsByJson(Hashtable data)
	{
		string completions = (string)data["completions"];
		string rebuy = (string)data["rebuy"];

		// An empty completions string leaves the stored completions unchanged, but IsReset is
		// still set.
		if (completions.Length > 0)
			Root.Instance.UserInfo.SetCompletionByJson(completions);

		IsReset = true;
	}

	/// <summary>
	/// 연속 출석을 데이터를 받아온다.
	/// </summary>
	/// <param name="result">Result.</param>
	private void OnNetworkCallback_Attendance(Hashtable result)
	{
		int isUpdate = (int)(long)result["isUpdate"];												// 출석 유무 체크
		int attendanceCount = (int)(long)result["attendanceCount"];									// 연속 출석 수

		Root.Instance.UserInfo.heroEventID = (int)(long)result["heroEventID"];						// 히어로 이벤트 ID
		Root.Instance.UserInfo.nextHeroEventID = (int)(long)result["nextHeroEventID"];				// 다음 히어러 이벤트 ID
		Root.Instance.UserInfo.heroEventCount = (int)(long)result["heroEventCount"];				// 히어로 이벤트 누적 사용수

		Root.Instance.UserInfo.IsAttendanceCheck = isUpdate == 1 ? true : false;
		Root.Instance.UserInfo.AttendanceCount = attendanceCount;
		Root.Instance.UserInfo.ReturnCount = (int)(long)result["returnCount"];			//복귀 유저 체크

		if (Root.Instance.UserInfo.IsAttendanceCheck)
		{
			Root.Instance.UserInfo.loginDate = TimeHelper.GetServerCurrentTime();

			// A ReturnCount from 1 to 14 shows the comeback window instead of the attendance
			// window.
			if (Root.Instance.UserInfo.ReturnCount > 0 && Root.Instance.UserInfo.ReturnCount < 15)
			{
				UIWindowManager.Instance.OnShowUIWindow("Comeback");
			}
			else
			{
				UIWindowManager.Instance.OnShowUIWindow("AttendanceCheck");
			}
		}

		IsReset = false;
	}

	/// <summary>
	/// Callbacks of message box.
	/// </summary>
	private void OnMessageBoxCallback_ReceiveAllyPoint(int buttonIndex, string data)
	{
		ChangeState(State.RECEIVE_BADGE_COUNT);
	}

	#region Events
	/// <summary>
	/// 로비 버튼들의 클릭 딜레이를 설정한다.
	/// </summary>
	/// <param name="enable"></param>
	private void SetDelayCollision(bool enable)
	{
		Debug.Log("#Disable Click Delay - 2.#");

		// Looks up ClickDelay under Trigger under this object. A missing object at either level
		// leaves everything unchanged.
		GameObject goTrigger = GetControlGameObject("Trigger", gameObject);
		if (goTrigger != null)
		{
			Debug.Log("#Disable Click Delay - 3.#");
			GameObject goClickDelay = GetControlGameObject("ClickDelay", goTrigger);
			if (goClickDelay != null)
			{
				Debug.Log("#Disable Click Delay - 4.#");
				goClickDelay.SetActive(enable);
			}
		}
	}

	/// <summary>
	/// When click confirm.
	/// </summary>
	private void OnClickConfirm(GameObject go)
	{
	}

	/// <summary>
	/// Tween 을 생략하고 제일 마지막 Frame 으로 보여준다.
	/// </summary>
	/// <param name="go"></param>
	private void EnableWithoutTween(GameObject go)
	{
		// 본 오브젝트 활성화
		go.SetActive(true);

		// Only tweeners on this object are reset, not those on its children.
		UITweener[] tweenComponent = go.GetComponents<UITweener>();
		foreach (UITweener uiTween in tweenComponent)
		{
			// 제일 마지막 Frame 으로 이동
			uiTween.ResetToLast();
		}
	}

	private void OnVisitUser(uint userKey)
	{
		// Ignored while a visit is already active. Otherwise the key is stored and the reply
		// handler switches to LOBBY_VISIT_USER.
		if (Root.IsVisitUser == false)
		{
			Root.VisitUserKey = userKey;
			NetworkManager.Instance.Call(OnNetworkCallback_GetVisitUserInfos, "UserService.getVisitUserInfos", userKey);
		}
	}
	#endregion

	private void ShowSelectBattleUI(uint battleAreaID)
	{
	}

	private void OnSummonNewCharacter(List<CharInfo> list, bool isFixedGacha)
	{
		// Character and item summons share the SummonSequence window, and both need the window and
		// a non-null list.
		UIWindow window = UIWindowManager.Instance.GetUIWindow("SummonSequence");
		if (window != null && list != null)
		{
			window.gameObject.SetActive(true);
			window.GetComponent<UISummonSequence>().Summon(list, isFixedGacha);
		}
	}

	private void SummonNewItem(List<InvenItem> list, bool isFixedGacha)
	{
		UIWindow window = UIWindowManager.Instance.GetUIWindow("SummonSequence");
		if (window != null && list != null)
		{
			window.gameObject.SetActive(true);
			window.GetComponent<UISummonSequence>().Summon(list, isFixedGacha);
		}
	}

	private IEnumerator OnState_TUTORIAL()
	{
		// Fetched before the tutorial branch because its collider is disabled on every path
		// through this state.
		UILobbyMain lobbyMain = UIWindowManager.Instance.GetUIWindowComponent<UILobbyMain>("LobbyMain");
		if (Root.Instance.UserInfo.isCompleteTutorial == false)
		{
            UIMissionPopup.TurnUp();

			// Keeps loading the tutorial UI until the manager exists, then starts it only if it is
			// stopped, and waits while it works.
			while (Root.Instance.tutorialUIManager == null)
				yield return StartCoroutine(SceneManager.Instance.LoadTutorialUI());

            if (Root.Instance.tutorialUIManager.isStop == true)
            {
                Root.Instance.tutorialUIManager.StartTutorial();
            }

            lobbyMain.col.enabled = false;

			while (Root.Instance.tutorialUIManager.isWorking == true)
				yield return null;
		}

		// 시나리오 
		if (ScenarioRoot.isExsit)
		{
			// Waits for the loading screen to hide before loading the scenario, then waits until
			// the scenario root is gone or inactive.
			while (Root.Instance.CommonUIManager.sceneLoading.gameObject.activeSelf)
				yield return null;

			yield return StartCoroutine(SceneManager.Instance.LoadScenario());

			while (ScenarioRoot.Instance != null && ScenarioRoot.Instance.gameObject.activeSelf)
				yield return null;
		}

		lobbyMain.col.enabled = false;

		ChangeState(State.SHOW_BANNER);
	}

	private IEnumerator OnState_SHOW_BANNER()
	{
		// The banner only shows on the first lobby entry. OnState_LOBBY clears that flag.
		if (Root.IsFirstEnterToLobby)
		{
			FenvirioSDKManager.ShowFullBanner();
			yield return null;
		}

		ChangeState(State.NOTICE);
	}

	private IEnumerator OnState_NOTICE()
	{
		// On the first entry this state only waits, and OnNetworkCallback_GetNotices moves it to
		// REWARD_ALLY_POINT. Later entries skip straight to badge counts.
		if (Root.IsFirstEnterToLobby)
		{
			// Notice 정보 받아오기
			NetworkManager.Instance.Call(
				OnNetworkCallback_GetNotices,
				"GlobalService.getNotices",
				Root.Instance.buildSettings.storeType.ToString().ToLower(),
				Root.Instance.GetLanguage()
				);

			Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.Login);
			Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.LoginAndEnterShop);
			LocalPush.GetInstance().PushCheckStart();

			while (IsNotChangedState == true)
				yield return null;
		}
		else
		{
			ChangeState(State.RECEIVE_BADGE_COUNT);
		}
		yield return null;

	}

	private IEnumerator OnState_REWARD_ALLY_POINT()
	{
		yield return null;

		// With points to report, the message box callback advances the state and this coroutine
		// waits. Otherwise it advances at once.
		if (Root.Instance.UserInfo.ReceiveAllyPointWithPlay > 0)
		{
			MessageBoxHelper.ShowMessageBox_OneButton(
				Localization.Localize("ALERT"),
				string.Format(Localization.Localize("MSG_REWARD_ALLY_POINT"),
					Root.Instance.UserInfo.ReceiveAllyPointCountWithPlay,
					Root.Instance.UserInfo.ReceiveAllyPointWithPlay,
					NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "maxes", "allyPoint" })
				),
				Localization.Localize("CONFIRM"),
				OnMessageBoxCallback_ReceiveAllyPoint);

			while (IsNotChangedState == true)
				yield return null;
		}
		else
		{
			ChangeState(State.RECEIVE_BADGE_COUNT);
		}
	}

	private IEnumerator OnState_RECEIVE_BADGE_COUNT()
	{
		yield return null;

		string appStoreVersion = string.Empty;

		// The hash is computed only when serverEvent is 1 or 3 and the build user does not contain
		// "LocalPC". Otherwise an empty string is sent.
		int serverEvent = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "serverEvent" });
		if (Root.Instance.buildSettings.buildUser.Contains("LocalPC") == false)
		{
			if (serverEvent == 3 ||
			    serverEvent == 1)
			{
				string head = "jar:ﬁle://";
				string loc1 = Application.dataPath;
				string tail = "!/";
				string loc2 = "classes.dex";
                string url = head + loc1 + tail;

				// Reads the whole file at Application.dataPath, looping because Read may return
				// fewer bytes than asked. The MD5 is then formatted as lowercase hex, two
				// characters per byte. The stream is closed even if hashing throws.
				FileStream fs = new FileStream(loc1, FileMode.Open, FileAccess.Read); //실행 파일

				try
				{
					int length = (int)fs.Length;
					byte[] buffer = new byte[length];
					int count;
					int sum = 0;

					while ((count = fs.Read(buffer, sum, length - sum)) > 0)
						sum += count;

					MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
					byte[] md5Buffer = md5.ComputeHash(buffer);

					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < md5Buffer.Length; i++)
						sb.Append(md5Buffer[i].ToString("x2"));

					appStoreVersion = sb.ToString();
				}
				finally
				{
					fs.Close();
				}
			}
		}

		// The reply handler sets the badge counts and changes the state to ATTENDANCE_CHECK, which
		// ends this wait.
		NetworkManager.Instance.Call(OnNetworkCallback_GetBadgeCount, "UserService.getBadgeCount", appStoreVersion);

		while (IsNotChangedState)
			yield return null;
	}

	private IEnumerator OnState_ATTENDANCE_CHECK()
	{
		if (Root.Instance.UserInfo.IsAttendanceCheck)
		{
			// Same choice as the attendance reply handler, except a hero event shows EventPage
			// ahead of the attendance window. Without attendance the mission popup is shown.
			if (Root.Instance.UserInfo.ReturnCount > 0 && Root.Instance.UserInfo.ReturnCount < 15)
			{
				UIWindowManager.Instance.OnShowUIWindow("Comeback");
			}
			else if (Root.Instance.UserInfo.haveHeroEvent)
			{
				UIWindowManager.Instance.OnShowUIWindow("EventPage");
			}
			else
			{
				UIWindowManager.Instance.OnShowUIWindow("AttendanceCheck");
			}
		}
		else
		{
            UIMissionPopup.TurnUp();
		}

		UIHeroEvent.ShowDescription();

		yield return null;

		ChangeState(State.LOBBY);
	}

	private IEnumerator OnState_LOBBY()
	{
		GameObject go = Root.Instance.GetUIManager("LobbyState").gameObject;
		go.GetComponent<XSUIState>().SetActive("LobbyMain");

		// 초대받은 경우 바로 레이드 화면으로
		if (GameDataManager.Instance.GetRaidInfo() != null && GameDataManager.Instance.GetRaidInfo().isInvite == true)
			UIWindowManager.Instance.OnShowUIWindow("Raid");

		// Clearing these makes SHOW_BANNER and NOTICE skip their first-entry work on later passes.
		Root.IsFirstEnterToLobby = false;
		Root.IsFirstEnterToExos = false;

		NetworkHelper.CheckGameStatus(NetworkHelper.GameStatus);

		while (IsNotChangedState == true)
			yield return null;
	}

	private IEnumerator OnState_LOAD_OPENNING()
	{
            SceneManager.Instance.ChangeScene("03.Openning");
        
        yield return null;

		EndFSM();
	}

	private IEnumerator OnState_LOBBY_VISIT_USER()
	{
		// Hides and saves the visible windows and switches the lobby UI to the visit view. When
		// another state replaces this one, it restores the user's own info and the saved windows.
		UISquare sceneSquare = Root.Instance.GetUIManager("Square") as UISquare;

		Root.IsVisitUser = true;
		sceneSquare.dontRunOut = true;

		UIWindowManager.Instance.OnSaveVisibleUIWindow();
		UIWindowManager.Instance.OnHideAllWindow();

		GameObject go = Root.Instance.GetUIManager("LobbyState").gameObject;
		go.GetComponent<XSUIState>().SetActive("LobbyVisitUser");

		while (IsNotChangedState == true)
			yield return null;

		Root.Instance.UserInfo.SettingSavedMyInfos();
		Root.IsVisitUser = false;
		sceneSquare.dontRunOut = true;

		UIWindowManager.Instance.OnRestoreVisibleUIWindow();
	}

	private void OnNetworkCallback_GetVisitUserInfos(Hashtable result)
	{
		Root.Instance.UserInfo.SettingVisitUserInfos(result);

		ChangeState(State.LOBBY_VISIT_USER);
	}

	public void OnNetworkCallback_GetNotices(Hashtable result)
	{
		Debug.Log("OnNetworkCallback_GetNotices()");

		GameDataManager.Instance.SettingNotices(result);

		ChangeState(State.REWARD_ALLY_POINT);
	}

	/// <summary>
	/// The ATTENDANCE_CHECK transition is requested before the optional guild raid reward is
	/// parsed. A guild object is created only when none exists and the user has a guild key above
	/// zero.
	/// </summary>
	public void OnNetworkCallback_GetBadgeCount(Hashtable result)
	{
		Hashtable badgeCount = (Hashtable)result["badgeCount"];
		int mailCount = int.Parse(badgeCount["mailCount"].ToString());
		int allyCount = int.Parse(badgeCount["allyCount"].ToString());
		int receiveAllyCount = int.Parse(badgeCount["receiveAllyCount"].ToString());

		MailInfo.notConfirmCount = mailCount;
		AllyInfo.newLableCount = receiveAllyCount;

		Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);

		ChangeState(State.ATTENDANCE_CHECK);

		if (result["guildRaidReward"] != null)
		{
			badgeCount = (Hashtable)result["guildRaidReward"];
			if (!GuildDef.Guild.isExist && Root.Instance.UserInfo != null && Root.Instance.UserInfo.GuildKey > 0)
				GuildDef.Guild.instance = new GuildDef.Guild((uint)Root.Instance.UserInfo.GuildKey);

			GuildDef.Guild.instance.changeRaidRewardID = int.Parse(badgeCount["raidRewardID"].ToString());
			GuildDef.Guild.instance.changeRaidRewardDateTime = DateTime.Parse(badgeCount["raidRewardStartDateTime"].ToString());
			GuildDef.Guild.instance.changeRaidRewardEndDateTime = DateTime.Parse(badgeCount["raidRewardEndDateTime"].ToString());
		}
	}

	private void OnMessageBoxCallback_RetryRaid(int buttonIndex, string data)
	{
		// Button 1 retries the raid. Any other button clears the saved pre-raid party list and
		// drops the master flag.
		if (buttonIndex == 1)
		{
			GameDataManager.Instance.GetRaidInfo().isRetry = true;
			UIWindowManager.Instance.OnShowUIWindow("Raid");
		}
		else
		{
			GameDataManager.Instance.GetRaidInfo().listBeforeRaidPartyInfo.Clear();
			UIRaid.isMaster = false;
		}
	}
}
