/*
 * Collects up to ten characters for selling, keeping their keys in a set along with a running gold
 * total. Selections arrive through the OnSelectedInventoryCharacter message, which is subscribed
 * only while the panel is enabled. Each selection toggles a key and recomputes the total from the
 * server's per-grade price list. Selling sends the keys as one comma list, asking first when any
 * is high grade, and the reply updates gold and removes the sold characters locally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIUnitSell : MonoBehaviour
{
	const int _max = 10;

	public UILabel labelPrice;
	public UILabel labelSelectCount;

	/// <summary>
	/// Exposes the live selection set.
	/// </summary>
	public HashSet<uint> keyGroup
	{
		get
		{
			return keys;
		}
	}

	HashSet<uint>		keys = new HashSet<uint>();
	/// <summary>
	/// Kept from OnClickSell so the confirmation callback can resend the same list.
	/// </summary>
	string				keyValues = string.Empty;

	int totalPrice;

	void OnNetworkCallback_SellCharacter (Hashtable data)
	{
		Root.Instance.UserInfo.SetGold((int)(long)data["gold"]);

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

		// Sold characters are removed from the user's data before keys is cleared.
		var iter = keys.GetEnumerator();
		while (iter.MoveNext())
			Root.Instance.UserInfo.RemoveCharInfoByKey(iter.Current);

		keys.Clear();
		totalPrice = 0;

		Refresh();
		Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign);
		MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_SELL_SUCCESSED", "CONFIRM", null, string.Empty);

		FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold);
	}

	void OnMessageBoxCallback_RetryRequest (int buttonIndex, string data)
	{
		// Index 1 is the second button, which OnClickSell labels YES.
		if (buttonIndex == 1)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_SellCharacter, "CharacterService.sellCharacter", keyValues);
		}
	}

	void OnClickSell (GameObject go)
	{
		if (keys.Count <= 0)
			return;

		bool highGradeExist = false;
		// Rebuilt on each click, so keys 7, 12 and 30 become a list like "7,12,30" in the set's
		// enumeration order.
		keyValues = string.Empty;
		var iter = keys.GetEnumerator();
		while (iter.MoveNext())
		{
			CharInfo info = Root.Instance.UserInfo.GetCharInfoByKey(iter.Current);
			// Any grade of A or above asks for confirmation before selling.
			if (info.GetGrade() >= EGrade.A)
				highGradeExist = true;

			if (keyValues.Length > 0)
				keyValues += ",";

			keyValues += iter.Current.ToString();
		}

		if (highGradeExist == true)
		{
			MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"),
			                                          string.Format(Localization.instance.Get("MSG_QUESTION_RARESELLCHARACTERS"), totalPrice),
			                                          Localization.instance.Get("NO"),
			                                          Localization.instance.Get("YES"),
				                                      OnMessageBoxCallback_RetryRequest);
		}
		else
			NetworkManager.Instance.Call(OnNetworkCallback_SellCharacter, "CharacterService.sellCharacter", keyValues);
	}

	void Refresh ()
	{
		if (labelPrice != null)
			labelPrice.text = totalPrice.ToString();

		if (labelSelectCount != null)
			labelSelectCount.text = keys.Count.ToString() + "/" + _max.ToString();
	}

	void OnSelectedInventoryCharacter (CharInfo info)
	{
		// Selecting the same character again removes it, so the message toggles membership.
		var bAdded = keys.Add(info.Key);
		if (bAdded == false)
			keys.Remove(info.Key);

		// The total is recomputed from scratch, with each character's grade used as an index into
		// the server price list. Grades past the list's end add nothing.
		totalPrice = 0;

		ArrayList prices = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("prices", "sellCharacter");

		var iter = keys.GetEnumerator();
		while (iter.MoveNext())
		{
			CharInfo info2 = Root.Instance.UserInfo.GetCharInfoByKey(iter.Current);

			int gradeIndex = (int)info2.CharacterData.GetGRADE();
			if (gradeIndex < prices.Count)
				totalPrice += int.Parse(prices[gradeIndex].ToString());
		}

		Refresh();
	}

	public bool CanBeSold (CharInfo info)
	{
		if (info == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM", null, string.Empty);
			return false;
		}

		// The limit blocks only new keys, so a selected character can still be toggled off at ten.
		if (keys.Contains(info.Key) == false && keys.Count >= _max)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CANT_SELL_LIMITCOUNT", "CONFIRM", null, string.Empty);
			return false;
		}

		if (Root.Instance.UserInfo.IsSettingDeck(info))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CANT_SELL_DECKSETTING", "CONFIRM", null, string.Empty);
			return false;
		}

		if (GameDataManager.Instance.IsLike(info.Key))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CANT_SELL_LIKED", "CONFIRM", null, string.Empty);
			return false;
		}

		return true;
	}

	void Start ()
	{
	}

	void OnEnable ()
	{
		// Each opening starts with an empty selection and a zero total.
		keys.Clear();
		totalPrice = 0;
		Refresh();

		Messenger<CharInfo>.AddListener("OnSelectedInventoryCharacter", OnSelectedInventoryCharacter);
	}

	void OnDisable ()
	{
		Messenger<CharInfo>.RemoveListener("OnSelectedInventoryCharacter", OnSelectedInventoryCharacter);
	}

	void Update ()
	{
	}
}
