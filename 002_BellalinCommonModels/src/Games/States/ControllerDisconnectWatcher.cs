namespace Bellalin.Common.Models.Games.States
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// Watches the controllers of the session's local players for a state. Each controller that
    /// goes away gives one alert naming its player; once it is back it may alert again.
    /// </summary>
    public sealed class ControllerDisconnectWatcher
    {
        private readonly IVersus versus;
        private readonly ISoundPlayer soundPlayer;
        private readonly ISettings settings;
        private readonly HashSet<IController> reported = new HashSet<IController>();

        public ControllerDisconnectWatcher(GameStateType gameStateType, IVersus versus, ISoundPlayer soundPlayer, ISettings settings)
        {
            this.versus = versus;
            this.soundPlayer = soundPlayer;
            this.settings = settings;
        }

        /// <summary>The alert for a newly lost controller, or null when none was lost.</summary>
        public IGameState CheckForDisconnects()
        {
            if (this.versus.SessionManager.CurrentSession == null)
            {
                return null;
            }

            IGameState alert = null;
            foreach (IPlayer player in this.versus.SessionManager.CurrentSession.Players)
            {
                if (player.PlayerType != PlayerType.Local || player.LocalController == null)
                {
                    continue;
                }

                if (!player.IsControllerDisconnected)
                {
                    this.reported.Remove(player.LocalController);
                }
                else if (alert == null && this.reported.Add(player.LocalController))
                {
                    IController host = this.versus.SessionManager.CurrentSession.Host != null ? this.versus.SessionManager.CurrentSession.Host.LocalController : NullController.Instance;
                    alert = new AlertMenu(host, this.soundPlayer, this.versus, null, this.settings.GameServiceSettings.PlatformServicesType, StringId.ControllerDisconnected_FullName, new ContentString(StringId.ControllerName, player.Profile != null ? player.Profile.Name : string.Empty));
                }
            }

            return alert;
        }
    }
}
