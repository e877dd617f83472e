namespace Bellalin.Common.Models.Matches.Targeters
{
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// Gives the targeter of the mode being played.
    /// </summary>
    public static class SimulationTargeterFactory
    {
        /// <summary>
        /// Every mode sends its attacks to all opponents still playing.
        /// </summary>
        public static ISimulationTargeter GetSimulationTargeter(ISettings settings)
        {
            return new OpponentsSimulationTargeter();
        }
    }
}
