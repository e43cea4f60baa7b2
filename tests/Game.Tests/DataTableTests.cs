using System.IO;
using System.Text;
using Xunit;

public class DataTableTests
{
	static void WriteString(BinaryWriter w, string s)
	{
		// The tables store a string as its byte length plus one terminator byte, then the bytes and the terminator.
		byte[] bytes = Encoding.UTF8.GetBytes(s);
		w.Write((uint)(bytes.Length + 1));
		w.Write(bytes);
		w.Write((byte)0);
	}

	static void WriteBalanceRow(BinaryWriter w, uint id, uint state, int[] levels, string desc)
	{
		w.Write(id);
		w.Write(levels.Length);
		w.Write(state);
		w.Write(0u);
		w.Write((uint)levels.Length);
		foreach (int level in levels)
		{
			w.Write(level);
		}
		WriteString(w, desc);
	}

	[Fact]
	public void BalanceTableKeepsRowsWhoseStateIsAvailable()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		w.Write(2u);
		WriteBalanceRow(w, (uint)DataBalance.eBalanceID.USER_EXP, 1, new int[] { 10, 25, 45 }, "user exp");
		WriteBalanceRow(w, (uint)DataBalance.eBalanceID.USER_MAX_STAMINA, 2, new int[] { 5 }, "stamina");
		stream.Position = 0;

		DatabaseHelper.CheckAvailableState saved = DatabaseHelper.OnCheckAvailableState;
		DatabaseHelper.OnCheckAvailableState = (uint state) => { return state == 1; };
		try
		{
			DataBalance.Unload();
			Assert.True(DataBalance.Read(new BinaryReader(stream)));
		}
		finally
		{
			DatabaseHelper.OnCheckAvailableState = saved;
		}

		Assert.Equal(stream.Length, stream.Position);
		Assert.Equal(2, DataBalance.GetDataCount());
		DataBalance exp = DataBalance.GetByEnumID("USER_EXP");
		Assert.Equal(3, exp.GetLEVELCount());
		Assert.Equal(25, exp.GetLEVEL(1));
		Assert.Equal("user exp", exp.GetDESC());
		Assert.Null(DataBalance.GetByEnumID("USER_MAX_STAMINA"));
		Assert.Null(DataBalance.GetByEnumID("NO_SUCH_ROW"));
	}
}
