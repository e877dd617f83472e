/*
 * Runs the unattended demo loop: OnUpdate counts down and alternates between a robot-only match
 * lasting AttractSettings.MatchTime and an empty gap of AttractSettings.DelayTime. The robot
 * speed-up setting is saved at construction, forced to 1 on Enter and written back when a menu
 * input ends the demo.
 */
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Games.States
{
    public class Attracting : GameStateBase
    {
        private readonly IVersus versus;
        private readonly ISettings settings;
        private float timeTilNext;
        /// <summary>
        /// RobotsOnlySpeedUp as it was when this state was built; OnInput restores it.
        /// </summary>
        private int robotSpeedUp;

        public Attracting(IVersus versus, ISettings settings)
            : base(GameStateType.Attracting)
        {
            this.versus = versus;
            this.settings = settings;
            this.robotSpeedUp = this.settings.MatchSettings.RobotsOnlySpeedUp;
        }

        public override ForegroundType? ForegroundType
        {
            get
            {
                return versus.CurrentForeground;
            }
        }

        public bool IsPlaying
        {
            get
            {
                return null != versus.Match;
            }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);

            settings.MatchSettings.RobotsOnlySpeedUp = 1;

            // On first entry timeTilNext is still 0 and there is no match, so this zero-length
            // tick starts a match at once and arms the MatchTime countdown.
            float zero = 0;
            OnUpdate(ref zero);
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            if (null != versus.Match)
            {
                versus.Match.Update(elapsedTime);
            }

            // Each expiry flips the phase: a running match is cleared and the DelayTime gap
            // begins, while with no match a new one starts for MatchTime.
            timeTilNext -= elapsedTime;
            if (0 >= timeTilNext)
            {
                if (null != versus.Match)
                {
                    timeTilNext = settings.AttractSettings.DelayTime;
                    versus.ClearMatch();
                }
                else
                {
                    timeTilNext = settings.AttractSettings.MatchTime;
                    StartNewGame();
                }
            }

            // Zeroes the caller's ref value once this state has used it.
            elapsedTime = 0;
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Any of these menu actions ends the demo, clearing the match and restoring the saved
            // speed-up before navigating back.
            if (inputType.Matches(ActionType.SetReady | ActionType.MenuUp | ActionType.MenuDown | ActionType.CloseMenu))
            {
                versus.ClearMatch();
                settings.MatchSettings.RobotsOnlySpeedUp = robotSpeedUp;
                NavigateBack();
                return true;
            }

            return false;
        }

        private void StartNewGame()
        {
            // Draws from S + 2(M+2) slots, where S and M are the single- and multiplayer mode
            // counts. With S=2 and M=3 it draws from Next(12): draws 2..11 taken mod 5 and clamped
            // give 2,2,2,0,1,2,2,2,0,1, so the last multiplayer mode gets 6 of the 12.
            int index = RandomHelper.SharedRandom.Next((settings.SinglePlayerModes.Length) + 2 * (settings.MultiPlayerModes.Length + 2));
            if (index < settings.SinglePlayerModes.Length)
            {
                index = (int)settings.SinglePlayerModes[index];
            }
            else
            {
                index = index % (settings.MultiPlayerModes.Length + 2);
                index = System.Math.Min(index, settings.MultiPlayerModes.Length - 1);
                index = (int)settings.MultiPlayerModes[index];
            }

            settings.MatchModeSettings = settings.MatchModesAvailable[0];
            int maxPlayers = settings.MatchPlayerSettings.MaxPlayers;
            versus.SessionManager.CreateLocalSession(NullController.Instance);
            versus.CreateMatch();

            int numPlayers = maxPlayers;
            foreach (var player in versus.Match.Players)
            {
                // An r of 0 removes the player while more than two remain; otherwise r of 0 to 2
                // advances the type once and 3 to 7 advances it twice.
                int r = RandomHelper.SharedRandom.Next(8);
                if (0 == r && numPlayers > 2)
                {
                    player.RevertToNone(sendEventMessage: false);
                    --numPlayers;
                }
                else
                {
                    r = System.Math.Max(System.Math.Min(r - 1, 2), 1);
                    for (; r > 0; --r)
                    {
                        player.AdvanceToNextType();
                    }
                }
            }

            versus.Match.StartRound();
        }
    }
}
