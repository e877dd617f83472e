/*
 * Writes a TextMeshPro label listing one platform's name followed by the localized text of a fixed
 * set of store, purchase and account string ids for that platform. Pressing Q moves to the next
 * platform and rebuilds the text. Every platform is localized with the same services type.
 */
using Bellalin.Common.Models.Input;
using TMPro;
using UnityEngine;
using System.Text;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
	public class TestPlatformButtonsView : MonoBehaviour
	{
		TMPro.TextMeshPro label;
		int currentPlatform;
		PlatformType[] platformTypes = new PlatformType[] {
			PlatformType.PlayStation4,
			PlatformType.XboxOne,
			PlatformType.Windows,
			PlatformType.Mac,
			PlatformType.Linux,
			PlatformType.WiiU,
			PlatformType.FireTV,
			PlatformType.SteamOSLinux,
			PlatformType.TvOS,
			PlatformType.iOS,
			PlatformType.Kindle,
			PlatformType.PlayStationVita,
			PlatformType.Android,
			PlatformType.NintendoSwitch,
			PlatformType.Nx,
			PlatformType.Unknown
		};

		/// <summary>
		/// Fixed and never cycled, so only the platform changes between rebuilds.
		/// </summary>
		PlatformServicesType platformServiceType = PlatformServicesType.PlayFabWebGL;
		StringId[] stringIds = new StringId[] {
			StringId.FireTVMenu_GetAppOnPlayStore,
			StringId.FireTVMenu_GetAppOnPlayStore_PlayStore,
			StringId.FireTVMenu_GetAppOnPlayStore_SpecialInstructions,
			StringId.FireTVMenu_GetAppOnMicrosoft,
			StringId.FireTVMenu_GetAppOnNintendo,
			StringId.FireTVMenu_GetAppOn_Kindle,
			StringId.FireTVMenu_GetAppOnAmazonAppStore_Mac_Windows,
			StringId.FireTVMenu_GetAppOnPlayWare,
			StringId.FireTVMenu_GetAppOnSony,
			StringId.FireTVMenu_GetAppOnSonyInstructions,
			StringId.FireTVMenu_GetAppOnSonyInstructions_Vita,
			StringId.FireTVMenu_GetAppOnSteam,
			StringId.ProductsMenu_RestorePurchases,
			StringId.ProductsMenu_BuyOnSale,
			StringId.ProductsMenu_Buy,
			StringId.SignIn,
			StringId.SignOut,
			StringId.Cancel,
			StringId.Submit
		};

		public void Start()
		{
			// Requires a TextMeshPro on this same object, and fills it right away so text appears
			// before any key press.
			this.label = GetComponent<TextMeshPro>();
			BuildLabel();
		}

		public void Update()
		{
			if(UnityEngine.Input.GetKeyDown(KeyCode.Q)) {
				// Wraps around: after Unknown, the 16th entry at index 15, (15 + 1) % 16 = 0
				// returns to PlayStation4.
				currentPlatform = (currentPlatform + 1) % platformTypes.Length;
				BuildLabel();
			}
		}

		void BuildLabel()
		{
			var text = new StringBuilder();
			text.AppendLine(platformTypes[currentPlatform].ToString());
			foreach(var stringId in stringIds) {
				text.AppendLine(Strings.Localize(stringId, platformTypes[currentPlatform], platformServiceType));
			}
			this.label.text = text.ToString();
		}
	}
}
