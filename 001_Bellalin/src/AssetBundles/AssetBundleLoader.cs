using System;
using System.Collections;
using System.IO;
using Bellalin.Unity.Assets;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	/// <summary>
	/// The game's asset bundles: one bundle per asset, a file named after the asset (lower case,
	/// without extension) in the AssetBundles folder of the persistent data path, listed by the
	/// manifest in the bundle "AssetBundles" there. An asset whose bundle is not there comes from
	/// the assets built into the player (Resources) at its path.
	/// </summary>
	public static class AssetBundleLoader
	{
		/// <summary>A screen at least this many inches across counts as a tablet.</summary>
		private const float TabletDiagonalInches = 6.5f;

		private const string ManifestBundleName = "AssetBundles";

		public static bool IsInitialized { get; private set; }

		public static string BundleFolder
		{
			get { return Path.Combine(Application.persistentDataPath, "AssetBundles"); }
		}

		/// <summary>
		/// Coroutine: loads the bundles' manifest, when there is one.
		/// </summary>
		public static IEnumerator Initialize()
		{
			IsInitialized = false;
			if (LoadBundle(ManifestBundleName))
			{
				var operation = new AssetBundleLoadManifestOperation(ManifestBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
				while (operation.Update())
				{
					if (operation.IsDone())
					{
						break;
					}
					yield return null;
				}
			}
			IsInitialized = true;
		}

		/// <summary>
		/// True when the screen's diagonal, from its pixels and dpi, is at least 6.5 inches; false
		/// when the dpi is unknown.
		/// </summary>
		public static bool IsTablet()
		{
			float dpi = Screen.dpi;
			if (dpi <= 0f)
			{
				return false;
			}
			float width = Screen.width / dpi;
			float height = Screen.height / dpi;
			return Math.Sqrt(width * width + height * height) >= TabletDiagonalInches;
		}

		/// <summary>
		/// Starts loading the asset called name from its bundle, or from the built-in assets at
		/// path when it has none.
		/// </summary>
		public static AssetBundleRequestWrapper<T> LoadAsync<T>(string path, string name, bool isPreload) where T : Object
		{
			string bundleName = Path.GetFileNameWithoutExtension(name).ToLowerInvariant();
			AssetBundleLoadAssetOperation operation;
			if (LoadBundle(bundleName))
			{
				var bundleOperation = new AssetBundleLoadAssetOperationFull(bundleName, Path.GetFileNameWithoutExtension(name), typeof(T));
				// The bundle is loaded, so this issues the asset request.
				bundleOperation.Update();
				operation = bundleOperation;
			}
			else
			{
				operation = new BuiltInAssetOperation(path, typeof(T));
			}
			return new AssetBundleRequestWrapper<T>(operation);
		}

		/// <summary>
		/// Makes sure the named bundle is loaded; false when there is no such bundle file.
		/// </summary>
		private static bool LoadBundle(string bundleName)
		{
			string error;
			if (AssetBundleManager.GetLoadedAssetBundle(bundleName, out error) != null)
			{
				return true;
			}
			string bundlePath = Path.Combine(BundleFolder, bundleName);
			if (!File.Exists(bundlePath))
			{
				return false;
			}
			AssetBundleManager.LoadAssetBundle(bundleName, bundlePath);
			return AssetBundleManager.GetLoadedAssetBundle(bundleName, out error) != null;
		}

		/// <summary>
		/// Loads an asset built into the player.
		/// </summary>
		private sealed class BuiltInAssetOperation : AssetBundleLoadAssetOperation
		{
			private readonly ResourceRequest request;

			public BuiltInAssetOperation(string path, Type type)
			{
				this.request = UnityEngine.Resources.LoadAsync(path, type);
			}

			public override T GetAsset<T>()
			{
				return this.request.isDone ? this.request.asset as T : null;
			}

			public override bool Update()
			{
				return !this.request.isDone;
			}

			public override bool IsDone()
			{
				return this.request.isDone;
			}
		}
	}
}
