/*
 * Returns the current character index unchanged and ignores the slot.
 */
namespace Bellalin.Common.Models.Players
{
	class PlayerAvatarSelector : IAvatarSelector
	{
		public int GetCharacterIndex(int currentCharacterIndex, int slot)
		{
			return currentCharacterIndex;
		}
	}
}
