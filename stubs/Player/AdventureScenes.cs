// Stand-in for the Unity scenes of the adventure's battles (the scene files are not available here): the wave battle scene the dungeon entry loads.
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// "10.PlayWaveBattle" (UISelectAlly, UIDailyDungeon and the event dungeons load it): PlayWave
	/// with its wave battle system, the battle cameras (named as BattleCameraController looks
	/// them up, with spaces, so built here rather than in a scene file) and the battle's spawn
	/// pool. Its screens come with "11.PlayUI" (Scenes/11.PlayUI.txt), which PlayWave loads on top.
	/// </summary>
	public static class AdventureScenes
	{
		public static void Register()
		{
			EngineLoop.Scenes["10.PlayWaveBattle"] = PlayWaveBattle;
		}

		private static void PlayWaveBattle()
		{
			GameObject cameraRoot = Root("BattleCamera");
			cameraRoot.AddComponent<FollowTargetX>();
			BattleCamera battleCamera = cameraRoot.AddComponent<BattleCamera>();
			GameObject ground = Child("Camera Ground", cameraRoot);
			ground.AddComponent<Camera>();
			battleCamera.groundCamera = ground.AddComponent<OrthographicCamera>();
			battleCamera.backCamera = Child("Camera Back", cameraRoot).AddComponent<PerspectiveCamera>();
			battleCamera.frontCamera = Child("Camera Front", cameraRoot).AddComponent<PerspectiveCamera>();
			GameObject skill = Child("Camera Skill", cameraRoot);
			skill.AddComponent<Camera>();
			battleCamera.skillOnCamera = skill.AddComponent<OrthographicCamera>();
			BattleCameraController controller = cameraRoot.AddComponent<BattleCameraController>();

			GameObject system = Root("BattleSystem");
			BattleSystemWave battleSystem = system.AddComponent<BattleSystemWave>();
			battleSystem.cameraController = controller;
			battleSystem.uiCamera = Child("UICamera", system).AddComponent<Camera>();

			GameObject play = Root("PlayWave");
			play.AddComponent<PlayWave>().battleSystem = battleSystem;

			GameObject pool = Root("[SpawnPool] Battle");
			pool.AddComponent<PathologicalGames.SpawnPool>();

			cameraRoot.SetActive(true);
			system.SetActive(true);
			pool.SetActive(true);
			play.SetActive(true);
		}

		private static GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		private static GameObject Child(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
