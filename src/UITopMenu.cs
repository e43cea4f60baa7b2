/*
 * Keeps the top bar of currencies and both stamina gauges in step with the user data held by Root.
 * On enable it fills every part at once, subscribes to three refresh messages, and starts a timer
 * that refreshes only the time-to-full labels twice a second. OnDisable cancels the timer and
 * removes the subscriptions. Labels are found by child object name, so a label shows a value only
 * if its name matches a case. The charge buttons open the shop window on a given tab.
 */
using UnityEngine;

public class UITopMenu : UIManager
{
	public override void Awake()
	{
		base.Awake();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnEnable()
	{
		// The first run is immediate and then repeats every 0.5 seconds, so the countdown text
		// advances without a full refresh.
		InvokeRepeating("RefreshAllStaminaRestTimeToFull", 0.0f, 0.5f);
		// Each AddListener here has a matching RemoveListener in OnDisable.
		Messenger.AddListener("OnRefreshStaminaUI", OnRefreshStaminaUI);
		Messenger.AddListener("OnRefreshPStaminaUI", OnRefreshPStaminaUI);
		Messenger.AddListener("OnRefreshTopMenu", OnRefreshTopMenu);
		
		RefreshTopMenu();
	}
	
	void OnDisable()
	{
		CancelInvoke("RefreshAllStaminaRestTimeToFull");
		Messenger.RemoveListener("OnRefreshStaminaUI", OnRefreshStaminaUI);
		Messenger.RemoveListener("OnRefreshTopMenu", OnRefreshTopMenu);
		Messenger.RemoveListener("OnRefreshPStaminaUI", OnRefreshPStaminaUI);
	}
	
	void RefreshLabels()
	{
		// Passing true includes inactive labels, so hidden panels are updated too and are current
		// when they are shown.
		UILabel[] labels = GetComponentsInChildren<UILabel>(true);
		UserInfo info = Root.Instance.UserInfo;
		
		// With no user loaded, nothing is written and the labels keep their old text.
		if (info == null)
		{
			return;
		}

		foreach(UILabel label in labels)
		{
			switch(label.gameObject.name)
            {
			case "labelCashValue":
				label.text = info.Cash.ToString();
				break;
			case "labelGoldValue":
				label.text = info.Gold.ToString();
				break;
			case "labelAllyPointValue":
				// Ally points are shown against the server maximum, for example 40/100.
				label.text = info.AllyPoint.ToString() + "/" + NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "allyPoint");
				break;
			case "labelSkullRingValue":
				label.text = info.SkullRing.ToString();
				break;
			case "labelTrophyValue":
				label.text = info.Trophy.ToString();
				break;
			case "labelSilverValue":				
				label.text = info.Silver.ToString();
				break;
			case "labelGemValue":
				label.text = info.Gem.ToString();
				break;
			case "labelMaterialValue":
				label.text = info.EventMaterial.ToString();
				break;
			case "labelTrophylValue":
				label.text = info.Trophy.ToString();
				break;
			}			
		}
	}
	
	void RefreshTopMenu()
	{
		RefreshLabels();
		RefreshStaminaInfo();
		RefreshPStaminaInfo();
	}
	
	void RefreshStaminaInfo()
	{
		if (Root.Instance.UserInfo == null) return;
				
		if (GetLabel("StaminaValue") != null)
		{
			// Shows current stamina over maximum, for example 30/60.
			GetLabel("StaminaValue").text = Root.Instance.UserInfo.Stamina.ToString() + "/" + Root.Instance.UserInfo.MaxStamina.ToString();
		}
		
		GameObject go = GetControlGameObject("Stamina", gameObject);
		if (go != null)
		{
			UISlider slider = this.GetControlComponent<UISlider>("SliderIcon", go);
			// Cast to float so 30 of 60 gives 0.5 instead of integer division's 0.
			slider.sliderValue = (float)Root.Instance.UserInfo.Stamina / (float)Root.Instance.UserInfo.MaxStamina;
			// Also updates the countdown now rather than waiting for the next timer tick.
			RefreshStaminaRestTimeToFull();
		}
	}
	
	void RefreshPStaminaInfo()
	{
		if (Root.Instance == null || Root.Instance.UserInfo == null) return;
		
		if (GetLabel("PvPStaminaValue") != null)
		{
			GetLabel("PvPStaminaValue").text = Root.Instance.UserInfo.PStamina.ToString() + "/" + Root.Instance.UserInfo.MaxPStamina.ToString();
		}
		
		GameObject go = GetControlGameObject("StaminaPVP", gameObject);
		if (go != null)
		{
			UISlider slider = this.GetControlComponent<UISlider>("SliderIcon", go);
			slider.sliderValue = (float)Root.Instance.UserInfo.PStamina / (float)Root.Instance.UserInfo.MaxPStamina;
			RefreshPStaminaRestTimeToFull();
		}
		
	}
		
	void RefreshAllStaminaRestTimeToFull()
	{
		RefreshStaminaRestTimeToFull();
		RefreshPStaminaRestTimeToFull();
	}
	
	void RefreshStaminaRestTimeToFull()
	{
		if (Root.Instance == null ||
			Root.Instance.UserInfo == null)
		{
			return;
		}
		
		// Visiting users get no normal stamina countdown text; the PvP countdown has no such
		// check.
		if (Root.IsVisitUser == true) return;
		
		if (Root.Instance.UserInfo.IsStaminaFull == true)
		{
			if (GetLabel("StaminaUpdatedTime") != null)
			{
				// When stamina is full, a localized full message replaces the countdown.
				GetLabel("StaminaUpdatedTime").text = Localization.instance.Get("MSG_FULL_STAMINA");
			}
		}
		else
		{
			if (GetLabel("StaminaUpdatedTime") != null)
			{
				// Otherwise the text comes already formatted from UserInfo.
				GetLabel("StaminaUpdatedTime").text = Root.Instance.UserInfo.StaminaRestTimeToFull;
			}
		}
	}
	
	void RefreshPStaminaRestTimeToFull()
	{
		if (Root.Instance == null ||
			Root.Instance.UserInfo == null)
		{
			return;
		}
		
		if (Root.Instance.UserInfo.IsPStaminaFull)
		{
			if (GetLabel("PvPStaminaUpdatedTime") != null)
			{
				GetLabel("PvPStaminaUpdatedTime").text = Localization.instance.Get("MSG_FULL_PSTAMINA");
			}
		}
		else
		{
			if (GetLabel("PvPStaminaUpdatedTime") != null)
			{
				GetLabel("PvPStaminaUpdatedTime").text = Root.Instance.UserInfo.PStaminaRestTimeToFull;
			}
		}
	}
	
	void OnRefreshStaminaUI()
	{
		RefreshStaminaInfo();
	}
	
	void OnRefreshPStaminaUI()
	{
		RefreshPStaminaInfo();
	}
	
	void OnRefreshTopMenu()
	{
		RefreshTopMenu();
	}
	
	void OnClickChargeCash(GameObject go)
	{
		GameObject goShop = UIWindowManager.Instance.GetUIWindow("Shop").gameObject;
		goShop.SetActive(true);
		// The cash button opens the Cash tab, while the gold and both stamina buttons open
		// VipRecharge.
		goShop.GetComponent<UIShop>().SetShopState(UIShop.Tab.Cash);
	}
	
	void OnClickChargeGold(GameObject go)
	{
		GameObject goShop = UIWindowManager.Instance.GetUIWindow("Shop").gameObject;
		goShop.SetActive(true);
		goShop.GetComponent<UIShop>().SetShopState(UIShop.Tab.VipRecharge);
	}
	
	void OnClickChargeStamina(GameObject go)
	{
		GameObject goShop = UIWindowManager.Instance.GetUIWindow("Shop").gameObject;
		goShop.SetActive(true);
		goShop.GetComponent<UIShop>().SetShopState(UIShop.Tab.VipRecharge);
	}
	
	void OnClickChargePVPStamina(GameObject go)
	{
		GameObject goShop = UIWindowManager.Instance.GetUIWindow("Shop").gameObject;
		goShop.SetActive(true);
		goShop.GetComponent<UIShop>().SetShopState(UIShop.Tab.VipRecharge);
	}
	
	void OnClickChat(GameObject go)
	{
		Messenger.Broadcast("OnShowChatting");
	}
}
