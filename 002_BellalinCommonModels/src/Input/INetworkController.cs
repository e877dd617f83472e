namespace Bellalin.Common.Models.Input
{
    using Bellalin.Common.Models.Players;

    /// <summary>
    /// The stand-in controller of a remote player: the actions received from the network are
    /// scheduled on it and detected in order.
    /// </summary>
    public interface INetworkController : IController
    {
        PlayerId PlayerId { get; }

        /// <summary>While set, scheduled actions wait instead of being detected.</summary>
        bool PauseInput { get; set; }

        /// <summary>Queues an action for the given simulation tick.</summary>
        void ScheduleAction(uint tick, ActionType action, InputConstraint inputConstraint);

        /// <summary>Drops the actions not yet detected.</summary>
        void Clear();

        /// <summary>The remote player has gone: drops the queue and reports disconnected.</summary>
        void Disconnect();
    }
}
