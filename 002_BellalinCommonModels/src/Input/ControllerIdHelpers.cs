namespace Bellalin.Common.Models.Input
{
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// Questions about controller ids.
    /// </summary>
    public static class ControllerIdHelpers
    {
        /// <summary>
        /// True for the numbered gamepads.
        /// </summary>
        public static bool IsGamepad(ControllerId id)
        {
            return id >= ControllerId.Gamepad1 && id <= ControllerId.Gamepad4;
        }

        /// <summary>
        /// The name of a kind of controller. The string tables hold no controller names, so this
        /// gives Unknown, which shows no name.
        /// </summary>
        public static StringId ToStringId(PlatformType platformType)
        {
            return StringId.Unknown;
        }
    }
}
