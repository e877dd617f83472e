// Stand-in for UnityEngine (Unity is not on this machine): the screen, a window of 1920x1080 unless
// the game (or the host) sets another resolution.
namespace UnityEngine
{
	/// <summary>The screen: size, dpi and the resolutions offered.</summary>
	public static class Screen
	{
		static Resolution current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		public static int width
		{
			get { return current.width; }
		}

		public static int height
		{
			get { return current.height; }
		}

		public static float dpi { get; set; } = 96f;

		public static bool fullScreen { get; set; }

		public static Resolution currentResolution
		{
			get { return current; }
		}

		/// <summary>The resolutions the display offers (common 16:9 and 16:10 sizes).</summary>
		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1280, height = 800, refreshRate = 60 },
					new Resolution { width = 1600, height = 900, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 }
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			current = new Resolution { width = width, height = height, refreshRate = current.refreshRate };
			fullScreen = fullscreen;
		}
	}
}
