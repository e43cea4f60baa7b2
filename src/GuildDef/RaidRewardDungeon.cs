/*
 * Dungeon listing for the guild raid reward. It is filled from the current guild's reward battle
 * area, and it stays mostly default when no guild exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GuildDef
{
	class RaidRewardDungeon : GameDungeonInfo
	{
		// Method

		public RaidRewardDungeon()
		{
			eventKey = 0;
			subType = 1;

			if (Guild.isExist)
			{
				battleAreaID = (uint)Guild.instance.raidRewardID;
				battleAreaData = DataBattleArea.GetByID(battleAreaID);

				List<DataDungeon> _dungeons = new List<DataDungeon>();
				GameHelper.GetDungeonByBattleAreaID(battleAreaID, ref _dungeons);

				dungeons = _dungeons;
				// The dungeons are ordered by ascending ID, for example 1003, 1001 becomes 1001,
				// 1003.
				dungeons.Sort((DataDungeon x, DataDungeon y) => { return (int)(x.GetID() - y.GetID()); });

				startDateTime = Guild.instance.raidRewardDateTime;
				endDateTime = Guild.instance.raidRewardEndDateTime;
			}
		}

		// Property

		public override string title
		{
			// The battle area name is placed into the localized title format.
			get { return string.Format(Localization.instance.Get("UI_LABEL_GUILD_RAID_REWARD_DUNGEON_ITEM_TITLE"), battleAreaData.GetNAME()); }
		}
	}
}
