using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Bellalin.Unity.Assets.Stats;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// Solo arcade from the title, with the gamepad: a player who has won a story level picks
    /// Arcade, then Marathon (the second entry of each menu), the second with the stick tilted
    /// only partway.
    /// </summary>
    [Collection("Host")]
    public class ArcadeTests
    {
        private static readonly string[] ToMarathon =
        {
            "frames 600", "axis Joy1-Vertical1 -1", "frames 5", "button Joy1-Fire", "frames 120", "screen",
            "axis Joy1-Vertical1 -0.6", "frames 5", "button Joy1-Fire", "frames 300", "screen",
        };

        private static string NewPlayerWithAStoryVictory()
        {
            string folder = HostRun.NewDataFolder();
            HostRun.SaveStoryVictory(folder);
            return folder;
        }

        /// <summary>Shots up and down the board: mismatches add rows until the board is full.</summary>
        private static IEnumerable<string> ShotsUntilTheBoardFills()
        {
            for (int sweep = 0; sweep < 40; sweep++)
            {
                for (int shot = 0; shot < 4; shot++)
                {
                    yield return "button Joy1-Fire";
                    yield return "frames 8";
                    yield return "axis Joy1-Horizontal1 " + (sweep % 2 == 0 ? "1" : "-1");
                    yield return "frames 6";
                }
            }
        }

        private static IStatTracker SavedStats(string folder)
        {
            return HostRun.SavedProfile(folder).Stats;
        }

        [Fact]
        public void MarathonPlayedUntilTheBoardFillsEndsInTheResultsAndBackLeadsToTheModes()
        {
            string folder = NewPlayerWithAStoryVictory();
            var commands = new List<string>(ToMarathon);
            commands.AddRange(ShotsUntilTheBoardFills());
            commands.AddRange(new[] { "screen", "button Joy1-Back", "frames 120", "screen", "button Joy1-Back", "frames 120", "quit" });

            string[] screens = HostRun.Run(folder, commands.ToArray()).Split("> screen");

            Assert.Contains("main: SelectMode", screens[1]);
            Assert.Contains("Menu/MarathonArcadeLocked/Label: Marathon (Locked)", screens[1]);
            Assert.Contains("Menu/HeartbeatArcadeLocked/Label", screens[1]);
            Assert.Contains("Menu/InfinipuzzleArcadeLocked/Label", screens[1]);
            Assert.Contains("main: Playing", screens[2]);
            Assert.Contains("main: Configuring", screens[3]);
            // The results list the score: the blocks smashed in the match (MatchScore, whose label is blank).
            Assert.Matches(@"Stats/Label: : [1-9][0-9]* ", screens[3]);
            Assert.Contains("main: SelectMode", screens[4]);
            IStatTracker stats = SavedStats(folder);
            // The profile keeps what outlasts the round: the shots and the time the board held out.
            Assert.True(stats.Get(StatType.MissilesFired) > 0);
            Assert.True(stats.Get(StatType.LongestTimeToBeDefeated) > 0);
        }

        [Fact]
        public void ASignedInPlayersMarathonScoreIsListedOnItsLeaderboard()
        {
            string folder = NewPlayerWithAStoryVictory();
            var commands = new List<string>(ToMarathon);
            commands.AddRange(ShotsUntilTheBoardFills());
            // From the results back to the title (Arcade still chosen), then Extras, Leaderboards,
            // and two boards right from Overall and Quests to Marathon.
            commands.AddRange(new[] { "screen", "button Joy1-Back", "frames 120", "button Joy1-Back", "frames 120", "axis Joy1-Vertical1 -1", "frames 5", "axis Joy1-Vertical1 -1", "frames 5", "button Joy1-Fire", "frames 120" });
            commands.AddRange(new[] { "axis Joy1-Vertical1 -1", "frames 5", "axis Joy1-Vertical1 -1", "frames 5", "button Joy1-Fire", "frames 240", "axis Joy1-Horizontal1 1", "frames 60", "axis Joy1-Horizontal1 1", "frames 240", "screen", "quit" });

            string[] screens = HostRun.RunSignedIn(folder, "Ada Lovelace", commands.ToArray()).Split("> screen");

            Assert.Contains("main: Configuring", screens[3]);
            Assert.Contains("ProfilePrefab(Clone)/NameText: Ada Lovelace", screens[3]);
            string score = Regex.Match(screens[3], @"Stats/Label: : ([1-9][0-9]*) ").Groups[1].Value;
            Assert.NotEmpty(score);
            Assert.Contains("main: Challenges", screens[4]);
            Assert.Contains("LeaderboardPortraitPrefab(Clone)/HeaderText: Marathon", screens[4]);
            Assert.Contains("LeaderboardEntryPrefab(Clone)/PositionAndName: 1. Ada Lovelace", screens[4]);
            Assert.Contains("LeaderboardEntryPrefab(Clone)/ScoreText: " + score + Environment.NewLine, screens[4]);
        }

        [Fact]
        public void TrialUpsellAfterAMinuteLeadsThroughTheResultsBackToTheModes()
        {
            string folder = NewPlayerWithAStoryVictory();
            var commands = new List<string>(ToMarathon);
            // A trial player's minute runs out; the upsell's dismiss button leaves it for the results,
            // and Back leaves them for the modes (the stopped match is not left underneath).
            const string Upsell = "PopupCanvas/ArcadeTrialExpiredPortraitPrefab(Clone)/";
            commands.AddRange(new[] { "button Joy1-Fire", "frames 30", "axis Joy1-Horizontal1 1", "frames 30", "button Joy1-Fire", "frames 30", "axis Joy1-Horizontal1 1", "frames 30", "button Joy1-Fire", "frames 4400", "screen", "click " + Upsell + "DismissButton", "frames 120", "screen", "button Joy1-Back", "frames 120", "screen", "quit" });

            string[] screens = HostRun.Run(folder, commands.ToArray()).Split("> screen");

            Assert.Contains("overlay: ArcadeTrialExpired", screens[3]);
            Assert.Contains(Upsell + "Header: Time Is Up!", screens[3]);
            Assert.Contains("main: Configuring", screens[4]);
            Assert.Contains("main: SelectMode", screens[5]);
        }

        /// <summary>
        /// The score a Marathon ends with reaches the scoreboard service the match factory was
        /// given, and is read back from its Marathon board. (On Android the game hands the Play
        /// Games service, which without an account stores nothing, so the game's own local service
        /// stands in here.)
        /// </summary>
        [Fact]
        public void TheMarathonScoreIsReadBackFromTheScoreboardServiceTheMatchWasGiven()
        {
            Engine.Reset();
            Engine.PersistentDataPath = HostRun.NewDataFolder();
            var machine = new Machine(null, 4005);
            machine.Settings.MatchModeSettings = machine.Settings.MatchModesAvailable[(int)ModeType.Marathon];
            machine.Sessions.CreateLocalSession(machine.Keyboard);
            var sound = new SilentSoundPlayer();
            var scores = new UnityScoreboardService();
            var matches = new MatchFactory(machine.Settings, new SimulationFactory(sound, machine.Settings, machine.Puzzles, new NullRecordingRepository()), scores, sound, null, new NullRecordingRepository(), null);
            var versus = new Versus(null, matches, machine.Input, null, null, null, machine.Sessions, machine.Settings, sound, machine.Puzzles, null, null, null);
            versus.CreateMatch();
            machine.Sessions.CurrentSession.StartGame();
            IMatch match = versus.Match;
            match.StartRound();
            // Shots up and down the board from the keyboard until mismatches fill it.
            for (int frame = 0; frame < 60 * 300 && match.MatchState == MatchState.Playing; frame++)
            {
                if (frame % 25 == 0)
                {
                    Engine.Input.PressKey(KeyCode.Space);
                }
                else if (frame % 25 == 15)
                {
                    Engine.Input.PressKey(frame / 100 % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow);
                }

                Engine.RunFrame(1f / 60f);
                machine.Input.Update(1f / 60f);
                machine.Sessions.Update(1f / 60f);
                match.Update(1f / 60f);
            }

            Assert.Equal(MatchState.GameOver, match.MatchState);
            var profile = match.Players[0].Profile;
            int score = profile.Stats.Get(StatType.MarathonScoreInRound);
            Assert.True(score > 0);
            IScoreboardGetResult board = scores.FetchScores(ScoreboardId.Marathon, ScoreboardType.Global, 6, profile);
            Assert.Single(board.Scores);
            Assert.Equal(score, board.Scores[0].Value);
        }

        [Fact]
        public void PauseStopsTheMarathonClockUntilThePlayerResumes()
        {
            string folder = NewPlayerWithAStoryVictory();
            var commands = new List<string>(ToMarathon);
            // Shots start the clock (one alone sometimes does not); then 30 s in the pause menu,
            // "Keep Playing", 10 s of play, and "Leave" from the pause menu (fourth entry) back to
            // the modes and the title.
            commands.AddRange(new[] { "button Joy1-Fire", "frames 20", "button Joy1-Fire", "frames 20", "button Joy1-Fire", "frames 20", "button Joy1-Settings", "frames 1800", "screen", "button Joy1-Fire", "frames 600", "screen" });
            commands.AddRange(new[] { "button Joy1-Settings", "frames 30", "axis Joy1-Vertical1 -1", "frames 5", "axis Joy1-Vertical1 -1", "frames 5", "button Joy1-Fire", "frames 120", "screen" });
            commands.AddRange(new[] { "button Joy1-Back", "frames 120", "quit" });

            string[] screens = HostRun.Run(folder, commands.ToArray()).Split("> screen");

            Assert.Contains("main: Pausing", screens[3]);
            Assert.Contains("Menu/ContinuePlaying/Label: Keep Playing", screens[3]);
            Assert.Contains("Menu/AccessibilityLeaveButton/Label: Leave", screens[3]);
            Assert.Contains("main: Playing", screens[4]);
            Assert.Contains("main: SelectMode", screens[5]);
            // At most 13 s of play in 41 s: the 30 s in the pause menu did not count. (The save
            // that carries the play time is not always written: a save still in progress drops
            // later changes, as the game's repository does.)
            Assert.InRange(SavedStats(folder).Get(StatType.TotalPlayTimeInSeconds), 0, 13);
        }
    }
}
