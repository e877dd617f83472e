/*
 * Tracks which avatars and board modifiers a player has unlocked, kept as bit masks, and grants
 * new ones from a fixed per-level schedule. UnlockSettingsForLevelCompletion finds the completed
 * level in UnlockSchedule and sends the entry to UnlockAvatar, UnlockModifier, UnlockSkipToken or
 * UnlockMaxConcurrentModifiers. Each of these updates persisted state or queues a popup on a
 * menu's static queue. The members named ...ForPersistance hold the saved values. The unsuffixed
 * members lay the unlock-everything hack and party mode over those values, so they report what
 * play should use. The avatar list is built lazily and cached until UnlockedAvatars is next
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Persistence
{
    /// <summary>
    /// One schedule entry: the level that grants it plus exactly one payload. Each constructor sets
    /// one nullable field and leaves the other three null, and UnlockSettingsForLevelCompletion
    /// uses that to tell the kinds apart. An int literal, as in new UnlockableInfo(114, 1), binds
    /// to the skip-token overload, while only true or false binds to the concurrent-modifiers
    /// overload.
    /// </summary>
    public struct UnlockableInfo
    {
        /// <summary>
        /// The hundreds part is the world number, e.g. 309 gives world 3 in
        /// WorldIdToUnlockModifier.
        /// </summary>
        public readonly int LevelId;
        public readonly AvatarType? AvatarType;
        public readonly ConfigurationModifier? ConfigurationModifier;
        public readonly int? SkipTokens;
        public readonly bool? ConcurrentModifiers;

        public UnlockableInfo(int levelId, AvatarType avatarType)
        {
            LevelId = levelId;
            AvatarType = avatarType;
            ConfigurationModifier = null;
            SkipTokens = null;
            ConcurrentModifiers = null;
        }

        public UnlockableInfo(int levelId, ConfigurationModifier configurationModifier)
        {
            LevelId = levelId;
            AvatarType = null;
            ConfigurationModifier = configurationModifier;
            SkipTokens = null;
            ConcurrentModifiers = null;
        }

        public UnlockableInfo(int levelId, int skipTokens)
        {
            LevelId = levelId;
            AvatarType = null;
            ConfigurationModifier = null;
            SkipTokens = skipTokens;
            ConcurrentModifiers = null;
        }

        public UnlockableInfo(int levelId, bool concurrentModifiers)
        {
            LevelId = levelId;
            AvatarType = null;
            ConfigurationModifier = null;
            SkipTokens = null;
            ConcurrentModifiers = concurrentModifiers;
        }
    }

    public class UnlockableSettings
    {
        #region Static Members

        /// <summary>
        /// PopulateUnlockedList scans avatar values 0 through 11 only, so values of 12 or more
        /// never appear in AvailableAvatars.
        /// </summary>
        private static readonly int NumberOfAvatars = 12;

        /// <summary>
        /// Every lookup scans this array in order and acts on the first entry whose LevelId
        /// matches, so a level should appear at most once. WorldIdToUnlockModifier likewise reports
        /// only the first entry for a modifier.
        /// </summary>
        private static readonly UnlockableInfo[] UnlockSchedule = new[]
        {
            new UnlockableInfo(114, 1),

            new UnlockableInfo(129, ConfigurationModifier.ShotBlockers),
            new UnlockableInfo(209, ConfigurationModifier.FloatingBlockers),
            new UnlockableInfo(214, 1),

            new UnlockableInfo(309, ConfigurationModifier.Wildcards),
            new UnlockableInfo(314, 1),

            new UnlockableInfo(409, ConfigurationModifier.RepeatedColorLock),
            new UnlockableInfo(414, 1),

            new UnlockableInfo(429, AvatarType.QueenBee),
            new UnlockableInfo(509, ConfigurationModifier.Sprouts),
            new UnlockableInfo(514, 1),

            new UnlockableInfo(529, AvatarType.JungleKing),
            new UnlockableInfo(609, ConfigurationModifier.StaggeredBlockLock),
            new UnlockableInfo(614, 1),

            new UnlockableInfo(629, AvatarType.SnowQueen),
            new UnlockableInfo(709, ConfigurationModifier.RowShift),
            new UnlockableInfo(714, 1),

            new UnlockableInfo(729, AvatarType.LichKing),
            new UnlockableInfo(809, ConfigurationModifier.DoubleShot),
            new UnlockableInfo(814, 1),

            new UnlockableInfo(829, AvatarType.QueenOfHearts),
            new UnlockableInfo(909, ConfigurationModifier.ColumnFlip),
            new UnlockableInfo(914, 1),

            new UnlockableInfo(929, AvatarType.HomecomingKing),
            new UnlockableInfo(1009, ConfigurationModifier.SecondShotPassThrough),
            new UnlockableInfo(1014, 1),

            new UnlockableInfo(1029, AvatarType.DancingQueen),
            new UnlockableInfo(1109, ConfigurationModifier.NoRepeatedColumns3),
            new UnlockableInfo(1114, 1),

            new UnlockableInfo(1129, AvatarType.TheKing),
            new UnlockableInfo(1214, 1),

            new UnlockableInfo(1209, true)
        };

        /// <summary>
        /// The default cap is 3. Because the property is a settable static, changing it affects
        /// every instance: it changes both the hack/party limit and the value
        /// UnlockMaxConcurrentModifiers copies in.
        /// </summary>
        static UnlockableSettings()
        {
            MaxConcurrentModifiersPossible = 3;
        }

        public static int MaxConcurrentModifiersPossible { get; set; }

        #endregion

        /// <summary>
        /// Cached result of PopulateUnlockedList; null marks it stale so that the next
        /// AvailableAvatars read rebuilds it.
        /// </summary>
        private int[] availableAvatars;
        /// <summary>
        /// Persisted avatar mask where bit n stands for avatar value n, e.g. avatar value 3 is bit
        /// 8.
        /// </summary>
        private int unlockedAvatars;
        private IPlayerSettings playerSettings;
        
        public int UnlockedAvatars
        {
            get { return unlockedAvatars; }
            set
            {
                if (unlockedAvatars != value)
                {
                    unlockedAvatars = value;
                }
                // The cache is cleared on every assignment, even when the value is unchanged, so
                // the next read reflects the mask as assigned.
                availableAvatars = null;
            }
        }

        /// <summary>
        /// The modifiers that are unlocked for the persistent user (including world config changes)
        /// </summary>
        public uint UnlockedModifiersForPersistance { get; set; }

        /// <summary>
        /// The modifiers that are unlocked for the persistent user AND that ignore all other unlocking methods (hack and party mode)
        /// </summary>
        public uint UnlockedModifiers
        {
            get 
            {
                bool haveAllUnlockables = Overworld.UnlockEverythingHack || EntitlementManager.PartyModeEnabled;
                // The hack or party mode ORs the fixed mask 65535 over the persisted bits without
                // touching UnlockedModifiersForPersistance, so clearing those flags brings back
                // the saved set.
                return UnlockedModifiersForPersistance | (uint)(haveAllUnlockables ? 65535 : 0);
            }
        }

        public int[] AvailableAvatars
        {
            get
            {
                if (availableAvatars == null)
                {
                    PopulateUnlockedList();
                }
                return availableAvatars;
            }
        }

        public int MaxNumberOfConcurrentModifiers
        {
            get
            {
                // Under the hack or party mode the static cap replaces the persisted count;
                // otherwise the persisted count applies, which the constructor sets to 1.
                if (Overworld.UnlockEverythingHack || EntitlementManager.PartyModeEnabled)
                {
                    return MaxConcurrentModifiersPossible;
                }
                return MaxNumberOfConcurrentModifiersForPersistence;
            }
        }

        public int MaxNumberOfConcurrentModifiersForPersistence { get; set; }

        /// <summary>
        /// Returns the world of the first schedule entry for the modifier. A modifier with no
        /// entry, such as None, throws, because avatar and other entries carry a null modifier that
        /// never compares equal.
        /// </summary>
        public static int WorldIdToUnlockModifier(ConfigurationModifier modifier)
        {
            foreach (var unlockableInfo in UnlockSchedule)
            {
                if (unlockableInfo.ConfigurationModifier == modifier)
                {
                    // Integer division drops the level within the world, e.g. 1009 / 100 = 10 for
                    // SecondShotPassThrough.
                    int worldId = unlockableInfo.LevelId / 100;
                    return worldId;
                }
            }

            throw new ArgumentException(@"Modifier is not unlockable: " + modifier);
        }

        /// <summary>
        /// A level that is not in the schedule gives None. A scheduled level that grants something
        /// other than a modifier gives default(ConfigurationModifier), the zero enum value, because
        /// its payload is null.
        /// </summary>
        public static ConfigurationModifier LevelIdToConfigurationModifier(int levelId)
        {
            for (int i = 0; i < UnlockSchedule.Length; i++)
            {
                UnlockableInfo info = UnlockSchedule[i];
                if (info.LevelId == levelId)
                {
                    return info.ConfigurationModifier.GetValueOrDefault();
                }
            }
            return ConfigurationModifier.None;
        }

        /// <summary>
        /// Assigning through the UnlockedAvatars property leaves the avatar cache null. The
        /// concurrent-modifier count is not passed in and always starts at 1.
        /// </summary>
        public UnlockableSettings(int unlockedAvatars, uint unlockedModifiers, IPlayerSettings playerSettings)
        {
            UnlockedAvatars = unlockedAvatars;
            UnlockedModifiersForPersistance = unlockedModifiers;
            MaxNumberOfConcurrentModifiersForPersistence = 1;
            this.playerSettings = playerSettings;
        }

        public bool IsAvatarUnlocked(AvatarType avatar)
        {
            // UnlockAllCharacters is checked here but not in IsModifierUnlocked or
            // UnlockedModifiers, so it frees avatars only.
            if (Overworld.UnlockEverythingHack || EntitlementManager.PartyModeEnabled || EntitlementManager.UnlockAllCharacters)
            {
                return true;
            }

            // GrayBlob counts as unlocked whatever the persisted mask holds.
            bool unlocked = avatar==AvatarType.GrayBlob? true : IsAvatarUnlockedForPersistance(avatar);
            return unlocked;
        }

        public bool IsModifierUnlocked(ConfigurationModifier modifier)
        {
            if (Overworld.UnlockEverythingHack || EntitlementManager.PartyModeEnabled)
            {
                return true;
            }

            return IsModifierUnlockedForPersistance(modifier);
        }

        /// <summary>
        /// Keeps the caller's order and any duplicates. Each int is cast to AvatarType and checked
        /// against the same override rules as IsAvatarUnlocked.
        /// </summary>
        public List<int> GetFilteredAvailableAvatarList(List<int> filterAvatars)
        {
            var availableAvatars = new List<int>();
            foreach (var filterAvatar in filterAvatars)
            {
                if (IsAvatarUnlocked((AvatarType) filterAvatar))
                {
                    availableAvatars.Add(filterAvatar);
                }
            }
            return availableAvatars;
        }

        public int GetRandomUnlockedAvatar()
        {
            // When no avatar is available the array is empty, and indexing it throws.
            var index = RandomHelper.SharedRandom.Next(AvailableAvatars.Length);
            return AvailableAvatars[index];
        }

        /// <summary>
        /// Acts on the first schedule entry for levelId and then stops; a level not in the schedule
        /// changes nothing. HasChanges is raised before each unlock call, even when that call finds
        /// the item already granted.
        /// </summary>
        public void UnlockSettingsForLevelCompletion(int levelId)
        {
            foreach (var unlockableInfo in UnlockSchedule)
            {
                if (unlockableInfo.LevelId == levelId)
                {
                    if (unlockableInfo.AvatarType != null)
                    {
                        playerSettings.HasChanges = true;
                        UnlockAvatar(unlockableInfo.AvatarType.Value);
                    }
                    if (unlockableInfo.ConfigurationModifier != null)
                    {
                        playerSettings.HasChanges = true;
                        UnlockModifier(unlockableInfo.ConfigurationModifier.Value);
                    }
                    if (unlockableInfo.SkipTokens != null)
                    {
                        playerSettings.HasChanges = true;
                        UnlockSkipToken(unlockableInfo.SkipTokens.Value);
                    }
                    // The concurrent-modifier entry is skipped while the static cap is 1 or less.
                    if (unlockableInfo.ConcurrentModifiers != null && MaxConcurrentModifiersPossible > 1)
                    {
                        playerSettings.HasChanges = true;
                        UnlockMaxConcurrentModifiers();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Checks only the persisted mask, so an avatar already usable through an override or the
        /// GrayBlob rule still gets its bit set and its popup queued the first time.
        /// </summary>
        public void UnlockAvatar(AvatarType avatarType)
        {
            if (!IsAvatarUnlockedForPersistance(avatarType))
            {
                availableAvatars = null;
                // Avatar value 5, for example, gives flag 32, which is ORed into the mask; the
                // property setter also clears the cache again.
                var unlockedFlag = (1 << ((int) avatarType));
                UnlockedAvatars = unlockedFlag | UnlockedAvatars;

                AvatarUnlockedMenu.PendingUnlockedAvatars.Enqueue(avatarType);
            }
        }

        /// <summary>
        /// Enum values are used directly as bit masks, so each unlockable modifier needs its own
        /// bit. The flag is ORed in, the popup queued and a preload requested only on the first
        /// unlock.
        /// </summary>
        public void UnlockModifier(ConfigurationModifier modifier)
        {
            if (!IsModifierUnlockedForPersistance(modifier))
            {
                uint unlockFlag = (uint)modifier;
                UnlockedModifiersForPersistance = unlockFlag | UnlockedModifiersForPersistance;
                ModifierUnlockedMenu.PendingUnlockedModifiers.Enqueue(modifier);

                Game.PreloadUnlockPending = true;
            }
        }

        public void UnlockSkipToken(int skipTokens)
        {
            SkipTokenUnlockedMenu.PendingSkipTokens.Enqueue(skipTokens);
        }

        /// <summary>
        /// Unlike the avatar and modifier paths there is no already-unlocked check, so each call
        /// sets the count again and queues another popup.
        /// </summary>
        public void UnlockMaxConcurrentModifiers()
        {
            MaxNumberOfConcurrentModifiersForPersistence = MaxConcurrentModifiersPossible;
            MaxModifiersUnlockedMenu.PendingPopups.Enqueue(true);

            Game.PreloadUnlockPending = true;
        }

        /// <summary>
        /// Bit test on the persisted mask that ignores the hack, party mode and the GrayBlob rule.
        /// </summary>
        private bool IsAvatarUnlockedForPersistance(AvatarType avatar)
        {
            int unlockFlag = 1 << ((int) avatar);
            return (unlockFlag & UnlockedAvatars) > 0;
        }

        private bool IsModifierUnlockedForPersistance(ConfigurationModifier modifier)
        {
            var unlockFlag = (uint) modifier;
            return ((unlockFlag & UnlockedModifiersForPersistance) != 0);
        }

        /// <summary>
        /// Uses IsAvatarUnlocked, so the cached array includes the override and GrayBlob results as
        /// they were when it was built. It is rebuilt only after UnlockedAvatars is assigned.
        /// </summary>
        private void PopulateUnlockedList()
        {
            var unlockList = new List<int>();

            for (int i = 0; i < NumberOfAvatars; i++)
            {
                var avatar = (AvatarType) i;
                if (IsAvatarUnlocked(avatar))
                {
                    unlockList.Add(i);
                }
            }
            availableAvatars = unlockList.ToArray();
        }
    }
}
