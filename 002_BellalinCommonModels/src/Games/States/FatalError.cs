namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The alert for a platform that failed to start: it names the error and closing it ends the
    /// program, since the game cannot run. The title stays below it unused.
    /// </summary>
    public sealed class FatalError : AlertMenu
    {
        private readonly IApplication application;

        public FatalError(IVersus versus, IPlatformOverlay platformOverlay, IApplication application, IController hostController, ISoundPlayer soundPlayer, ISettings settings, StringId error, IGameState title)
            : base(hostController ?? NullController.Instance, soundPlayer, versus, platformOverlay, settings.GameServiceSettings.PlatformServicesType, error, new ContentString(StringId.Empty))
        {
            this.application = application;
            this.Prompt = StringId.ExitGame;
        }

        protected override void Dismiss()
        {
            this.application.Quit();
        }
    }
}
