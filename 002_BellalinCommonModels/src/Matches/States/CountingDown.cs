/*
 * Holds the pieces shown before a round and advances them all by the same elapsed time until 3.5
 * seconds have passed. The view reads each piece's keys, plays a key's sound and marks it played;
 * this model only moves time forward.
 */
namespace Bellalin.Common.Models.Matches.States
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The countdown before a round: the mode name drops in, then 3, 2 and 1, a second each.
    /// </summary>
    public sealed class CountingDown
    {
        /// <summary>How long the whole countdown runs, in seconds.</summary>
        public const float Duration = 3.5f;

        public CountingDown(ISoundPlayer soundPlayer)
        {
            this.SoundPlayer = soundPlayer;
            // The mode name slides from y -400 to -150 while fading in over 0.3 s, holds until 3.2
            // s and fades out at 3.5 s, ending with the countdown.
            this.Animations = new List<AnimationDescription>
            {
                new AnimationDescription(
                    StringId.SelectMode,
                    1f,
                    null,
                    new KeyFrame(0f, 0f, -400f, 0f, 0f, null),
                    new KeyFrame(0.3f, 0f, -150f, 0f, 1f, null),
                    new KeyFrame(Duration - 0.3f, 0f, -150f, 0f, 1f, null),
                    new KeyFrame(Duration, 0f, -150f, 0f, 0f, null)),
                Number(StringId.Countdown3, 0.5f, SoundEffect.CountdownThree),
                Number(StringId.Countdown2, 1.5f, SoundEffect.CountdownTwo),
                Number(StringId.Countdown1, 2.5f, SoundEffect.CountdownOne),
            };
        }

        public List<AnimationDescription> Animations { get; private set; }

        public ISoundPlayer SoundPlayer { get; private set; }

        public float ElapsedTime { get; private set; }

        public bool IsFinished
        {
            get { return this.ElapsedTime >= Duration; }
        }

        /// <summary>
        /// Every piece gets the same delta, so its time always equals the countdown's; since no
        /// last key is later than 3.5 s, all pieces are finished once IsFinished is true.
        /// </summary>
        public void Update(float elapsedTime)
        {
            this.ElapsedTime += elapsedTime;
            for (int i = 0; i < this.Animations.Count; i++)
            {
                this.Animations[i].Update(elapsedTime);
            }
        }

        /// <summary>A number that pops in at its start time, holds, and fades a second later.</summary>
        private static AnimationDescription Number(StringId id, float start, SoundEffect sound)
        {
            // The key at 0 keeps the number hidden until its start. For 3 at 0.5 s, it plays its
            // sound at 0.5, is fully shown from 0.6 to 1.3 and gone at 1.5, as 2 begins. Only 1's
            // last key, at 3.5 s, allows unloading resources.
            return new AnimationDescription(
                id,
                1f,
                null,
                new KeyFrame(0f, 0f, 0f, 0f, 0f, null),
                new KeyFrame(start, 0f, 0f, 0f, 0f, sound),
                new KeyFrame(start + 0.1f, 0f, 0f, 0f, 1f, null),
                new KeyFrame(start + 0.8f, 0f, 0f, 0f, 1f, null),
                new KeyFrame(start + 1f, 0f, 0f, 0f, 0f, null) { FlushGarbage = id == StringId.Countdown1 });
        }
    }
}
