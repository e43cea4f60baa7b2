using Xunit;

/// <summary>
/// Rules of the data types written for the game that are in the build already.
/// </summary>
public class DataTypesTests
{
	// The simulator saves its groups through this layout: one member or element a line, a tab a
	// level, and nothing inside strings touched, so the file loads back as the same data.
	[Fact]
	public void PrettyPrintIndentsAndLeavesStringsAlone()
	{
		string json = "{\"group\":{\"ids\":[1,2],\"none\":[]},\"note\":\"a, {b}: [\\\"c\\\"]\"}";

		string expected = "{\n\t\"group\": {\n\t\t\"ids\": [\n\t\t\t1,\n\t\t\t2\n\t\t],\n\t\t\"none\": []\n\t},"
			+ "\n\t\"note\": \"a, {b}: [\\\"c\\\"]\"\n}";
		Assert.Equal(expected, JsonFormatter.PrettyPrint(json));
	}
}
