using System;

namespace RaltaRio
{
	/// <summary>
	/// Storage of a value kept scattered in memory: a table of regions by slots, each slot holding
	/// the value split into five masked chunks. A variable lives in one region picked at random
	/// when it is made; every Set writes the next slot of that region (wrapping) and deactivates the
	/// previous one, so the value never stays at one address.
	/// </summary>
	public class CSecureVarBase
	{
		protected const int REGION_NUM = 4;
		protected const int STRG_NUM = 4;
		protected const int CHUNK_NUM = 5;

		protected DATA_BITSTRG[,] m_pstStrg = new DATA_BITSTRG[REGION_NUM, STRG_NUM];

		private static Random rnd = new Random();

		private int m_iRegionIndex;
		private int m_iActiveStrgIndex = -1;

		public CSecureVarBase()
		{
			for (int i = 0; i < REGION_NUM; ++i)
			{
				for (int j = 0; j < STRG_NUM; ++j)
				{
					m_pstStrg[i, j].w64ActiveChunk = new ulong[CHUNK_NUM];
				}
			}

			lock (rnd)
			{
				m_iRegionIndex = rnd.Next(0, REGION_NUM);
			}
		}

		/// <summary>
		/// Where the value is now. Before the first Set it is the first slot, which holds zero.
		/// </summary>
		protected void GetCurrentStrgIndex(out int iRegionIndex, out int iActiveStrgIndex)
		{
			iRegionIndex = m_iRegionIndex;
			iActiveStrgIndex = m_iActiveStrgIndex < 0 ? 0 : m_iActiveStrgIndex;
		}

		/// <summary>
		/// Where the next Set writes (the slot after the current one) and the slot it leaves, -1
		/// before the first Set. The next slot becomes the current one.
		/// </summary>
		protected void GetStrgIndexToSave(out int iNextRegionIndex, out int iNextActiveStrgIndex, out int iNextValidStrgIndex)
		{
			iNextRegionIndex = m_iRegionIndex;
			iNextValidStrgIndex = m_iActiveStrgIndex;
			iNextActiveStrgIndex = (m_iActiveStrgIndex + 1) % STRG_NUM;
			m_iActiveStrgIndex = iNextActiveStrgIndex;
		}
	}
}
