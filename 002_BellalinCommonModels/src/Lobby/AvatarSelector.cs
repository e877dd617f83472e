namespace Bellalin.Common.Models.Lobby
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// One lobby player's avatar choice: left and right step through the avatars the host has
    /// unlocked; committing fails while another player in the lobby has the same avatar.
    /// </summary>
    public sealed class AvatarSelector
    {
        private readonly IPlayerProfile host;
        private readonly IPlayer player;
        private readonly List<IPlayer> players;
        private readonly ISoundPlayer soundPlayer;

        public AvatarSelector(IPlayerProfile host, IPlayer player, List<IPlayer> players, AvatarType[] avatarsAvailable, ISoundPlayer soundPlayer)
        {
            this.host = host;
            this.player = player;
            this.players = players;
            this.soundPlayer = soundPlayer;
            this.AvailableAvatars = avatarsAvailable;
            this.DiscardChanges();
        }

        /// <summary>Every avatar of the game, locked ones included, in display order.</summary>
        public AvatarType[] AvailableAvatars { get; private set; }

        /// <summary>The avatar picked so far.</summary>
        public AvatarType CurrentAvatar { get; private set; }

        public bool IsUnlocked(AvatarType avatar)
        {
            return this.host == null || this.host.UnlockableSettings == null || this.host.UnlockableSettings.IsAvatarUnlocked(avatar);
        }

        /// <summary>Left and right move to the previous or next unlocked avatar, wrapping.</summary>
        public void OnInput(ActionType inputType)
        {
            int step = inputType.Matches(ActionType.MenuRight) ? 1 : inputType.Matches(ActionType.MenuLeft) ? -1 : 0;
            if (step == 0 || this.AvailableAvatars.Length == 0)
            {
                return;
            }

            int count = this.AvailableAvatars.Length;
            int index = System.Array.IndexOf(this.AvailableAvatars, this.CurrentAvatar);
            for (int tried = 0; tried < count; tried++)
            {
                index = (index + step + count) % count;
                if (this.IsUnlocked(this.AvailableAvatars[index]))
                {
                    this.CurrentAvatar = this.AvailableAvatars[index];
                    this.soundPlayer.Play(step > 0 ? SoundEffect.CursorRight3 : SoundEffect.CursorRight4);
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps the pick unless another seated player has that avatar, in which case that player
        /// and slot are returned and false.
        /// </summary>
        public bool CommitChanges(out IPlayer conflictingPlayer, out int conflictingPlayerSlot)
        {
            foreach (IPlayer other in this.players)
            {
                if (other != this.player && other.PlayerType.IsHumanOrRobot() && other.AvatarType == this.CurrentAvatar)
                {
                    conflictingPlayer = other;
                    conflictingPlayerSlot = other.Slot;
                    return false;
                }
            }

            conflictingPlayer = null;
            conflictingPlayerSlot = -1;
            return true;
        }

        /// <summary>Goes back to the player's current avatar.</summary>
        public void DiscardChanges()
        {
            this.CurrentAvatar = this.player.AvatarType;
        }
    }
}
