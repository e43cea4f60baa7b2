/*
 * Fills an item slot widget from an owned equipment or material item, a data row, or a bare ID, by
 * setting the frame and icon sprite names, the labels, the new badge and the slot state. Each
 * Setup or Reset that gets past its early returns records the shown ID in currentID, switches the
 * click handlers through SetSimpleInfoButton and finishes with ChangeState. A click routed to
 * OnClickShowSimpleInfo then asks the common UI to show that ID. Equipment setups also fill the
 * child frames under a "Socket" object by index with jewels. ShowUpgradeSequence works out stat
 * differences and plays them one after another on a particle object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class UIItemFrame : UIManager
{
	public UILabel labelBundleCount = null;
	public UILabel labelName = null;
	public UILabel labelEnchantLevel = null;
	public UISprite spriteFrame = null;
	public UISprite spriteIcon = null;
	public UISprite spriteNew = null;
	public XSUIState stateLevel = null;
	public XSUIState stateCurrent = null;
    public XSUIList listStar = null;
    public GameObject sequence = null;
    public GameObject itemUpgradeSeq = null;

    public EEquipItemType equipType = EEquipItemType.Weapon;

    /// <summary>
    /// Scale captured in Awake so ResetScale can restore it; a zero value means nothing was
    /// captured, and ResetScale then leaves the transform alone.
    /// </summary>
    private Vector3 localScale = Vector3.zero;

    /// <summary>
    /// ID of the item currently shown, 0 after Reset; read by GetID and by OnClickShowSimpleInfo.
    /// </summary>
    private uint currentID = 0;

    public DataEquipment equipData = null;
	/// <summary>
	/// ChangeState passes the member name as a string to stateCurrent, so renaming a member changes
	/// the string sent there.
	/// </summary>
	public enum EStateCurrent
	{
		Normal = 0,
		Empty,
        Locked,
		Upgradable,
		Upgradable2,
	}

    public void ResetScale()
    {
        if (localScale != Vector3.zero)
        {
            transform.localScale = localScale;
        }
    }

    void Awake()
    {
        localScale = this.transform.localScale;
	}

	// Use this for initialization
	void Start ()
    {

	}

	// Update is called once per frame
	void Update ()
    {
	}

	void OnEnable()
    {
	}

    public void ResetColor(Color col)
    {
        if (null != spriteIcon)
        {
            UIManager.SetColor(spriteIcon, col);
        }

        if (null != spriteFrame)
        {
            UIManager.SetColor(spriteFrame, col);
        }
    }

	/// <summary>
	/// Returns the slot to an empty look: the frame becomes "Normal01" because an enum's ToString
	/// yields its member name, and the icon becomes "ItemEmpty". spriteFrame, spriteIcon,
	/// spriteNew, stateLevel and stateCurrent are used here without null checks, so they must be
	/// assigned for Reset to work.
	/// </summary>
	public void Reset(EStateCurrent state = EStateCurrent.Normal)
    {
        currentID = 0;

        spriteFrame.spriteName = EEquipItemGrade.Normal.ToString() + "01";

        if (false == spriteIcon.gameObject.activeSelf)
        {
            spriteIcon.gameObject.SetActive(true);
        }
        spriteIcon.spriteName = "ItemEmpty";

        spriteNew.gameObject.SetActive(false);

        // Text Info가 따로 있을 시
        if (null != labelName)
        {
        	labelName.text = string.Empty;
        }

        if (null != labelEnchantLevel)
        {
        	labelEnchantLevel.text = string.Empty;
        }

        if (null != labelBundleCount)
        {
        	labelBundleCount.text = string.Empty;
        }

		// 레벨 등의 옵션 삭제
		stateLevel.gameObject.SetActive(false);

		// 보석 장착 아이템 칸 클리어
		GameObject sockets = GetControlGameObject("Socket", gameObject);
		// Each child of the Socket object that carries a UIItemFrame is reset; children without
		// one are skipped.
		if (null != sockets) {
			Transform parentTr = sockets.transform;
			for (int i = 0, count = parentTr.childCount; i < count; ++ i) {
				Transform childTr = parentTr.GetChild(i);
				if (null != childTr) {
					UIItemFrame ifSoket = childTr.GetComponent<UIItemFrame>();
					if (null != ifSoket) {
						ifSoket.Reset(EStateCurrent.Normal);
					}
				}
			}
		}

		// With false, every button message on this object except the simple-info one is enabled.
		SetSimpleInfoButton(false);
		
		ChangeState(state);
	}

	/// <summary>
	/// The type argument is not used; this always resets to the Normal state.
	/// </summary>
	public void Reset(EEquipItemType type)
    {
		Reset(EStateCurrent.Normal);
	}

	public void Setup(
		EquipItem info,
		EStateCurrent state = EStateCurrent.Normal,
		bool showSimpleInfo = false)
	{
        currentID = info.id;
        equipData = info.data;
		DataEquipment data = info.data;
		// Frame name is the grade's enum name, a literal "0", then the level; a grade that casts
		// to Normal with level 3 gives "Normal03", while level 10 gives "Normal010" because the
		// "0" is always inserted.
		spriteFrame.spriteName = ((EEquipItemGrade)data.GetGRADE()).ToString() + "0" + data.GetLEVEL();
		spriteFrame.MakePixelPerfect();

		if (false == spriteIcon.gameObject.activeSelf)
        {
            spriteIcon.gameObject.SetActive(true);
        }
        spriteIcon.spriteName = data.GetICON();
        spriteNew.gameObject.SetActive(info.isNew);

        if (null != labelBundleCount)
        {
        	labelBundleCount.gameObject.SetActive(true);
        	// A count of 0 or below leaves the label blank, so single items show no number; a
        	// count of 5 shows "5".
        	labelBundleCount.text = info.bundleCount <= 0 ? string.Empty : info.bundleCount.ToString();
        }

		stateLevel.gameObject.SetActive(false);

        if (null != labelName)
        {
        	labelName.text = data.GetNAME();
        }

        equipType = (EEquipItemType)data.GetTYPE();

        if (null != labelEnchantLevel)
        {
            // An enchant count of 3 shows "+3"; zero or less clears the label.
            if (info.EnchantCount > 0)
            {
                labelEnchantLevel.text = "+" + info.EnchantCount;
            }
            else
            {
                labelEnchantLevel.text = string.Empty;
            }
        }

		GameObject sockets = GetControlGameObject("Socket", gameObject);
		if (null != sockets) {
			Transform parentTr = sockets.transform;
			for (int i = 0, count = parentTr.childCount; i < count; ++ i) {
				Transform childTr = parentTr.GetChild(i);
				if (null != childTr) {
					UIItemFrame ifSoket = childTr.GetComponent<UIItemFrame>();
					if (null != ifSoket) {
						// Socket child i shows jewel i; when GetJewel returns null for that index,
						// the child is reset to empty instead.
						JewelItem data2 = info.GetJewel(i);
						if (null != data2) {
							ifSoket.Setup(data2, EStateCurrent.Normal, true);
						} else {
							ifSoket.Reset(EStateCurrent.Normal);
						}
					}
				}
			}
		}
		
		// With showSimpleInfo true, only the OnClickShowSimpleInfo message stays enabled and every
		// other button message on the object is turned off; false does the reverse.
		SetSimpleInfoButton(showSimpleInfo);
		
		ChangeState(state);
	}

	public void Setup(
		MaterialItem info,
		EStateCurrent state = EStateCurrent.Normal,
		bool showSimpleInfo = false)
	{
        currentID = info.id;
		DataMaterial data = info.data;
		// The grade is cast to EEquipItemGrade here, but materials whose enum ID contains "M_C_"
		// have this name replaced on the next lines.
		spriteFrame.spriteName = ((EEquipItemGrade)data.GetGRADE()).ToString() + "0" + data.GetLEVEL();
		if (DataMaterial.GetEnumIDByID(data.GetID()).Contains("M_C_"))
		{
			// Overrides the frame with "C_" plus the material grade name plus "01", ignoring the
			// level.
			spriteFrame.spriteName = "C_" + ((EMaterialItemGrade)data.GetGRADE()).ToString() + "01";
		}
		
		spriteFrame.MakePixelPerfect();

		if (false == spriteIcon.gameObject.activeSelf)
        {
            spriteIcon.gameObject.SetActive(true);
        }
        spriteIcon.spriteName = data.GetICON();
		spriteNew.gameObject.SetActive(info.isNew);


        if (null != labelBundleCount)
        {
        	labelBundleCount.gameObject.SetActive(true);
        	labelBundleCount.text = info.bundleCount <= 0 ? string.Empty : info.bundleCount.ToString();
        }
		
		stateLevel.gameObject.SetActive(false);
		
		if (null != labelName)
        {
        	labelName.text = data.GetNAME();
        }

		// Materials have no equipment type, so None marks the slot as non-equipment.
		equipType = EEquipItemType.None;

		if (null != labelEnchantLevel)
        {
        	labelEnchantLevel.text = string.Empty;
        }

		SetSimpleInfoButton(showSimpleInfo);
		
		ChangeState(state);
	}

	/// <summary>
	/// A null data row returns at once, leaving whatever the slot showed before; unlike Reset, this
	/// overload checks spriteNew and stateLevel for null.
	/// </summary>
	public void Setup(DataEquipment data, int bundleCount = 0, EStateCurrent state = EStateCurrent.Normal, bool showSimpleInfo = false)
	{
		// 예외
		if (null == data)
			return;

        currentID = data.GetID();
		equipData = data;
		spriteFrame.spriteName = ((EEquipItemGrade)data.GetGRADE()).ToString() + "0" + data.GetLEVEL();
		//스프라이트에 mapping 되어 있는 크기 기준으로 스프라이트에 맞게 오브젝트의 localScale을 재조정.(원본 이미지를 사용하지 않음.)
		spriteFrame.MakePixelPerfect();

        if (false == spriteIcon.gameObject.activeSelf)
        {
            spriteIcon.gameObject.SetActive(true);
        }
        spriteIcon.spriteName = data.GetICON();

        if (null != spriteNew)
        {
        	spriteNew.gameObject.SetActive(false);
        }

        if (null != labelBundleCount)
        {
        	labelBundleCount.gameObject.SetActive(true);
        	labelBundleCount.text = bundleCount <= 0 ? string.Empty : bundleCount.ToString();
        }

		if (null != stateLevel)
        {
			stateLevel.gameObject.SetActive(false);
		}

		if (null != labelName)
        {
        	labelName.text = data.GetNAME();
        }

		equipType = (EEquipItemType)data.GetTYPE();

		if (null != labelEnchantLevel)
        {
        	labelEnchantLevel.text = string.Empty;
        }
		
		SetSimpleInfoButton(showSimpleInfo);

		ChangeState(state);
	}

    public void Setup(DataMaterial data, int bundleCount = 0, EStateCurrent state = EStateCurrent.Normal, bool showSimpleInfo = false)
    {
        if (null == data)
            return;

		currentID = data.GetID();
		// Unlike the MaterialItem overload, the grade here is cast to EMaterialItemGrade before
		// the "0" and level are appended.
		spriteFrame.spriteName = ((EMaterialItemGrade)data.GetGRADE()).ToString() + "0" + data.GetLEVEL();
		if (DataMaterial.GetEnumIDByID(data.GetID()).Contains("M_C_"))
		{
			spriteFrame.spriteName = "C_" + ((EMaterialItemGrade)data.GetGRADE()).ToString() + "01";
		}

        //스프라이트에 mapping 되어 있는 크기 기준으로 스프라이트에 맞게 오브젝트의 localScale을 재조정.(원본 이미지를 사용하지 않음.)
        spriteFrame.MakePixelPerfect();

        if (false == spriteIcon.gameObject.activeSelf)
        {
            spriteIcon.gameObject.SetActive(true);
        }
        spriteIcon.spriteName = data.GetICON();

		if(null != spriteNew)
		{
			spriteNew.gameObject.SetActive(false);
		}

        if (null != labelBundleCount)
        {
        	labelBundleCount.gameObject.SetActive(true);
        	labelBundleCount.text = bundleCount <= 0 ? string.Empty : bundleCount.ToString();
        }

		if(null != stateLevel)
		{
			stateLevel.gameObject.SetActive(false);
		}


		if (null != labelName)
        {
        	labelName.text = data.GetNAME();
        }

		equipType = EEquipItemType.None;

		if (null != labelEnchantLevel)
        {
        	labelEnchantLevel.text = string.Empty;
        }


		SetSimpleInfoButton(showSimpleInfo);

        ChangeState(state);
    }

    /// <summary>
    /// Since id is unsigned, the guard only stops on 0. The reward type picks which data table to
    /// look the ID up in; for any other type, only currentID changes and the visuals stay as they
    /// were.
    /// </summary>
    public void Setup(uint id, int count = 0, EStateCurrent state = EStateCurrent.Normal, bool showSimpleInfo = false)
    {
        if (id <= 0) return;

        currentID = id;

        EBattleRewardType type = GameHelper.GetBattleRewardTypeByID(id);

        if (type == EBattleRewardType.Equipment)
        {
            DataEquipment dataItem = DataEquipment.GetByID(id);
            equipType = (EEquipItemType)dataItem.GetTYPE();
            // The delegated Setup sets equipType again and returns early if the lookup gave null,
            // so currentID may then point to an ID with no matching visuals.
            Setup(dataItem, count, state, showSimpleInfo);
        }
        else if (type == EBattleRewardType.Material)
        {
            DataMaterial dataItem = DataMaterial.GetByID(id);
            equipType = EEquipItemType.None;
            Setup(dataItem, count, state, showSimpleInfo);
        }
    }

    /// <summary>
    /// Locked slots tint frame and icon to dark grey (0.26 on each channel); unlocking restores
    /// white.
    /// </summary>
    public void Lock(bool on)
    {
        Color color = new Color(0.26f, 0.26f, 0.26f);
        Color spriteColor = on == true ? color : Color.white;

        UICheckbox checkbox = GetComponent<UICheckbox>();
        UIManager.SetColor(spriteFrame, spriteColor);
        UIManager.SetColor(spriteIcon, spriteColor);
    }

    /// <summary>
    /// Rebuilds the star list from empty: enchant 3 adds "Star01", "Star02" and "Star03", then
    /// repositions the list once after all are added.
    /// </summary>
    void SetEnchant(int enchant)
    {
        listStar.ClearItems();
        for (int i = 0; i < enchant; ++ i)
        {
            listStar.AddItem("Star0"+ (i + 1).ToString()).SetActive(true);
        }

        listStar.OnReposition();
    }

    /// <summary>
    /// Localized title for weapon, armor and accessory; any other type yields an empty string.
    /// </summary>
    public static string GetTitle(EEquipItemType type)
    {
        switch(type)
        {
            case EEquipItemType.Weapon: return Localization.instance.Get("UI_LABEL_WEAPON");
            case EEquipItemType.Armor: return Localization.instance.Get("UI_LABEL_ARMOR");
            case EEquipItemType.Accessory: return Localization.instance.Get("UI_LABEL_ACCESSORY");
            default: return string.Empty;
        }
    }

	public void ChangeState(EStateCurrent state)
    {
        stateCurrent.SetActive(state.ToString());
    }

    public void StartSequence()
    {
        sequence.SetActive(true);
    }

	void SetSimpleInfoButton(bool show)
	{
		UIButtonMessage[] bs = gameObject.GetComponents<UIButtonMessage>();

		for(int i = 0; i < bs.Length; i++)
		{
			if(bs[i].functionName == "OnClickShowSimpleInfo")
				bs[i].enabled = show;
			else
				bs[i].enabled = !show;
		}
	}

    /// <summary>
    /// Compares every stat value from 1 to 25 between the two data rows and keeps only those that
    /// changed, storing after minus before; a stat going from 120 to 150 is stored as 30.
    /// </summary>
    public void ShowUpgradeSequence(DataEquipment beforeData, DataEquipment afterData)
    {
        Dictionary<EAppliableStat, float> stats = new Dictionary<EAppliableStat, float>();

        for (int i = 1; i < 26; ++i)
        {
            EAppliableStat stat = (EAppliableStat)i;
            float before = StatHelper.statEquipment(beforeData, stat);
            float after = StatHelper.statEquipment(afterData, stat);

            if (before != after)
            {
                stats.Add(stat, after - before);
            }
        }

        StartCoroutine(UpgradeSequence(stats));
    }

    public void ShowUpgradeSequence(DataEquipment data, int beforeLevel, int afterLevel)
    {
        Dictionary<EAppliableStat, float> stats = new Dictionary<EAppliableStat, float>();
        // Bonus is the first apply value times the level times the server's enchant percentage,
        // over 100, rounded up; with value 200, percent 5, level 3 gives 30 and level 4 gives 40,
        // so 10 is shown for the first apply stat.
        float before = Mathf.Ceil(data.GetMAX_APPLY_VALUE(0) * beforeLevel * NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "equipItemEnchantAbilityUp") / 100f);
        float after = Mathf.Ceil(data.GetMAX_APPLY_VALUE(0) * afterLevel * NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "equipItemEnchantAbilityUp") / 100f);
        // Equal values add nothing, so the coroutine then shows no entries.
        if (before != after)
        {
            stats.Add((EAppliableStat)data.GetAPPLY_STAT(0), after-before);
        }

        StartCoroutine(UpgradeSequence(stats));
    }


    /// <summary>
    /// Shows one entry per changed stat every half second by reactivating the same particle object
    /// with new text. Entries that setPenalty flags are tagged red and the rest green, and the
    /// closing [-] ends each color. Non-negative values get a " +" prefix. An empty dictionary just
    /// waits one frame.
    /// </summary>
    IEnumerator UpgradeSequence(Dictionary<EAppliableStat, float> stats)
    {
        foreach (KeyValuePair<EAppliableStat, float> stat in stats)
        {
            string type = ((StatHelper.setPenalty(stat.Value, stat.Key) == true) ? "[ff0000]" : "[31f54a]") + Localization.Localize(stat.Key.ToString()) + "[-]";
            string value = ((StatHelper.setPenalty(stat.Value, stat.Key) == true) ? "[ff0000]" : "[31f54a]") + (stat.Value >= 0 ? " +" : " ") + StatHelper.statToString(stat.Value, stat.Key)+ "[-]";
            itemUpgradeSeq.GetComponent<ActiveSpawnParticle>().SetText(type, value);
            itemUpgradeSeq.SetActive(true);
            yield return new WaitForSeconds(0.5f);
        }
        yield return null;
    }

    void OnClickShowSimpleInfo()
    {
        // After Reset, currentID is 0, so that is the ID passed on.
        Root.Instance.CommonUIManager.OnShowItemSimpleInfo(currentID);
    }

    public uint GetID()
    {
        return currentID;
    }
}
