/*
 * Creates the account. Confirming validates the trimmed nickname, reads the nation chosen in the
 * SelectCharacter window, and calls UserService.createUser with the device signatures and a login
 * callback. The OnReadyState message, heard only while this window is enabled, then hides the
 * loading UI, clears the music and loads the prologue battle scene.
 */
using System;
using UnityEngine;

public class UICreateNickname : UIManager 
{
    public UILabel labelNickName;

	void Awake()
	{
		base .Awake();
	}
	
	void RefreshLabels()
	{
		base .RefreshLabels();
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	void OnEnable()
	{
		Messenger.AddListener("OnReadyState", OnReadyState);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("OnReadyState", OnReadyState);
	}

	void OnReadyState()
	{
		Root.Instance.CommonUIManager .HideServerLoading();
		Messenger.Broadcast("ClearBGM", MessengerMode.DONT_REQUIRE_LISTENER);
		SceneManager.Instance .ChangeScene("03.PrologueBattle", false);
	}

	void OnClickBack( GameObject go )
	{
		gameObject.SetActive( false );
	}

	void OnClickConfirm( GameObject go )
	{
        Debug.Log("OnClickConfirm");

		string nickName = labelNickName.text.Trim();

		// An invalid name returns before the loading UI appears.
		if (!GameHelper.CheckNickName(nickName)) return;

		// The SelectCharacter window must exist, because its currentNation is sent as the chosen
		// nation.
		UISelectCharacter sel = UIWindowManager.Instance.GetUIWindowComponent<UISelectCharacter>( "SelectCharacter" );
		Root.Instance .CommonUIManager.ShowServerLoding();

		// 키 및 so 시그니쳐 구하기
		string keySignature = DeviceHelper.GetKeySignature();
		string soSignature = DeviceHelper.GetSoSignature();
		string apkSignature = DeviceHelper.GetAPKSignature();

		Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!Key signature = " + keySignature);
		Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!So signature = " + soSignature);
		Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!APK signature = " + apkSignature);

	    // Set before the request is sent, so it is already true when the callback runs.
	    Root.Instance.isCreateUser = true;

        NetworkManager.Instance.CallWithoutProgressUI(Intro.OnNetworkCallback_LoginUser, "UserService.createUser", nickName, (int)sel.currentNation,
                                                      Localization.Localize("PROFILE"),
                                                      Root.Instance.GetLanguage(), DeviceHelper.deviceModel(), keySignature, soSignature, apkSignature);
	}
}
