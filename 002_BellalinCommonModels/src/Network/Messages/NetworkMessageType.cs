namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// The kind of a network message; sent as the message's first byte (and, plus one, as its
    /// trailing guard).
    /// </summary>
    public enum NetworkMessageType
    {
        // Messages between the machines of a session.
        GameState,
        LobbyState,
        SettingsChange,
        SlotChange,
        MatchAction,
        RemoveProfile,
        PlayerOutOfSync,
        Introduction,
        IntroductionWithData,
        InputWindow,
        InputWindowWithVoiceData,
        InputWindowWithGameState,
        InputWindowWithVoiceDataAndGameState,
        InputWindowWithStats,
        StateWindow,
        StateWindowWithVoiceData,
        VoiceData,

        // Messages between the game and the session service.
        NetworkCreateSession,
        NetworkJoinSession,
        NetworkLeaveSession,
        NetworkSessionConnected,
        NetworkSessionDisconnected,
        NetworkSessionDataChange,
        NetworkSessionHostChange,
        NetworkSessionMemberChange,
        NetworkSessionRankChange,
        NetworkPlayerConnected,
        NetworkPlayerDisconnected,
        NetworkPlayerDataChange,
        NetworkPresenceChange,
        NetworkChatStart,
        NetworkChatAddPlayer,
        NetworkChatRemovePlayer,
        NetworkChatPlayerIsTalking,
        NetworkChatPlayerIsQuiet,
        NetworkChatPlayerIsMuted,
        EventGameStart,
        EventGameStop,
        QuerySessions,
        AddScore,
        QueryScores,
        QueryScoresCancel,
        QueryScoreboards,
        NetworkScoreList,
        ScoreboardStart,
        SubmitFeedback,

        // Messages of the platform's own match protocol.
        AttachResult,
        BlockResult,
        BombAccept,
        Checkpoint,
        ControllerActive,
        ControllerActiveRequest,
        ControllerFocusRequest,
        ControllerFocusResult,
        GameObjective,
        GameReady,
        GemResult,
        GoalResult,
        InitialBoard,
        LevelInit,
        PlayerAssign,
        PlayerInit,
        QueueBomb,
        RegularResult,
        SpawnMatch,
        SwapRequest,
        SwapResult,
        TilesCleared,
        Update
    }
}
