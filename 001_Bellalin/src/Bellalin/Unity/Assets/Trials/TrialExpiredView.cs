using TMPro;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.Resources;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.Trials
{
	/// <summary>
	/// Trial upsell screen: the offer's texts, an upgrade button that asks the state for the
	/// upgrade and a dismiss button.
	/// </summary>
	public class TrialExpiredView : ViewBase<TrialExpired>
	{
		public Button UpgradeButton;
		public Button DismissButton;
		public TextMeshProUGUI Header;
		public TextMeshProUGUI Subheader;
		public TextMeshProUGUI Description;
		public TextMeshProUGUI Bullet1;
		public TextMeshProUGUI Bullet2;
		public TextMeshProUGUI Bullet3;
		public TextMeshProUGUI Bullet4;

		public override void SoftDestroy()
		{
			base.SoftDestroy();
			ChallengesView.UnregisterButtons(UpgradeButton.gameObject, DismissButton.gameObject);
		}

		protected override void OnInitialize()
		{
			Header.text = Strings.Localize(DataContext.Header);
			Subheader.text = DataContext.Subheader != null ? Strings.Localize(DataContext.Subheader.StringId, DataContext.Subheader.Arguments) : string.Empty;
			Description.text = Strings.Localize(DataContext.Description);
			// A StringId.Null bullet localizes to an empty line.
			Bullet1.text = Strings.Localize(DataContext.Bullets[0]);
			Bullet2.text = Strings.Localize(DataContext.Bullets[1]);
			Bullet3.text = Strings.Localize(DataContext.Bullets[2]);
			Bullet4.text = Strings.Localize(DataContext.Bullets[3]);
			UpgradeButton.transform.FindChild("Label").GetComponent<TextMeshProUGUI>().text = Strings.Localize(DataContext.UpgradeCaption);
			DismissButton.transform.FindChild("Label").GetComponent<TextMeshProUGUI>().text = Strings.Localize(DataContext.DismissCaption);

			// Upgrade sends the select the state answers with an upgrade request; dismiss sends back.
			ChallengesView.RegisterButtons(new[] { UpgradeButton.gameObject, DismissButton.gameObject }, new[] { ActionType.PuzzleUI0, ActionType.MenuUI1 });
		}
	}
}
