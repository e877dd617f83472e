namespace Bellalin.Common.Models.Sessions
{
    using System;
    using System.Collections.Generic;

    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players;

    /// <summary>
    /// Keeps track of which connected controllers could join the session: those that drive no
    /// player while joining in progress is allowed. The session refreshes it whenever players or
    /// slots change.
    /// </summary>
    public class PlayerControllerHintWatcher : IDisposable
    {
        /// <summary>
        /// The players list is kept, not copied, so later changes to it are seen.
        /// </summary>
        public PlayerControllerHintWatcher(IInputManager inputManager, List<IPlayer> players, bool canJoin)
        {
            this.inputManager = inputManager;
            this.players = players;
            this.canJoin = canJoin;
            this.JoinableControllers = new List<IController>();
        }

        /// <summary>
        /// The controllers that could join as of the last UpdateControllerHints.
        /// </summary>
        public List<IController> JoinableControllers { get; private set; }

        public void UpdateControllerHints()
        {
            this.JoinableControllers.Clear();
            if (!this.canJoin || this.inputManager == null)
            {
                return;
            }

            bool hasOpenSlot = false;
            foreach (IPlayer player in this.players)
            {
                if (player.PlayerType == PlayerType.None || player.PlayerType == PlayerType.Closed)
                {
                    hasOpenSlot = true;
                }
            }

            if (!hasOpenSlot)
            {
                return;
            }

            foreach (IController controller in this.inputManager.ConnectedControllers)
            {
                bool used = false;
                foreach (IPlayer player in this.players)
                {
                    if (player.LocalController != null && player.LocalController.Equals(controller))
                    {
                        used = true;
                        break;
                    }
                }

                if (!used && controller.Id != ControllerId.Network && controller.Id != ControllerId.None)
                {
                    this.JoinableControllers.Add(controller);
                }
            }
        }

        public void Dispose()
        {
            this.JoinableControllers.Clear();
            this.inputManager = null;
        }

        private readonly List<IPlayer> players;
        private readonly bool canJoin;
        private IInputManager inputManager;
    }
}
