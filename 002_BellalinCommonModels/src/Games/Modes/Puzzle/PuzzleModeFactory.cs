// Puzzle data format (plain UTF-8 text, read by this factory)
//
// Index maps - PuzzleData/StoryMainData, StoryInfinipuzzleData, DifficultPracticePuzzlesData,
// InfinipuzzleData, MultiplayerData and TugOfWarData, one per PuzzleFormat, handed to
// AddPuzzleIndexMaps. One puzzle a line, four numbers separated by spaces:
//     <puzzle id> <file index> <offset> <difficulty>
// file index N names PuzzleData/AllPuzzlesN (0 to 62); offset is the byte offset of the puzzle in
// that file (PuzzleLoader calls it bitOffset); difficulty runs from 0 (easiest) to 1 (hardest).
// A story level without a puzzle override plays Story puzzle id world index * 30 + level index
// (the Overworld's rule: the fifth level of the second world plays puzzle 34); boss and endless
// levels, practice and arcade modes draw ids at random within the difficulty band. Empty lines
// and lines starting with '#' are skipped. Two formats have no map of their own: Multiplayer
// puzzles come from the Matchup map (MultiplayerData) and DifficultPracticePuzzles from the
// Practice map (DifficultPracticePuzzlesData), the files GameView loads under those formats.
//
// Puzzle files - PuzzleData/AllPuzzlesN. A puzzle starts at its offset and runs to the next empty
// line (or the end of the file):
//     RBY.G..       one line per row, top row first, one character per column:
//     SSSSSSS       R red, B blue, Y yellow, G green, P purple, W wildcard, S shot blocker,
//                   . empty
//     E 0 0 1 0 0 0 0   optional: 1 for each column that starts with an even floating blocker
//     O 0 0 0 0 1 0 0   optional: the same for odd floating blockers
//     T 3 1 4 1 5   optional: the columns of the first shots of a solution, in order (the board
//                   takes them for the player when it rubber-bands the puzzle: all of them on a
//                   free-to-play story board, as many as the rubber banding asks in the portrait
//                   boss battle, so list at least six)
// Lines starting with '#' are skipped.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Games.Modes.Puzzle
{
    /// <summary>
    /// Finds puzzles through the index maps and reads them from the puzzle files, in the format
    /// described at the top of this file
    /// </summary>
    public class PuzzleModeFactory : IPuzzleModeFactory
    {
        /// <summary>
        /// Where one puzzle is kept
        /// </summary>
        private struct PuzzleIndexEntry
        {
            public int PuzzleId;
            public int FileIndex;
            public int Offset;
            public float Difficulty;
        }

        private readonly PuzzleLoadHandler load;
        private readonly IPuzzlePreLoader preLoader;
        private readonly Dictionary<PuzzleFormat, List<PuzzleIndexEntry>> indexMaps;
        private readonly Dictionary<PuzzleFormat, Dictionary<int, PuzzleIndexEntry>> entriesById;
        private readonly Dictionary<long, PuzzleData> loadedPuzzles;

        /// <summary>
        /// Creates a factory that reads puzzle files through the load handler
        /// </summary>
        public PuzzleModeFactory(PuzzleLoadHandler load, IPuzzlePreLoader preLoader)
        {
            this.load = load;
            this.preLoader = preLoader;
            this.indexMaps = new Dictionary<PuzzleFormat, List<PuzzleIndexEntry>>();
            this.entriesById = new Dictionary<PuzzleFormat, Dictionary<int, PuzzleIndexEntry>>();
            this.loadedPuzzles = new Dictionary<long, PuzzleData>();
        }

        /// <inheritdoc />
        public bool IsReady { get; private set; }

        /// <inheritdoc />
        public void AddPuzzleIndexMaps(PuzzleFormat puzzleFormat, byte[] bytes)
        {
            var entries = new List<PuzzleIndexEntry>();
            foreach (var line in Encoding.UTF8.GetString(bytes).Split('\n'))
            {
                var text = line.Trim();
                if (text.Length == 0 || text[0] == '#')
                    continue;

                var parts = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                entries.Add(new PuzzleIndexEntry
                {
                    PuzzleId = int.Parse(parts[0], CultureInfo.InvariantCulture),
                    FileIndex = int.Parse(parts[1], CultureInfo.InvariantCulture),
                    Offset = int.Parse(parts[2], CultureInfo.InvariantCulture),
                    Difficulty = parts.Length > 3 ? float.Parse(parts[3], CultureInfo.InvariantCulture) : 0f,
                });
            }

            indexMaps[puzzleFormat] = entries;
        }

        /// <inheritdoc />
        public void InitializePlayedPuzzlesCache()
        {
            entriesById.Clear();
            foreach (var pair in indexMaps)
            {
                var byId = new Dictionary<int, PuzzleIndexEntry>();
                foreach (var entry in pair.Value)
                    byId[entry.PuzzleId] = entry;
                entriesById[pair.Key] = byId;
            }

            IsReady = true;
        }

        /// <inheritdoc />
        public void LoadPuzzleFromBinaryData(int bitOffset, byte[] bytes, int? rubberBandingRemovals, out PuzzleData outData)
        {
            var text = Encoding.UTF8.GetString(bytes, bitOffset, bytes.Length - bitOffset);
            var rows = new List<string>();
            bool[] floatingEven = null;
            bool[] floatingOdd = null;
            int[] targeted = null;

            foreach (var rawLine in text.Split('\n'))
            {
                var line = rawLine.TrimEnd('\r', ' ', '\t');
                if (line.Length == 0)
                {
                    if (rows.Count > 0)
                        break;
                    continue;
                }

                if (line[0] == '#')
                    continue;

                if (line.Length > 1 && line[1] == ' ' && (line[0] == 'E' || line[0] == 'O' || line[0] == 'T'))
                {
                    var numbers = ParseNumbers(line.Substring(2));
                    if (line[0] == 'T')
                    {
                        targeted = numbers;
                    }
                    else
                    {
                        var flags = new bool[numbers.Length];
                        for (int i = 0; i < numbers.Length; i++)
                            flags[i] = numbers[i] != 0;
                        if (line[0] == 'E')
                            floatingEven = flags;
                        else
                            floatingOdd = flags;
                    }

                    continue;
                }

                rows.Add(line);
            }

            int numberOfColumns = 0;
            foreach (var row in rows)
                numberOfColumns = Math.Max(numberOfColumns, row.Length);

            var columns = new List<BlockType?>[numberOfColumns];
            for (int column = 0; column < numberOfColumns; column++)
            {
                columns[column] = new List<BlockType?>();
                foreach (var row in rows)
                    columns[column].Add(column < row.Length ? ToBlockType(row[column]) : null);
            }

            outData = new PuzzleData
            {
                Columns = columns,
                FloatingBlockersEven = floatingEven ?? new bool[numberOfColumns],
                FloatingBlockersOdd = floatingOdd ?? new bool[numberOfColumns],
                TargetedIndices = targeted,
                RubberBandingRemovals = rubberBandingRemovals,
            };
        }

        /// <inheritdoc />
        public int GetNextPuzzleID(IRandomHelper random, PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings)
        {
            var format = IndexMapFormat(puzzleSettings.PuzzleFormat);
            Dictionary<int, PuzzleIndexEntry> byId;
            if (!entriesById.TryGetValue(format, out byId) || byId.Count == 0)
                throw new InvalidOperationException("No puzzles are indexed for " + puzzleSettings.PuzzleFormat);

            var candidates = new List<PuzzleIndexEntry>();
            foreach (var entry in indexMaps[format])
            {
                if (entry.Difficulty >= puzzleSettings.MinimumPuzzleDifficulty && entry.Difficulty <= puzzleSettings.MaximumPuzzleDifficulty &&
                    !puzzleSettings.AllPuzzleIds.Contains(entry.PuzzleId))
                {
                    candidates.Add(entry);
                }
            }

            if (candidates.Count == 0)
                candidates.AddRange(indexMaps[format]);

            return candidates[random.Next(candidates.Count)].PuzzleId;
        }

        /// <inheritdoc />
        public PuzzleData GetPuzzle(PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings)
        {
            var entry = GetEntry(puzzleSettings);
            var key = ((long)IndexMapFormat(puzzleSettings.PuzzleFormat) << 32) | (uint)entry.PuzzleId;
            PuzzleData data;
            if (!loadedPuzzles.TryGetValue(key, out data))
            {
                load(this, entry.FileIndex, entry.Offset, null, out data);
                data.PuzzleId = entry.PuzzleId;
                loadedPuzzles[key] = data;
            }

            return data;
        }

        /// <summary>
        /// Starts reading the file of the puzzle the settings name; a puzzle the index maps do
        /// not list has no file to read ahead, and GetPuzzle reports it when it is played
        /// </summary>
        public void PreloadPuzzle(PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings)
        {
            Dictionary<int, PuzzleIndexEntry> byId;
            PuzzleIndexEntry entry;
            if (preLoader != null && entriesById.TryGetValue(IndexMapFormat(puzzleSettings.PuzzleFormat), out byId) && byId.TryGetValue(puzzleSettings.PuzzleId, out entry))
                preLoader.PreLoad(entry.FileIndex, true);
        }

        /// <inheritdoc />
        public void CleanCache()
        {
            loadedPuzzles.Clear();
            if (preLoader != null)
                preLoader.DiscardOldPreloads();
        }

        private PuzzleIndexEntry GetEntry(PuzzleSettings puzzleSettings)
        {
            Dictionary<int, PuzzleIndexEntry> byId;
            PuzzleIndexEntry entry;
            if (!entriesById.TryGetValue(IndexMapFormat(puzzleSettings.PuzzleFormat), out byId) || !byId.TryGetValue(puzzleSettings.PuzzleId, out entry))
                throw new InvalidOperationException(string.Format("Puzzle {0} of {1} is not indexed", puzzleSettings.PuzzleId, puzzleSettings.PuzzleFormat));

            return entry;
        }

        /// <summary>
        /// Gets the format whose index map serves a format: Multiplayer shares the Matchup map and
        /// DifficultPracticePuzzles the Practice map
        /// </summary>
        private static PuzzleFormat IndexMapFormat(PuzzleFormat puzzleFormat)
        {
            switch (puzzleFormat)
            {
                case PuzzleFormat.Multiplayer:
                    return PuzzleFormat.Matchup;
                case PuzzleFormat.DifficultPracticePuzzles:
                    return PuzzleFormat.Practice;
                default:
                    return puzzleFormat;
            }
        }

        private static int[] ParseNumbers(string text)
        {
            var parts = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var numbers = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                numbers[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
            return numbers;
        }

        private static BlockType? ToBlockType(char cell)
        {
            switch (char.ToUpperInvariant(cell))
            {
                case 'R':
                    return BlockType.Red;
                case 'B':
                    return BlockType.Blue;
                case 'Y':
                    return BlockType.Yellow;
                case 'G':
                    return BlockType.Green;
                case 'P':
                    return BlockType.Purple;
                case 'W':
                    return BlockType.Wildcard;
                case 'S':
                    return BlockType.ShotBlocker;
                default:
                    return null;
            }
        }
    }
}
