/*
 * Holds paging state for a guild ranking list: 20 entries per page, page indices 0 through 4, 100
 * entries in all. The index properties are read-only outside and are set through write-only
 * setters, and isForceReset reports a request for page 0.
 */
using UnityEngine;

namespace GuildDef
{
	public class Rank
	{
		#region property
		public const int countPerPage = 20;
		public const int maxPageIndex = 4; // 20 * (4 + 1page) = 100
		
		public int requestIndex { get; private set; }
		public int changeRequestIndex
		{
			set
			{
				if(requestIndex != value)
				{
					requestIndex = value;
				}
			}
		}
		
		public bool isForceReset
		{
			get
			{
				return requestIndex == 0;
			}
		}
		
		public int	myGuildIndex { get; private set; }
		public int	changeMyGuildIndex
		{
			set
			{
				if(myGuildIndex != value)
				{
					myGuildIndex = value;
				}
			}
		}
		#endregion
	}
}
