using UnityEngine;

/// <summary>
/// The Root of the test scenes for local play: battles set up from the scene's own data with no
/// server behind them.
/// </summary>
public class LocalRoot : Root
{
	/// <summary>
	/// The running Root when it is a LocalRoot, otherwise null.
	/// </summary>
	public static new LocalRoot Instance
	{
		get { return instance as LocalRoot; }
	}

	public override bool IsLocal()
	{
		return true;
	}
}
