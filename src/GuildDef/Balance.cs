/*
 * Converts between guild level and experience, using a table read from the server property
 * "balance"/"guildExp". Table index is the level and the value is the experience needed to reach
 * it. Initialize must run first; until then the table is empty and every lookup returns 0.
 */
using System.Collections;

namespace GuildDef
{
	class Balance
	{
		#region property
		private static uint[] data = new uint[0];
		#endregion

		#region static function
		public static void Initialize()
		{
			ArrayList list = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]{"balance","guildExp"});
			if(list != null)
			{
				data = new uint[list.Count];
				for(int i = 0, max = list.Count; i < max; ++i)
				{
					uint v = 0;
					// An entry that fails to parse stays 0 rather than shifting later levels.
					if(uint.TryParse(list[i].ToString(), out v))
					{
						data[i] = v;
					}
				}
			}
			else
			{
				data = new uint[0];
			}
		}

		public static uint GetExpByLevel(int level)
		{
			if(level <= 0 || level >= data.Length)
				return 0;

			return data[level];
		}
		
		public static int GetLevelByExp(uint exp)
		{
			// Scans from the top and returns the highest level whose threshold is at or below exp;
			// e.g. with {0,100,300}, exp 150 gives 1.
			for(int i = data.Length-1; i > -1; --i)
			{
				if(exp >= data[i])
					return i;
			}

			return 0;
		}
		
		public static float GetExpRatio(uint exp)
		{
			if(data.Length == 0)
			{
				return 0.0f;
			}

			if(exp >= data[data.Length-1])
			{
				return 1.0f;
			}

			int lv = GetLevelByExp(exp);
			
			uint min = GetExpByLevel(lv);
			uint max = GetExpByLevel(lv+1);

			uint result = exp - min;
			// With {0,100,300} and exp 150: lv 1, min 100, max 300, so 50 / 200 = 0.25.
			return (max - min <= 0) ? 0.0f : (float)result / (float)(max - min);
		}
		#endregion
	}
}
