/*
 * Round-trips a profile through the Android repository on disk. One profile gets new settings, a
 * stat, level marks, an unlock and a used life, and is saved with a forced save. A second profile
 * opened on the same folder must read every value back. OpenProfile gives each profile its own
 * repository, and the test pumps that repository's Update so that loads and saves complete.
 */
using System;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Dramelix.PlatformSpecific.Persistence;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Unlocks")]
    public class PersistenceTests
    {
        /// <summary>
        /// The primary profile as the Android profile factory makes it: its constructor loads the
        /// save through the repository, and the repository's Update finishes the load.
        /// </summary>
        static NetworkProfile OpenProfile(string folder, out AndroidPlayerRepository repository)
        {
            GameServiceSettings serviceSettings = ModelSetup.AndroidServiceSettings();
            repository = new AndroidPlayerRepository(serviceSettings, folder);
            // A fixed player id, so both opens address the same save.
            var profile = new NetworkProfile(new PlayerId(PlayerType.ANDROID_USER, 77ul, 0), "Player", repository,
                new Settings(serviceSettings), serviceSettings.PlatformServicesType, ModelSetup.AndroidEntitlements());
            // One zero-length update finishes the load the constructor started.
            repository.Update(0f);
            return profile;
        }

        [Fact]
        public void ASavedProfileLoadsBackWithItsSettingsStatsAndLevelProgress()
        {
            string folder = ModelSetup.NewFolder();
            AndroidPlayerRepository repository;
            NetworkProfile first = OpenProfile(folder, out repository);

            first.SoundVolume = 3;
            first.ColorMode = ColorMode.HighContrast;
            first.ShouldVibrate = false;
            first.CharacterIndex = 4;
            first.Stats.Add(StatType.TotalMatchVictoriesStoryLevel, 40);
            first.SelectedLevelId = 212;
            // Two starts and then a completion of level 212 with 75, read back below as 2 attempts
            // and 75 time spent.
            first.MarkCurrentLevelAsStarted();
            first.MarkCurrentLevelAsStarted();
            first.MarkCurrentLevelAsCompleted(212, 75);
            first.SelectedLevelId = 213;
            // Level 213 is skipped while selected, and it is still the selected level after the
            // reload.
            first.MarkCurrentLevelAsSkipped();
            first.UnlockableSettings.UnlockSettingsForLevelCompletion(429);
            // A reset used on level 213, followed by a lives update; the reload expects one life
            // fewer than the default maximum.
            first.LivesManager.OnResetUsed(first.PlayerId, 213);
            first.LivesManager.Update(null, 0.5f);

            // The game updates the repository every frame: the saves the marks started finish
            // before the forced one.
            for (int i = 0; i < 10; i++)
            {
                // Ten updates of 0.1 s each, one second in all.
                repository.Update(0.1f);
            }
            bool saved = false;
            first.AttemptToSaveGame(() => saved = true, true);
            // Pumps until the callback fires, with at most ten updates.
            for (int i = 0; i < 10 && !saved; i++)
            {
                repository.Update(0.1f);
            }
            Assert.True(saved);

            NetworkProfile second = OpenProfile(folder, out repository);

            Assert.Equal(3, second.SoundVolume);
            Assert.Equal(ColorMode.HighContrast, second.ColorMode);
            Assert.False(second.ShouldVibrate);
            Assert.Equal(4, second.CharacterIndex);
            Assert.Equal(40, second.Stats.Get(StatType.TotalMatchVictoriesStoryLevel));
            Assert.Equal(213, second.SelectedLevelId);
            Assert.True(second.GetLevelStatus(212).IsCleared());
            Assert.Equal(2, second.GetLevelStatus(212).NumberOfAttempts());
            Assert.Equal(75, second.GetLevelStatus(212).TimeSpent);
            Assert.False(second.GetLevelStatus(212).IsSkipped);
            Assert.True(second.GetLevelStatus(213).IsSkipped);
            // Level 214 was never marked, so it loads uncleared.
            Assert.False(second.GetLevelStatus(214).IsCleared());
            Assert.True(second.UnlockableSettings.IsAvatarUnlocked(AvatarType.QueenBee));
            // The test expects the completion to have unlocked QueenBee but not JungleKing.
            Assert.False(second.UnlockableSettings.IsAvatarUnlocked(AvatarType.JungleKing));
            Assert.Equal(LivesManager.DefaultMaxLifeCount - 1, second.LivesManager.LivesRemaining);
        }
    }
}
