namespace Bellalin.Common.Models.Matches.States
{
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// One key of a countdown animation: where the piece is at a time, and a sound to play there.
    /// </summary>
    public sealed class KeyFrame
    {
        public KeyFrame(float time, float x, float y, float rotation, float opacity, SoundEffect? soundEffect)
        {
            this.Time = time;
            this.X = x;
            this.Y = y;
            this.Rotation = rotation;
            this.Opacity = opacity;
            this.SoundEffect = soundEffect;
        }

        public float Time { get; private set; }

        public float X { get; private set; }

        public float Y { get; private set; }

        public float Rotation { get; private set; }

        public float Opacity { get; private set; }

        public SoundEffect? SoundEffect { get; private set; }

        /// <summary>Set by the view once the sound of this key has played.</summary>
        public bool HasPlayedSoundEffect { get; set; }

        /// <summary>Set on a key after which the view may unload unused resources.</summary>
        public bool FlushGarbage { get; set; }
    }
}
