namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// The raw axes and buttons a local controller reads.
    /// </summary>
    public enum InputType
    {
        MoveLeftRight,
        MoveUpDown,
        AimLeftRight,
        AimUpDown,
        Trigger,
        TriggerHeld,
        Bumper,
        BumperHeld,
        StartGame,
        BackGame,
        Fire,
        Change,
        Settings,
        Cancel,
        CheatCode
    }
}
