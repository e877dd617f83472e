namespace Bellalin.Common.Models.Games
{
    using Bellalin.Common.Models.Input;

    /// <summary>
    /// A navigation named by state type, carried out later through IVersus.CreateGameState (or,
    /// for a pop, back to the nearest state of that type).
    /// </summary>
    public struct GameStateChangeRequest
    {
        public GameStateChangeRequest(GameStateType gameStateType, GameStateChangeType changeType)
            : this(gameStateType, changeType, null)
        {
        }

        public GameStateChangeRequest(GameStateType gameStateType, GameStateChangeType changeType, IController controller)
            : this()
        {
            this.GameStateType = gameStateType;
            this.ChangeType = changeType;
            this.Controller = controller;
        }

        public GameStateType GameStateType { get; private set; }

        public GameStateChangeType ChangeType { get; private set; }

        /// <summary>The controller the new state is made for; null uses the host.</summary>
        public IController Controller { get; private set; }
    }
}
