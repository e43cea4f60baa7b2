/*
 * Gold shop panel: fills each item's amount and price labels from the server's "purchases" table
 * and turns a tapped item into a confirmed "ShopService.buyUserGold" call. As in the cash panel,
 * RefreshLabels renames each item's parent to its purchases key. The buy handler then reads that
 * name for the price and for the amount shown in the question. The reply updates both gold and
 * cash, refreshes the top menu and posts the new gold total to a leaderboard.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UIMenuShopGold : UIManager
{
    #region methods

	public UIMenuShopGold()
	{
	}
	
	public override void Awake()
	{
		base.Awake();
	}
	
	// Use this for initialization
	void Start ()
	{
        RefreshLabels();
	}

    private void RefreshLabels()
    {
        IDictionary purchases = NetworkManager.Instance.ServerProperty.GameExtraInfos<IDictionary>("purchases");

        UILabel[] labels = transform.GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < labels.Length; i++)
        {
            UILabel label = labels[i];
            switch (label.gameObject.name)
            {
                // 골드량 변경
                case "labelGoldAmountValue":
                    {
                        // The digits select the item: a parent "Item2" picks the first key
                        // containing "gold2". Labels are visited in hierarchy order, so they are
                        // read from whatever name the parent has at that moment, which may already
                        // be the key set by the other case.
                        string numbericContent = Regex.Match(label.transform.parent.gameObject.name, "\\d+").Value;
                        foreach (string key in purchases.Keys)
                        {
                            if (key.Contains("gold" + int.Parse(numbericContent).ToString()))
                            {
                                string[] strKeys = key.Split('.');
                                // The amount shown is the text after the first dot of the key; a
                                // key "gold2.1000" gives "1000". The key needs at least one dot,
                                // or strKeys[1] is out of range.
                                label.text = string.Format(Localization.instance.Get("UI_LABEL_GOLD_AMOUNT"), strKeys[1]);
                                label.transform.parent.gameObject.name = key;
                                break;
                            }
                        }
                    }
                    break;
                // 가격 변경
                case "labelGoldValue":
                    {
                        string numbericContent = Regex.Match(label.transform.parent.gameObject.name, "\\d+").Value;
                        foreach (string key in purchases.Keys)
                        {
                            if (key.Contains("gold" + int.Parse(numbericContent).ToString()))
                            {
                                // The price label shows the key's value in the purchases table,
                                // while the amount label shows part of the key itself.
                                label.text = string.Format(Localization.instance.Get("UI_LABEL_GOLD_VALUE"), purchases[key].ToString());
                                break;
                            }
                        }
                    }
                    break;
            }
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
	}

    void OnEnable()
    {
        RefreshLabels();
        Messenger.AddListener("OnShowChargeGoldUI", OnShowChargeGoldUI);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("OnShowChargeGoldUI", OnShowChargeGoldUI);
    }

	#region Private Methods

	private void OnClickBack(GameObject go)
	{
		Debug.Log ("UIMenuShopGold::OnClickBack()");

		gameObject.SetActive(false);
	}

    private void OnShowChargeGoldUI()
    {
        Debug.Log("UIMenuShop::OnShowChargeGoldUI()");

        gameObject.SetActive(true);
    }

	private void OnClickBuyGoldItem(GameObject go)
	{
        Debug.Log("UIMenuShop::OnClickBuyGoldItem() : " + go.transform.parent.gameObject.name);

        string[] strKeys = go.transform.parent.gameObject.name.Split('.');

        int price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("purchases", go.transform.parent.gameObject.name);

        // The question shows the amount taken from the key's second dot segment and the price from
        // the table, and it passes the key on as data for the callback.
        MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", string.Format(Localization.instance.Get("MSG_QUESTION_BUY_GOLD"), strKeys[1], price.ToString()),
                                                "NO", "YES", OnMessageBoxCallback_BuyGold, go.transform.parent.gameObject.name);

	}

    private void OnMessageBoxCallback_BuyGold(int index, string data)
    {
        if (1 == index)
        {
            NetworkManager.Instance.Call(OnNetworkCallback_BuyUserGold, "ShopService.buyUserGold", data);
        }
    }

	#endregion

	#region Network CallBack

    private void OnNetworkCallback_BuyUserGold(Hashtable result)
    {
        // The reply carries new gold and cash totals, and both replace the local values.
        Root.Instance.UserInfo.SetGoldAndCash((int)(long)result["gold"], (int)(long)result["cash"]);
        Messenger.Broadcast("OnRefreshTopMenu");

 		MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_BUY_SUCCEEDED");


        // Posted after the update, so the leaderboard receives the new gold total.
        FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold);
    }

	#endregion

    #endregion
}
