// Stand-in for the Unity scenes of the arena, raid, hero tournament and treasure island fights (the scene files are not available here).
using System;
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// The play scenes the pvp screens load: "10.PlayArena", "10.PlayRaid", "10.PlayTournament"
	/// and "10.PlayTreasure", each "[Scene] NAME" (the raid's name is how BattleNetworkInterface
	/// knows the raid is on) with its play component, the battle system it sets up (inactive until
	/// then, but for the raid's), the battle cameras and the spawn pools. Built like Scenes' own: named as the code
	/// looks them up, fields set as the scene sets them, the root switched on last.
	/// </summary>
	public static class PvpScenes
	{
		public static void Register()
		{
			EngineLoop.Scenes["10.PlayArena"] = () => Play<PlayArena, BattleSystemArena>("PlayArena", (p, b) => p.battleSystem = b);
			// PlayRaid builds the raid on a battle system already on, and switches it off after.
			EngineLoop.Scenes["10.PlayRaid"] = () => Play<PlayRaid, BattleSystemRaid>("PlayRaid", (p, b) => { p.battleSystem = b; b.gameObject.SetActive(true); });
			// PlayTournament alone loads no play UI: its scene holds the play UI's screens.
			EngineLoop.Scenes["10.PlayTournament"] = () => { Play<PlayTournament, BattleSystemTournament>("PlayTournament", (p, b) => p.battleSystem = b); EngineLoop.Scenes["11.PlayUI"](); };
			EngineLoop.Scenes["10.PlayTreasure"] = () => Play<PlayTreasure, BattleSystemTreasure>("PlayTreasure", (p, b) => p.battleSystem = b);
		}

		internal static void Play<TPlay, TBattle>(string name, Action<TPlay, TBattle> wire) where TPlay : MonoBehaviour where TBattle : BattleSystem
		{
			GameObject scene = new GameObject("[Scene] " + name);
			scene.SetActive(false);
			new GameObject("GUI").AddComponent<PathologicalGames.SpawnPool>();
			new GameObject("Battle").AddComponent<PathologicalGames.SpawnPool>();

			GameObject cameraRoot = Child("BattleCamera", scene, false);
			GameObject ground = Child("Camera Ground", cameraRoot);
			ground.AddComponent<Camera>();
			cameraRoot.AddComponent<FollowTargetX>();
			BattleCamera battleCamera = cameraRoot.AddComponent<BattleCamera>();
			battleCamera.groundCamera = ground.AddComponent<OrthographicCamera>();
			battleCamera.backCamera = Child("Camera Back", cameraRoot).AddComponent<PerspectiveCamera>();
			battleCamera.frontCamera = Child("Camera Front", cameraRoot).AddComponent<PerspectiveCamera>();
			GameObject skill = Child("Camera Skill", cameraRoot);
			skill.AddComponent<Camera>();
			battleCamera.skillOnCamera = skill.AddComponent<OrthographicCamera>();
			BattleCameraController controller = cameraRoot.AddComponent<BattleCameraController>();
			cameraRoot.SetActive(true);

			TBattle battle = Child("BattleSystem", scene, false).AddComponent<TBattle>();
			battle.cameraController = controller;
			battle.uiCamera = Child("UICamera", scene).AddComponent<Camera>();
			wire(scene.AddComponent<TPlay>(), battle);
			scene.SetActive(true);
		}

		private static GameObject Child(string name, GameObject parent, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.SetActive(active);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
