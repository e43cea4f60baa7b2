// Stand-in for the Unity scenes of the lobby's story parts (the scene files are not available here): the tutorial UI the lobby loads on top of itself.
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// Scenes the lobby loads additively for the story: "00.TutorialUI" (SceneManager.LoadTutorialUI).
	/// Built like Scenes' own: named as the code looks them up, fields set as the scene sets them,
	/// the root switched on last.
	/// </summary>
	public static class MiscScenes
	{
		public static void Register()
		{
			EngineLoop.Scenes["00.TutorialUI"] = TutorialUI;
		}

		// The tutorial's frame (UITutorial): the skip button under "Resources", the script boxes,
		// the four blockers around a target with their sprites, the next marker and the state
		// holding one child per tutorial point ("1" is point 0). The points' steps are the
		// tutorial's content and come with its data; none ship here.
		private static void TutorialUI()
		{
			GameObject go = new GameObject("TutorialUI");
			go.SetActive(false);
			UITutorial tutorial = go.AddComponent<UITutorial>();

			Child("btnSkip", Child("Resources", go), false).AddComponent<BoxCollider>();
			tutorial.scriptPortrait = Child("ScriptPortrait", go, false).AddComponent<UIScriptPortrait>();
			tutorial.scriptPortrait.goPortrait = new GameObject[0];
			tutorial.scenarioScript = Child("ScenarioScript", go, false).AddComponent<UIPortraitScript>();
			tutorial.colliderRoot = Child("ColliderRoot", go);
			tutorial.col = new BoxCollider[4];
			for (int i = 0; i < tutorial.col.Length; i++)
			{
				GameObject blocker = Child("Col" + i, tutorial.colliderRoot, false);
				blocker.AddComponent<UISprite>();
				tutorial.col[i] = blocker.AddComponent<BoxCollider>();
			}
			tutorial.goNext = Child("Next", go, false);
			Child("ScaleFactor", tutorial.goNext);
			tutorial.statePoint = Child("StatePoint", go).AddComponent<XSUIState>();
			go.SetActive(true);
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
