/*
 * Handles rounds for a network session. The host advances the round, recomputes the handicap floor
 * and either picks the next puzzle with daily or random modifiers or, in tug-of-war, restarts the
 * puzzle list with two AddPuzzleSegment calls. It then bumps the state ticks and passes a lobby
 * state or a round-change message to its own handlers. UpdatePuzzleFloor drops puzzle ids every
 * counted player has cleared, raising PuzzleFloor by the same amount so segment numbers still map
 * to list indices. The voice and winner helpers copy network state into local profiles and record
 * the last winner.
 */
using System.Collections.Generic;
using System.Linq;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Utilities;
using Bellalin.Common.Models.Players.Profiles;
using System;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Players.History;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Sessions
{
    public partial class NetworkSession : ISession, IDisposable
    {
        public static readonly string LobbyDataMaxPlayers = "p";
        public static readonly string LobbyDataModeType = "t";
        public static readonly string LobbyDataRank = "r";
        public static readonly string LobbyDataSessionPrivacy = "j";
        public static readonly string LobbyDataTreatBotSlotsAsClosed = "b";
        public static readonly string LobbyDataVersion = "v";

        public static readonly string MatchmakingVersion = "U";

        public static readonly StatType[] SynchronizedStats =
            {
                StatType.PointsInSession, StatType.WinsInSession, StatType.ScoreGreaterThanLowestScore,
                StatType.PuzzleRaceResetsInSession, StatType.TugOfWarResetsInSession, StatType.FastestTimeToCompletePuzzleInSession,
                StatType.AccuracyInSession, StatType.DeathsInSession, StatType.BlocksSmashedInSession,
                StatType.MatchesInSession, StatType.MissilesFiredInSession, StatType.FlawlessRoundInSession,
                StatType.BestWinningStreakInSession, StatType.CurrentWinningStreakInSession, StatType.FirstRoundWonInSession,
                StatType.LastRoundWonInSession, StatType.PointsBehindLeader, StatType.RoundsPlayedWithRubberBandingAddedInSession,
                StatType.WinsWithRubberBandingAddedInSession, StatType.LossesInSession, StatType.ConsecutiveMatchesInSession,
                StatType.DeathsInRound, StatType.MatchesInRound, StatType.RowsInRound, StatType.SegmentsClearedInRound
            };

        public static readonly float NetworkTickTime = 0.05f; // 20 Hz

        public static readonly float VoiceTickTime = 0.05f; // 20 Hz

        public static readonly float GameStateTime = 1f; // 1 Hz

        private static readonly float MaxTimeForSessionConnectedMessage = 3f * 60; // three minutes

        private static readonly float MaxTimeForInitialStateFromAllClients = 30f;

        private static readonly List<int> AvailableCharactersCache = new List<int>();

        private static readonly int MaxUnsolicitedAckAckCount = 3;
        private static readonly int MaxUnsolicitedMessageCount = 8;
        private static readonly float UnsolicitedMessageExpiryTime = 3f * 60.0f;

        private void UpdatePuzzleFloor()
        {
            // Lowest SegmentsClearedInRound among players who have a profile and display as human
            // or robot. It stays int.MaxValue if no player counts, and nothing is trimmed then.
            int defeatedSegmentsLowWater = int.MaxValue;
            foreach (var player in players)
            {
                if (player.Profile != null && player.PlayerTypeForDisplay.IsHumanOrRobot())
                {
                    defeatedSegmentsLowWater = Math.Min(defeatedSegmentsLowWater, player.Stats.Get(StatType.SegmentsClearedInRound));
                }
            }

            // Only remove entries if there are enough records to keep the ones we need
            if (Settings.PuzzleSettings.PuzzleFloor < defeatedSegmentsLowWater && defeatedSegmentsLowWater != int.MaxValue)
            {
                var numberToRemove = defeatedSegmentsLowWater - Settings.PuzzleSettings.PuzzleFloor;
                var remainingPuzzles = Settings.PuzzleSettings.AllPuzzleIds.Count - numberToRemove;
                // At least two ids are always kept. With a floor of 3, a low water of 8 and 6 ids,
                // 5 would be removed, leaving 1, so only 4 are removed and the floor becomes 7.
                if (remainingPuzzles < 2)
                {
                    numberToRemove -= (2 - remainingPuzzles);
                }

                if (numberToRemove > 0)
                {
                    Settings.PuzzleSettings.AllPuzzleIds.RemoveRange(0, numberToRemove);
                    // The floor rises by exactly the number of ids dropped from the front, which
                    // keeps the lookup at segment minus PuzzleFloor in RecordAddPuzzleSegment
                    // pointing at the same id.
                    Settings.PuzzleSettings.PuzzleFloor += numberToRemove;
                }
            }
        }

        private void UpdateRoundAndBroadcast(bool gameTimeEnded)
        {
            if (!IsLocalPlayerHost)
            {
                // Only the host may advance rounds; any other caller gets an exception.
                throw new InvalidOperationException("Only host should be able to update the round");
            }

            if (inActionPlayer != null)
            {
                // While a player is mid-action, only the flag is stored and nothing else changes
                // here.
                delayedRoundChangeGameTimeEnded = gameTimeEnded;
            }
            else
            {
                // Settings are updated first, so the seeds and the message built below already
                // reflect the new round id and puzzle.
                UpdateRoundSettings();

                localStateTick++;

                // Both the state-only tick and the round tick are set to the new state tick.
                localStateOnlyTick = localStateTick;
                localRoundTick = localStateTick;

                newInputSinceLastNetworkMessage = true;

                if (gameTimeEnded)
                {
                    // At the end of game time, a lobby state that includes stats replaces the
                    // round-change message.
                    var lobbyState = CreateLobbyStateMessage(includeStatsInLobbyState: true);

                    OnLobbyState(lobbyState);
                }
                else
                {
                    UpdateSeedsForRoundStart();

                    var message = CreateGameStateMessage();

                    OnRoundChangeMessage(message);
                }
            }
        }

        private void UpdateRoundSettings()
        {
            UpdateRoundId(RoundChangeReason.SettingsChange, roundId + 1);

            // 255 is the starting value, so it stays 255 when no human or robot player has a
            // profile.
            HandicapFloor = 255;

            foreach (var player in players)
            {
                if (player.Profile != null && player.PlayerType.IsHumanOrRobot() && player.Profile.Handicap < HandicapFloor)
                {
                    HandicapFloor = player.Profile.Handicap;
                }
            }

            if (Settings.MatchModeSettings.LoadBoardFromPuzzleFactory)
            {
                var modifierSettings = Settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings;
                // Modifiers the host has not unlocked are switched off before any puzzle is
                // chosen.
                modifierSettings.DisableLockedModifiers(HostProfile.UnlockableSettings.UnlockedModifiers);

                if (Settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.TugOfWar)
                {
                    Settings.PuzzleSettings.PuzzleFormat = Settings.MatchModeSettings.PuzzleFormat;
                    Settings.PuzzleSettings.PuzzleId = 0; // invalid puzzle id because they will always be positive
                    Settings.PuzzleSettings.AllPuzzleIds.Clear();
                    Settings.PuzzleSettings.PuzzleFloor = 0;
                    Settings.PuzzleSettings.ResetPuzzleDifficulty();

                    // Two segments are added, the same minimum that UpdatePuzzleFloor keeps in
                    // AllPuzzleIds.
                    AddPuzzleSegment();
                    AddPuzzleSegment();
                }
                else
                {

                    if (modifierSettings.IsDailyModifierEnabled)
                    {
                        modifierSettings.UpdateToDailyModifier();
                    }
                    else
                    {
                        modifierSettings.UpdateToRandom(randomHelper);
                    }

                    Settings.PuzzleSettings.PuzzleFormat = Settings.MatchModeSettings.PuzzleFormat;
                    // Modifiers are updated before the puzzle id is chosen, so the choice sees the
                    // current modifier settings.
                    Settings.PuzzleSettings.PuzzleId = puzzleModeFactory.GetNextPuzzleID(randomHelper, Settings.PuzzleSettings, modifierSettings);
                }
            }
        }

        private void UpdateVoiceState()
        {
            if (Settings.GameServiceSettings.VoiceViaMessages)
            {
                foreach (var profile in profiles)
                {
                    // Only a Talking network state is copied, and only onto a profile that is not
                    // muted. Other network states leave the local voice state unchanged.
                    if (profile.NetworkVoiceState == VoiceState.Talking &&
                        profile.VoiceState != VoiceState.Muted)
                    {
                        profile.VoiceState = profile.NetworkVoiceState;
                    }
                }
            }
        }

        private void UpdateWinner(IPlayer winner)
        {
            AvatarType? activeAvatar = null;
            var id = PlayerId.Empty;
            if (winner != null)
            {
                if (winner.PlayerType == PlayerType.Network)
                {
                    id = winner.Profile.PlayerId;
                    activeAvatar = winner.AvatarType;
                }
                else
                {
                    // Local winners are looked up by their index in players, so localPlayerStates
                    // must stay in the same order. A missing state or profile leaves the id Empty
                    // and the avatar null.
                    var winnerIndex = players.IndexOf(winner);
                    var winnerState = localPlayerStates[winnerIndex];
                    if (winnerState != null && winnerState.Profile != null)
                    {
                        id = winnerState.Profile.PlayerId;
                        activeAvatar = winner.AvatarType;
                    }
                }
            }

            // A null winner also records PlayerId.Empty and clears ActiveAvatar.
            lastWinner = id;
            ActiveAvatar = activeAvatar;
        }
    }
}
