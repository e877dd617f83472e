using System;

namespace AssetBundles
{
	/// <summary>
	/// An asset was asked for whose bundle is not (yet) loaded. GameView recognises it by name in
	/// the log and navigates back, then offers the connectivity dialog.
	/// </summary>
	public class AssetBundleMissingException : Exception
	{
		public AssetBundleMissingException()
			: base("AssetBundleMissingException: the asset's bundle is not loaded")
		{
		}
	}
}
