/*
 * Loads the game's scenes and handles the Android back key. ChangeScene records the previous and
 * new scene names, broadcasts the change and starts LoadSceneLevel. LoadSceneLevel shows a fade or
 * a loading screen and loads the scene from asset bundles or with Application.LoadLevelAsync; in
 * bundle mode it also waits for the level to finish and unloads the previous scene's bundles. The
 * loading screen is hidden later by HideLoadingUI, which runs when an "OnLoadedSceneObject"
 * message arrives. Other coroutines add UI scenes additively, and Update walks an ordered list of
 * back-key handlers built in Awake, showing an exit popup when none of them takes the press.
 */
using UnityEngine;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;

[AddComponentMenu("Renvanix/Manager/SceneManager")]
public class SceneManager : MonoBehaviour
{
	/// <summary>
	/// Minimum time, in real seconds, that the loading screen stays up in HideLoadingUI and
	/// LoadScenario; it is measured with Time.realtimeSinceStartup, so Time.timeScale does not
	/// affect it.
	/// </summary>
	private const float MIN_LOADING_TIME = 1.0f;

	/// <summary>
	/// ChangeScene copies the old CurrentSceneName here before overwriting it, so this is null
	/// until the second call; LoadSceneLevel reads it to decide which scene's bundles to unload.
	/// </summary>
	public string PrevSceneNanme { get; private set; }
    /// <summary>
    /// Scene names carry numeric prefixes such as "04.Lobby" or "10.Play", and the checks below
    /// match them with StartsWith. The value is null until the first ChangeScene.
    /// </summary>
    public string CurrentSceneName { get; private set; }

    /// <summary>
    /// Holds the non-bundle load operation while LoadSceneLevel polls it, and is set back to null
    /// when that coroutine finishes.
    /// </summary>
    protected AsyncOperation sceneLoadingOperation;
	private static SceneManager instance = null;
	/// <summary>
	/// Real time at which LoadSceneLevel showed the loading screen; it stays 0 if it was never
	/// shown, so HideLoadingUI's minimum wait has already passed once realtime exceeds
	/// MIN_LOADING_TIME.
	/// </summary>
	protected float visibleLoadingTime = 0.0f;

    public static string HasError { get; set; }

    // 뒤로가기 버튼 처리 시, 팝업이 두번 뜨는 현상 
    public static bool ShowPopup { get; set; }

    /// <summary>
    /// Lazy lookup: returns the cached instance, otherwise finds one in the scene, otherwise
    /// creates "[Manager] Scene" and adds the component. Awake runs inside AddComponent while
    /// instance is still null, so the new object registers itself and builds the handler list.
    /// </summary>
    public static SceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SceneManager)) as SceneManager;

                if (instance == null)
                {
                    var go = new GameObject("[Manager] Scene");
                    // Only a manager created here is kept across loads; one found by
                    // FindObjectOfType is not marked here. Surviving matters because
                    // LoadSceneLevel keeps running as a coroutine on this object after
                    // LoadLevelAsync replaces the scene.
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<SceneManager>();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// A back-key handler returns true when it has consumed the press. Update calls them in array
    /// order, so earlier handlers win: common popups first, then opening-scene windows,
    /// visiting-user mode, lobby, and battle.
    /// </summary>
    private delegate bool CloseSceneUIs();
    /// <summary>
    /// Starts empty so that Update's loop does nothing until Awake fills it.
    /// </summary>
    private CloseSceneUIs[] closeSceneUIs = new CloseSceneUIs[0];

    private void Awake()
    {
        // Only the first manager, or the registered one, sets the statics and builds handlers. A
        // second SceneManager keeps the empty array and never reacts to the back key, but it is
        // not destroyed.
        if (instance == null || instance == this) {
            instance = this;
            HasError = string.Empty;
            ShowPopup = false;

            closeSceneUIs = new CloseSceneUIs[] {
                //1 menu
                delegate {
                    // The mission popup is checked before the common UI list, so it closes first
                    // when both are open.
                    if (UIMissionPopup.head != null && UIMissionPopup.head.activeSelf) {
                        UIMissionPopup.head.SetActive(false);
                        return true;
                    }

                    // List order is priority: the loop stops at the first entry that closes
                    // something.
                    string[] sceneUIs = { "MessageBox", "Message", "CharacterSimpleInfo", "ItemSimpleInfo", "OtherItemSimpleInfo", 
                        "Chatting", "AllyRequest", "DefeatPopup", "PackagePopupList", "NoticeGuerrillaShop", "NoticeRemindPopup", "LevelUpDialog" };

                    for (int i = 0, max = sceneUIs.Length; i < max; ++i) {
                        GameObject ui = Root.Instance.CommonUIManager.GetUI(sceneUIs[i]);
                        if (ui != null) {
                            // These three names are handled even when their root object is
                            // inactive. If their own condition fails, the loop just moves on and
                            // never reaches the generic activeSelf branch. For PackagePopupList,
                            // any active child counts as an open popup, and the response is to
                            // hide the top window.
                            if (ui.name == "PackagePopupList") {
                                for (int j = 0, childCount = ui.transform.childCount; j < childCount; ++j) {
                                    Transform child = ui.transform.GetChild(j);
                                    if (child != null && child.gameObject.activeSelf) {
                                        UIWindowManager.Instance.OnShowUIWindow(UIWindowManager.Instance.topWindowName, false);
                                        return true;
                                    }
                                }
                            }
                            else if (ui.name == "NoticeGuerrillaShop") {
                                // This entry tests UIGameNotice.current rather than the found
                                // object itself.
                                if (UIGameNotice.current != null && UIGameNotice.current.activeSelf) {
                                    UIGameNotice.current.SetActive(false);
                                    return true;
                                }
                            }
                            else if (ui.name == "LevelUpDialog") {
                                UILevelUpDialog levelUpDialog = ui.GetComponent<UILevelUpDialog>();
                                // A non-null active state means a dialog page is showing;
                                // SetActive("") clears it. Option uses the same pattern below.
                                if (levelUpDialog != null && levelUpDialog.state.GetActive() != null) {
                                    levelUpDialog.state.SetActive("");
                                    return true;
                                }
                            }
                            else if (ui.activeSelf) {
                                // A MessageBox is closed by simulating a button so that its own
                                // callbacks run: the first button when the two-button layout is
                                // shown, otherwise the single button. Without a MessageBox
                                // component the object is simply deactivated.
                                if (ui.name == "MessageBox") {
                                    MessageBox messageBox = ui.GetComponent<MessageBox>();
                                    if (messageBox != null) {
                                        if (messageBox.twoButton1.activeSelf) {
                                            ui.SendMessage("OnClickTwoButton1", SendMessageOptions.RequireReceiver);
                                        }
                                        else {
                                            ui.SendMessage("OnClickOneButton", SendMessageOptions.RequireReceiver);
                                        }

                                        return true;
                                    }
                                }

                                ui.SetActive(false);
                                return true;
                            }
                        }
                    }

                    return false;
                },
				//2 edit nick,edit character
				delegate {
                    // Only in scenes starting with "03.Openning": the first active window among
                    // CreateNickname and CharacterInfo receives OnClickBack.
                    if (isOpenningScene) {
						string[] extScenes = { "CreateNickname", "CharacterInfo" };
						for(int i =0 , max = extScenes.Length ; i< max; ++i) {
							UIWindow UI = UIWindowManager.Instance.GetUIWindow(extScenes[i]);
							if(UI != null && UI.gameObject.activeSelf) {
								UI.gameObject.SendMessage("OnClickBack", UI.gameObject, SendMessageOptions.RequireReceiver);
								return true;
							}
						}
					}
					return false;
				},
				//3 menu Visit User
				delegate {
					// In visiting-user mode the press is consumed on every path except a Guild top
					// window that cannot be found. Guild gets OnClickBack; otherwise an open
					// RatingStar popup is closed, else the top window is hidden. On
					// "LobbyVisitUser" itself, OnClickBackVisitUser is sent.
					if(Root.IsVisitUser) {
						if(UIWindowManager.Instance.topWindowName != "LobbyVisitUser"){
							if(UIWindowManager.Instance.topWindowName == "Guild") {
								UIWindow guildWindow = UIWindowManager.Instance.GetUIWindow(UIWindowManager.Instance.topWindowName);
								if(guildWindow != null) {
									guildWindow.gameObject.SendMessage("OnClickBack", guildWindow.gameObject, SendMessageOptions.RequireReceiver);
									return true;
								}
							}
							
							string[] scenes1 = {"RatingBoard"};
                            // exitUIObjs[i] lists the popup children searched for inside
                            // scenes1[i]; the two arrays are parallel and must keep the same
                            // length.
                            string[][] exitUIObjs = { new string[] { "RatingStar" } };
							
							for(int i=0, max = scenes1.Length; i<max; ++i) {
								UIWindow ui = UIWindowManager.Instance.GetUIWindow(scenes1[i]);
								if(ui != null && ui.gameObject.activeSelf) {
									Transform popup = GameObjectHelper.Search(ui.transform, "Popup");
									if(popup != null) {
										for(int j =0, count = exitUIObjs[i].Length; j < count; ++j) {
											Transform popupChildObj = GameObjectHelper.Search(popup, exitUIObjs[i][j]);
											
											if(popupChildObj != null && popupChildObj.gameObject.activeSelf) {
												popupChildObj.gameObject.SetActive(false);
												return true;
											}
										}
									}
								}
							}
							UIWindowManager.Instance.OnShowUIWindow(UIWindowManager.Instance.topWindowName, false);
							return true;
						}
						else {
							UILobbyMain uiLobbyMain = UIWindowManager.Instance.GetUIWindowComponent<UILobbyMain>("LobbyVisitUser");
							if(uiLobbyMain != null) {
								uiLobbyMain.gameObject.SendMessage("OnClickBackVisitUser", uiLobbyMain.gameObject, SendMessageOptions.RequireReceiver);
							}
							return true;
						}
					}
					return false;
				},
				//4 menu
				delegate {
                    // Before the tutorial is complete, or with no user info, this handler and the
                    // battle handler both return false. In that case the press reaches the exit
                    // popup unless an earlier handler took it.
                    if (Root.Instance.UserInfo == null || !Root.Instance.UserInfo.isCompleteTutorial)
                    {
                        return false;
                    }

                    // When a lobby window other than LobbyMain is on top, some windows get a
                    // chance to handle back themselves, then open inner popups are closed, then
                    // the window itself is hidden. On LobbyMain, only the Option and
                    // FriendRecommend panels are closed.
                    if (IsLobby())
                    {
                        if (UIWindowManager.Instance.topWindowName != "LobbyMain") {
                            // These windows run their own OnClickBack. If the window lookup
                            // returns null, the code falls through to the popup scan.
                            if(UIWindowManager.Instance.topWindowName == "Unit" || UIWindowManager.Instance.topWindowName == "MaterialCraft" || UIWindowManager.Instance.topWindowName == "Guild") {
                                UIWindow ui = UIWindowManager.Instance.GetUIWindow(UIWindowManager.Instance.topWindowName);
                                if(ui != null) {
                                    ui.gameObject.SendMessage("OnClickBack", ui.gameObject, SendMessageOptions.RequireReceiver);
                                    return true;
                                }
                            }
                            else if(UIWindowManager.Instance.topWindowName == "CharacterDetailInfo") {
                                UICharacterDetailInfo uiCharacterDetailInfo = UIWindowManager.Instance.GetUIWindowComponent<UICharacterDetailInfo>("CharacterDetailInfo");
                                
                                if(uiCharacterDetailInfo != null) {
                                    // The inventory sell panel is closed first. Otherwise an open
                                    // upgrade result is confirmed with OnClickOK and then hidden.
                                    // If neither is open, control falls through to the popup scan
                                    // and to hiding the window.
                                    if(uiCharacterDetailInfo.uiInventory != null && uiCharacterDetailInfo.uiInventory.uiMaterialSell.gameObject.activeSelf) {
                                        uiCharacterDetailInfo.uiInventory.uiMaterialSell.gameObject.SetActive(false);
                                        return true;
                                    }
                                    else if(uiCharacterDetailInfo.uiItem != null && uiCharacterDetailInfo.uiItem.uiUpgrade != null && uiCharacterDetailInfo.uiItem.uiUpgrade.uiUpgradeResult != null && uiCharacterDetailInfo.uiItem.uiUpgrade.uiUpgradeResult.gameObject.activeSelf) {
                                        uiCharacterDetailInfo.uiItem.uiUpgrade.uiUpgradeResult.gameObject.SendMessage("OnClickOK", uiCharacterDetailInfo.uiItem.uiUpgrade.uiUpgradeResult.gameObject, SendMessageOptions.RequireReceiver);
                                        uiCharacterDetailInfo.uiItem.uiUpgrade.uiUpgradeResult.gameObject.SetActive(false);
                                        return true;
                                    }
                                }
                            }
                            else if(UIWindowManager.Instance.topWindowName == "SelectRaid") {
                                UISelectRaid uiSelectRaid = UIWindowManager.Instance.GetUIWindowComponent<UISelectRaid>("SelectRaid");
                                
                                if(uiSelectRaid != null) {
                                    // From "SelectLevel", back returns to "SelectMode"; from any
                                    // other state the whole window is closed below.
                                    if(uiSelectRaid.state.GetActive() != null && uiSelectRaid.state.GetActive().name == "SelectLevel") {
                                        uiSelectRaid.state.SetActive("SelectMode");
                                        return true;
                                    }
                                }
                            }
                            else if(UIWindowManager.Instance.topWindowName == "ArenaWait") {
                                // While ArenaWait is on top this handler declines, leaving the
                                // press to the battle handler and then to the exit popup.
                                return false;
                            }
								
                            // Each window is searched for a "Popup" child and then for the named
                            // children in order. For example, an active "Reward" under Arena's
                            // Popup is hidden before "Rank" is looked at.
                            string[] scenes1 = { "Arena", "Raid", "SingleRaid", "TreasureIsland", "CollectionBook", "RatingBoard" };
                            string[][] exitUIObjs = { 
									   	new string[] { "Reward", "Rank", "Record", "SelectAlly" },
								   		new string[] { "SearchAlly", "InviteAlly", "SearchRaidParty", "Reward" },
								   		new string[] { "SelectEnterCharacter", "Reward" },
								   		new string[] { "ClearMessage", "TargetDeckInfo", "SelectEnterDeck", "RewardPopup" },
								   		new string[] { "StatInfo", "SkillDetailInfo", "RatingBoard" },
								   		new string[] { "RatingStar"}

								   };
								
								   for(int i=0, max = scenes1.Length; i<max; ++i) {
									   UIWindow ui = UIWindowManager.Instance.GetUIWindow(scenes1[i]);
									   if(ui != null && ui.gameObject.activeSelf) {
										   Transform popup = GameObjectHelper.Search(ui.transform, "Popup");
										   if(popup != null) {
											   for(int j =0, count = exitUIObjs[i].Length; j < count; ++j) {
												   Transform popupChildObj = GameObjectHelper.Search(popup, exitUIObjs[i][j]);

												   if(popupChildObj != null && popupChildObj.gameObject.activeSelf) {
													   popupChildObj.gameObject.SetActive(false); 
													   return true;
												   }
											   }
										   }
									   }
									}
                            // No inner popup was open, so the top window itself is hidden and the
                            // press counts as handled.
                            UIWindowManager.Instance.OnShowUIWindow(UIWindowManager.Instance.topWindowName, false);
                            return true;
                        }
                        else {
                            // In the Option panel, an open inner popup state is cleared first and
                            // the panel stays open; a second press then hides the panel.
                            string[] scenes2 = { "Option", "FriendRecommend" };
                            for (int i = 0, max = scenes2.Length; i < max; ++i) {
                                UIManager ui = Root.Instance.GetUIManager(scenes2[i]);
                                if (ui != null && ui.gameObject.activeSelf) {
									if(ui.name == "Option") {
										UIOption uiOption = ui.gameObject.GetComponent<UIOption>();
										if(uiOption != null && uiOption.popupState.GetActive() != null) {
											uiOption.popupState.SetActive("");
											return true;
										}
									}
                                    ui.gameObject.SetActive(false);
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                },
				//5 battle scene
				delegate {
                    if (Root.Instance.UserInfo == null || !Root.Instance.UserInfo.isCompleteTutorial)
                    {
                        return false;
                    }

                    // In a playable battle, back opens the in-battle menu of the first active
                    // battle UI manager. Otherwise an active result or defeat screen is sent
                    // OnClickHome.
                    if (isBattleScene && BattleSystem.Instance != null && BattleSystem.Instance.IsPlayableBattle) {
                        string[] scenes = { "ArenaMain", "RaidMain", "BattleMain", "TreasureMain", "SiegeMain"};
                        for (int i = 0, max = scenes.Length; i < max; ++i) {
                            UIManager ui = Root.Instance.GetUIManager(scenes[i]);
                            if (ui != null && ui.gameObject.activeSelf) {
                                ui.gameObject.SendMessage("OnClickMenu", ui.gameObject, SendMessageOptions.RequireReceiver);
                                return true;
                            }
                        }
                    }
                    else { //bug #6537 결과창 또는 패배창에서 back 클릭시, 로비로 돌아가지 않는 현상 (UIWIndow라서 승리시에도 게임 전에 열려있던 UI 설정대로 열림)
                        string[] scenes = { "BattleResult", "BattleDefeat" };
                        for (int i = 0, max = scenes.Length; i < max; ++i) {
                            UIManager ui = Root.Instance.GetUIManager(scenes[i]);
                            if (ui != null && ui.gameObject.activeSelf) {
                                if (ui.gameObject.name == "BattleResult" || ui.gameObject.name == "BattleDefeat") {
                                    ui.gameObject.SendMessage("OnClickHome", ui.gameObject, SendMessageOptions.RequireReceiver);
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
            };
        }
    }

    /// <summary>
    /// OnDisable removes the same two listeners, so disabling and re-enabling the component does
    /// not register them twice.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener("OnLoadedSceneObject", OnLoadedSceneObject);
        Messenger.AddListener("OnCompleteTutorial", CompleteTutorial);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("OnLoadedSceneObject", OnLoadedSceneObject);
        Messenger.RemoveListener("OnCompleteTutorial", CompleteTutorial);
    }

    /// <summary>
    /// Returns false in the lobby and in "02.Intro", and true for every other scene; for example,
    /// "10.PlayRaid" gives true.
    /// </summary>
    public bool NeedToRetry()
    {
        if (IsLobby() || CurrentSceneName == "02.Intro")
        {
            return false;
        }

        return true;
    }

    public bool IsLobby()
    {
        // Any scene whose name begins with "04.Lobby" counts as the lobby.
        return CurrentSceneName.StartsWith("04.Lobby");
    }

    public bool isOpenningScene
    {
        get
        {
            return CurrentSceneName.StartsWith("03.Openning");
        }
    }

    public bool isBattleScene
    {
        get
        {
            // Returns false before the first ChangeScene. "10.PlayRaid" also starts with
            // "10.Play", so raid scenes count as battle scenes too.
            return CurrentSceneName != null && CurrentSceneName.StartsWith("10.Play");
        }
    }

    public bool isBattleRaidScene
    {
        get
        {
            // Raid scenes are a subset of isBattleScene, checked by the longer prefix.
            return CurrentSceneName.StartsWith("10.PlayRaid");
        }
    }

    /// <summary>
    /// Adds "11.PlayUI" on top of the current scene. In bundle mode, LoadSceneLevel and
    /// HideLoadingUI wait for this scene instead of the battle scene, so its completion is what
    /// releases the loading screen in battle.
    /// </summary>
    public IEnumerator LoadPlayUI()
    {
        Messenger.Broadcast("ClearBGM", MessengerMode.DONT_REQUIRE_LISTENER);

        var scene = "11.PlayUI";
        if (Root.Instance.buildSettings.useAssetBundle)
        {
            yield return StartCoroutine(XSAssetBundleManager.Instance.LoadLevel(scene, true));
        }
        else
        {
            // The additive load keeps the current scene's objects; isDone is polled once per
            // frame.
            AsyncOperation async = Application.LoadLevelAdditiveAsync(scene);
            while (!async.isDone)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// In bundle mode, the bundle manager loads the scene. Otherwise the existing common UI and its
    /// spawn pool are destroyed immediately, before the additive load starts in the same frame, so
    /// that the reloaded copy does not end up alongside the old one.
    /// </summary>
    public IEnumerator LoadCommonUI()
    {
        var scene = "77.CommonUI";		
		
        if (Root.Instance.buildSettings.useAssetBundle)
        {
            yield return StartCoroutine(XSAssetBundleManager.Instance.LoadLevel(scene, true));
        }
        else
        {
			if(Root.Instance.CommonUIManager != null) {
				DestroyImmediate(Root.Instance.CommonUIManager.gameObject);
			}

			var pool = GameObject.Find("[SpawnPool] CommonUI");
			
			if(pool != null) {
				DestroyImmediate(pool);
			}

            AsyncOperation async = Application.LoadLevelAdditiveAsync(scene);
            while (!async.isDone)
            {
                yield return null;
            }
        }
    }

    public IEnumerator LoadTutorialUI()
    {
        var scene = "00.TutorialUI";

        AsyncOperation async = Application.LoadLevelAdditiveAsync(scene);
        // A null operation ends the coroutine at once instead of polling it.
        if (async == null) yield break;
        while (!async.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Shows the loading screen and loads "00.Scenario" only when ScenarioRoot.Instance is absent.
    /// In bundle mode the load coroutine is started without being awaited, and the loop below waits
    /// on it while driving the loading bar. The coroutine then waits for ScenarioRoot and the
    /// minimum time before activating the scenario and hiding the loading screen.
    /// </summary>
    public IEnumerator LoadScenario()
    {
        var name = "00.Scenario";
		float realTimeStartUp = Time.realtimeSinceStartup;
		Root.Instance.CommonUIManager.sceneLoading.gameObject.SetActive(true);
		
		if(ScenarioRoot.Instance == null) {
	        if (Root.Instance.buildSettings.useAssetBundle)
	        {
	            StartCoroutine(XSAssetBundleManager.Instance.LoadLevel(name, true));
	        }
	        else
	        {
	            AsyncOperation async = Application.LoadLevelAdditiveAsync(name);
	            while (!async.isDone)
	            {
	                yield return null;
	            }
	        }
		}

        if (Root.Instance.buildSettings.useAssetBundle)
        {
			UISlider loadingBar = Root.Instance.CommonUIManager != null ? Root.Instance.CommonUIManager.sceneLoading.loadingBar : null;
            while (!XSAssetBundleManager.Instance.isCompletedLoadLevel(name))
            {
				if(loadingBar != null) {
					loadingBar.sliderValue = XSAssetBundleManager.Instance.progressOfLoadLevel(name);
				}
				
                yield return null;
            }
        }
		
		// Both conditions must hold. For example, if the scenario is ready after 0.3 s, frames
		// keep yielding until 1.0 s has passed since realTimeStartUp.
		while(ScenarioRoot.Instance == null || Time.realtimeSinceStartup - realTimeStartUp < MIN_LOADING_TIME) {
			yield return null;
		}

		ScenarioRoot.Instance.gameObject.SetActive(true);
			Root.Instance.CommonUIManager.sceneLoading.gameObject.SetActive(false);
    }

    /// <summary>
    /// The names are updated before the broadcast and the load, so listeners and the scene checks
    /// already see the new scene while it loads. The method returns at once, and loading continues
    /// in the coroutine.
    /// </summary>
    public void ChangeScene(string scene, bool viewLoadingUI = false)
    {
        PrevSceneNanme = CurrentSceneName;
        CurrentSceneName = scene;

		if(Root.Instance.disableSystemUI != null) {
			Root.Instance.disableSystemUI.DisableNavUI();
		}
		
        // Listeners receive (previous, new); the previous name is null on the first change.
        Messenger<string, string>.Broadcast("OnChangeSceneLevel", PrevSceneNanme, scene, MessengerMode.DONT_REQUIRE_LISTENER);
        StartCoroutine(LoadSceneLevel(scene, viewLoadingUI));
    }

    protected IEnumerator LoadSceneLevel(string scene, bool viewLoadingUI = false)
    {
        FadeInOut fadeInOut = null;
        
        if (Root.Instance.CommonUIManager != null)
        {
            fadeInOut = Root.Instance.CommonUIManager.FadeInOut;
        }

        if (fadeInOut != null)
        {
            fadeInOut.enabled = true;
        }

        // Waiting to the end of the frame lets the enabled fade, or the newly shown loading
        // screen, render once before loading starts.
        yield return new WaitForEndOfFrame();

        // With the loading UI, the fade is turned off, the loading screen is shown with its bar at
        // 0, and visibleLoadingTime is stamped for HideLoadingUI's minimum wait.
        if (viewLoadingUI)
        {
            if (fadeInOut != null)
            {
                fadeInOut.enabled = false;
            }

            if (viewLoadingUI)
            {
                Root.Instance.CommonUIManager.sceneLoading.gameObject.SetActive(true);
                visibleLoadingTime = Time.realtimeSinceStartup;
                Root.Instance.CommonUIManager.sceneLoading.loadingBar.sliderValue = 0;
                yield return null;
            }
            yield return new WaitForEndOfFrame();
        }
        // The bundle load is started without being awaited; the wait happens in the polling loop
        // below.
        if (Root.Instance.buildSettings.useAssetBundle && XSAssetBundleData.isAssetBundleSceneByName(scene))
        {
            StartCoroutine(XSAssetBundleManager.Instance.LoadLevel(scene, false));            
        }
        else
        {
            sceneLoadingOperation = Application.LoadLevelAsync(scene);
            while (!sceneLoadingOperation.isDone)
            {
                yield return null;
            }
        }

        if (Root.Instance.buildSettings.useAssetBundle)
        {
			UISlider loadingBar = Root.Instance.CommonUIManager != null ? Root.Instance.CommonUIManager.sceneLoading.loadingBar : null;
			// Example: ChangeScene("10.PlayRaid") makes this loop wait for "11.PlayUI" rather than
			// "10.PlayRaid".
			string loadingSceneName = isBattleScene ? "11.PlayUI" : CurrentSceneName;
			
            while (!XSAssetBundleManager.Instance.isCompletedLoadLevel(loadingSceneName))
            {
				if(loadingBar != null) {
					loadingBar.sliderValue = XSAssetBundleManager.Instance.progressOfLoadLevel(loadingSceneName);
				}
				
                yield return null;
            }
			
			// #7207 메모리가 부족해지는 현상으로, 해당 씬이 로드되고 나면 이전씬을 메모리에서 언로드 처리.
			// 특정 구역에서 루프하면서 동작시 메모리 부족 현상으로 Fatal Error가 많이 발생한다고 해서 추가합니다.
            if (!string.IsNullOrEmpty(PrevSceneNanme) && PrevSceneNanme != "02.Intro" && CurrentSceneName != PrevSceneNanme)
            {
                XSAssetBundleManager.Instance.UnLoadAssetBundleByScene(PrevSceneNanme);
            }
        }

        // With the loading UI the fade is already off, and the loading screen stays up until
        // HideLoadingUI closes it.
        if (!viewLoadingUI && fadeInOut != null)
        {
            fadeInOut.enabled = false;
        }

        sceneLoadingOperation = null;
    }

    /// <summary>
    /// Each "OnLoadedSceneObject" message starts its own HideLoadingUI coroutine.
    /// </summary>
    void OnLoadedSceneObject()
    {
        StartCoroutine(HideLoadingUI());
    }

    /// <summary>
    /// In bundle mode it first waits for the same scene LoadSceneLevel waits for, then for the
    /// minimum display time, then hides the loading screen and broadcasts "CompletedLoadingUI".
    /// Example: with visibleLoadingTime 10.0 and the message arriving at 10.4, it keeps yielding
    /// until realtime exceeds 11.0.
    /// </summary>
    IEnumerator HideLoadingUI()
    {
        if (Root.Instance.buildSettings.useAssetBundle)
        {
            string loadingSceneName = isBattleScene ? "11.PlayUI" : CurrentSceneName;
            while (!XSAssetBundleManager.Instance.isCompletedLoadLevel(loadingSceneName))
            {
                yield return null;
            }
        }

        // 최소로 씬이 보여지는 시간을 정해놓고 그 시간을 넘겼을 때 닫히도록 한다.
        while (Time.realtimeSinceStartup - visibleLoadingTime <= MIN_LOADING_TIME)
        {
            yield return null;
        }

        Root.Instance.CommonUIManager.sceneLoading.gameObject.SetActive(false);

        Messenger.Broadcast("CompletedLoadingUI", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// On "OnCompleteTutorial", it removes the tutorial UI manager and the "[SpawnPool] TutorialUI"
    /// pool immediately, undoing what LoadTutorialUI added.
    /// </summary>
    void CompleteTutorial()
    {
        if (Root.Instance.tutorialUIManager != null)
        {
            DestroyImmediate(Root.Instance.tutorialUIManager.gameObject);
        }

        var pool = GameObject.Find("[SpawnPool] TutorialUI");

        if (pool != null)
        {
            DestroyImmediate(pool);
        }
    }

    /// <summary>
    /// Reacts only on Android, when the Escape (back) key is released. Closing a full banner
    /// consumes the press first. The handlers run only when the common UI exists and its
    /// "ServerLoading" UI exists and is hidden; in every other case, including a missing common UI,
    /// the exit popup is shown.
    /// </summary>
    void Update()
    {
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape)) {
            if(!Fenvirio.FenvirioSDK.InGameSP.closeFullBanner()) {
				
	            if (Root.Instance.CommonUIManager != null) {
	                GameObject serverLoading = Root.Instance.CommonUIManager.GetUI("ServerLoading");

	                if (serverLoading != null && !serverLoading.activeSelf) {
	                    for (int i = 0, max = closeSceneUIs.Length; i < max; ++i) {
	                        if (closeSceneUIs[i]()) {
                                Debug.Log("closeSceneUIs - " + i);
	                            return;
	                        }
	                    }
	                }
	            }
                Debug.Log("exit popup!");
                // Set just before the exit popup is shown; in this class only Awake resets it.
                ShowPopup = true;
				FenvirioSDKManager.ShowExitPopup();
			}else{
				Debug.Log("close banner");
			}
		}
    }

    /// <summary>
    /// Stops an active tutorial, reloads build settings, clears the user, sets the
    /// first-lobby-entry flag, calls AutomaticDef.Option.instance.Exit, and then changes to
    /// "02.Intro". Settings are reloaded before ChangeScene, so LoadSceneLevel reads the reloaded
    /// useAssetBundle flag.
    /// </summary>
    public void ReturnToIntro()
    {
        Messenger.Broadcast("ClearBGM", MessengerMode.DONT_REQUIRE_LISTENER);

        if (Root.Instance.tutorialUIManager != null && Root.Instance.tutorialUIManager.gameObject.activeSelf)
        {
            Root.Instance.tutorialUIManager.Stop();
        }
		
		Root.Instance.LoadBuildSettings();

        Root.Instance.UserInfo = null;
		
		Root.IsFirstEnterToLobby = true;
		
		AutomaticDef.Option.instance.Exit();
		
        ChangeScene("02.Intro");
    }

    /// <summary>
    /// The result arrives boxed as a long, so it is unboxed to long before being narrowed to int; a
    /// value of any other boxed type would throw InvalidCastException.
    /// </summary>
    void OnNetworkCallback_ApplicationPause(Hashtable data) {
        Debug.Log("***Call OnNetworkCallback_ApplicationPause param : " + (int)(long)data["result"]);
	}
	
	/// <summary>
	/// Only button index 1 quits. For a logged-in user, "UserService.applicationPause" with
	/// argument 1 is sent first without retry, and Application.Quit is called without waiting for
	/// the reply. Any other button does nothing.
	/// </summary>
	void OnMessageBoxCallback_Quit(int buttonIndex, string data) {
        if (buttonIndex == 1)
        {
			if (Root.Instance.isLoginUser) {
				NetworkManager.Instance.CallNoRetry(new System.Action<Hashtable>(OnNetworkCallback_ApplicationPause), 
								  "UserService.applicationPause", new object[]{1}); //기존 서버 통신을 끊는다.
				Debug.Log("***CallNoRetry UserService.applicationPause param : " + 1);
			}
			
            Debug.LogError("Quit!!!");
            Application.Quit();
        }
	}
}
