using System;
using System.Collections.Generic;

using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// Challenges of a profile that is not this machine's (a remote player or robot): none are
	/// active or completed and nothing is saved; experience is whatever the owner reports.
	/// </summary>
	public class NullChallengeMaker : IChallengeMaker
	{
		private static readonly Challenge[] NoChallenges = new Challenge[0];

		private readonly Progress progress;

		public NullChallengeMaker(IPlayerProfile profile, PlayerType playerType)
		{
			progress = new Progress(profile);
			CompletedChallengeIds = new List<ChallengeAndMedalId>();
		}

		public event EventHandler<ChallengeEventArgs> ChallengeCompleted
		{
			add { }
			remove { }
		}

		public Challenge[] ActiveChallenges
		{
			get { return NoChallenges; }
		}

		public List<ChallengeAndMedalId> CompletedChallengeIds { get; private set; }

		public IEnumerable<Challenge> CompletedChallenges
		{
			get { return NoChallenges; }
		}

		public int NumberOfCompletedChallenges
		{
			get { return 0; }
		}

		public int TotalChallengeCount
		{
			get { return 0; }
		}

		public IProgress Progress
		{
			get { return progress; }
		}

		/// <summary>
		/// Never set: there is nothing to save.
		/// </summary>
		public bool HasChanges
		{
			get { return false; }
			set { }
		}

		public void Reset()
		{
			progress.SetExperienceAuthority(0);
		}

		public void RecalculateActiveChallenges()
		{
		}

		public int GetGameplayEnhancerValue(ChallengeGameplayEnhancerType enhancerType, ModeType modeType, int levelId, bool hasMadeMistake, bool isRubberBandingEnabled, ConfigurationModifierSettings configurationModifierSettings, IPlayer player, List<IPlayer> allPlayersInMatch)
		{
			return -1;
		}
	}
}
