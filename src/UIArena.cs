using System.Collections;
using UnityEngine;

/// <summary>
/// The arena window. Each time it opens it loads the user's own row of the rankings (place and
/// points) and hands it to its match screen and its friendship fight, whose results show the
/// change from it. It also keeps arena state shared by the arena screens: the chat server's
/// keep-alive reports while the weekly arena ranking is being recalculated; ChatNetworkInterface
/// keeps that flag here and asks for the arena reward once it drops.
/// </summary>
public class UIArena : MonoBehaviour
{
	private static bool isResetArenaRank = false;

	public UIArenaWait arenaWait;
	public UIArenaSelectAlly selectAlly;

	public static bool GetIsResetArenaRank()
	{
		return isResetArenaRank;
	}

	public static void SetIsResetArenaRank(bool value)
	{
		isResetArenaRank = value;
	}

	void OnEnable()
	{
		NetworkManager.Instance.Call(OnNetworkCallback_GetMyRankings, "ArenaService.getMyRankings");
	}

	/// <summary>
	/// The user's row among the rows around the user's place; built from the user's own info and
	/// the place when the server left it out.
	/// </summary>
	void OnNetworkCallback_GetMyRankings(Hashtable result)
	{
		ArenaUserInfo myInfo = new ArenaUserInfo(Root.Instance.UserInfo, (int)(long)result["myRank"]);
		foreach (Hashtable info in (ArrayList)result["rankUsers"])
		{
			if (info != null && uint.Parse(info["userKey"].ToString()) == Root.Instance.UserInfo.Key)
			{
				myInfo = new ArenaUserInfo(info, true);
			}
		}
		GameDataManager.Instance.GetArenaInfo().myUserInfo = myInfo;
		arenaWait.myArenaInfo = myInfo;
		selectAlly.myAreanInfo = myInfo;
	}
}
