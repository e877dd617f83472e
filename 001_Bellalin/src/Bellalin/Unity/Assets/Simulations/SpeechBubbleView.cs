/*
 * Shows a simulation message as a text label: OnInitialize sets the label's wrap width and
 * localized text, and OnUpdate follows the context's opacity. Height and Center are read from the
 * label's rendered bounds, so the mesh is forced to update before the base initialization runs.
 */
using UnityEngine;
using Bellalin.Common.Models.Simulations;
using TMPro;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Commands;
using Bellalin.Unity.Assets.Games;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Unity.Assets.Simulations
{
    public class SpeechBubbleView : SimulationMessageViewBase
    {
        private TextMeshPro label;

        protected override float Height
        {
            get { return label.bounds.extents.y * 2f; }
        }
        protected override float YOffset {
            get { return 0.1f;  }
        }
        protected override Vector3 Center { get { return label.bounds.center; } }

        /// <summary>
        /// Starts at -1, so the first OnUpdate sets the opacity for any context value other than
        /// -1.
        /// </summary>
        private float opacity = -1f;

        protected override void OnUpdate()
        {
            if (opacity != DataContext.Opacity)
            {
                this.opacity = DataContext.Opacity;
                this.GameObjectPlus.SetOpacity(this.opacity);
            }
        }

        protected override void OnInitialize()
        {
            this.label = transform.FindChild("Label").GetComponent<TextMeshPro>();
            var textContainer = transform.FindChild("Label").GetComponent<TextContainer>();
            // Wide messages get a 3.25-unit wrap width, others 2.6.
            textContainer.width = DataContext.IsWide ? 3.25f : 2.6f;
            // Any other argument is unboxed as a StringId and localized with the platform input
            // and system types.
            var stringDescription = DataContext.Argument as IStringDescription;
            if (stringDescription != null)
            {
                this.label.text = Bellalin.Unity.Assets.Resources.Strings.Localize(stringDescription.StringId, stringDescription.Arguments);
            }
            else
            {
                var stringId = (StringId)DataContext.Argument;
                this.label.text = Bellalin.Unity.Assets.Resources.Strings.Localize(stringId,
                    DataContext.PlatformInputType, DataContext.PlatformSystemType
                );
                if (stringId == StringId.Training_PlayingWithAFriend)
                {
                    GameView.SoundPlayer.Play(SoundEffect.TutorialPlayer1);
                }
            }
            this.label.ForceMeshUpdate();
            base.OnInitialize();
        }
    }
}
