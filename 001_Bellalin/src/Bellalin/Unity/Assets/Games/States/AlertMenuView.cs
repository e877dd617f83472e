/*
 * Shows an alert dialog whose title, message and prompt come from the AlertMenu data context,
 * localized for its input and system types. The menu stays hidden until any culture change has
 * finished, and then its labels are filled in. Each frame, a new touch is sent to the data context
 * as RotateCamera input.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.Sounds;
using Bellalin.Unity.Assets.UI;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games.States {
	public class AlertMenuView : ViewBase<AlertMenu> {
		protected override void OnInitialize() {
			StartCoroutine(this.WaitForStrings());
		}

        private IEnumerator WaitForStrings() {
            Transform menu = this.transform.FindChild("Menu");
            // Hidden so that no text shows while the culture is still switching.
            menu.gameObject.SetActive(false);

			// Localizing waits, one frame at a time, until the culture change has ended.
			while (GameStateBase.ChangingCulture) {
				yield return null;
			}

            menu.gameObject.SetActive(true);

            string titleText = 
                Resources.Strings.Localize(this.DataContext.Title, this.DataContext.PlatformInputType, this.DataContext.PlatformSystemType);
            string messageText = 
                Resources.Strings.Localize(this.DataContext.Message, this.DataContext.PlatformInputType, this.DataContext.PlatformSystemType);
            string promptText = 
                Resources.Strings.Localize(this.DataContext.Prompt, this.DataContext.PlatformInputType, this.DataContext.PlatformSystemType);
            string prompt2Text = null;

            StringId prompt2String = this.DataContext.Prompt2;
            // Prompt2 is optional; when it is NullString it stays null and is not appended.
            if (prompt2String != StringId.NullString) {
                prompt2Text =
                    Resources.Strings.Localize(prompt2String, this.DataContext.PlatformInputType, this.DataContext.PlatformSystemType);
            }

            // When CanShowDialog returns true, all four texts become empty and the Overlay child
            // is hidden, so the labels below are set blank.
            if (this.DataContext.CanShowDialog(titleText, messageText, promptText, prompt2Text)) {
                titleText = string.Empty;
                messageText = string.Empty;
                promptText = string.Empty;
                prompt2Text = string.Empty;

                Transform overlay = this.transform.FindChild("Overlay");
                overlay.gameObject.SetActive(false);
            }

            TextMeshProUGUI title = menu.transform.FindChild("Title").GetComponent<TextMeshProUGUI>();
            title.text = titleText;

            TextMeshProUGUI message = menu.transform.FindChild("Message").GetComponent<TextMeshProUGUI>();
            message.text = messageText;

            TextMeshProUGUI prompt = menu.transform.FindChild("Prompt").GetComponent<TextMeshProUGUI>();
            prompt.text = promptText;

            // A second prompt goes on its own line under the first.
            if (!string.IsNullOrEmpty(prompt2Text)) {
                prompt.text += "\n" + prompt2Text;
            }
        }

		public void Update() {
			// Any new touch contact is forwarded through NullController as RotateCamera input.
			if (TouchController.Instance.PointsOfFirstContact.Count > 0) {
				this.DataContext.OnInput(NullController.Instance, ActionType.RotateCamera);
			}
		}
	}
}
