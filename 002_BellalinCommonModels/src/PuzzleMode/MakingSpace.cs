using System.Collections.Generic;
using Bellalin.Common.Models.PuzzleMode.Worlds;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// Spreads the bosses of one level around its tile so they do not stand on each other
    /// </summary>
    public static class MakingSpace
    {
        /// <summary>
        /// Map units between two bosses of one level
        /// </summary>
        private const float Spacing = 0.6f;

        /// <summary>
        /// Gets the number of bosses standing at a level
        /// </summary>
        public static int GetNumberOfBossAvatarsAtLevelIndex(List<OverworldAvatar> avatars, int levelIndex)
        {
            int count = 0;
            for (int i = 0; i < avatars.Count; i++)
            {
                if (!avatars[i].IsPlayer && avatars[i].BossLevelIndex == levelIndex)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Gets where a boss stands, relative to its level, before the player reaches the level
        /// </summary>
        public static Vector2 GetStartPositionFor(OverworldAvatar boss, int numberOfBossesSameLevel, BossOrientation bossOrientation)
        {
            // Bosses wait in a row beside the tile.
            var offset = (boss.BossSlot - (numberOfBossesSameLevel - 1) / 2f) * Spacing;
            return bossOrientation == BossOrientation.TransitioningUp ? new Vector2(offset, Spacing) : new Vector2(offset, 0f);
        }

        /// <summary>
        /// Gets where a boss stands, relative to its level, once the player has reached the level
        /// </summary>
        public static Vector2 GetTargetPositionFor(OverworldAvatar boss, int numberOfBossesSameLevel, BossOrientation bossOrientation)
        {
            // Bosses step aside to make room for the player: passing bosses move along the row,
            // rising bosses move up above the tile.
            var offset = (boss.BossSlot - (numberOfBossesSameLevel - 1) / 2f) * Spacing;
            return bossOrientation == BossOrientation.TransitioningUp ? new Vector2(offset, 2 * Spacing) : new Vector2(offset + Spacing, 0f);
        }
    }
}
