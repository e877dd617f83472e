namespace Bellalin.Common.Models.Input
{
    using System;

    /// <summary>
    /// The engine's screen: orientation, window mode, resolution and vsync.
    /// </summary>
    public interface IScreenManager
    {
        event EventHandler LayoutChanged;

        bool VsyncEnabled { get; set; }

        bool IsInPortraitMode();

        bool IsFullscreen();

        ScreenResolution[] AvailableResolutions();

        ScreenResolution CurrentScreenResolution();

        void ToggleFullscreen(bool isFullscreen);

        void ChangeResolution(int width, int height);
    }
}
