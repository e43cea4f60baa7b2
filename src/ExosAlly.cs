using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A built-in helper offered to every player beside the own allies. The server lists the helper
/// characters by id under etc/exosAllies; since no other player stands behind them, the wait after
/// playing with one is kept on this device (GameDataManager's exos play times).
/// </summary>
public class ExosAlly : AllyInfo
{
	/// <summary>
	/// A fresh list on every read, keyed by character id, in the server's order.
	/// </summary>
	public static List<KeyValuePair<uint, AllyInfo>> ExosAllies
	{
		get
		{
			List<KeyValuePair<uint, AllyInfo>> list = new List<KeyValuePair<uint, AllyInfo>>();
			ArrayList ids = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "exosAllies");
			if (ids != null)
			{
				foreach (object id in ids)
				{
					uint characterID = uint.Parse(id.ToString());
					list.Add(new KeyValuePair<uint, AllyInfo>(characterID, new ExosAlly(characterID)));
				}
			}
			return list;
		}
	}

	public ExosAlly(uint characterID)
	{
		State = EAllyStateType.Allied;
		LoginTime = TimeHelper.GetServerCurrentTime();
		SetLeader(characterID);
	}

	public override bool isExosAlly
	{
		get { return true; }
	}

	public override DateTime LastWithPlayTime
	{
		get { return GameDataManager.Instance.GetExosAllyPlayTime(GetMainCharInfo().ID); }
	}
}
