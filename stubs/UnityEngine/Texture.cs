// Stand-in for UnityEngine (Unity is not on this machine): images. Nothing is drawn; a texture only knows its size.
using System;
namespace UnityEngine
{
	/// <summary>An image: its size only.</summary>
	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }

		/// <summary>No graphics device here: there is no native texture.</summary>
		public IntPtr GetNativeTexturePtr()
		{
			return IntPtr.Zero;
		}
	}
}
