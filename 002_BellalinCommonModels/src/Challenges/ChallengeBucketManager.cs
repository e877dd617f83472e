using System.Collections.Generic;

namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// The pool of challenge definitions that active challenges are drawn from.
	/// </summary>
	public class ChallengeBucketManager
	{
		private readonly List<Challenge> challenges = new List<Challenge>();

		public IList<Challenge> Challenges
		{
			get { return challenges; }
		}

		/// <summary>
		/// The definition with this id, or null.
		/// </summary>
		public Challenge Find(ChallengeAndMedalId id)
		{
			for (int i = 0; i < challenges.Count; i++)
			{
				if (challenges[i].Id == id)
				{
					return challenges[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Definitions that are neither completed nor already active.
		/// </summary>
		public List<Challenge> GetAvailable(ICollection<ChallengeAndMedalId> completed, Challenge[] active)
		{
			var available = new List<Challenge>();
			foreach (Challenge challenge in challenges)
			{
				if (completed.Contains(challenge.Id))
				{
					continue;
				}
				bool isActive = false;
				for (int i = 0; i < active.Length && !isActive; i++)
				{
					isActive = active[i] != null && active[i].Id == challenge.Id;
				}
				if (!isActive)
				{
					available.Add(challenge);
				}
			}
			return available;
		}
	}
}
