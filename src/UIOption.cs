/*
 * Drives the in-game options window: sound sliders, notification, vibration, frame-rate,
 * skill-motion and alarm toggles, the language and login-type display, and account actions such as
 * logout, copying the ID and the recommend code. OnEnable copies the stored SettingPrefs into the
 * saved* fields, pushes them onto the controls and subscribes to the Messenger events that
 * OnDisable removes again. Toggle handlers write SettingPrefs at once, but the sliders only change
 * the live volume through a "RefreshVolume" broadcast. OnClickConfirm persists that volume and
 * OnClickBack restores the stored one. Logout runs as a confirm box, an SDK call, then a success
 * or failure message that returns to the intro.
 */
using UnityEngine;
using System.Text;

//-------------------------
// InGame Option class.
//-------------------------
public class UIOption : UIManager
{
    /// <summary>
    /// Switches the visible tab page ("Account", "Game", "Scenario") by child name.
    /// </summary>
    public XSUIState			optionState;
    /// <summary>
    /// Holds the popups opened from this window ("Localization", "Server", "RecommendCode").
    /// OnClickCopyRecommendCode and OnClickConfirmPopup act on whichever child is active.
    /// </summary>
    public XSUIState			popupState;
	/// <summary>
	/// Shows which login method is in use. RefreshLoginType picks the child.
	/// </summary>
	public XSUIState            loginTypeState;

	public UILabel				labelLoginID;
	public UILabel				labelLanguage;
	public UILabel				labelServerName;
	public UILabel				labelVersion;

	public GameObject           btnLogOut;
	public GameObject           btnConvertMember;
	public GameObject           btnOfferWall;
	public GameObject           btnCoupon;

    public UITable				languageButtons;	// grid for option.

    /// <summary>
    /// Working copies of the settings, reloaded from SettingPrefs in every OnEnable. The two volume
    /// ratios stay uncommitted until OnClickConfirm writes them back.
    /// </summary>
    private float savedBGM = 1.0f;
    private float savedFX = 1.0f;
    private bool savedPushAlram = true;
	private bool savedLocalPushAlram = true;
    private bool savedFPS60 = true;
	private bool savedVibrationAlarm = true;
	private bool savedSkillMotion = true;
	private bool savedGameAlarm = true;

	/// <summary>
	/// Names the toggles whose checkbox is shown checked when the setting is off. Checkbox state
	/// for EventPush, LocalPush and Vibration is inverted in OnEnable and their handlers.
	/// </summary>
	public enum Off
	{
		EventPush,
		LocalPush,
		Vibration,
		FPS,
		SkillMotion,
		Alarm,
	}

    void Awake()
    {
        // The base UIManager setup runs first so that the child lookups below can find their
        // controls.
        base.Awake();

		// set logout button
		SetLogOutButton();

        // set language check button
        SetLanguageCheck();

		// Run once here and again on every "OnRefreshLoginType" message while the window is
		// enabled.
		RefreshLoginType();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Moves the music slider and writes its label as a truncated percentage, for example 0.5 gives
    /// "50%" and 0.999 gives "99%". It then keeps the ratio for a later confirm.
    /// </summary>
    void RefreshBGM(float ratio)
    {
        GetControlComponent<UISlider>("SliderMusic", gameObject).sliderValue = ratio;
        GetControlComponent<UILabel>("labelValue", GetControlGameObject("SliderMusic", gameObject)).text = ((int)(ratio * 100)).ToString() + "%";

        this.savedBGM = ratio;
    }

    /// <summary>
    /// The same as RefreshBGM, applied to the "SliderFX" control and savedFX.
    /// </summary>
    void RefreshFX(float ratio)
    {
        GetControlComponent<UISlider>("SliderFX", gameObject).sliderValue = ratio;
        GetControlComponent<UILabel>("labelValue", GetControlGameObject("SliderFX", gameObject)).text = ((int)(ratio * 100)).ToString() + "%";
        
        this.savedFX = ratio;
    }
    
	void RefreshLoginType()
	{
		// Maps login kinds 0 to 3 onto named state children. Kind 0 changes nothing off Android.
		// Any other value, such as the -1 that SuccessLogout stores, hides whichever state child
		// is currently active.
		if(GameDataManager.Instance.IsLoginKind() == 2)
		{
			this.loginTypeState.SetActive("Lorvatia");
		}
		else if(GameDataManager.Instance.IsLoginKind() == 3)
		{
			this.loginTypeState.SetActive("Guest");
		}
		else if(GameDataManager.Instance.IsLoginKind() == 1)
		{
			this.loginTypeState.SetActive("Facebook");
		}
		else if(GameDataManager.Instance.IsLoginKind() == 0)
		{
			if( Application.platform == RuntimePlatform.Android)
			{
				this.loginTypeState.SetActive("AndroidGoogle");
			}
		}
		else
		{
			GameObject go = this.loginTypeState.GetActive();
			
			if(go != null) go.SetActive(false);
		}
	}
	
    void SetLanguageCheck()
    {
        // Looks up the radio button named "btn" followed by the language enum name, for example
        // "btnko". A missing child would throw here, during Awake.
        UICheckbox checkBox = languageButtons.transform.FindChild("btn" + Root.Instance.buildSettings.languageType).GetComponent<UICheckbox>();
        // optionCanBeNone is raised only while the box is being checked from code, and it is false
        // again afterwards.
        checkBox.optionCanBeNone = true;
        checkBox.isChecked = true;
        checkBox.optionCanBeNone = false;
    }

	// Called when this UI set active.
	void OnEnable()
	{
        // Each opening starts on the Account page. The Account tab checkbox below is checked to
        // match.
        this.optionState.SetActive("Account");

        this.savedBGM = SettingPrefs.Instance.BGMRatio;
        this.savedFX = SettingPrefs.Instance.FXRatio;
        this.savedPushAlram = SettingPrefs.Instance.PushAlarm;
        this.savedLocalPushAlram = SettingPrefs.Instance.LocalPushAlarm;
        this.savedFPS60 = SettingPrefs.Instance.FPS60;
        this.savedVibrationAlarm = SettingPrefs.Instance.VibrationAlarm;
		this.savedSkillMotion = SettingPrefs.Instance.SkillMotion;
		this.savedGameAlarm = SettingPrefs.Instance.GameAlarm;

		RefreshBGM(this.savedBGM);
        RefreshFX(this.savedFX);
        
        UICheckbox Checkbox = GetControlComponent<UICheckbox>("btnEventPush", gameObject);
        // Inverted: the box is checked when event push is disabled, so saved true shows unchecked.
        UIManager.CheckOn(Checkbox, !this.savedPushAlram);

		Checkbox = GetControlComponent<UICheckbox>("btnLocalPush", gameObject);
		UIManager.CheckOn(Checkbox, !this.savedLocalPushAlram);

		Checkbox = GetControlComponent<UICheckbox>("btnVibration", gameObject);
		UIManager.CheckOn(Checkbox, !this.savedVibrationAlarm);

		// Only one of the "30" and "60" checkboxes is checked, chosen from the saved FPS flag.
		string fpsButtonName = this.savedFPS60 == false ? "30" : "60";
		Checkbox = GetControlComponent<UICheckbox>(fpsButtonName, gameObject);
		UIManager.CheckOn(Checkbox, true);

		Checkbox = GetControlComponent<UICheckbox>("btnSkillMotion", gameObject);
		// Not inverted: skill motion and game alarm show checked when enabled.
		UIManager.CheckOn(Checkbox, this.savedSkillMotion);

		Checkbox = GetControlComponent<UICheckbox>("btnAlarm", gameObject);
		UIManager.CheckOn(Checkbox, this.savedGameAlarm);

        Checkbox = GetControlComponent<UICheckbox>("btnTabAccount", GetControlGameObject("Tab", gameObject));
        UIManager.CheckOn(Checkbox, true);

        //이벤트 받기
		Messenger.AddListener("SetLogOutButton", SetLogOutButton);
		// These subscriptions are paired one for one with the removals in OnDisable, so each
		// enable and disable cycle leaves no duplicate handler behind.
		Messenger.AddListener("OnSuccessLogout", SuccessLogout);
		Messenger.AddListener("OnFailLogout", FailLogout);
		Messenger.AddListener("OnRefreshLoginType", RefreshLoginType);

		this.labelVersion.text = Root.Instance.GetBuildVersionString();

        this.labelLoginID.text = Root.Instance.FenvirioUserNo.ToString();

		//언어 표시
		string LanguageStr = string.Empty;

		if(Root.Instance.buildSettings.languageType == BuildSettings.LanguageType.ko)
		{
			LanguageStr = "KOREAN";
		}
		else if(Root.Instance.buildSettings.languageType == BuildSettings.LanguageType.zh_CN)
		{
			LanguageStr = "CHINESE";
		}
		else if(Root.Instance.buildSettings.languageType == BuildSettings.LanguageType.ja)
		{
			LanguageStr = "JAPANESE";
		}
		else // ENGLISH
		{
			LanguageStr = "ENGLISH";
		}

		GameObject labelObj = GetControlGameObject("Language", gameObject);
        
		if (labelObj != null)
		{
			XSUIState labelStateSpecific = GetControlComponent<XSUIState>("NationTypeState", gameObject);
			
			if (labelStateSpecific != null)
			{
                // The state child is named after the language enum value itself, for example "ko"
                // or "ja".
                labelStateSpecific.SetActive(Root.Instance.buildSettings.languageType.ToString());
			}
		}
        
		//표시 타입 2
		labelObj = GetControlGameObject("Server", gameObject);
        
		if (labelObj != null)
		{
			XSUIState labelStateSpecific = GetControlComponent<XSUIState>("NationTypeState", gameObject);
		}
    }

    void OnDisable()
    {
		Messenger.RemoveListener("SetLogOutButton", SetLogOutButton);
		Messenger.RemoveListener("OnSuccessLogout", SuccessLogout);
		Messenger.RemoveListener("OnFailLogout", FailLogout);
		Messenger.RemoveListener("OnRefreshLoginType", RefreshLoginType);
    }
    
	// set logout button active. only android, IOS...
	void SetLogOutButton()
	{
        // The coupon and offer wall buttons are hidden on every call, whatever the platform.
        this.btnCoupon.SetActive(false);
        this.btnOfferWall.SetActive(false);

		// Logout is offered only on Android and iOS players. Member conversion is offered only for
		// login kind 3, the kind that RefreshLoginType shows as "Guest".
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			this.btnLogOut.SetActive(true);
            if(GameDataManager.Instance.IsLoginKind() == 3)
			    this.btnConvertMember.SetActive(true);
            else
            this.btnConvertMember.SetActive(false);
		}
        else
        {
            this.btnLogOut.SetActive(false);
            this.btnConvertMember.SetActive(false);
        }

		//Play 심의 서버 인디케이터
		if(NetworkManager.isReviewServer == true)
		{
			// Reaches the "RecommendCode" button through the coupon button's parent and hides it
			// while connected to the review server.
			GameObject shopButton = btnCoupon.transform.parent.gameObject;
			shopButton.transform.FindChild("RecommendCode").gameObject.SetActive(false);
		}
	}

    //--------------------------------------------------------
    // BGM change.
    void OnSliderChangeBGM(float value)
    {
        RefreshBGM(value);

        // Changes only the live volume. SettingPrefs keeps its old value until OnClickConfirm.
        Messenger<SoundController.SoundType, float>.Broadcast("RefreshVolume", SoundController.SoundType.BGM, this.savedBGM);
    }

    //--------------------------------------------------------
    // FX change.
    void OnSliderChangeFX(float value)
    {
        RefreshFX(value);

        Messenger<SoundController.SoundType, float>.Broadcast("RefreshVolume", SoundController.SoundType.FX, this.savedFX);
    }

    //-------------------------------------------------
    // EventPush change.
    void OnCheckEventPush(UICheckbox checkbox)
    {
        // The checkbox is inverted, so checked means push is off. The value is stored and then
        // passed to the SDK.
        this.savedPushAlram = !checkbox.isChecked;
        SettingPrefs.Instance.PushAlarm = this.savedPushAlram;

        FenvirioSDKManager.EventPushUpdate(SettingPrefs.Instance.PushAlarm);
    }
    void OnCheckLocalPush(UICheckbox checkbox)
    {
        // Inverted like event push. The stored flag then switches local notifications on or off
        // through the LocalPush singleton.
        this.savedLocalPushAlram = !checkbox.isChecked;
        SettingPrefs.Instance.LocalPushAlarm = this.savedLocalPushAlram;
        if (this.savedLocalPushAlram)
        {
			LocalPush.GetInstance().PushOn();
        }
        else
        {
			LocalPush.GetInstance().PushOff();
        }
    }

	void OnCheckVibration(UICheckbox checkbox)
	{
        this.savedVibrationAlarm = !checkbox.isChecked;
        SettingPrefs.Instance.VibrationAlarm = this.savedVibrationAlarm;
	}

    // FPS 60 check event.
    void OnCheckFPS(UICheckbox checkbox)
    {
        // Both the "30" and "60" boxes route here, so only the box becoming checked acts. The name
        // test turns "60" into true and "30" into false.
        if (checkbox.isChecked)
        {
            this.savedFPS60 = checkbox.name.Contains("60");

            SettingPrefs.Instance.FPS60 = this.savedFPS60;
            
            // Broadcasts without requiring a listener, so nothing fails when no screen is
            // subscribed.
            Messenger<int>.Broadcast("OnRefreshOption", (int)UIOptionEvent.FPSEvent, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

	void OnCheckSkillMotion(UICheckbox checkbox)
	{
		this.savedSkillMotion = checkbox.isChecked;
		SettingPrefs.Instance.SkillMotion = this.savedSkillMotion;
	}

	void OnCheckAlarm(UICheckbox checkbox)
	{
		// Stored directly from isChecked, with no inversion. Listeners are told through the same
		// event as the FPS change.
		this.savedGameAlarm = checkbox.isChecked;
		SettingPrefs.Instance.GameAlarm = this.savedGameAlarm;
        
		Messenger<int>.Broadcast("OnRefreshOption", (int)UIOptionEvent.AlarmEvent, MessengerMode.DONT_REQUIRE_LISTENER);
	}
    
    /// <summary>
    /// Raises the Confirm popup button click event.
    /// </summary>
    void OnClickConfirm(GameObject go)
    {
        // The only place the slider ratios reach SettingPrefs. Without a confirm they are dropped
        // at the next OnEnable.
        SettingPrefs.Instance.BGMRatio = this.savedBGM;
        SettingPrefs.Instance.FXRatio = this.savedFX;
    }
	
	/// <summary>
	/// Raises the Back button click event.
	/// </summary>
	void OnClickBack(GameObject go)
	{
        // Re-broadcasts the stored ratios to undo any live slider changes that were never
        // confirmed.
        Messenger<SoundController.SoundType, float>.Broadcast("RefreshVolume", SoundController.SoundType.BGM, SettingPrefs.Instance.BGMRatio);
        Messenger<SoundController.SoundType, float>.Broadcast("RefreshVolume", SoundController.SoundType.FX, SettingPrefs.Instance.FXRatio);
	}

	//--------------------------------------------------------
	// Logout.
	void OnClickLogout(GameObject go)
	{
		// The buttons are ordered "NO" then "YES", which is why the callback treats index 1 as
		// confirmation.
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "UI_LABEL_LOGOUT_QUESTION", "NO", "YES", OnMessageBoxCallback_Logout, string.Empty);
	}
    //------------------------------------------------------
    // copy login ID.
    //
    void OnClickCopyID(GameObject go)
    {
		// Copies the text currently in the ID label, which OnEnable filled with the user number.
		UniPasteBoard.SetClipBoardString(labelLoginID.text);
    }
    
	//-------------------------------------------------------
	// Language setting.
	void OnClickSelectLanguage(GameObject go)
	{
		GameObject popup = this.popupState.SetActive("Localization");
	}

	//-------------------------------------------------------
	// Server setting.
	void OnClickSelectServer(GameObject go)
	{
		popupState.SetActive("Server");
	}

    //-------------------------------------------------------
    // coupon 
    void OnClickCoupon(GameObject go)
    {
		FenvirioSDKManager.ShowCoupon();
    }

    //-------------------------------------------------------
    // notice
    void OnClickNotice(GameObject go)
    {
		FenvirioSDKManager.ShowNotice();
    }

    //-------------------------------------------------------
	// Credit. 
    void OnClickCredit(GameObject go)
    {
        // Deactivating this window afterwards fires OnDisable, which removes the Messenger
        // listeners.
        UIWindowManager.Instance.OnShowUIWindow("Credit", true);
		this.gameObject.SetActive(false);
    }

    //-------------------------------------------------------
    // customer service.
    void OnClickCS(GameObject go)
    {
		FenvirioSDKManager.ShowCS();
    }

    void OnClickRecommendCode(GameObject go)
    {
        // Activates the recommend-code popup and writes into its "labelCode" child. The code is
        // the UTF-8 bytes of the user key's string form, Base64 encoded.
        UILabel lables = popupState.SetActive("RecommendCode").transform.FindChild("labelCode").GetComponent<UILabel>();

        //base64 encoding.
        string code = Root.Instance.UserInfo.Key.ToString();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(code);
        string encodedCode = System.Convert.ToBase64String(bytes);

        Debug.Log("encodedCode : " + encodedCode);
        lables.text = encodedCode;
    }

    void OnClickCopyRecommendCode(GameObject go)
    {
        // Reads from whichever popup is active. This only finds the code while the RecommendCode
        // popup is still the active child.
        UILabel lable = popupState.GetActive().transform.FindChild("labelCode").GetComponent<UILabel>();
        UniPasteBoard.SetClipBoardString(lable.text);
    }

    //-------------------------------------------------------
    // offer wall
    void OnClickOfferWall(GameObject go)
    {
        FenvirioSDKManager.ShowOfferWall(); 
    }

    void OnClickConvertMember(GameObject go)
    {
        // Set before the conversion screen opens, so the listener can recognise the result as a
        // member conversion.
        FenvirioSDKListener.isChangeMemver = true;
        FenvirioSDKManager.ShowConvertMember();
    }

    //-------------------------------------------------------
    // ConfirmPopup
    //
    void OnClickConfirmPopup(GameObject go)
    {
        // Hides whichever popup child is currently active.
        popupState.GetActive().SetActive(false);
    }
    
    void OnCheckedTabMenu(UICheckbox go)
    {
        // Acts only on the tab being checked, so the tab that becomes unchecked in the same group
        // does nothing. Names are matched by substring, and any name without "Game" or "Scenario"
        // falls back to Account.
        if (go.isChecked)
        {
			if(go.name.Contains("Game"))
			{
				GameObject state = optionState.SetActive("Game");
			}
			else if(go.name.Contains("Scenario"))
			{
				optionState.SetActive("Scenario");
			}
			else
			{
				optionState.SetActive("Account");
			}
        }
    }

    // MessageBox사용후 콜백
    void OnMessageBoxCallback_Logout(int buttonIndex, string data)
    {
        // Index 1 is "YES". Any other index leaves the session as it is.
        if (buttonIndex == 1) // YES
        {
            // 로그아웃 호출~
            FenvirioSDKManager.Logout();
        }
    }
    
	/// <summary>
	/// Successes the logout.
	/// </summary>
	private void SuccessLogout()
	{
		Debug.Log("SuccessLogout!!!!");

		// Marks the SDK logout as complete. Login kind -1 is then saved, and a later
		// RefreshLoginType hides every login-type state for it.
		FenvirioSDKManager.logoutComplete = true;

		GameDataManager.Instance.SetLoginKind(-1);
		GameDataManager.Instance.Save();

		// 로그인을 다시하기 위해  Intro로 전환
		NetworkManager.Instance.ReturnToIntro();
	}

	/// <summary>
	/// Fails the logout.
	/// </summary>
	private void FailLogout()
	{
		Debug.LogError("Logout Fail!!!!");

		// A failed logout also returns to the intro, only without clearing the saved login kind.
		NetworkManager.Instance.ReturnToIntro();
	}

}
