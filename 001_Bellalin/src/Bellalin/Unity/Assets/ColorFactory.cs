using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Utilities;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
    /// <summary>
    /// The colours of the block colours, and colours made from block colour masks
    /// </summary>
    public static class ColorFactory
    {
        private static readonly BlockType[] Colors = { BlockType.Red, BlockType.Blue, BlockType.Yellow, BlockType.Green, BlockType.Purple };

        private static readonly Color[] ColorValues =
        {
            new Color(0.91f, 0.2f, 0.22f),
            new Color(0.2f, 0.47f, 0.93f),
            new Color(0.98f, 0.83f, 0.16f),
            new Color(0.3f, 0.8f, 0.3f),
            new Color(0.64f, 0.3f, 0.86f),
        };

        /// <summary>
        /// Gets the colour a mask stands for: the blend of the block colours in it (white for a
        /// mask naming none), at the given opacity
        /// </summary>
        public static Color BlockTypeMaskToColor(byte colorMask, float opacity)
        {
            float r = 0f, g = 0f, b = 0f;
            int count = 0;
            for (int i = 0; i < Colors.Length; i++)
            {
                if (BlockTypeCollisionMaskHelper.CollidesWith(colorMask, Colors[i]))
                {
                    r += ColorValues[i].r;
                    g += ColorValues[i].g;
                    b += ColorValues[i].b;
                    count++;
                }
            }

            return count == 0 ? new Color(1f, 1f, 1f, opacity) : new Color(r / count, g / count, b / count, opacity);
        }

        /// <summary>
        /// Gets the colour of one of the block colours in a mask, picked at random (white for a
        /// mask naming none)
        /// </summary>
        public static Color GetRandomColor(byte colorMask)
        {
            var candidates = new List<Color>(Colors.Length);
            for (int i = 0; i < Colors.Length; i++)
            {
                if (BlockTypeCollisionMaskHelper.CollidesWith(colorMask, Colors[i]))
                {
                    candidates.Add(ColorValues[i]);
                }
            }

            return candidates.Count == 0 ? Color.white : candidates[RandomHelper.SharedRandom.Next(candidates.Count)];
        }
    }
}
