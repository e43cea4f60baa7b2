/*
 * Scenario replay screen with a region list, a list of boss dungeons in the chosen region, and a
 * detail panel for the chosen dungeon. OnEnable builds the region list and preselects region
 * 650000 and dungeon 888888, which the code treats as the prologue throughout. Picking a region
 * rebuilds the dungeon list and clears the dungeon choice. Picking a dungeon is checked against
 * the player's progress, except on a Dev server. The replay buttons either pass a list of script
 * IDs to ScenarioRoot and load the scenario scene, or spawn the prologue prefab under this screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScenario : UIManager
{
	//CachedGameObject
	public XSUIDraggablePanelInventory regionInven;
	public XSUIDraggablePanelInventory scenarioInven;

	public XSUIState nationState;
	public XSUIState scenarioState;
	public UILabel labelTitle;
	public UILabel labelSubTitle;
	public UILabel labelDesc;

    public GameObject prologuePrefab;

	//enum
	enum ButtonState
	{
		NormalTalk = 0,
		AddTalk,
        Prologue,
	}

	//var
	private uint selectRagionID;
	private uint selectDungeonID;

	/// <summary>
	/// Filled by BuildScenarioInventory; OnRefreshScenario and the item names depend on its order.
	/// </summary>
	private List<DataDungeon> bossDungeonList = new List<DataDungeon>();
	private List<DataRegion> regionList = new List<DataRegion>();
	/// <summary>
	/// Script IDs built by SetScriptList or OnClickAddTalkReplay before a scenario scene load.
	/// </summary>
	private List<string> listScript = new List<string>();

	private void Awake()
	{
		base.Awake();
	}

	void OnEnable()
	{
		BuildRegionInventory();
		// Set after the region list is built; SetNationInfo then builds the dungeon list for this
		// region before the dungeon detail is filled.
		selectRagionID = 650000;
		SetNationInfo();

		selectDungeonID = 888888;
		SetScenarioInfo();
	}

	void Start()
	{
	}
	
	void Update()
	{
	}

	//private
	private void BuildRegionInventory()
	{
		// Tutorial regions, found by "TUTORIAL" in their enum name, come first. They are followed
		// by regions with an ID below SPECIAL_REGION001 and difficulty 0, in dictionary order.
		regionList.Clear();
		
		Dictionary<uint, DataRegion> dic = DataRegion.GetDicDataRegion();
		
		// 튜토리얼 던전 - 620000번대.
		foreach (var v in dic)
		{
			if (((DataRegion.eRegionID)v.Value.GetID()).ToString().Contains("TUTORIAL"))
			{
				regionList.Add(v.Value);
			}
		}
		
		// 일반 던전(카오스 던전 빼고).
		foreach (var v in dic)
		{
			if (v.Value.GetID() < (uint)DataRegion.eRegionID.SPECIAL_REGION001 &&
				v.Value.GetDIFFICULTY() == 0)
			{
				regionList.Add(v.Value);
			}
		}

		regionInven.BuildInventory(
			regionList.Count,
			new XSUIDraggablePanelInventory.callbackRefresh(OnRefreshRegion),
			gameObject
			);
	}

	private void OnRefreshRegion(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; ++i)
		{
			// Items are laid out row by row: row 2 with 3 columns and i = 1 gives index 7. Slots
			// past the end of the list are hidden.
			int idx = line.idx * line.go.Length + i;
			if (idx < regionList.Count)
			{
				line.go[i].SetActive(true);
				// The ID is stored as the object name so OnClickNation can parse it back.
				line.go[i].name = regionList[idx].GetID().ToString();
				UILabel label = GetLabel("Name", line.go[i]);
				label.text = regionList[idx].GetNAME();
				UISprite nation = GetSprite("NationImage", line.go[i]);
				// "Rose2" stays when no nation name is found in the region's enum name. Otherwise
				// the upper-cased nation names up to Phedas are tested in order, and a later match
				// overwrites an earlier one.
				nation.spriteName = "Rose2";

				for (int j = 0; j <= (int)ENation.Phedas; ++j)
				{
					string text = ((ENation)j).ToString().ToUpper();
					if (((DataRegion.eRegionID)regionList[idx].GetID()).ToString().Contains(text))
					{
						nation.spriteName = ((ENation)j).ToString();
						nation.MakePixelPerfect();
					}
				}
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}
	
	private void SetNationInfo()
	{
		if (selectRagionID == 0)
		{
			nationState.SetActive("SelectOff");
		}
		else
		{
			nationState.SetActive("SelectOn");
			// The region name is read without a null check, so selectRagionID must be a known
			// region.
			labelTitle.text = DataRegion.GetByID(selectRagionID).GetNAME();
			BuildScenarioInventory();
		}
	}
	
	private void BuildScenarioInventory()
	{
		bossDungeonList.Clear();
		
		// 튜토리얼은 프롤로그.
		if (((DataRegion.eRegionID)selectRagionID).ToString().Contains("TUTORIAL"))
		{
			DataDungeon dungeon = DataDungeon.GetByEnumID(DataDungeon.eDungeonID.PROLOGUE_DUNGEON.ToString());
			bossDungeonList.Add(dungeon);
		}
		// 아닌 경우는 정상적으로 Boss 던전만 검색.
		else
		{
			Dictionary<uint, DataDungeon> dic = DataDungeon.GetDicDataDungeon();
			foreach (var v in dic)
			{
				DataDungeon dungeon = v.Value;
				if (dungeon.GetTYPE() == (uint)EDungeonType.BattleBoss)
				{
					uint id = (uint)dungeon.GetID();
					if (((DataDungeon.eDungeonID)id).ToString().Contains("E_") &&
						(dungeon.GetBATTLEAREA_ID().GetREGION_ID().GetID() == selectRagionID) &&
						(dungeon.GetBATTLEAREA_ID().GetOPEN_FLAG()))
					{
						bossDungeonList.Add(dungeon);
					}
				}
			}
		}
		
		scenarioInven.BuildInventory(
			bossDungeonList.Count,
			new XSUIDraggablePanelInventory.callbackRefresh(OnRefreshScenario),
			gameObject
			);
	}
	
	private void OnRefreshScenario(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; ++i)
		{
			int idx = line.idx * line.go.Length + i;
			if (idx < bossDungeonList.Count)
			{
				line.go[i].SetActive(true);
				line.go[i].name = bossDungeonList[idx].GetID().ToString();
				XSUIState state = line.go[i].GetComponentInChildren<XSUIState>();

				// 특수 케이스: 프롤로그.
				if (bossDungeonList[idx].GetID() == 888888)
				{
					state.SetActive("Prologue");
					Lock(line.go[i], false, LockStyle.Gray);
				}
				else if (bossDungeonList[idx].GetID() > 0)
				{
					GameObject go = state.SetActive("Boss");
					UISprite boss = GetSprite("ScenarioImage", go);
					boss.spriteName = bossDungeonList[idx].GetDUNGEON_BOSS_MONSTER_ID().GetICON_NAME();
					
					// An entry is grayed while LastDungeonID is at or below its ID: with
					// LastDungeonID 100, dungeon 100 and above are grayed.
					Lock(line.go[i], (Root.Instance.UserInfo.LastDungeonID <= bossDungeonList[idx].GetID()), LockStyle.Gray);
				}
				else
				{
					state.SetActive("Prologue");
					Lock(line.go[i], false, LockStyle.Gray);
				}
				
				//강제로 풀어 주기. 이렇게 하지 않으면 정보가 보존되지 않아 똑같은 아이템을 눌러도 이벤트를 받지 못하는 현상이 발견됨.
				if(line.go[i].GetComponent<UICheckbox>().isChecked)    
				{
					// optionCanBeNone is turned on only around the uncheck so the checkbox may be
					// left unchecked, then turned off again.
					line.go[i].GetComponent<UICheckbox>().optionCanBeNone = true;
				    line.go[i].GetComponent<UICheckbox>().isChecked = false;
					line.go[i].GetComponent<UICheckbox>().optionCanBeNone = false;
				}
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}
	
	private void SetScenarioInfo()
	{
		if (selectDungeonID == 0)
		{
			scenarioState.SetActive("SelectOff");
		}
		else
		{
			GameObject go = scenarioState.SetActive("SelectOn");
			labelSubTitle.text = DataDungeon.GetByID(selectDungeonID).GetBATTLEAREA_ID().GetNAME();
			// The description key is "UI_LABEL_SCENARIO_" followed by the dungeon ID.
			labelDesc.text = Localization.Localize("UI_LABEL_SCENARIO_" + selectDungeonID.ToString());
			
			UIGrid table = go.GetComponentInChildren<UIGrid>();
			// Every row of the grid is hidden first. Child 0 is then shown, plus child 2 for the
			// prologue, and Reposition lays them out again.
			for (int i = 0; i < table.transform.childCount; ++i)
			{
				table.transform.GetChild(i).gameObject.SetActive(false);
			}
			
			// 임시 방편...하드 코딩하기엔 번거롭고...
			Transform go2 = table.transform.GetChild(0);
			if (go2 != null) go2.gameObject.SetActive(true);
			if (selectDungeonID == 888888)
			{
				go2 = table.transform.GetChild(2);
				if (go2 != null) go2.gameObject.SetActive(true);
			}
			
			table.Reposition();
		}
	}
	
	private void SetScriptList()
	{
		// The prologue gives eight keys that alternate START and END for 00 to 03. Any other
		// dungeon gives its boss start and end script IDs, and adds the wave script only when its
		// localization entry exists and has text.
		listScript.Clear();
		
		// 튜토리얼.
		if (selectDungeonID == 888888)
		{
			for (int i = 0; i < 4; ++i)
			{
				listScript.Add("TUTORIAL_BATTLESCRIPT_START0" + i.ToString());
				listScript.Add("TUTORIAL_BATTLESCRIPT_END0" + i.ToString());
			}
		}
		else
		{
			listScript.Add(DataLocalization.GetEnumIDByID(GameHelper.GetShowBossEventScriptID(selectDungeonID, true, true)));
			listScript.Add(DataLocalization.GetEnumIDByID(GameHelper.GetShowBossEventScriptID(selectDungeonID, false, true)));
			
			string id = string.Format("WAVE_BATTLESCRIPT_SCENARIO_{0}", selectDungeonID);
			DataLocalization dl = DataLocalization.GetByEnumID(id);
			if (dl != null && !string.IsNullOrEmpty(DatabaseHelper.OnLocalization(id)))
			{
				listScript.Add(id);
			}
		}
	}
	
	//callback
	private void OnClickNation(GameObject go)
	{
		Debug.Log(go.name);
		// The dungeon choice is reset so the detail panel shows "SelectOff" until a new dungeon is
		// picked.
		selectRagionID = uint.Parse(go.name);
		selectDungeonID = 0;
		SetNationInfo();
		SetScenarioInfo();
	}
	
	private void OnClickScenario(GameObject go)
	{
		// Outside Dev servers, a dungeon past LastDungeonID shows a lock message and is not
		// selected; the prologue is exempt.
		if (Root.Instance.buildSettings.serverType != BuildSettings.ServerType.Dev)
		{
			if ((uint.Parse(go.name) != 888888) && (Root.Instance.UserInfo.LastDungeonID < uint.Parse(go.name)))
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_LOCK_DUNGEON_REPLAY", "CONFIRM");
				return;
			}
		}
		
		Debug.Log(go.name);
		selectDungeonID = uint.Parse(go.name);
		SetScenarioInfo();
	}

	private void OnClickTalkReplay(GameObject go)
	{
		SetScriptList();
		ScenarioRoot.scenarioEnumID = listScript;
		StartCoroutine(SceneManager.Instance.LoadScenario());
	}
	
	private void OnClickAddTalkReplay(GameObject go)
	{
		listScript.Clear();
		// A single empty entry is passed as the script list.
		listScript.Add(string.Empty);
		ScenarioRoot.scenarioEnumID = listScript;
		StartCoroutine(SceneManager.Instance.LoadScenario());
	}

    private void OnClickPrologueReplay(GameObject go)
    {
        GameObject prologue = Instantiate(prologuePrefab) as GameObject;
        // The prefab's scale and world position are saved before reparenting and then reapplied as
        // local values, so the parent's transform does not shift or rescale it.
        Vector3 scale = new Vector3(prologue.transform.localScale.x, prologue.transform.localScale.y, prologue.transform.localScale.z);
	    Vector3 pos = new Vector3(prologue.transform.position.x, prologue.transform.position.y, prologue.transform.position.z);

	    prologue.transform.parent = transform;
	    prologue.transform.localScale = scale;
	    prologue.transform.localPosition = pos;
	    prologue.SetActive(true);
    }
}
