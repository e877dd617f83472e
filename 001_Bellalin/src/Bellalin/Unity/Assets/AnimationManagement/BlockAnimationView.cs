/*
 * Holds one block colour's sprite sets, fixed fail and dead sprites, and timing settings, which
 * the block animation assistants read each update. Each instance gets a distinct ID from a static
 * counter so the assistants can tell when a different view has been passed. It also carries
 * helpers for segmented-colour sprites that work from a fixed list of sixteen colour-combination
 * names. One collects sprites matching the list, one checks that a list is in that order, and the
 * IComparer ranks sprites by the same order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Bellalin.Unity.Assets.AnimationManagement
{
    public class BlockAnimationView : MonoBehaviour, IComparer<Sprite>
    {
        public string Color;
        public Sprite[] IdleTextures;
        public Sprite[] Alt1Textures;
        public Sprite[] Alt2Textures;
        public Sprite[] Alt3Textures;
        public Sprite DeadTexture;
        public Sprite FailTexture;
        /// <summary>
        /// How many alternate sets, counted from Alt1, the assistants may pick at random; 0
        /// disables random switching.
        /// </summary>
        public int NumberOfAlternatives;
        /// <summary>
        /// Range for the random interval between alternate-set switches. The assistants treat a Min
        /// below 10000 as 0 for the first interval only.
        /// </summary>
        public float MinSecondsBetweenAnimationStates;
        public float MaxSecondsBetweenAnimationStates;

        private static int sharedIDs = 0;
        /// <summary>
        /// The static counter hands out the next number as each instance is constructed.
        /// </summary>
        private int id = sharedIDs++;

        public int GetID()
        {
            return id;
        }

        /// <summary>
        /// Adds the sprite only if its lower-cased name exactly equals one of the sixteen names;
        /// null sprites and any other name are skipped.
        /// </summary>
        private void ProcessSegmentedWildcard(List<Sprite> results, Sprite sprite)
        {
            if (sprite == null)
            {
                return;
            }

            switch (sprite.name.ToLower())
            {
                case "blue":
                case "bluegreen":
                case "green":
                case "red":
                case "redblue":
                case "redbluegreen":
                case "redgreen":
                case "redyellow":
                case "redyellowblue":
                case "redyellowbluegreen":
                case "redyellowgreen":
                case "yellow":
                case "yellowblue":
                case "yellowbluegreen":
                case "yellowgreen":
                case "grey":
                    results.Add(sprite);
                    break;
            }
        }

        /// <summary>
        /// Requires exactly sixteen sprites and throws at the first whose lower-cased name does not
        /// contain the expected name at the same index. Containment lets numbered names pass, so
        /// "RedBlue04" satisfies "redblue".
        /// </summary>
        private void ValidateSegmentedWildcard(List<Sprite> sprites)
        {
            string[] names =
            {
                "blue",
                "bluegreen",
                "green",
                "red",
                "redblue",
                "redbluegreen",
                "redgreen",
                "redyellow",
                "redyellowblue",
                "redyellowbluegreen",
                "redyellowgreen",
                "yellow",
                "yellowblue",
                "yellowbluegreen",
                "yellowgreen",
                "grey",
            };

            if (names.Length != sprites.Count)
            {
                throw new System.Exception(string.Format("Unexpected number of segmented sprites. Expected: {0}. Observed: {1}", names.Length, sprites.Count));
            }
            
            for (int i = 0; i < names.Length; ++i)
            {
                if (!sprites[i].name.ToLower().Contains(names[i]))
                {
                    throw new System.Exception(string.Format("Segmented sprites are not in expected order. Expected: {0}. Observed: {1}", names[i], sprites[i]));
                }
            }
        }

        /// <summary>
        /// Throws when the name is shorter than numberSize or its tail is not a number.
        /// </summary>
        private int GetIndexFrom(string name, int numberSize)
        {
            // "RedBlue04" -> "04"
            string numberString = name.Substring(name.Length - numberSize, numberSize);

            // "04" -> 4 -> 3
            return int.Parse(numberString) - 1;
        }

        private static Dictionary<string, int> ld;

        /// <summary>
        /// The sign follows the rank difference; for example, red (3) against blue (0) gives 3,
        /// ordering red after blue.
        /// </summary>
        public int Compare(Sprite x, Sprite y)
        {
            return this.SpriteNameToInt(x) - this.SpriteNameToInt(y);
        }

        private static Dictionary<string, int> le;

        /// <summary>
        /// Ranks follow the validator's order up to yellowbluegreen. Yellowgreen, grey and any
        /// other name all get 14 and compare equal.
        /// </summary>
        private int SpriteNameToInt(Sprite s)
        {
            switch(s.name.ToLower())
            {
                case "blue":
                    return 0;
                case "bluegreen":
                    return 1;
                case "green":
                    return 2;
                case "red":
                    return 3;
                case "redblue":
                    return 4;
                case "redbluegreen":
                    return 5;
                case "redgreen":
                    return 6;
                case "redyellow":
                    return 7;
                case "redyellowblue":
                    return 8;
                case "redyellowbluegreen":
                    return 9;
                case "redyellowgreen":
                    return 10;
                case "yellow":
                    return 11;
                case "yellowblue":
                    return 12;
                case "yellowbluegreen":
                    return 13;
                default:
                    return 14;
            }
        }
    }
}
