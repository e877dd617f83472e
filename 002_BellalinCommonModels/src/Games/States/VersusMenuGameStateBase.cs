namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// A menu state that works on the versus (its session, input and match).
    /// </summary>
    public abstract class VersusMenuGameStateBase : MenuGameStateBase
    {
        protected VersusMenuGameStateBase(GameStateType gameStateType, IController hostController, ISettings settings, ISoundPlayer soundPlayer, IVersus versus, StringId title)
            : base(gameStateType, hostController, soundPlayer, settings.GameServiceSettings.PlatformServicesType, title)
        {
            this.Versus = versus;
        }

        public IVersus Versus { get; private set; }
    }
}
