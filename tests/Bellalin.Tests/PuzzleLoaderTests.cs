/*
 * Checks that PuzzleLoader shares the bytes of a preloaded puzzle file. Two preloads of file 1 and
 * then two loads at different bit offsets must hand the factory the same byte array, and once the
 * last load is done the resources return a new array. RecordingFactory implements the puzzle
 * factory interface only to record the bytes given to LoadPuzzleFromBinaryData, and throws from
 * every other member.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;
using Bellalin.Unity.Assets.PuzzleMode;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class PuzzleLoaderTests
    {
        /// <summary>Keeps the bytes of each file that the loader hands over to be read.</summary>
        private sealed class RecordingFactory : IPuzzleModeFactory
        {
            /// <summary>
            /// One entry per call, in call order.
            /// </summary>
            public readonly List<byte[]> Read = new List<byte[]>();

            public void LoadPuzzleFromBinaryData(int bitOffset, byte[] bytes, int? rubberBandingRemovals, out PuzzleData outData)
            {
                this.Read.Add(bytes);
                // The bytes are not parsed; the out value stays default.
                outData = default(PuzzleData);
            }

            /// <summary>
            /// Every other member throws, so a loader that touches them fails the test.
            /// </summary>
            public bool IsReady { get { throw new NotSupportedException(); } }
            public void AddPuzzleIndexMaps(PuzzleFormat puzzleFormat, byte[] bytes) { throw new NotSupportedException(); }
            public void InitializePlayedPuzzlesCache() { throw new NotSupportedException(); }
            public int GetNextPuzzleID(IRandomHelper random, PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings) { throw new NotSupportedException(); }
            public PuzzleData GetPuzzle(PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings) { throw new NotSupportedException(); }
            public void PreloadPuzzle(PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings) { throw new NotSupportedException(); }
            public void CleanCache() { throw new NotSupportedException(); }
        }

        [Fact]
        public void TwoPreloadsOfAFileShareOneLoadThatTheLastLoadReleases()
        {
            Engine.Reset();
            ModelSetup.UseGameResources();
            var loader = new PuzzleLoader();
            var factory = new RecordingFactory();

            loader.PreLoad(1, false);
            loader.PreLoad(1, false);
            // Bit offsets 0 and 8 within the same file.
            loader.Load(factory, 1, 0, null, out _);
            loader.Load(factory, 1, 8, null, out _);

            Assert.Equal(2, factory.Read.Count);
            // The same reference: the second load used the shared bytes instead of reading the
            // file again.
            Assert.Same(factory.Read[0], factory.Read[1]);
            // Released: the resources read the file anew.
            Assert.NotSame(factory.Read[1], UnityEngine.Resources.Load<TextAsset>("PuzzleData/AllPuzzles1").bytes);
        }
    }
}
