using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One asset bundle of the patch list: its name, version, kind, the assets (or scenes) it holds
/// and the bundles it depends on. The bundles of the last patch are kept in a static table for
/// lookups.
/// </summary>
public class XSAssetBundleData
{
	public string name = string.Empty;
	public int version = 0;
	public XSAssetBundle.Type type = XSAssetBundle.Type.None;
	public List<string> assets = new List<string>();
	public List<string> dependencies = new List<string>();

	private static Dictionary<string, XSAssetBundleData> bundles = new Dictionary<string, XSAssetBundleData>();

	public static IEnumerable<XSAssetBundleData> All
	{
		get { return bundles.Values; }
	}

	/// <summary>
	/// Replaces the table with the given bundles.
	/// </summary>
	public static void SetBundles(IEnumerable<XSAssetBundleData> list)
	{
		bundles.Clear();
		foreach (XSAssetBundleData data in list)
		{
			bundles[data.name] = data;
		}
	}

	public static XSAssetBundleData GetByName(string name)
	{
		XSAssetBundleData data;
		return bundles.TryGetValue(name, out data) ? data : null;
	}

	/// <summary>
	/// True when a scene bundle of the patch holds the scene, so it loads through the bundle
	/// manager rather than from the build.
	/// </summary>
	public static bool isAssetBundleSceneByName(string scene)
	{
		foreach (XSAssetBundleData data in bundles.Values)
		{
			if (data.type == XSAssetBundle.Type.Scene && data.assets.Contains(scene))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Reads a patch list: {"bundles":[{"name":..,"version":..,"type":"Prefab","assets":[..],
	/// "dependencies":[..]}, ...]}. Missing fields keep their defaults; an unknown type is None.
	/// </summary>
	public static List<XSAssetBundleData> ParseList(string json)
	{
		List<XSAssetBundleData> list = new List<XSAssetBundleData>();
		JsonData root = JsonMapper.ToObject(json);
		if (!Has(root, "bundles"))
			return list;

		JsonData items = root["bundles"];
		for (int i = 0; i < items.Count; i++)
		{
			JsonData item = items[i];
			XSAssetBundleData data = new XSAssetBundleData();
			data.name = (string)item["name"];
			if (Has(item, "version"))
				data.version = (int)item["version"];
			if (Has(item, "type") && System.Enum.IsDefined(typeof(XSAssetBundle.Type), (string)item["type"]))
				data.type = (XSAssetBundle.Type)System.Enum.Parse(typeof(XSAssetBundle.Type), (string)item["type"]);
			data.assets = ReadStrings(item, "assets");
			data.dependencies = ReadStrings(item, "dependencies");
			list.Add(data);
		}
		return list;
	}

	/// <summary>
	/// Writes bundles in the form ParseList reads.
	/// </summary>
	public static string ToJson(IEnumerable<XSAssetBundleData> list)
	{
		JsonData items = new JsonData();
		items.SetJsonType(JsonType.Array);
		foreach (XSAssetBundleData data in list)
		{
			JsonData item = new JsonData();
			item["name"] = data.name;
			item["version"] = data.version;
			item["type"] = data.type.ToString();
			item["assets"] = ToArray(data.assets);
			item["dependencies"] = ToArray(data.dependencies);
			items.Add(item);
		}
		JsonData root = new JsonData();
		root["bundles"] = items;
		return root.ToJson();
	}

	static bool Has(JsonData data, string key)
	{
		return data.IsObject && ((IDictionary)data).Contains(key);
	}

	static List<string> ReadStrings(JsonData item, string key)
	{
		List<string> result = new List<string>();
		if (!Has(item, key))
			return result;
		JsonData array = item[key];
		for (int i = 0; i < array.Count; i++)
		{
			result.Add((string)array[i]);
		}
		return result;
	}

	static JsonData ToArray(List<string> values)
	{
		JsonData array = new JsonData();
		array.SetJsonType(JsonType.Array);
		foreach (string value in values)
		{
			array.Add(value);
		}
		return array;
	}
}
