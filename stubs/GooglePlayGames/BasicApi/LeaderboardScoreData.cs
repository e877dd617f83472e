// Stand-in for Google Play Games (not on this machine): the result of a leaderboard query.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	/// <summary>Scores of one leaderboard page; invalid and empty when nobody is signed in.</summary>
	public class LeaderboardScoreData
	{
		internal LeaderboardScoreData()
		{
			this.Scores = new IScore[0];
		}

		/// <summary>A page that was read: valid, with these scores.</summary>
		internal LeaderboardScoreData(IScore[] scores)
		{
			this.Valid = true;
			this.Scores = scores;
		}

		public bool Valid { get; private set; }

		public IScore[] Scores { get; private set; }
	}
}
