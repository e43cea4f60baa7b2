/*
 * Opens the help portrait window when clicked and fills it with the help text key chosen by
 * helpState, which is set in the inspector. Any value without a case logs an error and closes the
 * window again.
 */
using UnityEngine;

public class UIHelp : MonoBehaviour
{
	/// <summary>
	/// Help topics for this button; None is the default and has no help text.
	/// </summary>
	public enum eState
	{
		None = 0,
		CharEnchant,
		CharUpgrade,
		CharCombine,
		CharSuperEnchant,
		ItemEnchant,
		ItemUpgrade,
		ItemUseAndSell,
		SkillUp,
		NationSkillUp,
		Mission,
		Ally,
		NomalDungeon,
		TreasureIsland,
		Arena,
		DailyDungeon,
		Raid,
		Guild,
		SiegeWarfare,
		Tournament,
		Ultimate,
	}
	/// <summary>
	/// One tooltip entry per value after None, in the same order as the enum.
	/// </summary>
	[Tooltip("캐릭강화, 캐릭진화, 캐릭합성, 캐릭궁강, 아이템강화, 아이템진화, 아이템사용및판매, 스킬강화, 특성스킬, 미션, 동맹, 일반던전, 보물섬, 아레나, 요일던전, 레이드, 길드, 공성전, 토너먼트, 초월")]
	public eState helpState;
	
	/// <summary>
	/// The window is shown before the switch, so each path must either fill it through
	/// UIScriptPortrait.Set or deactivate it.
	/// </summary>
	private void OnClickHelp(GameObject go)
	{
		GameObject goUIScriptPortrait = UIWindowManager.Instance.OnShowUIWindow("UIScriptPortrait").gameObject;
		switch (helpState)
		{
		// Each case maps one state to its help key and passes true as Set's second argument. A new
		// enum value needs its own case here, or it falls to the default and the window closes.
		case eState.CharEnchant:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_CHAR_ENCHANT", true);
				break;
			}
		case eState.CharUpgrade:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_CHAR_UPGRADE", true);
				break;
			}
		case eState.CharCombine:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_CHAR_COMBINE", true);
				break;
			}
		case eState.CharSuperEnchant:
			{
                goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_CHAR_SUPERENCHANT", true);
				break;
			}
		case eState.ItemEnchant:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_ITEM_ENCHANT", true);
				break;
			}
		case eState.ItemUpgrade:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_ITEM_UPGRADE", true);
				break;
			}
		case eState.ItemUseAndSell:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_ITEM_USEANDSELL", true);
				break;
			}
		case eState.SkillUp:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_SKILLUP", true);
				break;
			}
		case eState.NationSkillUp:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_NATION_SKILLUP", true);
				break;
			}
		case eState.Mission:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_MISSION", true);
				break;
			}
		case eState.Ally:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_ALLY", true);
				break;
			}
		case eState.NomalDungeon:
			{
				// The key is spelled NORMAL while the enum value stays NomalDungeon, so renaming
				// one does not rename the other.
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_NORMAL_DUNGEON", true);
				break;
			}
		case eState.TreasureIsland:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_TREASURE_ISLAND", true);
				break;
			}
		case eState.Arena:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_ARENA", true);
				break;
			}
		case eState.DailyDungeon:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_DAILY_DUNGEON", true);
				break;
			}
		case eState.Raid:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_RAID", true);
				break;
			}
		case eState.Guild:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_GUILD", true);
				break;
			}
		case eState.SiegeWarfare:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_SIEGE_WARFARE", true);
				break;
			}
		case eState.Tournament:
			{
				goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_TOURNAMENT", true);
				break;
			}
        case eState.Ultimate:
            {
                goUIScriptPortrait.GetComponent<UIScriptPortrait>().Set("HELP_ULTIMATE", true);
                break;
            }
		// Reached for None or for any value without a case above.
		default:
			{
				Debug.LogError("Error : Please Select HelpState!!!!");
				// Hides the window opened above, so no empty help window stays on screen.
				goUIScriptPortrait.SetActive(false);
				break;
			}
		}
	}
}
