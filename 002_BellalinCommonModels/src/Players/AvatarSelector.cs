using System.Collections.Generic;

using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// The lobby's avatar picker for one player: left and right (or up and down) browse the
	/// available avatars; a pick is kept only if the host has unlocked it and no other seated
	/// player has it.
	/// </summary>
	public class AvatarSelector
	{
		private readonly IPlayerProfile hostProfile;
		private readonly IPlayer player;
		private readonly List<IPlayer> players;
		private readonly ISoundPlayer soundPlayer;
		private int originalIndex;

		public AvatarSelector(IPlayerProfile hostProfile, IPlayer player, List<IPlayer> players, AvatarType[] avatarsAvailable, ISoundPlayer soundPlayer)
		{
			this.hostProfile = hostProfile;
			this.player = player;
			this.players = players;
			this.soundPlayer = soundPlayer;
			AvailableAvatars = avatarsAvailable;
			int current = System.Array.IndexOf(avatarsAvailable, player.AvatarType);
			originalIndex = current < 0 ? 0 : current;
			SelectedIndex = originalIndex;
		}

		public AvatarType[] AvailableAvatars { get; private set; }
		public int SelectedIndex { get; private set; }

		public AvatarType CurrentAvatar
		{
			get { return AvailableAvatars[SelectedIndex]; }
		}

		public bool IsUnlocked(AvatarType avatar)
		{
			return hostProfile == null || hostProfile.UnlockableSettings.IsAvatarUnlocked(avatar);
		}

		public void OnInput(ActionType input)
		{
			int step = 0;
			if (ActionTypeHelpers.Matches(input, ActionType.MenuLeft) || ActionTypeHelpers.Matches(input, ActionType.MenuUp))
			{
				step = -1;
			}
			else if (ActionTypeHelpers.Matches(input, ActionType.MenuRight) || ActionTypeHelpers.Matches(input, ActionType.MenuDown))
			{
				step = 1;
			}
			if (step != 0 && AvailableAvatars.Length > 1)
			{
				SelectedIndex = (SelectedIndex + step + AvailableAvatars.Length) % AvailableAvatars.Length;
				soundPlayer.Play(SoundEffect.ChangePlayer);
			}
		}

		/// <summary>
		/// Keeps the pick when it is unlocked and free. A pick another seated player already has
		/// fails and names that player and slot; a locked one fails with no player.
		/// </summary>
		public bool CommitChanges(out IPlayer conflictingPlayer, out int conflictingPlayerSlot)
		{
			conflictingPlayer = null;
			conflictingPlayerSlot = -1;
			AvatarType avatar = CurrentAvatar;
			if (!IsUnlocked(avatar))
			{
				soundPlayer.Play(SoundEffect.ChangePlayerFailed);
				return false;
			}
			if (players != null)
			{
				foreach (IPlayer other in players)
				{
					if (other != player && other.PlayerTypeForDisplay.IsHumanOrRobot() && other.AvatarType == avatar)
					{
						conflictingPlayer = other;
						conflictingPlayerSlot = other.Slot;
						soundPlayer.Play(SoundEffect.ChangePlayerFailed);
						return false;
					}
				}
			}
			originalIndex = SelectedIndex;
			soundPlayer.Play(SoundEffect.Confirm);
			return true;
		}

		public void DiscardChanges()
		{
			SelectedIndex = originalIndex;
		}
	}
}
