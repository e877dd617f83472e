/*
 * Defines what a match and the game states need from a session of players, whether local or
 * networked: its state, host, players and error, the calls that report rounds and games, and the
 * events that deliver actions and round changes back. In the local session, a call such as
 * StartGame or EnqueueMatchAction comes back to listeners through RoundChange or MatchAction.
 */
namespace Bellalin.Common.Models.Sessions
{
    using System;
    using System.Collections.Generic;

    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Matches;
    using Bellalin.Common.Models.Players;

    /// <summary>
    /// A group of players playing matches together, either on this machine only or over the
    /// network. The match and the game states talk to the players through it.
    /// </summary>
    public interface ISession
    {
        AvatarType? ActiveAvatar { get; }

        int ErrorCode { get; }

        string ErrorMessage { get; }

        bool FinishedEarly { get; }

        IPlayer Host { get; }

        /// <summary>
        /// The local session counts its post-game state as lobby too.
        /// </summary>
        bool InLobby { get; }

        bool IsLocal { get; }

        bool IsLocalPlayerHost { get; }

        bool IsSessionConnected { get; }

        int NumberOfNetworkPlayers { get; }

        List<IPlayer> Players { get; }

        SessionPrivacy SessionPrivacy { get; set; }

        SessionState SessionState { get; }

        bool ShouldPromptBeforeLeaving { get; }

        bool ShowStatsPostGame { get; }

        bool TreatBotSlotsAsClosed { get; set; }

        event EventHandler<MatchActionEventArgs> MatchAction;

        event EventHandler<RoundChangeEventArgs> RoundChange;

        bool AddLocalPlayer(IController controller);

        /// <summary>
        /// The local session drops actions unless a game is running.
        /// </summary>
        void EnqueueMatchAction(MatchAction matchAction);

        void LocalGameEnded(IPlayer winner);

        /// <summary>
        /// With gameTimeEnded and a RoundChange listener, the local session raises only GameOver,
        /// and the listener ends the game through LocalGameEnded.
        /// </summary>
        void LocalRoundEnded(IPlayer winner, byte taunt, bool gameTimeEnded);

        void LocalRoundStarted();

        void MoveSimulation(IPlayer player, bool moveRight);

        void ReturnToLobby();

        void StartGame();

        void Update(float elapsedTime);
    }
}
