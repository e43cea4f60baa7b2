using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class XsuiTests : IDisposable
{
	public XsuiTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// The Player's emoticon in random mode: SetEmotion switches its state to Show, the Show state
	// turns itself off after its time, and its disable message hides the emoticon image.
	[Fact]
	public void EmoticonShowStateHidesItselfAndTheImage()
	{
		GamePlayer.Art.Register();
		UIEmoticon emoticon = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/UI/Emoticon"))).GetComponent<UIEmoticon>();
		GameObject none = emoticon.state.transform.Find("None").gameObject;
		GameObject show = emoticon.state.transform.Find("Show").gameObject;
		emoticon.randomEmoticon = true;
		emoticon.minChangeTime = emoticon.maxChangeTime = 100f;

		emoticon.SetEmotion(EEmoticon.ANGRY);
		Assert.True(show.activeSelf);
		Assert.False(none.activeSelf);
		Assert.Same(show, emoticon.state.GetActive());
		Assert.Equal("feel_angry", emoticon.imgEmotion.spriteName);
		Assert.True(emoticon.imgEmotion.gameObject.activeSelf);

		EngineLoop.RunFrames(30);
		Assert.False(show.activeSelf);
		Assert.Null(emoticon.state.GetActive());
		Assert.False(emoticon.imgEmotion.gameObject.activeSelf);
	}

	// SetActive shows one child only and returns it; an unknown name (or "") hides them all;
	// enableActive is the child shown when the state object is enabled again.
	[Fact]
	public void StateShowsOneChildAndRestoresEnableActive()
	{
		GameObject root = new GameObject("State");
		XSUIState state = root.AddComponent<XSUIState>();
		GameObject a = Child(root, "A");
		GameObject b = Child(root, "B");

		Assert.Same(b, state.SetActive("B"));
		Assert.False(a.activeSelf);
		Assert.True(b.activeSelf);

		Assert.Null(state.SetActive(""));
		Assert.False(a.activeSelf || b.activeSelf);
		Assert.Null(state.GetActive());

		state.enableActive = a;
		root.SetActive(false);
		root.SetActive(true);
		Assert.Same(a, state.GetActive());
		Assert.False(b.activeSelf);
	}

	// The bar stops full when the target is past the maximum and reports its arrival, so the
	// receiver can start the next level from the leftover.
	[Fact]
	public void AnimatedSliderStopsFullAndReports()
	{
		GameObject go = new GameObject("slider");
		go.AddComponent<UISlider>();
		XSUIAnimatedSlider slider = go.AddComponent<XSUIAnimatedSlider>();
		SliderReceiver receiver = new GameObject("receiver").AddComponent<SliderReceiver>();
		slider.eventReceiver = receiver.gameObject;
		slider.functionName = "OnArrived";

		slider.Setup(80, 100, 130);
		Assert.Equal(0.8f, slider.slider.sliderValue, 3);
		slider.Play();
		Assert.True(EngineLoop.RunUntil(() => receiver.arrivals == 1, 60));
		Assert.Equal(1f, slider.slider.sliderValue, 3);
		Assert.False(slider.enable);

		slider.Setup(0, 100, 30);
		slider.Play();
		Assert.True(EngineLoop.RunUntil(() => receiver.arrivals == 2, 60));
		Assert.Equal(0.3f, slider.slider.sliderValue, 3);
	}

	// A tiny bundle server on 127.0.0.1: path -> body (null answers 404); counts the requests.
	sealed class BundleServer : IDisposable
	{
		public readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		public readonly Dictionary<string, int> hits = new Dictionary<string, int>();
		readonly HttpListener listener = new HttpListener();
		public readonly string url;

		public BundleServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			url = "http://127.0.0.1:" + port + "/patch/assetbundle";
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); } catch (Exception) { return; }
				string path = context.Request.Url.AbsolutePath;
				byte[] body;
				lock (files)
				{
					hits[path] = (hits.ContainsKey(path) ? hits[path] : 0) + 1;
					files.TryGetValue(path, out body);
				}
				context.Response.StatusCode = body != null ? 200 : 404;
				if (body != null)
					context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		public void Put(string name, string body)
		{
			lock (files) files["/patch/assetbundle/" + name] = body == null ? null : Encoding.UTF8.GetBytes(body);
		}

		public int Hits(string name)
		{
			lock (files) return hits.ContainsKey("/patch/assetbundle/" + name) ? hits["/patch/assetbundle/" + name] : 0;
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}

	static XSAssetBundle.Patch.State RunPatch(string url)
	{
		XSAssetBundleManager.Instance.StartPatch(url);
		EngineLoop.RunUntil(() => XSAssetBundleManager.Instance.isCompletePatch
			|| XSAssetBundleManager.Instance.currentPatchState == XSAssetBundle.Patch.State.FailToPatch, 600);
		return XSAssetBundleManager.Instance.currentPatchState;
	}

	// The patch downloads every listed bundle into the cache, then on a later start only the
	// bundle whose version changed; a bundle the server cannot give fails the patch and is
	// reported, while what was fetched before stays in the cache list.
	[Fact]
	public void PatchFetchesChangedBundlesOnly()
	{
		string cache = Path.Combine(Path.GetTempPath(), "XsuiTests_" + Guid.NewGuid().ToString("N"));
		string oldPath = Application.persistentDataPath;
		Application.persistentDataPath = cache;
		List<string> failed = new List<string>();
		Callback<string> onFailed = (string path) => failed.Add(path);
		Messenger<string>.AddListener("OnFailedDownload", onFailed);
		try
		{
			using (BundleServer server = new BundleServer())
			{
				server.Put("XSUI.unity3d", "ui-1");
				server.Put("XSScene_Arena.unity3d", "arena-1");
				server.Put("bundlelist.json", "{\"bundles\":[{\"name\":\"XSUI\",\"version\":1,\"type\":\"Prefab\",\"assets\":[\"Shop\"]},"
					+ "{\"name\":\"XSScene_Arena\",\"version\":1,\"type\":\"Scene\",\"assets\":[\"05.Arena\"]}]}");

				Assert.Equal(XSAssetBundle.Patch.State.Completed, RunPatch(server.url));
				Assert.Equal("ui-1", File.ReadAllText(Path.Combine(cache, "AssetBundles", "XSUI.unity3d")));
				Assert.True(XSAssetBundleData.isAssetBundleSceneByName("05.Arena"));
				Assert.Equal(1f, XSAssetBundleManager.Instance.totalProgressOfDownloadBundles);

				server.Put("XSUI.unity3d", "ui-2");
				server.Put("bundlelist.json", "{\"bundles\":[{\"name\":\"XSUI\",\"version\":2,\"type\":\"Prefab\",\"assets\":[\"Shop\"]},"
					+ "{\"name\":\"XSScene_Arena\",\"version\":1,\"type\":\"Scene\",\"assets\":[\"05.Arena\"]},"
					+ "{\"name\":\"XSEffect\",\"version\":1,\"type\":\"Prefab\"}]}");
				Assert.Equal(XSAssetBundle.Patch.State.FailToPatch, RunPatch(server.url));
				Assert.Equal(2, server.Hits("XSUI.unity3d"));
				Assert.Equal(1, server.Hits("XSScene_Arena.unity3d"));
				Assert.Equal(new[] { server.url + "/XSEffect.unity3d" }, failed.ToArray());
				Assert.Equal("ui-2", File.ReadAllText(Path.Combine(cache, "AssetBundles", "XSUI.unity3d")));

				server.Put("XSEffect.unity3d", "fx-1");
				Assert.Equal(XSAssetBundle.Patch.State.Completed, RunPatch(server.url));
				Assert.Equal(2, server.Hits("XSUI.unity3d"));
				Assert.Equal(2, server.Hits("XSEffect.unity3d"));
			}
		}
		finally
		{
			Messenger<string>.RemoveListener("OnFailedDownload", onFailed);
			XSAssetBundleData.SetBundles(new XSAssetBundleData[0]);
			Application.persistentDataPath = oldPath;
			Directory.Delete(cache, true);
		}
	}


	// After a drag the panel springs to the child nearest the clip centre; when it stops, that
	// child is the centered object and the receiver hears the panel's index.
	[Fact]
	public void CenterOnChildReportsIndexAfterDrag()
	{
		GameObject panelObject = new GameObject("panelDeck");
		panelObject.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 100f, 100f);
		UIDraggablePanel drag = panelObject.AddComponent<UIDraggablePanel>();
		GameObject list = Child(panelObject, "listDeck");
		list.AddComponent<UIGrid>().cellWidth = 100f;
		for (int i = 0; i < 4; i++)
		{
			Child(list, "deck" + i).transform.localPosition = new Vector3(100f * i, 0f, 0f);
		}
		XSUICenterOnChild center = list.AddComponent<XSUICenterOnChild>();
		IndexReceiver receiver = new GameObject("receiver").AddComponent<IndexReceiver>();
		center.target = receiver.gameObject;
		center.functionName = "OnFinishedDragDeck";
		// Enabling centers on the first child already.
		Assert.True(EngineLoop.RunUntil(() => receiver.index == 0, 30));
		receiver.index = -1;

		drag.Press(true);
		drag.Drag(new Vector2(-230f, 0f));
		drag.Press(false);
		Assert.True(EngineLoop.RunUntil(() => receiver.index >= 0, 300));

		Assert.Equal(2, receiver.index);
		Assert.Equal("deck2", center.centeredObject.name);
		Assert.Equal(-200f, panelObject.transform.localPosition.x, 1);
	}
}

public class SliderReceiver : MonoBehaviour
{
	public int arrivals;

	void OnArrived(XSUIAnimatedSlider slider)
	{
		arrivals++;
	}
}

public class IndexReceiver : MonoBehaviour
{
	public int index = -1;

	void OnFinishedDragDeck(int index)
	{
		this.index = index;
	}
}
