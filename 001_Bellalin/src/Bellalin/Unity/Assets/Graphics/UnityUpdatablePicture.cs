using UnityEngine;

namespace Bellalin.Unity.Assets.Graphics
{
    /// <summary>
    /// A player's picture that starts empty and is filled in by the platform once the player's
    /// image has arrived, and again whenever it changes.
    /// </summary>
    public class UnityUpdatablePicture : IUnityPicture
    {
        /// <summary>
        /// The last Id handed out; every image of every picture gets a new one.
        /// </summary>
        private static uint lastId;

        private bool hasChanged;

        /// <summary>
        /// 0 while the picture is empty.
        /// </summary>
        public uint Id { get; private set; }

        /// <summary>
        /// Null while the picture is empty.
        /// </summary>
        public Sprite Sprite { get; private set; }

        /// <summary>
        /// Shows the whole texture, centred on its middle.
        /// </summary>
        public void UpdateToTexture(Texture2D texture)
        {
            Sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            Id = ++lastId;
            hasChanged = true;
        }

        public bool NeedsRefreshedSinceLastQuery()
        {
            bool result = hasChanged;
            hasChanged = false;
            return result;
        }
    }
}
