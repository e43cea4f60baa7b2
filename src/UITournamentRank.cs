/*
 * Drives a tournament ranking screen with three tabs (top rankings, the user's own neighbourhood,
 * allies), each a state of the FSM. ChangeRankState switches state and sends a server request; the
 * matching callback refills the list for that state and calls BuilRankList, which sorts it and
 * rebuilds the draggable panel. RefreshRankList then fills each visible row through
 * RefreshRankListItem. While the top list is being dragged, Update fetches further pages and
 * appends them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UITournamentRank : FSM<UITournamentRank.State>
{
	public enum State
	{
		Top100,
		MyRank,
		AllyRank
	}

	public XSUIDraggablePanelInventory penalList;

	public UIGrid grid;

	public UILabel labelTitleName;

	int page;

	int myRank;

	TournamentInfo myTournamentInfo;

	int myOrderInMyRankList;

	/// <summary>
	/// One list per State value, indexed by (int)state, so Top100 is 0, MyRank 1 and AllyRank 2;
	/// the array length must match the enum.
	/// </summary>
	private List<TournamentInfo>[] rankList = new List<TournamentInfo>[3];



	/// <summary>
	/// The lists are created here so that every later Clear, Add or Sort finds them; grid is taken
	/// from the panel's children, replacing any inspector value.
	/// </summary>
	void Awake()
	{
		for (int i=0; i<rankList.Length; i++) {
			rankList [i] = new List<TournamentInfo> ();
		}

		grid = penalList.GetComponentInChildren<UIGrid> ();
	}

	void Start()
	{
		labelTitleName.text = Localization.instance.Get ("UI_LABEL_RANKING");
		ChangeRankState (State.Top100);
	}

	// Update is called once per frame
	void Update()
	{
		// Paging only runs on the top tab while dragging. The threshold treats each page as 20
		// rows: on page 0, a last index above 19 requests page 1. page < 4 stops after page 4, so
		// pages 0 to 4 are loaded at most.
		if (CurrentState == State.Top100 && penalList.isDragging 
			&& page < 4 
			&& penalList.GetLastIndex () > 20 * (page + 1) - 1) {
			// page is raised before the request, so the next frame's threshold has already moved
			// on and the same page is not requested again.
			page++;
			//req
			NetworkManager.Instance.Call (OnNetworkCallback_AddTopRankings, "HeroTournamentService.getTopRankings", page);
		}
	}

	void OnEnable()
	{
	}

	public void ChangeRankState(State state)
	{
		ChangeState (state);

		switch (state) {
		case State.Top100:			//100명 보기
			// Reset so paging starts over each time the top tab is opened.
			page = 0;

			//req
			NetworkManager.Instance.Call (OnNetworkCallback_GetTopRankings, "HeroTournamentService.getTopRankings", page);
			break;
		case State.MyRank:			//내 순위
			//req
			NetworkManager.Instance.Call (OnNetworkCallback_GetMyRankings, "HeroTournamentService.getMyRankings");
			break;
		case State.AllyRank:
			// 아군 데이터가 있다면 리퀘스트 
			if (Root.Instance.UserInfo.GetMyAllyKeys ().Count > 0) {

				// The ally keys are sent as one comma-separated string.
				var alliesUserKeys = Root.Instance.UserInfo.GetMyAllyKeys ().Select(i => i.ToString()).ToArray();
				//req
				NetworkManager.Instance.Call (OnNetworkCallback_GetAlliesRanks, "HeroTournamentService.getAlliesRanks", string.Join(",", alliesUserKeys));
			} else {
				// 아군 데이터 초기화
				rankList[(int)state].Clear();
				// With no allies, the emptied list is still rebuilt so rows from an earlier load
				// are not left showing.
				BuilRankList(true);
			}
			break;
		}
	}

	/// <summary>
	/// Runs after a restricted build. It springs the panel back to its origin, except on the MyRank
	/// tab, where it scrolls down by whole cells.
	/// </summary>
	void OnRestrictList()
	{
		var pos = penalList.originLocalPosition;
		//내 순위 보기일때
		if (CurrentState == State.MyRank) {
			int size = 5;
			int count = Mathf.Min(size, rankList [(int)CurrentState].Count);
			// Aims to put the chosen row third in a five-row window, clamped to the list. Example:
			// 10 entries and order 6 give Clamp(4, 0, 5) = 4 cells down.
			int idx = Mathf.Clamp (myOrderInMyRankList - 2, 0, rankList [(int)CurrentState].Count - count);


			if (grid != null) {
				var defPos = penalList.originLocalPosition;
				pos = new Vector3 (defPos.x, penalList.originLocalPosition.y + grid.cellHeight * idx, penalList.originLocalPosition.z);
			}
		}

		SpringPanel.Begin (penalList.gameObject, pos, 8f);
	}

	/// <summary>
	/// isRestrict decides whether OnRestrictList repositions the panel; paging passes false so the
	/// scroll position is kept.
	/// </summary>
	void BuilRankList(bool isRestrict)
	{
		SortRankList ();
		if (isRestrict) {
			penalList.BuildInventory (rankList [(int)CurrentState].Count, RefreshRankList, gameObject, OnRestrictList);
		} else {
			penalList.BuildInventory (rankList [(int)CurrentState].Count, RefreshRankList, gameObject, null);
		}
	}

	void RefreshRankList(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; i++) {
			int index = line.idx * line.go.Length + i;

			if (index < rankList [(int)CurrentState].Count) {
				line.go [i].SetActive (true);

				// The row is named after the userKey, which OnClickVisitAlly parses back.
				line.go [i].name = rankList [(int)CurrentState] [index].userKey.ToString ();
				UITournamentRankItem item = line.go [i].GetComponent<UITournamentRankItem> ();

				RefreshRankListItem (item, rankList [(int)CurrentState] [index]);
			} else {
				line.go [i].name = "item";
				line.go [i].SetActive (false);
			}
		}
	}

	void RefreshRankListItem(UITournamentRankItem item, TournamentInfo info)
	{
		item.labelNickName.text = info.nickName;
		// A rank of 0 is shown as "-".
		item.labelRank.text = (info.rank != 0) ? info.rank.ToString() : "-";
		item.labelTitle.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)info.arenaTitle).ToString());
		item.characterFrame.Setup((uint)info.characterID, GameHelper.GetCharacterLevel((uint)info.characterID, info.characterExp), (int)info.characterEnchantCount, 0, null);

		var visitAlly = GetButton ("VisitAlly", item.gameObject);

		// No visit button on the user's own row.
		visitAlly.SetActive (info.userKey != Root.Instance.UserInfo.Key);
	}

	void SortRankList()
	{
		// The ally list keeps the order set in its own callback; the other lists are sorted by
		// ascending rank.
		if (CurrentState == State.AllyRank) {
			return;
		}

		rankList [(int)CurrentState].Sort (
			delegate(TournamentInfo l, TournamentInfo r) {
				return l.rank - r.rank;
			}
		);
	}

	TournamentInfo GetTournamentInfo(uint userKey)
	{
		for (int i=0; i<rankList[(int)CurrentState].Count; i++) {
			if (rankList[(int)CurrentState][i].userKey == userKey) {
				return rankList[(int)CurrentState][i];
			}
		}

		return null;
	}

	void OnClickTop100(GameObject go)
	{
		if (CurrentState != State.Top100) {
			ChangeRankState (State.Top100);
		}
	}

	void OnClickMyRank(GameObject go)
	{
		if (CurrentState != State.MyRank) {
			ChangeRankState (State.MyRank);
		}
	}

	void OnClickAllyRank(GameObject go)
	{
		if (CurrentState != State.AllyRank) {
			ChangeRankState (State.AllyRank);
		}
	}

	/// <summary>
	/// The user key comes from the name of the button's grandparent. This relies on the button
	/// sitting two levels below the row object named in RefreshRankList.
	/// </summary>
	void OnClickVisitAlly(GameObject go)
	{
		//userkey 
		uint userKey = uint.Parse(go.transform.parent.parent.name);

		Messenger<uint>.Broadcast ("OnVisitUser", userKey);
	}

	///// NetworkCallback /////
	void OnNetworkCallback_GetTopRankings(Hashtable result)
	{
		rankList [(int)CurrentState].Clear ();

		ArrayList rankUsersList = (ArrayList)result ["rankUsers"];
		foreach(Hashtable rankUsers in rankUsersList)
		{
			if (rankUsers == null)
			{
				continue;
			}

			var info = new TournamentInfo (rankUsers);
			rankList [(int)CurrentState].Add (info);
		}

		BuilRankList(true);
	}

	void OnNetworkCallback_AddTopRankings(Hashtable result)
	{
		List<TournamentInfo> rankSubList = new List<TournamentInfo> ();

		ArrayList rankUsersList = (ArrayList)result ["rankUsers"];
		foreach(Hashtable rankUsers in rankUsersList)
		{
			if (rankUsers == null)
			{
				continue;
			}

			var info = new TournamentInfo (rankUsers);
			rankSubList.Add (info);
		}

		// Appends to the top list directly, whatever the current state, then rebuilds without
		// repositioning.
		rankList [0].AddRange (rankSubList);

		BuilRankList(false);
	}

	void OnNetworkCallback_GetMyRankings(Hashtable result)
	{
		rankList [(int)CurrentState].Clear ();

		bool isExistMyTour = false;

		// Locally held rank, used only if the server list lacks the user.
		myRank = GameDataManager.Instance.GetTouramentInfo ().rank;

		ArrayList rankUsersList = (ArrayList)result ["rankUsers"];

		foreach(Hashtable rankUsers in rankUsersList)
		{
			if (rankUsers == null)
			{
				continue;
			}

			if (int.Parse(rankUsers["userKey"].ToString()) == Root.Instance.UserInfo.Key)
			{
				isExistMyTour = true;
			}

			var info = new TournamentInfo (rankUsers);
			rankList [(int)CurrentState].Add (info);
		}

		//서버에 내 정보가 없다면 따로 세팅.
		if (!isExistMyTour) {
			//내 정보가 없다.
			TournamentInfo myTrmnInfo = new TournamentInfo(Root.Instance.UserInfo, myRank);
			rankList [(int)CurrentState].Add (myTrmnInfo);
		} 

		BuilRankList (true);
	}

	void OnNetworkCallback_GetAlliesRanks(Hashtable result)
	{
		rankList [(int)CurrentState].Clear ();

		ArrayList rankUsersList = (ArrayList)result ["alliesRanks"];
		foreach(Hashtable rankUsers in rankUsersList)
		{
			if (rankUsers == null)
			{
				continue;
			}
	

			// A missing rank becomes 0, which the sort below treats as unranked.
			int rank = (rankUsers["rank"] == null) ? 0 : int.Parse((string)rankUsers["rank"]);
		
			var info = new TournamentInfo (rank
				, Root.Instance.UserInfo.GetAlly (uint.Parse ((string)rankUsers ["userKey"])));
			
			rankList [(int)CurrentState].Add (info);
		}


		rankList [(int)CurrentState].Sort (
			delegate(TournamentInfo l, TournamentInfo r) {
				// If either rank is 0 or less, the order is reversed, so unranked entries go last.
				// Example: l=0 and r=5 return 5, placing l after r; two positive ranks sort
				// ascending.
				return (l.rank <= 0 || r.rank <= 0) ? r.rank - l.rank : l.rank - r.rank;
			});

		BuilRankList(true);
	}
}
