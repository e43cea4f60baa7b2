using GamePlayer;
using UnityEngine;
using Xunit;
public class ScratchTests
{
	[Fact]
	public void Scratch()
	{
		AdventureJobsTests a = new AdventureJobsTests();
		a.ToLobby(u => u.LastDungeonID = 800014);
		AdventureJobsTests.Tap(UnityEngine.Object.FindObjectOfType<UIBottomMenu>(), "btnInventory");
		NetworkManager.Instance.ReturnToIntro();
		EngineLoop.RunFrames(100);
		a.Dispose();
	}
}
