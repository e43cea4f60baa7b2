using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby's own parts run as a player runs them, through the game's code against the game
/// server stand-in: the lobby and its menus, options, story, mini-games and the battle simulator;
/// then the rules those rest on.
/// </summary>
public class MiscJobsTests : IDisposable
{
	public MiscJobsTests()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		Application.dataPath = CoreRulesTests.RepoFile("src");
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}

	static void WriteString(BinaryWriter w, string s)
	{
		if (s == null)
		{
			w.Write(0u);
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(s);
		w.Write((uint)(bytes.Length + 1));
		w.Write(bytes);
		w.Write((byte)0);
	}

	// Localization rows (DataLocalization.Read's layout) holding only a Korean and a Japanese text.
	static void LoadScripts(params string[] idKorJpn)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		w.Write((uint)(idKorJpn.Length / 3));
		for (int i = 0; i < idKorJpn.Length; i += 3)
		{
			w.Write((uint)(i + 1));
			w.Write(1u);
			WriteString(w, idKorJpn[i]);
			WriteString(w, idKorJpn[i + 1]);
			for (int column = 0; column < 9; column++)
			{
				WriteString(w, null);
			}
			WriteString(w, idKorJpn[i + 2]);
			WriteString(w, null);
		}
		stream.Position = 0;
		DataLocalization.Unload();
		Assert.True(DataLocalization.Read(new BinaryReader(stream)));
	}

	static GameObject Child(string name, GameObject parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		go.transform.parent = parent.transform;
		return go;
	}

	static XSUIState States(GameObject go, params string[] names)
	{
		XSUIState state = go.AddComponent<XSUIState>();
		foreach (string name in names)
		{
			Child(name, go, false);
		}
		return state;
	}

	// The speaker's portrait prefab (Prefab/UI/Portrait_NAME): its active and emotion states.
	static void PortraitPrefab(string speaker)
	{
		GameObject prefab = (GameObject)Resources.Load("Prefab/UI/Portrait_" + speaker);
		if (prefab.GetComponent<UICharacterPortrait>() != null)
		{
			return;
		}
		UICharacterPortrait portrait = prefab.AddComponent<UICharacterPortrait>();
		portrait.activeState = States(Child("Active", prefab), "Active", "Deactive");
		portrait.emotionState = States(Child("Emotion", prefab), Enum.GetNames(typeof(EPortraitEmotion)));
	}

	#region Story rules

	// A script in a language other than Korean or English takes only its text from that language:
	// speaker, side, emotion mark and voice tag come from the Korean lines, line by line.
	[Fact]
	public void ScriptInAnotherLanguageKeepsKoreanSpeakersMarksAndVoice()
	{
		new GameObject("[Root]").AddComponent<Root>();
		Root.Instance.buildSettings.languageType = BuildSettings.LanguageType.ja;
		LoadScripts("TUTORIAL_BATTLESCRIPT_START00", "L_Rera:!어서 와{Rera_01};R_Baraka:좋아", "L_Rera:ようこそ;R_Baraka:よし",
			"TUTORIAL_BATTLESCRIPT_END00", "L_Rera:하나;L_Rera:둘", "L_Rera:ひとつ");
		PortraitPrefab("Rera");
		PortraitPrefab("Baraka");

		GameObject go = new GameObject("UIPortraitScript");
		UIPortraitScript script = go.AddComponent<UIPortraitScript>();
		script.portraitTransform = new[] { Child("Left", go), Child("Right", go) };
		script.rootResource = Child("Resources", go);
		script.labelName = Child("labelName", go).AddComponent<UILabel>();
		script.labelScript = Child("labelScript", go).AddComponent<UILabel>();
		List<string> ended = new List<string>();
		script.callbackScriptEnd = ended.Add;

		script.Set("TUTORIAL_BATTLESCRIPT_START00");
		Assert.Equal("ようこそ", script.labelScript.text);
		UICharacterPortrait rera = script.currentPortrait[0];
		Assert.Equal("Portrait_Rera", rera.name);
		Assert.Equal("Angry", rera.emotionState.GetActive().name);

		go.SendMessage("OnClickNextScript", go);
		Assert.Equal("よし", script.labelScript.text);
		Assert.Equal("Portrait_Baraka", script.currentPortrait[1].name);
		Assert.Equal("Deactive", rera.activeState.GetActive().name);

		go.SendMessage("OnClickNextScript", go);
		Assert.False(go.activeSelf);
		Assert.Equal(new[] { "TUTORIAL_BATTLESCRIPT_START00" }, ended);

		// A translation with another number of lines than the Korean script is not shown.
		go.SetActive(true);
		script.Set("TUTORIAL_BATTLESCRIPT_END00");
		Assert.False(go.activeSelf);
		Assert.Empty(script.scriptList);
	}

	#endregion

	#region Options rules

	// Settings are cleared when a player who is not signed in starts (SettingPrefs.Reset); a
	// language chosen afterwards is saved even when it is the one chosen before the reset.
	[Fact]
	public void LanguageChosenAfterSettingsResetIsSaved()
	{
		new GameObject("[Root]").AddComponent<Root>();
		SettingPrefs.Instance.LANGUAGE = BuildSettings.LanguageType.en;
		SettingPrefs.Instance.Reset();
		Root.Instance.LoadBuildSettings();
		Assert.Equal("ko", Root.Instance.GetLanguage());

		SettingPrefs.Instance.LANGUAGE = BuildSettings.LanguageType.en;
		Root.Instance.LoadBuildSettings();
		Assert.Equal("en", Root.Instance.GetLanguage());
		Assert.Equal("Eng", Localization.instance.currentLanguage);
	}

	#endregion

	#region Mini-game rules

	// The wheel of destiny shows the chat server's count: the first count after the screen opens
	// sets the wheel at once, later ones turn it on from where it stands, always the same way
	// round, past the top as the count restarts.
	[Fact]
	public void WheelSnapsToTheFirstCountThenTurnsOnOneWay()
	{
		new GameObject("[Root]").AddComponent<Root>();
		GameObject go = new GameObject("WheelOfDestiny");
		go.SetActive(false);
		UIWheelOfDestiny wheel = go.AddComponent<UIWheelOfDestiny>();
		wheel.tw = Child("Wheel", go).AddComponent<TweenRotation>();
		wheel.tw.duration = 0.5f;
		go.SetActive(true);
		Transform t = wheel.tw.transform;

		NetworkManager.ChatInterface.OnKeepAlive(120, 30, string.Empty, string.Empty, false);
		Assert.True(t.gameObject.activeSelf);
		Assert.Equal(270f, t.localEulerAngles.z, 2);

		NetworkManager.ChatInterface.OnKeepAlive(120, 60, string.Empty, string.Empty, false);
		Assert.Equal(270f, wheel.tw.from.z, 2);
		Assert.Equal(180f, wheel.tw.toForRotation.z, 2);
		EngineLoop.RunFrames(30);
		Assert.Equal(180f, t.localEulerAngles.z, 2);

		NetworkManager.ChatInterface.OnKeepAlive(120, 90, string.Empty, string.Empty, false);
		EngineLoop.RunFrames(30);
		NetworkManager.ChatInterface.OnKeepAlive(120, 12, string.Empty, string.Empty, false);
		Assert.Equal(90f, wheel.tw.from.z, 2);
		Assert.Equal(-36f, wheel.tw.toForRotation.z, 2);

		// No count from the server yet (a total of 0) leaves the wheel at the top.
		NetworkManager.ChatInterface.OnKeepAlive(0, 0, string.Empty, string.Empty, false);
		Assert.Equal(0f, Root.Instance.Destiny.ratio);
	}

	#endregion
}
