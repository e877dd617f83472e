using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// Keeps the bundles loaded from disk, the errors of those that failed, and the manifest that
	/// lists them.
	/// </summary>
	public static class AssetBundleManager
	{
		private static readonly Dictionary<string, LoadedAssetBundle> loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		private static readonly Dictionary<string, string> downloadingErrors = new Dictionary<string, string>();

		/// <summary>
		/// Gets or sets the manifest of the bundles, once loaded
		/// </summary>
		public static AssetBundleManifest AssetBundleManifestObject { get; set; }

		/// <summary>
		/// Loads a bundle from a file, unless it is already loaded, in which case its reference count
		/// goes up
		/// </summary>
		public static void LoadAssetBundle(string assetBundleName, string path)
		{
			LoadedAssetBundle bundle;
			if (loadedAssetBundles.TryGetValue(assetBundleName, out bundle))
			{
				bundle.m_ReferencedCount++;
				return;
			}

			var operation = new AssetBundleDownloadFromStreamingAssetsOperation(assetBundleName, path);
			operation.Update();
			if (operation.assetBundle != null && operation.assetBundle.m_AssetBundle != null)
			{
				loadedAssetBundles[assetBundleName] = operation.assetBundle;
				downloadingErrors.Remove(assetBundleName);
			}
			else
			{
				downloadingErrors[assetBundleName] = operation.error ?? string.Format("Failed loading bundle {0} from {1}", assetBundleName, operation.GetSourceURL());
			}
		}

		/// <summary>
		/// Gets a loaded bundle, or null with the error of its load when it failed (error is null
		/// while the bundle has not been asked for)
		/// </summary>
		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			if (downloadingErrors.TryGetValue(assetBundleName, out error))
				return null;

			LoadedAssetBundle bundle;
			loadedAssetBundles.TryGetValue(assetBundleName, out bundle);
			return bundle;
		}
	}
}
