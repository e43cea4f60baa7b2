/*
 * Invites a user to the raid by nickname. A search first checks the nickname, then asks
 * uiInvitePopup.uiRaid for a free slot and whether the name may be invited, and then asks the
 * server for the user. The reply sends a chat invite, adds a pending invite slot, clears the field
 * and shows a message whose callback closes the popup. The field is also cleared each time the
 * popup opens.
 */
using UnityEngine;
using System.Collections;

public class UISearchPopup : MonoBehaviour
{
	public UILabel labelID;
	public UIInvitePopup uiInvitePopup;
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	void OnEnable()
	{
		labelID.text = string.Empty;
	}
	
	void OnDisable()
	{
	}
	
	private void OnClickSearch(GameObject go)
	{
		if(!GameHelper.CheckNickName(labelID.text))	return;

		if (!uiInvitePopup.uiRaid.IsEmptySlot())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_INVITE_FULL", "CONFIRM");
			uiInvitePopup.gameObject.SetActive(false);
			// With no free slot, both this popup and the invite popup close.
			gameObject.SetActive(false);
			return;
		}

		if (!uiInvitePopup.uiRaid.CanInviteUser(labelID.text))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_INVITE_ALREADY", "CONFIRM");
			// For a name that can't be invited, the field is cleared and the popup stays open for
			// another name.
			labelID.text = string.Empty;
			return;
		}

		NetworkManager.Instance.Call(OnNetworkCallback_FindUser, "UserService.findUser", 3, labelID.text);
	}

	private void OnNetworkCallback_FindUser(System.Collections.Hashtable result)
	{						
		// The key arrives as a string and is parsed to uint.
		uint userKey = uint.Parse((string)result["userKey"]);

		NetworkManager.ChatInterface.SendInviteUser(userKey, labelID.text, UIRaid.DungeonID, UIRaid.ChannelID);

		uiInvitePopup.uiRaid.AddInviteSlot(userKey, labelID.text);

		// The label is cleared only after its nickname has been used for the chat invite and the
		// slot.
		labelID.text = string.Empty;

		MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_INVITE_SUCCESS", "CONFIRM", OnMessageBoxCallback_Invite);
	}
	
	private void OnMessageBoxCallback_Invite(int buttonIndex, string data)
	{
		gameObject.SetActive(false);
	}
}
