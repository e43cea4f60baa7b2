/*
 * Pairs an array of 64-bit unsigned values with an active flag.
 */
namespace RaltaRio
{
	public struct DATA_BITSTRG
	{
		public ulong[] w64ActiveChunk;

		public bool bActive;
	}
}
