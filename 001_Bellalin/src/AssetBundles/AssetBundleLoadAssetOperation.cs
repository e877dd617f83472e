using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// Loads one asset; GetAsset gives it once the operation is done (null before, or when it
	/// could not be loaded).
	/// </summary>
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : Object;
	}
}
