namespace Bellalin.Common.Models.Matches
{
    using System;
    using System.Collections.Generic;
    using Bellalin.Common.Models.Achievements;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Lobby;
    using Bellalin.Common.Models.Matches.States;
    using Bellalin.Common.Models.Matches.Targeters;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Sessions;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Simulations;
    using Bellalin.Common.Models.Sounds;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// Plays the session's game: one board per seat (an empty seat's waits for a player), rounds
    /// started after an optional countdown, and the results reported to the session, which
    /// decides whether the next round or the end of the game follows. In a mode with a
    /// leaderboard, a lone player's score goes to its board when a round ends.
    /// </summary>
    public sealed class Match : IMatch
    {
        /// <summary>Seconds between the end of a round and the start of the next.</summary>
        private const float TimeBetweenRounds = 2.0f;

        private readonly ISession session;
        private readonly ISettings settings;
        private readonly ISoundPlayer soundPlayer;
        private readonly IEventTracker eventTracker;
        private readonly ISimulationTargeter targeter;
        private readonly ScoreKeeper scoreKeeper;
        private bool isShutdown;
        private float timeUntilNextRound;
        private bool boardsRestarted;

        public Match(ISession session, ISettings settings, ISimulationFactory simulationFactory, IScoreboardService scoreboardService, ISoundPlayer soundPlayer, IEventTracker eventTracker)
        {
            this.session = session;
            this.settings = settings;
            this.soundPlayer = soundPlayer;
            this.eventTracker = eventTracker;
            this.targeter = SimulationTargeterFactory.GetSimulationTargeter(settings);
            this.Players = new List<IPlayer>();
            this.Simulations = new List<ISimulation>();
            this.MatchState = MatchState.WaitingToStart;
            if (settings.MatchModeSettings.ShowScoreboard)
            {
                // The board the lobby shows and brags about after the round.
                this.scoreKeeper = new ScoreKeeper(scoreboardService, Configuring.CalculateScoreboardId(settings));
            }

            // Every seat gets a board, empty ones too (they wait for a player), so the boards
            // line up with the session's players.
            foreach (IPlayer player in session.Players)
            {
                ISimulation simulation = simulationFactory.Create(player, 0f, null, false, player.Slot, false, 0);
                simulation.Setup();
                this.Players.Add(player);
                this.Simulations.Add(simulation);
                simulation.Defeated += this.OnDefeated;
                simulation.Emptied += this.OnEmptied;
                simulation.PatternComplete += this.OnPatternComplete;
                simulation.PuzzleSegmentRemoved += this.OnPuzzleSegmentRemoved;
            }

            session.RoundChange += this.OnRoundChange;
            session.MatchAction += this.OnMatchAction;
        }

        public List<IPlayer> Players { get; private set; }

        public List<ISimulation> Simulations { get; private set; }

        public MatchState MatchState { get; private set; }

        public CountingDown CountingDown { get; private set; }

        public bool HasStarted { get; private set; }

        public bool IsActive
        {
            get
            {
                if (!this.isShutdown)
                {
                    return true;
                }

                foreach (ISimulation simulation in this.Simulations)
                {
                    if (simulation.IsActive)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsStoryMode
        {
            get { return this.settings.MatchModeSettings.ModeType.IsStoryMode(); }
        }

        /// <summary>
        /// A match of robots only runs at the attract speed-up; any human player keeps it at 1.
        /// </summary>
        public float GameSpeed
        {
            get
            {
                foreach (IPlayer player in this.Players)
                {
                    if (player.IsHuman)
                    {
                        return 1f;
                    }
                }

                return this.Players.Count > 0 ? this.settings.MatchSettings.RobotsOnlySpeedUp : 1f;
            }
        }

        public AvatarType? ActiveAvatar
        {
            get { return this.session.ActiveAvatar; }
        }

        public StringId ModeName
        {
            get { return this.settings.MatchModeSettings.ModeName; }
        }

        public ISimulation GetSimulationFor(IPlayer player)
        {
            int index = this.Players.IndexOf(player);
            return index >= 0 ? this.Simulations[index] : null;
        }

        public ISimulation GetSimulationFor(IController controller)
        {
            foreach (ISimulation simulation in this.Simulations)
            {
                if (simulation.Player.LocalController != null && simulation.Player.LocalController.Equals(controller))
                {
                    return simulation;
                }
            }

            return null;
        }

        public void StartCountDown()
        {
            this.MatchState = MatchState.CountingDown;
            this.CountingDown = new CountingDown(this.soundPlayer);
            foreach (ISimulation simulation in this.Simulations)
            {
                simulation.OnCountDownStarted();
            }
        }

        public void StartRound()
        {
            this.CountingDown = null;
            this.MatchState = MatchState.Playing;
            this.HasStarted = true;
            this.session.LocalRoundStarted();
            if (this.scoreKeeper != null)
            {
                // The round's score is the mode's primary stat; a mode that keeps no best of its
                // own (Marathon) has the round's score stand for it.
                MatchModeSettings mode = this.settings.MatchModeSettings;
                this.scoreKeeper.StartRound(this.Players, mode.HighscoreStat ?? mode.PrimaryStat, mode.PrimaryStat);
            }

            foreach (ISimulation simulation in this.Simulations)
            {
                simulation.Start(this.Players);
            }
        }

        public void TogglePaused(bool isPaused)
        {
            foreach (ISimulation simulation in this.Simulations)
            {
                simulation.TogglePaused(isPaused);
            }
        }

        public void Update(float elapsedTime)
        {
            float gameTime = elapsedTime * this.GameSpeed;

            switch (this.MatchState)
            {
                case MatchState.CountingDown:
                    this.CountingDown.Update(elapsedTime);
                    this.UpdateWhenPaused(elapsedTime);
                    if (this.CountingDown.IsFinished)
                    {
                        this.StartRound();
                    }

                    return;
                case MatchState.RoundOver:
                    this.UpdateSimulations(gameTime);
                    this.timeUntilNextRound -= elapsedTime;
                    if (this.timeUntilNextRound <= 0 && !this.boardsRestarted)
                    {
                        // The boards clear themselves (an animation of their own) before they are
                        // set up for the next round.
                        this.boardsRestarted = true;
                        this.RestartBoards();
                    }
                    else if (this.boardsRestarted && this.Simulations.TrueForAll(s => s.SubState == null))
                    {
                        this.boardsRestarted = false;
                        foreach (ISimulation simulation in this.Simulations)
                        {
                            simulation.Setup();
                        }

                        if (this.settings.MatchModeSettings.ShowCountdown)
                        {
                            this.StartCountDown();
                        }
                        else
                        {
                            this.StartRound();
                        }
                    }

                    return;
                default:
                    this.UpdateSimulations(gameTime);
                    break;
            }

            if (this.MatchState == MatchState.Playing && !this.isShutdown)
            {
                this.CheckForRoundEnd();
            }
        }

        public void UpdateWhenPaused(float elapsedTime)
        {
            foreach (ISimulation simulation in this.Simulations)
            {
                simulation.UpdateWhenPaused(elapsedTime);
            }
        }

        /// <summary>
        /// Stops listening to the session and sends the boards off; Versus keeps updating the match
        /// until IsActive turns false.
        /// </summary>
        public void Shutdown()
        {
            if (this.isShutdown)
            {
                return;
            }

            this.isShutdown = true;
            this.CountingDown = null;
            if (this.scoreKeeper != null)
            {
                this.scoreKeeper.Dispose();
            }

            this.session.RoundChange -= this.OnRoundChange;
            this.session.MatchAction -= this.OnMatchAction;
            foreach (ISimulation simulation in this.Simulations)
            {
                simulation.Defeated -= this.OnDefeated;
                simulation.Emptied -= this.OnEmptied;
                simulation.PatternComplete -= this.OnPatternComplete;
                simulation.PuzzleSegmentRemoved -= this.OnPuzzleSegmentRemoved;
                simulation.Shutdown(true);
            }
        }

        private void UpdateSimulations(float elapsedTime)
        {
            foreach (ISimulation simulation in this.Simulations)
            {
                // Each board's brain (controller, robot) acts before its board moves on.
                if (simulation.Player.Brain != null)
                {
                    simulation.Player.Brain.Think(elapsedTime);
                }

                simulation.Update(elapsedTime, this.Players);
            }
        }

        /// <summary>
        /// A board that has reached the score to win ends the game. With several seated boards the
        /// round ends when at most one is still playing, won by that one (in a story level, a boss
        /// battle, that round is the game); a lone board that is defeated ends the game with no
        /// winner.
        /// </summary>
        private void CheckForRoundEnd()
        {
            foreach (ISimulation simulation in this.Simulations)
            {
                if (simulation.HasWonGame && simulation.CanConsiderForRankings)
                {
                    this.EndRound(simulation.Player, true);
                    return;
                }
            }

            int seated = 0;
            int playing = 0;
            ISimulation survivor = null;
            foreach (ISimulation simulation in this.Simulations)
            {
                if (!simulation.Player.PlayerType.IsHumanOrRobot())
                {
                    continue;
                }

                seated++;
                if (simulation.SimulationState != SimulationState.Defeated)
                {
                    playing++;
                    survivor = simulation;
                }
            }

            if (seated > 1)
            {
                if (playing <= 1)
                {
                    // The round's win counts before the game's end is judged.
                    IPlayer winner = survivor != null ? survivor.Player : null;
                    if (survivor != null)
                    {
                        survivor.Player.Stats.Increment(this.settings.MatchModeSettings.VictoryStat);
                    }

                    this.EndRound(winner, (survivor != null && survivor.HasWonGame) || this.IsStoryMode);
                }
            }
            else if (seated == 1 && playing == 0)
            {
                this.EndRound(null, true);
            }
        }

        private void EndRound(IPlayer winner, bool gameOver)
        {
            this.MatchState = gameOver ? MatchState.GameOver : MatchState.RoundOver;
            this.timeUntilNextRound = TimeBetweenRounds;
            this.MarkResults(winner, gameOver);
            if (this.scoreKeeper != null)
            {
                this.scoreKeeper.StopRound(this.Simulations[0].ElapsedPlayTime);
            }

            this.session.LocalRoundEnded(winner, 0, gameOver);
        }

        private void RestartBoards()
        {
            foreach (ISimulation simulation in this.Simulations)
            {
                simulation.Restart(true, false, this.Players);
            }
        }

        private void OnRoundChange(object sender, RoundChangeEventArgs e)
        {
            switch (e.RoundChangeType)
            {
                case RoundChangeType.GameStart:
                    this.HasStarted = false;
                    this.MatchState = MatchState.WaitingToStart;
                    break;
                case RoundChangeType.RoundOver:
                    if (this.MatchState != MatchState.RoundOver)
                    {
                        this.MatchState = MatchState.RoundOver;
                        this.timeUntilNextRound = TimeBetweenRounds;
                    }

                    break;
                case RoundChangeType.GameOver:
                    if (this.MatchState == MatchState.GameOver && !this.HasStarted)
                    {
                        break;
                    }

                    this.MatchState = MatchState.GameOver;
                    this.HasStarted = false;
                    this.ReportGameEnd(e.Winner);
                    this.session.LocalGameEnded(e.Winner);
                    break;
            }
        }

        /// <summary>
        /// The round's winner is marked as victor (dancing when the game is won) and every other
        /// board as loser.
        /// </summary>
        private void MarkResults(IPlayer winner, bool gameOver)
        {
            if (winner == null)
            {
                return;
            }

            foreach (ISimulation simulation in this.Simulations)
            {
                if (simulation.Player == winner)
                {
                    simulation.MarkAsVictor(gameOver, this.Simulations.Count > 1);
                }
                else if (simulation.Player.PlayerType.IsHumanOrRobot())
                {
                    simulation.MarkAsLoser();
                }
            }
        }

        private void ReportGameEnd(IPlayer winner)
        {
            if (this.eventTracker == null || this.Simulations.Count < 2)
            {
                return;
            }

            foreach (ISimulation simulation in this.Simulations)
            {
                if (simulation.Player.IsHuman && simulation.Player.Profile != null)
                {
                    this.eventTracker.MultiplayerMatchEnd(simulation.Player.Profile.PlayerId, simulation.Player == winner, this.settings.MatchModeSettings.ModeType, 0, this.session.NumberOfNetworkPlayers, 0);
                }
            }
        }

        /// <summary>Carries out the actions the session passes on for the boards.</summary>
        private void OnMatchAction(object sender, MatchActionEventArgs e)
        {
            MatchAction action = e.MatchAction;
            ISimulation target = action.TargetPlayer != null ? this.GetSimulationFor(action.TargetPlayer) : null;
            ISimulation source = action.SourcePlayer != null ? this.GetSimulationFor(action.SourcePlayer) : null;
            switch (action.MatchActionType)
            {
                case MatchActionType.AddRow:
                    if (target != null && target.CanAddRows)
                    {
                        // A board in play takes the row at once, as a respawning one does with
                        // the rows it queued.
                        if (target.SimulationState == SimulationState.Playing)
                        {
                            target.AddRow(null, 255);
                        }
                        else
                        {
                            target.AddPendingRow();
                        }
                    }

                    break;
                case MatchActionType.AddPuzzleSegment:
                    if (target != null)
                    {
                        target.AddNextPuzzleSegment(true);
                    }

                    break;
                case MatchActionType.Defeat:
                    if (source != null)
                    {
                        source.Stop(RestartReason.PlayerDropped);
                        source.RaiseDefeated();
                    }

                    break;
                case MatchActionType.DefeatAll:
                    foreach (ISimulation simulation in this.Simulations)
                    {
                        if (simulation != source)
                        {
                            simulation.Stop(RestartReason.PlayerDropped);
                        }
                    }

                    break;
                case MatchActionType.HasData:
                    if (target != null)
                    {
                        target.HasData(true, this.Players);
                    }

                    break;
                case MatchActionType.ShowSimulation:
                    if (target != null)
                    {
                        target.Show();
                    }

                    break;
            }
        }

        /// <summary>A completed pattern sends a row to each board the mode's targeter picks.</summary>
        private void OnPatternComplete(object sender, EventArgs e)
        {
            ISimulation source = (ISimulation)sender;
            if (this.Simulations.Count < 2 || this.settings.MatchModeSettings.ModeType.IsStoryMode())
            {
                return;
            }

            foreach (IPlayer target in this.targeter.GetTargets(source.Player, this.Players))
            {
                this.session.EnqueueMatchAction(new MatchAction(MatchActionType.AddRow, 0u, null, null, source.Player, target, 0, 0));
            }
        }

        /// <summary>A solved puzzle segment asks the session for the next one.</summary>
        private void OnPuzzleSegmentRemoved(object sender, EventArgs e)
        {
            ISimulation source = (ISimulation)sender;
            this.session.EnqueueMatchAction(new MatchAction(MatchActionType.AddPuzzleSegment, 0u, null, null, source.Player, source.Player, 0, 0));
        }

        private void OnDefeated(object sender, EventArgs e)
        {
            if (this.MatchState == MatchState.Playing)
            {
                this.CheckForRoundEnd();
            }
        }

        /// <summary>
        /// An emptied board wins a puzzle round for its player: alone or in a story level (a boss
        /// battle), that ends the game; against others, the round counts as a win and the game ends
        /// once the wins reach the score to win.
        /// </summary>
        private void OnEmptied(object sender, EventArgs e)
        {
            ISimulation source = (ISimulation)sender;
            if (this.eventTracker != null && source.Player.Profile != null)
            {
                this.eventTracker.BoardEmptied(source.Player.Profile.PlayerId, this.settings.MatchModeSettings.ModeType);
            }

            if (this.MatchState == MatchState.Playing && source.IsPuzzleMode)
            {
                int seated = 0;
                foreach (ISimulation simulation in this.Simulations)
                {
                    if (simulation.Player.PlayerType.IsHumanOrRobot())
                    {
                        seated++;
                    }
                }

                if (seated > 1)
                {
                    source.Player.Stats.Increment(this.settings.MatchModeSettings.VictoryStat);
                    this.EndRound(source.Player, source.HasWonGame || this.IsStoryMode);
                }
                else
                {
                    // A solo puzzle emptied is the player's win.
                    source.Player.Stats.Increment(this.settings.MatchModeSettings.VictoryStat);
                    this.EndRound(source.Player, true);
                }
            }
        }
    }
}
