/*
 * Loads an AssetBundleManifest through the full asset-load operation. Once its request exists and
 * is done, it stores the manifest in AssetBundleManager's static slot and returns false to end
 * updating. Error exposes the download error.
 */
namespace AssetBundles
{
	using UnityEngine;

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type) : base(bundleName, assetName, type)
		{
		}

		public string Error
		{
			get
			{
				return m_DownloadingError;
			}
		}

		// Returns true if more Update calls are required.
		public override bool Update ()
		{
			base.Update();

			if (m_Request != null && m_Request.isDone)
			{
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
				return false;
			}
			else
				return true;
		}
	}
}
