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
		DatabaseHelper.OnCheckAvailableState = (uint state) => { return state == 1; };
		try
		{
			DataBalance.Unload();
			Assert.True(DataBalance.Read(table));
		}
		finally
		{
			DatabaseHelper.OnCheckAvailableState = saved;
		}

		Assert.Equal(table.BaseStream.Length, table.BaseStream.Position);
		Assert.Equal(2, DataBalance.GetDataCount());
		DataBalance exp = DataBalance.GetByEnumID("USER_EXP");
		Assert.Equal(3, exp.GetLEVELCount());
		Assert.Equal(25, exp.GetLEVEL(1));
		Assert.Equal("user exp", exp.GetDESC());
		Assert.Null(DataBalance.GetByEnumID("USER_MAX_STAMINA"));
		Assert.Null(DataBalance.GetByEnumID("NO_SUCH_ROW"));
	}
}
