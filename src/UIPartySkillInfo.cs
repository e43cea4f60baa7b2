/*
 * Lists party skill groups in three tabs (all, completed, incomplete) inside scrolling inventory
 * panels. partySkillList holds one list per Tab value, indexed by the enum. The All list is filled
 * once in Awake, and the other two are rebuilt from the user's completion records on every
 * OnEnable. Each panel calls back into OnRefreshList with the tab index as its data, and that
 * callback fills each cell with names, descriptions, up to four character frames and an Active,
 * Possible or Impossible state.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPartySkillInfo : UIManager
{
	public XSUIState			uiState;
	/// <summary>
	/// One panel per tab, indexed by the Tab value, in the same order as partySkillList.
	/// </summary>
	public XSUIDraggablePanelInventory[] panelList;
	
	/// <summary>
	/// The last chosen tab is kept across disable and enable, and starts as All.
	/// </summary>
	private Tab					currnetTab;
    private uint                currentPartySkillID;
	/// <summary>
	/// Sized 3 to match the three Tab values, with each entry created in Awake.
	/// </summary>
	private List<DataPartySkillGroup>[]
								partySkillList = new List<DataPartySkillGroup>[3];

    public enum Tab
    {
        All = 0,
		Completed,
		Incomplete,
    }
	
	//--------------------------------------------------------
	// Awake this class. return void.
	public override void Awake()
	{
        base.Awake();

		for(int i=0; i<partySkillList.Length; i++)
		{
			partySkillList[i] = new List<DataPartySkillGroup>();
		}
        
        // The All list is built only here, so it reflects the group table as it was when the
        // component woke.
        foreach(KeyValuePair<uint, DataPartySkillGroup> pair in DataPartySkillGroup.GetDicDataPartySkillGroup())
        {
			partySkillList[(int)Tab.All].Add(pair.Value);
        }
    }
	
	//--------------------------------------------------------
	// Use this for initialization. return void.
	void Start()
	{
	}

	//--------------------------------------------------------
	// Update is called once per frame. return void.
	void Update()
	{
	}

	void OnEnable()
	{
		// Completed and Incomplete are cleared before refilling, otherwise each reopening would
		// add duplicates.
		partySkillList[(int)Tab.Completed].Clear();
		partySkillList[(int)Tab.Incomplete].Clear();
        this.currentPartySkillID = Root.Instance.UserInfo.GetCurrentDeckInfo().PartySkillID;

		List<CompletionInfo> completionPartySkillList = Root.Instance.UserInfo.GetCompletionByCategory((int)ECompletionCategory.PartySystem);
        
		foreach(KeyValuePair<uint, DataPartySkillGroup> pair in DataPartySkillGroup.GetDicDataPartySkillGroup())
		{
			// A group counts as completed only when a completion record matches its completion ID
			// and has rewardState 1. A matching record with any other reward state leaves the
			// group in Incomplete.
			CompletionInfo completedPartySkill = completionPartySkillList.Find(delegate(CompletionInfo c)
			{
				return c.id == (uint)pair.Value.GetCOMPLETION_ID().GetID() && c.rewardState == 1;
			});
			
			this.partySkillList[completedPartySkill == null ? (int)Tab.Incomplete : (int)Tab.Completed].Add(pair.Value);
		}
            
		this.uiState.SetActive(this.currnetTab.ToString());
		this.panelList[(int)this.currnetTab].BuildInventory(
			this.partySkillList[(int)this.currnetTab].Count, 
			OnRefreshList, 
			this.gameObject,
			null,
			this.currnetTab);
	}
	
	void OnDisable()
	{
        // Clears a per-character flag on the user info whenever the window closes.
        Root.Instance.UserInfo.ClearCharInPartySkillGroupFlag();
	}
	
	private void OnRefreshList(XSUIDraggablePanelInventory.Line line)
	{
		// line.data carries the tab index given to BuildInventory, which selects the list to draw
		// from.
		List<DataPartySkillGroup> partySkillList = this.partySkillList[(int)line.data];
        
        for(int j=0; j<line.go.Length; j++)
        {
			int index = line.idx * line.go.Length + j;
            
			if (index < partySkillList.Count)
            {
                line.go[j].SetActive(true);
                DataPartySkillGroup partySkill = partySkillList[index];
                
                GetLabel("PartyName", line.go[j]).text = partySkill.GetNAME();
                GetLabel("PartyDesc", line.go[j]).text = partySkill.GetDESC();

				DataSkill skill = partySkill.GetSKILL_ID();
				GetLabel("BuffDesc", line.go[j]).text = skill == null ? string.Empty : skill.GetDESC();
                GetLabel("CashValue", line.go[j]).text = partySkill.GetCOMPLETION_ID().GetREWARD_VALUE();
                                    
                // characterFrame - max 4.
				GameObject moreObject = GetControlGameObject("imgMore", line.go[j]);
				moreObject.SetActive(false);
				int j2 = 0;
				int possibleCount = 0;
				
				// Actor IDs are separated by ';'. Only four frames exist, so a fifth actor stops
				// the loop and shows the "imgMore" marker instead.
				string[] actorEnumIDArray = partySkill.GetACTOR_ID_GROUP().Split(new char[]{';'});
				
                foreach(string name in actorEnumIDArray)
                {
                    // 4개의 CharacterFrame은 PartyName과 Enchant가지고 차공간이 많지않아서 4개 까지만 보여준다.
					if (j2 >= 4)
					{
						moreObject.SetActive(true);
						break;
					}

                    UICharacterFrameLow characterFrame = GetControlComponent<UICharacterFrameLow>("CharacterFrame" + j2, line.go[j]);
                    DataActor dataActor = DataActor.GetByEnumID(name);

                    // An unknown actor hides the current frame but does not advance j2, so the
                    // next actor is drawn into that same frame.
                    if (dataActor == null)
                    {
                        Debug.LogError("Not Exist Actor : " + name);

                        characterFrame.gameObject.SetActive(false);
                        continue;
                    }
                    
					characterFrame.Setup(dataActor.GetID(), 1, 0, 0, null, false);
                    characterFrame.gameObject.SetActive(true);
                    characterFrame.gameObject.collider.enabled = false;
                    bool isExistCharacter = Root.Instance.UserInfo.IsExistCharacter(dataActor, false);
					characterFrame.ResetColor(isExistCharacter ? Color.white : Color.gray);
                    GameObject naviImage = GetControlGameObject("Navigation", characterFrame.gameObject);
                    if(naviImage != null)
					{
                        // The "Navigation" marker is shown from the second IsExistCharacter check,
                        // the one passed true.
                        naviImage.SetActive(Root.Instance.UserInfo.IsExistCharacter(dataActor, true));
					}

					j2++;

					if (isExistCharacter)
					{
						possibleCount++;
                    }
				}

				// Hides the frames left unused, for example frames 2 and 3 when only two actors
				// were shown.
				for (int k = j2; k < 4; k++)
				{
					UICharacterFrameLow unusedFrame = GetControlComponent<UICharacterFrameLow>("CharacterFrame" + k, line.go[j]);
					unusedFrame.gameObject.SetActive(false);
				}
				
				XSUIState state = GetControlComponent<XSUIState>("State", line.go[j]);
				
				if (state != null)
				{
					// The current deck's party skill shows as Active. Otherwise it is Impossible
					// when fewer owned actors were counted than the group's apply count, for
					// example 2 owned against an apply count of 3. Only the frames shown are
					// counted.
					if(partySkill.GetID() == this.currentPartySkillID)
					{
						state.SetActive("Active");
					}
					else
					{
						state.SetActive(possibleCount < partySkill.GetAPPLY_COUNT() ? "Impossible" : "Possible");
					}
				}
            }
            else
            {
                line.go[j].SetActive(false);
            }
        }
	}

	void OnClickViewAll(GameObject go)
	{
		// Each tab click stores the tab and rebuilds that tab's panel from the lists prepared in
		// OnEnable. The lists are not recomputed here.
		this.currnetTab = Tab.All;
		
		this.uiState.SetActive(this.currnetTab.ToString());
		this.panelList[(int)this.currnetTab].BuildInventory(
			this.partySkillList[(int)this.currnetTab].Count, 
			OnRefreshList, 
			this.gameObject,
			null,
			(int)this.currnetTab);
	}

	void OnClickViewCompleted(GameObject go)
	{
		this.currnetTab = Tab.Completed;
		
		this.uiState.SetActive(this.currnetTab.ToString());
		this.panelList[(int)this.currnetTab].BuildInventory(
			this.partySkillList[(int)this.currnetTab].Count, 
			OnRefreshList, 
			this.gameObject,
			null,
			(int)this.currnetTab);
	}

	void OnClickViewIncompleted(GameObject go)
	{
		this.currnetTab = Tab.Incomplete;
		
		this.uiState.SetActive(this.currnetTab.ToString());
		this.panelList[(int)this.currnetTab].BuildInventory(
			this.partySkillList[(int)this.currnetTab].Count, 
			OnRefreshList, 
			this.gameObject,
			null,
			(int)this.currnetTab);
	}

	void OnClickBack(GameObject go)
    {
        // Deactivating fires OnDisable, which clears the user-info flag.
        this.gameObject.SetActive(false);
    }
}
