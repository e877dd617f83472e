namespace Bellalin.Common.Models.Lobby
{
    using Bellalin.Common.Models.DancingAvatars;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Medals;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// One seat of the lobby: its player, the results of the last game (place, medals), and
    /// where the player is in the lobby (results, avatar choice, active, confirmed).
    /// </summary>
    public sealed class SimulationToConfigure : LobbySlotBase
    {
        private ConfiguringState state;

        public SimulationToConfigure(
            IPlayer player,
            ConfiguringState state,
            PedestalType? pedestalType,
            bool showStats,
            bool isLastPlace,
            IMedal[] medals,
            int numberOfHumanPlayers,
            ISettings settings,
            AvatarSelector avatarSelector,
            float medalMultiplier)
            : base(LobbySlotType.Avatar, StringId.Null, player.Profile, player.LocalController, player.Challenges, settings, player.Slot)
        {
            this.Player = player;
            this.state = state;
            this.PedestalType = pedestalType;
            this.ShowStats = showStats;
            this.IsLastPlace = isLastPlace;
            this.Medals = medals;
            this.NumberOfHumanPlayers = numberOfHumanPlayers;
            this.AvatarSelector = avatarSelector;
            this.MedalMultiplier = medalMultiplier;
            this.CanChangeAvatar = true;
        }

        public IPlayer Player { get; private set; }

        /// <summary>The seat's current profile; it changes when another player takes the seat.</summary>
        public new IPlayerProfile Profile
        {
            get { return this.Player.Profile; }
        }

        public new IController Controller
        {
            get { return this.Player.LocalController; }
        }

        public new int Slot
        {
            get { return this.Player.Slot; }
        }

        public PlayerType PlayerTypeForDisplay
        {
            get { return this.Player.PlayerTypeForDisplay; }
        }

        public PlayerState PlayerState
        {
            get { return this.Player.PlayerState; }
        }

        /// <summary>The podium place of the last game, null when nobody placed.</summary>
        public PedestalType? PedestalType { get; private set; }

        /// <summary>Whether the last game's stats are shown for this seat.</summary>
        public bool ShowStats { get; private set; }

        public bool IsLastPlace { get; private set; }

        /// <summary>The medals the player earned in the last game.</summary>
        public IMedal[] Medals { get; private set; }

        public float MedalMultiplier { get; private set; }

        public int NumberOfHumanPlayers { get; private set; }

        public AvatarSelector AvatarSelector { get; private set; }

        /// <summary>Seconds the seat still shakes after a refused change.</summary>
        public float TimeToShake { get; set; }

        /// <summary>How many challenges hold the handicap at its highest, so it cannot be reset.</summary>
        public int HandicapLocks { get; set; }

        public ConfiguringState CurrentConfiguringState
        {
            get
            {
                if (this.state == ConfiguringState.ShowingAvatarSelection)
                {
                    return this.state;
                }

                return this.Player.PlayerState == PlayerState.Ready ? ConfiguringState.Ready : this.state;
            }
        }

        /// <summary>Whether the seat's player may change avatar and seat; the lobby clears it while a seat moves.</summary>
        public bool CanChangeAvatar { get; set; }

        public bool IsSinglePlayer
        {
            get { return !this.Settings.MatchPlayerSettings.IsMultiplayer; }
        }

        public bool IsStoryMode
        {
            get { return this.Settings.MatchModeSettings.ModeType.IsStoryMode(); }
        }

        public bool IsInfinipuzzle
        {
            get { return this.Settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzle; }
        }

        public StatType[] LobbyStats
        {
            get { return this.Settings.MatchModeSettings.LobbyStats; }
        }

        public bool SupportsLeaderboard
        {
            get { return this.Settings.MatchModeSettings.ScoreboardId.HasValue && this.Settings.GameServiceSettings.AllowLeaderboardsDynamicallyPlumbed; }
        }

        public PlatformServicesType PlatformServicesType
        {
            get { return this.Settings.GameServiceSettings.PlatformServicesType; }
        }

        public PlatformType PlatformType
        {
            get { return this.Player.LocalController != null ? this.Player.LocalController.PlatformInputType : this.Settings.GameServiceSettings.PlatformType; }
        }

        /// <summary>The player did something: the results give way to the lobby.</summary>
        public void MarkPlayerActive()
        {
            if (this.state == ConfiguringState.Default || this.state == ConfiguringState.Showing)
            {
                this.state = ConfiguringState.Connecting;
            }
        }

        public void MoveToAvatarSelect()
        {
            this.AvatarSelector.DiscardChanges();
            this.state = ConfiguringState.ShowingAvatarSelection;
        }

        public void ExitAvatarSelect()
        {
            this.state = ConfiguringState.Connecting;
        }

        public void Unconfirm()
        {
            this.Player.Unconfirm();
        }

        /// <summary>The seat was emptied: back to its starting state.</summary>
        public void RevertToNone()
        {
            this.state = ConfiguringState.Default;
            this.TimeToShake = 0;
        }

        public override void Update(float elapsedTime)
        {
            if (this.TimeToShake > 0)
            {
                this.TimeToShake = System.Math.Max(0, this.TimeToShake - elapsedTime);
            }
        }
    }
}
