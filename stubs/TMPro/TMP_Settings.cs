// Stand-in for TextMesh Pro (not on this machine): the project-wide font settings.
using System.Collections.Generic;

namespace TMPro
{
	public class TMP_Settings
	{
		static readonly TMP_Settings settings = new TMP_Settings();

		public static TMP_Settings instance
		{
			get { return settings; }
		}

		/// <summary>The font searched first for every character (a locale's own font), or null.</summary>
		public TMP_FontAsset priorityFontAsset;

		/// <summary>Fonts searched for characters a text's own font lacks.</summary>
		public List<TMP_FontAsset> fallbackFontAssets = new List<TMP_FontAsset>();
	}
}
