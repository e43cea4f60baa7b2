using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class FileTransferManager {
	/* 로딩 순서
	 * 1. INIT(Info 구성 전)
	 * 2. READY
	 * 3. LOAD_FILE(파일 읽기)
	 * 4. UPLOADING or DOWNLOADING
	 * 5. END
	 */ 

	public enum State
	{
		INIT,
		REDAY,
		LOAD_FILE,
		UPLOADING,
		DOWNLOADING,
		END
	}

	private WWW www = null;
	private WWWForm postForm = null;
	
	public State CurrentState { private set; get;}
	public string Url { private set; get; }
	public string FilePath { private set; get;}
	public string[] UploadFiles { private set; get;}
	
	private int loadedFileCount= 0;
	private Dictionary<string, string> uploadExtData = null;

	public void Init()
	{
		CurrentState = State.INIT;
	}
	
	public WWW GetWWW()
	{
		return www;
	}

	public State UpdateState()
	{
		// Before any Upload or Download this reports INIT without changing CurrentState.
		if(www == null)
			return State.INIT;

		if (www.isDone) {
			if (CurrentState == State.LOAD_FILE) { //임시파일 loading
				// A failed read of any one file ends the whole upload, and nothing is posted.
				if (!string.IsNullOrEmpty(www.error)) {
					Debug.Log("LoadFile error : "+FilePath+" , "+www.error);
					CurrentState = State.END;
					return CurrentState;
				}
				loadedFileCount++;
				postForm.AddBinaryData("upload"+loadedFileCount, www.bytes, FilePath, "text/plain");
				Debug.Log("LoadFile : "+FilePath);

				// Example: with three files, loadedFileCount is 1 after the first read, so
				// UploadFiles[1] is loaded next; after the third read it is 3 and the form is
				// sent.
				if(UploadFiles.Length > loadedFileCount)
				{
					FilePath = UploadFiles[loadedFileCount];
					www = new WWW("file:///"+FilePath);
					return State.LOAD_FILE;
				}
				else
				{
					CurrentState = State.UPLOADING;
					//all files complete
					foreach(KeyValuePair<string, string> items in uploadExtData)
					{
						postForm.AddField(items.Key, items.Value);
					}	
					Debug.Log("UpdateState : "+Url + "," + FilePath);
					www = new WWW(Url, postForm);
				}
			}
			else if (CurrentState == State.DOWNLOADING) { //다운로드 받은 파일 디바이스에 보관
				// Overwrites any existing file at FilePath when the download succeeded.
				if (string.IsNullOrEmpty(www.error))
					File.WriteAllBytes(FilePath, www.bytes);
				else
					Debug.Log("Download error : "+Url+" , "+www.error);
				CurrentState = State.END;
			}
			else if (CurrentState == State.UPLOADING) { //업로드종료
				CurrentState = State.END;
			}
		}
		return CurrentState;
	}
	
	public void Download(string url, string localPath)
	{
		Debug.Log("Downloading  : "+url + " , localPath : " + localPath);
		CurrentState = State.DOWNLOADING;
		
		FilePath = localPath;
		Url = url;
		www = new WWW(url);
	}
	
	public void Upload(string url, string uploadFile, Dictionary<string, string> extData)
	{
		string[] nameParam = new string[]{ uploadFile };
		Upload(url, nameParam, extData);
	}
	
	public void Upload(string url, string[] uploadFiles, Dictionary<string, string> extData)
	{
		Debug.Log("Upload  : "+url);
		loadedFileCount = 0;
		// Copies extData so later changes by the caller do not alter the posted fields;
		// uploadFiles must hold at least one path, since index 0 is read at once.
		uploadExtData = new Dictionary<string, string>(extData);
		CurrentState = State.LOAD_FILE;

		UploadFiles = uploadFiles;
		FilePath = uploadFiles[0];
		Url = url;
		postForm = new WWWForm();
		postForm.headers["enc-type"] = "multipart/form-data";
		www = new WWW("file:///"+FilePath);
	}
}
