namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// The rumbler of a controller that cannot vibrate.
    /// </summary>
    public sealed class NullRumbler : IRumbler
    {
        public static readonly NullRumbler Instance = new NullRumbler();

        public bool CanRumble
        {
            get { return false; }
        }

        public void Rumble(RumbleLevel level, float duration)
        {
        }

        public void Update(float elapsedTime)
        {
        }
    }
}
