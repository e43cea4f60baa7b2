using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The common menu's list of the player's allies, behind the ally detail popup. BuildList redraws
/// it from the current ally list, so a removed ally or a changed like shows at once; rows are
/// named after the ally key.
/// </summary>
public class UIAllySelectList : UIManager
{
	public XSUIDraggablePanelInventory panelList;

	List<KeyValuePair<uint, AllyInfo>> listAllyInfo = new List<KeyValuePair<uint, AllyInfo>>();

	void OnEnable()
	{
		BuildList();
	}

	public void BuildList()
	{
		listAllyInfo = Root.Instance.UserInfo.sortedAllyListByTitleAndWithPlay;
		panelList.BuildInventory(listAllyInfo.Count, RefreshAllyList, gameObject);
	}

	void RefreshAllyList(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; ++i)
		{
			int idx = line.idx * line.go.Length + i;
			if (idx < listAllyInfo.Count)
			{
				line.go[i].SetActive(true);
				line.go[i].name = listAllyInfo[idx].Key.ToString();
				RefreshAllyItem(line.go[i], listAllyInfo[idx].Value);
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	void RefreshAllyItem(GameObject row, AllyInfo allyInfo)
	{
		UISelectAllyItem item = row.GetComponent<UISelectAllyItem>();
		CharInfo leader = allyInfo.GetDeck().GetCharInfo(0);
		if (leader != null)
		{
			item.characterFrame.Setup(leader.ID, leader.Level, leader.LvEnchant, leader.ultimate);
		}
		item.labelAllyName.text = allyInfo.Nickname;
		item.labelArenaTitle.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)allyInfo.arenaTitle).ToString());
		item.spriteArenaTitle.spriteName = "Rank_" + allyInfo.arenaTitle.ToString("D2");
		item.labelLastDate.text = TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(allyInfo.LoginTime) + " " + Localization.instance.Get("BEFORE") + " " + Localization.instance.Get("LOGIN");

		GameObject like = GetControlGameObject("imgLike", row);
		if (like != null)
		{
			like.SetActive(GameDataManager.Instance.IsLike(allyInfo.Key, true));
		}
	}
}
