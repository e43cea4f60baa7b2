/*
 * Shows the selected nation's skills in a row of frames, each unlocked in turn at a user level of
 * nationSkillMinUserLevel plus index times nationSkillUserLevelStep. Both values are read from
 * server settings in Awake. OnEnable redraws the frames, and each redraw re-selects the remembered
 * index so the detail panel stays in step. The level-up button enchants an unlocked skill for gold
 * or, after confirmation, buys a locked one for cash. The network callbacks write the returned
 * currency and levels into UserInfo, redraw, and play an effect on the selected frame, so
 * selectedSkillLevelIndex must still point at the skill acted on.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class UINationSkillInfo : UIManager
{
	public XSUIState		portrait;
	public UIFilledSprite	imgNation;

	public GameObject		selectedSkillInfo;
	public GameObject		nationInfo;
	public GameObject		btnSkillLevelup;
	public UILabel		labelCostCashValue;

	public UISkillFrame		[]skillFrames;

	int		nationSkillMinUserLevel;
	int		nationSkillUserLevelStep;

	/// <summary>
	/// -1 means nothing is selected; OnSelectSkill hides the detail panel for it.
	/// </summary>
	int		selectedSkillLevelIndex = -1;

	#region MonoBehaviour functions
	
	/// <summary>
	/// The two level settings are read here, before OnEnable first calls RefreshSkillInfo, because
	/// every required-level calculation depends on them.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		nationSkillMinUserLevel		=	NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMinUserLevel");
		nationSkillUserLevelStep	=	NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillUserLevelStep");
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	void OnEnable()
	{
		RefreshSkillInfo();
	}
	
	#endregion

	#region functions

	void RefreshSkillInfo()
	{
		ENation	nation	=	(ENation)(Root.Instance.UserInfo.SelectedNation);

		if(imgNation != null)
		{
			imgNation.spriteName = nation.ToString();
			imgNation.MakePixelPerfect();
		}

		// The nation enum name is upper-cased to find its data row. A missing skill logs an error
		// and stops the loop, leaving that frame and every later one as they were.
		DataNation dataNation	=	DataNation.GetByEnumID(nation.ToString().ToUpper());
		for(int i=0;i<skillFrames.Length;i++)
		{
			DataSkill dataSkill = dataNation.GetSKILL_ID(i);

			if(dataSkill == null)
			{
				Debug.LogError("Wrong Nation Setting : index " + i);
				break;
			}

			skillFrames[i].Set(dataSkill.GetID(), null, UISkillFrame.ECurrentState.Normal, false);
			skillFrames[i].labelLevel.gameObject.SetActive(false);
			
			XSUIState	skillState	=	this.GetControlComponent<XSUIState>("SkillState",skillFrames[i].gameObject);

			// With a minimum of 10 and a step of 5, frame 2 needs user level 20.
			int		requiredLevel	=	nationSkillMinUserLevel + i * nationSkillUserLevelStep;

			int skillLevel	=	Root.Instance.UserInfo.GetNationSkillLevelByIndex(i);
			GameObject go;

			// An owned skill shows "Activated" with its level over the user level. The next skill
			// in sequence, or the first, is "Enable" once the user level reaches its requirement
			// and "Purchasable" before that. Every other skill is "Disable".
			if(skillLevel > 0)
			{
				go = skillState.SetActive("Activated");
				this.GetLabel("Active", go).text = "Lv " + skillLevel.ToString() + "/" + Root.Instance.UserInfo.Level.ToString();
			}
			else
			if(Root.Instance.UserInfo.NationSkillUserLevel + nationSkillUserLevelStep == requiredLevel || requiredLevel == nationSkillMinUserLevel)
			{
				if(requiredLevel <= Root.Instance.UserInfo.Level)
				{
					skillState.SetActive("Enable");
				}
				else
				{
					skillState.SetActive("Purchasable");
				}
			}
			else
			{
				skillState.SetActive("Disable");
			}

			this.GetLabel("Active", skillFrames[i].gameObject).text = "Lv. " + requiredLevel.ToString();

			TweenColor tc = skillState.GetActive().GetComponent<TweenColor>();
			if(tc!=null)
			{
				tc.enabled = true;
			}
		}

		portrait.SetActive(nation.ToString());
		this.GetLabel("Level",nationInfo).text = "LV. " + Root.Instance.UserInfo.Level.ToString();

		// Re-applies the stored selection so the detail panel shows the updated levels; with -1 it
		// only hides the panel.
		OnSelectSkill(selectedSkillLevelIndex);
	}

	/// <summary>
	/// An unlocked skill costs gold of v1 * (skillLevel^v2 / 17600 + 0.0088), rounded half away
	/// from zero: v1 1000, v2 2 and level 10 give about 14.48, so 14. A locked skill costs the cash
	/// price at its index in the server's nationSkillUserLevelByIndex list.
	/// </summary>
	int	GetCostForNationSkill(int index)
	{
		int		requiredLevel	=	nationSkillMinUserLevel + index * nationSkillUserLevelStep;

		if(Root.Instance.UserInfo.NationSkillUserLevel >= requiredLevel)
		{
			int		v1		=	NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "enchantNationSkillValue1");
			float	v2		=	NetworkManager.Instance.ServerProperty.GameExtraInfos<float>("prices", "enchantNationSkillValue2");
			int skillLevel	=	Root.Instance.UserInfo.GetNationSkillLevelByIndex(index);
			double cost		=	v1 * (System.Math.Pow(skillLevel,v2)/17600 + 0.0088f);

			return (int)System.Math.Round(cost, System.MidpointRounding.AwayFromZero);
		}

		System.Collections.ArrayList	requiredLevels	=	NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>("prices", "nationSkillUserLevelByIndex");

		return int.Parse(requiredLevels[index].ToString());
	}

	void OnSelectSkill(int index)
	{
		if(index < 0)
		{
			selectedSkillInfo.SetActive(false);
			return;
		}

		selectedSkillLevelIndex = index;

		// show info
		int	skillLevel		=	Root.Instance.UserInfo.GetNationSkillLevelByIndex(index);

		DataSkill	dataSkill = DataSkill.GetByID(skillFrames[index].id);

		UISkillFrame uiSkillFrame	=	this.GetControlComponent<UISkillFrame>("SkillFrame", selectedSkillInfo);

		uiSkillFrame.Set(dataSkill.GetID(), null, UISkillFrame.ECurrentState.Normal, false);
		this.GetLabel("Name", selectedSkillInfo).text = dataSkill.GetNAME();
		this.GetLabel("Desc", selectedSkillInfo).text = GameHelper.GetSkillDesc(dataSkill.GetID(), skillLevel, skillLevel < Root.Instance.UserInfo.Level);
		this.GetLabel("Level", selectedSkillInfo).text = "Lv " + skillLevel.ToString() + "/" + Root.Instance.UserInfo.Level.ToString();
		selectedSkillInfo.SetActive(true);

		labelCostCashValue.text = GetCostForNationSkill(index).ToString();

		int		requiredLevel	=	nationSkillMinUserLevel + index * nationSkillUserLevelStep;

		// An unlocked skill gets the gold enchant button. A locked skill whose level requirement
		// is met and whose previous step is unlocked is bought at once through
		// ShopService.buyNationSkill. Otherwise the next skill in sequence gets the cash learn
		// button, and any other skill hides the button.
		if(Root.Instance.UserInfo.NationSkillUserLevel >= requiredLevel)
		{
			btnSkillLevelup.gameObject.SetActive(true);
			this.GetSprite("Cash",btnSkillLevelup).spriteName = "Coin";
			this.GetLabel("CashName",btnSkillLevelup).text = Localization.instance.Get("UI_LABEL_NATIONSKILL_ENCHANT");
		}
		else
		{
			// prevLevel is the previous step's requirement, or 0 for the first skill.
			int prevLevel		=	( requiredLevel <= nationSkillMinUserLevel ) ? 0 : requiredLevel - nationSkillUserLevelStep;

			Debug.LogError("Root.Instance.UserInfo.Level : " + Root.Instance.UserInfo.Level + ", skillLevel : " + requiredLevel + ", Root.Instance.UserInfo.NationSkillUserLevel : " + Root.Instance.UserInfo.NationSkillUserLevel + ", prevLevel :" + prevLevel );

			if( Root.Instance.UserInfo.Level >= requiredLevel && Root.Instance.UserInfo.NationSkillUserLevel >= prevLevel)
			{
				NetworkManager.Instance.Call(OnNetworkCallback_BuyNationSkill, "ShopService.buyNationSkill", requiredLevel);;
			}
			else 
			if(Root.Instance.UserInfo.NationSkillUserLevel + nationSkillUserLevelStep == requiredLevel || requiredLevel == nationSkillMinUserLevel)					// Cash Only
			{
				btnSkillLevelup.gameObject.SetActive(true);
				this.GetSprite("Cash",btnSkillLevelup).spriteName = "Cash";
				this.GetLabel("CashName",btnSkillLevelup).text = Localization.instance.Get("UI_LABEL_NATIONSKILL_LEARN");
			}
			else
			{
				btnSkillLevelup.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The frame's object name carries its index, so "SkillFrame3" selects index 3.
	/// </summary>
	void OnClickSkillFrame(GameObject go)
	{
		string		name			=	go.name.Replace("SkillFrame",string.Empty);
		OnSelectSkill(int.Parse( name ));
	}

	/// <summary>
	/// Enchanting is refused once the skill level reaches the user level or gold falls short.
	/// Buying checks cash first and offers the shop's cash tab when short. Otherwise a confirmation
	/// box passes requiredLevel as text to OnMessageBoxCallback_SkillLevelUp.
	/// </summary>
	void OnClickLevelUp(GameObject go)
	{
		if(selectedSkillLevelIndex < 0) return;

		int		requiredLevel	=	nationSkillMinUserLevel + selectedSkillLevelIndex * nationSkillUserLevelStep;

		if(Root.Instance.UserInfo.NationSkillUserLevel >= requiredLevel)
		{
			if(Root.Instance.UserInfo.GetNationSkillLevelByIndex(selectedSkillLevelIndex) >= Root.Instance.UserInfo.Level)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_NATIONSKILL_MAX_LEVEL",
				                                               "CONFIRM", null);
				return;
			}
			
			if( GetCostForNationSkill(selectedSkillLevelIndex) > Root.Instance.UserInfo.Gold)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_GOLD",
				                                             "CONFIRM", null);
				return;
			}
			
			NetworkManager.Instance.Call(OnNetworkCallback_EnchantNationSkill,"UserService.enchantNationSkill", selectedSkillLevelIndex);
		}
		else
		{
			if( GetCostForNationSkill(selectedSkillLevelIndex) > Root.Instance.UserInfo.Cash)
			{
				MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH",
				                                             "CONFIRM", "UI_LABEL_SHOP",
				                                             new MessageBox.buttonDelegate(GameHelper.OnMessageBoxCallback_Recharge), ((int)UIShop.Tab.Cash).ToString());
			}
			else
			{
				MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", string.Format(Localization.Localize("MSG_SPECIALSKILL_LEVELUP"), GetCostForNationSkill(selectedSkillLevelIndex)),
				                                             "NO", "YES",
				                                             new MessageBox.buttonDelegate(OnMessageBoxCallback_SkillLevelUp), requiredLevel.ToString());
			}
		}
	}

	void OnClickBack(GameObject go)
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Spawns the named effect from the "GUI" pool at the given position with unit scale and moves
	/// it to the LobbyUI layer; a missing prefab spawns nothing.
	/// </summary>
	void OnSpawnUIEffect(Vector3 spawnPos,string name)
	{
		GameObject go = ResourceHelper.Load("Prefab/Effect/UI/" + name) as GameObject;
		if(go != null)
		{
			Transform trans = PathologicalGames.PoolManager.Pools["GUI"].Spawn(go.transform, spawnPos, Quaternion.identity);
			trans.transform.position = spawnPos;
			trans.transform.localScale = Vector3.one;
			GameObjectHelper.ChangeLayersRecursively(trans.gameObject, "LobbyUI");
			trans.gameObject.SetActive(true);
		}
	}

	#endregion

	#region Delegate

	/// <summary>
	/// Only button index 1, the second button ("YES"), sends the purchase, with the required level
	/// parsed back from data.
	/// </summary>
	void OnMessageBoxCallback_SkillLevelUp(int buttonIndex, string data)
	{
		if(buttonIndex == 1)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_BuyNationSkill, "ShopService.buyNationSkill", int.Parse(data));
		}
	}

	/// <summary>
	/// The server's long values are cast down to int. The selected skill's level is raised by one
	/// locally, so this relies on selectedSkillLevelIndex still naming the bought skill. It also
	/// refreshes the top menu and the level-gated content flags.
	/// </summary>
	void OnNetworkCallback_BuyNationSkill(System.Collections.Hashtable data)
	{
		Root.Instance.UserInfo.SetCash((int)(long)data["cash"]);
		Root.Instance.UserInfo.NationSkillUserLevel = (int)(long)data["targetNationSkillLevel"];

		Root.Instance.UserInfo.SetNationSkillLevelByIndex(selectedSkillLevelIndex,
		                                                  Root.Instance.UserInfo.GetNationSkillLevelByIndex(selectedSkillLevelIndex)+1);
		RefreshSkillInfo();

		GameObject go	=	GetControlGameObject("Enchant", skillFrames[selectedSkillLevelIndex].gameObject);
		go.SetActive(true);

		OnSpawnUIEffect(go.transform.position, "Eff_SkillUp");

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		Root.Instance.UserInfo.RefreshOpenContentsByUserLevelFlag();
	}

	/// <summary>
	/// Unlike the purchase, the skill index and new level come from the server reply, but the
	/// Enchant marker and effect still use the current selection.
	/// </summary>
	void OnNetworkCallback_EnchantNationSkill(System.Collections.Hashtable data)
	{
		Root.Instance.UserInfo.SetGold((int)(long)data["gold"]);

		Root.Instance.UserInfo.SetNationSkillLevelByIndex((int)(long)data["skillNo"], (int)(long)data["level"]);

		RefreshSkillInfo();

		GameObject go	=	GetControlGameObject("Enchant", skillFrames[selectedSkillLevelIndex].gameObject);
		go.SetActive(true);
		
		OnSpawnUIEffect(go.transform.position, "Eff_SkillUp");

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	#endregion
}
