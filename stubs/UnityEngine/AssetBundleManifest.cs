// Stand-in for UnityEngine (Unity is not on this machine): the list of asset bundles; a blank manifest.
namespace UnityEngine
{
	/// <summary>The list of bundles and their dependencies (blank here).</summary>
	public class AssetBundleManifest : Object
	{
	}
}
