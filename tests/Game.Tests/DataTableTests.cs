/*
 * Checks that DataBalance and DataHeroEvent read rows from a BinaryReader built from record text,
 * with DatabaseHelper.OnCheckAvailableState swapped for a test delegate during each read and put
 * back afterwards.
 */
using System.IO;
using Xunit;

public class DataTableTests
{
	[Fact]
	public void BalanceTableKeepsRowsWhoseStateIsAvailable()
	{
		BinaryReader table = CoreRulesTests.Table("DataBalance", "[record]\nID " + (uint)DataBalance.eBalanceID.USER_EXP + "\nSTATE 1\nLEVEL 10,25,45\nDESC user exp\n"
			+ "[record]\nID " + (uint)DataBalance.eBalanceID.USER_MAX_STAMINA + "\nSTATE 2\nLEVEL 5\nDESC stamina\n");

		DatabaseHelper.CheckAvailableState saved = DatabaseHelper.OnCheckAvailableState;
		// Only STATE 1 passes, so USER_EXP is found by its enum ID and the STATE 2 stamina row is
		// not.
		DatabaseHelper.OnCheckAvailableState = (uint state) => { return state == 1; };
		try
		{
			DataBalance.Unload();
			Assert.True(DataBalance.Read(table));
		}
		finally
		{
			// Restored in finally so later tests get the saved check even if Read throws.
			DatabaseHelper.OnCheckAvailableState = saved;
		}

		// Read must consume the whole stream.
		Assert.Equal(table.BaseStream.Length, table.BaseStream.Position);
		// The count is 2 even though the STATE 2 row is not found by its enum ID below.
		Assert.Equal(2, DataBalance.GetDataCount());
		DataBalance exp = DataBalance.GetByEnumID("USER_EXP");
		Assert.Equal(3, exp.GetLEVELCount());
		// Indexes start at zero: LEVEL 10,25,45 gives 25 at index 1.
		Assert.Equal(25, exp.GetLEVEL(1));
		Assert.Equal("user exp", exp.GetDESC());
		Assert.Null(DataBalance.GetByEnumID("USER_MAX_STAMINA"));
		Assert.Null(DataBalance.GetByEnumID("NO_SUCH_ROW"));
	}

	// A hero event's reward value left empty (written with no bytes) keeps its place, so each
	// later value stays beside its reward type.
	[Fact]
	public void HeroEventEmptyRewardValueKeepsItsPlace()
	{
		DatabaseHelper.CheckAvailableState saved = DatabaseHelper.OnCheckAvailableState;
		// Every state passes here, so the STATE 3 row loads.
		DatabaseHelper.OnCheckAvailableState = (uint state) => { return true; };
		try
		{
			DataHeroEvent.Unload();
			Assert.True(DataHeroEvent.Read(CoreRulesTests.Table("DataHeroEvent", "[record]\nID 1700001\nSTATE 3\nREWARD_TYPE 1,0,10\nREWARD_VALUE 1000,(null),100017\n")));

			DataHeroEvent row = DataHeroEvent.GetByID(1700001);
			Assert.Equal(3, row.GetREWARD_VALUECount());
			// Index 2 of REWARD_TYPE 1,0,10 is 10, and the empty middle value keeps "100017" at
			// index 2.
			Assert.Equal((uint)EGoodsType.Character, row.GetREWARD_TYPE(2));
			Assert.Equal("100017", row.GetREWARD_VALUE(2));
		}
		finally
		{
			DatabaseHelper.OnCheckAvailableState = saved;
			DataHeroEvent.Unload();
		}
	}
}
