namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The lobby settings for the battle modes (Battle and Elimination): the same settings, with
    /// the battle mode last played kept on the host's profile.
    /// </summary>
    public sealed class BattleSettings : LobbySettings
    {
        public BattleSettings(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings, IPlayerProfile profile)
            : base(hostController, soundPlayer, versus, settings, profile)
        {
        }

        protected override void OnModeChanged(ArgumentCommand<ModeType> command, ModeType modeType)
        {
            if (this.profile != null && (modeType == ModeType.Battle || modeType == ModeType.Elimination))
            {
                this.profile.MultiplayerSettings.BattleModeLastPlayed = modeType;
            }

            base.OnModeChanged(command, modeType);
        }
    }
}
