using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// One line of a cutscene, typed out letter by letter
    /// </summary>
    public class Caption
    {
        /// <summary>
        /// Creates a caption
        /// </summary>
        /// <param name="speaker">Who speaks it</param>
        /// <param name="text">What is said</param>
        /// <param name="duration">Seconds the line of speech lasts</param>
        /// <param name="clearBox">True to empty the text box before showing it</param>
        /// <param name="effect">How it comes on screen</param>
        public Caption(Speaker speaker, StringId text, float duration, bool clearBox = false, CaptionEffect effect = CaptionEffect.None)
        {
            Speaker = speaker;
            Text = text;
            Duration = duration;
            ClearBox = clearBox;
            Effect = effect;
        }

        public Speaker Speaker { get; private set; }

        public StringId Text { get; private set; }

        public float Duration { get; private set; }

        public bool ClearBox { get; private set; }

        public CaptionEffect Effect { get; private set; }

        /// <summary>
        /// Gets the seconds between two letters as the caption is typed out
        /// </summary>
        public float TimeBetweenLetters
        {
            get { return 0.04f; }
        }

        /// <summary>
        /// Gets the sound played as the speaker starts talking
        /// </summary>
        public SoundEffect SoundBeginning
        {
            get { return CutscenePlayerHelper.SpeakerToSound(Speaker); }
        }
    }
}
