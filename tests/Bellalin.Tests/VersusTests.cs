/*
 * Builds a four-player local versus match and checks how CalculatePlacements ranks players by
 * their WinsInSession stat. Equal wins share a place, a player who left gets 0, and noWinner is
 * set when every remaining player ties.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// xUnit runs tests in the same collection one at a time, never in parallel with each other.
    /// </summary>
    [Collection("Host")]
    public class VersusTests
    {
        /// <summary>
        /// A versus match as the local lobby starts it: the host and the three computer players a
        /// new player's lobby holds.
        /// </summary>
        private static Versus LocalVersusMatch()
        {
            var machine = new Machine(null, 4004);
            // The cast uses the ModeType value as a list index, so this relies on the modes list
            // following the enum's order.
            machine.Settings.MatchModeSettings = machine.Settings.MatchModesAvailable[(int)ModeType.Freeplay];
            machine.Sessions.CreateLocalSession(machine.Keyboard);
            var sound = new SilentSoundPlayer();
            var matches = new MatchFactory(machine.Settings, new SimulationFactory(sound, machine.Settings, machine.Puzzles, new NullRecordingRepository()), null, sound, null, new NullRecordingRepository(), null);
            var versus = new Versus(null, matches, machine.Input, null, null, null, machine.Sessions, machine.Settings, sound, machine.Puzzles, null, null, null);
            versus.CreateMatch();
            // Both tests index players 0 to 3, so the match must hold four simulations.
            Assert.Equal(4, versus.Match.Simulations.Count);
            return versus;
        }

        private static void SetWins(Versus versus, params int[] wins)
        {
            for (int i = 0; i < wins.Length; i++)
            {
                // Players past the end of wins keep their earlier value, which the second test
                // relies on.
                versus.Match.Players[i].Stats.Set(StatType.WinsInSession, wins[i]);
            }
        }

        [Fact]
        public void MostRoundsWonPlacesFirstAndATieSharesAPlaceThatTheNextPlaceSkips()
        {
            Versus versus = LocalVersusMatch();
            SetWins(versus, 2, 1, 2, 0);

            bool noWinner;
            // With wins 2,1,2,0, players 0 and 2 share place 1, the player with one win gets place
            // 3 because two are ahead, and the player with none gets place 4.
            Assert.Equal(new[] { 1, 3, 1, 4 }, versus.CalculatePlacements(out noWinner));
            Assert.False(noWinner);
        }

        [Fact]
        public void APlayerWhoLeftIsNotPlacedAndATieForFirstAmongAllHasNoWinner()
        {
            Versus versus = LocalVersusMatch();
            SetWins(versus, 1, 0, 1, 3);
            versus.Match.Players[3].RevertToNone(false);

            bool noWinner;
            // Player 3 has the most wins but has left, so it gets 0 and does not take first.
            Assert.Equal(new[] { 1, 3, 1, 0 }, versus.CalculatePlacements(out noWinner));
            Assert.False(noWinner);

            SetWins(versus, 1, 1, 1);
            // Player 3 is not in wins and keeps its 3, so the three remaining players tie at 1 and
            // nobody is placed.
            Assert.Equal(new[] { 0, 0, 0, 0 }, versus.CalculatePlacements(out noWinner));
            Assert.True(noWinner);
        }
    }
}
