/*
 * Unity view showing one medal's sprite and localized text in a container that starts hidden, is
 * shown by SetMedal and hidden again by Deactivate. SetMedal maps the medal id to an index in the
 * shared medal sprite atlas and formats name and XP for the given player and multiplier.
 */
using Bellalin.Common.Models.Medals;
using Bellalin.Common.Models.Players;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Bellalin.Common.Models.Players.Profiles;
using TMPro;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.UI.ModernUI;

namespace Bellalin.Unity.Assets.Simulations {
	public class ArcadeConfigureSimulationMedalView : MonoBehaviour {
        private const string MEDAL_TEXT_FORMAT = "<color=#FFAE5FFF>{0}</color>\n{1}";

        public Image MedalPicture;
        public TMP_Text MedalText;
        public GameObject ActiveContainer;

        private void Awake() {
            ActiveContainer.SetActive(false);
        }

        public void Deactivate() {
            ActiveContainer.SetActive(false);
        }

        public void SetMedal(IMedal medal, IPlayer player, float multiplier) {
            ActiveContainer.SetActive(true);
            // Ids map to sprite indices by a fixed offset, e.g. id 1960 gives index 6; two ids are
            // remapped below.
            int spriteIndex = (int) medal.Id - 1954;
            if((int) medal.Id == 1975) {
                spriteIndex = 18;
            } else if ((int) medal.Id == 1976) {
                spriteIndex = 20;
            }
            // Any index outside the atlas falls back to sprite 0 instead of throwing.
            if(spriteIndex < 0 || spriteIndex >= Atlases.Instance.MedalSprites.Length) {
                spriteIndex = 0;
            }
            MedalPicture.sprite = Atlases.Instance.MedalSprites[spriteIndex];
            // Colored medal name on the first line, XP on the second; both use values computed
            // from player and multiplier.
            MedalText.text = string.Format(MEDAL_TEXT_FORMAT,
                Resources.Strings.Localize(medal.Name, medal.GetArgsFor(player, multiplier)),
                Resources.Strings.Localize(StringId.MEDAL_XP, medal.GetXpFor(player, multiplier)));
        }
    }
}
