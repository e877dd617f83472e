using System.Linq;
using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// Quests and stats pages: the challenge rules on a profile, and the Challenges and Extras →
    /// Stats screens of a player who has won a story level.
    /// </summary>
    [Collection("Host")]
    public class ChallengesTests
    {
        [Fact]
        public void AQuestIsDoneWhenItsStatReachesTheGoalAndNotBefore()
        {
            AchievementTracker.Instance = AchievementTracker.Instance ?? new AchievementTracker(null);
            var profile = new NetworkProfile(new PlayerId(PlayerType.Network, 7ul, 0), "Player", new NullPlayerRepository(), new Settings(ModelSetup.AndroidServiceSettings()), PlatformServicesType.GooglePlayGames, ModelSetup.AndroidEntitlements());
            IChallengeMaker challenges = profile.Challenges;
            challenges.RecalculateActiveChallenges();
            Assert.Equal(4, challenges.ActiveChallenges.Count(c => c != null));
            // The lowest goal: no other active quest on the same stat is done first.
            Challenge quest = challenges.ActiveChallenges.OrderBy(c => c.TargetValue).First();
            int slot = System.Array.IndexOf(challenges.ActiveChallenges, quest);
            Challenge completed = null;
            challenges.ChallengeCompleted += (sender, e) => completed = e.Challenge;

            profile.Stats.Add(quest.StartingStat, quest.TargetValue - 1);
            Assert.False(quest.HasBeenCompleted);
            Assert.Null(completed);

            profile.Stats.Increment(quest.StartingStat);
            Assert.True(quest.HasBeenCompleted);
            Assert.Same(quest, completed);
            Assert.Contains(quest.Id, challenges.CompletedChallengeIds);
            Assert.Equal(quest.Xp, challenges.Progress.ExperienceImmediate);

            // The next recalculation puts an unfinished quest in the done one's place.
            challenges.RecalculateActiveChallenges();
            Assert.False(challenges.ActiveChallenges[slot].HasBeenCompleted);
            Assert.NotEqual(quest.Id, challenges.ActiveChallenges[slot].Id);
        }

        [Fact]
        public void TheQuestListAndTheStatsPagesShowTheProfile()
        {
            string folder = HostRun.NewDataFolder();
            HostRun.SaveStoryVictory(folder);

            string[] screens = HostRun.Run(folder,
                "frames 600", "click PopupCanvas/TitlePrefab(Clone)/Menu/Challenges", "frames 60", "screen",
                "button Joy1-Back", "frames 60", "screen",
                "click PopupCanvas/TitlePrefab(Clone)/Menu/ViewExtras", "frames 60", "screen",
                "click GlobalCanvas/SelectModePrefab(Clone)/Menu/ViewStats", "frames 60", "screen").Split("> screen");

            Assert.Contains("main: Challenges", screens[1]);
            Assert.Equal(4, screens[1].Split("/QuestPortraitPrefab(Clone)/descriptionText: ").Length - 1);
            Assert.Contains("main: Title", screens[2]);
            // Without a Play Games account the extras offer no achievements or leaderboards.
            Assert.Contains("main: SelectExtra", screens[3]);
            Assert.Contains("Menu/ViewStats/Label: Stats", screens[3]);
            Assert.Contains("Menu/ViewCredits/Label: Credits", screens[3]);
            Assert.Contains("main: Challenges", screens[4]);
            // The saved story victory is on the overall page; Marathon was never played.
            Assert.Contains("StatsPortraitPrefab(Clone)/TitleText: Overall Stats", screens[4]);
            Assert.Contains("StatsText: Story: 1 /", screens[4]);
            Assert.Contains("StatsText: Play Marathon to see your stats here.", screens[4]);
        }
    }
}
