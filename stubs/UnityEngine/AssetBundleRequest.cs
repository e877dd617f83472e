// Stand-in for UnityEngine (Unity is not on this machine): the result of AssetBundle.LoadAssetAsync, done when made.
namespace UnityEngine
{
	/// <summary>The result of AssetBundle.LoadAssetAsync.</summary>
	public class AssetBundleRequest : ResourceRequest
	{
	}
}
