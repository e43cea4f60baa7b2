using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace XSAssetBundle
{
	/// <summary>
	/// Brings the local bundle cache up to the server's patch list. The list is fetched from
	/// url/ListFileName, compared with the list saved beside the cached bundles, and every bundle
	/// that is missing or has another version is downloaded from url/name.unity3d. The local list
	/// is saved after each bundle, so a paused or failed patch keeps what it already has.
	/// Download start, end and failure are broadcast as OnStartDownload, OnCompletedDownload and
	/// OnFailedDownload with the bundle's URL.
	/// </summary>
	public class Patch
	{
		/// <summary>
		/// The order matters: the states before DownLoading are the preparing steps.
		/// </summary>
		public enum State
		{
			None,
			DownLoadingList,
			BuildingList,
			DownLoading,
			Completed,
			Paused,
			FailToPatch,
		}

		public const string ListFileName = "bundlelist.json";
		public const string BundleExtension = ".unity3d";

		private string url;
		private string cachePath;
		private State state = State.None;
		private int downloadCount = 0;
		private int downloadedCount = 0;
		private float currentProgress = 0f;

		public Patch(string url, string cachePath)
		{
			this.url = url.TrimEnd('/');
			this.cachePath = cachePath;
		}

		public State currentState
		{
			get { return state; }
		}

		public bool isComplete
		{
			get { return state == State.Completed; }
		}

		/// <summary>
		/// "n/m": the bundle now downloading and how many need downloading.
		/// </summary>
		public string progressCount
		{
			get { return Mathf.Min(downloadedCount + 1, downloadCount) + "/" + downloadCount; }
		}

		/// <summary>
		/// Progress of the bundle now downloading, 0 to 1.
		/// </summary>
		public float progress
		{
			get { return currentProgress; }
		}

		/// <summary>
		/// Progress over all bundles to download, 0 to 1; 1 when nothing needs downloading.
		/// </summary>
		public float totalProgress
		{
			get
			{
				if (downloadCount <= 0)
					return state == State.Completed ? 1f : 0f;
				return Mathf.Clamp01((downloadedCount + currentProgress) / downloadCount);
			}
		}

		public string LocalListPath
		{
			get { return Path.Combine(cachePath, ListFileName); }
		}

		public string LocalBundlePath(string bundleName)
		{
			return Path.Combine(cachePath, bundleName + BundleExtension);
		}

		/// <summary>
		/// Stops the patch at its next step; the caller starts a new one later.
		/// </summary>
		public void Pause()
		{
			if (state != State.Completed && state != State.FailToPatch)
				state = State.Paused;
		}

		public IEnumerator Run()
		{
			state = State.DownLoadingList;
			WWW www = new WWW(url + "/" + ListFileName);
			yield return www;
			if (state == State.Paused)
				yield break;
			if (!string.IsNullOrEmpty(www.error))
			{
				Fail(url + "/" + ListFileName);
				yield break;
			}

			state = State.BuildingList;
			List<XSAssetBundleData> serverList = XSAssetBundleData.ParseList(www.text);
			Dictionary<string, XSAssetBundleData> localList = ReadLocalList();
			List<XSAssetBundleData> downloads = new List<XSAssetBundleData>();
			foreach (XSAssetBundleData bundle in serverList)
			{
				XSAssetBundleData local;
				if (!localList.TryGetValue(bundle.name, out local) || local.version != bundle.version || !File.Exists(LocalBundlePath(bundle.name)))
					downloads.Add(bundle);
			}
			downloadCount = downloads.Count;
			downloadedCount = 0;

			state = State.DownLoading;
			foreach (XSAssetBundleData bundle in downloads)
			{
				string bundleUrl = url + "/" + bundle.name + BundleExtension;
				currentProgress = 0f;
				Messenger<string>.Broadcast("OnStartDownload", bundleUrl, MessengerMode.DONT_REQUIRE_LISTENER);

				www = new WWW(bundleUrl);
				while (!www.isDone)
				{
					currentProgress = www.progress;
					yield return null;
					if (state == State.Paused)
						yield break;
				}
				if (!string.IsNullOrEmpty(www.error))
				{
					Fail(bundleUrl);
					yield break;
				}

				Directory.CreateDirectory(cachePath);
				File.WriteAllBytes(LocalBundlePath(bundle.name), www.bytes);
				localList[bundle.name] = bundle;
				File.WriteAllText(LocalListPath, XSAssetBundleData.ToJson(localList.Values));

				currentProgress = 0f;
				downloadedCount++;
				Messenger<string>.Broadcast("OnCompletedDownload", bundleUrl, MessengerMode.DONT_REQUIRE_LISTENER);
			}

			// Bundles the server no longer lists are left on disk but not used.
			XSAssetBundleData.SetBundles(serverList);
			state = State.Completed;
		}

		void Fail(string failedUrl)
		{
			state = State.FailToPatch;
			Debug.LogError("[Patch] download failed : " + failedUrl);
			Messenger<string>.Broadcast("OnFailedDownload", failedUrl, MessengerMode.DONT_REQUIRE_LISTENER);
		}

		Dictionary<string, XSAssetBundleData> ReadLocalList()
		{
			Dictionary<string, XSAssetBundleData> result = new Dictionary<string, XSAssetBundleData>();
			if (!File.Exists(LocalListPath))
				return result;
			foreach (XSAssetBundleData data in XSAssetBundleData.ParseList(File.ReadAllText(LocalListPath)))
			{
				result[data.name] = data;
			}
			return result;
		}
	}
}
