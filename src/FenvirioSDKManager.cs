/*
 * Wraps the Fenvirio mobile SDK and Google Play Games Services in static methods that other game
 * code calls directly. The Fenvirio wrappers first ask CanCallFunction whether the game runs on
 * iPhone or Android and do nothing otherwise. The GPGS wrappers instead require Android and a
 * GooglePlay store build, returning early or null otherwise. Many SDK view calls then hide the
 * system navigation bar again through Root.Instance.disableSystemUI when that component exists. A
 * successful GPGS login fills Root.Instance.UserInfo.GoogleAcceptQuests, which AcceptQuest adds
 * to, ClaimMilestone removes from and IncrementEvent reads to pick which events to advance.
 */
using UnityEngine;
using Fenvirio;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.Quests;

public class FenvirioSDKManager : MonoBehaviour
{
    public enum eAuthInitState
    {
        Loading,
        Success,
        Fail,
    }

    /// <summary>
    /// Static, so the value is shared by every component instance and survives scene loads; no
    /// method in this class assigns it.
    /// </summary>
    public static eAuthInitState authInitState;

    public static bool authComplete;
    public static bool logoutComplete;

    /// <summary>
    /// The callback fields below are built on first use and then reused, so every later request
    /// hands the same delegate instance to the Play Games client.
    /// </summary>
    static System.Action<ResponseStatus, List<IQuest>> MilestonesClaimedDelegate;
    static System.Action<QuestUiResult, IQuest, IQuestMilestone> questCallBackDelegate;
    static System.Action<QuestAcceptStatus, IQuest> acceptDelegate;
    static System.Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> claimDelegate;
    static System.Action<bool> activityCallback;
    /// <summary>
    /// SDK callbacks reach a FenvirioSDKListener only after this component's Start has run, so it
    /// must be in an active scene before any SDK request is made.
    /// </summary>
    void Start()
    {
        FenvirioSDK.setListener(new FenvirioSDKListener());
    }

    void Update()
    {

    }

    /// <summary>
    /// Only IPhonePlayer and Android return true, so in the editor or standalone builds every
    /// wrapper that checks this becomes a no-op.
    /// </summary>
    static bool CanCallFunction()
    {
        if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// On Android, the build's store type sets both the game market id and the pay market id
    /// together. An unrecognised store type only logs an error and leaves both ids unchanged. Other
    /// platforms are not touched.
    /// </summary>
    public static void SetStore()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay)
            {
                FenvirioSDKAndroidManager.instance.MarketId = FenvirioCommon.GameMarketId.GOOGLE_PLAY;
                FenvirioSDKAndroidManager.instance.payMarketId = FenvirioCommon.PayMarketId.GOOGLE_PLAY;
            }
            else if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.TStore)
            {
                FenvirioSDKAndroidManager.instance.MarketId = FenvirioCommon.GameMarketId.T_STORE;
                FenvirioSDKAndroidManager.instance.payMarketId = FenvirioCommon.PayMarketId.T_STORE;
            }
            else
            {
                Debug.LogError("Store Setting Fail!");
            }
        }
    }

    public static void CoreInit()
    {
        if(!CanCallFunction())
            return;

        FenvirioSDK.Core.initCore();
    }

    public static void SetUserInfo()
    {
        if (!CanCallFunction())
            return;

        // The numeric user number and key are converted to strings, while branch code and server
        // id are passed as they are stored on Root.
        FenvirioSDK.Core.setUserInfo(Root.Instance.FenvirioUserNo.ToString(),
                                            Root.Instance.UserInfo.Nickname,
                                            Root.Instance.BranchCode,
                                            Root.Instance.ServerID,
                                            Root.Instance.UserInfo.Key.ToString());
    }

    public static void InitUserInfo()
    {
        if (!CanCallFunction())
            return;

        // Sends blank values in the same five-argument order as SetUserInfo: empty number and
        // nickname, zero branch and server, and a "0" key.
        FenvirioSDK.Core.setUserInfo(string.Empty,
                                            string.Empty,
                                            0,
                                            0,
                                            "0");
    }

    public static void ResetLanguage()
    {
        if (!CanCallFunction())
            return;
        
        FenvirioSDK.Core.setLanguage(Root.Instance.GetLanguage());
    }

    public static void AuthInit()
    {
        if (!CanCallFunction())
            return;

		// Each auth view below follows the same pattern: make the SDK call, then re-hide the
		// navigation bar if a disableSystemUI component is present; a null component skips only
		// that second step.
		FenvirioSDK.Auth.initAuth();
        if(Root.Instance.disableSystemUI != null)
            Root.Instance.disableSystemUI.DisableNavUI();
    }

    public static void CheckAutoLogin()
    {
        if (!CanCallFunction())
            return;

		FenvirioSDK.Auth.checkAutoLogin();
        if(Root.Instance.disableSystemUI != null)
            Root.Instance.disableSystemUI.DisableNavUI();
    }

    public static void ShowloginView()
    {
        if (!CanCallFunction())
            return;

        FenvirioSDK.Auth.showLoginView();
        if(Root.Instance.disableSystemUI != null)
            Root.Instance.disableSystemUI.DisableNavUI();
    }

    public static void ShowGuestLoginView()
    {
        if (!CanCallFunction())
            return;

        FenvirioSDK.Auth.showGuestLoginView();
        if(Root.Instance.disableSystemUI != null)
            Root.Instance.disableSystemUI.DisableNavUI();
    }

    public static void ShowConvertMember()
    {
        if (!CanCallFunction())
            return;

        FenvirioSDK.Auth.showConvertMember();
        if(Root.Instance.disableSystemUI != null)
            Root.Instance.disableSystemUI.DisableNavUI();
    }
    public static void ShowMyInfoWebView()
    {
        if(!CanCallFunction())
            return;

        FenvirioSDK.Auth.showMyInfoWebView();
        if(Root.Instance.disableSystemUI != null)
            Root.Instance.disableSystemUI.DisableNavUI();
    }
	public static void Logout()
    {
        if(!CanCallFunction())
            return;

        Debug.Log("Logout");
		// Unlike the auth view calls above, logout does not re-hide the navigation bar.
		FenvirioSDK.Auth.logout();
    }

    public static void InGameInit()
    {
        if (!CanCallFunction())
            return;

        // Performs the same two setups as InitFloatingMenu and InitExitPopup in one call, with the
        // same (0, 40) floating menu arguments.
        FenvirioSDK.InGameSP.initFloatingMenu(0, 40);
        FenvirioSDK.InGameSP.initExitPopup();
    }
    public static void InitExitPopup()
    {
        if(!CanCallFunction())
            return;

        FenvirioSDK.InGameSP.initExitPopup();
    }

    public static void InitFloatingMenu()
    {
        if(!CanCallFunction())
            return;
        
        FenvirioSDK.InGameSP.initFloatingMenu(0, 40);
    }

    public static void InGameRequest()
    {
        if (!CanCallFunction())
            return;

        // The floating menu is hidden before its info is requested, the same order
        // RequestFloatingMenu uses; the exit popup info is then requested as in RequestExitPopup.
        FenvirioSDK.InGameSP.hideFloatingMenu();
        FenvirioSDK.InGameSP.requestFloatingMenuInfo();
        FenvirioSDK.InGameSP.requestExitPopupInfo();
    }
    
    public static void RequestExitPopup()
    {
        if(!CanCallFunction())
            return;

        FenvirioSDK.InGameSP.requestExitPopupInfo();
        if(Root.Instance.disableSystemUI != null)
            Root.Instance.disableSystemUI.DisableNavUI();
    }

    public static void RequestFloatingMenu()
    {
        if(!CanCallFunction())
            return;
        
        FenvirioSDK.InGameSP.hideFloatingMenu();
        FenvirioSDK.InGameSP.requestFloatingMenuInfo();
    }
    
    public static void ShowAgreementView()
	{
        if (!CanCallFunction())
            return;

        FenvirioSDK.InGameSP.showAgreement();
    }

    public static void ShowFloatingMenu()
    {
        if (!CanCallFunction())
            return;

        // While NetworkManager.isReviewServer is true the floating menu is never shown, even on a
        // supported platform.
        if (NetworkManager.isReviewServer)
            return;

        FenvirioSDK.InGameSP.showFloatingMenu();
    }

    public static void HideFloatingMenu()
    {
        if(!CanCallFunction())
            return;
        
        FenvirioSDK.InGameSP.hideFloatingMenu();
        if(Root.Instance.disableSystemUI != null)
            Root.Instance.disableSystemUI.DisableNavUI();
    }

    public static void ShowCoupon()
    {
        if (!CanCallFunction())
            return;

        FenvirioSDK.InGameSP.showCouponWebView();
    }

    public static void ShowCS()
    {
        if (!CanCallFunction())
            return;

        FenvirioSDK.InGameSP.showWebViewWithTitle("http://support.example/cs/MobCustomSvc.aspx?G_Code=71",Localization.Localize("WEBVIEW_TITLE_SUPPORT"));
    }
    
    public static void ShowNotice()
    {
        if (!CanCallFunction())
            return;
        
        FenvirioSDK.InGameSP.showNoticeWebView();
    }

    public static void ShowFullBanner()
    {
        if (!CanCallFunction())
            return;

        // The common UI's banner back collider is switched on before the SDK banner opens, so it
        // is already active when the banner appears.
        Root.Instance.CommonUIManager.OnBannerBackCollider(true);
        FenvirioSDK.InGameSP.showFullBanner("F");
    }

    public static void ShowExitPopup()
    {
        if (!CanCallFunction())
            return;

        FenvirioSDK.InGameSP.showExitPopup();
    }

    public static void ShowOfferWall()
    {
        FenvirioSDK.InGameSP.showOfferWall();
    }

    public static void PayInit()
    { 
        if (!CanCallFunction())
            return;

        FenvirioSDK.Pay.initPay();
    }

    public static void Pay(string itemID,string itemInfo,string itemOption)
    {
        if (!CanCallFunction())
            return;

		// The three strings are forwarded unchanged; the SDK's pay initialisation is done
		// separately by PayInit.
		FenvirioSDK.Pay.pay(itemID, itemInfo, itemOption);
    }

    public static void SetEventPush()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // Only the Android branch makes a call, registering with GCM; no other setting is
            // applied here.
            FenvirioSDK.Push.registerGCM("YOUR_GCM_SENDER_ID");
        }
    }

    public static void SetEventPushAndroid()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // After registering, the stored PushAlarm preference decides whether push is switched
            // on or off, through the same wrappers the settings screen can call.
            FenvirioSDK.Push.registerGCM("YOUR_GCM_SENDER_ID");

            if (SettingPrefs.Instance.PushAlarm)
                EventPushOn();
            else
                EventPushOff();
        }
    }

    public static void SetEventPushIOS()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    public static void EventPushOn()
    {
        if(!CanCallFunction())
            return;

        // The push token is read from the SDK at call time, so the update uses whatever token is
        // current at that moment. EventPushOff and EventPushUpdate follow the same pattern with
        // false or the given flag.
        FenvirioSDK.Push.updateFenvirioPush(FenvirioSDK.Push.getPushToken(), true);
    }

    public static void EventPushOff()
    {
        if (!CanCallFunction())
            return;

        FenvirioSDK.Push.updateFenvirioPush(FenvirioSDK.Push.getPushToken(), false);
    }

    public static void EventPushUpdate(bool isOn)
    {

        if (!CanCallFunction())
            return;

        FenvirioSDK.Push.updateFenvirioPush(FenvirioSDK.Push.getPushToken(), isOn);
    }


#region GPGS
    /// <summary>
    /// Set to false by InitGPGS, to the login result by LoginCallBackGPGS and back to false by
    /// LogoutGPGS.
    /// </summary>
    public static bool GPGSLogin{ get; set;}

    public static void InitGPGS()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }
        Debug.Log("InitializeGPGS");
        GPGSLogin = false;
        // Activation makes Play Games the active Social platform. LoginGPGS and LogoutGPGS rely on
        // this having happened first.
        PlayGamesPlatform.Activate();
    }

    public static void LoginGPGS()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }

		// Authentication starts only when no user is signed in; a second call while authenticated
		// just logs an error. The result is routed to LoginCallBackGPGS.
		if(!Social.localUser.authenticated)
		{
            Debug.Log ("LoginGPGS");
            Social.localUser.Authenticate((bool result) => {LoginCallBackGPGS(result);});
		}
		else
		{
            Debug.LogError ("There is already a login!!");
		}
    }

    public static void LoginCallBackGPGS(bool result)
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }

        // On success the accepted quests are fetched, so GoogleAcceptQuests starts filling only
        // after a successful login. GPGSLogin records the result in both cases.
        if(result)
        {
            Debug.Log("LoginGPGS Success");
            LoadAcceptQuestsGPGS();
        }
        else
        {
            Debug.LogError("LoginGPGS Fail!!!!");
        }

        GPGSLogin = result;
    }

    public static void LogoutGPGS()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }
		if(Social.localUser.authenticated)
		{
			Debug.Log ("LogoutGPGS");
            ((PlayGamesPlatform)Social.Active).SignOut();
            GPGSLogin = false;
		}
		else
		{
            Debug.LogError ("This login is not!!");
			return;
		}
    }

    public static Texture2D GetImageGPGS()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return null;
        }

        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return null;
        }
        // Returns null in three cases: not Android, not a GooglePlay build, or no authenticated
        // user. GetNameGPGS follows the same rules for the user name.
        if(Social.localUser.authenticated)
        {
            Debug.Log("GetImageGPGS");
            return Social.localUser.image;
        }
        else
        {
            Debug.LogError ("This login is not!!");
            return null;
        }
    }

    public static string GetNameGPGS()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return null;
        }
        
        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return null;
        }
        if(Social.localUser.authenticated)
        {
            Debug.Log("GetNameGPGS");
            return Social.localUser.userName;
        }
        else
        {
            Debug.LogError ("This login is not!!");
            return null;
        }
    }

    public static void ShowAchievementGPGS()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        
        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }
        
        Debug.Log("ShowAchievementGPGS");
        // Opens the Social achievements UI with no authentication check of its own;
        // ShowLeaderboardGPGS does the same for leaderboards.
        Social.ShowAchievementsUI();
    }
    
    public static void ShowLeaderboardGPGS()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        
        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }
        
        Debug.Log("ShowLeaderboardGPGS");
        Social.ShowLeaderboardUI();
    }

    public static void LoadAcceptQuestsGPGS()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        
        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }
        
        Debug.Log("LoadAcceptQuestsGPGS");
        var handleQuestsClaimed = ((IQuestsClient) (PlayGamesPlatform.Instance.Quests));
        // The fetch reads from the network only and selects only quests the player has already
        // accepted.
        int dataSource = (int) DataSource.ReadNetworkOnly;
        int questSelectFilter = (int) QuestFetchFlags.Accepted;
        if(MilestonesClaimedDelegate == null)
        {
            // For each returned quest, its milestone's event id is appended to GoogleAcceptQuests.
            // The response status is not inspected, and the list is appended to without being
            // cleared first.
            MilestonesClaimedDelegate = (status, listQuest) =>
            {
                Debug.Log("listQuestSount : " + listQuest.Count);
                foreach (var quest2 in listQuest)
                {
                    Debug.Log("AcceptQuests : " + quest2.Milestone.EventId);
                    Root.Instance.UserInfo.GoogleAcceptQuests.Add(quest2.Milestone.EventId);
                }
            };
        }
        handleQuestsClaimed.FetchMatchingState((DataSource) dataSource,
                                                (QuestFetchFlags) questSelectFilter,
                                                MilestonesClaimedDelegate);
    }

    public static void ShowQuestGPGS()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        
        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }

        Debug.Log("ShowQuestGPGS");
        var handleQuestsClaimed = ((IQuestsClient) (PlayGamesPlatform.Instance.Quests));

        if(questCallBackDelegate == null)
        {
            // Only two UI results trigger work: accepting a quest goes to AcceptQuest, and
            // claiming a milestone goes to ClaimMilestone. Every result is logged.
            questCallBackDelegate = (result, quest, milestone) =>
            {
                 Debug.Log("Quest Result : " + result);
                if (result == QuestUiResult.UserRequestsQuestAcceptance)
                {
                    Debug.Log("quest Accept start!!");
                    AcceptQuest(quest);
                }
                if(result == QuestUiResult.UserRequestsMilestoneClaiming)
                {
                    Debug.Log("quest Clear start!!");
                    ClaimMilestone(milestone);
                }
            };
        }
        handleQuestsClaimed.ShowAllQuestsUI(questCallBackDelegate);
    }

    /// <summary>
    /// This method makes no platform or store check itself. It is reached from the quest UI
    /// callback, which already passed those checks.
    /// </summary>
    public static void AcceptQuest(IQuest toAccept)
    {
        Debug.Log("Quest toAccept : " + toAccept.Name);
        var handleQuestsClaimed = ((IQuestsClient) (PlayGamesPlatform.Instance.Quests));
        
        if(acceptDelegate == null)
        {
            acceptDelegate = (status, quest) => 
            {
                 Debug.Log("Quests.Accept Call : " + quest.Name + status);
                // Only a Success status adds the quest's milestone event id, making that quest
                // eligible for IncrementEvent. Any other status just logs an error.
                if(status == QuestAcceptStatus.Success)
                {
                    Debug.Log("quest Accept!!");
                    Root.Instance.UserInfo.GoogleAcceptQuests.Add(quest.Milestone.EventId);
                }
                else
                {
                    Debug.LogError("quest Accept Fail!!!");
                }
            };
        }
        handleQuestsClaimed.Accept(toAccept, acceptDelegate);
    }

    public static void ClaimMilestone(IQuestMilestone toClaim)
    {
        Debug.Log("Quest toClaim : " + toClaim.CompletionRewardData);
        var handleQuestsClaimed = ((IQuestsClient) (PlayGamesPlatform.Instance.Quests));
        
        if(claimDelegate == null)
        {
            claimDelegate = (status, quest, milestone) => 
            {
                if(status == QuestClaimMilestoneStatus.Success)
                {
                    // On a successful claim, a GoogleQuest completion with count 1 is built for
                    // the milestone's event id and sent. The id is then removed from
                    // GoogleAcceptQuests so IncrementEvent no longer advances it.
                    string checkCompletion = CompletionHelper.checkCompletion(ECompletionType.GoogleQuest, milestone.EventId, 1);
                    CompletionHelper.Send(checkCompletion);
                    Root.Instance.UserInfo.GoogleAcceptQuests.Remove(milestone.EventId);
                    Debug.Log("quest Clear!!");
                }
                else
                {
                    Debug.LogError("quest Clear Fail!!!");
                }
            };
        }
        handleQuestsClaimed.ClaimMilestone(toClaim, claimDelegate);
    }

    /// <summary>
    /// With the default 100.0, Unity's Social API treats the achievement as fully unlocked; smaller
    /// values report partial progress. The result is only logged.
    /// </summary>
    public static void PostingAchievement(string pID, float proccessPercentage = 100.0f)
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }

        Social.ReportProgress(pID, proccessPercentage, (bool success) => 
        {
            if(success)
            {
                Debug.Log("PostingAchievement Success!! " + proccessPercentage);
            }
            else
            {
                Debug.LogError("PostingAchievement Error!! " + proccessPercentage);
            }
        });
    }


    public static void PostingScoreToLeaderboard(EGoogleLeaderboardType type, int score)
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }

        // The score is widened to long because Social.ReportScore takes a long. The leaderboard id
        // is looked up from the enum type.
        long scoreL = (long)score;
        string id = GameHelper.GetLeaderboardIDByGoogleLeaderboardType(type);

        if(activityCallback == null)
        {
            activityCallback = (bool success) => {
                    if (success) {
                        Debug.Log("ReportScore Success!!");
                    } else {
                        Debug.LogError("ReportScore Error!!!");
                    }
                };
        }
        Social.ReportScore(scoreL, id, activityCallback);
    }

    public static void IncrementEvent(ECompletionType completionType, int step)
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if(Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            return;
        }

        Debug.Log("CheckEvent!!");
        // Every accepted quest event whose key maps to the given completion type is incremented,
        // so two accepted keys of the same type each advance by step. The int step is cast to
        // uint, so callers pass non-negative values; in an unchecked context -1 would become
        // 4294967295.
        foreach(string key in Root.Instance.UserInfo.GoogleAcceptQuests)
        {
            if(GameHelper.GetCompletionTypeByGoogleQuest(key) == completionType)
            {
                Debug.Log("IncrementEvent!!");
                PlayGamesPlatform.Instance.Events.IncrementEvent(key, (uint)step);
            }
        }
    }
    #endregion
}
