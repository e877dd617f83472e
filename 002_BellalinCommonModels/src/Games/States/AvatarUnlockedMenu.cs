/*
 * Shows one newly unlocked avatar as a GUI screen in the story unlock flow. Other code fills the
 * shared static queue, and CanUnlockAvatar reports whether anything is waiting. Enter takes the
 * next entry and passes it to SetAvatar, which sets the dancing model, the name and description
 * strings and the field that the background reads. Enter then starts a march that leads into a
 * looping dance, and OnUpdate advances that model every frame. Enter must only run when the queue
 * is non-empty, because Queue.Dequeue throws on an empty queue.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Games.States
{
    public sealed class AvatarUnlockedMenu : StoryUnlockedMenu
    {
        /// <summary>
        /// Static, so entries are shared by every instance and persist between visits; each Enter
        /// consumes exactly one.
        /// </summary>
        public static readonly Queue<AvatarType> PendingUnlockedAvatars = new Queue<AvatarType>();

        /// <summary>
        /// Read by BackgroundType and by the dance choice in Enter; until SetAvatar runs it holds
        /// the enum's default value.
        /// </summary>
        private AvatarType avatarType;

        public AvatarUnlockedMenu(GameServiceSettings gameServiceSettings, IPlayerProfile profile)
            : base(gameServiceSettings, GameStateType.AvatarUnlockedMenu, profile)
        {
            this.DancingAvatar = new DancingAvatar();
        }

        public override bool IsGui
        {
            get { return true; }
        }

        public DancingAvatar DancingAvatar { get; private set; }

        public StringId Description { get; private set; }

        public StringId AvatarName { get; private set; }

        public override BackgroundType? BackgroundType
        {
            get
            {
                // The background follows whichever avatar the last SetAvatar call stored.
                return this.avatarType.GetBackgroundForAvatar();
            }
        }

        /// <summary>
        /// The versus argument is not read; the answer depends only on the queue.
        /// </summary>
        public static bool CanUnlockAvatar(IVersus versus)
        {
            // Ensure we have at least one avatar in the queue
            return PendingUnlockedAvatars.Count > 0;
        }

        public void SetAvatar(AvatarType avatar)
        {
            // Update dancing avatar
            this.DancingAvatar.CharacterIndex = (int)avatar;
            this.DancingAvatar.IsEnabled = true;

            // Determine description
            this.Description = this.GetDescriptionFor(avatar);
            // GetDescriptionFor runs before this line, so an unlisted avatar throws after the
            // dancing model has already switched but before the name and the field change.
            this.AvatarName = avatar.ToStringId();

            // Update member for use in UI methods
            this.avatarType = avatar;
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);

            // Dequeue the avatar so we can display.
            AvatarType avatar = PendingUnlockedAvatars.Dequeue();

            this.SetAvatar(avatar);

            // Go from rest to dance
            this.DancingAvatar.AddDanceMotionToQueue(DanceMotionType.MarchStandard, 0.1f, 0.1f);
            // Reads the field that SetAvatar just set, so SetAvatar must come first; SausageKing
            // gets the silhouette dance and every other avatar gets the robot dance.
            this.DancingAvatar.SetDefaultDanceMotion((avatarType == AvatarType.SausageKing) ? DanceMotionType.SilhouetteStandard : DanceMotionType.RobotStandard, 0.1f);

            this.DancingAvatar.EmotionType = EmotionType.Happy;
            this.DancingAvatar.IsEnabled = true;
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            // The model advances before the base update, which takes elapsedTime by ref and could
            // change it.
            this.DancingAvatar.Update(elapsedTime);
            base.OnUpdate(ref elapsedTime);
        }

        private StringId GetDescriptionFor(AvatarType avatar)
        {
            switch (avatar)
            {
                case AvatarType.LichKing:
                    return StringId.LichKingUnlocked;
                case AvatarType.JungleKing:
                    return StringId.JungleKingUnlocked;
                case AvatarType.QueenBee:
                    return StringId.QueenBeeUnlocked;
                case AvatarType.SnowQueen:
                    return StringId.SnowQueenUnlocked;
                case AvatarType.DancingQueen:
                    return StringId.DancingQueenUnlocked;
                case AvatarType.HomecomingKing:
                    return StringId.HomecomingKingUnlocked;
                case AvatarType.QueenOfHearts:
                    return StringId.QueenOfHeartsUnlocked;
                case AvatarType.TheKing:
                    return StringId.TheKingUnlocked;
                default:
                    // Only these eight avatar types have unlock text; any other value throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
