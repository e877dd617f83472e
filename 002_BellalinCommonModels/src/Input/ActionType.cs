namespace Bellalin.Common.Models.Input
{
    using System;

    /// <summary>
    /// What an input asks for. A flag set: one button press can carry several actions (a gameplay
    /// one and a menu one) and each listener tests the flags it cares about with Matches.
    /// ActOnColumn1 is 0x10000 and each later column is the next bit, so a column flag is
    /// ActOnColumn1 shifted left by the column index.
    /// </summary>
    [Flags]
    public enum ActionType : ulong
    {
        None = 0,
        Fire = 1UL << 0,
        FireAndMiss = 1UL << 1,
        FireAndWhiff = 1UL << 2,
        MoveShipLeft = 1UL << 3,
        MoveShipRight = 1UL << 4,
        SnapLeft = 1UL << 5,
        SnapRight = 1UL << 6,
        ResetPuzzle = 1UL << 7,
        ForceMiss = 1UL << 8,
        ForceWhiff = 1UL << 9,
        MoveClockwise = 1UL << 10,
        MoveCounterClockwise = 1UL << 11,
        SelectOption = 1UL << 12,
        CloseMenu = 1UL << 13,
        MenuUp = 1UL << 14,
        MenuDown = 1UL << 15,
        ActOnColumn1 = 1UL << 16,
        ActOnColumn2 = 1UL << 17,
        ActOnColumn3 = 1UL << 18,
        ActOnColumn4 = 1UL << 19,
        ActOnColumn5 = 1UL << 20,
        ActOnColumn6 = 1UL << 21,
        ActOnColumn7 = 1UL << 22,
        MenuLeft = 1UL << 23,
        MenuRight = 1UL << 24,
        Change = 1UL << 25,
        ChangeHandicap = 1UL << 26,
        ChangeModifierKeyboard = 1UL << 27,
        JumpToTitle = 1UL << 28,
        KeyboardCloseMenu = 1UL << 29,
        NextWorld = 1UL << 30,
        PreviousWorld = 1UL << 31,
        OpenProfile = 1UL << 32,
        PageDown = 1UL << 33,
        PageEnd = 1UL << 34,
        PageHome = 1UL << 35,
        PageUp = 1UL << 36,
        Pause = 1UL << 37,
        SetReady = 1UL << 38,
        StartDropout = 1UL << 39,
        StopDropout = 1UL << 40,
        StopLongPause = 1UL << 41,
        SkipCutSceneIndex = 1UL << 42,
        OpenLeaderboardsStateB = 1UL << 43,

        /// <summary>Any one of the seven column flags.</summary>
        ActOnColumn = ActOnColumn1 | ActOnColumn2 | ActOnColumn3 | ActOnColumn4 | ActOnColumn5 | ActOnColumn6 | ActOnColumn7,

        // The names the Unity views give the actions above, by the buttons that send them.
        // The back button.
        Back = CloseMenu,
        Cancel = CloseMenu,
        menu_back = CloseMenu,
        MenuUI1 = CloseMenu,
        OpenHomeState = CloseMenu,
        UIRight = CloseMenu,

        // The controls screen looks up button glyphs by the first four; the touch reset button
        // sends DebugMode3.
        MoveUp = Fire,
        MoveLeft = MoveShipLeft,
        UIConfirm = SnapLeft,
        UIBackAlt = ResetPuzzle,
        DebugMode3 = ResetPuzzle,

        // Arrows.
        NavUp = MenuUp,
        UIUp = MenuUp,
        NavDown = MenuDown,
        UIDown = MenuDown,
        NavLeft = MenuLeft,
        Left = MenuLeft,
        NavRight = MenuRight,
        Right = MenuRight,

        // Confirm, continue and play.
        PuzzleUI0 = SelectOption,
        PuzzleUI23 = SelectOption,
        RotateCamera = SelectOption,
        MENU_2 = SelectOption,
        menu_reset = SelectOption,

        // Ready and start.
        UIStart = SetReady,
        UIProfile = SetReady,
        StartCutscene = SetReady,

        // Lobby and map buttons.
        PuzzleUI11 = NextWorld,
        PuzzleUI10 = PreviousWorld,
        UIX = Change,
        secondary_input = Change,
        UIGSignIn = ChangeHandicap,
        RightTrigger = Pause,
        UITabNext = Pause,
        RightBumper = OpenProfile,

        // Touching a column fires into it.
        Touch = Fire,
        TouchColumn1 = ActOnColumn1
    }
}
