/*
 * Reacts to the game status table the server returns. It decodes the JSON strings for global
 * session, client version, data version and maintenance, then picks the values for this build's
 * store type. On a mismatch it shows a one-button native message box and disables NetworkManager.
 * showErrorMessageBox latches once a box is shown, so later calls return early until
 * OnMessageBoxCallback clears it and then returns to intro, opens the patch URL, or quits. A newer
 * gameDataSetting triggers a refetch of server extra info. An expired session runs a sequence:
 * ShowReloginMessage saves the interrupted request, Relogin logs in again, and the login-user
 * callback replays that request.
 */
using System.Collections;


public class NetworkHelper
{
	/// <summary>
	/// A single shared holder: each ShowReloginMessage call overwrites the request saved by the
	/// previous one.
	/// </summary>
	static NetworkManager.Request lastRequest = new NetworkManager.Request();
	public static Hashtable GameStatus = null;
	public static bool showErrorMessageBox = false;
	public static void CheckGameStatus(Hashtable gameStatus)
	{
		// GameStatus is stored before the null check and before the latch check, so it always
		// reflects the latest status.
		GameStatus = gameStatus;
		if (gameStatus == null) return;
		if (showErrorMessageBox == true) return;
		
		// Each field arrives as a JSON string. The "as Hashtable" cast leaves a table null when
		// the decoded value is not an object, and later lookups guard against that null.
		Hashtable globalSessionId = MiniJSON.jsonDecode((string)gameStatus["globalSessionID"]) as Hashtable;
		Hashtable minimunClientVersion = MiniJSON.jsonDecode((string)gameStatus["clientVersion"]) as Hashtable;
		Hashtable dataVerion = MiniJSON.jsonDecode((string)gameStatus["dataVersion"]) as Hashtable;
		Hashtable maintenance = null;
		if (gameStatus.ContainsKey("maintenance"))
		{
			maintenance = MiniJSON.jsonDecode((string)gameStatus["maintenance"]) as Hashtable;	
		}

		// Zero or empty defaults mean "no requirement", and the checks below skip them.
		int minAppstoreSessionID = 0;
		string minAppstoreClientVersion = string.Empty;
		int dataVersionValue = 0;
		int gameDataSetting = 0;
		string closeType = string.Empty;

		// Each store type reads its own keys. A store type not listed here leaves both the session
		// ID and the minimum version at their defaults.
		if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.Apple)
		{
			Hashtable hashTable;
			hashTable = globalSessionId;
			if (hashTable != null && hashTable.ContainsKey("appstore"))
			{
				// The decoded value is unboxed as long and then narrowed to int; any other boxed
				// type throws InvalidCastException.
				minAppstoreSessionID = (int)(long)globalSessionId["appstore"];
			}

			hashTable = minimunClientVersion;
			if (hashTable != null && hashTable.ContainsKey("appstoreMin"))
			{
				minAppstoreClientVersion = (string)minimunClientVersion["appstoreMin"];
			}
		}
		else if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay)
        {
			Hashtable hashTable;
			hashTable = globalSessionId;
			if (hashTable != null && hashTable.ContainsKey("googleplay"))
			{
				minAppstoreSessionID = (int)(long)globalSessionId["googleplay"];
			}

			hashTable = minimunClientVersion;
			if (hashTable != null && hashTable.ContainsKey("googleplayMin"))
			{
				minAppstoreClientVersion = (string)minimunClientVersion["googleplayMin"];
			}
		}
		else if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.TStore)
		{
			Hashtable hashTable;
			hashTable = globalSessionId;
			if (hashTable != null && hashTable.ContainsKey("tstore"))
			{
				minAppstoreSessionID = (int)(long)globalSessionId["tstore"];
			}

			hashTable = minimunClientVersion;
			if (hashTable != null && hashTable.ContainsKey("tstoreMin"))
			{
				minAppstoreClientVersion = (string)minimunClientVersion["tstoreMin"];
			}
		}
					
		if (globalSessionId != null && globalSessionId.ContainsKey("closeType"))
			closeType = (string)globalSessionId["closeType"];
		
		// 글로벌 세션에 의한 업데이트
		if (minAppstoreSessionID != 0)
		{
			// Here a stale session blocks only when closeType is "force". Because this check comes
			// before the play-scene return, it applies in every scene.
			if (NetworkManager.Instance.ServerProperty.GlobalSessionID < minAppstoreSessionID && closeType == "force")
			{
				MessageBoxHelper.ShowNativeMessageBoxKey_OneButton("ALERT", "ERROR_SESSION_GLOBAL_EXPIRED", "GO_TITLE", 
					OnMessageBoxCallback, "session");
				showErrorMessageBox = true;
				NetworkManager.Disable();		// 더이상 네트워크 변신을 막는다
			}
		}

		// 점검
		// 점검 여부 : 0:false, 1:true
		// 현재 일본 기준의 시간입니다
		if (maintenance != null && maintenance.ContainsKey("maintenance") && (string)maintenance["maintenance"] == "1") 
		{
			// Users of type Manager or above return here and skip every remaining check, including
			// the version checks.
			if ((int)Root.Instance.UserInfo.UserType >= (int)EUserType.Manager)
			{				
				return;
			}

			string startTimeString = !maintenance.ContainsKey("startTime") ? string.Empty : (string)maintenance["startTime"];
			string endTimeString   = !maintenance.ContainsKey("endTime") ? string.Empty : (string)maintenance["endTime"];
			
			// Convert.ToDateTime parses using the current culture's format rules.
			System.DateTime startTime = System.Convert.ToDateTime(startTimeString);
			System.DateTime endTime = System.Convert.ToDateTime(endTimeString);

			// Nine hours are subtracted from both times, and the result is labelled GMT in the
			// message. Example: a start of 10:00 is shown as 01:00.
			System.DateTime localStartTime = startTime.AddHours(-9);
			System.DateTime localEndTime = endTime.AddHours(-9);
			
			MessageBoxHelper.ShowNativeMessageBox_OneButton(
				Localization.Localize("ALERT"),
				string.Format(Localization.Localize("ERROR_LOGIN_UNDER_INSPECTION"), 
				localStartTime.ToString("yyyy-MM-dd HH:mm") + " ~ " + localEndTime.ToString("yyyy-MM-dd HH:mm") + "(GMT)"),
				Localization.Localize("CONFIRM"),
				OnMessageBoxCallback, "under_inspection");
			// Showing this box does not return, so the checks below still run during the same
			// call.
			showErrorMessageBox = true;
			NetworkManager.Disable();
		}

		// 플레이 신 일때는 배틀 체크 메세지를 출력하지 않는다.
		if (SceneManager.Instance.CurrentSceneName.Contains("10.Play"))
		{
			return;
		}

		// 글로벌 세션에 의한 업데이트
		if (minAppstoreSessionID != 0)
		{
			// Outside the play scene, an older session ID blocks play whatever closeType says.
			if (NetworkManager.Instance.ServerProperty.GlobalSessionID < minAppstoreSessionID)
			{
				MessageBoxHelper.ShowNativeMessageBoxKey_OneButton("ALERT", "ERROR_SESSION_GLOBAL_EXPIRED", "GO_TITLE", 
					OnMessageBoxCallback, "session");
				showErrorMessageBox = true;
				NetworkManager.Disable();		// 더이상 네트워크 변신을 막는다
			}			
		}

		// 데이터 버전에 의한 업데이트
		if (dataVerion != null)
		{
			// The data version is keyed by this build's bundle version, with the "lastest" key as
			// the fallback.
			if (dataVerion.ContainsKey(Root.Instance.buildSettings.bundleVersion))
			{
				dataVersionValue = (int)(long)dataVerion[Root.Instance.buildSettings.bundleVersion];
			}
			else if(dataVerion.ContainsKey("lastest"))
			{
				dataVersionValue = (int)(long)dataVerion["lastest"];
			}
		}
		if (dataVerion != null && dataVerion.ContainsKey("gameDataSetting"))
			gameDataSetting = (int)(long)dataVerion["gameDataSetting"];

		// 클라이언트 버전에 의한 업데이트 - 게임으로 넘어가기전에 검증
		if (minAppstoreClientVersion != string.Empty && CompareVersion(minAppstoreClientVersion, Root.Instance.buildSettings.bundleVersion) > 0)
		{
			MessageBoxHelper.ShowNativeMessageBoxKey_OneButton("ALERT", "ERROR_SYSTEM_NEED_TO_PATCH", "CONFIRM", OnMessageBoxCallback, "clientVersion");
			showErrorMessageBox = true;
			NetworkManager.Disable();		// 더이상 네트워크 변신을 막는다
		}

		// DB에 의한 업데이트
		if (dataVersionValue != 0 && DatabaseHelper.dataVersion < dataVersionValue)
		{
			UnityEngine.Debug.LogError(string.Format("Miss match : dataVersion (server({0})<local({1}))", dataVersionValue, DatabaseHelper.dataVersion));
			MessageBoxHelper.ShowNativeMessageBoxKey_OneButton("ALERT", "ERROR_DATA_MODIFIED", "GO_TITLE", OnMessageBoxCallback, "dataVersion");
			showErrorMessageBox = true;
			NetworkManager.Disable();		// 더이상 네트워크 변신을 막는다
		}

		if (gameDataSetting != 0)
		{
			// The cached extra info "version" is compared with the announced setting. An older
			// cache refetches quietly without progress UI; a newer cache is only logged.
			int gameDataSettingUpdate = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("version");
			if (gameDataSettingUpdate < gameDataSetting)
			{
				NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetGameExtraInfos, 
					"GlobalService.getGameExtraInfos",
					Root.Instance.buildSettings.storeType.ToString().ToLower(), 
					Root.Instance.GetLanguage(), 
					Root.Instance.buildSettings.bundleVersion,
					NetworkManager.Instance.ServerProperty.AccountKey);
				UnityEngine.Debug.LogWarning(string.Format("Ready patch. the gameDataSetting(game({0})<chat({1}))", gameDataSettingUpdate, gameDataSetting));
			}
			else if (gameDataSettingUpdate != gameDataSetting)
			{
				UnityEngine.Debug.LogWarning(string.Format("Wrong the gameDataSetting(game({0})!=chat({1}))", gameDataSettingUpdate, gameDataSetting));
			}
		}
	}
	
	// Compares dotted versions part by part, numerically where both parts are numbers.
	private static int CompareVersion(string a, string b)
	{
		// Missing parts count as "0", so "1.2" equals "1.2.0". Parts that are not both integers
		// fall back to culture-aware string comparison. The sign of the first differing part is
		// returned.
		string[] pa = a.Split('.');
		string[] pb = b.Split('.');
		int n = System.Math.Max(pa.Length, pb.Length);
		for (int i = 0; i < n; i++)
		{
			string sa = i < pa.Length ? pa[i] : "0";
			string sb = i < pb.Length ? pb[i] : "0";
			int ia, ib;
			int c;
			if (int.TryParse(sa, out ia) && int.TryParse(sb, out ib))
				c = ia.CompareTo(ib);
			else
				c = sa.CompareTo(sb);
			if (c != 0) return c;
		}
		return 0;
	}

	public static void OnNetworkCallback_GetGameExtraInfos(Hashtable result)
	{
		// Replaces the cached extra info, so later GameExtraInfos reads see the refetched values.
		NetworkManager.Instance.ServerProperty.SettingGameExtraInfos(result);
		int gameDataSettingUpdate = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("version");
		UnityEngine.Debug.LogWarning(string.Format("Completed patch the gameDataSetting({0})", gameDataSettingUpdate));
	}

	static void OnMessageBoxCallback(int buttonIndex, string data)
	{
		// The latch is cleared first so that later status checks can show boxes again.
		showErrorMessageBox = false;
    
		// The remaining data keys, "under_inspection" among them, fall to the final branch and
		// quit the app.
		if (data == "session" || "dataVersion" == data)
        {
			NetworkManager.Instance.ReturnToIntro();
        }
        else if (data == "clientVersion")
        {
			UnityEngine.Application.OpenURL(NetworkManager.Instance.ServerProperty.PatchClientUrl);
			UnityEngine.Application.Quit();
		}
        else
        {
			UnityEngine.Application.Quit();
		}

	}

	public static void ShowReloginMessage()
	{
		// The request is copied before the relogin calls replace the current request. Arguments
		// from index 3 onward are kept and the first three are dropped, so a request with fewer
		// than three arguments throws here.
		NetworkManager.Request req = (NetworkManager.Request)NetworkManager.Instance.GetCurrentRequest();
		lastRequest.funcName = req.funcName;
		lastRequest.funcName = req.funcName;
		lastRequest.callback = req.callback;
		lastRequest.args = new object[req.args.Length - 3];
		System.Array.Copy(req.args, 3, lastRequest.args, 0, req.args.Length - 3);
		MessageBoxHelper.ShowNativeMessageBoxKey_OneButton(
			Localization.Localize("CONFIRM"),
			ErrorCode.ERROR_SESSION_EXPIRED.ToString(),
			Localization.Localize("CONFIRM"),
			Relogin, string.Empty);
	}

	// 잠시 로그아웃된 상태입니다. 다시 들어가면 됩니다
	static void Relogin(int buttonIndex, string data)
	{
		// The sequence, account key and session key are reset before login, and the new keys are
		// stored by the login callback.
		NetworkManager.Instance.ServerProperty.Sequence = 1;
		NetworkManager.Instance.ServerProperty.AccountKey = 0;
		NetworkManager.Instance.ServerProperty.SessionKey = string.Empty;
		NetworkManager.Instance.Call(
			OnNetworkCallback_Login,
			"LoginService.login",
			NetworkManager.Instance.ServerProperty.GlobalSessionID,
			UnityEngine.SystemInfo.deviceUniqueIdentifier,
			Root.Instance.buildSettings.storeType.ToString().ToLower(),
			Root.Instance.GetLanguage(),
			Root.Instance.buildSettings.bundleVersion,
			DatabaseHelper.dataVersion,
			DeviceHelper.deviceModel());
	}

	static void OnNetworkCallback_Login(Hashtable result)
	{
		// Keys from the login reply are stored before UserService.loginUser, so that call and the
		// replay use the new session.
		NetworkManager.Instance.ServerProperty.AccountKey = (uint)(long)result["accountKey"];
		NetworkManager.Instance.ServerProperty.SessionKey = (string)result["sessionKey"];
		NetworkManager.Instance.Call(
			OnNetworkCallback_LoginUser,
			"UserService.loginUser",
			DeviceHelper.deviceModel());
	}
	
	static void OnNetworkCallback_LoginUser(Hashtable result)
	{
		// Replays the saved function with its first saved callback and the trimmed argument list.
		NetworkManager.Instance.Call(lastRequest.callback[0], lastRequest.funcName, lastRequest.args);
	}
}
