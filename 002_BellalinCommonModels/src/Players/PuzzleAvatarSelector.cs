/*
 * Picks the avatar from the current world's Player value, ignoring the given index and slot, and
 * throws when CurrentWorld is unset.
 */
using Bellalin.Common.Models.PuzzleMode;
using System;

namespace Bellalin.Common.Models.Players
{
	public sealed class PuzzleAvatarSelector : IAvatarSelector
	{
		// Public Routines
		public World CurrentWorld { get; set; }

		public int GetCharacterIndex(int currentCharacterIndex, int slot)
		{
			if (CurrentWorld == null)
			{
				throw new NullReferenceException("CurrentWorld is not set");
			}
			return (int)CurrentWorld.Player;
		}
	}
}
