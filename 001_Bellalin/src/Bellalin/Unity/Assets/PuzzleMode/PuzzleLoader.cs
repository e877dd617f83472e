/*
 * Loads binary puzzle files stored as TextAssets under Resources and passes their bytes to a
 * puzzle-mode factory for parsing. PreLoad starts one async load per file index and counts how
 * many Load calls will consume it. Load uses one count, reading the preloaded asset or, without a
 * preload, loading the file synchronously through ResourceLoader. When the last count is used, or
 * no preload existed, the TextAsset is unloaded right after parsing. DiscardOldPreloads and
 * PreLoad's discard flag unload preloads that are no longer wanted.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using UnityEngine;

namespace Bellalin.Unity.Assets.PuzzleMode
{
	/// <summary>
	/// One pending preload: the puzzle file index, the number of Load calls still expected for it,
	/// and the async Resources request holding its TextAsset.
	/// </summary>
	internal class PuzzlePreloadData
	{
		public PuzzlePreloadData()
		{
		}

		public int PuzzleFileId { get; set; }
		public int Listeners { get; set; }
		public ResourceRequest ResourceRequest { get; set; }
	}

	/// <summary>
	/// Implements loading for puzzles stored in binary formats
	/// </summary>
	public class PuzzleLoader : IPuzzlePreLoader
	{
		/// <summary>
		/// Holds at most one entry per file index, because PreLoad increments an existing entry
		/// instead of adding a second one.
		/// </summary>
		private List<PuzzlePreloadData> puzzlePreloads;

		/// <summary>
		/// Creates a new PuzzleLoader
		/// </summary>
		public PuzzleLoader()
		{
			puzzlePreloads = new List<PuzzlePreloadData>();
		}

		/// <summary>
		/// Preloads a puzzle file for future loading
		/// </summary>
		/// <param name="fileIndex">Which binary puzzle file to preload from</param>
		/// <param name="discardOldPreloads">Should old preloads be unloaded</param>
		public void PreLoad(int fileIndex, bool discardOldPreloads)
		{
			// Example: calling PreLoad(3, false) twice leaves one entry for file 3 with Listeners
			// 2 and a single async request.
			bool found = false;
			for (int i = 0; i < puzzlePreloads.Count; ++i)
			{
				if (puzzlePreloads[i].PuzzleFileId == fileIndex)
				{
					found = true;
					puzzlePreloads[i].Listeners++;
					break;
				}
			}
			if (!found)
			{
				PuzzlePreloadData data = new PuzzlePreloadData();
				data.PuzzleFileId = fileIndex;
				data.Listeners = 1;

				// The async load starts immediately, and Load later reads the asset from this
				// request.
				data.ResourceRequest = UnityEngine.Resources.LoadAsync<TextAsset>(GetPuzzleAssetName(fileIndex));
				puzzlePreloads.Add(data);
			}

			// This runs after the entry for fileIndex is ensured. That entry therefore survives
			// the discard with Listeners reset to 1, while every other preload is unloaded and
			// removed.
			if (discardOldPreloads)
			{
				DiscardOldPreloadsInternal(fileIndex);
			}
		}

		/// <summary>
		/// Discards all preloaded puzzles
		/// </summary>
		public void DiscardOldPreloads()
		{
			DiscardOldPreloadsInternal();
		}

		/// <summary>
		/// Loads a puzzle
		/// </summary>
		/// <param name="puzzleModeFactory">PuzzleModeFactory which will parse the bytes</param>
		/// <param name="fileIndex">Which binary puzzle file to load from</param>
		/// <param name="bitOffset">Byte offset of which puzzle in this file should be loaded</param>
		/// <param name="rubberBandingRemovals">How many rubberbanding removals should be peformed on this puzzle</param>
		/// <param name="outData">The loaded puzzle data</param>
		public void Load(IPuzzleModeFactory puzzleModeFactory, int fileIndex, int bitOffset, int? rubberBandingRemovals, out PuzzleData outData)
		{
			TextAsset txt = null;

			bool found = false;
			// This stays true when no preload matches, so a file loaded synchronously below is
			// also unloaded after parsing.
			bool lastListen = true;
			for (int i = 0; i < puzzlePreloads.Count; ++i)
			{
				if (puzzlePreloads[i].PuzzleFileId == fileIndex)
				{
					found = true;
					lastListen = puzzlePreloads[i].Listeners == 1;

					txt = puzzlePreloads[i].ResourceRequest.asset as TextAsset;
					// The last expected Load removes the entry, and earlier ones only decrement.
					// With Listeners 2, the first Load leaves 1 and keeps the asset; the second
					// removes the entry and unloads the asset.
					if (lastListen)
					{
						puzzlePreloads.RemoveAt(i);
					}
					else
					{
						puzzlePreloads[i].Listeners--;
					}
					break;
				}
			}
			if (!found)
			{
				string assetName = GetPuzzleAssetName(fileIndex);
				txt = ResourceLoader.ResourcesLoad<TextAsset>(assetName, "PuzzleDataLoad");
			}

			// bitOffset selects the puzzle within the file's bytes. Parsing must finish before the
			// TextAsset is unloaded just below.
			puzzleModeFactory.LoadPuzzleFromBinaryData(bitOffset, txt.bytes, rubberBandingRemovals, out outData);
			if (lastListen)
			{
				// Don't unload TextAsset until puzzle is done loading
				UnityEngine.Resources.UnloadAsset(txt);
			}
		}

		/// <summary>
		/// Maps file indexes 0 to 62 to the Resources paths PuzzleData/AllPuzzles0 through
		/// PuzzleData/AllPuzzles62. Any other index throws NotImplementedException, so PreLoad and
		/// Load throw for it as well.
		/// </summary>
		private static string GetPuzzleAssetName(int fileIndex)
		{
			string assetName;
			switch (fileIndex)
			{
				case 0:
					assetName = "PuzzleData/AllPuzzles0";
					break;
				case 1:
					assetName = "PuzzleData/AllPuzzles1";
					break;
				case 2:
					assetName = "PuzzleData/AllPuzzles2";
					break;
				case 3:
					assetName = "PuzzleData/AllPuzzles3";
					break;
				case 4:
					assetName = "PuzzleData/AllPuzzles4";
					break;
				case 5:
					assetName = "PuzzleData/AllPuzzles5";
					break;
				case 6:
					assetName = "PuzzleData/AllPuzzles6";
					break;
				case 7:
					assetName = "PuzzleData/AllPuzzles7";
					break;
				case 8:
					assetName = "PuzzleData/AllPuzzles8";
					break;
				case 9:
					assetName = "PuzzleData/AllPuzzles9";
					break;
				case 10:
					assetName = "PuzzleData/AllPuzzles10";
					break;
				case 11:
					assetName = "PuzzleData/AllPuzzles11";
					break;
				case 12:
					assetName = "PuzzleData/AllPuzzles12";
					break;
				case 13:
					assetName = "PuzzleData/AllPuzzles13";
					break;
				case 14:
					assetName = "PuzzleData/AllPuzzles14";
					break;
				case 15:
					assetName = "PuzzleData/AllPuzzles15";
					break;
				case 16:
					assetName = "PuzzleData/AllPuzzles16";
					break;
				case 17:
					assetName = "PuzzleData/AllPuzzles17";
					break;
				case 18:
					assetName = "PuzzleData/AllPuzzles18";
					break;
				case 19:
					assetName = "PuzzleData/AllPuzzles19";
					break;
				case 20:
					assetName = "PuzzleData/AllPuzzles20";
					break;
				case 21:
					assetName = "PuzzleData/AllPuzzles21";
					break;
				case 22:
					assetName = "PuzzleData/AllPuzzles22";
					break;
				case 23:
					assetName = "PuzzleData/AllPuzzles23";
					break;
				case 24:
					assetName = "PuzzleData/AllPuzzles24";
					break;
				case 25:
					assetName = "PuzzleData/AllPuzzles25";
					break;
				case 26:
					assetName = "PuzzleData/AllPuzzles26";
					break;
				case 27:
					assetName = "PuzzleData/AllPuzzles27";
					break;
				case 28:
					assetName = "PuzzleData/AllPuzzles28";
					break;
				case 29:
					assetName = "PuzzleData/AllPuzzles29";
					break;
				case 30:
					assetName = "PuzzleData/AllPuzzles30";
					break;
				case 31:
					assetName = "PuzzleData/AllPuzzles31";
					break;
				case 32:
					assetName = "PuzzleData/AllPuzzles32";
					break;
				case 33:
					assetName = "PuzzleData/AllPuzzles33";
					break;
				case 34:
					assetName = "PuzzleData/AllPuzzles34";
					break;
				case 35:
					assetName = "PuzzleData/AllPuzzles35";
					break;
				case 36:
					assetName = "PuzzleData/AllPuzzles36";
					break;
				case 37:
					assetName = "PuzzleData/AllPuzzles37";
					break;
				case 38:
					assetName = "PuzzleData/AllPuzzles38";
					break;
				case 39:
					assetName = "PuzzleData/AllPuzzles39";
					break;
				case 40:
					assetName = "PuzzleData/AllPuzzles40";
					break;
				case 41:
					assetName = "PuzzleData/AllPuzzles41";
					break;
				case 42:
					assetName = "PuzzleData/AllPuzzles42";
					break;
				case 43:
					assetName = "PuzzleData/AllPuzzles43";
					break;
				case 44:
					assetName = "PuzzleData/AllPuzzles44";
					break;
				case 45:
					assetName = "PuzzleData/AllPuzzles45";
					break;
				case 46:
					assetName = "PuzzleData/AllPuzzles46";
					break;
				case 47:
					assetName = "PuzzleData/AllPuzzles47";
					break;
				case 48:
					assetName = "PuzzleData/AllPuzzles48";
					break;
				case 49:
					assetName = "PuzzleData/AllPuzzles49";
					break;
				case 50:
					assetName = "PuzzleData/AllPuzzles50";
					break;
				case 51:
					assetName = "PuzzleData/AllPuzzles51";
					break;
				case 52:
					assetName = "PuzzleData/AllPuzzles52";
					break;
				case 53:
					assetName = "PuzzleData/AllPuzzles53";
					break;
				case 54:
					assetName = "PuzzleData/AllPuzzles54";
					break;
				case 55:
					assetName = "PuzzleData/AllPuzzles55";
					break;
				case 56:
					assetName = "PuzzleData/AllPuzzles56";
					break;
				case 57:
					assetName = "PuzzleData/AllPuzzles57";
					break;
				case 58:
					assetName = "PuzzleData/AllPuzzles58";
					break;
				case 59:
					assetName = "PuzzleData/AllPuzzles59";
					break;
				case 60:
					assetName = "PuzzleData/AllPuzzles60";
					break;
				case 61:
					assetName = "PuzzleData/AllPuzzles61";
					break;
				case 62:
					assetName = "PuzzleData/AllPuzzles62";
					break;
				default:
					throw new NotImplementedException("Puzzle " + fileIndex + " not implemented in GameView.PuzzleLoader");
			}
			return assetName;
		}

		/// <summary>
		/// With a fileIndex, keeps only that file's entry, clamped to one listener, and removes all
		/// others. With null, removes every entry. A removed entry's asset is unloaded when it is
		/// non-null.
		/// </summary>
		private void DiscardOldPreloadsInternal(int? fileIndex = null)
		{
			int index = 0;
			while (index < puzzlePreloads.Count)
			{
				if (fileIndex.HasValue && puzzlePreloads[index].PuzzleFileId == fileIndex.Value)
				{
					if (puzzlePreloads[index].Listeners > 1)
					{
						puzzlePreloads[index].Listeners = 1;
					}
					index++;
				}
				else
				{
					var resource = puzzlePreloads[index].ResourceRequest.asset;
					if (resource != null)
					{
						UnityEngine.Resources.UnloadAsset(resource);
					}
					// RemoveAt shifts the next entry into this index, which is why index advances
					// only past a kept entry.
					puzzlePreloads.RemoveAt(index);
				}
			}
		}
	}
}
