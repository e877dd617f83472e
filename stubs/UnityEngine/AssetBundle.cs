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

		/// <summary>A blank asset of that type and name; the request is already done.</summary>
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			Object asset = null;
			if (type == typeof(GameObject))
			{
				GameObject prefab = Engine.NewPrefab(name);
				prefab.IsPlaceholder = true;
				asset = prefab;
			}
			else if (!type.IsAbstract)
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
			}
			AssetBundleRequest request = new AssetBundleRequest();
			request.loaded = asset;
			return request;
		}
	}
}
