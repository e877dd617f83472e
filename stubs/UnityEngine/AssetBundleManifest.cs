// Stand-in for UnityEngine (Unity is not on this machine): the list of asset bundles; a blank manifest lists none.
namespace UnityEngine
{
	/// <summary>The list of bundles and their dependencies: a blank manifest lists none.</summary>
	public class AssetBundleManifest : Object
	{
		public string[] GetAllAssetBundles()
		{
			return new string[0];
		}

		public string[] GetAllDependencies(string assetBundleName)
		{
			return new string[0];
		}
	}
}
