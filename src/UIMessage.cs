/*
 * Popup for a single message to or from an ally. popupType picks send mode, with an editable
 * input, or receive mode, which shows a stored mail. Callers must set popupType and allyInfo or
 * mailInfo before activating it, because OnEnable renders the labels from them. Confirm sends the
 * typed text through "MailService.sendPresentToAlly" in send mode, or turns a received mail into a
 * reply by switching to send mode. The popup closes when the send reply arrives.
 */
using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// UI message.
/// </summary>
public class UIMessage : UIManager
{
	#region enum	
	public enum PopupType
	{
		none,
		send,
		recv,
	}	
	#endregion		
	
	#region properties
	public AllyInfo allyInfo {get;set;}
	public MailInfo mailInfo {get;set;}
	public UIMessage.PopupType popupType {get;set;}
	#endregion			
	
	#region constroctors
	public UIMessage()
	{
	}
	#endregion
		
	/*---------------------------------------------------------------------
    Methods
    --------------------------------------------------------------------*/	
    
	#region Unity Override Methods
	public override void Awake()
	{
		base.Awake();
	}
	
	private void OnEnable()
	{
		RefreshLabels();
	}
	
    private void OnDisable()
    {
    }
    	
	// Update is called once per frame
    private void Update()
    {
    }
    #endregion
		
	#region Private Methods
	private void RefreshLabels()
	{
		UISprite squareInput = GetSprite("TypeSquare");
		if(null != squareInput){
			// The input only takes typing in send mode.
			squareInput.GetComponent<UIInput>().enabled = popupType==PopupType.send?true:false;			
		}
		
		if(popupType == PopupType.send)
		{
			GameObjectHelper.Search(transform, "labelTitle").GetComponent<UILabel>().text = "TO. "+allyInfo.Nickname;
			// The placeholder text is also what OnClickConfirm compares against to tell an
			// unedited message from a typed one.
			squareInput.GetComponent<UIInput>().defaultText = Localization.instance.Get("UI_LABEL_MESSAGE_NOTIFY");
			GameObjectHelper.Search(transform, "labelChattingMsg").GetComponent<UILabel>().text = squareInput.GetComponent<UIInput>().defaultText;			
		}else if(popupType == PopupType.recv)
		{
			GameObjectHelper.Search(transform, "labelTitle").GetComponent<UILabel>().text = "FROM. "+mailInfo.sendUserNick;
			GameObjectHelper.Search(transform, "labelChattingMsg").GetComponent<UILabel>().text = mailInfo.message;
		}
		
		GameObject confirm = GetButton("Confirm");
		if(null != confirm){
			if(popupType == PopupType.send){				
				GetLabel("Name", confirm).text = Localization.instance.Get("UI_LABEL_MESSAGE_SEND");
			}else{
				GetLabel("Name", confirm).text = Localization.instance.Get("UI_LABEL_MESSAGE_REPLY");
			}
			// Confirm is hidden when no ally is set, since both sending and replying need
			// allyInfo.Key.
			confirm.SetActive(null!=allyInfo);
		}	
		
	}	
	
	private void OnClickConfirm(GameObject go)
	{
		if(popupType == PopupType.send)
		{
			string message = GameObjectHelper.Search(transform, "labelChattingMsg").GetComponent<UILabel>().text;
			string tooltip = string.Empty;
			UISprite squareInput = GetSprite("TypeSquare");
			if(null != squareInput){
				tooltip = squareInput.GetComponent<UIInput>().defaultText;
			}
			
			// A message equal to the placeholder means nothing was typed, so an alert is shown
			// instead of a send.
			if(message != tooltip)
			{
				// Sending is refused once the user's ally points reach the server's "maxes" limit;
				// at the limit exactly, the full-mailbox alert is shown.
				if(Root.Instance.UserInfo.AllyPoint >= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes","allyPoint")){
					string tip = string.Format(Localization.instance.Get("MSG_ALLYPOINT_COLOR"),Localization.instance.Get("MSG_ALLYPOINT"));
					tip = string.Format(Localization.instance.Get("MSG_CONFIRM_MAIL_FAILED_TO_FULL"),tip);
					MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), tip, Localization.instance.Get("CONFIRM"));
					return;
				}				
				string title = Localization.instance.Get("UI_LABEL_MESSAGE_TITLE");
				NetworkManager.Instance.Call(OnNetworkCallback_SendPresentToAlly, "MailService.sendPresentToAlly", allyInfo.Key, (int)0, (int)0, title, message);
			}else{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT","UI_LABEL_MESSAGE_NOTIFY","CONFIRM");
			}
		}else if(popupType == PopupType.recv)
		{
			// A reply reuses this popup: switching to send mode and re-rendering enables the input
			// and relabels the button, and allyInfo must already be set for confirm to stay
			// visible.
			popupType = PopupType.send;
			RefreshLabels();
		}		
	}	
	#endregion	
		
	#region Network CallBack
	// 	「MailService.sendPresentToAlly」의 실행 결과를 반영한다.
	private void OnNetworkCallback_SendPresentToAlly(Hashtable result)
	{		
		// Only a positive result shows the success box; the popup closes whatever the result.
		if(int.Parse(result[ "result"].ToString()) > 0)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT","MSG_SEND_MAIL_SUCCEEDED","CONFIRM");
		}
		gameObject.SetActive(false);
	}
	#endregion			
}
