namespace Bellalin.Common.Models.Matches
{
    using Bellalin.Common.Models.Achievements;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Replays;
    using Bellalin.Common.Models.Sessions;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Simulations;
    using Bellalin.Common.Models.Sounds;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// Makes matches with the game's settings, boards, sound and the scoreboard service their
    /// high scores go to. Replays and the overlay are handled by the lobby and playing states.
    /// </summary>
    public sealed class MatchFactory : IMatchFactory
    {
        private readonly ISettings settings;
        private readonly ISimulationFactory simulationFactory;
        private readonly IScoreboardService scoreboardService;
        private readonly ISoundPlayer soundPlayer;
        private readonly IEventTracker eventTracker;

        public MatchFactory(ISettings settings, ISimulationFactory simulationFactory, IScoreboardService scoreboardService, ISoundPlayer soundPlayer, IPlatformOverlay platformOverlay, IRecordingRepository recordingRepository, IEventTracker eventTracker)
        {
            this.settings = settings;
            this.simulationFactory = simulationFactory;
            this.scoreboardService = scoreboardService;
            this.soundPlayer = soundPlayer;
            this.eventTracker = eventTracker;
        }

        public IMatch CreateMatch(ISession session)
        {
            return new Match(session, this.settings, this.simulationFactory, this.scoreboardService, this.soundPlayer, this.eventTracker);
        }
    }
}
