// Stand-in for the Unity scenes of the adventure's battles (the scene files are not available here): the wave battle and dungeon map scenes the dungeon entry loads.
using System;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// "10.PlayWaveBattle" (UISelectAlly, UIDailyDungeon and the event dungeons load it): PlayWave
	/// with its wave battle system, the battle cameras and the battle's spawn pool; "10.PlayDungeon":
	/// the dungeon map. Their screens come with "11.PlayUI" (Scenes/11.PlayUI.txt), which PlayWave
	/// and Play load on top.
	/// </summary>
	public static class AdventureScenes
	{
		public static void Register()
		{
			EngineLoop.Scenes["10.PlayWaveBattle"] = PlayWaveBattle;
			EngineLoop.Scenes["10.PlayDungeon"] = PlayDungeon;
			WriteDungeonFiles(GameServer.FindDataDirectory());
		}

		private static void PlayWaveBattle()
		{
			BattleSystemWave battleSystem = BattleRig<BattleSystemWave>();
			GameObject play = Root("PlayWave");
			play.AddComponent<PlayWave>().battleSystem = battleSystem;
			play.SetActive(true);
		}

		/// <summary>
		/// "10.PlayDungeon" (UISelectAlly loads it for the dungeon map stages, DataDungeon TYPE 4
		/// and 6): Play with the map's DungeonSystem, which builds its blocks from the downloaded
		/// dungeon file, and the battle system its monster blocks fight in.
		/// </summary>
		private static void PlayDungeon()
		{
			BattleSystem battleSystem = BattleRig<BattleSystem>();
			GameObject dungeon = Root("DungeonSystem");
			DungeonSystem dungeonSystem = dungeon.AddComponent<DungeonSystem>();
			Root("[SpawnPool] Dungeon").AddComponent<PathologicalGames.SpawnPool>().gameObject.SetActive(true);
			GameObject play = Root("Play");
			Play component = play.AddComponent<Play>();
			component.dungeonSystem = dungeonSystem;
			component.battleSystem = battleSystem;
			dungeon.SetActive(true);
			play.SetActive(true);
		}

		/// <summary>
		/// The battle cameras (named as BattleCameraController looks them up, with spaces, so
		/// built here rather than in a scene file), the battle system and the battle's spawn pool.
		/// </summary>
		public static T BattleRig<T>() where T : BattleSystem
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
			T battleSystem = system.AddComponent<T>();
			battleSystem.cameraController = controller;
			battleSystem.uiCamera = Child("UICamera", system).AddComponent<Camera>();

			GameObject pool = Root("[SpawnPool] Battle");
			pool.AddComponent<PathologicalGames.SpawnPool>();

			cameraRoot.SetActive(true);
			system.SetActive(true);
			pool.SetActive(true);
			return battleSystem;
		}

		/// <summary>
		/// Each dungeon description dungeon/NAME.txt of the server's data becomes the dungeon file
		/// patch/dungeon/NAME.bytes the server serves, written by the game's DungeonData.Save. A
		/// description names the dungeon, its start block and floors, then its blocks, one a line:
		/// "block ID TYPE X Y LINKED SHAPE PROP [monster=GROUP] [clear=BLOCK] [companion=ACTOR,MIN,MAX]".
		/// </summary>
		private static void WriteDungeonFiles(string dataDirectory)
		{
			string descriptions = Path.Combine(dataDirectory, "dungeon");
			if (!Directory.Exists(descriptions))
				return;
			string patch = Path.Combine(dataDirectory, "patch", "dungeon");
			Directory.CreateDirectory(patch);
			foreach (string file in Directory.GetFiles(descriptions, "*.txt"))
			{
				DungeonData data = new DungeonData { version = DungeonData.CurrentVersion };
				foreach (string raw in File.ReadAllLines(file))
				{
					string[] t = raw.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (t.Length == 0 || t[0].StartsWith("#"))
						continue;
					switch (t[0])
					{
					case "dungeon": data.dungeonID = t[1]; break;
					case "start": data.startBlockID = int.Parse(t[1]); break;
					case "floors": data.floorName = t[1].Split(','); break;
					case "block": data.listBlockData.Add(Block(t)); break;
					}
				}
				using (BinaryWriter bw = new BinaryWriter(File.Create(Path.Combine(patch, Path.GetFileNameWithoutExtension(file) + ".bytes"))))
					data.Save(bw);
			}
		}

		private static BlockData Block(string[] t)
		{
			BlockData block = new BlockData();
			block.ID = int.Parse(t[1]);
			block.name = "Block" + t[1];
			block.blockType = (EBlockType)Enum.Parse(typeof(EBlockType), t[2]);
			block.x = int.Parse(t[3]);
			block.y = int.Parse(t[4]);
			block.pos.x = block.x;
			block.pos.z = block.y;
			block.scale.x = block.scale.y = block.scale.z = 1f;
			block.propRot.w = 1f;
			string[] linked = t[5].Split(',');
			for (int i = 0; i < linked.Length; i++)
				block.linkedBlockID[i] = int.Parse(linked[i]);
			block.blockShape = (EBlockShape)Enum.Parse(typeof(EBlockShape), t[6]);
			block.blockProp = (EBlockProp)Enum.Parse(typeof(EBlockProp), t[7]);
			List<DropMonsterGroup> monsters = new List<DropMonsterGroup>();
			for (int i = 8; i < t.Length; i++)
			{
				string[] setting = t[i].Split('=');
				if (setting[0] == "monster")
					monsters.Add(new DropMonsterGroup { id = setting[1], ratio = 100 });
				else if (setting[0] == "clear")
					block.clearTriggerBlockID = int.Parse(setting[1]);
				else if (setting[0] == "companion")
				{
					string[] companion = setting[1].Split(',');
					block.dropCharacter = new[] { new DropCharacter { id = companion[0], ratio = 100, minLevel = int.Parse(companion[1]), maxLevel = int.Parse(companion[2]) } };
				}
			}
			block.dropMonsterGroup = monsters.ToArray();
			return block;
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
