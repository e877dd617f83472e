/*
 * Loads an asset bundle synchronously from a local file while the operation is being constructed
 * and wraps it as the loaded bundle. The download therefore counts as already done, with nothing
 * left to finish, and the source URL is the file path itself.
 */
using System;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Operation for loading asset bundles from disk.
    /// </summary>
    public class AssetBundleDownloadFromStreamingAssetsOperation : AssetBundleDownloadOperation
    {
        public AssetBundleDownloadFromStreamingAssetsOperation(string assetBundleName, string path)
            : base(assetBundleName)
        {
            // An empty path is rejected with the same exception as a null one.
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            this.path = path;
            m_assetBundle = AssetBundle.LoadFromFile(path);
            assetBundle = new LoadedAssetBundle(m_assetBundle);
        }

        protected override bool downloadIsDone { get { return true; } }

        protected override void FinishDownload()
        {
        }

        public override string GetSourceURL()
        {
            return path;
        }

        private readonly string path;
        private readonly AssetBundle m_assetBundle;
    }
}
