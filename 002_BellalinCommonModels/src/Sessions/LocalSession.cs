namespace Bellalin.Common.Models.Sessions
{
    using System;
    using System.Collections.Generic;

    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Matches;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.PuzzleMode.Worlds;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// The session of solo, arcade, attract and local multiplayer games: every player sits at this
    /// machine, which is always the host. Rounds, winners, lobby moves and match actions take
    /// effect at once, with no messages.
    /// </summary>
    public class LocalSession : ISession, IDisposable
    {
        public LocalSession(ISettings settings, IController hostController, IPlayerFactory playerFactory, IPlayerProfileFactory profileFactory)
        {
            this.settings = settings;
            this.playerFactory = playerFactory;
            this.profileFactory = profileFactory;
            this.players = new List<IPlayer>();

            IPlayerProfile primaryProfile = profileFactory.ProfileManager.PrimaryProfile;
            for (int i = 0; i < settings.MatchPlayerSettings.MaxPlayers; i++)
            {
                IPlayer player;
                PlayerType? bossBattleSeat = BossBattleSeat(settings.MatchModeSettings as BossBattleSettings, i);
                // The host sits in the first slot, or in a boss battle where it lines up the local
                // player. The null controller (attract mode) seats no one, so every slot starts
                // without a human there.
                if (bossBattleSeat.HasValue ? bossBattleSeat == PlayerType.Local : i == 0 && hostController.Id != ControllerId.None)
                {
                    player = playerFactory.Create(primaryProfile, PlayerType.Local, hostController);
                    this.hostPlayer = player;
                }
                else
                {
                    // A boss battle seats its bosses; elsewhere the robots the host chose last
                    // time come back in their slots. Any other slot starts empty.
                    PlayerType playerType = bossBattleSeat ?? PlayerType.None;
                    if (!bossBattleSeat.HasValue && primaryProfile != null && primaryProfile.DefaultPlayerTypes != null && i < primaryProfile.DefaultPlayerTypes.Length && primaryProfile.DefaultPlayerTypes[i].IsRobot())
                    {
                        playerType = primaryProfile.DefaultPlayerTypes[i];
                    }

                    player = playerFactory.Create(null, playerType, NullController.Instance);
                }

                player.Slot = i;
                this.players.Add(player);
            }

            this.hostPlayer = this.hostPlayer ?? (this.players.Count > 0 ? this.players[0] : null);
            // A local session is in its lobby from the start.
            this.SessionState = SessionState.InLobby;
        }

        public event EventHandler<MatchActionEventArgs> MatchAction;

        public event EventHandler<RoundChangeEventArgs> RoundChange;

        public AvatarType? ActiveAvatar { get; private set; }

        /// <summary>
        /// A local session has no connection to lose, so it never has an error.
        /// </summary>
        public int ErrorCode
        {
            get { return 0; }
        }

        public string ErrorMessage
        {
            get { return null; }
        }

        public bool FinishedEarly { get; private set; }

        public IPlayer Host
        {
            get { return this.hostPlayer; }
        }

        public bool InLobby
        {
            get { return this.SessionState == SessionState.InLobby || this.SessionState == SessionState.InPostGame; }
        }

        public bool IsLocal
        {
            get { return true; }
        }

        public bool IsLocalPlayerHost
        {
            get { return true; }
        }

        public bool IsSessionConnected
        {
            get { return true; }
        }

        public int NumberOfNetworkPlayers
        {
            get { return 0; }
        }

        public List<IPlayer> Players
        {
            get { return this.players; }
        }

        /// <summary>
        /// Only network sessions are found by others, so the privacy is kept but changes nothing.
        /// </summary>
        public SessionPrivacy SessionPrivacy { get; set; }

        public SessionState SessionState { get; private set; }

        /// <summary>
        /// With only local players there is nobody to keep from leaving.
        /// </summary>
        public bool ShouldPromptBeforeLeaving
        {
            get { return false; }
        }

        public bool ShowStatsPostGame { get; private set; }

        /// <summary>
        /// Only network slots can be closed to robots, so the flag is kept but changes nothing.
        /// </summary>
        public bool TreatBotSlotsAsClosed { get; set; }

        /// <summary>
        /// Seats a guest at the controller in the first closed or empty slot, or else in place of
        /// the first robot. False when the controller already plays or no slot is free.
        /// </summary>
        public bool AddLocalPlayer(IController controller)
        {
            if (controller.Id == ControllerId.Network || controller.Id == ControllerId.None)
            {
                return false;
            }

            uint localPlayers = 0;
            foreach (IPlayer player in this.players)
            {
                if (player.PlayerType == PlayerType.Local)
                {
                    if (player.LocalController.Equals(controller))
                    {
                        return false;
                    }

                    localPlayers++;
                }
            }

            int slot = this.FindSlot(PlayerType.Closed);
            if (slot == -1)
            {
                slot = this.FindSlot(PlayerType.None);
            }

            for (int i = 0; slot == -1 && i < this.players.Count; i++)
            {
                if (this.players[i].PlayerType.IsRobot())
                {
                    slot = i;
                }
            }

            if (slot == -1)
            {
                return false;
            }

            IPlayerProfile guestProfile = this.profileFactory.CreateProfile(PlayerType.Local);
            guestProfile.UpdateName(this.profileFactory.ProfileManager.PrimaryProfile.Name);
            // Guests are numbered after the local players already seated, so with the host alone
            // the first guest is 2.
            guestProfile.GuestId = localPlayers + 1u;

            IPlayer guest = this.playerFactory.Create(guestProfile, PlayerType.Local, controller);
            guest.Slot = slot;
            this.players[slot] = guest;
            // In attract mode nobody hosted yet, so the first guest becomes the host.
            if (this.hostPlayer == null || this.hostPlayer.PlayerType != PlayerType.Local)
            {
                this.hostPlayer = guest;
            }

            return true;
        }

        /// <summary>
        /// Every board is on this machine, so an action is passed to the match at once while a
        /// game runs.
        /// </summary>
        public void EnqueueMatchAction(MatchAction matchAction)
        {
            if (this.SessionState == SessionState.InGame && this.MatchAction != null)
            {
                this.MatchAction(this, new MatchActionEventArgs(matchAction, this.roundId));
            }
        }

        public void LocalGameEnded(IPlayer winner)
        {
            if (this.SessionState == SessionState.InGame)
            {
                this.EndRound(winner, 0, true);
            }
        }

        /// <summary>
        /// As for the host of a network session: when the game time ended and someone listens,
        /// only GameOver is raised, and the listener ends the game through LocalGameEnded.
        /// </summary>
        public void LocalRoundEnded(IPlayer winner, byte taunt, bool gameTimeEnded)
        {
            if (gameTimeEnded && this.RoundChange != null)
            {
                this.RoundChange(this, new RoundChangeEventArgs(RoundChangeType.GameOver, winner, taunt, this.roundId));
                return;
            }

            this.EndRound(winner, taunt, gameTimeEnded);
        }

        public void LocalRoundStarted()
        {
            this.settings.RoundSettings.ElapsedTime = 0f;
            this.ShowStatsPostGame = true;
        }

        /// <summary>
        /// Moves the player to the next free slot to the right or left in the lobby and raises
        /// SwapSimulations; the event is raised even when nothing moved, with no target.
        /// </summary>
        public void MoveSimulation(IPlayer player, bool moveRight)
        {
            IPlayer swappedPlayer = null;
            int index = this.players.IndexOf(player);
            if (this.InLobby && index >= 0)
            {
                int direction = moveRight ? 1 : -1;
                int target = index;
                do
                {
                    target = (target + direction + this.players.Count) % this.players.Count;
                }
                while (target != index && this.players[target].PlayerTypeForDisplay.IsHumanOrRobot());

                if (target != index)
                {
                    swappedPlayer = this.players[target];
                    this.players[target] = player;
                    this.players[index] = swappedPlayer;
                    player.Slot = target;
                    swappedPlayer.Slot = index;
                }
            }

            if (this.MatchAction != null)
            {
                MatchAction swapAction = new MatchAction(MatchActionType.SwapSimulations, 0u, null, null, player, swappedPlayer, 0, 0);
                this.MatchAction(this, new MatchActionEventArgs(swapAction, this.roundId));
            }
        }

        public void ReturnToLobby()
        {
            if (this.SessionState == SessionState.InGame)
            {
                // Stopping a running game clears the result and counts as finishing early.
                this.ActiveAvatar = null;
                this.roundId++;
                this.FinishedEarly = true;
                this.UpdateToLobby();
            }
            else if (this.SessionState == SessionState.InPostGame)
            {
                this.UpdateToLobby();
            }

            this.ShowStatsPostGame = false;
        }

        public void StartGame()
        {
            if (!this.InLobby)
            {
                return;
            }

            foreach (IPlayer player in this.players)
            {
                player.Stats.ResetMatchStats();
                player.Stats.ResetRoundStats();
            }

            this.roundId++;
            this.SessionState = SessionState.InGame;
            this.FinishedEarly = false;
            this.StampProfiles();

            if (this.RoundChange != null)
            {
                this.RoundChange(this, new RoundChangeEventArgs(RoundChangeType.GameStart, null, 0, this.roundId));
            }
        }

        /// <summary>
        /// The session keeps the clock of the round being played. In the lobby the game starts
        /// once every human at this machine is ready, as the host of a network session starts it.
        /// </summary>
        public void Update(float elapsedTime)
        {
            this.settings.RoundSettings.ElapsedTime += elapsedTime;
            if (this.SessionState == SessionState.InLobby && this.AreAllHumansReady())
            {
                this.StartGame();
            }
        }

        public void Dispose()
        {
            this.MatchAction = null;
            this.RoundChange = null;
        }

        /// <summary>
        /// Ends the round, or the game when the game time ended. A game with a winner stays in
        /// post-game for the victory dance; without one, or with nobody listening, it goes back
        /// to the lobby at once.
        /// </summary>
        private void EndRound(IPlayer winner, byte taunt, bool gameTimeEnded)
        {
            this.ActiveAvatar = winner != null ? (AvatarType?)winner.AvatarType : null;
            this.roundId++;
            if (!gameTimeEnded)
            {
                if (this.RoundChange != null)
                {
                    this.RoundChange(this, new RoundChangeEventArgs(RoundChangeType.RoundOver, winner, taunt, this.roundId));
                }

                return;
            }

            if (winner != null && this.RoundChange != null)
            {
                this.SessionState = SessionState.InPostGame;
                this.RoundChange(this, new RoundChangeEventArgs(RoundChangeType.GameOver, winner, taunt, this.roundId));
                return;
            }

            this.FinishedEarly = true;
            this.UpdateToLobby();
        }

        /// <summary>
        /// Back in the lobby every human confirms again.
        /// </summary>
        private void UpdateToLobby()
        {
            this.SessionState = SessionState.InLobby;
            foreach (IPlayer player in this.players)
            {
                if (player.IsHuman)
                {
                    player.Unconfirm();
                }
            }

            this.StampProfiles();
        }

        /// <summary>
        /// As the network session stamps its profiles with its state tick, each change between
        /// lobby and game stamps them with the round id: a profile saves once per tick, so what was
        /// changed since (a level's clear, an attempt, stats) is saved again.
        /// </summary>
        private void StampProfiles()
        {
            foreach (IPlayer player in this.players)
            {
                if (player.Profile != null)
                {
                    player.Profile.LastTick = (uint)this.roundId;
                }
            }
        }

        /// <summary>
        /// Robots wait on nobody; a lobby with no human (attract mode) never starts by itself.
        /// </summary>
        private bool AreAllHumansReady()
        {
            bool anyHuman = false;
            foreach (IPlayer player in this.players)
            {
                if (player.IsHuman)
                {
                    anyHuman = true;
                    if (player.PlayerState != PlayerState.Ready)
                    {
                        return false;
                    }
                }
            }

            return anyHuman;
        }

        /// <summary>
        /// The player type that a boss battle lines up in a slot (None where it lines up nobody), or
        /// null outside boss battles.
        /// </summary>
        private static PlayerType? BossBattleSeat(BossBattleSettings bossBattle, int slot)
        {
            if (bossBattle == null)
            {
                return null;
            }

            int index = slot - bossBattle.SlotOffset;
            return index >= 0 && index < bossBattle.PlayerTypes.Length ? bossBattle.PlayerTypes[index] ?? PlayerType.None : PlayerType.None;
        }

        private int FindSlot(PlayerType playerType)
        {
            for (int i = 0; i < this.players.Count; i++)
            {
                if (this.players[i].PlayerType == playerType)
                {
                    return i;
                }
            }

            return -1;
        }

        private readonly ISettings settings;
        private readonly IPlayerFactory playerFactory;
        private readonly IPlayerProfileFactory profileFactory;
        private readonly List<IPlayer> players;
        private IPlayer hostPlayer;
        private int roundId;
    }
}
