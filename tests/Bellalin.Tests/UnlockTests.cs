/*
 * Checks which rewards UnlockableSettings grants on level completion. The first test completes
 * levels 100 to 1229 in order. Before and after each completion it compares the modifier and
 * avatar bitmasks to find what that level newly grants, and it records the first level at which
 * more than one concurrent modifier is allowed. The second test clears the static pending queues,
 * then checks three things: a level with no reward leaves HasChanges false, repeating a rewarding
 * level queues its reward only once, and the persisted modifier mask holds just what was granted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// The unlock popups are static queues, so these run apart from the other tests that unlock.
    /// </summary>
    [Collection("Unlocks")]
    public class UnlockTests
    {
        [Fact]
        public void CompletingTheStoryInOrderUnlocksEachRewardAtItsLevel()
        {
            var unlockables = new PlayerSettings(true).UnlockableSettings;
            var modifierLevels = new List<string>();
            var avatarLevels = new List<string>();
            int concurrentModifiersLevel = 0;

            // The bound is exclusive, so the last level is 1229. The level divided by 100 gives
            // its world: levels 100 to 199 are world 1, and levels 1200 to 1229 are world 12.
            for (int level = 100; level < 1230; level++)
            {
                uint modifiersBefore = unlockables.UnlockedModifiersForPersistance;
                int avatarsBefore = unlockables.UnlockedAvatars;
                unlockables.UnlockSettingsForLevelCompletion(level);

                // ANDing with the complement keeps only the bits that are set now and were not set
                // before. For example, 0b0011 after and 0b0001 before give 0b0010, so the cast
                // names the newly granted flag.
                uint newModifiers = unlockables.UnlockedModifiersForPersistance & ~modifiersBefore;
                if (newModifiers != 0)
                {
                    modifierLevels.Add(level + " " + (ConfigurationModifier)newModifiers);
                    Assert.True(unlockables.IsModifierUnlocked((ConfigurationModifier)newModifiers));
                    // Integer division maps the level to its world. For example, 129 / 100 = 1 and
                    // 1009 / 100 = 10, and that world must be the one tied to the modifier.
                    Assert.Equal(level / 100, UnlockableSettings.WorldIdToUnlockModifier((ConfigurationModifier)newModifiers));
                }
                int newAvatars = unlockables.UnlockedAvatars & ~avatarsBefore;
                if (newAvatars != 0)
                {
                    // Log2 gives the index of the highest set bit, so a new mask of 16 gives 4,
                    // and the avatar is read as AvatarType 4.
                    var avatar = (AvatarType)BitOperations.Log2((uint)newAvatars);
                    avatarLevels.Add(level + " " + avatar);
                    Assert.True(unlockables.IsAvatarUnlocked(avatar));
                }
                // Only the first level that lifts the limit above one is kept, because the check
                // stops once the level is non-zero.
                if (concurrentModifiersLevel == 0 && unlockables.MaxNumberOfConcurrentModifiers > 1)
                {
                    concurrentModifiersLevel = level;
                }
            }

            // Modifiers come at level 129 and then at the x09 level of each world from 2 to 11.
            // Avatars come at the x29 level of worlds 4 to 11.
            Assert.Equal(new[] { "129 ShotBlockers", "209 FloatingBlockers", "309 Wildcards", "409 RepeatedColorLock", "509 Sprouts", "609 StaggeredBlockLock", "709 RowShift", "809 DoubleShot", "909 ColumnFlip", "1009 SecondShotPassThrough", "1109 NoRepeatedColumns3" }, modifierLevels);
            Assert.Equal(new[] { "429 QueenBee", "529 JungleKing", "629 SnowQueen", "729 LichKing", "829 QueenOfHearts", "929 HomecomingKing", "1029 DancingQueen", "1129 TheKing" }, avatarLevels);
            Assert.Equal(1209, concurrentModifiersLevel);
            // By the end of the run, the limit has reached the highest value the settings allow.
            Assert.Equal(UnlockableSettings.MaxConcurrentModifiersPossible, unlockables.MaxNumberOfConcurrentModifiers);
        }

        [Fact]
        public void ARewardIsAnnouncedOnceAndOtherLevelsGrantNothing()
        {
            var settings = new PlayerSettings(true);
            var unlockables = settings.UnlockableSettings;
            // These queues are static and outlive each test instance, so they are emptied before
            // anything is counted.
            AvatarUnlockedMenu.PendingUnlockedAvatars.Clear();
            ModifierUnlockedMenu.PendingUnlockedModifiers.Clear();
            SkipTokenUnlockedMenu.PendingSkipTokens.Clear();

            // HasChanges is cleared so that the completion of level 130 is judged on its own.
            settings.HasChanges = false;
            unlockables.UnlockSettingsForLevelCompletion(130);
            Assert.False(settings.HasChanges);
            Assert.Equal(ConfigurationModifier.None, UnlockableSettings.LevelIdToConfigurationModifier(130));

            unlockables.UnlockSettingsForLevelCompletion(429);
            // Each rewarding level is completed twice. The assertions below expect one queued
            // entry per reward, not two.
            unlockables.UnlockSettingsForLevelCompletion(429);
            unlockables.UnlockSettingsForLevelCompletion(509);
            unlockables.UnlockSettingsForLevelCompletion(509);
            unlockables.UnlockSettingsForLevelCompletion(114);
            Assert.True(settings.HasChanges);

            Assert.Equal(new[] { AvatarType.QueenBee }, AvatarUnlockedMenu.PendingUnlockedAvatars.ToArray());
            Assert.Equal(new[] { ConfigurationModifier.Sprouts }, ModifierUnlockedMenu.PendingUnlockedModifiers.ToArray());
            Assert.Equal(new[] { 1 }, SkipTokenUnlockedMenu.PendingSkipTokens.ToArray());
            // On fresh settings, the persisted modifier mask is exactly Sprouts' bit, which is the
            // only modifier these completions granted.
            Assert.Equal((uint)ConfigurationModifier.Sprouts, unlockables.UnlockedModifiersForPersistance);
        }
    }
}
