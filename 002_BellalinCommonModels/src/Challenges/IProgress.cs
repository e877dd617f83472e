namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// A profile's experience and the rank (level) it gives. Experience earned in a match is held as
	/// pending until flushed, so the lobby can animate it.
	/// </summary>
	public interface IProgress
	{
		int ExperienceImmediate { get; }
		int Level { get; }
		int LevelAtStartOfMatch { get; }

		void AddExperience(ChallengeAndMedalId source, int experience);
		void FlushPendingExperience();
		void AnimateExperience(int experience);
		void SetExperienceAuthority(int experience);
		void RecordToLeaderboard();
	}
}
