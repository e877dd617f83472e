// Stand-in for UnityEngine (Unity is not on this machine): asset bundles. A bundle is a file on disk;
// its assets are blank ones named after the asset (a GameObject is a placeholder prefab), as for
// Resources with no file.
using System;
using System.IO;
namespace UnityEngine
{
	/// <summary>A bundle file of assets; loads give blank assets.</summary>
	public class AssetBundle : Object
	{
		/// <summary>The bundle at that path, or null when there is no such file.</summary>
		public static AssetBundle LoadFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
		}

		public Object LoadAsset(string name, Type type)
		{
			Object asset;
			if (type == typeof(GameObject))
			{
				GameObject prefab = Engine.NewPrefab(name);
				prefab.IsPlaceholder = true;
				asset = prefab;
			}
			else
			{
				asset = type.IsAbstract ? null : (Object)Activator.CreateInstance(type, true);
				if (asset != null)
				{
					asset.name = name;
				}
			}
			return asset;
		}

		/// <summary>Loads at once; the request is already done.</summary>
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.loaded = this.LoadAsset(name, type);
			return request;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			this.destroyed = true;
		}
	}
}
