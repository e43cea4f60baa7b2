/*
 * Searches for another player by nickname and opens the shared ally-request popup for the match.
 * An empty entry returns quietly, while the unchanged prompt text or the player's own nickname
 * shows an alert. A nickname already in the local ally list opens the popup at once. Any other
 * nickname is sent to the server's findUser call, and the callback builds an AllyInfo from the
 * reply and opens the same popup. In both cases the ID field is then cleared.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIFindAlly : UIManager
{
	public override void Awake()
	{
		Debug.Log("UIFindAlly::Awake() : " + ((!(base.Listener == null)) ? base.Listener.name : "null"));
		base.Awake();
	}

	private void OnEnable()
	{
		// The title is set each time the screen is enabled.
		this.GetLabel("Title", null).text = Localization.instance.Get("UI_LABEL_FINDALLY");
	}

	private void OnDisable()
	{
	}

	private void Update()
	{
	}

	private void OnClickBack(GameObject go)
	{
		Debug.Log("UIFindAlly::OnClickBack()");
	}

	private void OnClickFindID(GameObject go)
	{
		UILabel label = this.GetLabel("ID", null);
		string text = label.text.Trim();
		if (text == string.Empty)
		{
			return;
		}
		// An ID label whose text still equals the localized prompt string is treated as having no
		// nickname entered.
		if (text == Localization.instance.Get("UI_LABEL_FINDALLYID_MESSAGE"))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ALLY_FIND_NICKNAME_ERROR", "CONFIRM", null, string.Empty);
			return;
		}
		if (text == Root.Instance.UserInfo.Nickname)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_YOURSELF_NOT_TARGET", "CONFIRM", null, string.Empty);
			return;
		}
		AllyInfo allyByNickName = Root.Instance.UserInfo.GetAllyByNickName(text);
		if (allyByNickName == null)
		{
			// Only nicknames missing from the local ally list are looked up on the server, with 2
			// passed before the nickname.
			NetworkManager.Instance.Call(new Action<Hashtable>(this.OnNetworkCallback_FindAlly), "UserService.findUser", new object[]
			{
				2,
				text
			});
		}
		else
		{
			UIAllyRequest component = Root.Instance.CommonUIManager.GetControlGameObject("AllyRequest", null).GetComponent<UIAllyRequest>();
			component.AllyInfo = allyByNickName;
			component.gameObject.SetActive(true);
			label.text = string.Empty;
		}
	}

	private void OnNetworkCallback_FindAlly(Hashtable data)
	{
		// The reply is wrapped as a FIND-type AllyInfo for the request popup.
		AllyInfo allyInfo = new AllyInfo(data, AllyInfo.AllyType.FIND);
		UIAllyRequest component = Root.Instance.CommonUIManager.GetControlGameObject("AllyRequest", null).GetComponent<UIAllyRequest>();
		component.AllyInfo = allyInfo;
		component.gameObject.SetActive(true);
		this.GetLabel("ID", null).text = string.Empty;
		// A found user in an ally relation is cached, so a repeat search for the same nickname skips
		// the server; a stranger stays out of the ally list until a request is sent (UIAllyRequest).
		if (allyInfo.State != EAllyStateType.None)
		{
			Root.Instance.UserInfo.AddAlly(allyInfo);
		}
	}
}
