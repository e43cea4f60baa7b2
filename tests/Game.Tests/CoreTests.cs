using System;
using System.IO;
using System.Text;
using GamePlayer;
using UnityEngine;
using Xunit;

/// <summary>
/// The core classes on the start path: FSM state changes (through Logo), the settings load and a
/// localization lookup (through Root and UIManager), the save file key.
/// </summary>
public class CoreTests : IDisposable
{
	public CoreTests()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		Application.dataPath = CoreRulesTests.RepoFile("src");
		new GameObject("[Root]", typeof(Root), typeof(GameDataManager));
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}

	// The first scene (its Root gives way to the one above).
	static Logo LoadLogo()
	{
		SceneFile.Load(Path.Combine(AppContext.BaseDirectory, "Scenes", "01.Logo.txt"));
		return UnityEngine.Object.FindObjectOfType<Logo>();
	}

	// A tap skips the logo: CI ends by itself after ChangeState(LOAD_INTRO, false), LOAD_INTRO
	// hides the logo and ends the FSM.
	[Fact]
	public void LogoTapMovesToLoadIntro()
	{
		Logo logo = LoadLogo();
		EngineLoop.RunFrames(3);
		Assert.Equal(Logo.State.CI, logo.CurrentState);
		Assert.True(logo.ob.activeSelf);

		logo.ob.SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => !logo.ob.activeSelf, 10));
		Assert.Equal(Logo.State.LOAD_INTRO, logo.CurrentState);
		Assert.Equal("02.Intro", SceneManager.Instance.CurrentSceneName);
	}

	// Other stores show the other logo and hold it six seconds before moving on untouched.
	[Fact]
	public void LogoOtherStoreWaitsSixSeconds()
	{
		Root.Instance.buildSettings.storeType = BuildSettings.StoreType.TStore;
		Logo logo = LoadLogo();
		EngineLoop.RunUntil(() => Time.realtimeSinceStartup >= 5.5f, 1000);
		Assert.True(logo.lorvatiaCI.activeSelf);
		Assert.False(logo.googleCI.activeSelf);
		Assert.Equal(Logo.State.CI, logo.CurrentState);

		Assert.True(EngineLoop.RunUntil(() => logo.CurrentState == Logo.State.LOAD_INTRO, 60));
	}

	// The shipped settings point the network at their server address; a language saved in the
	// options replaces the settings' own and loads its text.
	[Fact]
	public void SettingsLoadAppliesServerAndSavedLanguage()
	{
		Assert.Equal(BuildSettings.LanguageType.ko, Root.Instance.buildSettings.languageType);
		Assert.Equal("ko", Root.Instance.GetLanguage());
		Assert.Equal(Root.Instance.buildSettings.serverUrl, NetworkManager.Instance.ServerProperty.ApiServerUrl);
		Assert.Equal("알림", Localization.Localize("ALERT"));

		SettingPrefs.Instance.LANGUAGE = BuildSettings.LanguageType.en;
		Root.Instance.LoadBuildSettings();
		Assert.Equal("en", Root.Instance.GetLanguage());
		Assert.Equal("Eng", Localization.instance.currentLanguage);
		Assert.Equal("Alert", Localization.Localize("ALERT"));
	}

	// A label with a key gets the text of the current language; one with an unknown key shows
	// the key.
	[Fact]
	public void LabelsTakeLocalizedText()
	{
		GameObject go = new GameObject("Screen");
		go.SetActive(false);
		UIManager ui = go.AddComponent<UIManager>();
		UILabel known = new GameObject("labelTitle").AddComponent<UILabel>();
		known.transform.parent = go.transform;
		known.localKey = " UI_LABEL_UPDATE_TOUCH ";
		UILabel unknown = new GameObject("labelOther").AddComponent<UILabel>();
		unknown.transform.parent = go.transform;
		unknown.localKey = "NO_SUCH_KEY";

		ui.RefreshLabels();
		Assert.Equal("화면을 터치하세요", known.text);
		Assert.Equal("NO_SUCH_KEY", unknown.text);
	}

	// The save file is written with the key (no plain bytes on disk) and reads back with it.
	[Fact]
	public void SaveFileUsesItsKey()
	{
		string path = Path.Combine(Path.GetTempPath(), "CoreTests_Save_" + Guid.NewGuid().ToString("N") + ".bytes");
		try
		{
			SaveInfo info = new SaveInfo();
			info.ListAllyLike.Add(0x01020304);
			DataStorage.SaveBinData<SaveInfo>(path, info, "gaegudun");

			byte[] raw = File.ReadAllBytes(path);
			Assert.Equal(SaveInfo.CurrentVersion ^ BitConverter.ToInt32(Encoding.ASCII.GetBytes("gaeg"), 0), BitConverter.ToInt32(raw, 0));

			SaveInfo loaded = DataStorage.LoadBinData<SaveInfo>(path, "gaegudun");
			Assert.Equal(new uint[] { 0x01020304 }, loaded.ListAllyLike.ToArray());
		}
		finally
		{
			File.Delete(path);
		}
		Assert.Null(DataStorage.LoadBinData<SaveInfo>(path, "gaegudun"));
	}

	static void SetServerTime(DateTime now)
	{
		NetworkManager.Instance.ServerProperty.ServerTime = now.AddSeconds(-Time.realtimeSinceStartup);
	}

	// Purchase limits: Once never comes back, Monthly in another month, Period after its days.
	[Fact]
	public void PackageLimitsFollowRebuyType()
	{
		SetServerTime(new DateTime(2026, 3, 10, 12, 0, 0));
		Root root = Root.Instance;
		root.AddPackageItem(1, 100, 0, new DateTime(2026, 1, 1), EPackageShopRebuyType.Once, 0);
		root.AddPackageItem(2, 200, 0, new DateTime(2026, 2, 28), EPackageShopRebuyType.Monthly, 0);
		root.AddPackageItem(3, 201, 0, new DateTime(2026, 3, 1), EPackageShopRebuyType.Monthly, 0);
		root.AddPackageItem(4, 300, 0, new DateTime(2026, 3, 3, 12, 0, 0), EPackageShopRebuyType.Period, 7);
		root.AddPackageItem(5, 301, 0, new DateTime(2026, 3, 5), EPackageShopRebuyType.Period, 7);

		Assert.False(root.IsShowPackageItem(100));
		Assert.True(root.IsShowPackageItem(200));
		Assert.False(root.IsShowPackageItem(201));
		Assert.True(root.IsShowPackageItem(300));
		Assert.False(root.IsShowPackageItem(301));
		Assert.True(root.IsShowPackageItem(999));

		root.ClearPackageItem();
		Assert.True(root.IsShowPackageItem(100));
	}
}
