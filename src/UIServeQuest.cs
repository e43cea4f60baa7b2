/*
 * Lists the player's open entries from completion category 4 in a draggable panel and lets a row
 * open dungeon selection. RefreshServeQuest keeps entries that have data, a positive USER_EXP and
 * a count still below the target, then rebuilds the panel. The panel calls RefreshServeQuestList
 * to fill each line. GetServeQuestCount applies the same filter to return a count. OnClickGoQuest
 * reads the entry id back from the name the fill callback gave the row.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIServeQuest : UIManager
{
	public XSUIDraggablePanelInventory panel;

	/// <summary>
	/// Filtered entries in display order; panel slot indexes point into this list, so it must be
	/// refilled before BuildInventory runs.
	/// </summary>
	List<CompletionInfo> listServeQuset = new List<CompletionInfo>();

	void OnEnable()
	{
		Messenger.AddListener( "RefreshServeQuest", new Callback(RefreshServeQuest) );
		// Refreshing right after subscribing makes the panel current when it opens, without
		// waiting for a broadcast.
		RefreshServeQuest();
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener( "RefreshServeQuest", new Callback(RefreshServeQuest) );
	}
	
	void Update ()
	{
	}


	/// <summary>
	/// Uses the same three tests as RefreshServeQuest, so the result equals the number of rows that
	/// method builds. For example, entries with counts 2/5, 5/5 and 0/3 (all with positive
	/// USER_EXP) give 2.
	/// </summary>
	public int GetServeQuestCount()
	{
		int result = 0;
		List<CompletionInfo> completeList = Root.Instance.UserInfo.GetCompletionByCategory(4);
		foreach (CompletionInfo iter in completeList)
		{
			if(iter.dataCompletion != null)
			{
				if( iter.dataCompletion.GetUSER_EXP() > 0 )
				{
					if( iter.count < iter.dataCompletion.GetCOUNT() )
					{
						result++;
					}
				}
			}
		}

		return result;
	}

	void RefreshServeQuest()
	{
		List<CompletionInfo> completeList = Root.Instance.UserInfo.GetCompletionByCategory(4);
		listServeQuset.Clear();
		foreach (CompletionInfo iter in completeList)
		{
			if( iter.dataCompletion != null && iter.dataCompletion.GetUSER_EXP() > 0 )
			{
				if( iter.count < iter.dataCompletion.GetCOUNT() )
				{
					listServeQuset.Add( iter );
				}
			}
		}
		// The row count comes from the filtered list; RefreshServeQuestList is called back for
		// each visible line.
		panel.BuildInventory(listServeQuset.Count, RefreshServeQuestList, this.gameObject, null, null);
	}

	void RefreshServeQuestList( XSUIDraggablePanelInventory.Line line )
	{
		for(int i = 0; i < line.go.Length; i++)
		{
			int index = line.idx * line.go.Length + i;
			if(index < listServeQuset.Count)
			{
				// The row's name carries the completion id so the click handler can recover which
				// entry was pressed.
				line.go[i].name =  listServeQuset[index].id.ToString();
				line.go[i].SetActive(true);

				UILabel labelTitle = this.GetControlComponent<UILabel>("labelTitle", line.go[i]);
				if( null != labelTitle )
				{
					labelTitle.text = listServeQuset[index].dataCompletion.GetNAME();
				}

				UILabel labelDesc = this.GetControlComponent<UILabel>("labelDesc", line.go[i]);
				if( null != labelDesc )
				{
					labelDesc.text = listServeQuset[index].dataCompletion.GetDESC();
				}

				UILabel labelCount = this.GetControlComponent<UILabel>("labelCount", line.go[i]);
				if( null != labelCount )
				{
					labelCount.text = string.Format("{0}/{1}", listServeQuset[index].count, listServeQuset[index].dataCompletion.GetCOUNT());
				}

			}			
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	void OnClickGoQuest(GameObject go)
	{
		uint id = 0;
		// Expects the clicked button to sit two levels below the row object named in
		// RefreshServeQuestList; a non-numeric or zero name stops here.
		bool b = uint.TryParse( go.transform.parent.parent.name, out id );
		if( false == b || id == 0 )
		{
			Debug.LogError( "OnClickGoQuest IDCheckError!!! " + id );
			return;
		}

		DataCompletion dataCom = DataCompletion.GetByID(id);
		if( (ECompletionCategory)dataCom.GetCATEGORY() != ECompletionCategory.Quest )
		{
			Debug.LogError( "OnClickGoQuest Category is not Quest! " + (ECompletionCategory)dataCom.GetCATEGORY() );
			return;
		}

		// Only ClearDungeon entries act; their CONDITION string is parsed as a dungeon id, and the
		// window is shown only when SetDungeon returns true.
		if( dataCom.GetTYPE() == (uint)ECompletionType.ClearDungeon )
		{
			DataDungeon data = DataDungeon.GetByID(uint.Parse( dataCom.GetCONDITION() ));
			UISelectDungeonNew ui = UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>(string.Empty);
			if(ui.SetDungeon(data.GetBATTLEAREA_ID().GetID(), data.GetID(),true))
				ui.gameObject.SetActive(true);
		}		
	}
}
