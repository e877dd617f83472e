using Bellalin.Common.Models.Bragging;

namespace Bellalin.Unity.Assets.Bragging
{
    /// <summary>
    /// The Unity side's brag resolver, handed to the platform services.
    /// </summary>
    public class UnityBragResolver : IBragResolver
    {
    }
}
