/*
 * Keeps files in Application.persistentDataPath in step with their remote copies, as a single
 * MonoBehaviour kept across scene loads. Download looks for the local file by file name. If it
 * exists, Download fetches the sibling .txt from the server and compares its text with the local
 * file's MD5 hex. A missing file or an MD5 mismatch leads to WarnningDownload, either at once or
 * from the callback of a confirmation message box. Each path's progress is kept in a dictionary
 * for GetProgress. Start, completion and failure are broadcast through Messenger events, where the
 * completion event after a real download carries the local path. DownloadList runs Download for
 * each path in turn while a server-loading indicator is shown.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class RenvanixDownloadManager : MonoBehaviour
{
	/// <summary>
	/// Set either by Awake or lazily by the Instance getter.
	/// </summary>
	static RenvanixDownloadManager instance;
	string defaultURL = string.Empty;
	Dictionary<string, float> progress = new Dictionary<string, float>();

	/// <summary>
	/// An unknown path also reports 0, the same value as a download that has just started.
	/// </summary>
	public float GetProgress(string path) {
		if(progress.ContainsKey(path) == true)
			return progress[path];
		return 0.0f;
	}
	public static RenvanixDownloadManager Instance
	{
		get {
			// Lookup order is the cached field, then any instance in the scene, then a new
			// GameObject that survives scene loads.
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(RenvanixDownloadManager)) as RenvanixDownloadManager;
				if (instance == null)
				{
					GameObject go = new GameObject( "[Manager] Download");
					DontDestroyOnLoad( go );
					instance = go.AddComponent<RenvanixDownloadManager>();
				}
			}
			return instance;
		}
	}

	void Awake()
	{
		// Any later copy destroys its own GameObject, so only the first instance remains.
		if( instance == null )
		{
			instance = this;
			DontDestroyOnLoad( gameObject );
			UnityEngine.Debug.Log("DownloadManager::Awake()");
		}
		else
		{
			Destroy( gameObject );
		}
	}
	
	void OnEnable()
	{		
	}
	void OnDisable()
	{		
	}
	
	void Start()
	{
	}

	public IEnumerator DownloadList(string[] paths)
	{
		Root.Instance.CommonUIManager.ShowServerLoding();
		Messenger<int>.Broadcast("OnStartDownloadList", paths.Length, MessengerMode.DONT_REQUIRE_LISTENER);
		// Each Download is awaited in turn. Download hands the transfer to WarnningDownload
		// through StartCoroutine or a message-box callback without waiting for it, so
		// OnCompletedDownloadList can be broadcast before the file bytes arrive.
		foreach( string path in paths )
		{
			  yield return StartCoroutine( Download(path, true) );
		}
		Messenger<int>.Broadcast("OnCompletedDownloadList", paths.Length, MessengerMode.DONT_REQUIRE_LISTENER);

		Root.Instance.CommonUIManager.HideServerLoading();
	}
			
	void OnMessageBox_Error(int index, string data)
	{
		// Index 0 does nothing; any other button returns to the intro.
		if(index == 0 /*YES*/)
		{
		}
		else/*No*/
		{
			NetworkManager.Instance.ReturnToIntro();
		}
	}
	
	
	public IEnumerator Download(string path, bool showMessageBox=true)
	{
		progress[path] = 0.0f;
		Messenger<string>.Broadcast("OnStartDownload", path, MessengerMode.DONT_REQUIRE_LISTENER);
		
		
		UnityEngine.Debug.Log("persistentDataPath=" + Application.persistentDataPath);
		UnityEngine.Debug.Log("temporaryCachePath=" + Application.temporaryCachePath);
		

        bool isNeedDownload = false;		
		
		// Only the file name is kept, so two URLs ending in the same file name share one local
		// file.
		string localPath = Application.persistentDataPath + "/" +Path.GetFileName(path);
		UnityEngine.Debug.Log("File.Exists=" + localPath);
		
		if(File.Exists(localPath) == true)
		{		
			// For example, ".../a.bundle" becomes ".../a.txt?p=" plus a random number, so each
			// request URL differs.
			string txtURL = Path.ChangeExtension(path, "txt") + "?p=" + UnityEngine.Random.Range(0, 10000000).ToString();
			
			WWW www = null;
			
			try
			{
				www = new WWW(txtURL);				
			}
            catch(Exception e)
            {
				Root.Instance.SetNewUserState(ENewUserState.StartDownload,
											  "Download:" + e.Message + ":::" + e.StackTrace,
											  string.Empty);
				
				MessageBoxHelper.ShowNativeMessageBox_TwoButton(Localization.Localize("ALERT"), e.Message, Localization.Localize("CANCEL"), Localization.Localize("GO_TITLE"), OnMessageBox_Error, "");
			}
			yield return www;
			if(null == www.error)
			{
			    // MD5이 다르면 받는다.
			    if(MD5Crypto.BytesToHex(MD5Crypto.MakeMD5(localPath)).Equals(www.text) == false)
			    {
					UnityEngine.Debug.Log("unmatch MD5=" + path + ", " + MD5Crypto.BytesToHex(MD5Crypto.MakeMD5(localPath)));
			        isNeedDownload = true;
			    }
				else
				{		
					UnityEngine.Debug.Log("match MD5=" + path + ", " + MD5Crypto.BytesToHex(MD5Crypto.MakeMD5(localPath)));
				}
			}
			else
			{
				UnityEngine.Debug.Log("www.error=" + www.error);
				string.Format("URL:{0} Error:{1}", path, www.error);
				Messenger<string>.Broadcast("OnFailedDownload", path, MessengerMode.DONT_REQUIRE_LISTENER);
				// The file is neither downloaded nor checked, and its progress stays at 0.
				yield break;
			}
		}
		else
		{
			UnityEngine.Debug.Log("not found file=" + path);
			isNeedDownload = true;
		}

		
		if(isNeedDownload)
		{
			if(showMessageBox)
			{
            	// The path is passed as the message-box data, and the callback uses it to start
            	// WarnningDownload.
            	MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", string.Format("UI_LABEL_WIFI_WARNNING"), "CONFIRM", OnMessageBoxCallback_WarnningDownload, path);
			}
			else
			{
				StartCoroutine( WarnningDownload(path) );
			}
		}
		else
		{
			UnityEngine.Debug.Log("Same File : Not Need Download.....");
 			progress[path] = 1.0f;
			Messenger<string>.Broadcast("OnCompletedDownload", path, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
	

	IEnumerator WarnningDownload(string path)
	{
		UnityEngine.Debug.Log("Downloading  : " + path);
		
		WWW www = null;
		try
		{
			www = new WWW(path + "?p=" + UnityEngine.Random.Range(0, 10000000).ToString());				
		}
		catch(Exception e)
		{
			Root.Instance.SetNewUserState(ENewUserState.StartDownload,
										  "WarnningDownload:" + e.Message + ":::" + e.StackTrace,
										  string.Empty);
			
			MessageBoxHelper.ShowNativeMessageBox_TwoButton(Localization.Localize("ALERT"), e.Message, Localization.Localize("CANCEL"), Localization.Localize("GO_TITLE"), OnMessageBox_Error, "");
		}
		while (!www.isDone) {	
			// Progress is refreshed once per frame until the request finishes.
			progress[path] = www.progress;
			yield return null;
		}
		if(null == www.error)
		{
			progress[path] = 1.0f;
			yield return null;	

			// Save Local File
			string pathLocal = Application.persistentDataPath + "/" +Path.GetFileName(path);
			
			try
			{
				// Overwrites the same local path that Download checked, so the next MD5 comparison
				// uses the new bytes.
				File.WriteAllBytes(pathLocal, www.bytes);
				
				// Unlike the other events, this one carries the local path rather than the URL.
				Messenger<string>.Broadcast("OnCompletedDownload", pathLocal, MessengerMode.DONT_REQUIRE_LISTENER);
			}
			catch(Exception e)
			{
				Root.Instance.SetNewUserState(ENewUserState.StartDownload,
											  "WarnningDownload File.Write:" + e.Message + ":::" + e.StackTrace,
											  string.Empty);
				
				MessageBoxHelper.ShowNativeMessageBox_TwoButton(Localization.Localize("ALERT"), e.Message, Localization.Localize("CANCEL"), Localization.Localize("GO_TITLE"), OnMessageBox_Error, "");
			}
		}
		else
		{
			Root.Instance.SetNewUserState(ENewUserState.StartDownload,
										  string.Format("WarnningDownload faild URL:{0} Error:{1}", path, www.error),
										  string.Empty);
			
			UnityEngine.Debug.Log(string.Format("URL:{0} Error:{1}", path, www.error));
			Messenger<string>.Broadcast("OnFailedDownload", path, MessengerMode.DONT_REQUIRE_LISTENER);
			yield break;
		}
	}
	
	private void OnMessageBoxCallback_WarnningDownload(int buttonIndex, string path)
	{
		StartCoroutine( WarnningDownload(path) );		
	}
	
}
