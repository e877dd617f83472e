namespace Bellalin.Common.Models.Games.Modes
{
    /// <summary>
    /// The match modes. A value is also the index of its entry in
    /// ISettings.MatchModesAvailable (Freeplay 0, story 2, practice 3, Elimination 4,
    /// PuzzleRace 6, Infinipuzzle 7, TugOfWar 9), so the order is fixed.
    /// </summary>
    public enum ModeType
    {
        Freeplay = 0,
        Battle = 1,
        StandardStoryPuzzle = 2,
        PracticePuzzle = 3,
        Elimination = 4,
        Marathon = 5,
        PuzzleRace = 6,
        InfinitePuzzle = 7,
        Heartbeat = 8,
        TugOfWar = 9,
        InfinitePuzzleStory = 10,
        PuzzleBossBattle = 11,
        SpecialPortraitModeBossBattle = 12,
        BattleMode = 13,

        // Modes named by the shared string and presence code of other titles.
        Collapse,
        CollapseHorizontal,
        Focus,
        Swap,
        Twist,
        Pressure,
        Mirage,
        Calm,
        Frenzy,
        Arcade1,
        ArcadeScore1,
        BeatYourScore,
        Campaign,
        EndlessPuzzle,
        Header_Multiplayer,
        Header_Puzzle,
        Header_Singleplayer,
        Multiplayer_Score,
        NoType,
        PuzzleMode,
        Ranked,
        Story3
    }
}
