/*
 * Shows where the item in uiCraft.navigateMaterialID can be obtained. Refresh collects up to five
 * dungeons that drop it and builds a scrolling list whose slots are filled by
 * OnRefreshDungeonItem. If no dungeon drops a material, a special-shop hint is shown instead. Each
 * row's GameObject name holds its dungeon ID. OnClickDungeon parses that ID, repeats the same lock
 * rules used to mark rows Open or Close, and opens the regular, raid or daily dungeon window.
 * Before doing so it stores the ID in static navigatedDungeonID, which UIMaterialEtc reads. Awake
 * caches the grid, and every enable calls Refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMaterialNavigate : UIManager
{
	public UIMaterialCraft uiCraft;
	public XSUIDraggablePanelInventory panelList;
	private UIGrid grid;
	public UIItemFrame itemFrame;

	public UILabel labelName;
	public UILabel labelDesc;
	public UILabel labelSpecialDesc;

	static public uint navigatedDungeonID;
	private List<DataDungeon> dungeonList;

	private void OnClickDungeon(GameObject go)
	{
	    uint l = 0;
	    
        // Row names are set to dungeon IDs in OnRefreshDungeonItem. A name that is not a number is
        // ignored.
        if (uint.TryParse(go.name, out l))
        {
            DataDungeon ldd = DataDungeon.GetByID(l);

            // IDs below 809999, or enum IDs starting with "I_", take the regular flow. Every other
            // ID goes to the raid or daily branch.
            if (l < 809999u || DataDungeon.GetEnumIDByID(l).StartsWith("I_"))
            {
               
                uint OpenTriggerDungeonID = 0;
                // A dungeon with no open trigger unlocks through its own ID. For example, dungeon
                // 1005 opens once LastDungeonID reaches 1005.
                if (ldd.GetOPEN_TRIGGER_DUNGEON_ID() == null)
                {
                    OpenTriggerDungeonID = l;
                }
                else
                {
                    OpenTriggerDungeonID = ldd.GetOPEN_TRIGGER_DUNGEON_ID().GetID();
                }
                
                // This matches the Open test in OnRefreshDungeonItem, so any row drawn as Open
                // passes here.
                if (OpenTriggerDungeonID <= (uint)Root.Instance.UserInfo.LastDungeonID)
                {
                    // The ID is recorded before the dungeon selection window opens.
                    navigatedDungeonID = l;
                    
                    UISelectDungeonNew uiChoiceDungeon = UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>();
					uiChoiceDungeon.SetDungeon (ldd.GetBATTLEAREA_ID().GetID(), 0, false);
					UIWindowManager.Instance.OnShowUIWindow ("SelectDungeon", true);
                }
                else
                {
                    MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), Localization.instance.Get("MSG_LOCK_DUNGEON"), 
					                                     Localization.instance.Get("CONFIRM"),null, "");
                }
                
			}
			else
			{
			    // The ID is recorded before the lock checks, so it stays set even when a lock
			    // message is shown.
			    navigatedDungeonID = l;
			    // Raid branch. Like the regular branch, this compares with <= against
			    // LastDungeonID.
			    if (DataBattleArea.GetEnumIDByID(ldd.GetBATTLEAREA_ID().GetID()).Contains("RAID"))
			    {
				    if (ldd.GetOPEN_TRIGGER_DUNGEON_ID().GetID() <= Root.Instance.UserInfo.LastDungeonID)
				    {
						// A battle area whose enum ID contains "MULTI" opens UIRaid through its
						// static DungeonID. Any other raid goes to the single-raid window after an
						// entry check.
						if (DataBattleArea.GetEnumIDByID(ldd.GetBATTLEAREA_ID().GetID()).Contains("MULTI"))
						{
							UIRaid.DungeonID = (int)ldd.GetID();
							UIRaid raid = UIWindowManager.Instance.GetUIWindowComponent<UIRaid>();
	                    	raid.gameObject.SetActive(true);
						}
						else
						{
							// Remaining entries are the dungeon's ENTER_COUNT minus the entries
							// already used in its battle area. For example, 3 allowed minus 3 used
							// gives 0, which shows an alert and returns without opening the
							// window.
							int cur = ldd.GetENTER_COUNT( ) - Root.Instance.UserInfo.GetDungeonEnterCount( (int)ldd.GetBATTLEAREA_ID( ).GetID( ) );
							if ( cur <= 0 )
							{
								MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT","ERROR_GAME_SINGLERAID_ENTERCOUNT_ZERO","CONFIRM",null,"");
								return;
							}

							UISingleRaid raid = UIWindowManager.Instance.GetUIWindowComponent<UISingleRaid>();
							raid.Set( ldd.GetID( ) );
							raid.gameObject.SetActive( true );
						}
	                }
	                else
	                {
	                    MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), Localization.instance.Get("MSG_LOCK_DUNGEON"), 
					                                     Localization.instance.Get("CONFIRM"),null, "");
	                }
			    }
			    else
			    {
			        if (Root.Instance.UserInfo.IsEnterContentByLastDungeon(EContentsByLastDungeon.Daily, true))
			        {
			            // The day is computed with a reset-hour setting key. The dungeon is only
			            // enterable when the uppercased day name appears in its enum ID.
			            string todayWeek = TimeHelper.DayOfWeek("dungeonRetryDailyResetHour").ToString();
			            string dungeonID = DataDungeon.GetEnumIDByID(l);
				    
			            if (dungeonID.Contains(todayWeek.ToUpper()))
			            {
			                UIDailyDungeon uiChoiceWeekDungeon = UIWindowManager.Instance.GetUIWindowComponent<UIDailyDungeon>("DailyDungeon");
					        uiChoiceWeekDungeon.gameObject.SetActive(true);

						    // The third underscore-separated part of the enum ID is read as a
						    // level number. It is shifted down by one and clamped to 0..2, so 2
						    // gives 1 and 7 gives 2. If the part is missing or not a number, the
						    // level is left unchanged.
						    string[] dungeonIDSplit = dungeonID.Split('_');
						    int nNum = 0;
						    if (dungeonIDSplit.Length > 2 && int.TryParse(dungeonIDSplit[2], out nNum))
						    {
							    uiChoiceWeekDungeon.ChangeLevel((UIDailyDungeon.eLevelState)Mathf.Clamp(nNum - 1, 0, 2));
						    }
					    }
					    else
					    {
						    MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), Localization.instance.Get("MSG_LOCK_DUNGEON_BY_DAY"),
						                                     Localization.instance.Get("CONFIRM"),null, "");
					    }
					}
			    else
			    {
			        MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), Localization.instance.Get("MSG_LOCK_DUNGEON"), 
					                                     Localization.instance.Get("CONFIRM"),null, "");    
			    }
			    }
			}
		}
	}

	void OnRefreshDungeonItem(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; ++i)
		{
			int idx = line.idx * line.go.Length + i;

			if (idx < dungeonList.Count)
			{
				line.go[i].SetActive(true);
				// The name carries the dungeon ID for OnClickDungeon and for the parse further
				// down.
				line.go[i].name = dungeonList[idx].GetID().ToString();
				
				GetLabel("Title", line.go[i]).text = dungeonList[idx].GetBATTLEAREA_ID().GetNAME() + "\n" + dungeonList[idx].GetNAME();
				// Type 5 dungeons take their difficulty from the enum ID prefix: "E_", "N_" or
				// "H_". A missing or unknown prefix falls back to Easy. Other dungeons use their
				// battle area's region difficulty. In both cases the enum name is the localization
				// key.
				if (dungeonList[idx].GetTYPE() == 5u)
                {
                    ERegionDifficulty difficulty = ERegionDifficulty.Easy;
                    string strDungeonID = DataDungeon.GetEnumIDByID(dungeonList[idx].GetID());
			        if(!string.IsNullOrEmpty(strDungeonID))
			        {
                        if (strDungeonID.StartsWith("E_"))
                        {
                            difficulty = ERegionDifficulty.Easy;
                        }
                        else if (strDungeonID.StartsWith("N_"))
                        {
                            difficulty = ERegionDifficulty.Normal;
                        }
                        else if (strDungeonID.StartsWith("H_"))
                        {
                            difficulty = ERegionDifficulty.Hard;
                        }
				    }
					
					GetLabel ("Level",line.go[i]).text = Localization.instance.Get (difficulty.ToString ());
				}
				else
				{
					DataBattleArea data = dungeonList [idx].GetBATTLEAREA_ID ();					
					GetLabel ("Level",line.go[i]).text = Localization.instance.Get("" + (ERegionDifficulty)data.GetREGION_ID().GetDIFFICULTY());
				}
				
				
				// This is the ID that LastDungeonID must reach for the row to show Open, chosen
				// with the same branches as OnClickDungeon.
				uint openTriggerDungeonID = 0;
                uint currentID = uint.Parse(line.go[i].name);
                if (currentID < 809999u || DataDungeon.GetEnumIDByID(currentID).StartsWith("I_"))
                {
                    if (dungeonList[idx].GetOPEN_TRIGGER_DUNGEON_ID() == null)
                    {
                        openTriggerDungeonID = currentID;
                    }
                    else
                    {
                        openTriggerDungeonID = dungeonList[idx].GetOPEN_TRIGGER_DUNGEON_ID().GetID();
                    }
				    
                }
                else if (DataBattleArea.GetEnumIDByID(dungeonList[idx].GetBATTLEAREA_ID().GetID()).Contains("RAID"))
                {
                    openTriggerDungeonID = dungeonList[idx].GetOPEN_TRIGGER_DUNGEON_ID().GetID();
                }
                else
                {
                    if (Root.Instance.UserInfo.IsEnterContentByLastDungeon(EContentsByLastDungeon.Daily, false))
                    {
                        string todayWeek = TimeHelper.DayOfWeek("dungeonRetryDailyResetHour").ToString();
                        string dungeonID = DataDungeon.GetEnumIDByID(currentID);
					    
                        if (dungeonID.Contains(todayWeek.ToUpper()))
                        {
                            // A daily dungeon on its matching day gets 0, so it shows Open. On
                            // other days, or when the daily content is not unlocked, it gets
                            // 809999 and shows Close until LastDungeonID reaches that value.
                            openTriggerDungeonID = 0;
					    }
                        else
                        {
                            openTriggerDungeonID = 809999u;
					    }
                    }
                    else
                    {
                        openTriggerDungeonID = 809999u;
                    }
                }

				if (Root.Instance.UserInfo.LastDungeonID >= openTriggerDungeonID)
				{
					line.go[i].GetComponentInChildren<XSUIState>().SetActive("Open");
				}
				else
				{
					line.go[i].GetComponentInChildren<XSUIState>().SetActive("Close");
				}
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	public void Refresh()
	{
		itemFrame.Setup(uiCraft.navigateMaterialID, 0, UIItemFrame.EStateCurrent.Normal, false);
		DataMaterial data = null;
			
		// Equipment only sets the name. data stays null, so the special-shop hint below can only
		// appear for materials.
		if (GameHelper.GetGoodsTypeByID (uiCraft.navigateMaterialID) == EGoodsType.Equipment)
		{
		    labelName.text = DataEquipment.GetByID(uiCraft.navigateMaterialID).GetNAME();
		}
		else if(GameHelper.GetGoodsTypeByID (uiCraft.navigateMaterialID) == EGoodsType.Material )
		{
			data = DataMaterial.GetByID(uiCraft.navigateMaterialID);
			labelName.text = data.GetNAME();
		}

		dungeonList = GameHelper.GetDungeonByDropItemID(uiCraft.navigateMaterialID);

		// The list is cut to the first five entries before sorting. The five kept are the first
		// five returned, which are then put in ascending ID order.
		if (dungeonList.Count>5)
		{
			dungeonList = dungeonList.GetRange(0, 5);
		}

		dungeonList.Sort( (DataDungeon l, DataDungeon r) =>
		{
			return (int)(l.GetID() - r.GetID());
		});
		
		for (int i = 0; i < dungeonList.Count; i++)
		{
			Debug.Log ("@@@@@@@ id = " +dungeonList[i].GetID());
		}

		labelDesc.text = (dungeonList.Count > 0) ? Localization.Localize("UI_LABEL_ITEM_MATERIAL_NAVIGATE_DESC") : Localization.Localize("UI_LABEL_ITEM_MATERIAL_NAVIGATE_NOTHING");
		labelSpecialDesc.gameObject.SetActive( false );
		// The hint appears only when no dungeon drops the material and the material has a special
		// shop. Its format key is built from the shop type name in upper case.
		if ( dungeonList.Count <= 0  && data != null && data.GetONLY_SPECIALSHOP_ID( ) != null )
		{
			labelSpecialDesc.gameObject.SetActive( true );
			ESpecialShopType t = (ESpecialShopType)(int)data.GetONLY_SPECIALSHOP_ID( ).GetTYPE( );
			uint dungeonid = data.GetONLY_SPECIALSHOP_ID( ).GetLAST_DUNGEON_ID( ).GetID( );
			string strDiff = DataDungeon.GetEnumIDByID( dungeonid );
			string strRealDiff = Localization.Localize( "Easy" );
			// The difficulty word comes from the shop's last dungeon enum ID: "N_" gives Normal,
			// "H_" gives Hard, and anything else stays Easy. Unlike the row labels, this test uses
			// Contains rather than StartsWith.
			if ( strDiff.Contains( "N_" ) ) strRealDiff = Localization.Localize( "Normal" );
			else if ( strDiff.Contains( "H_" ) ) strRealDiff = Localization.Localize( "Hard" );
			labelSpecialDesc.text = string.Format( Localization.Localize( "UI_LABEL_NAVIGATE_MESSAGE_" + t.ToString( ).ToUpper( ) ), 
				strRealDiff, 
				data.GetONLY_SPECIALSHOP_ID( ).GetLAST_DUNGEON_ID( ).GetNAME( ) );
		}
		// Passes the row count, the per-line fill callback and OnRestrict to the panel.
		panelList.BuildInventory(dungeonList.Count, OnRefreshDungeonItem,gameObject,OnRestrict);
	}
	void OnRestrict()
	{
		// p equals the panel's original local position. The panel springs back there with strength
		// 8, but only if Awake found a grid.
		if (grid != null)
		{
			Vector3 p;
			Vector3 v = panelList.originLocalPosition;
			p = new Vector3(	v.x,
			                	panelList.originLocalPosition.y,
			               		panelList.originLocalPosition.z);

			SpringPanel.Begin(panelList.gameObject, p, 8);
		}
	}
	void Awake()
	{
		grid = panelList.GetComponentInChildren<UIGrid>();
	}

	/// <summary>
	/// Rebuilding on every enable picks up any change to navigateMaterialID since the last showing.
	/// </summary>
	void OnEnable()
	{
		Refresh();
	}

	void OnDisable()
	{
	}

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
}
