using System.Collections.Generic;
using UnityEngine;

namespace XSAssetBundle
{
	/// <summary>
	/// A pending load of one asset from a bundle. The bundle manager serves requests a frame at a
	/// time by priority; callbacks added before or after the load get the asset and their data.
	/// A callback added with a target is skipped when that object has been destroyed meanwhile.
	/// </summary>
	public class AssetRequest
	{
		class Listener
		{
			public RequestCallback callback;
			public object data;
			public GameObject target;
			public bool hasTarget;
		}

		public string bundleName;
		public string assetName;
		public System.Type type;
		public Type bundleType;
		public int priority;
		/// <summary>
		/// Bundles the asset's bundle depends on, loaded along with it.
		/// </summary>
		public List<string> injectBundles = new List<string>();

		public bool isDone { get; private set; }
		public Object asset { get; private set; }

		private List<Listener> listeners = new List<Listener>();

		public AssetRequest(string bundleName, string assetName, System.Type type, Type bundleType, int priority)
		{
			this.bundleName = bundleName;
			this.assetName = assetName;
			this.type = type;
			this.bundleType = bundleType;
			this.priority = priority;
		}

		public void AddCallback(RequestCallback callback, object data, GameObject target = null)
		{
			if (callback == null)
				return;

			Listener listener = new Listener();
			listener.callback = callback;
			listener.data = data;
			listener.target = target;
			listener.hasTarget = target != null;

			if (isDone)
				Call(listener);
			else
				listeners.Add(listener);
		}

		/// <summary>
		/// Marks the request done and calls every waiting callback once.
		/// </summary>
		public void Complete(Object asset)
		{
			this.asset = asset;
			isDone = true;

			List<Listener> waiting = listeners;
			listeners = new List<Listener>();
			foreach (Listener listener in waiting)
			{
				Call(listener);
			}
		}

		void Call(Listener listener)
		{
			if (listener.hasTarget && listener.target == null)
				return;
			listener.callback(asset, listener.data);
		}
	}
}
