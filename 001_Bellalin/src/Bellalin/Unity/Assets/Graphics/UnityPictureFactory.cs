using Bellalin.Common.Models.Network.Graphics;
using UnityEngine;

namespace Bellalin.Unity.Assets.Graphics
{
    /// <summary>
    /// Makes Unity pictures: from a player's RGBA pixels received over the network, or empty ones
    /// that the platform fills in once the player's image arrives.
    /// </summary>
    public class UnityPictureFactory : IPictureFactory
    {
        public IPicture CreatePicture(int width, int height, byte[] rgba)
        {
            var texture = new Texture2D(width, height);
            texture.LoadRawTextureData(rgba);
            texture.Apply();

            var picture = new UnityUpdatablePicture();
            picture.UpdateToTexture(texture);
            return picture;
        }

        public IPicture CreateUpdatablePicture()
        {
            return new UnityUpdatablePicture();
        }
    }
}
