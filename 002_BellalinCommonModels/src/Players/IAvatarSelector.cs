namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// Picks the avatar (character index) a player gets for a slot.
	/// </summary>
	public interface IAvatarSelector
	{
		int GetCharacterIndex(int currentCharacterIndex, int slot);
	}
}
