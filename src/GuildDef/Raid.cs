/*
 * Guild raid record that reuses Siege's score, attendance and deck handling, but reads its values
 * from the raidScore, raidCount and raidDeck entries.
 */
using UnityEngine;
using System.Collections;

namespace GuildDef
{
	class Raid : Siege
	{
		// Method

		public Raid()
		{
		}

		public Raid(Hashtable data)
		{
			score = data["raidScore"] == null ? 0 : uint.Parse(data["raidScore"].ToString());
			attendanceCount = data["raidCount"] == null ? 0 : int.Parse(data["raidCount"].ToString());
			changeDeckString = data["raidDeck"].ToString();
		}
	}
}
