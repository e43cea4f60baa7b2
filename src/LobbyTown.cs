/*
 * Runs the lobby town screen: it sets content buttons to open or closed, counts down shop rebuy
 * timers and routes clicks to the shop or to windows. On enable it subscribes to two Messenger
 * events, resets the colliders, and sets each button's State child from the user's progress.
 * SetRebuyItemID builds one RebuyItemInfo per usable slot. Update then passes every entry to
 * CountRebuyTimer each frame, which updates its label, progress bar and Free/Delay state.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Collections.Generic;

public class LobbyTown : UIManager
{
	public GameObject selectWorld;
	public GameObject dailyDungeon;
	public GameObject shop;
	public GameObject[] boundingCollider;
	public GameObject[]	items;
	/// <summary>
	/// Shop ids, paired by index with items; a zero id leaves that slot without a rebuy timer.
	/// </summary>
	public int[] ids;
	
	public enum ERebuyState
	{
		RebuyDelay,
		FreeSell
	}
	
	public class RebuyItemInfo
	{
		public UISlider  progressbar;
		public UILabel   label;
		public ERebuyState state;
		public uint   id;
		public XSUIState	delayState;
		/// <summary>
		/// Set to true while a delay is running, so the switch to free sale happens only once after
		/// the timer reaches zero.
		/// </summary>
		public bool checkCompletion;
	}
	List<RebuyItemInfo> RebuyInfos = new List<RebuyItemInfo>();
	
    void Awake()
    {
		base.Awake();
		SetRebuyItemID();

    }

    void OnEnable()
    {
		Messenger.AddListener("OnSetRebuyItemID", SetRebuyItemID);
		Messenger.AddListener("ResetBoundingCollider", ResetBoundingCollider);
		ResetBoundingCollider();

		// name and contents are paired by index, so both arrays must keep the same length and
		// order.
		string[] name = { "btnTreasureIsland", "btnRaid", "btnArena", "btnDailyDungeon" };
		EContentsByLastDungeon[] contents = { EContentsByLastDungeon.Treasure, EContentsByLastDungeon.MultiRaidEasy, EContentsByLastDungeon.Arena, EContentsByLastDungeon.Daily };
		for (int i = 0, iMax = contents.Length; i < iMax; ++i)
		{
			GameObject obj = this.GetControlGameObject(name[i], this.gameObject);
			if (obj != null)
			{
				XSUIState state = this.GetControlComponent<XSUIState>("State", obj);
				if (state != null)
				{
					// A button whose content cannot be entered yet shows its Close state;
					// otherwise it shows Open.
					state.SetActive(Root.Instance.UserInfo.IsEnterContentByLastDungeon(contents[i], false) == false ? "Close" : "Open");
				}
			}
		}
		
		string[] userLevelName = { "btnHeroTournament" };
		EContentsByUserLevel[] userLevelContents = { EContentsByUserLevel.HeroTournament };
		for (int i = 0, iMax = userLevelContents.Length; i < iMax; ++i)
		{
			GameObject obj = this.GetControlGameObject(userLevelName[i], this.gameObject);
			if (obj != null)
			{
				XSUIState state = this.GetControlComponent<XSUIState>("State", obj);
				if (state != null)
				{
					state.SetActive(Root.Instance.UserInfo.IsOpenContentByUserLevel(userLevelContents[i]) == false ? "Close" : "Open");
				}
			}
		}

    }

    void OnDisable()
    {
		// Removes the same listeners that OnEnable added, so a disabled lobby no longer reacts to
		// those messages.
		Messenger.RemoveListener("OnSetRebuyItemID", SetRebuyItemID);
		Messenger.RemoveListener("ResetBoundingCollider", ResetBoundingCollider);
    }
	
	void Start ()
    {
    }

    void Update ()
    {
		foreach (var item in RebuyInfos)
		{
			CountRebuyTimer(item);
		}
    }
	
	void SetRebuyUI(RebuyItemInfo item)
	{
		if(item.state == ERebuyState.FreeSell)
		{
			item.delayState.SetActive("Free");
		}
		else if(item.state == ERebuyState.RebuyDelay)
		{
			item.delayState.SetActive("Delay");
		}
		else
		{
			Debug.LogError("currentState is NotChecking!");
		}
	}
	
	/// <summary>
	/// Reads exactly the first five slots, so ids and items need at least five entries. A slot is
	/// skipped when its id is zero, its item is null or the id is not in the shop table. The
	/// remaining delay is the expiry time minus the server time. A positive value starts the slot
	/// in Delay; otherwise it starts in Free.
	/// </summary>
	private void SetRebuyItemID()
	{
		for(int idx = 0; idx < 5; ++idx)
		{
			if(ids[idx] == 0)
				continue;
			
			if(items[idx] == null)
				continue;
			
			DataShop shopData;
			if(DataShop.GetDicDataShop().TryGetValue((uint)ids[idx], out shopData) == false)
				continue;
			
			RebuyItemInfo item = new RebuyItemInfo();
			item.id = (uint)ids[idx];
			// Each item needs children with these exact names that carry the matching components.
			item.progressbar = GameObjectHelper.Search(items[idx].transform, "progressbarRebuy").GetComponent<UISlider>();
			item.label = GameObjectHelper.Search(items[idx].transform, "labelRebuy").GetComponent<UILabel>();
			item.delayState = GameObjectHelper.Search(items[idx].transform, "DelayState").GetComponent<XSUIState>();
			
			RebuyInfo info = Root.Instance.UserInfo.GetRebuyLocalInfo(item.id);
			
			TimeSpan currentRebuyDelay = TimeSpan.Zero;
			if(info.expiredTime != null)
			{
				currentRebuyDelay = DateTime.Parse(info.expiredTime) - TimeHelper.GetServerCurrentTime();
			}
			else
			{
				//재구매 시간일 경우 판매중으로 체크
				item.state = ERebuyState.FreeSell;
				item.checkCompletion = true;
			}
			
			
			if(currentRebuyDelay > TimeSpan.Zero)
			{
				item.state = ERebuyState.RebuyDelay;
				item.checkCompletion = false;
			}
			else
			{
				item.state = ERebuyState.FreeSell;
				item.checkCompletion = true;
			}
			
			SetRebuyUI(item);
			RebuyInfos.Add(item);
		}
	}
	
	/// <summary>
	/// Returns early when there is no user info or no expiry time. While time remains, the label
	/// shows the remaining time and the bar shows the remaining fraction of REBUY_PERIOD, which is
	/// in minutes. For example, with a period of 30 (1800 s) and 900 s left, the slider is set to
	/// 0.5.
	/// </summary>
	void CountRebuyTimer(RebuyItemInfo rebuyItem)
	{
		if(Root.Instance.UserInfo == null)
			return;

		RebuyInfo info = Root.Instance.UserInfo.GetRebuyLocalInfo(rebuyItem.id);
		if(info.expiredTime == null)
			return;
		
		TimeSpan currentRebuyDelay = DateTime.Parse(info.expiredTime) - TimeHelper.GetServerCurrentTime();
		if(currentRebuyDelay > TimeSpan.Zero && info.expiredTime != null)
		{
			rebuyItem.label.text = TimeHelper.GetDiffTimeToCurrentTimeAnGetFullString(DateTime.Parse(info.expiredTime));
			
			DataShop shopData;
			if(DataShop.GetDicDataShop().TryGetValue(rebuyItem.id, out shopData))
			{
				if(shopData.GetREBUY_PERIOD() > 0)
				{
					float diffTime = (float)currentRebuyDelay.TotalSeconds;
					int rebuyPeriod = shopData.GetREBUY_PERIOD() * 60;
					float progress = diffTime / rebuyPeriod;

					rebuyItem.progressbar.sliderValue = progress;	
				}
			}
			
			rebuyItem.state = ERebuyState.RebuyDelay;
			SetRebuyUI(rebuyItem);
			rebuyItem.checkCompletion = true;
		}
		else if(currentRebuyDelay <= TimeSpan.Zero && info.expiredTime != null && rebuyItem.checkCompletion == true)
		{
			rebuyItem.state = ERebuyState.FreeSell;
			SetRebuyUI(rebuyItem);	
			rebuyItem.checkCompletion	= false;
		}
	}
	
	public void ResetBoundingCollider()
	{
		StartCoroutine(DelayBoundingCollider());
	}
	
	/// <summary>
	/// Disables every bounding collider, waits 1.5 seconds of scaled game time, then enables them
	/// again. Each call to ResetBoundingCollider starts its own coroutine.
	/// </summary>
	IEnumerator DelayBoundingCollider()
	{
		for(int ii = 0; ii < boundingCollider.Length; ++ii)
		{
			boundingCollider[ii].SetActive(false);
		}
		yield return new WaitForSeconds(1.5f);
		
		for(int ii = 0; ii < boundingCollider.Length; ++ii)
		{
			boundingCollider[ii].SetActive(true);
		}
	}

	void OnClickDailyDungeon(GameObject go)
	{
		if (Root.Instance.UserInfo.IsEnterContentByLastDungeon(EContentsByLastDungeon.Daily, true) == false)
			return;
		
		UIWindowManager.Instance.OnShowUIWindow("DailyDungeon", true);
	}
	
	void OnClickGatchaCash(GameObject go)
	{
		shop.SetActive(true);
		shop.GetComponent<UIShop>().SetShopState(UIShop.Tab.Character);
	}
	
	/// <summary>
	/// Opens the same Character tab as OnClickGatchaCash.
	/// </summary>
	void OnClickGatchaAllyPoint(GameObject go)
	{
		shop.SetActive(true);
        shop.GetComponent<UIShop>().SetShopState(UIShop.Tab.Character);
    }
	
	void OnClickItem(GameObject go)
	{
		shop.SetActive(true);
		shop.GetComponent<UIShop>().SetShopState(UIShop.Tab.Item);
	}
	
	void OnClickGold(GameObject go)
	{
		shop.SetActive(true);
        shop.GetComponent<UIShop>().SetShopState(UIShop.Tab.VipRecharge);
    }
}
