namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Tells the player they beat their best
    /// </summary>
    public class PersonalBestMessage : SimulationMessage
    {
    }
}
