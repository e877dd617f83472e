using System.Collections.Generic;
using Bellalin.Common.Models.Players;
using UnityEngine;

namespace Bellalin.Unity.Assets.Graphics
{
    /// <summary>
    /// The stand-in profile pictures of players without one of their own: one sprite per avatar,
    /// loaded from ProfilePictures/&lt;avatar&gt; the first time it is asked for.
    /// </summary>
    public class ProfileSpriteFactory
    {
        private static ProfileSpriteFactory instance;

        private readonly Dictionary<AvatarType, Sprite> sprites = new Dictionary<AvatarType, Sprite>();

        public static ProfileSpriteFactory Instance
        {
            get { return instance ?? (instance = new ProfileSpriteFactory()); }
        }

        public Sprite GetProfileSpriteForAvatarType(AvatarType avatarType)
        {
            Sprite sprite;
            if (!this.sprites.TryGetValue(avatarType, out sprite))
            {
                sprite = UnityEngine.Resources.Load<Sprite>("ProfilePictures/" + avatarType);
                this.sprites[avatarType] = sprite;
            }

            return sprite;
        }
    }
}
