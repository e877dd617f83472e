namespace Bellalin.Common.Models
{
	/// <summary>
	/// Asks the player to rate the game in the store.
	/// </summary>
	public interface IReviewMaker
	{
		void PromptUserForReview();
	}
}
