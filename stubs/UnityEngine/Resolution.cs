// Stand-in for UnityEngine (Unity is not on this machine): a screen size and refresh rate.
namespace UnityEngine
{
	/// <summary>A screen size and refresh rate.</summary>
	public struct Resolution
	{
		public int width { get; set; }

		public int height { get; set; }

		public int refreshRate { get; set; }
	}
}
