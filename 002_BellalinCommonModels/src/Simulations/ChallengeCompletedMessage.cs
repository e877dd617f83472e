namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Tells the player a quest was completed during play
    /// </summary>
    public class ChallengeCompletedMessage : SimulationMessage
    {
    }
}
