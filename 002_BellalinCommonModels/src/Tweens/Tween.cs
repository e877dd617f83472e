namespace Bellalin.Common.Models.Tweens
{
    using System;
    using Bellalin.Common.Models.Tweens.Easings;

    /// <summary>
    /// Moves a value from one number to another over a duration, after an optional delay,
    /// reporting each new value to UpdateHandler.
    /// </summary>
    public class Tween
    {
        public Tween(float startingValue, float targetValue, float duration, IEasing easing)
        {
            this.StartingValue = startingValue;
            this.TargetValue = targetValue;
            this.Duration = duration;
            this.Easing = easing;
            this.Value = startingValue;
        }

        public float StartingValue { get; private set; }

        public float TargetValue { get; private set; }

        public float Duration { get; private set; }

        /// <summary>Seconds to wait before the value starts moving.</summary>
        public float PreDelay { get; set; }

        /// <summary>The easing used, or null for a straight line.</summary>
        public IEasing Easing { get; set; }

        /// <summary>Seconds since the tween started, delay included.</summary>
        public float ElapsedTime { get; private set; }

        public float Value { get; private set; }

        public Action<float> UpdateHandler { get; set; }

        public bool IsComplete
        {
            get { return this.ElapsedTime >= this.PreDelay + this.Duration; }
        }

        public void Update(float elapsedTime)
        {
            if (this.IsComplete)
            {
                return;
            }

            this.ElapsedTime += elapsedTime;
            float runTime = this.ElapsedTime - this.PreDelay;
            if (runTime < 0f)
            {
                return;
            }

            if (runTime >= this.Duration)
            {
                this.Value = this.TargetValue;
            }
            else if (this.Easing != null)
            {
                this.Value = this.Easing.EaseOut(this.StartingValue, this.TargetValue, this.Duration, runTime);
            }
            else
            {
                this.Value = this.StartingValue + ((this.TargetValue - this.StartingValue) * runTime / this.Duration);
            }

            if (this.UpdateHandler != null)
            {
                this.UpdateHandler(this.Value);
            }
        }

        /// <summary>
        /// Jumps to the end, reporting the target value.
        /// </summary>
        public void Complete()
        {
            if (this.IsComplete)
            {
                return;
            }

            this.Update(this.PreDelay + this.Duration - this.ElapsedTime);
        }
    }
}
