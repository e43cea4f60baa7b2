/*
 * Handles the replies to the intro's server requests as a strict chain: each callback stores its
 * result and then issues the next call, so the order of requests is fixed here. The environment
 * reply chooses between a review-server retry, a patch prompt and the asset-bundle patch state.
 * The login reply starts a run through extra infos, user login, characters, items, decks, nation
 * skill, allies, completions, collection book, package shop, wheel rank, attendance and cleared
 * dungeons, all written into Root.Instance.UserInfo or ServerProperty. The last reply broadcasts
 * OnReadyState, which moves the state machine to READY.
 */
using System.Collections;
using UnityEngine;
public partial class Intro : FSM<Intro.State>
{
    /// <summary>
    /// While this reply is pending, NETWORK_GET_ENVIRONMENT_INFOS keeps waiting for a state change,
    /// which this method or the patch prompt makes.
    /// </summary>
    private void OnNetworkCallback_GetEnvironmentInfos(Hashtable result)
    {
        NetworkManager.Instance.ServerProperty.SettingEnvironmentInfos(result);
        
        // A store-submission reply sends the same request again, with this method as callback, and
        // flags the review server. Returning without a state change keeps the environment state
        // waiting for that next reply.
        if ((bool)result["isStoreSubmission"])
        {
            NetworkManager.Instance.Call(OnNetworkCallback_GetEnvironmentInfos, "GlobalService.getEnvironmentInfos",
                    Root.Instance.ChannelUserID,
                    Root.Instance.buildSettings.storeType.ToString().ToLower(),
                    Root.Instance.GetLanguage(),
                    Root.Instance.buildSettings.bundleVersion);
            NetworkManager.isReviewServer = true;
            return;
        }
        StartCoroutine(Localization.instance.DownloadCurrrentLocalTextFile());
        if (result.ContainsKey("fenvirioIsLive"))
        {
            Debug.Log("fenvirioIsLive : " + (bool)result["fenvirioIsLive"]);
            // The isTalrorix build setting always forces the non-live SDK mode, whatever the
            // server says.
            if (Root.Instance.buildSettings.isTalrorix)
                FenvirioSDKAndroidManager.instance.IS_LIVE = false;
            else
                FenvirioSDKAndroidManager.instance.IS_LIVE = (bool)result["fenvirioIsLive"];
        }
        // Only the presence of isAdmin is checked, not its value, and the LOG_CAMERA preference is
        // set to 1 along with the camera.
        if (result.ContainsKey("isAdmin"))
        {
            Root.Instance.CreateLogCamera();
            PlayerPrefs.SetInt("LOG_CAMERA", 1);
        }
        // Only a Production build turns test payment off; every other server type keeps it on.
        if (Root.Instance.buildSettings.serverType == BuildSettings.ServerType.Production)
        {
            FenvirioSDKAndroidManager.instance.TStoreIsTestPay = false;
        }
        else
        {
            FenvirioSDKAndroidManager.instance.TStoreIsTestPay = true;
        }

        // Store and core SDK setup run only on first entry. The language, menu, pay and exit-popup
        // setup below runs on every environment reply that gets this far.
        if(Root.IsFirstEnterToExos)
        {
            FenvirioSDKManager.SetStore();
            FenvirioSDKManager.CoreInit();
        }
        FenvirioSDKManager.ResetLanguage();
        FenvirioSDKManager.InitFloatingMenu();
        FenvirioSDKManager.PayInit();
        FenvirioSDKManager.InitExitPopup();

        // Google Play Game Service 초기화
        FenvirioSDKManager.InitGPGS();

        string patchType = (string)result["patchType"];

        // The data file name comes from the client data version, e.g. version 12 gives
        // data_v12.bytes. PATCH_DATA downloads this file and OnCompletedDownload reads it back.
        dataFileName = "data_v" + NetworkManager.Instance.ServerProperty.ClientDataVersion + ".bytes";
        Root.Instance.SetNewUserState(ENewUserState.GetEnvInfo, string.Empty, string.Empty);

        // Any patchType other than recommanded or force goes straight to the asset-bundle patch.
        // patchType must be present, since a null value would make Equals throw.
        if (patchType.Equals("recommanded"))
        {
            MessageBoxHelper.ShowNativeMessageBoxKey_TwoButton("ALERT", "ERROR_SYSTEM_NEED_TO_PATCH_RECOMMANDED", "NO", "YES", OnMessageBox_Patch, "recommanded");
        }
        else if (patchType.Equals("force"))
        {
            MessageBoxHelper.ShowNativeMessageBoxKey_OneButton("ALERT", "ERROR_SYSTEM_NEED_TO_PATCH", "CONFIRM", OnMessageBox_Patch, "force");
        }
        else
        {
            ChangeState(State.PATCH_ASSETBUNDLE);
        }
    }

    /// <summary>
    /// Button index 0 on the recommended prompt continues to PATCH_ASSETBUNDLE. Any other button,
    /// and every press on the forced prompt, opens PatchClientUrl and leaves the state unchanged.
    /// </summary>
    private void OnMessageBox_Patch(int index, string data)
    {
        if (index == 0 && data == "recommanded")
        {
            ChangeState(State.PATCH_ASSETBUNDLE);
        }
        else
        {
            Application.OpenURL(NetworkManager.Instance.ServerProperty.PatchClientUrl);
        }
    }

    /// <summary>
    /// When fenvirioAuthData is missing, FenvirioUserNo keeps its earlier value. The casts require
    /// the numbers to be boxed as long: unboxing must name the exact boxed type, so they are
    /// unboxed to long and then narrowed.
    /// </summary>
    private void OnNetworkCallback_Login(Hashtable result)
    {
        if (result["fenvirioAuthData"] != null)
            Root.Instance.FenvirioUserNo = (int)(long)((Hashtable)((Hashtable)result["fenvirioAuthData"])["SessionToken"])["no"];

        Root.Instance.SetNewUserState(ENewUserState.CompeltedAccountLogin, string.Empty, Root.Instance.FenvirioUserNo.ToString());
        
        NetworkManager.Instance.ServerProperty.AccountKey = (uint)(long)result["accountKey"];
        NetworkManager.Instance.ServerProperty.SessionKey = (string)result["sessionKey"];

        Root.Instance.CommonUIManager.ShowServerLoding();

        // The account and session keys are stored before this call, which starts the user-data
        // chain.
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetGameExtraInfos, "GlobalService.getGameExtraInfos",
            Root.Instance.buildSettings.storeType.ToString().ToLower(),
            Root.Instance.GetLanguage(),
            Root.Instance.buildSettings.bundleVersion);
    }

    /// <summary>
    /// A fresh UserInfo is built from the reply, so anything set on the previous instance is
    /// dropped, and every later callback in the chain writes into this new one.
    /// </summary>
    public static void OnNetworkCallback_LoginUser(Hashtable result)
    {
        if(Root.Instance.isCreateUser)
        {
            Root.Instance.isCreateUser = false;
        }

        Root.Instance.SetNewUserState(ENewUserState.CompeltedUserLogin, string.Empty, string.Empty);

        Root.Instance.UserInfo = new UserInfo(result);
        Root.Instance.UserInfo.ArenaRecord.totalMatchCount = (int)(long)result["totalMatchCount"];

        // The chat and battle endpoints are copied from ServerProperty into the static interfaces,
        // with the ports narrowed to short.
        NetworkManager.ChatInterface.ChatManagerIP = NetworkManager.Instance.ServerProperty.ChatManagerServerIP;
        NetworkManager.ChatInterface.ChatManagerPort = (short)NetworkManager.Instance.ServerProperty.ChatManagerServerPort;

        NetworkManager.BattleInterface.BattleManagerIP = NetworkManager.Instance.ServerProperty.BattleManagerServerIP;
        NetworkManager.BattleInterface.BattleManagerPort = (short)NetworkManager.Instance.ServerProperty.BattleManagerServerPort;

        // This request is sent before the SDK user setup below runs, and its reply arrives later
        // through OnNetworkCallback_GetMyCharacters.
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetMyCharacters, "CharacterService.getMyCharacters");

        FenvirioSDKManager.SetUserInfo();
        FenvirioSDKManager.InGameRequest();

        FenvirioSDKManager.SetEventPushAndroid();
        FenvirioSDKManager.SetEventPushIOS();

		// XSParty Track 관련 code 추가
		XSPartyTrack.SendEvent_CreateUser();
    }

    /// <summary>
    /// Stores the extra infos, then sends the three signatures and the device model with
    /// UserService.loginUser; the reply continues in OnNetworkCallback_LoginUser.
    /// </summary>
    public static void OnNetworkCallback_GetGameExtraInfos(Hashtable result)
    {
        NetworkManager.Instance.ServerProperty.SettingGameExtraInfos(result);
        string keySignature = DeviceHelper.GetKeySignature();
        string soSignature = DeviceHelper.GetSoSignature();
        string APKSignature = DeviceHelper.GetAPKSignature();
        UnityEngine.Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!Key signature = " + keySignature);
        UnityEngine.Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!So signature = " + soSignature);
        UnityEngine.Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!APK signature = " + APKSignature);
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_LoginUser, "UserService.loginUser",
            DeviceHelper.deviceModel(),
            keySignature,
            soSignature,
            APKSignature
            );

    }

    /// <summary>
    /// Each list field is cast straight to ArrayList, so a missing key gives null, which the cast
    /// passes on to the UserInfo setter.
    /// </summary>
    public static void OnNetworkCallback_GetMyCharacters(Hashtable result)
    {
        Root.Instance.UserInfo.SettingCharacterInfos((ArrayList)result["characters"]);
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetMyItems, "ItemService.getMyItems");
    }

    public static void OnNetworkCallback_GetMyItems(Hashtable result)
    {
        Root.Instance.UserInfo.SettingEquipItems((ArrayList)result["equipItems"]);
        Root.Instance.UserInfo.SettingMaterialItems((ArrayList)result["materials"]);

        // Decks are requested for UserInfo.Key, so this needs the UserInfo created in
        // OnNetworkCallback_LoginUser.
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetMyDecks, "DeckService.getMyDecks", Root.Instance.UserInfo.Key);
    }

    public static void OnNetworkCallback_GetMyDecks(Hashtable result)
    {
        Root.Instance.UserInfo.SettingDeckInfos((ArrayList)result["decks"]);

        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetNationSkill, "UserService.getNationSkill");
    }

    public static void OnNetworkCallback_GetNationSkill(Hashtable result)
    {
        Root.Instance.UserInfo.NationSkill = (Hashtable)result["nationSkill"];
        Root.Instance.UserInfo.InitializeOpenContentsFlag();
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetAllies, "AllyService.getMyAllies");
    }

    public static void OnNetworkCallback_GetAllies(Hashtable result)
    {
        Root.Instance.UserInfo.SettingAllies((ArrayList)result["allies"]);
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetCompletions, "CompletionService.getMyCompletions");
    }

    public static void OnNetworkCallback_GetCompletions(Hashtable result)
    {
        Root.Instance.UserInfo.SetCompletionByRows(result);
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetCollectionBook, "CollectionBookService.getMyCollectionBook");
    }

    public static void OnNetworkCallback_GetCollectionBook(Hashtable result)
    {
        Root.Instance.UserInfo.SettingBook(result);
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_PackageShop, "ShopService.getPackageShop");
    }

    /// <summary>
    /// Rebuilds the package list. It is cleared first, so only this reply's entries remain. Each
    /// field goes through ToString and Parse, which accepts the number whatever numeric type it was
    /// boxed as, and updateDateTime is parsed with the current culture's date rules.
    /// </summary>
    public static void OnNetworkCallback_PackageShop(Hashtable result)
    {
        UnityEngine.Debug.Log(MiniJsonExtensions.toJson(result).ToString());
        Root.Instance.ClearPackageItem();

        ArrayList packageShopList = (ArrayList)result["packageShop"];
        for (int i = 0; i < packageShopList.Count; ++i)
        {
            Hashtable htPackageShop = (Hashtable)packageShopList[i];
            UnityEngine.Debug.Log(MiniJsonExtensions.toJson(htPackageShop).ToString());
            uint packageID = uint.Parse(htPackageShop["packageShopID"].ToString());
            uint packageRewardID = uint.Parse(htPackageShop["packageRewardID"].ToString());
            uint packageKey = uint.Parse(htPackageShop["packageShopKey"].ToString());

            int rebuyPeriod = int.Parse(htPackageShop["rebuyPeriod"].ToString());
            int rebuyType = int.Parse(htPackageShop["rebuyType"].ToString());
            System.DateTime updateDateTime = System.DateTime.Parse(htPackageShop["updateDateTime"].ToString());

            Root.Instance.AddPackageItem(packageKey, packageID, packageRewardID, updateDateTime, (EPackageShopRebuyType)rebuyType, rebuyPeriod);
        }

        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetWheelOfDestinyRank, "GlobalService.getWheelOfDestinyRank", Root.Instance.UserInfo.Key);
    }

    /// <summary>
    /// Joins the completion keys that apply to this login into one semicolon-separated string. For
    /// example, Login gives a, VIP benefit and cash back give nothing, arena gives b and attendance
    /// gives c, which yields a;b;c. A separator is added only when the string is already non-empty,
    /// so none appears at the start or twice in a row.
    /// </summary>
    public static void OnNetworkCallback_GetWheelOfDestinyRank(Hashtable result)
    {
        Root.Instance.Destiny.SetRank(result);

        string getCompletionKey = CompletionHelper.checkCompletion(ECompletionType.Login, "0", 1);
        string checkVipLevelCompletions = CompletionHelper.checkCompletion(ECompletionType.VipLevelBenefit, Root.Instance.UserInfo.VipLevel.ToString(), 1);
        if (checkVipLevelCompletions != string.Empty)
        {
            if (getCompletionKey != string.Empty)
                getCompletionKey += ";";
            getCompletionKey += checkVipLevelCompletions; 
        }

        // Cash back is checked only for VIP level 1 or above, and the arena title below only when
        // it is non-zero.
        if(0 < Root.Instance.UserInfo.VipLevel)
        {
            string checkVipCashBackCompletions = CompletionHelper.checkCompletion(ECompletionType.VipCashBack, "0", 1);
            if (checkVipCashBackCompletions != string.Empty)
            {
                if (getCompletionKey != string.Empty)
                    getCompletionKey += ";";

                getCompletionKey += checkVipCashBackCompletions;
            }
        }

        string checkArenaTitleCompletions = (Root.Instance.UserInfo.ArenaTitle != 0) ? CompletionHelper.checkCompletion(ECompletionType.ArenaTitle, Root.Instance.UserInfo.ArenaTitle.ToString(), 1) : string.Empty;
        if(checkArenaTitleCompletions != string.Empty)
        {
            if(getCompletionKey != string.Empty)
                getCompletionKey += ";";

            getCompletionKey += checkArenaTitleCompletions;
        }

		// 출석부 완료 조건 체크.
		string checkAttendanceCompletions = CompletionHelper.checkCompletion(ECompletionType.Attendance, "1", 1);
		if(checkAttendanceCompletions != string.Empty)
		{
			if(getCompletionKey != string.Empty)
				getCompletionKey += ";";
			
			getCompletionKey += checkAttendanceCompletions;
		}

        // Duplicates are removed before the keys become the checkCompletions payload. The payload
        // is set before UserService.attendance is called, and nothing is added when no check
        // matched.
        if (getCompletionKey != string.Empty)
        {
            getCompletionKey = CompletionHelper.Distinct(getCompletionKey);
            NetworkManager.Instance.AddPayload("checkCompletions", getCompletionKey);
        }

		NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_Attendance, "UserService.attendance");
    }

	/// <summary>
	/// isUpdate of 1 marks attendance as checked; any other value clears the flag.
	/// </summary>
	public static void OnNetworkCallback_Attendance(Hashtable result)
	{
		int isUpdate = (int)(long)result["isUpdate"];
		int attendanceCount = (int)(long)result["attendanceCount"];
        Root.Instance.UserInfo.heroEventID = (int)(long)result["heroEventID"];
        Root.Instance.UserInfo.nextHeroEventID = (int)(long)result["nextHeroEventID"];
        Root.Instance.UserInfo.heroEventCount = (int)(long)result["heroEventCount"];
		Root.Instance.UserInfo.IsAttendanceCheck = isUpdate == 1 ? true : false;
		Root.Instance.UserInfo.AttendanceCount = attendanceCount;
		Root.Instance.UserInfo.ReturnCount = (int)(long)result["returnCount"];
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetClearedDungeonIDs, "DungeonService.getMyClearedDungeonIDs");
	}

    /// <summary>
    /// Last link of the chain. The OnReadyState broadcast reaches Intro.OnReadyState only while
    /// Intro is enabled, since OnEnable registers that listener and OnDisable removes it.
    /// </summary>
    public static void OnNetworkCallback_GetClearedDungeonIDs(Hashtable result)
    {
        GameDataManager.Instance.SettingClearedDungeonIDs(result);
        Messenger.Broadcast("OnReadyState");
    }
}
