/*
 * Special-dungeon screen: on enable it shows the portrait for the user's nation. SetDungeon fills
 * the labels, choosing item or normal script text by dungeon type and nation, spawns the
 * background and stores the ID. OnClickEnter then passes that ID to the SelectAlly window.
 */
using UnityEngine;
public class UISelectSpecialDungeon : UISelectDungeon
{
	void OnEnable()
	{
		portrait.SetActive(((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
	}
	
	/// <summary>
	/// Returns false, leaving the labels and stored ID unchanged, when no dungeon has this ID.
	/// </summary>
	public override bool SetDungeon(uint dungeonID)
	{
		DataDungeon dd = DataDungeon.GetByID(dungeonID);
		if (dd == null)
		{
			Debug.LogError("Not Exist SPDungeon" + dungeonID.ToString());
			return false;
		}
		
		labelName.text = dd.GetNAME();
		labelDesc.text = dd.GetDESC();

        if (dd.GetTYPE() == (int)EDungeonType.BattleItem)
        {
            labelScript.text = Localization.instance.Get("UI_LABEL_ITEMDUNGEON_" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
        }
        else
        {
            labelScript.text = Localization.instance.Get("UI_LABEL_DUNGEON_" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
        }

		SpawnBackground(dungeonID);
		
		selelectDungeonID = dungeonID;
		
		return true;
	}
	
	void OnClickEnter(GameObject go)
	{
		UIWindow window = UIWindowManager.Instance.OnShowUIWindow("SelectAlly", true);
		// setup battle
		window.GetComponent<UISelectAlly>().Set(selelectDungeonID);
	}
}
