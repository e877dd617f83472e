using Bellalin.Common.Models.Input;

namespace Bellalin.Unity.Assets
{
	/// <summary>
	/// Watches the background preloads: decides once, for the platform, whether preloading is
	/// allowed, then each frame moves finished preloads into memory.
	/// </summary>
	public class PreLoadWatcher
	{
		private bool isInitialized;

		/// <summary>
		/// Low-end phones and tablets do not preload, to keep memory free for what is on screen.
		/// </summary>
		public void Init(PlatformType platformType)
		{
			switch (platformType)
			{
				case PlatformType.Android:
				case PlatformType.iOS:
				case PlatformType.Kindle:
					ResourceLoader.SupportsPreloading = !ResourceLoader.IsLowEndDevice;
					break;
			}
			this.isInitialized = true;
		}

		public void Update()
		{
			if (this.isInitialized)
			{
				ResourceLoader.PreloadManager.Update();
			}
		}
	}
}
