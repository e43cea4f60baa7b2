// Stand-in for the Unity scenes of the game (the scene files are not available here): each scene name the game loads, built from the game's own components.
using System;
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// The objects each scene holds, named as the code looks them up, with the fields the scene
	/// would have set. Each scene root is built inactive and switched on at the end, so Awake and
	/// OnEnable see it whole, as after a scene load.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			EngineLoop.Scenes["01.Logo"] = Logo;
			EngineLoop.Scenes["02.Intro"] = Intro;
			EngineLoop.Scenes["77.CommonUI"] = CommonUI;
			EngineLoop.Scenes["04.Lobby"] = Lobby;
			MiscScenes.Register();
		}

		/// <summary>
		/// The player's tap: a screen waiting for a touch (the intro's TouchScreen window) gets
		/// one click.
		/// </summary>
		public static void TapWaitingScreen()
		{
			GameObject touch = GameObject.Find("TouchScreen");
			Intro intro = UnityEngine.Object.FindObjectOfType(typeof(Intro)) as Intro;
			if (touch != null && intro != null && intro.isReady)
			{
				Debug.Log("Player: tap on TouchScreen");
				touch.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}

		// The first scene: the persistent root with the managers that live on it, and the logos.
		private static void Logo()
		{
			GameObject root = Root("Root");
			Add<Root>(root);
			Add<GameDataManager>(Child("[Manager] GameData", root));
			Add<FenvirioSDKManager>(Child("[Manager] Fenvirio", root));
			Add<ExosAndroidManager>(Child("[Manager] ExosAndroid", root));
			root.SetActive(true);

			GameObject go = Root("Logo");
			Logo logo = Add<Logo>(go);
			logo.ob = Child("CI", go);
			logo.googleCI = Child("GoogleCI", logo.ob);
			logo.lorvatiaCI = Child("LorvatiaCI", logo.ob, false);
			logo.changeSceneTime = 2f;
			go.SetActive(true);
		}

		private static void Intro()
		{
			GameObject go = Root("Intro");
			Intro intro = Add<Intro>(go);

			GameObject ui = Child("IntroUI", go);
			intro.introUIManager = Add<UIManager>(ui);
			Add<UISlider>(Child("sliderDownloading", ui, false));
			// The first state shows from the INTRO state on; the second is always up.
			intro.downloadState = DownloadState("DownloadState", ui, false);
			intro.downloadState2 = DownloadState("DownloadState2", ui, true);

			GameObject auth = Child("Auth", go, false);
			intro.uiAuth = Add<UIAuth>(auth);
			intro.uiAuth.authButton = new[] { Child("btnLoginGoogle", auth), Child("btnLoginFacebook", auth), Child("btnLoginFenvirio", auth), Child("btnGuest", auth) };

			intro.loadingToon = Child("LoadingToon", go, false);

			// The title fades in; when it ends the intro takes taps.
			TweenAlpha title = Add<TweenAlpha>(Child("Title", go));
			title.from = 0f;
			title.to = 1f;
			title.duration = 1f;
			title.eventReceiver = go;
			title.callWhenFinished = "OnReadyIntro";

			GameObject touch = Child("TouchScreen", go, false);
			Add<UIWindow>(touch);
			Add<BoxCollider>(touch);
			UIButtonMessage message = Add<UIButtonMessage>(touch);
			message.target = go;
			message.functionName = "OnClickTouchScreen";
			go.SetActive(true);
		}

		private static UIDownloadState DownloadState(string name, GameObject parent, bool active)
		{
			GameObject go = Child(name, parent, false);
			UIDownloadState state = Add<UIDownloadState>(go);
			state.slider = Add<UISlider>(Child("slider", go));
			state.text = Add<UILabel>(Child("labelText", go));
			state.labelVersion = Add<UILabel>(Child("labelVersion", go));
			go.SetActive(active);
			return state;
		}

		// Loaded on top of the current scene: the common screens (loading, message box, fade).
		private static void CommonUI()
		{
			GameObject go = Root("CommonUI");
			Add<FadeInOut>(go);
			UICommon common = Add<UICommon>(go);
			GameObject anchor = Child("Anchor", go);

			GameObject loading = Child("ServerLoading", anchor, false);
			Child("Collider", loading, false);

			GameObject sceneLoading = Child("SceneLoading", anchor, false);
			common.sceneLoading = Add<UISceneLoading>(sceneLoading);
			common.sceneLoading.loadingBar = Add<UISlider>(Child("sliderLoading", sceneLoading));

			GameObject box = Child("MessageBox", anchor, false);
			MessageBox messageBox = Add<MessageBox>(box);
			messageBox.labelTitle = Add<UILabel>(Child("labelTitle", box));
			messageBox.labelMessage = Add<UILabel>(Child("labelMessage", box));
			messageBox.oneButton = Button("btnOne", box);
			messageBox.twoButton1 = Button("btnTwo1", box);
			messageBox.twoButton2 = Button("btnTwo2", box);
			go.SetActive(true);
		}

		private static GameObject Button(string name, GameObject parent)
		{
			GameObject go = Child(name, parent, false);
			Add<BoxCollider>(go);
			Add<UILabel>(Child("label", go));
			return go;
		}

		private static void Lobby()
		{
			GameObject go = Root("Lobby");
			Add<Lobby>(go);

			GameObject state = Child("LobbyState", go);
			Add<UIManager>(state);
			XSUIState states = Add<XSUIState>(state);
			GameObject main = Child("LobbyMain", state, false);
			Add<UIWindow>(main);
			go.SetActive(true);
		}

		private static GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		private static GameObject Child(string name, GameObject parent, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.SetActive(active);
			go.transform.parent = parent.transform;
			return go;
		}

		private static T Add<T>(GameObject go) where T : Component
		{
			return go.AddComponent<T>();
		}
	}
}
