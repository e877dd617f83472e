namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// Shown over a public lobby whose host has left the controls alone too long: it asks for a
    /// controller, and any press closes it and returns to the lobby.
    /// </summary>
    public sealed class AwayFromKeyboardMenu : AlertMenu
    {
        public AwayFromKeyboardMenu(IVersus versus, IController hostController, ISoundPlayer soundPlayer, ISettings settings)
            : base(hostController, soundPlayer, versus, null, settings.GameServiceSettings.PlatformServicesType, StringId.WaitingForOpponent, new ContentString(StringId.PickUpAControllerToPlay))
        {
        }
    }
}
