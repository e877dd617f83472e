/*
 * Compares the title menu offered under the Android trial entitlement with the menu offered under
 * a paid licence. PaidEntitlements gives every player id the same fully unlocked Entitlement and
 * answers an upgrade attempt with a new, empty request. TitleSetup assembles settings, a profile
 * manager holding one network profile with a story-level victory stat, an input manager with no
 * controllers, a SessionManager, a Versus and a Title, passing null for many constructor
 * arguments. Menu enters that Title and returns the option ids in order. SignInTests also uses
 * TitleSetup for its settings, profiles and input.
 */
using System.Collections.Generic;
using System.Linq;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// A paid licence, as a platform would report it once the purchase went through.
    /// </summary>
    internal sealed class PaidEntitlements : EntitlementManager
    {
        /// <summary>
        /// A single static instance is shared by every player: level 100, with story, arcade and
        /// hosting all unlocked.
        /// </summary>
        public static readonly Entitlement Full = new Entitlement
        {
            Name = StringId.FullSku,
            Level = 100,
            CanPlayStory = FeatureAvailability.Unlocked,
            CanPlayArcade = FeatureAvailability.Unlocked,
            CanHostMultiplayer = FeatureAvailability.Unlocked,
        };

        public override EntitlementRequest AttemptToUpgrade(PlayerId playerId)
        {
            // Each call returns a new request object, with no properties set.
            return new EntitlementRequest();
        }

        /// <summary>
        /// The player id is ignored, so every player gets Full.
        /// </summary>
        protected override Entitlement GetPlayersEntitlement(PlayerId playerId)
        {
            return Full;
        }
    }

    /// <summary>
    /// The title's surroundings as GameView builds them: settings, a primary profile that has won
    /// a story level, the session manager and the versus.
    /// </summary>
    internal sealed class TitleSetup
    {
        /// <summary>
        /// Field initializers run before the constructor body, so Settings, Profiles and Input
        /// already exist when the constructor uses them.
        /// </summary>
        public readonly Settings Settings = new Settings(ModelSetup.AndroidServiceSettings());
        public readonly PlayerProfileManager Profiles = new PlayerProfileManager();
        public readonly InputManager Input = new InputManager(new List<IController>());
        public readonly SessionManager Sessions;
        public readonly Versus Versus;
        public readonly Title Title;

        public TitleSetup(EntitlementManager entitlements)
        {
            var profile = new NetworkProfile(new PlayerId(PlayerType.Network, 5ul, 0), "Player", new NullPlayerRepository(), Settings, PlatformServicesType.GooglePlayGames, entitlements);
            // One story-level victory is recorded on the profile before it is added to the
            // manager.
            profile.Stats.Set(StatType.TotalMatchVictoriesStoryLevel, 1);
            Profiles.AddProfile(profile);
            // The same entitlement manager given to the profile is passed to the session manager.
            Sessions = new SessionManager(Settings, Input, null, null, null, null, null, null, null, null, null, null, null, null, entitlements);
            Versus = new Versus(Profiles, null, Input, null, null, null, Sessions, Settings, new SilentSoundPlayer(), null, null, null, null);
            // This Title gets null where SignInTests passes a UnityApplication.
            Title = new Title(null, Input, Versus, Settings, new SilentSoundPlayer(), Profiles, null, null, null);
        }
    }

    [Collection("Host")]
    public class TitleTests
    {
        private static StringId[] Menu(EntitlementManager entitlements)
        {
            var title = new TitleSetup(entitlements).Title;
            title.Enter(null);
            // The ids are read only after Enter has been called with no previous state.
            return title.Options.Select(option => option.Id).ToArray();
        }

        [Fact]
        public void AFullLicenceOffersTheFullStoryArcadeAndHostingThatTheMobileTrialHoldsBack()
        {
            // The arrays are compared element by element, so order counts. The paid menu adds
            // MultiPlayerStart and shows Arcade in place of FullArcadeArtifact.
            Assert.Equal(new[] { StringId.StartStoryMode, StringId.FullArcadeArtifact, StringId.Challenges, StringId.ViewExtras }, Menu(ModelSetup.AndroidEntitlements()));
            Assert.Equal(new[] { StringId.StartStoryMode, StringId.MultiPlayerStart, StringId.Arcade, StringId.Challenges, StringId.ViewExtras }, Menu(new PaidEntitlements()));
        }
    }
}
