namespace AssetBundles
{
	/// <summary>
	/// Fetches one bundle. Update finishes the download once the source reports it is done; the
	/// loaded bundle (or the error) is then in assetBundle (or error).
	/// </summary>
	public abstract class AssetBundleDownloadOperation : AssetBundleLoadOperation
	{
		private bool done;

		public AssetBundleDownloadOperation(string assetBundleName)
		{
			this.assetBundleName = assetBundleName;
		}

		public string assetBundleName { get; private set; }

		public LoadedAssetBundle assetBundle { get; protected set; }

		public string error { get; protected set; }

		protected abstract bool downloadIsDone { get; }

		protected abstract void FinishDownload();

		public abstract string GetSourceURL();

		public override bool Update()
		{
			if (!done && downloadIsDone)
			{
				FinishDownload();
				done = true;
			}

			return !done;
		}

		public override bool IsDone()
		{
			return done;
		}
	}
}
