namespace Bellalin.Common.Models.Matches
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Matches.States;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Simulations;

    /// <summary>
    /// One game of the current session: a board per seated player, played in rounds.
    /// </summary>
    public interface IMatch
    {
        /// <summary>The seated players, human or robot, in slot order.</summary>
        List<IPlayer> Players { get; }

        /// <summary>The players' boards, in the order of Players.</summary>
        List<ISimulation> Simulations { get; }

        MatchState MatchState { get; }

        /// <summary>The countdown shown before a round, or null when none runs.</summary>
        CountingDown CountingDown { get; }

        bool HasStarted { get; }

        /// <summary>False once the match is shut down and every board has left.</summary>
        bool IsActive { get; }

        bool IsStoryMode { get; }

        float GameSpeed { get; }

        AvatarType? ActiveAvatar { get; }

        StringId ModeName { get; }

        ISimulation GetSimulationFor(IPlayer player);

        /// <summary>The board played with the controller, or null.</summary>
        ISimulation GetSimulationFor(IController controller);

        void StartCountDown();

        void StartRound();

        void TogglePaused(bool isPaused);

        void Update(float elapsedTime);

        void UpdateWhenPaused(float elapsedTime);

        void Shutdown();
    }
}
