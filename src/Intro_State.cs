/*
 * Drives the intro scene as a state machine over State: config and maintenance check, environment
 * request, asset-bundle patch, game-data patch, authentication, server pick, login and a final
 * touch-to-start wait. Each OnState_ coroutine either moves on itself with ChangeState or loops on
 * IsNotChangedState until a network callback, message-box callback or messenger event elsewhere in
 * the class changes the state. configInfos, dataFileName, checkLoading and the UI fields are
 * shared between these coroutines and the callbacks. Start creates configInfos before StartFSM,
 * and the maintenance state needs it.
 */
using System;
using System.Collections;
using UnityEngine;
public partial class Intro : FSM<Intro.State>
{
    public enum State
    {
        INTRO,                      // 초기화
        MAINTENANCE,                // 점검
        NETWORK_GET_CDN_INFOS,      // cdn
        NETWORK_GET_ENVIRONMENT_INFOS, // 최신 param get (서버에서 리턴해주는 값으로 클라 세팅)
        PATCH_ASSETBUNDLE,          // 에셋번들 패치
        PATCH_DATA,                 // 게임 데이터 패치
        AUTH,                       // 인증
        SELECT_SERVER,              // 서버 선택
        LOGIN,                      // 로그인 처리
        READY,                      // 패치 후 대기
        ERROR,                      // 에러처리
    }

    /// <summary>
    /// Shown when SDK authentication fails and hidden once authentication completes.
    /// </summary>
    public UIAuth uiAuth = null;
    public UIDownloadState downloadState = null;
    /// <summary>
    /// Second progress line, which shows the percentage during the bundle download.
    /// </summary>
    public UIDownloadState downloadState2 = null;
    public UIManager introUIManager = null;
    public GameObject loadingToon = null;
    /// <summary>
    /// Gates OnClickTouchScreen; Start clears it and OnReadyIntro sets it.
    /// </summary>
    public bool isReady = false;
    /// <summary>
    /// Ensures the loading animation is switched on only once, on the first download frame for a
    /// new user.
    /// </summary>
    protected bool showLoadingToon = false;

    private bool isFinishTweenDownloadState = false;

    private void Awake()
    {
    }

    /// <summary>
    /// Resets the flags and the config before StartFSM, so a fresh run starts with maintenance at
    /// -1. The device unique identifier becomes the channel user id sent with the environment and
    /// login requests.
    /// </summary>
    private void Start()
    {
        isReady = false;
        isFinishTweenDownloadState = false;
        configInfos = new ConfigInfos();
        Root.Instance.ChannelUserID = SystemInfo.deviceUniqueIdentifier;
        Debug.Log("Intro::Start()");
        NetworkManager.Enable();
        StartFSM();
    }

    /// <summary>
    /// Each listener added here is removed in OnDisable, so messenger events such as OnReadyState
    /// and the download results reach this instance only while it is enabled.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener("OnCreateNewCharacter", OnCreateNewCharacter);
        Messenger.AddListener("OnReadyState", OnReadyState);
        Messenger<string>.AddListener("OnStartDownload", OnStartDownload);
        Messenger<string>.AddListener("OnCompletedDownload", OnCompletedDownload);
        Messenger<string>.AddListener("OnFailedDownload", OnFailedDownload);
        GameDataManager.Instance.Load();
        NetworkManager.Enable();
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("OnCreateNewCharacter", OnCreateNewCharacter);
        Messenger.RemoveListener("OnReadyState", OnReadyState);
        Messenger<string>.RemoveListener("OnStartDownload", OnStartDownload);
        Messenger<string>.RemoveListener("OnCompletedDownload", OnCompletedDownload);
        Messenger<string>.RemoveListener("OnFailedDownload", OnFailedDownload);
    }

    /// <summary>
    /// Waits a fixed 5.5 seconds after Facebook init before moving to MAINTENANCE. Without asset
    /// bundles the common UI is loaded here; with them it is loaded during PATCH_ASSETBUNDLE.
    /// </summary>
    private IEnumerator OnState_INTRO()
    {
        NetworkManager.Enable();
        CallFBInit();

        if (!Root.Instance.buildSettings.useAssetBundle)
        {
            yield return StartCoroutine(SceneManager.Instance.LoadCommonUI());
        }

        Root.IsVisitUser = false;

        yield return new WaitForSeconds(5.5F);
        ChangeState(State.MAINTENANCE);
        downloadState.gameObject.SetActive(true);
        downloadState.Set(Localization.instance.Get("UI_LABEL_UPDATE_CHECK"), 0);
        downloadState2.Set(string.Empty, 0);
        yield return null;
    }

    private IEnumerator OnState_MAINTENANCE()
    {
        // 설정 값 설정해주는 함수 호출
        Root.Instance.LoadBuildSettings();

        // The config is fetched from the current ApiServerUrl, and the ip it contains then
        // replaces ApiServerUrl for all later requests.
        yield return StartCoroutine(DownloadConfig(NetworkManager.Instance.ServerProperty.ApiServerUrl));

        NetworkManager.Instance.ServerProperty.ApiServerUrl = configInfos.ip;
        Debug.Log(configInfos.maintenance + " : " + configInfos.time);
        Root.Instance.SetNewUserState(ENewUserState.GetCDNInfo, string.Empty, string.Empty);

        // A maintenance value of 0 continues. -1 is the default, which remains when DownloadConfig
        // hit an error, and shows the failed-update message. Any other value shows the inspection
        // message with the time window, e.g. 02:00~06:00.
        if (configInfos.maintenance == 0)
        {
            ChangeState(State.NETWORK_GET_CDN_INFOS);
        }
        else
        {
            if (configInfos.maintenance == -1)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_UPDATE_FAILED", "CONFIRM", OnMessageBoxCallback_GoTitle);
            }
            else
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", string.Format(Localization.instance.Get("ERROR_LOGIN_UNDER_INSPECTION"), configInfos.time), "CONFIRM", OnMessageBoxCallback_GoTitle);
            }
            // The coroutine never ends here; leaving this state depends on the message-box
            // callback, which calls NetworkManager.Instance.ReturnToIntro.
            while (true)
            {
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// No request is made here; this state only updates the step label and passes on.
    /// </summary>
    private IEnumerator OnState_NETWORK_GET_CDN_INFOS()
    {
        downloadState.Set(string.Format(Localization.instance.Get("UI_LABEL_UPDATE_GET_CDN"), 2, 8), 0);
        ChangeState(State.NETWORK_GET_ENVIRONMENT_INFOS);
        yield return null;
    }

    private IEnumerator OnState_NETWORK_GET_ENVIRONMENT_INFOS()
    {
        downloadState.Set(string.Format(Localization.instance.Get("UI_LABEL_UPDATE_GET_ENVIRONMENT"), 3, 8), 0);

        yield return null;
        NetworkManager.Instance.Call(OnNetworkCallback_GetEnvironmentInfos, "GlobalService.getEnvironmentInfos",
                Root.Instance.ChannelUserID,
                Root.Instance.buildSettings.storeType.ToString().ToLower(),
                Root.Instance.GetLanguage(),
                Root.Instance.buildSettings.bundleVersion);

        // The wait ends when the environment callback or the patch prompt changes the state.
        while (IsNotChangedState)
        {
            yield return null;
        }
    }

    /// <summary>
    /// When the build uses asset bundles, this patches them while reporting progress and new-user
    /// milestones, then loads the common UI level. Without asset bundles it goes straight to the
    /// scene-error check.
    /// </summary>
    private IEnumerator OnState_PATCH_ASSETBUNDLE()
    {
        UISlider downloadingBar = introUIManager.GetSlider("Downloading");
        downloadingBar.gameObject.SetActive(true);
        int downloadProgressState = 0;
        if (Root.Instance.buildSettings.useAssetBundle)
        {
            Root.Instance.SetNewUserState(ENewUserState.StartDownload, NetworkManager.Instance.ServerProperty.PatchAssetBundleUrl, string.Empty);
            XSAssetBundleManager.Instance.StartPatch(NetworkManager.Instance.ServerProperty.PatchAssetBundleUrl);

            while (!XSAssetBundleManager.Instance.isCompletePatch)
            {
                // A paused patch restarts the whole intro from INTRO. A failed patch only waits,
                // taking an extra frame each turn, until the patch state changes.
                if (XSAssetBundleManager.Instance.currentPatchState == XSAssetBundle.Patch.State.Paused)
                {
                    ChangeState(State.INTRO);
                    yield break;
                }
                else if (XSAssetBundleManager.Instance.currentPatchState == XSAssetBundle.Patch.State.FailToPatch)
                {
                    yield return null;
                }
                else if (XSAssetBundleManager.Instance.currentPatchState < XSAssetBundle.Patch.State.DownLoading)
                {
                    downloadState.Set(string.Format(Localization.instance.Get("UI_LABEL_UPDATE_BUILD_ASSETBUNDLE"), 4, 8), 0);
                }
                else if (XSAssetBundleManager.Instance.currentPatchState == XSAssetBundle.Patch.State.DownLoading)
                {
                    string progress = string.Format(Localization.instance.Get("UI_LABEL_UPDATE_ASSETBUNDLE"), XSAssetBundleManager.Instance.progressCountOfDownloadBundles);
                    downloadState.Set(progress, XSAssetBundleManager.Instance.totalProgressOfDownloadBundles);
                    if (SettingPrefs.Instance.IS_NEWUSER == 1)
                    {
                        if (downloadProgressState == 0 && !showLoadingToon)
                        {
                            loadingToon.SetActive(true);
                            showLoadingToon = true;
                        }
                    }

                    // Milestones are reported in order through downloadProgressState 0..5, and the
                    // else-if chain allows at most one per frame. If progress jumps from 0 to 0.9,
                    // Downloading1 is sent in this frame, Downloading10 in the next, and so on
                    // until Downloading80 in the fifth frame.
                    if (downloadProgressState == 0 && XSAssetBundleManager.Instance.totalProgressOfDownloadBundles >= 0.01f)
                    {
                        Root.Instance.SetNewUserState(ENewUserState.Downloading1, string.Empty, string.Empty);
                        downloadProgressState = 1;
                    }
                    else if (downloadProgressState == 1 && XSAssetBundleManager.Instance.totalProgressOfDownloadBundles >= 0.1f)
                    {
                        Root.Instance.SetNewUserState(ENewUserState.Downloading10, string.Empty, string.Empty);
                        downloadProgressState = 2;
                    }
                    else if (downloadProgressState == 2 && XSAssetBundleManager.Instance.totalProgressOfDownloadBundles >= 0.3f)
                    {
                        Root.Instance.SetNewUserState(ENewUserState.Downloading30, string.Empty, string.Empty);
                        downloadProgressState = 3;
                    }
                    else if (downloadProgressState == 3 && XSAssetBundleManager.Instance.totalProgressOfDownloadBundles >= 0.5f)
                    {
                        Root.Instance.SetNewUserState(ENewUserState.Downloading50, string.Empty, string.Empty);
                        downloadProgressState = 4;
                    }
                    else if (downloadProgressState == 4 && XSAssetBundleManager.Instance.totalProgressOfDownloadBundles >= 0.8f)
                    {
                        Root.Instance.SetNewUserState(ENewUserState.Downloading80, string.Empty, string.Empty);
                        downloadProgressState = 5;
                    }
                    // The percentage is truncated, e.g. progress 0.257 shows 25%.
                    downloadState2.Set(string.Format("{0}%", (int)(XSAssetBundleManager.Instance.progressOfDownloadBundles*100f)), XSAssetBundleManager.Instance.progressOfDownloadBundles);
                }

                yield return null;
            }

            downloadState.Set(Localization.instance.Get("UI_LABEL_UPDATE_INITIALIZE_ASSETBUNDLE"), 0);
            downloadState2.Set(string.Empty, 1);
            // Downloading100 is recorded once the patch reports complete, before the level load
            // starts.
            Root.Instance.SetNewUserState(ENewUserState.Downloading100, string.Empty, string.Empty);

            StartCoroutine((XSAssetBundleManager.Instance.LoadLevel("77.CommonUI", true)));
            while (!XSAssetBundleManager.Instance.isCompletedLoadLevel("77.CommonUI"))
            {
                downloadState.Set(Localization.instance.Get("UI_LABEL_UPDATE_INITIALIZE_ASSETBUNDLE"), XSAssetBundleManager.Instance.progressOfLoadLevel("77.CommonUI"));
                yield return null;
            }
            loadingToon.SetActive(false);
        }

        // A non-empty SceneManager.HasError is recorded with the user state and sends the machine
        // to ERROR; otherwise game data is patched next.
        if (SceneManager.HasError.Length > 0)
        {
            Root.Instance.SetNewUserState(ENewUserState.Downloading100, SceneManager.HasError, string.Empty);
            ChangeState(State.ERROR);
        }
        else
        {
            ChangeState(State.PATCH_DATA);
        }
        yield return null;
    }

    private string dataFileName = string.Empty;

    private IEnumerator OnState_PATCH_DATA()
    {
        Root.Instance.SetNewUserState(ENewUserState.CompletedDownload, string.Empty, string.Empty);
        UISlider downloadingBar = introUIManager.GetSlider("Downloading");
        downloadingBar.gameObject.SetActive(true);
        downloadState.Set(string.Format(Localization.instance.Get("UI_LABEL_UPDATE_DOWNLOADING"), 5, 8), 0);

        // Local game data skips the download and goes straight to AUTH. On Dev2, Staging and
        // Production this only logs an error and still proceeds.
        if (Root.Instance.buildSettings.gameDataFrom == BuildSettings.GameDataDownloadType.Local)
        {
            if ((Root.Instance.buildSettings.serverType == BuildSettings.ServerType.Dev2) ||
                (Root.Instance.buildSettings.serverType == BuildSettings.ServerType.Staging) ||
                (Root.Instance.buildSettings.serverType == BuildSettings.ServerType.Production))
            {
                Debug.LogError(string.Format("Check your game data. You are using the game data in local!!"));
            }
            GameHelper.LoadLocalDatabase();
            FenvirioSDKManager.AuthInit();
            ChangeState(State.AUTH);
        }
        else
        {
            // The loop shows download progress until a state change, which OnCompletedDownload
            // makes after loading the file.
            string downloadUrl = NetworkManager.Instance.ServerProperty.PatchGameDataUrl + "/" + dataFileName;
			StartCoroutine(RenvanixDownloadManager.Instance.Download(downloadUrl, false));
            while (IsNotChangedState)
            {
                float progress = RenvanixDownloadManager.Instance.GetProgress(downloadUrl);
                downloadState.Set(string.Format(Localization.instance.Get("UI_LABEL_UPDATE_DOWNLOADING"), 5, 8), progress);
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// On mobile, this waits for SDK auth init while it reports Loading, polling about every 0.1
    /// seconds. The checkLoading field forces Fail once it exceeds 5, i.e. on the sixth poll when
    /// it starts at 0.
    /// </summary>
    private IEnumerator OnState_AUTH()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log(FenvirioSDKManager.authInitState.ToString());
            while(FenvirioSDKManager.authInitState == FenvirioSDKManager.eAuthInitState.Loading)
            {
                yield return new WaitForSeconds(.1f);

                ++checkLoading;
                if(checkLoading > 5)
                {
                    FenvirioSDKManager.authInitState = FenvirioSDKManager.eAuthInitState.Fail;
                    break;
                }

                yield return null;
            }

            if (FenvirioSDKManager.authInitState == FenvirioSDKManager.eAuthInitState.Success)
            {
                FenvirioSDKManager.authComplete = true;
            }
            else if (FenvirioSDKManager.authInitState == FenvirioSDKManager.eAuthInitState.Fail)
            {
                // On failure the auth UI is shown; the loop below then waits until authComplete
                // turns true and hides it again.
                uiAuth.gameObject.SetActive(true);
            }
        }

        // On other platforms the wait starts here directly, so authComplete has to be set
        // elsewhere before SELECT_SERVER is reached.
        while (IsNotChangedState)
        {
            if (FenvirioSDKManager.authComplete)
            {
                uiAuth.gameObject.SetActive(false);
                ChangeState(State.SELECT_SERVER);
                break;
            }

            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Uses the branch and server from the first server entry of the config XML; no choice is
    /// offered.
    /// </summary>
    private IEnumerator OnState_SELECT_SERVER()
    {
        Root.Instance.SetNewUserState(ENewUserState.CompletedAuthFenvirio, string.Empty, string.Empty);

        Root.Instance.ServerID = configInfos.serverID;
        Root.Instance.BranchCode = configInfos.branchCode;

        ChangeState(State.LOGIN);
        yield return null;
    }

    private IEnumerator OnState_LOGIN()
    {
        downloadState.Set(string.Format(Localization.instance.Get("UI_LABEL_UPDATE_LOGIN"), 8, 8), 1);

        // The login request carries the data version and the chosen server and branch.
        // OnNetworkCallback_Login starts the reply chain that ends in OnReadyState and READY.
        NetworkManager.Instance.Call(OnNetworkCallback_Login, "LoginService.login",
            NetworkManager.Instance.ServerProperty.GlobalSessionID,
            Root.Instance.ChannelUserID,
            Root.Instance.buildSettings.storeType.ToString().ToLower(),
            Root.Instance.GetLanguage(),
            Root.Instance.buildSettings.bundleVersion,
            DatabaseHelper.dataVersion,
            Root.Instance.FenvirioUserID,
            Root.Instance.ServerID,
            Root.Instance.BranchCode,
            "buildDate(" + Root.Instance.buildSettings.buildDate + ")",
            DeviceHelper.deviceModel()
            );
		
        while (IsNotChangedState)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Final state: it waits until something changes the state, then ends the machine with EndFSM.
    /// </summary>
    private IEnumerator OnState_READY()
    {
        Root.Instance.CommonUIManager.HideServerLoading();
        UIWindowManager.Instance.OnShowUIWindow("TouchScreen", true);

        downloadState.Set(Localization.instance.Get("UI_LABEL_UPDATE_TOUCH"), 1);

        // downloadState.text may be null, so the tween component is added only when the label
        // exists.
        if(downloadState.text != null)
        {
            downloadState.text.gameObject.AddComponent<PlayTweenOnEnable>();
        }

        while(IsNotChangedState)
        {
            yield return null;
        }

        yield return null;

        EndFSM();
    }

    /// <summary>
    /// The error state has no exit of its own; it holds until another part of the code changes the
    /// state.
    /// </summary>
    private IEnumerator OnState_ERROR()
    {
        while(IsNotChangedState)
        {
            yield return null;
        }
    }
}
