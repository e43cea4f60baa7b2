/*
 * Plain data classes describe asset bundles, per-bundle build records and bundle-manager settings,
 * each with field defaults so a new instance is usable at once. XSBMConfiger checks its own values
 * against a Hashtable of locally stored settings, and each Compare method returns false when its
 * key is missing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BundleData
{
	public string name = string.Empty;
	public bool sceneBundle = false;
	public int priority = 0;

	public List<string> includs = new List<string>();
	public List<string> dependAssets = new List<string>();

	public List<string> includeGUIDs = new List<string>();
	public List<string> dependGUIDs = new List<string>();

	public string parent = string.Empty;
	public List<string> children = new List<string>();
}

public class BundleBuildState
{
	public string bundleName = string.Empty;
	/// <summary>
	/// Starts at -1, as do size and changeTime, until a value is assigned.
	/// </summary>
	public int version = -1;
	public long size = -1;
	public uint crc = 0;
	public long changeTime = -1;
	/// <summary>
	/// Holds five strings, each starting empty.
	/// </summary>
	public string[] md5 = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
	public string[] lastBuildDependencies = null;
}

public class BMConfiger
{
	public string bundleSuffix = "assetBundle";
	public bool compress = true;
	public bool useCache = true;
	public bool deterministicBundle = false;
	public bool useCRC = false;
	public int downloadThreadsCount = 1;
	public int bmVersion = 0;
	public int downloadRetryTime = 2;
}

public class XSBMConfiger
{
	public int BMDataVersion = 1;
	public int ClearLocalFiles = 0;
	public string BuildUser = "Unknown";
	public string BuildDate = string.Empty;
	public int BuildNumber = -1;

	public bool CompareBMDataVersion(Hashtable localXSBMConfiger)
	{
		// Compares as strings, so a stored 1 matches BMDataVersion 1 whatever the stored value's
		// type.
		return localXSBMConfiger["BMDataVersion"]!=null
			&& localXSBMConfiger["BMDataVersion"].ToString()==BMDataVersion.ToString();
	}

	public bool CompareClearLocalFiles(Hashtable localXSBMConfiger)
	{
		return localXSBMConfiger["ClearLocalFiles"]!=null
			&& localXSBMConfiger["ClearLocalFiles"].ToString()==ClearLocalFiles.ToString();
	}
	
	public bool CompareBuildDate(Hashtable localXSBMConfiger)
	{
		return localXSBMConfiger["BuildDate"]!=null
			&& localXSBMConfiger["BuildDate"].ToString()==BuildDate;
	}
	
	public bool CompareBuildNumber(Hashtable localXSBMConfiger)
	{
		// Parses the stored value as an int, so non-numeric text throws instead of returning
		// false.
		return localXSBMConfiger["BuildNumber"]!=null
			&& int.Parse(localXSBMConfiger["BuildNumber"].ToString())==BuildNumber;
	}
}
