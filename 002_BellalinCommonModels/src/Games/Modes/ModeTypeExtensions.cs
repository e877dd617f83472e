/*
 * Sorts ModeType values into three groups, story, arcade and multiplayer, each by its own switch
 * that returns true only for the values listed and false for all others. No value appears in more
 * than one group. Every value from Collapse onward, and NoType, is in none, so all three checks
 * return false for it.
 */
namespace Bellalin.Common.Models.Games.Modes
{
    /// <summary>
    /// Groups the match modes: story, arcade (solo) and multiplayer.
    /// </summary>
    public static class ModeTypeExtensions
    {
        /// <summary>The story modes, played from the overworld.</summary>
        public static bool IsStoryMode(this ModeType modeType)
        {
            switch (modeType)
            {
                case ModeType.StandardStoryPuzzle:
                case ModeType.PracticePuzzle:
                case ModeType.InfinitePuzzleStory:
                case ModeType.PuzzleBossBattle:
                case ModeType.SpecialPortraitModeBossBattle:
                    // PracticePuzzle belongs here with the story modes, not with the arcade ones.
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The solo arcade modes.</summary>
        public static bool IsArcade(this ModeType modeType)
        {
            switch (modeType)
            {
                case ModeType.Marathon:
                case ModeType.Heartbeat:
                case ModeType.InfinitePuzzle:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The modes played by several boards against each other.</summary>
        public static bool IsMultiplayer(this ModeType modeType)
        {
            switch (modeType)
            {
                case ModeType.Freeplay:
                case ModeType.Battle:
                // Battle and BattleMode are separate values, and both count as multiplayer.
                case ModeType.BattleMode:
                case ModeType.Elimination:
                case ModeType.PuzzleRace:
                case ModeType.TugOfWar:
                    return true;
                default:
                    // Modes added to ModeType land here until they are listed in a case.
                    return false;
            }
        }
    }
}
