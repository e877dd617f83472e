using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Matches.States;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games
{
    /// <summary>
    /// A card in the match countdown naming a modifier in play, or the challenge being played.
    /// </summary>
    public class ModifierCountdownView : MonoBehaviour
    {
        public TMP_Text Label;

        public void SetModifier(StringId modifier, AnimationDescription animation)
        {
            this.Label.text = modifier.Localize();
        }

        /// <summary>
        /// Shows the challenge carried by the animation, or the animation's own text when it
        /// carries none.
        /// </summary>
        public void SetChallenge(StringId id, AnimationDescription animation)
        {
            var challenge = animation.Argument as Challenge;
            this.Label.text = challenge != null ? challenge.Localize() : id.Localize();
        }
    }
}
