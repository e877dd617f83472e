/*
 * Maps a background to its fallback music through a single stateless switch.
 */
namespace Bellalin.Common.Models.Games
{
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The music that plays over a background when the state names none.
    /// </summary>
    public static class BackgroundTypeExtensions
    {
        /// <summary>
        /// An avatar's scene plays that avatar's theme, a story world's scene and its overworld
        /// map play the world's map theme; every other scene plays the default track.
        /// </summary>
        public static Music ToMusic(this BackgroundType background)
        {
            // Each case returns at once, so stacked labels are the only way two backgrounds share
            // a track; any background not named in a label falls to default.
            switch (background)
            {
                // Each avatar's own scene maps to a track ending in 1.
                case BackgroundType.GoblinKing:
                    return Music.GoblinKing1;
                case BackgroundType.LichKing:
                    return Music.LichKing1;
                case BackgroundType.JungleKing:
                    return Music.JungleKing1;
                case BackgroundType.SausageKing:
                    return Music.SausageKing1;
                case BackgroundType.DancingQueen:
                    return Music.DancingQueen1;
                case BackgroundType.HomecomingKing:
                    return Music.HomecomingKing1;
                case BackgroundType.QueenBee:
                    return Music.QueenBee1;
                // The track names do not always match the background names: QueenOfHearts plays
                // HeartQueen1, QueenOfTheNile plays NileQueen1 and SnowQueen plays IceQueen1, so a
                // search by background name misses them.
                case BackgroundType.QueenOfHearts:
                    return Music.HeartQueen1;
                case BackgroundType.QueenOfTheNile:
                    return Music.NileQueen1;
                case BackgroundType.SeaQueen:
                    return Music.SeaQueen1;
                case BackgroundType.SnowQueen:
                    return Music.IceQueen1;
                case BackgroundType.TheKing:
                    return Music.TheKing1;

                // Stacked labels share one return: a world's puzzle scene and its MM background
                // play the same map track, e.g. MM3 and SeaQueenPuzzle both return SeaQueenMap.
                case BackgroundType.QueenOfTheNilePuzzle:
                case BackgroundType.MM1:
                    return Music.NileQueenMap;
                case BackgroundType.GoblinKingPuzzle:
                case BackgroundType.MM2:
                    return Music.GoblinKingMap;
                case BackgroundType.SeaQueenPuzzle:
                case BackgroundType.MM3:
                    return Music.SeaQueenMap;
                // SausageKingPuzzle has no MM label beside it, so no MM background returns
                // SausageKingMap.
                case BackgroundType.SausageKingPuzzle:
                    return Music.SausageKingMap;
                case BackgroundType.QueenBeePuzzle:
                case BackgroundType.MM4:
                    return Music.QueenBeeMap;
                case BackgroundType.JungleKingPuzzle:
                case BackgroundType.MM5:
                    return Music.JungleKingMap;
                case BackgroundType.SnowQueenPuzzle:
                case BackgroundType.MM6:
                    return Music.IceQueenMap;
                case BackgroundType.LichKingPuzzle:
                case BackgroundType.MM7:
                    return Music.LichKingMap;
                case BackgroundType.QueenOfHeartsPuzzle:
                case BackgroundType.MM8:
                    return Music.HeartQueenMap;
                case BackgroundType.HomecomingKingPuzzle:
                case BackgroundType.MM9:
                    return Music.HomecomingKingMap;
                case BackgroundType.DancingQueenPuzzle:
                case BackgroundType.MM10:
                    return Music.DancingQueenMap;
                // TheKingPuzzle shares its map track with DarkCloud instead of an MM background.
                case BackgroundType.TheKingPuzzle:
                case BackgroundType.DarkCloud:
                    return Music.TheKingMap;

                // Backgrounds with no label, such as BackgroundType.Default, play Music.Default.
                default:
                    return Music.Default;
            }
        }
    }
}
