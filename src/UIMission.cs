/*
 * Mission screen: sorts the user's mission-category completion entries into one list per tab and
 * feeds the selected tab's list to its draggable panel, which calls RefreshMissionList for each
 * row. Awake builds the lists. OnEnable rebuilds them only when the static IsReSetMissionList flag
 * is set, then rebuilds the panel and plays a random greeting label and sound. Start selects
 * Achievement before the tutorial is complete and Daily after. Tab clicks go through
 * SetMssionState, which rebuilds only when the tab changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// UI mission.
/// </summary>
public class UIMission : FSM<ECompletionTermType>
{
    #region structures

    private enum Tab
    {
        Achievement,
        CompletedAchievement,
        Daily,
        Weekly,
        Monthly,        
    }

    #endregion
    #region fields		
    public XSUIState uiState;
	/// <summary>
	/// penalList, tab and listMissionInfo are all indexed by the Tab value, so their order must
	/// follow the enum.
	/// </summary>
	public XSUIDraggablePanelInventory[] penalList;
	public int isComplete;
	public UICheckbox[] tab;
    public GameObject[] goNotice;
    /// <summary>
    /// Static, so other code can request a rebuild on the next enable; ReSetMissionList clears it.
    /// </summary>
    public static bool IsReSetMissionList = false; ///< 퀘스트 초기화를 할 것인지에 대한 플래그
	
	private Tab currentTab = Tab.Daily;
	
	List<CompletionInfo> listCompletionInfo = new List<CompletionInfo>();
	/// <summary>
	/// Five lists, one per Tab member.
	/// </summary>
	List<CompletionInfo>[] listMissionInfo = new List<CompletionInfo>[5];
	
	#endregion			
	
	/*---------------------------------------------------------------------
    Methods
    --------------------------------------------------------------------*/	
    
	#region Unity Override Methods
	public override void Awake(){
		base.Awake();
		
		ReSetMissionList();
	}
	void Start()
	{
        SetMssionState(!Root.Instance.UserInfo.isCompleteTutorial ? Tab.Achievement : Tab.Daily, true);
	}
	
	private void OnEnable()
	{
        if (IsReSetMissionList) {
            ReSetMissionList();
        }

	   	BuildMissionList();

        // 대화창 재생
		UILabel lblTalk = GetLabel("Talk", gameObject);
        // Unity's integer Random.Range excludes the maximum, so the index is 1, 2 or 3, and the
        // label key and sound file use the same number.
        int talkLabelTxtIndex = UnityEngine.Random.Range(1, 4);
		lblTalk.text = Localization.instance.Get("UI_LABEL_MISSION_HELLO0"+talkLabelTxtIndex);
        StartCoroutine(GameHelper.PlayCharacterSound(gameObject, ECharacterSoundType.Custom, null, "UI/UI_LABEL_MISSION_HELLO0" + talkLabelTxtIndex + ".wav", 0f));
    }
	
    private void OnDisable()
    {
    }
    	

    private void Update()
    {
    }
    #endregion
		
	#region Private Methods	
	// 퀘스트 데이터를 리셋한다.
	public void ReSetMissionList(){
		listCompletionInfo = Root.Instance.UserInfo.GetCompletionByCategory((int)ECompletionCategory.Mission);
		
		for(int i=0; i<listMissionInfo.Length; i++){
			listMissionInfo[i] = new List<CompletionInfo>();
		}
		
		for(int i=0; i<listCompletionInfo.Count; i++){
			// 튜토리얼이 끝났는데, 튜토리얼 미션인 경우 패스한다.
			if(Root.Instance.UserInfo.isCompleteTutorial && CompletionInfo.IsTutorial(listCompletionInfo[i].id)){
				continue;
			}
			if(listCompletionInfo[i].category!=(int)(int)ECompletionCategory.Mission){
				continue;
			}
			
			// 튜토리얼이 끝나지 않았는데, 튜토리얼 미션이 아닌 경우 패스한다.
			if(false==Root.Instance.UserInfo.isCompleteTutorial && false==CompletionInfo.IsTutorial(listCompletionInfo[i].id)){
				continue;
			}
			
			if(listCompletionInfo[i].termType == (int)ECompletionTermType.Once){ //계속 달성해야되는 quest
                // A Once mission goes into the list whose index equals its reward state: 즉시실행 when
                // it has that state, 불가 otherwise. Weekly and Daily go to their tabs, and other
                // term types are dropped.
                int state = (listCompletionInfo[i].rewardState==(int)ECompletionRewardState.즉시실행) ? (int)ECompletionRewardState.즉시실행 : (int)ECompletionRewardState.불가;
				listMissionInfo[state].Add(listCompletionInfo[i]);				
			}else if(listCompletionInfo[i].termType == (int)ECompletionTermType.Weekly){ // 주간
				listMissionInfo[(int)Tab.Weekly].Add(listCompletionInfo[i]);
			}else if(listCompletionInfo[i].termType == (int)ECompletionTermType.Daily){ //일일
				listMissionInfo[(int)Tab.Daily].Add(listCompletionInfo[i]);
			}
		}

        IsReSetMissionList = false;
	}
	
	/// <summary>
	/// Sets the state of the mssion.
	/// </summary>
	/// <param name='tab'>
	/// 0 : 도전과제
	/// 1 : 완료한 도전과제
	/// 2 : 일일
    /// 3 : 주간
	/// </param>	
	private void SetMssionState(Tab tab, bool force = false)
	{
		// force lets Start build the first tab even when it equals the default Daily.
		if(currentTab != tab || force)
		{
			currentTab = tab;
			this.tab[(int)currentTab].isChecked = true;
			// uiState is switched by the tab's enum name, so its states must be named after the
			// Tab members.
			uiState.SetActive(currentTab.ToString());
			BuildMissionList();
		}
	}
    	
	public void BuildMissionList()
	{
        for(int i = 0; i < goNotice.Length; i++)
        {
            goNotice[i].SetActive(false);
        }

		// The tab index is passed in as the data that RefreshMissionList reads back from each
		// line.
		penalList[(int)currentTab].BuildInventory(listMissionInfo[(int)currentTab].Count, RefreshMissionList, gameObject, null, (int)currentTab);
	}
	
	public void RefreshMissionList(XSUIDraggablePanelInventory.Line line)
	{		
		// Falls back to currentTab when the line carries no data.
		int tabType = line.data==null?(int)currentTab:(int)line.data;
		for(int i=0; i<line.go.Length; i++)
		{
			int index = line.idx*line.go.Length + i;
			if(index < listMissionInfo[tabType].Count) 
			{
				line.go[i].name = listMissionInfo[tabType][index].id.ToString();
				line.go[i].SetActive(true);
				UIMissionItem item = line.go[i].GetComponent<UIMissionItem>();
				item.RefreshMissionItem(listMissionInfo[tabType][index]);			
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}
	
		
    private void OnclickBack(GameObject go)
	{
		gameObject.SetActive(false);
	}
	
	private void OnClickTabDaily(GameObject go)
	{
		SetMssionState(Tab.Daily);
	}
	
	private void OnClickTabWeekly(GameObject go)
	{
		SetMssionState(Tab.Weekly);
	}
	
	private void OnClickTabAchievement(GameObject go)
	{
		SetMssionState(Tab.Achievement);
	}

    private void OnClickTabCompletedAchievement(GameObject go)
    {
        SetMssionState(Tab.CompletedAchievement);
    }

    private void OnPressShowSimpleInfo(GameObject go)
    {
        // The button object's name must match an EGoodsType member, since Enum.Parse throws
        // otherwise.
        Root.Instance.CommonUIManager.OnShowOtherItemSimpleInfo((EGoodsType)System.Enum.Parse(typeof(EGoodsType), go.name), 0);
    }

    private void OnReleaseHideSimpleInfo()
    {
        Root.Instance.CommonUIManager.OnHideOtherItemSimpleInfo();
    }
	#endregion	
}
