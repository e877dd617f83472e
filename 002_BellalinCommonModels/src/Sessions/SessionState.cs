namespace Bellalin.Common.Models.Sessions
{
    /// <summary>
    /// Where a session stands, from connecting through lobby, game and post-game, or why it
    /// failed. Presence data sends it as one byte.
    /// </summary>
    public enum SessionState
    {
        None,
        Connecting,
        Loading,
        SearchingForOpponent,
        SearchingForBoard,
        Collecting,
        Competing,
        WaitingOnOpponent,
        AgreeToStartRematch,
        MakingRematchRequest,
        VerifyingRematchRequest,
        RematchPending,
        RematchFinding,
        SessionStart,
        InLobby,
        InGame,
        InPostGame,
        Error,
        ErrorBanned,
        ErrorBooted,
        ErrorDoesNotExist,
        ErrorForcedOutOfSessionToJoinInvite,
        ErrorFull,
        ErrorNoNetworkConnectivity,
        ErrorNotAllowed,
        ErrorSuspended,
        ErrorWrongVersion
    }
}
