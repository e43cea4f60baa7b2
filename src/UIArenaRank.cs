/*
 * Shows the arena ranking screen with three tabs, each backed by its own list in rankList and
 * filled from an ArenaService call. Choosing a tab through ChangeRankState sets the state and
 * sends the request. The matching callback refills the list and calls BuilRankList. BuilRankList
 * sorts the list (except for allies), then has the panel rebuild its rows through RefreshRankList,
 * which maps each row slot to a list index and fills it with RefreshRankListItem. On the Top100
 * tab, Update requests further pages while the user drags toward the end, and
 * OnNetworkCallback_AddTopRankings appends them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIArenaRank : FSM<UIArenaRank.State>
{
    // 랭킹, 동맹 표시 라벨
    public XSUIDraggablePanelInventory penalList;
    public UIGrid grid;
    public UILabel labelTitleName;

    /// <summary>
    /// Index of the last Top100 page requested; reset to 0 on entering Top100 and raised by Update
    /// up to 4.
    /// </summary>
    private int page;
    //랭킹
    private int myRank;

    private ArenaInfo myArenaInfo;
    
    // 내 순위 리스트에서 내 동맹원이 몇번째에 위치 해 있는지
    private int myOrderInMyRankList;

    // Top100, 동맹원, 개인 순으로 되어있음.
    private List<ArenaUserInfo>[] rankList = new List<ArenaUserInfo>[3];

    /// <summary>
    /// Values double as indexes into rankList: Top100 is 0, MyRank 1 and AllyRank 2, so this order
    /// decides which list each tab reads.
    /// </summary>
    public enum State
    {
        Top100,
        MyRank,
        AllyRank
    }
    /// <summary>
    /// Creates the three lists before any callback can run, and takes grid from the panel's
    /// children, replacing any grid set in the inspector.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < rankList.Length; ++i )
        {
            rankList[i] = new List<ArenaUserInfo>();
        }

        grid = penalList.GetComponentInChildren<UIGrid>();

    }
	// Use this for initialization
	void Start ()
    {
        labelTitleName.text = Localization.instance.Get("UI_LABEL_WEEKLY_RANKING");
        ChangeRankState(State.Top100);
	}
	
	// Update is called once per frame
	void Update ()
    {
        //스크롤 관련
        if(CurrentState == State.Top100)
            if( penalList.isDragging && page < 4)
            {
                // Loads the next page once the panel's last index passes the rows held so far,
                // counting 20 per page: on page 0 a last index of 20 exceeds 19, so page 1 is
                // requested. The page < 4 check stops after page 4.
                if (penalList.GetLastIndex() > (page + 1) * 20 - 1)
                {
                    ++page;
                    NetworkManager.Instance.Call(OnNetworkCallback_AddTopRankings, "ArenaService.getTopRankings", new object[] { page });
                }
            }
    }

    void OnEnable()
    {
    }

    public void ChangeRankState(State state)
    {
        // The state changes before the request, so each callback drops a reply that arrives
        // after another tab was chosen.
        ChangeState(state, false);

        switch (state)
        {

            case State.Top100:
                // Starting again from page 0 refetches the Top100 list from the top and restarts
                // the paging done in Update.
                page = 0;
                NetworkManager.Instance.Call(OnNetworkCallback_GetTopRankings, "ArenaService.getTopRankings", new object[] { page });
                break;
            case State.MyRank:
                NetworkManager.Instance.Call(OnNetworkCallback_GetMyRankings, "ArenaService.getMyRankings");
                break;
            case State.AllyRank:
                NetworkManager.Instance.Call(OnNetworkCallback_GetAlliesRanks, "ArenaService.getAlliesRanks");
                break;

        }

    }

    void OnRestrictList()
    {
        // Tabs other than MyRank spring back to the panel's origin.
        Vector3 locationOffset = penalList.originLocalPosition;
        if( CurrentState == State.MyRank)
        {
            int viewMyRankCount = 5;
            int viewListCount = Mathf.Min(viewMyRankCount, rankList[(int)CurrentState].Count);
            // Centers a window of up to five rows on the current user and keeps it inside the
            // list: with 10 entries and the user at index 7, 7 - 2 = 5 is clamped to at most 10 -
            // 5 = 5, so the panel moves 5 cell heights.
            int startPos = Mathf.Clamp(myOrderInMyRankList - viewMyRankCount/2, 0,rankList[(int)CurrentState].Count - viewListCount);
            if( grid != null )
                locationOffset = new Vector3(penalList.originLocalPosition.x, penalList.originLocalPosition.y + (float)grid.cellHeight * startPos, penalList.originLocalPosition.z);
        }
        // SpringPanel moves the panel toward locationOffset with strength 8.
        SpringPanel.Begin(penalList.gameObject, locationOffset, 8);
    }

    /// <summary>
    /// Sorts the current tab's list, then has the panel rebuild with one entry per element; with
    /// isRestrict, OnRestrictList is also handed to BuildInventory as a callback, while paging
    /// passes false.
    /// </summary>
    void BuilRankList(bool isRestrict)
    {
        SortRankList();

        if(isRestrict)
            penalList.BuildInventory(rankList[(int)CurrentState].Count, RefreshRankList, gameObject, OnRestrictList, null);
        else
            penalList.BuildInventory(rankList[(int)CurrentState].Count, RefreshRankList, gameObject);

    }

    // 오름차순 정렬, 데이터 꽉차게 처리
    void RefreshRankList(XSUIDraggablePanelInventory.Line line)
    {
        for( int i = 0; i < line.go.Length; i++ )
        {
            int listIndex = line.idx * line.go.Length + i;
            if( listIndex < rankList[(int)CurrentState].Count)
            {

                line.go[i].SetActive(true);
                // The user key is stored as the object name; OnClickVisitAlly reads it back from
                // there.
                line.go[i].name = rankList[(int)CurrentState][listIndex].ally.Key.ToString();

                UIArenaRankItem item = line.go[i].GetComponent<UIArenaRankItem>();
                RefreshRankListItem(item, rankList[(int)CurrentState][listIndex]);
            }
            else
            {
                line.go[i].name = "item";
                line.go[i].SetActive(false);
            }
        }
    }

    void RefreshRankListItem(UIArenaRankItem item, ArenaUserInfo info)
    {
        item.labelNickName.text = info.ally.Nickname;
        // A zero score shows '-' for both rank and score instead of a position.
        item.labelRank.text = info.arenaPoint != 0 ? info.rankingInList.ToString() : "-";
        item.labelSocre.text = info.arenaPoint != 0 ? info.arenaPoint.ToString() : "-";
        item.labelTitle.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)info.ally.arenaTitle).ToString());
        // The frame shows the first character of the user's deck.
        CharInfo charInfo = info.ally.GetDeck().GetCharInfo(0);
        item.characterFrame.Setup(charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate);

        GameObject btn = GetButton("VisitAlly", item.gameObject);
        // Hides the visit button on the current user's own row.
        btn.SetActive(info.ally.Key != Root.Instance.UserInfo.Key);


        // 국가 이미지
        UISprite imgNation = GetControlComponent<UISprite>("imgNation", item.gameObject);
        if (imgNation != null)
        {
            imgNation.spriteName = GuildDef.Helper.EmblemValue(imgNation.atlas, info.countryCode.ToUpper(), "XX");
        }
    }



    void SortRankList()
    {
        // Ally lists are ordered in OnNetworkCallback_GetAlliesRanks by their own rule, so they
        // are left as they are.
        if ( CurrentState == State.AllyRank )
            return;

        rankList[(int)CurrentState].Sort(
            delegate(ArenaUserInfo l, ArenaUserInfo r)
            {
                // Orders by arena point, highest first.
                return r.arenaPoint - l.arenaPoint;
            }
        );

        // Stays 0 when the current user isn't in the list.
        myOrderInMyRankList = 0;
        //동점인 경우 랭킹은 같다.
        for ( int i = 0; i < rankList[(int)CurrentState].Count; ++i)
        {
            if (rankList[(int)CurrentState][i].ally.Key == Root.Instance.UserInfo.Key)
                myOrderInMyRankList = i;

            // Positions are assigned after sorting: a row with the same points as the one above
            // shares its position, otherwise it takes index + 1, so points 90, 80, 80, 70 get 1,
            // 2, 2, 4.
            if (i == 0)
            {
                rankList[(int)CurrentState][i].rankingInList = 1;
            }
            else
                rankList[(int)CurrentState][i].rankingInList = rankList[(int)CurrentState][i].arenaPoint >= rankList[(int)CurrentState][i-1].arenaPoint ? rankList[(int)CurrentState][i - 1].rankingInList : i + 1;

        }

        if (CurrentState == State.MyRank)
        {
            // The MyRank list is a slice around the current user, so positions are shifted to
            // match the server's rank: with myRank 57 and the user at index 3, basePos is 53 and
            // that row becomes 4 + 53 = 57. A negative offset is clamped to 0.
            int basePos = myRank - myOrderInMyRankList - 1 < 0 ? 0 : myRank - myOrderInMyRankList - 1;
            for (int i = 0; i < rankList[(int)CurrentState].Count; ++i)
            {
                rankList[(int)CurrentState][i].rankingInList += basePos;
            }
        }
    }

    /// <summary>
    /// Linear search by user key in the current tab's list; returns null when no entry matches.
    /// </summary>
    ArenaUserInfo GetArenaUserInfo(uint userKey)
    {
        for (int i = 0; i < rankList[(int)CurrentState].Count; ++i)
        {
            if (rankList[(int)CurrentState][i].ally.Key == userKey)
            {
                return rankList[(int)CurrentState][i];
            }
        }

        return null;
    }

    void OnClickTop100(GameObject go)
    {
        if (CurrentState != State.Top100)
            ChangeRankState(State.Top100);
    }

    void OnClickMyRank(GameObject go)
    {
        if (CurrentState != State.MyRank)
            ChangeRankState(State.MyRank);
    }

    void OnClickAllyRank(GameObject go)
    {
        if (CurrentState != State.AllyRank)
            ChangeRankState(State.AllyRank);
    }

    void OnClickVisitAlly(GameObject go)
    {
        // The button sits two levels below the row object whose name RefreshRankList set to the
        // user key.
        uint uid = uint.Parse(go.transform.parent.parent.name);
        Messenger<uint>.Broadcast("OnVisitUser", uid);
    }

    void OnNetworkCallback_GetTopRankings(Hashtable result)
    {
        if (CurrentState != State.Top100)
            return;

        rankList[(int)CurrentState].Clear();

        ArrayList rankInfos = (ArrayList)result["rankUsers"];

        foreach( Hashtable info in rankInfos )
        {
            if( info == null )
                continue;
            
            ArenaUserInfo userInfo = new ArenaUserInfo(info, true);

            rankList[(int)CurrentState].Add(userInfo);

        }

        BuilRankList(true);
    }

    void OnNetworkCallback_AddTopRankings(Hashtable result)
    {
        List<ArenaUserInfo> addArenaUserList = new List<ArenaUserInfo>();

        ArrayList rankInfos = (ArrayList)result["rankUsers"];

        foreach (Hashtable info in rankInfos)
        {
            if (info == null)
                continue;

            ArenaUserInfo userInfo = new ArenaUserInfo(info, true);
            addArenaUserList.Add(userInfo);
        }

        // Pages are appended straight to the Top100 list at index 0, and the rebuild passes false,
        // so the scroll position is not reset while dragging.
        rankList[0].AddRange(addArenaUserList);

        //기존 리스트 유지
        BuilRankList(false);
    }

    void OnNetworkCallback_GetMyRankings(Hashtable result)
    {
        if (CurrentState != State.MyRank)
            return;

        rankList[(int)CurrentState].Clear();

        bool isCheckMyInfo = false;

        // The server sends numbers as long, hence the double cast.
        myRank = (int)((long)result["myRank"]);

        ArrayList rankInfos = (ArrayList)result["rankUsers"];

        foreach (Hashtable info in rankInfos)
        {
            if (info == null)
                continue;

            // Notes whether the server list already contains the current user.
            if( int.Parse(info["userKey"].ToString()) == Root.Instance.UserInfo.Key)
                isCheckMyInfo = true;

            ArenaUserInfo userInfo = new ArenaUserInfo(info, true);
            rankList[(int)CurrentState].Add(userInfo);
        }

        // If it doesn't, an entry built from the local user and myRank is appended so the user
        // appears, and sorting then places it by points.
        if( !isCheckMyInfo)
        {
            ArenaUserInfo userInfo = new ArenaUserInfo( Root.Instance.UserInfo, myRank);
            rankList[(int)CurrentState].Add(userInfo);

        }

        BuilRankList(true);

    }

    void OnNetworkCallback_GetAlliesRanks(Hashtable result)
    {
        if (CurrentState != State.AllyRank)
            return;

        rankList[(int)CurrentState].Clear();
        
        ArrayList rankInfos = (ArrayList)result["alliesRanks"];

        foreach (Hashtable info in rankInfos)
        {
            if (info == null)
                continue;

            int ranking = (int)((long)info["rank"]);
            int arenaPoint = (int)((long)info["arenaPoint"]);
            // Each entry combines the server's rank and points with the ally object taken from the
            // local user's ally data by the string userKey.
            ArenaUserInfo simpleUser = new ArenaUserInfo(ranking, arenaPoint, Root.Instance.UserInfo.GetAlly(uint.Parse((string)info["userKey"])));

            rankList[(int)CurrentState].Add(simpleUser);
        }
        //랭킹, 점수가 다 0이기 때문에 모든 데이터를 가져오기 위한 작업. 순서대로 가져오지 않음.
        {
            ArrayList myAllies = (ArrayList)result["allyArenaUsers"];

            foreach (Hashtable info in myAllies)
            {
                if (info == null)
                    continue;

                // Entries without a matching ally row are skipped; GetArenaUserInfo searches the
                // AllyRank list, since the early return guarantees that state here.
                ArenaUserInfo arenaUser = GetArenaUserInfo(uint.Parse((string)info["userKey"]));
                if (arenaUser == null)
                    continue;

                arenaUser.SetArenaInfo(info);
            }

            //아레나 포인트가 0보다 큰 동맹끼리만 정렬 ( 0인 사람끼리는 기존 정렬을 유지 )
            rankList[(int)CurrentState].Sort(
                delegate(ArenaUserInfo l, ArenaUserInfo r)
                {
                    // Two allies that both have points keep the order given by rankingInList; when
                    // either has 0, higher points come first, which puts zero-point allies after
                    // ranked ones.
                    if (l.arenaPoint > 0 && r.arenaPoint > 0)
                        return l.rankingInList - r.rankingInList;
                    else
                        return r.arenaPoint - l.arenaPoint;
                }
            );

            BuilRankList(true);
        }
    }

}
