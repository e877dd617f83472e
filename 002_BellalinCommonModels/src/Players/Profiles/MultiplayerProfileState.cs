using System;

namespace Bellalin.Common.Models.Players.Profiles
{
	/// <summary>
	/// Flags for what a network session has settled about a profile: its slot and character, whether
	/// it is in the session, sits in a player, is in the voice chat, has had its bot-kick notice, and sends game state.
	/// </summary>
	[Flags]
	public enum MultiplayerProfileState
	{
		None = 0,
		Slot = 1,
		CharacterIndex = 2,
		InPlayer = 4,
		ChatMember = 8,
		BotKickedNotification = 16,
		GameState = 32,
		InSession = 64
	}
}
