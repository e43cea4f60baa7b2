/*
 * Fills up to five stat rows from either an owned equipment item or a base equipment definition,
 * then asks a UIGrid on the same object to re-lay them out. Each row has a title label, a value
 * label and an optional enchant label. Rows beyond the data, and rows whose stat type is zero, are
 * hidden through Stat.SetActive, which also toggles the title label's parent object.
 */
using UnityEngine;
using System.Linq;
using System;

public class UIItemStat : MonoBehaviour
{
	/// <summary>
	/// One display row. Any of its three labels may be left unassigned, and SetActive skips the
	/// unassigned ones.
	/// </summary>
	[System.Serializable]
	public class Stat
	{
		public UILabel labelTitle;
		public UILabel labelValue;
		public UILabel labelEnchant;

		public void SetActive(bool value)
		{
			if( ( labelTitle != null ) )
			{
				Transform pt = labelTitle.transform.parent;
				if( pt != null ) pt.gameObject.SetActive(value);
				labelTitle.gameObject.SetActive(value);
			}

			if( ( labelValue != null ) ) labelValue.gameObject.SetActive(value);
			if (labelEnchant != null) labelEnchant.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Rows are filled in order and only the first five are ever used, so a shorter array limits
	/// how many stats show.
	/// </summary>
	public Stat[] stat;

	public void Reset()
	{
		for (int i = 0; i < 5; ++i)
		{
			if (i < stat.Length)
				stat[i].SetActive (false);
		}
	}

	public void Setup(EquipItem equip)
	{
		DataEquipment data = equip.data;

		int i;
		for (i = 0; i < 5; ++i)
		{
			if (i < stat.Length)
			{
				if (i < equip.StatValues.Count)
				{
					stat[i].SetActive(true);
					// A missing type entry counts as zero, and a zero type hides the row even when
					// a value exists for it.
					EAppliableStat e = i >= equip.StatTypes.Count ? 0 : (EAppliableStat)equip.StatTypes[i];
					if (e == 0)
					{
						stat[i].SetActive(false);
						continue;
					}

					stat[i].labelTitle.text = Localization.instance.Get("" + e);
					stat[i].labelValue.text = StatHelper.statToString(equip.StatValues[i], e, false);
					float fEnchant = 0;
					// Only the first row gets an enchant bonus: value times enchant count times
					// the server percentage, divided by 100 and rounded up. With a value of 120, 3
					// enchants and 5 percent, that is 18, shown as a fading bonus label.
					if (i == 0)
					{
						fEnchant = Mathf.Ceil(equip.StatValues[i] * equip.EnchantCount * NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "equipItemEnchantAbilityUp") / 100.0f);
					}
					if (stat[i].labelEnchant == null)
						continue;
					if (Mathf.Abs(fEnchant) > 0.0f)
					{
						stat[i].labelEnchant.gameObject.SetActive(true);
						stat[i].labelEnchant.text = StatHelper.statToString(fEnchant, e, true);
						UIManager.BeginLabelAlpha(stat[i].labelEnchant.gameObject, stat[i].labelEnchant.color);
					}
					else
					{
						stat[i].labelEnchant.gameObject.SetActive(false);
					}
				}
				else
				{
					stat[i].SetActive(false);
				}
			}
		}

		// Re-lays the grid so that hidden rows leave no gaps.
		UIGrid grid = gameObject.GetComponent<UIGrid>();
		if( grid != null ) grid.repositionNow = true;
	}

	public void Setup(DataEquipment data)
	{
		int i;
		for (i = 0; i < 5; ++i)
		{
			if (i < stat.Length)
			{
				if (i < data.GetAPPLY_STATCount())
				{
					stat[i].SetActive(true);
					EAppliableStat e = (EAppliableStat)data.GetAPPLY_STAT(i);
					if(e == 0)
					{
						stat[i].SetActive(false);
						continue;
					}

					stat[i].labelTitle.text = Localization.instance.Get("" + e);
					// Definitions show the maximum value and never an enchant bonus.
					stat[i].labelValue.text = StatHelper.statToString(data.GetMAX_APPLY_VALUE(i), e, false);

					if(stat[i].labelEnchant != null)
						stat[i].labelEnchant.gameObject.SetActive(false);
				}
				else
				{
					stat[i].SetActive(false);
				}
			}
		}

		UIGrid grid = gameObject.GetComponent<UIGrid>();
		if( grid != null ) grid.repositionNow = true;
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
