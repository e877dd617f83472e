/*
 * Maps each avatar to its assets: a background, display-name and locked-message string ids, and
 * speech and stinger sounds. Every mapping is a switch on the enum. The background mapping and its
 * nullable overload fall back to Default, while the other mappings throw ArgumentException for an
 * avatar they do not list. Adding an avatar therefore means adding a case to each switch that must
 * support it.
 */
using System;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Players
{
    public static class AvatarTypeExtensions
    {
        /// <summary>
        /// GrayBlob and any unlisted value reach BackgroundType.Default through the default branch;
        /// the initial assignment is overwritten on every path.
        /// </summary>
        public static BackgroundType GetBackgroundForAvatar(this AvatarType avatar)
        {
            BackgroundType background = BackgroundType.Default;

            switch (avatar)
            {
                case AvatarType.GoblinKing:
                    background = BackgroundType.GoblinKing;
                    break;
                case AvatarType.JungleKing:
                    background = BackgroundType.JungleKing;
                    break;
                case AvatarType.LichKing:
                    background = BackgroundType.LichKing;
                    break;
                case AvatarType.SausageKing:
                    background = BackgroundType.SausageKing;
                    break;
                case AvatarType.DancingQueen:
                    background = BackgroundType.DancingQueen;
                    break;
                case AvatarType.HomecomingKing:
                    background = BackgroundType.HomecomingKing;
                    break;
                case AvatarType.QueenBee:
                    background = BackgroundType.QueenBee;
                    break;
                case AvatarType.QueenOfHearts:
                    background = BackgroundType.QueenOfHearts;
                    break;
                case AvatarType.QueenOfTheNile:
                    background = BackgroundType.QueenOfTheNile;
                    break;
                case AvatarType.SeaQueen:
                    background = BackgroundType.SeaQueen;
                    break;
                case AvatarType.SnowQueen:
                    background = BackgroundType.SnowQueen;
                    break;
                case AvatarType.TheKing:
                    background = BackgroundType.TheKing;
                    break;
                default:
                    background = BackgroundType.Default;
                    break;
            }

            return background;
        }

        /// <summary>
        /// Null maps to Default instead of throwing; a value is forwarded to the non-nullable
        /// overload.
        /// </summary>
        public static BackgroundType GetBackgroundForAvatar(this AvatarType? avatar)
        {
            return avatar.HasValue ? avatar.Value.GetBackgroundForAvatar() : BackgroundType.Default;
        }

        /// <summary>
        /// Covers thirteen avatars: GoblinKing, LichKing, JungleKing, SausageKing, QueenBee,
        /// QueenOfTheNile, SeaQueen, SnowQueen, DancingQueen, HomecomingKing, QueenOfHearts,
        /// TheKing and GrayBlob. Any other value throws.
        /// </summary>
        public static StringId ToStringId(this AvatarType avatar)
        {
            switch (avatar)
            {
                case AvatarType.GoblinKing:
                    return StringId.GoblinKing;
                case AvatarType.LichKing:
                    return StringId.LichKing;
                case AvatarType.JungleKing:
                    return StringId.JungleKing;
                case AvatarType.SausageKing:
                    return StringId.SausageKing;
                case AvatarType.QueenBee:
                    return StringId.QueenBee;
                case AvatarType.QueenOfTheNile:
                    return StringId.QueenOfTheNile;
                case AvatarType.SeaQueen:
                    return StringId.SeaQueen;
                case AvatarType.SnowQueen:
                    return StringId.SnowQueen;
                case AvatarType.DancingQueen:
                    return StringId.DancingQueen;
                case AvatarType.HomecomingKing:
                    return StringId.HomecomingKing;
                case AvatarType.QueenOfHearts:
                    return StringId.QueenOfHearts;
                case AvatarType.TheKing:
                    return StringId.TheKing;
                case AvatarType.GrayBlob:
                    return StringId.GrayBlob;
                default:
                    throw new ArgumentException("No StringId for AvatarType: " + avatar);
            }
        }

        /// <summary>
        /// Lists exactly the eight avatars that UnlockSchedule grants at levels. GoblinKing,
        /// SausageKing, QueenOfTheNile, SeaQueen and GrayBlob throw here, so callers must not ask
        /// for those.
        /// </summary>
        public static StringId ToLockMessage(this AvatarType avatar)
        {
            switch (avatar)
            {
                case AvatarType.LichKing:
                    return StringId.LichKingLocked;
                case AvatarType.JungleKing:
                    return StringId.JungleKingLocked;
                case AvatarType.QueenBee:
                    return StringId.QueenBeeLocked;
                case AvatarType.SnowQueen:
                    return StringId.SnowQueenLocked;
                case AvatarType.DancingQueen:
                    return StringId.DancingQueenLocked;
                case AvatarType.HomecomingKing:
                    return StringId.HomecomingKingLocked;
                case AvatarType.QueenOfHearts:
                    return StringId.QueenOfHeartsLocked;
                case AvatarType.TheKing:
                    return StringId.TheKingLocked;
                default:
                    throw new ArgumentException("No StringId for AvatarType: " + avatar);
            }
        }

        /// <summary>
        /// Covers the same thirteen avatars as ToStringId, each with its own speech effect; any
        /// other value throws.
        /// </summary>
        public static SoundEffect ToSpeechSound(this AvatarType avatar)
        {
            switch (avatar)
            {
                case AvatarType.GoblinKing:
                    return SoundEffect.GoblinKingSpeech;
                case AvatarType.LichKing:
                    return SoundEffect.LichKingSpeech;
                case AvatarType.JungleKing:
                    return SoundEffect.JungleKingSpeech;
                case AvatarType.SausageKing:
                    return SoundEffect.SausageKingSpeech;
                case AvatarType.QueenBee:
                    return SoundEffect.QueenBeeSpeech;
                case AvatarType.QueenOfTheNile:
                    return SoundEffect.QueenOfTheNileSpeech;
                case AvatarType.SeaQueen:
                    return SoundEffect.SeaQueenSpeech;
                case AvatarType.SnowQueen:
                    return SoundEffect.SnowQueenSpeech;
                case AvatarType.DancingQueen:
                    return SoundEffect.DancingQueenSpeech;
                case AvatarType.HomecomingKing:
                    return SoundEffect.HomecomingKingSpeech;
                case AvatarType.QueenOfHearts:
                    return SoundEffect.QueenOfHeartsSpeech;
                case AvatarType.TheKing:
                    return SoundEffect.TheKingSpeech;
                case AvatarType.GrayBlob:
                    return SoundEffect.GrayBlobSpeech;
                default:
                    throw new ArgumentException("Cannot convert avatar type to speech");
            }
        }

        /// <summary>
        /// GrayBlob reuses the GoblinKing stinger, and QueenOfTheNile and SnowQueen map to effects
        /// named NileQueen and IceQueen, so the enum names do not line up one to one.
        /// </summary>
        public static SoundEffect ToStinger(this AvatarType avatar)
        {
            switch (avatar)
            {
                case AvatarType.GoblinKing:
                    return SoundEffect.GoblinKingStinger;
                case AvatarType.LichKing:
                    return SoundEffect.LichKingStinger;
                case AvatarType.JungleKing:
                    return SoundEffect.JungleKingStinger;
                case AvatarType.SausageKing:
                    return SoundEffect.SausageKingStinger;
                case AvatarType.QueenBee:
                    return SoundEffect.QueenBeeStinger;
                case AvatarType.QueenOfTheNile:
                    return SoundEffect.NileQueenStinger;
                case AvatarType.SeaQueen:
                    return SoundEffect.SeaQueenStinger;
                case AvatarType.SnowQueen:
                    return SoundEffect.IceQueenStinger;
                case AvatarType.DancingQueen:
                    return SoundEffect.DancingQueenStinger;
                case AvatarType.HomecomingKing:
                    return SoundEffect.HomecomingKingStinger;
                case AvatarType.QueenOfHearts:
                    return SoundEffect.QueenOfHeartsStinger;
                case AvatarType.TheKing:
                    return SoundEffect.TheKingStinger;
                case AvatarType.GrayBlob:
                    return SoundEffect.GoblinKingStinger;
                default:
                    throw new ArgumentException("Cannot convert avatar type to speech");
            }
        }
    }
}
