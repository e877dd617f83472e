using System.Collections.Generic;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
	/// <summary>
	/// Loads assets from Resources ahead of need (PreLoad) and hands them over when a view asks
	/// (ForceLoad). A preloaded or kept asset is served from memory; otherwise ForceLoad loads it
	/// at once.
	/// </summary>
	public class PreLoadManager
	{
		private readonly Dictionary<string, ResourceRequest> pending = new Dictionary<string, ResourceRequest>();
		private readonly Dictionary<string, Object> cached = new Dictionary<string, Object>();

		/// <summary>
		/// The number of preloads not finished yet.
		/// </summary>
		public int PendingCount
		{
			get { return this.pending.Count; }
		}

		/// <summary>
		/// Starts loading the asset at name in the background, unless it is loading or loaded.
		/// </summary>
		public void PreLoad<T>(string name) where T : Object
		{
			if (!ResourceLoader.SupportsPreloading || this.cached.ContainsKey(name) || this.pending.ContainsKey(name))
			{
				return;
			}
			this.pending[name] = UnityEngine.Resources.LoadAsync<T>(name);
		}

		/// <summary>
		/// The asset at name, now. A preloaded asset is handed over and forgotten unless
		/// keepCached; source names the asker, for the log when nothing is found.
		/// </summary>
		public T ForceLoad<T>(string name, string source, bool keepCached) where T : Object
		{
			Object asset;
			ResourceRequest request;
			if (this.cached.TryGetValue(name, out asset) && asset is T)
			{
				if (!keepCached)
				{
					this.cached.Remove(name);
				}
				return (T)asset;
			}
			if (this.pending.TryGetValue(name, out request) && request.isDone && request.asset is T)
			{
				this.pending.Remove(name);
				asset = request.asset;
			}
			else
			{
				asset = UnityEngine.Resources.Load<T>(name);
			}
			if (asset == null)
			{
				Debug.LogWarning(string.Format("{0}: no resource at {1}", source, name));
				return null;
			}
			if (keepCached)
			{
				this.cached[name] = asset;
			}
			return (T)asset;
		}

		/// <summary>
		/// Moves finished preloads into memory.
		/// </summary>
		public void Update()
		{
			if (this.pending.Count == 0)
			{
				return;
			}
			var done = new List<string>();
			foreach (KeyValuePair<string, ResourceRequest> entry in this.pending)
			{
				if (entry.Value.isDone)
				{
					done.Add(entry.Key);
				}
			}
			foreach (string name in done)
			{
				Object asset = this.pending[name].asset;
				this.pending.Remove(name);
				if (asset != null)
				{
					this.cached[name] = asset;
				}
			}
		}
	}
}
