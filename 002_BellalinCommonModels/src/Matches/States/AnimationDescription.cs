namespace Bellalin.Common.Models.Matches.States
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// One piece of a countdown (a number, the mode name, a modifier) moving through its key
    /// frames. It is finished once its time passes the last key.
    /// </summary>
    public sealed class AnimationDescription
    {
        private readonly List<KeyFrame> frames;

        public AnimationDescription(StringId id, float scale, object argument, params KeyFrame[] frames)
        {
            this.Id = id;
            this.Scale = scale;
            this.Argument = argument;
            this.frames = new List<KeyFrame>(frames);
        }

        public StringId Id { get; private set; }

        public float Scale { get; private set; }

        /// <summary>What the piece shows beyond its id, such as a dancing avatar.</summary>
        public object Argument { get; private set; }

        public float ElapsedTime { get; private set; }

        public void Update(float elapsedTime)
        {
            this.ElapsedTime += elapsedTime;
        }

        public bool IsFinished()
        {
            return this.frames.Count < 2 || this.ElapsedTime >= this.frames[this.frames.Count - 1].Time;
        }

        /// <summary>The last key at or before the elapsed time.</summary>
        public KeyFrame GetFrame()
        {
            return this.frames[this.CurrentIndex()];
        }

        /// <summary>The key after the current one.</summary>
        public KeyFrame GetNextFrame()
        {
            return this.frames[this.CurrentIndex() + 1];
        }

        private int CurrentIndex()
        {
            int index = 0;
            while (index < this.frames.Count - 2 && this.frames[index + 1].Time <= this.ElapsedTime)
            {
                index++;
            }

            return index;
        }
    }
}
