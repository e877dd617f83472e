namespace Bellalin.Common.Models.Games.States
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Challenges;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Replays;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// Shows one quest completed in the last match, with the experience it gave, on each entry.
    /// After the last one the game goes where it was heading when the screens were put in front:
    /// from a match to the request parked in NotificationStateManager, otherwise on like the
    /// other unlock screens.
    /// </summary>
    public sealed class ChallengeUnlockedMenu : StoryUnlockedMenu
    {
        private static readonly Queue<KeyValuePair<IPlayerProfile, Challenge>> PendingChallenges = new Queue<KeyValuePair<IPlayerProfile, Challenge>>();

        /// <summary>Challenges already queued, so one completion is shown once.</summary>
        private static readonly HashSet<Challenge> TrackedChallenges = new HashSet<Challenge>();

        /// <summary>Set while the screens were entered from a match, so the parked request follows.</summary>
        private static bool returnToPendingState;

        private readonly IVersus versus;

        public ChallengeUnlockedMenu(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings, IPlatformServices platformServices, IRecordingRepository recordingRepository)
            : base(settings.GameServiceSettings, GameStateType.ChallengeUnlockedMenu, PendingChallenges.Count > 0 ? PendingChallenges.Peek().Key : null)
        {
            this.versus = versus;
        }

        public Challenge Challenge { get; private set; }

        public IStringDescription ChallengeDescription { get; private set; }

        /// <summary>The experience bar of the player who completed the quest.</summary>
        public IProgress Progress
        {
            get { return this.Profile != null && this.Profile.Challenges != null ? this.Profile.Challenges.Progress : null; }
        }

        public static bool CanUnlockChallenge(IVersus versus)
        {
            return PendingChallenges.Count > 0;
        }

        /// <summary>Queues every quest the match's human players have newly completed.</summary>
        public static void TrackCompletedChallenges(IVersus versus)
        {
            if (versus.Match == null)
            {
                return;
            }

            foreach (IPlayer player in versus.Match.Players)
            {
                if (!player.IsHuman || player.Profile == null || player.Challenges == null)
                {
                    continue;
                }

                foreach (Challenge challenge in player.Challenges.ActiveChallenges)
                {
                    if (challenge != null && challenge.HasBeenCompleted && TrackedChallenges.Add(challenge))
                    {
                        PendingChallenges.Enqueue(new KeyValuePair<IPlayerProfile, Challenge>(player.Profile, challenge));
                    }
                }
            }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            if (previousGameState != null && previousGameState.GameStateType != GameStateType.ChallengeUnlockedMenu)
            {
                returnToPendingState = previousGameState.GameStateType == GameStateType.Playing;
            }

            this.Challenge = PendingChallenges.Dequeue().Value;
            var arguments = new List<object>();
            foreach (StringId? content in new[] { this.Challenge.DescriptionContent0, this.Challenge.DescriptionContent1, this.Challenge.DescriptionContent2, this.Challenge.DescriptionContent3, this.Challenge.DescriptionContent4 })
            {
                if (content.HasValue)
                {
                    arguments.Add(content.Value);
                }
            }

            this.ChallengeDescription = new StringDescription(this.Challenge.Description, arguments.ToArray());
        }

        protected override void Continue()
        {
            if (PendingChallenges.Count > 0)
            {
                this.NavigateTo(this.versus.CreateGameState(GameStateType.ChallengeUnlockedMenu, null), GameStateChangeType.Replace);
            }
            else if (returnToPendingState)
            {
                returnToPendingState = false;
                this.NavigateUsing(NotificationStateManager.PendingState, this.versus);
            }
            else
            {
                base.Continue();
            }
        }
    }
}
