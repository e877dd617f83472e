/*
 * End-to-end checks of lives, store offers, ads and the rating prompt. Most tests first build a
 * saved profile with SavedPlayer, which ticks the platform services frame by frame until the
 * primary profile exists, applies a change and waits for the save to finish. HostRun.Run then
 * starts the game on that folder with a script of frames, touches, clicks and screen dumps. The
 * output is split on "> screen" so each dump can be checked in order. The purchase test instead
 * drives the SelectMode menu and an IAPButton in-process, and restores the process-wide receipt
 * and flag in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Bellalin.Unity.Assets.Ads;
using Bellalin.Unity.Assets.Resources;
using Dramelix.PlatformSpecific;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// Lives and the store: the stand-ins answer every purchase unpaid and every ad not shown, so
    /// only the wait lets a player without lives play, and only a purchase the test marks paid
    /// lifts what it buys.
    /// </summary>
    [Collection("Host")]
    public class LivesAndPurchasesTests
    {
        /// <summary>
        /// "(Clone)" is the name Unity gives an instantiated prefab, so the popup's buttons are
        /// addressed under that instance.
        /// </summary>
        private const string OutOfLives = "PopupCanvas/PlayerOutOfLivesPrefab(Clone)/";

        [Fact]
        public void OutOfLivesBlocksTheNextLevelUntilALifeRefills()
        {
            // Levels 100-113 won, none of ten lives left, the last one lost just now.
            string folder = SavedPlayer(profile => LastLifeLost(profile, TimeSpan.Zero));
            // There are four "screen" commands, so Split gives five pieces. Piece [0] is the
            // output before the first dump, and screens[1] to screens[4] follow each dump in turn.
            string[] screens = HostRun.Run(folder,
                "frames 600", "touch SelectOption", "frames 100", "screen",
                "click " + OutOfLives + "IAPRefillLifeButton", "frames 60", "click " + OutOfLives + "RewardedAdButton", "frames 60", "screen",
                "click " + OutOfLives + "DismissButton", "frames 120", "screen",
                "touch SelectOption", "frames 120", "screen", "quit").Split("> screen");

            // The first dump comes after touching SelectOption on the selected level 114 with no
            // lives left.
            Assert.Contains("overlay: PlayerOutOfLives", screens[1]);
            Assert.Contains(OutOfLives + "Title: Out of Lives", screens[1]);
            Assert.Contains(OutOfLives + "IAPRefillLifeButton/Label: Buy More Lives", screens[1]);
            // Buying is not paid and the ad is not shown: no life, the screen stays.
            Assert.Contains("overlay: PlayerOutOfLives", screens[2]);
            // Cancel goes back to the map, where the next level is refused again.
            Assert.Contains("main: Overworld", screens[3]);
            // "overlay: -" is the dump's line when no overlay is open.
            Assert.Contains("overlay: -", screens[3]);
            // The fourth dump comes after selecting the level again from the map.
            Assert.Contains("overlay: PlayerOutOfLives", screens[4]);

            // Ten minutes later one life has come back and the level starts.
            folder = SavedPlayer(profile => LastLifeLost(profile, TimeSpan.FromMinutes(10.5)));
            string output = HostRun.Run(folder, "frames 600", "touch SelectOption", "frames 120", "screen", "quit");
            Assert.Contains("main: Playing", output);
            Assert.Contains("overlay: -", output);
        }

        [Fact]
        public void ResettingALevelOnTheLastLifeShowsOutOfLives()
        {
            string folder = SavedPlayer(profile =>
            {
                LastLifeLost(profile, TimeSpan.Zero);
                // The first argument 1 replaces the 0 set by LastLifeLost, so one life is left.
                // The timestamp is now, so no refill adds to it before the reset uses it up.
                profile.LivesManager.OverwriteProperties(1, DateTime.UtcNow, DateTime.MinValue, LivesManager.DefaultMaxLifeCount, 1, 4, 0, 0);
            });
            // After 250 frames of the level and a Fire, the first dump shows no overlay.
            // ResetPuzzle then spends the last life, and the second dump shows the popup over
            // Playing.
            string[] screens = HostRun.Run(folder, "frames 600", "touch SelectOption", "frames 250", "touch Fire", "frames 60", "screen", "touch ResetPuzzle", "frames 120", "screen", "quit").Split("> screen");

            Assert.Contains("overlay: -", screens[1]);
            Assert.Contains("main: Playing", screens[2]);
            Assert.Contains("overlay: PlayerOutOfLives", screens[2]);

            // The lost life was saved: starting the game again does not give it back.
            string output = HostRun.Run(folder, "frames 600", "touch SelectOption", "frames 120", "screen", "quit");
            Assert.Contains("overlay: PlayerOutOfLives", output);
        }

        [Fact]
        public void UnpaidUpgradeAndRemoveAdsLeaveTheArcadeLockedAndTheAdsOn()
        {
            string folder = SavedPlayer(profile => profile.Stats.Set(StatType.TotalMatchVictoriesStoryLevel, 1));
            const string Menu = "PopupCanvas/SelectModePrefab(Clone)/Menu/";
            // At the title, one step down and Fire lead to SelectMode, as the first assertion
            // confirms. Both offers are then clicked, and the store answers unpaid.
            string output = HostRun.Run(folder,
                "frames 600", "axis Joy1-Vertical1 -1", "frames 5", "button Joy1-Fire", "frames 120",
                "click " + Menu + "DisableAds", "frames 60", "click " + Menu + "UpgradeToUnlockArcadeMode", "frames 60", "screen", "quit");

            Assert.Contains("main: SelectMode", output);
            Assert.Contains(Menu + "DisableAds/Label: Remove Ads", output);
            // The offers' labels are still listed and the locked arcade entry still shows, so
            // neither unpaid click changed the menu.
            Assert.Contains(Menu + "UpgradeToUnlockArcadeMode/Label", output);
            Assert.Contains(Menu + "MarathonArcadeLocked/Label", output);
        }

        [Fact]
        public void RemoveAdsMarkedPaidByTheTestHidesTheOfferAndStopsTheAds()
        {
            var ads = new UnityAdManager();
            var setup = new TitleSetup(ModelSetup.AndroidEntitlements());
            // The static flag is seeded from the ad manager before the menu is built, so the menu
            // starts from the ads' current state.
            SelectMode.HasDisabledAds = ads.HasDisabledAds();
            var menu = new SelectMode(new[] { ModeType.Marathon }, setup.Versus, NullController.Instance, setup.Settings, new SilentSoundPlayer(), null, setup.Profiles);
            menu.Enter(null);
            // Single throws unless exactly one menu option wraps a PurchaseCommand. With only
            // Marathon offered, that is the remove-ads offer.
            var offer = menu.Options.Select(option => option.InnerCommand).OfType<PurchaseCommand>().Single();
            // The menu entry's store button, wired as MenuOption wires it.
            var button = new GameObject(offer.Id.ToString()).AddComponent<IAPButton>();
            button.SetProductId(offer.ProductId);
            button.onPurchaseComplete.AddListener(product => offer.OnPurchaseSucceeded());
            button.onPurchaseFailed.AddListener((product, reason) => offer.OnPurchaseFailed());
            // The product is fetched before buying so the finally block can clear its receipt.
            Product removeAds = IAPButton.IAPButtonStoreManager.Instance.GetProduct(offer.ProductId);
            try
            {
                button.PurchaseProduct();
                Assert.Equal(CommandState.Enabled, offer.GetCommandState());
                Assert.False(ads.HasDisabledAds());
                bool adTried = false;
                // While the ad is not shown, the second callback runs. After the paid purchase
                // below it is not called at all.
                ads.ShowRewardedAd(lives => { }, () => adTried = true);
                Assert.True(adTried);

                // Once the product is marked paid, the next PurchaseProduct completes.
                // onPurchaseComplete then calls OnPurchaseSucceeded, and the offer turns Hidden.
                IAPButton.IAPButtonStoreManager.Instance.MarkPaidForTest(offer.ProductId);
                button.PurchaseProduct();
                Assert.Equal(CommandState.Hidden, offer.GetCommandState());
                Assert.True(ads.HasDisabledAds());
                adTried = false;
                ads.ShowRewardedAd(lives => { }, () => adTried = true);
                Assert.False(adTried);
            }
            finally
            {
                // The store and the flag are shared by the whole process: the purchase is taken back.
                typeof(Product).GetProperty("hasReceipt").SetValue(removeAds, false);
                SelectMode.HasDisabledAds = false;
            }
        }

        [Fact]
        public void AfterFifteenMinutesOfPlayTheTitleAsksOnceForARating()
        {
            string prompt = "native: PaperPlaneTools.RateBox.Show(Do you like this game?";
            // 16 * 60 = 960 seconds of play is over fifteen minutes. The script also leaves the
            // title and comes back, to show that the prompt is not repeated.
            string output = HostRun.Run(SavedPlayer(profile => Played(profile, 16 * 60)), "frames 600", "screen", "button Joy1-Fire", "frames 120", "button Joy1-Back", "frames 120", "screen", "quit");
            Assert.Contains("main: Title", output);
            // The free game hands the prompt to the review maker straight away, once a start.
            Assert.Single(output.Split(prompt).Skip(1));

            // At 14 * 60 = 840 seconds, under fifteen minutes, no prompt appears.
            Assert.DoesNotContain(prompt, HostRun.Run(SavedPlayer(profile => Played(profile, 14 * 60)), "frames 600", "screen", "quit"));
        }

        [Fact]
        public void RateGameMenuRateCallsTheReviewMakerAndCloseDoesNot()
        {
            Engine.Reset();
            string saves = HostRun.NewDataFolder();
            var services = PlatformServicesFactory.CreateFactory().CreatePlatformServices(saves, saves);
            services.ReviewMaker = new Assets.Reviews.RateBoxReviewMaker();
            // A one-row table in Id,Form,Text form gives the review string the text the native
            // call is checked for.
            Strings.LocalizedStrings = new LocalizedStrings("Id,Form,Text\nUI_GENERIC_REVIEW_US_LIKE_THIS,,Do you like this game?\n");

            var closed = new RateGameMenu(new SilentSoundPlayer(), null, NullController.Instance, services, null, true);
            Assert.True(closed.OnInput(NullController.Instance, ActionType.CloseMenu));
            // Engine.JavaCalls records the native calls made, so closing the menu must leave it
            // empty.
            Assert.Empty(Engine.JavaCalls);

            var rated = new RateGameMenu(new SilentSoundPlayer(), null, NullController.Instance, services, null, true);
            Assert.True(rated.OnInput(NullController.Instance, ActionType.SelectOption));
            // Selecting the option must make exactly one call, and that call passes the localized
            // prompt to RateBox.Show.
            Assert.Single(Engine.JavaCalls, call => call.StartsWith("PaperPlaneTools.RateBox.Show(Do you like this game? |"));
        }

        private static void Played(NetworkProfile profile, int seconds)
        {
            profile.Stats.Set(StatType.TotalMatchVictoriesStoryLevel, 1);
            // One story victory is set as well as the play time, in seconds.
            profile.Stats.Set(StatType.TotalPlayTimeInSeconds, seconds);
        }

        private static void LastLifeLost(NetworkProfile profile, TimeSpan ago)
        {
            // Ids 100 to 113 are completed, fourteen levels, so 114 is the next one and is
            // selected.
            for (int level = 100; level < 114; level++)
            {
                profile.PlayerSettings.MarkLevelAsCompleted(level, 20);
            }
            profile.SelectedLevelId = 114;
            // Refilled free once and run out four times before: the paid refill and the ad are offered.
            profile.LivesManager.OverwriteProperties(0, DateTime.UtcNow - ago, DateTime.MinValue, LivesManager.DefaultMaxLifeCount, 1, 4, 0, 0);
        }

        /// <summary>The platform's own fallback profile, changed and saved as the game saves it.</summary>
        private static string SavedPlayer(Action<NetworkProfile> change)
        {
            string folder = HostRun.NewDataFolder();
            // The profile is saved under "persistent" inside the returned folder, which
            // HostRun.Run is given as its data root.
            string saves = Path.Combine(folder, "persistent");
            Engine.Reset();
            Directory.CreateDirectory(saves);
            var services = PlatformServicesFactory.CreateFactory().CreatePlatformServices(saves, Path.Combine(saves, "cache"));
            var settings = new Settings(services.GameServiceSettings);
            var profiles = services.CreatePlayerProfileFactory(new Bellalin.Unity.Assets.Graphics.UnityPictureFactory(), settings);
            services.CreateSessionManager(null, null, new NetworkMessageFactory(), null, null, null, null, settings, null, null);
            bool changed = false, saved = false;
            // Each pass advances the engine one 1/60 s frame, then ticks the services and the
            // repository. The loop stops as soon as the save callback fires, or after 600 frames,
            // ten simulated seconds.
            for (int frame = 0; frame < 600 && !saved; frame++)
            {
                Engine.RunFrame(1f / 60f);
                services.Update(Time.deltaTime);
                PlayerRepositoryBase.Instance.Update(Time.deltaTime);
                var profile = profiles.ProfileManager.PrimaryProfile as NetworkProfile;
                // The change and save happen once, on the first frame where the primary profile
                // exists.
                if (profile != null && !changed)
                {
                    changed = true;
                    change(profile);
                    profile.AttemptToSaveGame(() => saved = true, true);
                }
            }
            // This fails if the profile never appeared or the save did not complete within the 600
            // frames.
            Assert.True(saved);
            return folder;
        }
    }
}
