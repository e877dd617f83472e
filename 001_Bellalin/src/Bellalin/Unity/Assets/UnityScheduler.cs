using Bellalin.Common.Models.PlatformServices;

namespace Bellalin.Unity.Assets
{
    /// <summary>
    /// The Unity side's scheduler, handed to the platform services; there is one.
    /// </summary>
    public sealed class UnityScheduler : IScheduler
    {
        public static readonly UnityScheduler Instance = new UnityScheduler();

        private UnityScheduler()
        {
        }
    }
}
