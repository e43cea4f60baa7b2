using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fighter art for every loaded actor, as the battle scenes load it: the actor wrapper, a model
/// whose one clip answers every animation and strikes a tenth of a second in, the damage number
/// and the emoticon the hero frames put on a model.
/// </summary>
public static class PvpArt
{
	const string CLIP = "BackStepIdleAttackIdleRunWalkAttack1DamageNormalDeadWinStandupDodgeBlockKnockback";

	/// <summary>The templates filled here, dropped again by Clear.</summary>
	static readonly List<GameObject> built = new List<GameObject>();

	// Resources hands out one template per path; filling it makes it the prefab the game loads.
	static GameObject Asset(string path)
	{
		return (GameObject)Resources.Load(path);
	}

	static GameObject AssetChild(GameObject parent, string name)
	{
		GameObject child = Asset("PvpArt/" + parent.name + "/" + name);
		child.transform.parent = parent.transform;
		return child;
	}

	static GameObject Fill(GameObject template)
	{
		built.Add(template);
		return template;
	}

	/// <summary>Drops the filled templates, so the next load of their paths is blank again.</summary>
	public static void Clear()
	{
		foreach (GameObject template in built)
			UnityEngine.Object.DestroyImmediate(template, true);
		built.Clear();
	}

	public static void BuildArt()
	{
		GameObject wrapper = Asset(PathDefine.BATTLE + "BattleActor");
		if (wrapper.transform.childCount == 0)
		{
			Fill(wrapper);
			AssetChild(wrapper, "Scale Factor");
			AssetChild(wrapper, "Resize");
		}

		foreach (string kind in new string[] { "", "Critical", "Skill" })
		{
			GameObject number = Asset("Prefab/Effect/UI/Eff_DamageAmount" + kind + "UI");
			if (number.GetComponent<PrintNumber>() == null)
			{
				Fill(number);
				PrintNumber print = number.AddComponent<PrintNumber>();
				print.label = AssetChild(number, "Label").AddComponent<UILabel>();
				print.label.font = AssetChild(number, "Font").AddComponent<UIFont>();
				number.AddComponent<SetWorldToScreenPoint>();
			}
		}

		GameObject emoticon = Asset("Prefab/UI/Emoticon");
		if (emoticon.GetComponent<UIEmoticon>() == null)
		{
			Fill(emoticon);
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
			Fill(model);
			foreach (string socket in new string[] { "Low", "Mid", "High", "Attack", "WeaponL", "WeaponR" })
			{
				AssetChild(model, "Socket " + socket);
			}
			if (data.GetPREFAB_NAME().StartsWith("Raid_") || data.GetPREFAB_NAME().StartsWith("Guild_Mon"))
			{
				// A raid boss (the guild raid's too): a column of low, mid and high sockets for each party, and its skeleton.
				for (int column = 1; column <= 3; column++)
				{
					foreach (string socket in new string[] { "Low", "Mid", "High" })
					{
						AssetChild(model, "Socket " + socket + column);
					}
				}
				AssetChild(model, "Skeleton").AddComponent<SkeletonAnimation>();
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
