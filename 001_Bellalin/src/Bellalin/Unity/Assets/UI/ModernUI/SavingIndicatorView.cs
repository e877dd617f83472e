/*
 * At Start, sets the local position to the main camera's bottom-left world point plus (1, 1) and
 * fills the child Label with the localized Saving text.
 */
using TMPro;
using Bellalin.Unity.Assets.Resources;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
	public class SavingIndicatorView : MonoBehaviour
	{
		public void Start()
		{
			var stackPos = Camera.main.ScreenToWorldPoint(new Vector2(0, 0));
			stackPos.z = 0;
			transform.localPosition = new Vector3(1, 1) + stackPos;

			var label = transform.FindChild("Label").GetComponent<TextMeshPro>();
			label.text = Strings.Localize(Common.Models.Resources.StringId.Saving);
		}
	}
}
