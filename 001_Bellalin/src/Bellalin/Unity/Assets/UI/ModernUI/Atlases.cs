/*
 * Holds editor-assigned sprite references in one scene component and exposes them through a lazily
 * found static Instance, so views such as Checkbox and CountdownSpriteLoader can pick sprites
 * without their own references. GetRandomBlockFace picks one of the BlockFaces sprites at random.
 */
using Bellalin.Common.Models.Utilities;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    [ExecuteInEditMode]
    [AddComponentMenu("Atlases")]
    public class Atlases : MonoBehaviour
    {
        /// <summary>
        /// Checkbox uses this sprite for SelectedIndex 0 and CheckboxChecked for any other index.
        /// </summary>
        public Sprite Checkbox;
        public Sprite CheckboxChecked;

        public Sprite ModifierShotBlockers;
        public Sprite ModifierRepeatedColorLock;
        public Sprite ModifierSprouts;
        public Sprite ModifierStaggeredBlockLock;
        public Sprite ModifierColumnFlip;
        public Sprite ModifierSecondShotPassThrough;
        public Sprite ModifierNoRepeatedColumns3;
        public Sprite ModifierRowShift;
        public Sprite ModifierWildcards;
        public Sprite ModifierFloatingBlockers;
        public Sprite ModifierDoubleShot;
        public Sprite ModifierMaxModifiers;

        public Sprite ModifierEnabled;
        public Sprite ModifierDisabled;
        public Sprite ModifierRandom;
        public Sprite ModifierLocked;
        public Sprite ModifierIncompatible;

        public Sprite Star;
        public Sprite StarEmpty;

        public Sprite HorizontalArrow;

        public Sprite RegularSelected;
        public Sprite CellSelected;

        public Sprite[] MedalSprites;
        public Sprite[] ChallengeIconSprites;
        public Sprite[] ChallengeBackgroundSprites;
        public Sprite[] ChallengeBaseSprites;

        public Sprite[] NormalPlatforms;
        public Sprite[] ClearedPlatforms;
        public Sprite[] PlatformDecorations;
        public Sprite[] PlatformConnectors;

        /// <summary>
        /// CountdownSpriteLoader reads entries 0 to 2, so this array needs at least three sprites.
        /// </summary>
        public Sprite[] CountdownBlocks;

        public Sprite[] BoardFrames;
        public Sprite[] MarathonBoardFrames;
        public Sprite BoardFrameBackground;
        public Sprite MarathonBoardFrameBackground;
        public Sprite[] BoardShadows;

        public Sprite[] DancingAvatarsCommon;
        public Sprite[] DancingAvatars;
        public Sprite[] Pedestals;
        public Sprite[] Foregrounds;
        public Sprite[] Speakers;

        public Sprite[] AvatarSelectBackgrounds;
        public Sprite[] AvatarSelectCharactersDisabled;
        public Sprite[] AvatarSelectCharacters;

        public Sprite[] FlagSprites;

        public Sprite SpecialSprite;
        public Sprite Infinipuzzle3Sprite;
        public Sprite Infinipuzzle4Sprite;
        public Sprite Infinipuzzle12Sprite;
        public Sprite Infinipuzzle3ClearedSprite;
        public Sprite Infinipuzzle4ClearedSprite;
        public Sprite Infinipuzzle12ClearedSprite;
        public Sprite PracticePuzzleSprite;

        public Sprite[] AfterImages;
        public Sprite[] StandardParticles;

        public Sprite[] BlockFaces;

        public Sprite PortraitTitleButton;

        /// <summary>
        /// Cached on first access; the == null check uses Unity's overloaded equality, so a
        /// destroyed Atlases also triggers a fresh lookup.
        /// </summary>
        private static Atlases instance;

        public static Atlases Instance
        {
            get
            {
                if (instance == null)
                {
                    // The scene must contain an active GameObject named exactly "Atlases" carrying
                    // this component; otherwise GameObject.Find returns null and GetComponent then
                    // throws.
                    instance = GameObject.Find("Atlases").GetComponent<Atlases>();
                }
                return instance;
            }
        }

        public Sprite GetRandomBlockFace()
        {
            // With an empty BlockFaces array any index is out of range, so at least one sprite
            // must be assigned.
            var index = RandomHelper.SharedRandom.Next(0, BlockFaces.Length);
            return BlockFaces[index];
        }
    }
}
