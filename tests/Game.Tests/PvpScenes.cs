using System;
using UnityEngine;

/// <summary>
/// The scenes the pvp jobs load, built from the game's own components as the scene files would
/// hold them: the common screens kept across loads, and each play scene's play component with its
/// battle system and cameras. Every loaded actor gets fighter art: a model whose one clip answers
/// every animation and strikes a tenth of a second in.
/// </summary>
public static class PvpScenes
{
	const string CLIP = "BackStepIdleAttackIdleRunWalkAttack1DamageNormalDeadWinStandupDodgeBlockKnockback";

	public static void Register()
	{
		CommonUI();
		EngineLoop.Scenes["10.PlayArena"] = () => Play<PlayArena, BattleSystemArena>("PlayArena", (p, b) => { p.battleSystem = b; p.allyInfos = new string[0]; p.enemyInfos = new string[0]; });
		EngineLoop.Scenes["10.PlayRaid"] = () => Play<PlayRaid, BattleSystemRaid>("PlayRaid", (p, b) => p.battleSystem = b);
		EngineLoop.Scenes["10.PlayTournament"] = () => Play<PlayTournament, BattleSystemTournament>("PlayTournament", (p, b) => { p.battleSystem = b; p.allyInfos = new string[0]; p.enemyInfos = new string[0]; });
		EngineLoop.Scenes["10.PlayTreasure"] = () => Play<PlayTreasure, BattleSystemTreasure>("PlayTreasure", (p, b) => p.battleSystem = b);
		EngineLoop.Scenes["11.PlayUI"] = () => { };
		EngineLoop.Scenes["04.Lobby"] = () => new GameObject("Lobby");
	}

	static GameObject Child(string name, GameObject parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		go.transform.parent = parent.transform;
		return go;
	}

	// The common screens: server loading, scene loading and the fade, kept across scene loads.
	static void CommonUI()
	{
		GameObject go = new GameObject("CommonUI");
		go.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(go);
		go.AddComponent<FadeInOut>();
		UICommon common = go.AddComponent<UICommon>();
		GameObject anchor = Child("Anchor", go);
		Child("Collider", Child("ServerLoading", anchor, false), false);
		GameObject loading = Child("SceneLoading", anchor, false);
		common.sceneLoading = loading.AddComponent<UISceneLoading>();
		common.sceneLoading.loadingBar = Child("sliderLoading", loading).AddComponent<UISlider>();
		GameObject box = Child("MessageBox", anchor, false);
		MessageBox messageBox = box.AddComponent<MessageBox>();
		messageBox.labelTitle = Child("labelTitle", box).AddComponent<UILabel>();
		messageBox.labelMessage = Child("labelMessage", box).AddComponent<UILabel>();
		messageBox.oneButton = Button("btnOne", box);
		messageBox.twoButton1 = Button("btnTwo1", box);
		messageBox.twoButton2 = Button("btnTwo2", box);
		go.SetActive(true);
	}

	static GameObject Button(string name, GameObject parent)
	{
		GameObject go = Child(name, parent, false);
		go.AddComponent<BoxCollider>();
		Child("label", go).AddComponent<UILabel>();
		return go;
	}

	// A play scene: "[Scene] NAME" with the play component, the battle cameras, the battle system
	// (inactive until the play component sets it up) and the spawn pools.
	static void Play<TPlay, TBattle>(string name, Action<TPlay, TBattle> wire) where TPlay : MonoBehaviour where TBattle : BattleSystem
	{
		BuildArt();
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

		GameObject battleObject = Child("BattleSystem", scene, false);
		TBattle battle = battleObject.AddComponent<TBattle>();
		battle.cameraController = controller;
		battle.uiCamera = Child("UICamera", scene).AddComponent<Camera>();
		TPlay play = scene.AddComponent<TPlay>();
		wire(play, battle);
		scene.SetActive(true);
	}

	// Resources hands out one template per path; filling it makes it the prefab the game loads.
	static GameObject Asset(string path)
	{
		return (GameObject)Resources.Load(path);
	}

	static GameObject AssetChild(GameObject parent, string name)
	{
		GameObject child = Asset("PvpScenes/" + parent.name + "/" + name);
		child.transform.parent = parent.transform;
		return child;
	}

	public static void BuildArt()
	{
		GameObject wrapper = Asset(PathDefine.BATTLE + "BattleActor");
		if (wrapper.transform.childCount == 0)
		{
			AssetChild(wrapper, "Scale Factor");
			AssetChild(wrapper, "Resize");
		}

		GameObject number = Asset("Prefab/Effect/UI/Eff_DamageAmountUI");
		if (number.GetComponent<PrintNumber>() == null)
		{
			PrintNumber print = number.AddComponent<PrintNumber>();
			print.label = AssetChild(number, "Label").AddComponent<UILabel>();
			print.label.font = AssetChild(number, "Font").AddComponent<UIFont>();
			number.AddComponent<SetWorldToScreenPoint>();
		}

		GameObject emoticon = Asset("Prefab/UI/Emoticon");
		if (emoticon.GetComponent<UIEmoticon>() == null)
		{
			UIEmoticon face = emoticon.AddComponent<UIEmoticon>();
			face.imgEmotion = AssetChild(emoticon, "imgEmotion").AddComponent<UISprite>();
			face.state = AssetChild(emoticon, "State").AddComponent<XSUIState>();
			AssetChild(face.state.gameObject, "None");
			AssetChild(face.state.gameObject, "Show").AddComponent<AutoDeactiveTime>();
		}

		foreach (DataActor data in DataActor.GetDicDataActor().Values)
		{
			GameObject model = Asset("Prefab/Character/" + (ERace)data.GetRACE() + "/" + data.GetPREFAB_NAME());
			if (model.GetComponent<AnimationPlayer>() != null)
			{
				continue;
			}
			foreach (string socket in new string[] { "Low", "Mid", "High", "Attack", "WeaponL", "WeaponR" })
			{
				AssetChild(model, "Socket " + socket);
			}
			GameObject moveBox = AssetChild(model, "MoveBox");
			moveBox.AddComponent<Animation>();
			AnimationClip clip = new AnimationClip();
			clip.name = CLIP;
			clip.length = 0.5f;
			model.AddComponent<Animation>().clip = clip;
			AnimationPlayer player = model.AddComponent<AnimationPlayer>();
			player.activeSkillAnimations = new AnimationClip[0];
			player.jumpAnimations = new AnimationClip[0];
			player.enableGameObjectOnPlay = new GameObject[0];
			player.disableGameObjectOnPlay = new GameObject[0];
			player.moveBox = moveBox.AddComponent<MoveBox>();
			XSAnimationEvent hit = model.AddComponent<XSAnimationEvent>();
			hit.eventName = ECharAnimation.Attack1;
			hit.type = EventFrameType.Hit;
			hit.time = 0.1f;
			hit.value = string.Empty;
			model.AddComponent<UIFaceAnimation>();
		}
	}
}
