using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets and scenes by bundle name and runs the bundle patch. The bundle files of this
/// build cannot be read, so each asset is loaded from Resources at the path its bundle name comes
/// from (see ResourceHelper.ParsingPath), and scenes through Application.LoadLevel(Additive)Async.
/// Async requests are served one per frame, lowest priority value first.
/// </summary>
public class XSAssetBundleManager : MonoBehaviour
{
	static XSAssetBundleManager instance;

	public static XSAssetBundleManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(XSAssetBundleManager)) as XSAssetBundleManager;
				if (instance == null)
				{
					GameObject go = new GameObject("[Manager] AssetBundle");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<XSAssetBundleManager>();
				}
			}
			return instance;
		}
	}

	private XSAssetBundle.Patch patch;
	private int priority = 0;
	private List<XSAssetBundle.AssetRequest> requests = new List<XSAssetBundle.AssetRequest>();
	private Dictionary<string, AsyncOperation> levelLoads = new Dictionary<string, AsyncOperation>();
	/// <summary>
	/// Bundles used while each scene was the current one, for UnLoadAssetBundleByScene.
	/// </summary>
	private Dictionary<string, HashSet<string>> sceneBundles = new Dictionary<string, HashSet<string>>();
	private string currentScene = string.Empty;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	#region Patch
	public string cachePath
	{
		get { return Application.persistentDataPath + "/AssetBundles"; }
	}

	/// <summary>
	/// Starts a new patch against url; a running one is dropped.
	/// </summary>
	public void StartPatch(string url)
	{
		if (patch != null)
			patch.Pause();
		patch = new XSAssetBundle.Patch(url, cachePath);
		StartCoroutine(patch.Run());
	}

	public bool isCompletePatch
	{
		get { return patch != null && patch.isComplete; }
	}

	public XSAssetBundle.Patch.State currentPatchState
	{
		get { return patch != null ? patch.currentState : XSAssetBundle.Patch.State.None; }
	}

	public string progressCountOfDownloadBundles
	{
		get { return patch != null ? patch.progressCount : string.Empty; }
	}

	public float totalProgressOfDownloadBundles
	{
		get { return patch != null ? patch.totalProgress : 0f; }
	}

	public float progressOfDownloadBundles
	{
		get { return patch != null ? patch.progress : 0f; }
	}

	/// <summary>
	/// Leaving the app pauses the patch; the intro then starts over and patches again.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause && patch != null)
			patch.Pause();
	}
	#endregion

	#region Sound bundles
	/// <summary>
	/// Old patches ship one sound bundle per language ("XSSound_Kor"); newer ones split it by
	/// category ("XSSound_Kor_UI").
	/// </summary>
	public bool isLegacySoundFileVersion
	{
		get
		{
			foreach (XSAssetBundleData data in XSAssetBundleData.All)
			{
				if (data.name.StartsWith("XSSound_") && data.name.Split('_').Length == 2)
					return true;
			}
			return false;
		}
	}

	public bool isExistSoundBundle(string language)
	{
		string prefix = "XSSound_" + language;
		foreach (XSAssetBundleData data in XSAssetBundleData.All)
		{
			if (data.name == prefix || data.name.StartsWith(prefix + "_"))
				return true;
		}
		return false;
	}
	#endregion

	#region Assets
	public int bundlePriority
	{
		get { return priority; }
	}

	/// <summary>
	/// Priority given to requests made from now on; lower values are served first.
	/// </summary>
	public void SetBundlePriority(int value)
	{
		priority = value;
	}

	public XSAssetBundle.AssetRequest GetAssetAsync(string bundleName, string assetName, System.Type type, XSAssetBundle.Type bundleType)
	{
		XSAssetBundle.AssetRequest request = new XSAssetBundle.AssetRequest(bundleName, assetName, type, bundleType, priority);
		XSAssetBundleData data = XSAssetBundleData.GetByName(bundleName);
		if (data != null)
			request.injectBundles.AddRange(data.dependencies);

		// Stable: equal priorities keep the order they were asked in.
		int index = requests.Count;
		while (index > 0 && requests[index - 1].priority > request.priority)
			index--;
		requests.Insert(index, request);
		return request;
	}

	void Update()
	{
		if (requests.Count <= 0)
			return;

		XSAssetBundle.AssetRequest request = requests[0];
		requests.RemoveAt(0);
		request.Complete(GetAsset(request.bundleName, request.assetName, request.type, request.bundleType));
	}

	public Object GetAsset(string bundleName, string assetName, System.Type type, XSAssetBundle.Type bundleType)
	{
		UseBundle(bundleName);
		Object asset = Resources.Load(ResourcePath(bundleName, assetName, bundleType), type);
		if (asset == null)
			Debug.LogError("[XSAssetBundleManager] not exist asset : " + bundleName + "/" + assetName);
		return asset;
	}

	/// <summary>
	/// Loads a prefab from the bundle named bundleNamePrefix, or split bundles named
	/// bundleNamePrefix_n, and instantiates it when asked.
	/// </summary>
	public GameObject Load(string bundleNamePrefix, string assetName, bool instantiate, Vector3 position, Quaternion rotation)
	{
		string bundleName = bundleNamePrefix;
		foreach (XSAssetBundleData data in XSAssetBundleData.All)
		{
			if ((data.name == bundleNamePrefix || data.name.StartsWith(bundleNamePrefix + "_")) && data.assets.Contains(assetName))
			{
				bundleName = data.name;
				break;
			}
		}

		GameObject prefab = GetAsset(bundleName, assetName, typeof(GameObject), XSAssetBundle.Type.Prefab) as GameObject;
		if (prefab == null || !instantiate)
			return prefab;
		return Instantiate(prefab, position, rotation) as GameObject;
	}

	/// <summary>
	/// Names of the bundles of the given kind that hold any of the assets.
	/// </summary>
	public List<string> GetBundlesIncludingAssets(XSAssetBundle.Type type, IEnumerable<string> assetNames)
	{
		List<string> result = new List<string>();
		foreach (XSAssetBundleData data in XSAssetBundleData.All)
		{
			if (data.type != type)
				continue;
			foreach (string assetName in assetNames)
			{
				if (data.assets.Contains(assetName))
				{
					result.Add(data.name);
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Undoes ResourceHelper.ParsingPath: "XSUI" is Prefab/UI, a race name is under
	/// Prefab/Character, and "XSSound_Kor_UI(_x)" is Sound/Kor/UI.
	/// </summary>
	public static string ResourcePath(string bundleName, string assetName, XSAssetBundle.Type bundleType)
	{
		if (bundleName.StartsWith("XSSound_"))
		{
			string[] parts = bundleName.Split('_');
			if (parts.Length > 2)
				return "Sound/" + parts[1] + "/" + parts[2] + "/" + assetName;
			// Legacy bundles name their assets "Category_File".
			int cut = assetName.IndexOf('_');
			return "Sound/" + parts[1] + "/" + (cut > 0 ? assetName.Substring(0, cut) + "/" + assetName.Substring(cut + 1) : assetName);
		}

		string folder = bundleName.StartsWith("XS") ? bundleName.Substring(2) : bundleName;
		if (System.Enum.IsDefined(typeof(ERace), folder))
			return "Prefab/Character/" + folder + "/" + assetName;
		return "Prefab/" + folder + "/" + assetName;
	}

	void UseBundle(string bundleName)
	{
		HashSet<string> used;
		if (!sceneBundles.TryGetValue(currentScene, out used))
		{
			used = new HashSet<string>();
			sceneBundles[currentScene] = used;
		}
		used.Add(bundleName);
	}
	#endregion

	#region Scenes
	/// <summary>
	/// Loads a scene, added to the open ones when additive; yield on it or poll
	/// isCompletedLoadLevel.
	/// </summary>
	public IEnumerator LoadLevel(string scene, bool additive)
	{
		AsyncOperation operation = additive ? Application.LoadLevelAdditiveAsync(scene) : Application.LoadLevelAsync(scene);
		if (operation == null)
		{
			Debug.LogError("[XSAssetBundleManager] not exist scene : " + scene);
			yield break;
		}
		if (!additive)
			currentScene = scene;

		levelLoads[scene] = operation;
		while (!operation.isDone)
		{
			yield return null;
		}
		levelLoads.Remove(scene);
	}

	/// <summary>
	/// False only while a load of the scene started here is still running.
	/// </summary>
	public bool isCompletedLoadLevel(string scene)
	{
		AsyncOperation operation;
		return !levelLoads.TryGetValue(scene, out operation) || operation.isDone;
	}

	public float progressOfLoadLevel(string scene)
	{
		AsyncOperation operation;
		if (!levelLoads.TryGetValue(scene, out operation))
			return 1f;
		return operation.isDone ? 1f : operation.progress;
	}

	/// <summary>
	/// Forgets the bundles the scene used and frees the assets nothing refers to any more; the
	/// current scene keeps its own.
	/// </summary>
	public void UnLoadAssetBundleByScene(string scene)
	{
		if (scene == currentScene)
			return;
		if (sceneBundles.Remove(scene))
			Resources.UnloadUnusedAssets();
	}
	#endregion
}
