/*
 * Maps slash-separated resource paths to asset bundle and asset names when the build uses asset
 * bundles, or to Resources.Load paths otherwise. It then loads GameObjects and AudioClips through
 * those names. ParsingPath holds the naming rules for the async path, and the five-argument Load
 * repeats the same rules inline, so bundle naming changes must be made in both places. Every other
 * Load overload forwards to that five-argument Load, using GameObject as the default type.
 */
using UnityEngine;

public class ResourceHelper : MonoBehaviour
{
	/// <summary>
	/// For Prefab paths the bundle name is "XS" plus the second segment, or the second-to-last
	/// segment for Character paths; the asset is the last segment. Example: "Prefab/UI/Button"
	/// gives "XSUI" and "Button".
	/// </summary>
	public static bool ParsingPath(string path, out string bundleName, out string assetName)
	{
		string[] parsingResult = path.Split('/');

		bundleName = string.Empty;
		assetName = string.Empty;
		if (parsingResult.Length > 0)
		{
			if (parsingResult[0] == "Prefab")
			{
				bundleName = "XS";
				if (parsingResult.Length > 1)
				{
					if (parsingResult[1] == "Character")
						bundleName += parsingResult[parsingResult.Length - 2];
					else
						bundleName += parsingResult[1];
				}
				else
					return false;
				// A first segment other than Prefab or Sound still returns true, with both names
				// left empty.
				assetName = parsingResult[parsingResult.Length - 1];
			}
			else if(parsingResult[0] == "Sound")
			{
				if (parsingResult.Length > 2)
				{
					if (XSAssetBundleManager.Instance.isLegacySoundFileVersion)
					{
						// Legacy example: "Sound/Kor/Fx/Hit.wav" gives bundle "XSSound_Kor" and
						// asset "Fx_Hit" once the extension is removed.
						bundleName = "XSSound_" + parsingResult[1];
						if (parsingResult.Length > 4)
						{
							//Kor/Scenario/Stage_1_2/Boss/Stage_1_2_Boss_1.
							assetName = parsingResult[2] + "_" + parsingResult[parsingResult.Length - 1];
						}
						else
						{
							for (int i = 2; i < parsingResult.Length; ++i)
							{
								if (i > 2)
									assetName += "_";
								assetName += parsingResult[i];
							}
						}

						assetName = System.IO.Path.GetFileNameWithoutExtension(assetName);
					}
					else
					{
						// Example: "Sound/Kor/Fx/Hit.wav" gives bundle "XSSound_Kor_Fx" and asset
						// "Hit".
						bundleName = "XSSound_" + parsingResult[1] + "_" + parsingResult[2];

						assetName = System.IO.Path.GetFileNameWithoutExtension(path);

						// Scenario bundles are split further by the asset name's first underscore
						// part. A first part containing "Boss" adds "_Boss"; otherwise that part
						// is appended, so "Stage_1_2" adds "_Stage".
						if (parsingResult[2] == "Scenario")
						{							
							string[] assetNames = assetName.Split('_');
							
							if (assetNames.Length > 0 && assetNames[0].Contains("Boss"))
							{
								bundleName += "_Boss";
							}
							else
							{
								bundleName += "_" + assetNames[0];
							}
						}
					}
				}
				else
					return false;
			}
		}
		else
		{
			return false;
		}

		return true;
	}
	
	public static Object Load(string path)
	{
		return Load(path, false, Vector3.zero, Quaternion.identity, typeof(GameObject));
	}

	public static Object Load(string path, System.Type type)
	{
		return Load(path, false, Vector3.zero, Quaternion.identity, type);
	}

	public static Object Load(string path, bool instantiate)
	{
		return Load(path, instantiate, Vector3.zero, Quaternion.identity, typeof(GameObject));
	}

	public static Object Load(string path, bool instantiate, Vector3 position, Quaternion quaternion)
	{
		return Load(path, instantiate, position, quaternion, typeof(GameObject));
	}

	public static XSAssetBundle.AssetRequest LoadAsync(string path, System.Type type, XSAssetBundle.RequestCallback callback, object data, GameObject target = null)
	{
		// Returns null when bundles are off, when the path does not parse, and for any type other
		// than GameObject. Only GameObject requests get the callback attached.
		if (!Root.Instance.buildSettings.useAssetBundle)
			return null;
		
		string bundleName = string.Empty;
		string assetName = string.Empty;

		if(ParsingPath(path, out bundleName, out assetName))
		{
			if (type == typeof(GameObject))
			{
				XSAssetBundle.AssetRequest result = XSAssetBundleManager.Instance.GetAssetAsync(bundleName, assetName, type, XSAssetBundle.Type.Prefab);
				result.AddCallback(callback, data, target);
				return result;
			}
			else if (type == typeof(AudioClip))
			{
				return null;
			}
		}

		return null;
	}

	public static Object Load(string path, bool instantiate, Vector3 position, Quaternion quaternion, System.Type type)
	{
		if (type == typeof(GameObject))
		{
			GameObject resultObject = null;
			// Paths that are not Prefab paths with at least two segments leave resultObject null.
			// Instantiation is left to the bundle manager.
			if (Root.Instance.buildSettings.useAssetBundle)
			{
				string[] parsingResult = path.Split('/');

				if (parsingResult.Length > 1 && parsingResult[0] == "Prefab")
				{
					string bundleNamePrefix = "XS";
					if (parsingResult[1] == "Character")
						bundleNamePrefix += parsingResult[parsingResult.Length - 2];
					else
						bundleNamePrefix += parsingResult[1];

					resultObject = XSAssetBundleManager.Instance.Load(bundleNamePrefix, parsingResult[parsingResult.Length - 1], instantiate, position, quaternion);
				}
			}
			else
			{
				// Without bundles, a missing resource is logged and returns null.
				resultObject = Resources.Load(path) as GameObject;
				if (resultObject == null)
				{
					Debug.LogError("[ResourceHelper] not exist resource! : " + path);
					return null;
				}

				
				if (instantiate)
					resultObject = Object.Instantiate(resultObject, position, quaternion) as GameObject;

				if (resultObject != null)
				{
					// The true argument also reaches inactive children. This volume setting
					// happens only on the Resources route, not for bundle loads.
					AudioSource[] audioSources = resultObject.GetComponentsInChildren<AudioSource>(true);
					foreach (AudioSource audioSource in audioSources)
					{
						audioSource.volume = SettingPrefs.Instance.FXRatio;
					}
				}
			}

			return resultObject;
		}
		else if (type == typeof(AudioClip))
		{
			if (Root.Instance.buildSettings.useAssetBundle)
			{
				string[] parsingResult = path.Split('/');

				if (parsingResult.Length > 0 )
				{
					if (parsingResult[0] == "Sound" && parsingResult.Length > 2)
					{
						if (XSAssetBundleManager.Instance.isLegacySoundFileVersion)
						{
							string bundleName = "XSSound_" + parsingResult[1];
							string assetName = string.Empty;
							if (parsingResult.Length > 4)
							{
								assetName = parsingResult[2] + "_" + parsingResult[parsingResult.Length - 1];
							}
							else
							{
								for (int i = 2; i < parsingResult.Length; ++i)
								{
									if (i > 2)
										assetName += "_";
									assetName += parsingResult[i];
								}
							}

							assetName = System.IO.Path.GetFileNameWithoutExtension(assetName);

							return XSAssetBundleManager.Instance.GetAsset(bundleName, assetName, typeof(AudioClip), XSAssetBundle.Type.Audio);
						}
						else
						{
							string bundleName = "XSSound_" + parsingResult[1] + "_" + parsingResult[2];

							string assetName = System.IO.Path.GetFileNameWithoutExtension(path);

							if (parsingResult[2] == "Scenario")
							{
								string[] assetNames = assetName.Split('_');

								if (assetNames.Length > 0 && assetNames[0].Contains("Boss"))
								{
									bundleName += "_Boss";
								}
								else
								{
									bundleName += "_" + assetNames[0];
								}
							}

							return XSAssetBundleManager.Instance.GetAsset(bundleName, assetName, typeof(AudioClip), XSAssetBundle.Type.Audio);
						}
					}
				}
			}
			else
			{
				// The path is cut at its first '.' to drop the extension: "Sound/Kor/Hit.wav"
				// loads "Sound/Kor/Hit". A dot earlier in the path would cut it short.
				string[] parsingResult = path.Split('.');

				if (parsingResult.Length > 0)
				{
					return Resources.Load(parsingResult[0]);
				}
			}
		}

		return null;
	}

	public static string Language2SoundDirectoryName(string language)
	{
		if (Root.Instance.buildSettings.useAssetBundle)
		{
			// The language name is used only when a sound bundle exists for it; otherwise the
			// fallback directory is returned.
			if (XSAssetBundleManager.Instance.isExistSoundBundle(language))
			{
				return language;
			}
			else
			{
				return "Kor";	// Default
			}
		}
		else
		{
			return "Kor";
		}
	}
}
