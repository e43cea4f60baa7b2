/*
 * Fills an item detail panel from one of four sources: an owned equip item, equipment data,
 * material data or a gacha entry. Each Setup overload writes only to widgets that are assigned, so
 * one component serves differently laid-out panels, then flags the table to reposition. With
 * checkUpgradable set, the frame is marked Upgradable and the navigation object shown only when
 * the game alarm setting is off and a one-step upgrade is possible.
 */
using UnityEngine;

public class UIItemDetailInfo : MonoBehaviour
{
	public UIItemFrame		itemFrame;
	public XSUIState		itemState;
	public UILabel			labelGrade;
	public UILabel			labelName;
	public UILabel			labelType;
	public UILabel			labelEnchant;
	public UILabel			labelDesc;
	public UIItemStat		stat;
	public XSUIState		selectState;
	public UITable			table;
	
	public GameObject		goNavigation;
	
	#region UNITY
	void OnEnable()
	{
		// selectState is optional; each enable resets it to SelectOff.
		if(selectState != null) selectState.SetActive("SelectOff");
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	#endregion
	
	//INIT
	public void Reset()
	{
		// Clears frame, grade, name, enchant, description and stats; labelType is not touched.
		itemFrame.Reset(UIItemFrame.EStateCurrent.Normal);
		
		if(labelGrade != null) 		labelGrade.text = string.Empty;
		if(labelName != null) 		labelName.text = string.Empty;
		if(labelEnchant != null) 	labelEnchant.text = string.Empty;
		if(labelDesc != null) 		labelDesc.text = string.Empty;
		if(stat != null) 			stat.Reset();
	}

	/// <summary>
    /// Weapon(init)
	/// </summary>
	/// <param name="info"></param>
	/// <param name="checkUpgradable"></param>
	public void Setup(EquipItem info, bool checkUpgradable = false)
	{
		// A null item clears the panel instead of drawing.
		if(info == null) { Reset(); return; }
		
		//Item Frame
		if(checkUpgradable)
		{
			// Uses the item's real enchant count for the one-step check, while the data overloads
			// pass 0.
			if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.UpgradeIsPossibleOneDepth(info.id, info.EnchantCount))
			{
				itemFrame.Setup(info, UIItemFrame.EStateCurrent.Upgradable);
				CheckNavigation(true);
			}
			else
			{
				itemFrame.Setup(info, UIItemFrame.EStateCurrent.Normal);
				CheckNavigation(false);
			}
		}
		else
		{
			itemFrame.Setup(info, UIItemFrame.EStateCurrent.Normal);
		}
		
		//Grade
		if(labelGrade != null)
		{
			if(info.data.GetLEVEL() > 0)
			{
				// The level prefix appears only for a positive level, e.g. level 30 gives "Lv.30 "
				// before the grade text; the data overloads use the "30LV " form.
				labelGrade.text = "Lv."+info.data.GetLEVEL()+" "+GameHelper.GetEquipGradeToString((EEquipItemGrade)info.data.GetGRADE());
			}else{
				labelGrade.text = GameHelper.GetEquipGradeToString((EEquipItemGrade)info.data.GetGRADE());
			}
		}
		
		//NAME
		if(labelName != null)
		{
			// The grade color string is used as a format pattern, with the name as argument 0.
			labelName.text = string.Format(GameHelper.GetEquipGradeColorToString((EEquipItemGrade)info.data.GetGRADE()), info.data.GetNAME());
		}

        //KIND
        if (labelType != null)
        {
            labelType.text = UIItemFrame.GetTitle((EEquipItemType)info.data.GetTYPE());
        }
		
		//ENCHANT
		if(labelEnchant != null)
		{
			// Blank for zero or negative enchant counts.
			labelEnchant.text = info.EnchantCount <= 0 ? string.Empty : info.EnchantCountToString;
		}
		
		//DESC
		if(labelDesc != null)
		{
			labelDesc.text = info.data.GetDESC();
		}
		
		//STAT
		if(stat != null)
		{
			stat.Setup(info);
		}
		
		//TABLE_REFRESH
		if(table != null)
		{
			// Label sizes may have changed, so the table is asked to lay out again.
			table.repositionNow = true;
		}
		
	}
    /// <summary>
    /// equip (init)
    /// </summary>
    /// <param name="data"></param>
	public void Setup(DataEquipment data, bool checkUpgradable = false)
	{
		//Item Frame
		if(checkUpgradable)
		{
			if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.UpgradeIsPossibleOneDepth(data.GetID(), 0))
			{
				itemFrame.Setup(data, 0, UIItemFrame.EStateCurrent.Upgradable);
				CheckNavigation(true);
			}
			else
			{
				itemFrame.Setup(data, 0, UIItemFrame.EStateCurrent.Normal);
				CheckNavigation(false);
			}
		}
		else
		{
			itemFrame.Setup(data, 0, UIItemFrame.EStateCurrent.Normal);
		}
		
		//Grade
		if(labelGrade != null)
		{
			if(data.GetLEVEL() > 0)
			{
				labelGrade.text = data.GetLEVEL()+"LV "+GameHelper.GetEquipGradeToString((EEquipItemGrade)data.GetGRADE());
			}else{
				labelGrade.text = GameHelper.GetEquipGradeToString((EEquipItemGrade)data.GetGRADE());
			}
		}
		
		//NAME
		if(labelName != null)
		{
			labelName.text = string.Format(GameHelper.GetEquipGradeColorToString((EEquipItemGrade)data.GetGRADE()), data.GetNAME());
		}
		
        //KIND
        if (labelType != null)
        { 
			labelType.text = UIItemFrame.GetTitle((EEquipItemType)data.GetTYPE());
        }
		
		//DESC
		if(labelDesc != null)
		{
			labelDesc.text = data.GetDESC();
		}
		
		//STAT
		if(stat != null)
		{
			stat.Setup(data);
		}
		
		if(table != null)
		{
			table.repositionNow = true;
		}
	}
	
	/// <summary>
    /// material (init)
    /// </summary>
    /// <param name="data"></param>
	public void Setup(DataMaterial data, bool checkUpgradable = false)
	{
		//Item Frame
		if(checkUpgradable)
		{
			if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.UpgradeIsPossibleOneDepth(data.GetID(), 0))
			{
				itemFrame.Setup(data, 0, UIItemFrame.EStateCurrent.Upgradable);
				CheckNavigation(true);
			}
			else
			{
				itemFrame.Setup(data, 0, UIItemFrame.EStateCurrent.Normal);
				CheckNavigation(false);
			}
		}
		else
		{
			itemFrame.Setup(data, 0, UIItemFrame.EStateCurrent.Normal);
		}
		
		//Grade
		if(labelGrade != null)
		{
			if(data.GetLEVEL() > 0)
			{
				labelGrade.text = data.GetLEVEL()+"LV "+GameHelper.GetEquipGradeToString((EEquipItemGrade)data.GetGRADE());
			}else{
				labelGrade.text = GameHelper.GetEquipGradeToString((EEquipItemGrade)data.GetGRADE());
			}
		}
		
		//NAME
		if(labelName != null)
		{
			labelName.text = string.Format(GameHelper.GetEquipGradeColorToString((EEquipItemGrade)data.GetGRADE()), data.GetNAME());
		}
		
        //KIND
        if (labelType != null)
        {
			// Materials get no type title, so the label is blanked.
			labelType.text = string.Empty;	
        }
		
		//DESC
		if(labelDesc != null)
		{
			labelDesc.text = data.GetDESC();
		}
		
		//STAT
		if(stat != null)
		{
			// Materials have no stats, so the stat widget is cleared.
			stat.Reset();
		}
		
		if(table != null)
		{
			table.repositionNow = true;
		}
	}
	
	/// <summary>
    /// Gacha(init)
	/// </summary>
	/// <param name="type"></param>
	/// <param name="gachaItemID"></param>
	public void Setup(EGoodsType type,  int gachaItemID)
	{
		// Leaves frame, grade and stats as they were and activates the itemState child named after
		// the goods type.
		DataGacha gachaData = DataGacha.GetByID((uint)gachaItemID);
		
		// ItemState
		if(itemState != null)
		{
			GameObject go = itemState.SetActive(type.ToString());
			
			//gacha 는 아이콘이 필요
			if(gachaData.GetICON() != null ) {
				// The icon sprite is on an imgGacha child under the activated state object, and is
				// set only when the entry has an icon.
				UISprite item_img = GameObjectHelper.Search(go.transform, "imgGacha").GetComponent<UISprite>();
				item_img.spriteName = gachaData.GetICON();
			}
		}
		
		// Name
		if(labelName != null)
		{
			labelName.text = gachaData.GetNAME();
		}
		
		// Desc
		if(labelDesc != null)
		{
			labelDesc.text = gachaData.GetDESC();
		}
		
		if(table != null)
		{
			table.repositionNow = true;
		}
	}
	
	/// <summary>
	/// The navigation hint is optional; calling with no argument hides it.
	/// </summary>
	void CheckNavigation(bool checkNavi = false)
	{
		if(goNavigation != null)
		{
			goNavigation.SetActive(checkNavi);
		}
	}
}
