/*
 * Runs the Android platform services on a fresh folder and checks the fallback profile made when
 * sign-in fails. There is no profile at 2.5 s and one fake-id profile by 3.5 s, and it stays the
 * only one for 10 more seconds with a single ProfilesChanged. A second test saves a changed volume
 * through the platform and reads it back with a new repository and profile on the same folder.
 * StartPlatform creates the folder, the services and the change counter hook; RunSeconds pumps the
 * frames.
 */
using System.IO;
using System.Linq;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Dramelix.PlatformSpecific;
using Dramelix.PlatformSpecific.Persistence;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class PlatformTests
    {
        private IPlatformServices services;
        private IPlayerProfileFactory profiles;
        private Settings settings;
        private int profileChanges;

        private void StartPlatform(string folder)
        {
            Engine.Reset();
            Directory.CreateDirectory(folder);
            this.services = PlatformServicesFactory.CreateFactory().CreatePlatformServices(folder, Path.Combine(folder, "cache"));
            this.settings = new Settings(this.services.GameServiceSettings);
            this.profiles = this.services.CreatePlayerProfileFactory(new Bellalin.Unity.Assets.Graphics.UnityPictureFactory(), this.settings);
            this.services.CreateSessionManager(null, null, new NetworkMessageFactory(), null, null, null, null, this.settings, null, null);
            // Counts each ProfilesChanged; the fallback test expects exactly one.
            this.profiles.ProfileManager.ProfilesChanged += (sender, e) => this.profileChanges++;
        }

        private void RunSeconds(float seconds)
        {
            for (float time = 0; time < seconds; time += 1f / 60f)
            {
                Engine.RunFrame(1f / 60f);
                this.services.Update(Time.deltaTime);
                PlayerRepositoryBase.Instance.Update(Time.deltaTime);
            }
        }

        [Fact]
        public void FailedSignInMakesOneFallbackProfileAfterTheTimeOut()
        {
            this.StartPlatform(Path.Combine(HostRun.NewDataFolder(), "persistent"));

            // At 2.5 s the sign-in has not yet timed out.
            this.RunSeconds(2.5f);
            Assert.Null(this.profiles.ProfileManager.PrimaryProfile);

            // One more second, 3.5 s in all.
            this.RunSeconds(1f);
            var profile = this.profiles.ProfileManager.PrimaryProfile;
            Assert.NotNull(profile);
            Assert.True(profile.PlayerId.IsFake);

            this.RunSeconds(10f);
            // The same instance, a single profile and one change show that no second fallback
            // profile was made.
            Assert.Same(profile, this.profiles.ProfileManager.PrimaryProfile);
            Assert.Single(this.profiles.ProfileManager.Profiles);
            Assert.Equal(1, this.profileChanges);
        }

        [Fact]
        public void ARepositoryOnTheSameFolderReadsTheSavedProfileBack()
        {
            string folder = Path.Combine(HostRun.NewDataFolder(), "persistent");
            this.StartPlatform(folder);
            this.RunSeconds(3.5f);
            var profile = this.profiles.ProfileManager.PrimaryProfile;
            // A value other than the current one, so the reread can only match if the save took
            // effect.
            int volume = profile.SoundVolume == 3 ? 4 : 3;
            profile.SoundVolume = volume;
            bool saved = false;
            profile.AttemptToSaveGame(() => saved = true, true);
            this.RunSeconds(0.2f);
            Assert.True(saved);

            var repository = new AndroidPlayerRepository(this.services.GameServiceSettings, folder);
            // A new repository and a profile with a new fake id and an empty name on the same
            // folder. The assertion follows the constructor directly, with no repository Update.
            var reread = new NetworkProfile(PlayerId.GetFakePlayerId(), string.Empty, repository, this.settings, PlatformServicesType.GooglePlayGames, this.services.EntitlementManager);

            Assert.Equal(volume, reread.SoundVolume);
        }
    }
}
