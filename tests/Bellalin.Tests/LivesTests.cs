/*
 * Unit tests of LivesManager's regeneration arithmetic. Each seeds the manager through
 * OverwriteProperties with a life count and a past timestamp, then reads the count and the time
 * until the next life.
 */
using System;
using Bellalin.Common.Models.Players;
using Xunit;

namespace Bellalin.Tests
{
    public class LivesTests
    {
        [Fact]
        public void LivesComeBackOnePerTenMinutesAndKeepTheRemainder()
        {
            var lives = new LivesManager(true);
            // 35 minutes at one life per ten gives 3 lives back, so 2 + 3 = 5. The remaining 5
            // minutes into the next ten leave about 5 to wait, a little less for the time the test
            // takes.
            lives.OverwriteProperties(2, DateTime.UtcNow - TimeSpan.FromMinutes(35), DateTime.MinValue, LivesManager.DefaultMaxLifeCount, 0, 0, 0, 0);

            Assert.Equal(5, lives.LivesRemaining);
            TimeSpan untilNext = lives.TimeUntilNextLiveIsRegenerated;
            Assert.InRange(untilNext, TimeSpan.FromMinutes(4.9), TimeSpan.FromMinutes(5));
        }

        [Fact]
        public void RefillingStopsAtTheMaximumAndAFullCountHasNoTimer()
        {
            var lives = new LivesManager(true);
            // Five hours would give 30 lives, so the count stops at the maximum and no wait is
            // shown.
            lives.OverwriteProperties(8, DateTime.UtcNow - TimeSpan.FromHours(5), DateTime.MinValue, LivesManager.DefaultMaxLifeCount, 0, 0, 0, 0);

            Assert.Equal(LivesManager.DefaultMaxLifeCount, lives.LivesRemaining);
            Assert.Equal(TimeSpan.Zero, lives.TimeUntilNextLiveIsRegenerated);

            // The first life lost from full starts a fresh ten-minute wait.
            lives.OnResetUsed(PlayerId.Empty, 101);
            // The lost life shows in LivesRemaining after this Update.
            lives.Update(null, 0.5f);
            Assert.Equal(LivesManager.DefaultMaxLifeCount - 1, lives.LivesRemaining);
            Assert.InRange(lives.TimeUntilNextLiveIsRegenerated, TimeSpan.FromMinutes(9.9), TimeSpan.FromMinutes(10));
        }
    }
}
