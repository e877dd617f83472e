// Stand-in for UnityEngine (Unity is not on this machine): a 2D image; only its size is known (from a PNG header when
// loaded from a file).
namespace UnityEngine
{
	/// <summary>A 2D image: its size only.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Loads pixels (e.g. RGBA32 rows): nothing is drawn from them here.</summary>
		public void LoadRawTextureData(byte[] data)
		{
		}

		/// <summary>Uploads the pixels to the graphics card: nothing to do here.</summary>
		public void Apply()
		{
		}

		/// <summary>A texture with the size written in a PNG header.</summary>
		internal static Texture2D FromPng(byte[] png)
		{
			if (png.Length < 24)
			{
				return new Texture2D(0, 0);
			}
			return new Texture2D(BigEndian(png, 16), BigEndian(png, 20));
		}

		static int BigEndian(byte[] b, int i)
		{
			return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
		}
	}
}
