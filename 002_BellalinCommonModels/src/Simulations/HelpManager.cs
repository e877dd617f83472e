using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Teaches a new local player the controls: it shows a hint for the first thing the player
    /// has not done yet (move, fire, snap, raise the marathon glass) and remembers on the
    /// player's settings what has been done
    /// </summary>
    public class HelpManager
    {
        /// <summary>
        /// Seconds of play before a hint is shown
        /// </summary>
        private const float TimeBeforeHint = 3f;

        private readonly ISoundPlayer soundPlayer;
        private readonly IPlayer player;
        private readonly SimulationMessageQueue messageQueue;
        private readonly bool isWideBoard;
        private bool isEnabled;
        private float timeSinceProgress;

        public HelpManager(ISoundPlayer soundPlayer, IPlayer player, SimulationMessageQueue messageQueue, bool isWideBoard)
        {
            this.soundPlayer = soundPlayer;
            this.player = player;
            this.messageQueue = messageQueue;
            this.isWideBoard = isWideBoard;
        }

        /// <summary>
        /// Gets the hint to show
        /// </summary>
        public HelpState CurrentHelpState { get; private set; }

        /// <summary>
        /// Starts over; hints are only given to local players
        /// </summary>
        public void Reset(bool isLocalPlayer)
        {
            isEnabled = isLocalPlayer;
            timeSinceProgress = 0f;
            CurrentHelpState = HelpState.None;
        }

        public void HasMoved()
        {
            Record(HelpState.Move);
        }

        public void HasFired()
        {
            Record(HelpState.Fire);
        }

        public void HasSnapped()
        {
            Record(HelpState.Snap);
        }

        public void HasRaisedMarathonGlass()
        {
            Record(HelpState.RaiseMarathonGlass);
        }

        /// <summary>
        /// Trying to make a match of four counts as having understood firing
        /// </summary>
        public void HasAttemptedToConnectFour()
        {
            Record(HelpState.Fire);
        }

        /// <summary>
        /// Picks the hint to show once the player has been idle long enough
        /// </summary>
        public void Update(float elapsedTime, MatchModeSettings matchModeSettings)
        {
            var playerSettings = PlayerSettings;
            if (!isEnabled || playerSettings == null || !matchModeSettings.ShowHint)
            {
                CurrentHelpState = HelpState.None;
                return;
            }

            timeSinceProgress += elapsedTime;
            if (timeSinceProgress < TimeBeforeHint)
                return;

            if (!playerSettings.HasMoved)
                CurrentHelpState = HelpState.Move;
            else if (!playerSettings.HasFired)
                CurrentHelpState = HelpState.Fire;
            else if (!playerSettings.HasSnapped && isWideBoard)
                CurrentHelpState = HelpState.Snap;
            else if (!playerSettings.HasRaisedMarathonGlass && matchModeSettings.ModeType == Games.Modes.ModeType.Marathon)
                CurrentHelpState = HelpState.RaiseMarathonGlass;
            else
                CurrentHelpState = HelpState.None;
        }

        private Persistence.IPlayerSettings PlayerSettings
        {
            get { return player.Profile != null ? player.Profile.PlayerSettings : null; }
        }

        private void Record(HelpState done)
        {
            timeSinceProgress = 0f;
            var playerSettings = PlayerSettings;
            if (!isEnabled || playerSettings == null)
                return;

            switch (done)
            {
                case HelpState.Move:
                    playerSettings.HasMoved = true;
                    break;
                case HelpState.Fire:
                    playerSettings.HasFired = true;
                    break;
                case HelpState.Snap:
                    playerSettings.HasSnapped = true;
                    break;
                case HelpState.RaiseMarathonGlass:
                    playerSettings.HasRaisedMarathonGlass = true;
                    break;
            }

            if (CurrentHelpState == done)
                CurrentHelpState = HelpState.None;
        }
    }
}
