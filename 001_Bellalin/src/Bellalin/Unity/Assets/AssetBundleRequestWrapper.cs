using AssetBundles;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
	/// <summary>
	/// Wraps an Asset Bundle load asset request.
	/// </summary>
	/// <typeparam name="T">The asset type to load from the bundle.</typeparam>
	public sealed class AssetBundleRequestWrapper<T> : IResourceRequest where T : Object
	{
		readonly AssetBundleLoadAssetOperation request;

		/// <summary>
		/// Wraps an asset bundle load asset request.
		/// </summary>
		/// <param name="request">The request to wrap.</param>
		public AssetBundleRequestWrapper(AssetBundleLoadAssetOperation request)
		{
			this.request = request;
		}

		/// <summary>
		/// Always returns true because this is a Unity AssetBundleRequest.
		/// </summary>
		public bool IsAssetBundleRequest { get { return true; } }

		/// <summary>
		/// Gets the asset from the wrapped AssetBundleRequest.
		/// </summary>
		public Object Asset { get { return request.GetAsset<T>(); } }

		/// <summary>
		/// Gets whether or not the wrapped request is done.
		/// </summary>
		public bool IsDone { get { return request.IsDone(); } }
	}
}
