namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// A gameplay aid a challenge switches on while it is active: which one, its value (e.g. the
	/// moves allowed) and the story level it is for.
	/// </summary>
	public class ChallengeGameplayEnhancer
	{
		public ChallengeGameplayEnhancerType Type { get; set; }
		public int Value { get; set; }
		public int StoryLevelId { get; set; }
	}
}
