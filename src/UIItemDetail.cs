/*
 * Shows an equipment item's stats and sends its enchant request. SetItemStatInfo fills up to five
 * stat rows and adds an enchant bonus to the first one. OnClickEnchantConfirm checks the player's
 * gold against costGold before calling the server with currentItem's key and id. The reply handler
 * updates gold and the item's enchant exp, then broadcasts the outcome along with targetFrame.
 */
using UnityEngine;
using System.Collections;
using System;


public class UIItemDetail : UIManager
{	

	[HideInInspector]
	public GameObject targetFrame;
	//상세보기에 쓰이는 값들
	protected EquipItem currentItem;    
    protected uint currentID;
	public int currentItemEnchantCount
	{
		get
		{
			return currentItem == null ? 0 : currentItem.EnchantCount;
		}
	}


	/// <summary>
	/// Read from the server table prices/enchantItem, keyed by the item's level and its current
	/// enchant count as strings; 0 when no item is set.
	/// </summary>
	private int costGold
	{
		get
		{
			if (currentItem == null)
				return 0;

			DataEquipment equipData = currentItem.data;
			return NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "prices", "enchantItem", equipData.GetLEVEL().ToString(), currentItem.EnchantCount.ToString() });
		}
	}

	public override void Awake()
	{
		base.Awake();
		

	}

	void OnEnable()
	{

	}

	void OnDisable()
	{
		
	}

	/// <summary>
	/// Row i uses the child "Stat"+i and is hidden when i is past the item's stat count or the stat
	/// is AS_None. statValues needs an entry for each shown row.
	/// </summary>
	void SetItemStatInfo(GameObject root, DataEquipment data, float[] statValues, int enchantCount)
	{
		for (int i = 0; i < 5; i++)
		{
			GameObject obj = GetControlGameObject("Stat" + i, root);
			if (i < data.GetAPPLY_STATCount())
			{
				obj.SetActive(true);
				EAppliableStat stat = (EAppliableStat)(int)data.GetAPPLY_STAT(i);

				if (stat == EAppliableStat.AS_None)
				{
					obj.SetActive(false);
				}
				else
				{
					this.GetControlComponent<UILabel>("labelStatTitle", obj).text = Localization.instance.Get(stat.ToString());
					UILabel statLabel = this.GetControlComponent<UILabel>("labelStat", obj);
					statLabel.text = StatHelper.statToString(statValues[i], stat, false);

					UILabel statEnchantLabel = this.GetControlComponent<UILabel>("labelStatEnchant", obj);

					
					float enchantStatValue = 0;
					// Only the first stat gets a bonus, ceil(value * enchantCount * weight / 100).
					// With value 40, enchant count 3 and weight 10 that is ceil(12.0) = 12; an
					// enchant count of 0 gives 0 and hides the bonus label.
					if (i == 0)
					{
						// 강화 시스템에서 이 능력치에 적용되는 가중치의 /100. config에 입력됨
						enchantStatValue = (float)System.Math.Ceiling((statValues[i] * enchantCount) * NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "equipItemEnchantAbilityUp" }) / 100f);
					}
					


					if (Mathf.Abs(enchantStatValue) > 0)
					{
						statEnchantLabel.gameObject.SetActive(true);
						statEnchantLabel.text = StatHelper.statToString(enchantStatValue, stat, true);
						UIManager.BeginLabelAlpha(statEnchantLabel.gameObject, statEnchantLabel.color);
						// The base label is placed next to the bonus label; with no bonus it takes
						// the bonus label's position instead.
						statLabel.transform.localPosition = StringHelper.GetNextPosition(statEnchantLabel, 2 , false);
					}
					else
					{
						statEnchantLabel.gameObject.SetActive(false);
						statLabel.transform.localPosition = statEnchantLabel.transform.localPosition;
					}
				}
			}
			else
			{
				obj.SetActive(false);
			}
		}
	}

	public void SetItemNormalDetailInfoByItem(EquipItem item, bool showEnchant = false)
	{
		
	}
	
	void OnClickEnchantConfirm(GameObject go)
	{
		if (currentItem != null)
		{
			if (Root.Instance.UserInfo.Gold < costGold)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM", null, string.Empty);
			}
			else
			{
				NetworkManager.Instance.Call(OnNetworkCallback_EnchantEquipItem, "CharacterService.enchantEquipItem", new object[] { currentItem.key, currentItem.id });
			}
		}
	}

	void OnNetworkCallback_EnchantEquipItem(Hashtable result)
	{
		gameObject.SetActive(false);

		// Reply numbers arrive boxed as long, so they are unboxed to long before narrowing to int.
		// A negative gold value is handled as a failed call.
		if ((int)(long)result["gold"] >= 0)
		{
			Root.Instance.UserInfo.SetGold((int)(long)result["gold"]);



			bool isEnchantSuccess = false;
			// Success means the returned enchant exp is higher than the stored value, and only
			// then is the item updated.
			if (currentItem.EnchantExp < (int)(long)result["enchantExp"])
			{
				isEnchantSuccess = true;
				currentItem.EnchantExp = (int)(long)result["enchantExp"];
			}

			Messenger<bool, GameObject>.Broadcast("OnEnchantItem", isEnchantSuccess, targetFrame);
		}
		else
		{
			Debug.LogError("OnNetworkCallback_EnchantEquipItem Error!");
		}

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
