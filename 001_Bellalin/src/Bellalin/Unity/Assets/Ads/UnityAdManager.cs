/*
 * Shows Unity Ads placements, a post-arcade ad and a rewarded ad for refilling lives, unless the
 * player owns the ad-removal product. Each constructed instance replaces the static Instance.
 */
using Bellalin.Common.Models.Ads;
using Bellalin.Common.Models.Players;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using static UnityEngine.Purchasing.IAPButton;

namespace Bellalin.Unity.Assets.Ads
{
    public class UnityAdManager : IAdManager
    {
        public UnityAdManager()
        {
            UnityAdManager.Instance = this;
        }

        public static UnityAdManager Instance { get; private set; }

        public void ShowPostArcadeAd()
        {
            if (HasDisabledAds())
            {
                return;
            }

            Advertisement.Show("postArcade");
        }

        public void ShowRewardedAd(LivesManager.OnPurchase onPurchase, Action onCancel)
        {
            // When ads are disabled, neither callback runs, so the caller gets no reward and no
            // cancel notice.
            if (HasDisabledAds())
            {
                return;
            }

            ShowOptions options = new ShowOptions();
            options.resultCallback = (result => {
               switch (result)
               {
                   // Only a fully watched ad grants the AdWatching purchase; a skipped or failed
                   // result goes to onCancel.
                   case ShowResult.Finished:
                       onPurchase(LivesManager.PurchaseType.AdWatching);
                       break;
                   default:
                       onCancel();
                       break;
               }
            });
            Advertisement.Show("refillLives", options);
        }

        public bool HasDisabledAds()
        {
            // Without a store manager, ads count as enabled; with one, owning the product requires
            // a receipt.
            if (IAPButtonStoreManager.Instance != null)
            {
                var product = IAPButtonStoreManager.Instance.GetProduct("com.telvolin.dramelix.iap.disableads");
                return product != null && product.hasReceipt;
            }

            return false;
        }
    }
}
