/*
 * Decodes a friend code typed into a label, checks it, and sends it to the server as a
 * recommendation. The server's reply updates the stored recommendation count, shows a success box
 * and broadcasts a refresh message. Every rejected input shows the same FRIEND_RECOMMEND_FAIL
 * message box and sends nothing.
 */
using System.Collections;
using System.Text;
using UnityEngine;

public class UIFriendRecommend : UIManager
{
	public UILabel labelFreindCode;

	private void OnEnable()
	{
		// Resets the label each time the panel is shown, so a code entered on an earlier visit is
		// not sent again.
		labelFreindCode.text = "friend code";
	}

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	private void OnClickConfirm() {
		Debug.Log(labelFreindCode.text);

		// The code is Base64 of the decimal digits in UTF-8: for example "MTIz" decodes to the
		// bytes of "123" and parses to 123.
		string freindCodeBase64 = labelFreindCode.text;  
		byte[] decbuff;  
		try {
			decbuff = System.Convert.FromBase64String(freindCodeBase64);  
		}  
		catch(System.ArgumentNullException) {  
			Debug.LogError("Base 64 string is null.");
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "FRIEND_RECOMMEND_FAIL", "CONFIRM", null);
			return;
		}  
		catch(System.FormatException) {  
			Debug.LogError("Base 64 string length is not 4 or is not an even multiple of 4.");
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "FRIEND_RECOMMEND_FAIL", "CONFIRM", null);
			return;
		}

		string decodedString = System.Text.Encoding.UTF8.GetString(decbuff);
		uint decodedCode = 0;
		if(!uint.TryParse(decodedString, out decodedCode)) {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "FRIEND_RECOMMEND_FAIL", "CONFIRM", null);
			return;
		}

		// Zero and the player's own key are refused before any network call.
		if(decodedCode == 0 || decodedCode == Root.Instance.UserInfo.Key) {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "FRIEND_RECOMMEND_FAIL", "CONFIRM", null);
			return;
		}

		Debug.Log("decodedCode : " + decodedCode);

		NetworkManager.Instance.Call(OnNetworkCallback_Recommendation, "UserService.recommendation", new object[]{decodedCode});
		// The panel closes right after the request is sent, without waiting for the reply.
		gameObject.SetActive(false);
	}

	private void OnClickCancel() {
		gameObject.SetActive(false);
	}

	private void OnNetworkCallback_Recommendation(Hashtable result) {
		// The reply value is unboxed as long before narrowing to int, so it must arrive as a boxed
		// long.
		Root.Instance.UserInfo.Recommendation = (int)((long)result["recommendation"]);
		Debug.LogError("Recommendation count : " + Root.Instance.UserInfo.Recommendation);
		MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "FRIEND_RECOMMEND_SUCCESS", "CONFIRM", null);

		Messenger.Broadcast("RefreshFriendRecommend", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
