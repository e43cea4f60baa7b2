/*
 * Turns a server error code into a reaction the player sees: it logs the code, hides the server
 * loading indicator, then shows a dialog or broadcasts an event chosen by the ErrorCode value.
 * Each dialog ends in one of three ways: the app quits, NetworkManager returns to the intro, or a
 * plain confirm or retry prompt appears. Alert_GoTitle and Alert_Quit also disable NetworkManager
 * right after showing their dialog. handle returns true only when Alert_Confirm has shown the
 * retry prompt.
 */
using UnityEngine;
using System.Collections;

public class ErrorHandler
{
    public ErrorHandler()
    {
    }

    /// <summary>
    /// result is read only for the maintenance and blocked-user codes, where its "period" string is
    /// formatted into the message.
    /// </summary>
    public static bool handle(int errorCode, string errorMessage, Hashtable result = null)
    {
        Debug.LogError(string.Format("errorCode({0}) errorMessage({1})",errorCode,errorMessage));

		if (Root.Instance.CommonUIManager)
			Root.Instance.CommonUIManager.HideServerLoading();

        // An int with no ErrorCode member still casts, and its ToString then gives the digits, so
        // the default branch looks up the number as a key.
        ErrorCode errCode = (ErrorCode)errorCode;
        switch (errCode)
        {
			case ErrorCode.ERROR_SESSION_INVALID:
			case ErrorCode.ERROR_SESSION_RELOGIN:
			case ErrorCode.ERROR_SESSION_EXPIRED:
			case ErrorCode.ERROR_SESSION_GLOBAL_EXPIRED: // 다른 Device에서 로그인 했음
				Alert_GoTitle(Localization.Localize(errCode.ToString()));
				return false;
			// 점검
			case ErrorCode.ERROR_LOGIN_UNDER_INSPECTION:
                {
                    // The native box's single button calls OnDialogClose, which quits the app
                    // instead of returning to the title.
                    MessageBoxHelper.ShowNativeMessageBox_OneButton(Localization.Localize("ALERT"),
																	string.Format(Localization.Localize("ERROR_LOGIN_UNDER_INSPECTION"), (string)result["period"]),
                                                                    Localization.Localize("CONFIRM"),
                                                                    OnDialogClose);
                }
				return false;
			case ErrorCode.ERROR_LOGIN_BLOCK_USER:
				{
					MessageBoxHelper.ShowNativeMessageBox_OneButton(Localization.Localize("ALERT"),
																	string.Format(Localization.Localize("ERROR_LOGIN_BLOCK_USER"), (string)result["period"]),
                                                                    Localization.Localize("CONFIRM"),
                                                                    OnDialogClose);
                }
				return false;			
			case ErrorCode.ERROR_LOGIN_ALREADY_EXIST_NICKNAME:
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_LOGIN_ALREADY_EXIST_NICKNAME", "CONFIRM");
				return false;
			
			// 패치
			case ErrorCode.ERROR_SYSTEM_NEED_TO_PATCH:
			case ErrorCode.ERROR_SYSTEM_DETECTED_SPEED_HACK:
				Alert_GoTitle(Localization.Localize(errCode.ToString()));
				return false;
			case ErrorCode.ERROR_SYSTEM_DETECTED_APK_HACK:
                MessageBoxHelper.ShowNativeMessageBoxKey_OneButton("ALERT", "ERROR_SYSTEM_DETECTED_APK_HACK",
                            "CONFIRM",
                            OnDialogClose);
				return false;
			case ErrorCode.ERROR_NOT_FOUND_USER_BY_ACCOUNTKEY:
				// An account with no character is not shown as an error; it broadcasts
				// OnCreateNewCharacter and returns false.
				Messenger.Broadcast("OnCreateNewCharacter", MessengerMode.DONT_REQUIRE_LISTENER);
				return false;
			case ErrorCode.ERROR_GAME_ALLY_REMOVE_LIMIT:			
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_ALLY_REMOVE_LIMIT", "CONFIRM");
				return false;
			case ErrorCode.ERROR_GAME_HEROTOURNAMENT_RETRY_COOL_TIME:
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_HEROTOURNAMENT_RETRY_COOL_TIME", "CONFIRM");
				return false;
			// 접속 허용 지역 인증 실패
			case ErrorCode.ERROR_SYSTEM_TERMINATE_SERVICE_COUNTRY:
                // The code's name goes out as the message key unlocalized, and the dialog's button
                // quits the app.
                Alert_Quit(errCode.ToString());
                return false;			
			default:
				{
					// errorCode is the raw int, so code 1234 puts 1234 into the generic template.
					string msg = string.Format(Localization.Localize("ERROR_SERVER_SYSTEM"), errorCode);
					string msgID = ((ErrorCode)errorCode).ToString();

					bool needToConfirm = false;
					//	dataVersionCheck.
					if (errorMessage.Contains(" Unknown database 'renvanix_static") || 
						errorMessage.Contains(" Failed to selectdb"))
					{
						Alert_GoTitle(string.Format(Localization.Localize("MSG_ERROR_STATIC_DB"), DatabaseHelper.dataVersion));
					}
					else if (Localization.Localize(msgID) == msgID)
						needToConfirm = Alert_Confirm(msg);
					else
						needToConfirm = Alert_Confirm(((ErrorCode)errorCode).ToString());
					
					return needToConfirm;
				}				
        }
    }

    private static void OnDialogClose(int buttonIndex, string data)
    {
        Application.Quit();
    }

	/// <summary>
	/// Shows a one-button dialog whose button quits the app, then disables NetworkManager; the quit
	/// waits for the button press.
	/// </summary>
	private static void Alert_Quit(string msg)
    {
		Root.Instance.CommonUIManager.HideServerLoading();

        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", msg,
                                "CONFIRM",
                                OnMessageBoxCallback_Quit);
        NetworkManager.Disable();
    }

	/// <summary>
	/// Its button calls NetworkManager.Instance.ReturnToIntro, and the network is disabled as soon
	/// as the dialog appears.
	/// </summary>
	public static void Alert_GoTitle(string msg)
    {
		Root.Instance.CommonUIManager.HideServerLoading();

        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", msg,
                                "GO_TITLE",
                                OnMessageBoxCallback_NeedToGoTitle);
        NetworkManager.Disable();
    }

	/// <summary>
	/// Returns true only when SceneManager reports a retry is needed; msg is then ignored and a
	/// RETRY / GO_TITLE prompt reports to NetworkManager.OnMessageBoxCallback_RetryRequest.
	/// Otherwise msg gets a single CONFIRM button with no callback.
	/// </summary>
	private static bool Alert_Confirm(string msg)
	{
		Root.Instance.CommonUIManager.HideServerLoading();

		if (SceneManager.Instance.NeedToRetry())
		{
			MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_RETRY",
                                                            "RETRY",
                                                            "GO_TITLE",
                                                            NetworkManager.OnMessageBoxCallback_RetryRequest);
			return true;
		}
		else
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", msg,
                                "CONFIRM");
		}
		return false;
	}

	private static bool NeedToRetry(ErrorCode err)
	{
		return SceneManager.Instance.NeedToRetry();
	}

	private static void OnMessageBoxCallback_Quit(int buttonIndex, string data)
    {
        Application.Quit();
    }

    private static void OnMessageBoxCallback_NeedToGoTitle(int buttonIndex, string data)
    {
        NetworkManager.Instance.ReturnToIntro();
    }
}
