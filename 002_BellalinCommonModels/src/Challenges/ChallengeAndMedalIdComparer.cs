using System.Collections.Generic;

namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// Compares challenge and medal ids by value with no boxing, for hash sets of ids.
	/// </summary>
	public class ChallengeAndMedalIdComparer : IEqualityComparer<ChallengeAndMedalId>
	{
		public static readonly ChallengeAndMedalIdComparer Instance = new ChallengeAndMedalIdComparer();

		public bool Equals(ChallengeAndMedalId x, ChallengeAndMedalId y)
		{
			return x == y;
		}

		public int GetHashCode(ChallengeAndMedalId obj)
		{
			return (int)obj;
		}
	}
}
