namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// A screen size in pixels.
    /// </summary>
    public struct ScreenResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public override string ToString()
        {
            return string.Format("{0} x {1}", this.Width, this.Height);
        }
    }
}
