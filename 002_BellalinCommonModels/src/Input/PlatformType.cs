namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// The kind of device or platform an input comes from; it picks the button names and glyphs shown.
    /// </summary>
    public enum PlatformType
    {
        None,
        Unknown,
        Any,
        Network,
        Touch,
        Keyboard,
        KeyboardMouse,
        Gamepad,
        Windows,
        Mac,
        Linux,
        SteamOSLinux,
        iOS,
        TvOS,
        Android,
        Kindle,
        FireTV,
        FireTVGamepad,
        FireTVRemote,
        XboxOne,
        PlayStation3,
        PlayStation3Inverted,
        PlayStation4,
        PlayStation4Inverted,
        PlayStationVita,
        PlayStationVitaInverted,
        WiiU,
        WiiUGamepad,
        WiiUPro,
        WiiUClassic,
        NintendoSwitch,
        Nx
    }
}
