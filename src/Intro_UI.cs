/*
 * Handles UI clicks and download messenger events for the intro. OnCompletedDownload finishes the
 * game-data patch by reloading the database from the downloaded file and moving to AUTH.
 * OnFailedDownload reports failures according to the current state. The touch handler leaves the
 * intro once isReady is set.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

// UI 처리(clickCallback)
public partial class Intro : FSM<Intro.State>
{
    /// <summary>
    /// Counts pay-test clicks: the first 20 only increment it, and from the 21st click on, each
    /// click runs payment init and opens the login package popup.
    /// </summary>
    private int touchCount = 0;
    /// <summary>
    /// Poll counter for the SDK wait in OnState_AUTH.
    /// </summary>
    private int checkLoading = 0;

    private void OnCreateNewCharacter()
    {
        UIWindowManager.Instance.OnShowUIWindow("TouchScreen", true);

        downloadState.Set(Localization.instance.Get("UI_LABEL_UPDATE_TOUCH"), 1);
    }

    private void OnReadyState()
    {
        ChangeState(State.READY);
    }

    private void OnClickPayTest()
    {
		if(touchCount < 20)
        {
            ++touchCount;
            Debug.Log(touchCount.ToString());
        }
        else
        {
            Debug.Log("StartPayTest");
            FenvirioSDKManager.PayInit();
            Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.Login);
        }
    }

    /// <summary>
    /// A user who is not logged in gets preferences and game data reset before the opening scene; a
    /// logged-in user goes to the lobby.
    /// </summary>
    private void OnClickTouchScreen()
    {
        if (!isReady)
        {
            return;
        }

        if (!Root.Instance.isLoginUser)
        {
            SettingPrefs.Instance.Reset();
            if (GameDataManager.Instance != null)
                GameDataManager.Instance.Reset();

            SceneManager.Instance.ChangeScene("03.Openning", false);
        }
        else
        {
            SceneManager.Instance.ChangeScene("04.Lobby", true);
        }

        UIWindowManager.Instance.OnShowUIWindow("TouchScreen", false);
    }

    private void OnFinishTweenDownloadState(UITweener tw)
    {
        isFinishTweenDownloadState = true;
    }

    private void OnStartDownload(string path)
    {
        Debug.Log("OnStartDownload() + path : " + path);
        downloadState.Set(string.Format(Localization.instance.Get("UI_LABEL_UPDATE_DOWNLOADING"), 5, 8), 0);
    }


    private void OnCompletedDownload(string path)
    {
        Debug.Log("OnCompletedDownload() + path : " + path);
        downloadState.Set(Localization.instance.Get("UI_LABEL_UPDATE_COMPLETED"), 1);

        // Completion events outside PATCH_DATA only update the label.
        if (CurrentState == State.PATCH_DATA)
        {
            string filePath = Application.persistentDataPath + "/" + dataFileName;

            if (!File.Exists(filePath))
            {
                Debug.LogError(string.Format("File({0}) does not exist", filePath));
                return;
            }

            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8);

            // On any exception the error box is shown, its callback quits the application, and the
            // state stays PATCH_DATA.
            try
            {
                DatabaseHelper.UnloadDatabase();
                GameHelper.LoadStreamDatabase(streamReader);
            }
            catch (Exception e)
            {
                string message = string.Format(Localization.Localize("MSG_LOAD_DATA_ERROR"), DatabaseHelper.dataVersion);
                Debug.LogError(e.Message);
                MessageBoxHelper.ShowMessageBox_OneButton(Localization.Localize("ALERT"), message, Localization.Localize("CONFIRM"), OnMessageBoxCallback_Exception);
                Debug.LogError(e.StackTrace);
                return;
            }

            streamReader.Close();
            fileStream.Close();
            Root.Instance.SetNewUserState(ENewUserState.CompletedPatchData, string.Empty, string.Empty);
            // Auth init runs before entering AUTH, whose coroutine polls the result, and the
            // local-data path in OnState_PATCH_DATA does the same.
            FenvirioSDKManager.AuthInit();
            if (Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay)
            {
                ExosAndroidManager.instance.SetProducts();
            }

            ChangeState(State.AUTH);

            Root.Instance.OnRefreshTextFilter(Root.Instance.buildSettings.languageType);
        }
    }

    private static void OnMessageBoxCallback_Exception(int buttonIndex, string data)
    {
        Application.Quit();
    }

    /// <summary>
    /// Only a PATCH_DATA failure shows a message, and its button returns to the intro. Other states
    /// just record the failure, and outside PATCH_ASSETBUNDLE the state name is put in front of the
    /// path.
    /// </summary>
    private void OnFailedDownload(string path)
    {
        Debug.Log("OnFailedDownload() + path : " + path);
        downloadState.Set(Localization.instance.Get("UI_LABEL_UPDATE_FAILED"), 0);
        if (CurrentState == State.PATCH_ASSETBUNDLE)
        {
            Root.Instance.SetNewUserState(ENewUserState.FailedDownload, path, string.Empty);
        }
        else if (CurrentState == State.PATCH_DATA)
        {
            Root.Instance.SetNewUserState(ENewUserState.FailedPatchData, string.Empty, string.Empty);
            downloadState.Set(Localization.instance.Get("UI_LABEL_UPDATE_FAILED"), 0);

            string message = string.Format(Localization.Localize("MSG_FAILED_DOWNLOAD_GAMEDATA"), Path.GetFileNameWithoutExtension(path));
            MessageBoxHelper.ShowMessageBoxKey_OneButton(Localization.Localize("ALERT"), message, Localization.Localize("CONFIRM"), OnMessageBoxCallback_GoTitle);
        }
        else
        {
            Root.Instance.SetNewUserState(ENewUserState.FailedDownload, CurrentState + ":" + path, string.Empty);
        }
    }

    /// <summary>
    /// The button index and data are ignored; every button returns to the intro.
    /// </summary>
    private void OnMessageBoxCallback_GoTitle(int buttonIndex, string data)
    {
        NetworkManager.Instance.ReturnToIntro();
    }
}
