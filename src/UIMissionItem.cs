/*
 * Fills one mission row from a CompletionInfo: its title, its description, a progress slider with
 * a completion mark, and a reward list. RefreshMissionItem picks the reward value and hands it to
 * RefreshRewardItem. That method clears the shared listRewardItem, adds one entry per reward
 * (several for a package) plus an optional experience entry, then repositions the list.
 * RefreshRewardItemValue draws each entry by switching the entry's first XSUIState to the state
 * named after the goods type.
 */
using UnityEngine;

public class UIMissionItem : MonoBehaviour {
	public UILabel			labeTitle;
	public UILabel			labeDesc;
	public UILabel			labelSliderValue;

	public UILabel			labelRewardValue;
	public UISprite			imgRewardIcon;
	public UISprite			imgComplete;

	public XSUIState		rewardState;

	public XSUIList			listRewardItem;

	public UISlider			slider;

	#region MonoBehaviour functions

	void Start()
	{
	}
	
	void Update()
	{
	}
	#endregion
	
	#region functions

	/// <summary>
	/// A null info leaves every widget unchanged. Rewards are rebuilt only when rewardState is
	/// assigned.
	/// </summary>
	public void RefreshMissionItem(CompletionInfo info)
	{
		if(info == null)
		{
			return;
		}

		string strReward	=	info.rewardType.ToString();
				
		if(rewardState != null)
		{
			rewardState.SetActive(strReward);

			// For type 55 the amount shown comes from the server's "rewards"/"vipCashBackValue"
			// table at the user's VIP level, in place of info.rewardValue.
			if(info.type == 55)
			{
				int amount = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("rewards", "vipCashBackValue", Root.Instance.UserInfo.VipLevel.ToString());
	
				RefreshRewardItem(info.rewardType, amount.ToString(), info.rewardUserExp);
			}
			else
			{
				RefreshRewardItem(info.rewardType, info.rewardValue, info.rewardUserExp);
			}

		}

		labeTitle.text	=	info.title;

		// With completion data the row shows progress: count 3 of 5 gives "<3/5>", slider 0.6 and
		// no mark, while a count of 5 or more shows the mark. Without it, the description is the
		// localized text for the completion type formatted with rewardValue, and the progress
		// widgets are hidden.
		if(info.dataCompletion != null)
		{
			labeDesc.text	=	info.dataCompletion.GetDESC();
	
			labelSliderValue.text	=	string.Format("<{0}/{1}>", info.count.ToString(),info.dataCompletion.GetCOUNT());
			
			slider.sliderValue	=	(float)info.count / info.dataCompletion.GetCOUNT();
			slider.gameObject.SetActive(true);
			imgComplete.gameObject.SetActive(info.count >= info.dataCompletion.GetCOUNT());
		}
		else
		{
			labeDesc.text	=	string.Format(Localization.instance.Get(((ECompletionType)info.type).ToString()), info.rewardValue);

			labelSliderValue.text	=	string.Empty;
			slider.gameObject.SetActive(false);
			imgComplete.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// value is a numeric id or an enum id string, except for Material, where it is "id,count":
	/// "1001,5" gives id token "1001" and count 5. A package not found in the dictionary adds no
	/// entries.
	/// </summary>
	public void RefreshRewardItem(EGoodsType type, string value, int userExp = 0)
	{
		listRewardItem.ClearItems();

		if(type == EGoodsType.Package)
		{
			uint id;

			if(!uint.TryParse(value, out id))
			{
				id = DataPackage.GetIDByEnumID(value);
			}

			DataPackage data;

			if(DataPackage.GetDicDataPackage().TryGetValue(id, out data))
			{
				for(int i=0;i<data.GetREWARD_TYPECount();i++)
				{
					GameObject	go	=	listRewardItem.AddItem(i.ToString(),gameObject) as GameObject;

					go.SetActive(true);

					if(data.GetREWARD_TYPE(i)==(uint)EGoodsType.Material)
					{
						string	[]tokens	=	data.GetREWARD_VALUE(i).Split(',');
						RefreshRewardItemValue(go, (EGoodsType)data.GetREWARD_TYPE(i), tokens[0], int.Parse(tokens[1]));
					}
					else
					{
						RefreshRewardItemValue(go, (EGoodsType)data.GetREWARD_TYPE(i), data.GetREWARD_VALUE(i), 0);
					}
				}
			}
		}
		else
		{
			GameObject	go	=	listRewardItem.AddItem(type.ToString(),gameObject) as GameObject;
			
			go.SetActive(true);
			
			if(type == EGoodsType.Material)
			{
				string	[]tokens	=	value.Split(',');
				RefreshRewardItemValue(go, type, tokens[0], int.Parse(tokens[1]));
			}
			else
			{
				RefreshRewardItemValue(go, type, value, 0);
			}

		}


		// The experience entry is filled here rather than through RefreshRewardItemValue because
		// it uses the "UserExp" state. If that state is missing, the method returns before
		// OnReposition runs.
		if(userExp >0)
		{
			GameObject	go	=	listRewardItem.AddItem("UserExp",gameObject) as GameObject;
			
			go.SetActive(true);
			
			XSUIState[] states = go.GetComponentsInChildren<XSUIState>(true);
			
			if(states.Length > 0)
			{
				
				GameObject stateobj	=	states[0].SetActive("UserExp");
				if(stateobj == null)
					return;
				
				UILabel[] labels	=	stateobj.GetComponentsInChildren<UILabel>(true);
				if(labels != null && labels.Length > 0)
				{
					labels[0].text	=	userExp.ToString();
					
					labels[0].gameObject.SetActive(true);
				}
			}
		}

		listRewardItem.OnReposition();
	}

	/// <summary>
	/// Goods types write value into the first label. Characters, equipment and materials resolve
	/// value to an id, numerically or through GameHelper.GetIDByEnumID, and fill the matching
	/// frame; materials pass count and equipment passes 1.
	/// </summary>
	void	RefreshRewardItemValue(GameObject go, EGoodsType type, string value, int count = 0)
	{
		XSUIState[] states = go.GetComponentsInChildren<XSUIState>(true);
		
		if(states.Length > 0)
		{
			
			GameObject stateobj	=	states[0].SetActive(type.ToString());
			if(stateobj == null)
				return;
			
			UILabel[] labels	=	stateobj.GetComponentsInChildren<UILabel>(true);
			if(labels != null && labels.Length > 0)
			{
				if(GameHelper.IsGoods(type))
				{
					labels[0].text	=	value;
					
					labels[0].gameObject.SetActive(true);
				}
			}
			
			if(type == EGoodsType.Character)
			{
				UICharacterFrameLow[] characterFrames	=	stateobj.GetComponentsInChildren<UICharacterFrameLow>(true);
				
				if(characterFrames.Length > 0)
				{
					uint	id;
					
					if(!uint.TryParse(value, out id))
					{
						id = GameHelper.GetIDByEnumID(value);
					}
					
					UIManagerHelper.SetCharacterFrameLowByID( characterFrames[0].gameObject, id, false, true);
				}
			}
			else if(type == EGoodsType.Equipment)
			{
				UIItemFrame[] itemFrames	=	stateobj.GetComponentsInChildren<UIItemFrame>(true);
				
				if(itemFrames.Length > 0)
				{
					uint	id;
					
					if(!uint.TryParse(value, out id))
					{
						id = GameHelper.GetIDByEnumID(value);
					}
					
					UIManagerHelper.SetItemFrame( itemFrames[0].gameObject, id, 1, true);
				}
			}
			else if(type == EGoodsType.Material)
			{
				UIItemFrame[] itemFrames	=	stateobj.GetComponentsInChildren<UIItemFrame>(true);
				
				if(itemFrames.Length > 0)
				{
					uint	id;
					
					if(!uint.TryParse(value, out id))
					{
						id = GameHelper.GetIDByEnumID(value);
					}
					
					UIManagerHelper.SetItemFrame( itemFrames[0].gameObject, id, count, true);
				}
			}

		}
	}
	
	#endregion
}
