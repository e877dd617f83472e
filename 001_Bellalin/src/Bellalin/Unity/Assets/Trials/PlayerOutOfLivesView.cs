/*
 * Drives the out-of-lives screen from a PlayerOutOfLives data context, with free-refill,
 * paid-refill, rewarded-ad and dismiss buttons. OnInitialize starts the shared "UpsellAtlas" load
 * if needed. It then calls SetupMenu at once, or waits in a coroutine with the view out of sight
 * until the load is done and no culture change is under way. SetupMenu instantiates the atlas
 * once, localizes the labels, wires the buttons to DataContext callbacks and sets isLoaded, so
 * Update can keep the upgrade label in step with BuyMoreLivesText.
 */
using TMPro;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.UI.ModernUI;
using Bellalin.Unity.Assets.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.Trials
{
	public class PlayerOutOfLivesView : ViewBase<PlayerOutOfLives>
	{
	    private static readonly string BulletCheckbox = "<sprite=\"PlatformButtons\" name=\"Checkmark\"> ";
        public Transform Buttons;
		public Button UpgradeButton;
		public Button DismissButton;
	    public Button RewardedAdButton;
		public TextMeshProUGUI Title;
		public TextMeshProUGUI Message;
        public TextMeshProUGUI Subheader;
        public UnityEngine.Purchasing.IAPButton IAPRefillLifeButton;

        /// <summary>
        /// Static, so only the first SetupMenu across all instances instantiates the atlas prefab;
        /// this file only ever sets it to true.
        /// </summary>
        private static bool hasLoadedUpsellAtlas;

        /// <summary>
        /// Stays false until SetupMenu has cached upgradeButton, so Update cannot touch a null
        /// label while the atlas is still loading.
        /// </summary>
        private bool isLoaded;
        private TextMeshProUGUI upgradeButton;
        /// <summary>
        /// The StringId last written to the upgrade label; Update compares against it so the text
        /// is localized again only when the id changes, not every frame.
        /// </summary>
        private StringId upgradeLabel;
		
		public override void SoftDestroy()
		{
			base.SoftDestroy();
            var upsell = transform.FindChild("Upsell");
            ChallengesView.UnregisterButtons(UpgradeButton.gameObject, IAPRefillLifeButton.gameObject, RewardedAdButton.gameObject, DismissButton.gameObject);
		}

	    public void Update()
	    {
	        // Only the UpgradeButton label follows changes here; the IAP refill label keeps the
	        // text written in SetupMenu.
	        if (isLoaded && DataContext.BuyMoreLivesText != upgradeLabel)
	        {
	            upgradeLabel = DataContext.BuyMoreLivesText;
                upgradeButton.text = Strings.Localize(
                    DataContext.BuyMoreLivesText, 
                    DataContext.PlatformType, 
                    DataContext.PlatformServiceType);
            }
	    }
	    protected override void OnInitialize()
		{
            // Clears earlier global button bindings before SetupMenu registers this view's dismiss
            // button.
            MenuItemView.ClearGlobalButtons();

            // The request lives in a static field on GameView, so it is started once and later
            // views reuse it.
            if (GameView.DemoLoader == null)
		    {
                GameView.DemoLoader = UnityEngine.Resources.LoadAsync<GameObject>("UpsellAtlas");
            }

            if (GameView.DemoLoader.isDone && !GameStateBase.ChangingCulture)
		    {
		        SetupMenu();
		    }
            else
            {
                StartCoroutine(WaitForLoad());
            }
		}

        private IEnumerator WaitForLoad()
	    {
            var pos = transform.localPosition;
            // Parks the view at local (1000, 1000) while it is unconfigured; the saved position is
            // restored after SetupMenu.
            transform.localPosition = new Vector3(1000, 1000, 0);
            // Polls once per frame until the same condition that OnInitialize checks for the
            // immediate path holds.
            while (!GameView.DemoLoader.isDone || GameStateBase.ChangingCulture)
            {
                yield return null;
            }

            SetupMenu();
            transform.localPosition = pos;
        }

        private void SetupMenu()
	    {
            if (!hasLoadedUpsellAtlas)
            {
                // LoadAsync<GameObject> makes the asset a GameObject prefab; the copy is named
                // after the UpsellAtlases type, whose Instance supplies the sprites below.
                var gameObject = (GameObject)GameView.DemoLoader.asset;
                var go = Instantiate(gameObject);
                go.name = nameof(UpsellAtlases);
                hasLoadedUpsellAtlas = true;
            }

            var upsell = transform.FindChild("Upsell");
            Title.text = Strings.Localize(DataContext.Title);
		    Message.text = Strings.Localize(DataContext.Description);
		    // With no subheader the parent container is hidden, not just the text.
		    if (DataContext.Subheader != null)
		    {
		        string resultText = Strings.Localize(DataContext.Subheader.StringId, DataContext.Subheader.Arguments);
		        Subheader.text = resultText;
		        Subheader.transform.parent.gameObject.SetActive(true);
            }
		    else
		    {
                Subheader.transform.parent.gameObject.SetActive(false);
            }

            UpgradeButton.GetComponent<Image>().sprite = UpsellAtlases.Instance.DemoBuyButton;
		    DismissButton.GetComponent<Image>().sprite = UpsellAtlases.Instance.DemoCancelButton;
            IAPRefillLifeButton.GetComponent<Image>().sprite = UpsellAtlases.Instance.DemoBuyButton;

            RewardedAdButton.GetComponent<Image>().sprite = UpsellAtlases.Instance.DemoBuyButton;
            upgradeLabel = DataContext.BuyMoreLivesText;
            // Cached so Update can rewrite this label without searching for the "Label" child
            // again.
            upgradeButton = UpgradeButton.transform.FindChild("Label").GetComponent<TextMeshProUGUI>();
            upgradeButton.text = Strings.Localize(
                DataContext.BuyMoreLivesText,
                DataContext.PlatformType,
                DataContext.PlatformServiceType);

            UpgradeButton.onClick.AddListener(OnGiveFreeLives);
            DismissButton.transform.FindChild("Label").GetComponent<TextMeshProUGUI>().text = Strings.Localize(
                DataContext.CancelText,
                DataContext.PlatformType,
                DataContext.PlatformServiceType);
            IAPRefillLifeButton.transform.FindChild("Label").GetComponent<TextMeshProUGUI>().text = Strings.Localize(
                DataContext.BuyMoreLivesText,
                DataContext.PlatformType,
                DataContext.PlatformServiceType);
            RewardedAdButton.transform.FindChild("Label").GetComponent<TextMeshProUGUI>().text = Strings.Localize(
                DataContext.WatchAdForMoreLivesText,
                DataContext.PlatformType,
                DataContext.PlatformServiceType);
            RewardedAdButton.onClick.AddListener(OnShowAd);

            IAPRefillLifeButton.onPurchaseComplete.AddListener(OnRefillLivesPurchasedSucceeded);
            IAPRefillLifeButton.onPurchaseFailed.AddListener(OnRefillLivesPurchaseFailed);

            // Each option is shown only when LivesManager offers it; the ad button is also hidden
            // whenever ads are disabled.
            UpgradeButton.gameObject.SetActive(DataContext.LivesManager.ShouldGiveUserFreeLivesRefillButton);
            IAPRefillLifeButton.gameObject.SetActive(DataContext.LivesManager.ShouldGiveUserPaidLivesRefillButton);
            RewardedAdButton.gameObject.SetActive(DataContext.LivesManager.ShouldGiveUserWatchAdButton && !Ads.UnityAdManager.Instance.HasDisabledAds());

            ChallengesView.RegisterButtons(new[] { DismissButton.gameObject }, new[] { ActionType.Back, ActionType.Cancel });
            // Set last, so Update starts refreshing only after everything above is in place.
            isLoaded = true;
        }

        private void OnGiveFreeLives()
	    {
	        DataContext.OnLivesRefilledForFree();
        }

        private void OnShowAd()
        {
            // Success reports to OnWatchedAdForLives and cancellation to
            // OnWatchAdForLivesCancelled.
            Ads.UnityAdManager.Instance.ShowRewardedAd(DataContext.OnWatchedAdForLives, DataContext.OnWatchAdForLivesCancelled);
        }

        private void OnRefillLivesPurchasedSucceeded(UnityEngine.Purchasing.Product product)
        {
            DataContext.OnMoreLivesPurchased();
        }

        /// <summary>
        /// The failure reason is ignored; every failed purchase is reported as a cancellation.
        /// </summary>
        private void OnRefillLivesPurchaseFailed(UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason reason)
        {
            DataContext.OnMoreLivesPurchaseCancelled();
        }
    }
}
