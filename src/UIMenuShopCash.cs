/*
 * Cash shop panel: fills each item's amount label from the server's "purchases" table and turns a
 * tapped item into a confirmed "ShopService.buyUserCash" call. RefreshLabels renames each item's
 * parent object to its matching purchases key. The buy handler later reads that name both as the
 * price key and as the data sent to the server. The panel opens on the "OnShowChargeCashUI"
 * broadcast while it listens, and closes on back.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UIMenuShopCash : UIManager
{
    #region methods

	public UIMenuShopCash()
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
                // 캐쉬 보석 갯수 변경
                case "labelCashAmountValue":
                    {
                        // The digits in the parent's name pick the item: a parent named "Item03"
                        // gives "03", which parses to 3, so the first key containing "cash3" is
                        // used. A name with no digits gives an empty match, and int.Parse throws
                        // on it.
                        string numbericContent = Regex.Match(label.transform.parent.gameObject.name, "\\d+").Value;
                        foreach (string key in purchases.Keys)
                        {
                            if (key.Contains("cash" + int.Parse(numbericContent).ToString()))
                            {
                                label.text = string.Format(Localization.instance.Get("UI_LABEL_CASH_AMOUNT"), purchases[key].ToString());
                                // This rename is what lets OnClickBuyCashItem find the price and
                                // the purchase key from the tapped button's parent.
                                label.transform.parent.gameObject.name = key;
                                break;
                            }
                        }
                    }
                    break;
                case "labelCashValue":
                    {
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
        Messenger.AddListener("OnShowChargeCashUI", OnShowChargeCashUI);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("OnShowChargeCashUI", OnShowChargeCashUI);
    }

	#region Private Methods

	private void OnClickBack(GameObject go)
	{
		Debug.Log ("UIMenuShopCash::OnClickBack()");

		gameObject.SetActive(false);
	}

    private void OnShowChargeCashUI()
    {
        Debug.Log("UIMenuShopCash::OnShowChargeCashUI()");

        gameObject.SetActive(true);
    }

	private void OnClickBuyCashItem(GameObject go)
	{
        Debug.Log("UIMenuShopCash::OnClickBuyCashItem() : " + go.transform.parent.gameObject.name);

        // The parent name is the purchases key set in RefreshLabels; it is also handed to the
        // message box as data so the callback can send it.
        int price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("purchases", go.transform.parent.gameObject.name);

        MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", string.Format(Localization.instance.Get("MSG_QUESTION_BUY_CASH"), price),
                                                "NO", "YES", OnMessageBoxCallback_BuyCash, go.transform.parent.gameObject.name);

	}

    private void OnMessageBoxCallback_BuyCash(int index, string data)
    {
        if (1 == index)
        {
            // The data string carried through the message box is the purchases key, sent as the
            // purchase argument.
            NetworkManager.Instance.Call(OnNetworkCallback_BuyUserCash, "ShopService.buyUserCash", data);
        }
    }

	#endregion

	#region Network CallBack

    private void OnNetworkCallback_BuyUserCash(Hashtable result)
    {
        // The reply carries the new cash total, which replaces the local value rather than being
        // added to it.
        Root.Instance.UserInfo.SetCash((int)(long)result["cash"]);
        Messenger.Broadcast("OnRefreshTopMenu");

        MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_BUY_SUCCEEDED");
    }

	#endregion

    #endregion

}
