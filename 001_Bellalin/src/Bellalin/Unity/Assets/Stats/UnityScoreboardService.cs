/*
 * Stores leaderboards locally, one list of entries per board, each entry keyed by player id, or by
 * name when the score has no profile. Boards live in memory and are rewritten to a tab-separated
 * file in the persistent data folder whenever a best score rises. The constructor loads the file
 * once; SaveHighScore updates one entry, and GetScores sorts, ranks, filters and pages a board.
 * Results are built complete, so their Dispose and TryCancel do nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Stats;
using UnityEngine;

namespace Bellalin.Unity.Assets.Stats
{
    /// <summary>
    /// Leaderboards kept on this machine, for platforms without a scoreboard service. Each player
    /// keeps their best score per board (highest value); the boards are held in memory and in
    /// Scoreboards.txt in the persistent data folder, and are read back sorted best first.
    /// </summary>
    public class UnityScoreboardService : IScoreboardService
    {
        private const string FileName = "Scoreboards.txt";

        /// <summary>
        /// Board id to its entries; a board is created empty on first use by GetBoard.
        /// </summary>
        private readonly Dictionary<ScoreboardId, List<Entry>> boards = new Dictionary<ScoreboardId, List<Entry>>();

        public UnityScoreboardService()
        {
            // The file is read only here, so the next Save overwrites any change made to it while
            // the game runs.
            this.Load();
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        public IScoreboardSetResult SaveHighScore(ScoreboardId scoreboardId, IScore score)
        {
            string key = KeyFor(score.PlayerProfile, score.PlayerName);
            List<Entry> board = this.GetBoard(scoreboardId);
            Entry entry = board.FirstOrDefault(e => e.Key == key);
            // Ties do not count: a stored 500 and a new 500 leave isNewHighScore false, so value,
            // character and platform stay and nothing is written.
            bool isNewHighScore = entry == null || score.Value > entry.Value;
            if (entry == null)
            {
                entry = new Entry { Key = key };
                board.Add(entry);
            }
            // Name and profile are refreshed on every call, even for a lower score, but only in
            // memory until the next save; a null profile keeps the one already held.
            entry.Name = score.PlayerName;
            entry.Profile = score.PlayerProfile ?? entry.Profile;
            if (isNewHighScore)
            {
                entry.Value = score.Value;
                entry.CharacterIndex = score.CharacterIndex;
                entry.PlatformType = score.PlatformType;
                this.Save();
            }

            return new SetResult(scoreboardId, score, isNewHighScore);
        }

        /// <summary>
        /// A page of the board, best first. PersonalBest gives only the profile's own entry; the
        /// other scopes give everyone on this machine.
        /// </summary>
        public IScoreboardGetResult GetScores(IPlayerProfile profile, ScoreboardId scoreboardId, int pageOffset, int pageSize, ScoreboardType scoreboardType)
        {
            // Equal values keep their board order, since the sort is stable. Ranks come from the
            // position in the whole sorted board, before the personal-best filter, so a player
            // third overall gets rank 3 even on a page holding only their entry.
            List<Entry> sorted = this.GetBoard(scoreboardId).OrderByDescending(e => e.Value).ToList();
            var scores = new List<IScore>();
            // The key is built as SaveHighScore builds it, so a profile matches its entries by
            // player id.
            string profileKey = profile != null ? KeyFor(profile, profile.Name) : null;
            for (int i = 0; i < sorted.Count; i++)
            {
                if (scoreboardType == ScoreboardType.PersonalBest && sorted[i].Key != profileKey)
                {
                    continue;
                }
                scores.Add(sorted[i].ToScore(scoreboardId, i + 1));
            }

            // A negative offset is treated as 0. A pageSize of zero or less makes Take return
            // nothing, so the result reports NoResults.
            int offset = Math.Max(0, pageOffset);
            List<IScore> page = scores.Skip(offset).Take(pageSize).ToList();
            return new GetResult(offset, scoreboardId, scoreboardType, profile != null ? profile.PlayerId : PlayerId.Empty, page);
        }

        public IScoreboardGetResult FetchScores(ScoreboardId scoreboardId, ScoreboardType scoreboardType, int pageSize, IPlayerProfile profile)
        {
            return this.GetScores(profile, scoreboardId, 0, pageSize, scoreboardType);
        }

        private static string KeyFor(IPlayerProfile profile, string name)
        {
            // With a profile the key is the player id, so a rename keeps the same entry; without
            // one the name is the key, and a null name becomes the empty string.
            if (profile != null)
            {
                return profile.PlayerId.ToString();
            }
            return name ?? string.Empty;
        }

        private List<Entry> GetBoard(ScoreboardId scoreboardId)
        {
            List<Entry> board;
            if (!this.boards.TryGetValue(scoreboardId, out board))
            {
                board = new List<Entry>();
                this.boards[scoreboardId] = board;
            }
            return board;
        }

        /// <summary>
        /// One line per entry: board, key, value, character, platform, name (tab separated).
        /// </summary>
        private void Load()
        {
            // A missing file just means all boards start empty.
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                ScoreboardId scoreboardId;
                PlatformServicesType platformType;
                int value;
                int characterIndex;
                // A line with fewer than six fields, or an unreadable board, value, character or
                // platform, is skipped.
                if (parts.Length < 6 ||
                    !Enum.TryParse(parts[0], out scoreboardId) ||
                    !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ||
                    !int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out characterIndex) ||
                    !Enum.TryParse(parts[4], out platformType))
                {
                    continue;
                }
                // The name is the rest of the line joined back with tabs, so a name containing a
                // tab survives the round trip.
                this.GetBoard(scoreboardId).Add(new Entry
                {
                    Key = parts[1],
                    Value = value,
                    CharacterIndex = characterIndex,
                    PlatformType = platformType,
                    Name = string.Join("\t", parts, 5, parts.Length - 5)
                });
            }
        }

        private void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<ScoreboardId, List<Entry>> board in this.boards)
            {
                foreach (Entry entry in board.Value)
                {
                    // The profile is not written, so entries read by Load hold no profile until
                    // SaveHighScore runs for their key.
                    lines.Add(string.Join("\t", new[]
                    {
                        board.Key.ToString(),
                        entry.Key,
                        entry.Value.ToString(CultureInfo.InvariantCulture),
                        entry.CharacterIndex.ToString(CultureInfo.InvariantCulture),
                        entry.PlatformType.ToString(),
                        entry.Name ?? string.Empty
                    }));
                }
            }
            // Every board is rewritten, not only the changed one; the folder is created first in
            // case it does not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }

        private sealed class Entry
        {
            public string Key;
            public string Name;
            public int Value;
            public int CharacterIndex;
            public PlatformServicesType PlatformType;
            /// <summary>
            /// Held only in memory and passed on to each Score built by ToScore.
            /// </summary>
            public IPlayerProfile Profile;

            public IScore ToScore(ScoreboardId scoreboardId, int rank)
            {
                return new Score(scoreboardId, this.Name, rank, this.CharacterIndex, this.Value, this.PlatformType, this.Profile);
            }
        }

        /// <summary>
        /// A write that is done at once.
        /// </summary>
        private sealed class SetResult : IScoreboardSetResult
        {
            public SetResult(ScoreboardId scoreboardId, IScore score, bool isNewHighScore)
            {
                this.ScoreboardId = scoreboardId;
                this.Score = score;
                this.IsNewHighScore = isNewHighScore;
            }

            public ScoreboardResultState ScoreboardResultState
            {
                get { return ScoreboardResultState.Success; }
            }

            public ScoreboardId ScoreboardId { get; private set; }

            public bool IsNewHighScore { get; private set; }

            public IScore Score { get; private set; }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// A read that is done at once; NoResults when the page is empty.
        /// </summary>
        private sealed class GetResult : IScoreboardGetResult
        {
            public GetResult(int offset, ScoreboardId scoreboardId, ScoreboardType scoreboardType, PlayerId playerId, List<IScore> scores)
            {
                this.Offset = offset;
                this.ScoreboardId = scoreboardId;
                this.ScoreboardType = scoreboardType;
                this.PlayerId = playerId;
                this.Scores = scores;
                // An empty page, whether from an empty board, a personal-best filter with no
                // matching entry or an offset past the end, reports NoResults.
                this.ScoreboardResultState = scores.Count > 0 ? ScoreboardResultState.Success : ScoreboardResultState.NoResults;
            }

            public int Offset { get; private set; }

            public ScoreboardResultState ScoreboardResultState { get; private set; }

            public ScoreboardId ScoreboardId { get; private set; }

            public ScoreboardType ScoreboardType { get; private set; }

            public PlayerId PlayerId { get; private set; }

            public List<IScore> Scores { get; private set; }

            public void Dispose()
            {
            }

            public void TryCancel()
            {
            }
        }
    }
}
