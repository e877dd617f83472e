namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// Vibrates a controller.
    /// </summary>
    public interface IRumbler
    {
        bool CanRumble { get; }

        /// <summary>Shakes the controller for the given seconds.</summary>
        void Rumble(RumbleLevel level, float duration);

        void Update(float elapsedTime);
    }
}
