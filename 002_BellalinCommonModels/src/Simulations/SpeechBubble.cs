namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// A speech bubble shown over a simulation
    /// </summary>
    public class SpeechBubble : SimulationMessage
    {
    }
}
