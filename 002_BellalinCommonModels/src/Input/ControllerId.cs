namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// Identifies a controller: a local gamepad, the keyboard, touch or mouse, or a network player's stand-in.
    /// </summary>
    public enum ControllerId
    {
        None,
        Keyboard,
        TouchOrMouse,
        Network,
        Gamepad1,
        Gamepad2,
        Gamepad3,
        Gamepad4,
        SensorControllerL1
    }
}
