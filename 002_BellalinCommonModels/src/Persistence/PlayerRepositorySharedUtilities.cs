/*
 * Packs a player's settings, stats and challenge progress into a compact bit-level save and reads
 * it back. It also loads older per-category save files when no packed save exists.
 * CreateSaveBinary writes a header and then a fixed sequence of sections, and LoadFromSaveBinary
 * reads the same sequence, taking the later sections only when the header version allows them.
 * Each private Write method has a Read counterpart that must consume exactly the same field widths
 * in the same order. If one side changes alone, every following field is misread. SaveToFile and
 * LoadFromFile name the packed file after the player's NetworkId; when that file is absent,
 * LoadFromFile rebuilds state from the legacy files and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Games.Modes;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// Holds no mutable state; every member is static, and the constants at the end are the only
	/// values the write and read paths share.
	/// </summary>
	public static class PlayerRepositorySharedUtilities
	{
		/// <summary>
		/// Builds the packed save. The header is a 4-bit format version, a 32-bit stats Id and a
		/// 32-bit DateLastSynced. The sections follow in this order: settings, stats, challenges,
		/// settings part 3, stats part 2, settings part 4, and the optional free-to-play block.
		/// </summary>
		public static byte[] CreateSaveBinary(PlayerId playerId, IPlayerSettings settings, IStatTracker stats, IChallengeMaker challenges)
		{
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (SaveFileBitWriter saveFileBitWriter = new SaveFileBitWriter(memoryStream))
				{
					// The writer always stamps format version 5. Since 5 meets all three version
					// gates in LoadFromSaveBinary, a save produced here is read back with every
					// optional section.
					saveFileBitWriter.WriteLSB(5, 4);
					saveFileBitWriter.WriteUInt(stats.Id, 32);
					saveFileBitWriter.WriteUInt(stats.DateLastSynced, 32);
					PlayerRepositorySharedUtilities.WriteSettings(settings, saveFileBitWriter);
					PlayerRepositorySharedUtilities.WriteStats(stats, saveFileBitWriter);
					PlayerRepositorySharedUtilities.WriteChallenges(challenges, saveFileBitWriter);
					// These three sections sit after the challenges because that is where the
					// reader looks for them. On older saves the reader skips them, so adding a new
					// section has to go at the end with a new version gate.
					PlayerRepositorySharedUtilities.WriteSettings3(settings, saveFileBitWriter);
					PlayerRepositorySharedUtilities.WriteStats2(stats, saveFileBitWriter);
					PlayerRepositorySharedUtilities.WriteSettings4(settings, saveFileBitWriter);
					// The block is written only when lives are limited, but the reader decides
					// whether to read it from profile.IsFreeToPlay. For a given player, both
					// conditions have to give the same answer, or the reader consumes bits that
					// were never written.
					if (settings.LivesManager.HasLimitedLives)
					{
						PlayerRepositorySharedUtilities.WriteFreeToPlaySettings(settings, saveFileBitWriter);
					}
					// Align is called before ToArray. ToArray returns a copy of what the stream
					// holds at that moment, so anything the writer adds afterwards, for example on
					// Dispose, is not in the returned array.
					saveFileBitWriter.Align();
					result = memoryStream.ToArray();
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds settings, stats and challenges from a packed save, reading fields in exactly
		/// the order CreateSaveBinary writes them. The out values are always assigned, even when
		/// data is null.
		/// </summary>
		public static void LoadFromSaveBinary(byte[] data, IPlayerProfile profile, PlayerId playerId, out IPlayerSettings playerSettings, out IStatTracker stats, out ChallengeData challenges)
		{
			PlayerSettings loadedSettings = new PlayerSettings(profile.IsFreeToPlay);
			StatTracker statTracker = new StatTracker(profile);
			ChallengeData challengeData = new ChallengeData();
			int settingsVersion = 0;
			int statsVersion = 0;
			int levelVersion = 0;
			int challengeVersion = 0;
			int saveVersion = 5;
			// With null data, the caller gets a fresh PlayerSettings (free-to-play flag taken from
			// the profile), an empty StatTracker for the profile and an empty ChallengeData.
			if (data != null)
			{
				using (SaveFileBitReader saveFileBitReader = new SaveFileBitReader(new MemoryStream(data)))
				{
					// The header fields come first, in the writer's order: 4-bit version, then the
					// 32-bit Id and 32-bit sync date.
					saveVersion = saveFileBitReader.ReadLSB(4);
					uint id = saveFileBitReader.ReadUInt(32);
					uint dateLastSynced = saveFileBitReader.ReadUInt(32);
					PlayerRepositorySharedUtilities.ReadSettings(loadedSettings, saveFileBitReader, out settingsVersion, out levelVersion);
					PlayerRepositorySharedUtilities.ReadStats(statTracker, saveFileBitReader, out statsVersion);
					// The Id and sync date read from the header are applied only after ReadStats
					// has filled the tracker.
					statTracker.DateLastSynced = dateLastSynced;
					statTracker.Id = id;
					PlayerRepositorySharedUtilities.ReadChallenges(saveFileBitReader, out challengeData, out challengeVersion);
					// The version gates skip sections an older save does not contain. For example,
					// a version-3 save reads settings part 3, then skips stats part 2 and settings
					// part 4, so those fields keep the values the constructors gave them.
					if (saveVersion >= PlayerRepositorySharedUtilities.VoiceVolumeMinVersion)
					{
						PlayerRepositorySharedUtilities.ReadSettings3(loadedSettings, saveFileBitReader, ref settingsVersion);
					}
					if (saveVersion >= PlayerRepositorySharedUtilities.NewStatsVersion)
					{
						PlayerRepositorySharedUtilities.ReadStats2(statTracker, saveFileBitReader, out statsVersion);
					}
					if (saveVersion >= PlayerRepositorySharedUtilities.RateGamePromptVersion)
					{
						PlayerRepositorySharedUtilities.ReadSettings4(loadedSettings, saveFileBitReader, ref settingsVersion);
					}
					// The free-to-play block is the last thing in the stream, so reading it last
					// keeps the offsets of every earlier section unchanged.
					if (profile.IsFreeToPlay)
					{
						PlayerRepositorySharedUtilities.ReadFreeToPlaySettings(loadedSettings, saveFileBitReader, ref settingsVersion);
					}
				}
			}
			playerSettings = loadedSettings;
			stats = statTracker;
			challenges = challengeData;
		}

		/// <summary>
		/// Uses the default "sav" extension.
		/// </summary>
		public static void SaveToFile(PlayerId playerId, IPlayerSettings settings, IStatTracker stats, IChallengeMaker challenges, string directory)
		{
			PlayerRepositorySharedUtilities.SaveToFile(playerId, settings, stats, challenges, directory, "sav");
		}

		public static void SaveToFile(PlayerId playerId, IPlayerSettings settings, IStatTracker stats, IChallengeMaker challenges, string directory, string extension)
		{
			// The file name is the player's NetworkId plus the extension. A NetworkId of 1234 with
			// "sav" gives "1234.sav" inside directory.
			string path = System.IO.Path.Combine(directory, string.Format("{0}.{1}", playerId.NetworkId, extension));
			byte[] buffer = PlayerRepositorySharedUtilities.CreateSaveBinary(playerId, settings, stats, challenges);
			// File.WriteAllBytes creates the file or overwrites it completely, so a shorter new
			// save leaves no bytes from an older, longer one.
			System.IO.File.WriteAllBytes(path, buffer);
		}

		public static bool LoadFromFile(IPlayerProfile profile, PlayerId playerId, string directory, out IPlayerSettings playerSettings, out IStatTracker stats, out ChallengeData challenges)
		{
			return PlayerRepositorySharedUtilities.LoadFromFile(profile, playerId, directory, "sav", out playerSettings, out stats, out challenges);
		}

		/// <summary>
		/// Returns true when the packed save file exists and was parsed. Otherwise it returns false
		/// after filling the outputs from the legacy per-category files, or from defaults if those
		/// are missing too.
		/// </summary>
		public static bool LoadFromFile(IPlayerProfile profile, PlayerId playerId, string directory, string extension, out IPlayerSettings playerSettings, out IStatTracker stats, out ChallengeData challenges)
		{
			string path = System.IO.Path.Combine(directory, string.Format("{0}.{1}", playerId.NetworkId, extension));
			if (System.IO.File.Exists(path))
			{
				using (System.IO.Stream stream = System.IO.File.OpenRead(path))
				{
					// The buffer is sized to the whole file, because LoadFromSaveBinary expects
					// the complete save in one array.
					byte[] saveData = new byte[stream.Length];
					stream.Read(saveData, 0, saveData.Length);
					PlayerRepositorySharedUtilities.LoadFromSaveBinary(saveData, profile, playerId, out playerSettings, out stats, out challenges);
				}
				return true;
			}
			// Fallback path. Each legacy loader catches its own exceptions and falls back to
			// defaults, so this branch still assigns every out parameter.
			playerSettings = PlayerRepositorySharedUtilities.LoadSettings(directory);
			stats = PlayerRepositorySharedUtilities.LoadStats(directory, profile);
			challenges = PlayerRepositorySharedUtilities.LoadChallenges(profile, directory, playerId.ToString());
			return false;
		}

		/// <summary>
		/// Returns true when the file was deleted or never existed. Returns false only if Exists or
		/// Delete throws; the exception itself is discarded.
		/// </summary>
		public static bool DeleteFile(PlayerId playerId, string directory, string extension)
		{
			string path = System.IO.Path.Combine(directory, string.Format("{0}.{1}", playerId.NetworkId, extension));
			bool result = true;
			try
			{
				if (System.IO.File.Exists(path))
				{
					System.IO.File.Delete(path);
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Writes the legacy settings file in binary XML form. Only the file write is inside the
		/// try, so a failure while building or serializing SettingsData still reaches the caller,
		/// while a failed write is silently ignored.
		/// </summary>
		public static void SaveSettings(IPlayerSettings settings, string directory)
		{
			BinaryXmlWriter<SettingsData> binaryXmlWriter = new BinaryXmlWriter<SettingsData>();
			SettingsData data = SettingsData.Create(settings);
			byte[] serializedData = binaryXmlWriter.Write(data);
			try
			{
				PlayerRepositorySharedUtilities.WriteAllBytes(PlayerRepositorySharedUtilities.GetSettingsFileName(directory), serializedData);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same pattern as SaveSettings, for the legacy stats file. Only the write is guarded.
		/// </summary>
		public static void SaveStats(IStatTracker stats, string directory)
		{
			BinaryXmlWriter<StatsData> binaryXmlWriter = new BinaryXmlWriter<StatsData>();
			StatsData data = StatsData.Create(stats);
			byte[] serializedData = binaryXmlWriter.Write(data);
			try
			{
				PlayerRepositorySharedUtilities.WriteAllBytes(PlayerRepositorySharedUtilities.GetStatsFileName(directory), serializedData);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same pattern as SaveSettings, for the legacy challenges file. Only the write is guarded.
		/// </summary>
		public static void SaveChallenges(IChallengeMaker challenges, string directory)
		{
			BinaryXmlWriter<ChallengeData> binaryXmlWriter = new BinaryXmlWriter<ChallengeData>();
			ChallengeData data = ChallengeData.Create(challenges);
			byte[] serializedData = binaryXmlWriter.Write(data);
			try
			{
				PlayerRepositorySharedUtilities.WriteAllBytes(PlayerRepositorySharedUtilities.GetChallengesFileName(directory), serializedData);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Starts from a non-free-to-play PlayerSettings. If loading throws part way through, the
		/// returned object keeps whatever fields were assigned before the exception.
		/// </summary>
		public static IPlayerSettings LoadSettings(string directory)
		{
			PlayerSettings playerSettings = new PlayerSettings(false);
			try
			{
				string filePath = PlayerRepositorySharedUtilities.GetSettingsFileName(directory);
				PlayerRepositorySharedUtilities.LoadSettingsFromFile(playerSettings, filePath);
			}
			catch (Exception)
			{
			}
			return playerSettings;
		}

		/// <summary>
		/// Copies a legacy binary-XML settings file into settings. Nothing changes if the file does
		/// not exist. Fields the legacy format may lack fall back to fixed defaults.
		/// </summary>
		public static void LoadSettingsFromFile(PlayerSettings settings, string filePath)
		{
			if (System.IO.File.Exists(filePath))
			{
				BinaryXmlReader<SettingsData> binaryXmlReader = new BinaryXmlReader<SettingsData>();
				byte[] data = PlayerRepositorySharedUtilities.ReadAllBytes(filePath);
				SettingsData settingsData = binaryXmlReader.Read(data);
				settings.CharacterIndex = settingsData.CharacterIndex;
				// Each copied value gets a version stamp of Constants.Now(). Loaded legacy values
				// therefore carry the load time, not the time they were originally set.
				settings.CharacterIndexVersion = Constants.Now();
				settings.CurrentHandicap = settingsData.CurrentHandicap;
				settings.CurrentHandicapVersion = Constants.Now();
				settings.FreeplaySettings = settingsData.FreeplaySettings;
				settings.FreeplaySettingsVersion = Constants.Now();
				settings.EliminationSettings = settingsData.EliminationSettings;
				settings.EliminationSettingsVersion = Constants.Now();
				settings.TugOfWarSettings = settingsData.TugOfWarSettings;
				settings.TugOfWarSettingsVersion = Constants.Now();
				settings.PuzzleRaceSettings = settingsData.PuzzleRaceSettings;
				settings.PuzzleRaceSettingsVersion = Constants.Now();
				settings.InfinipuzzleSettings = settingsData.InfinipuzzleSettings;
				settings.InfinipuzzleSettingsVersion = Constants.Now();
				settings.PracticePuzzleSettings = settingsData.PracticePuzzleSettings;
				settings.PracticePuzzleSettingsVersion = Constants.Now();
				settings.HasMoved = settingsData.HasMoved;
				settings.HasFired = settingsData.HasFired;
				settings.HasSnapped = settingsData.HasSnapped;
				settings.HasRaisedMarathonGlass = settingsData.HasRaisedMarathonGlass;
				settings.HasShownMatchExactlyThreeNote = settingsData.HasShownMatchExactlyThreeNote;
				settings.MultiplayerSettings = settingsData.MultiplayerSettings;
				settings.MultiplayerSettingsVersion = Constants.Now();
				// Volumes absent from the legacy data default to 7. Each one is later written in 4
				// bits, so its range is 0 to 15.
				settings.SoundVolume = ((!settingsData.SoundVolume.HasValue) ? 7 : settingsData.SoundVolume.Value);
				settings.MusicVolume = ((!settingsData.MusicVolume.HasValue) ? 7 : settingsData.MusicVolume.Value);
				settings.VoiceVolume = ((!settingsData.VoiceVolume.HasValue) ? 7 : settingsData.VoiceVolume.Value);
				// Mute is not taken from the legacy data and always starts off.
				settings.ShouldMute = false;
				settings.ShouldAnimateBlocks = ((!settingsData.ShouldAnimateBlocks.HasValue) ? true : settingsData.ShouldAnimateBlocks.Value);
				settings.ShouldAnimateBlocksVersion = Constants.Now();
				settings.ShouldVibrate = ((!settingsData.ShouldVibrate.HasValue) ? true : settingsData.ShouldVibrate.Value);
				settings.ShouldVibrateVersion = Constants.Now();
				settings.ShouldHoldToPause = settingsData.ShouldHoldToPause;
				settings.ShouldHoldToPauseVersion = Constants.Now();
				settings.ShowSimulationsOnLeft = settingsData.ShowSimulationsOnLeft;
				settings.ShowSimulationsOnLeftVersion = Constants.Now();
				// CultureInfo is set to en-US, but UseSystemCulture is set to true. When this
				// object is written by WriteSettings, the culture index becomes 0 and the en-US
				// value is not persisted.
				settings.CultureInfo = CultureInfo.GetCultureInfo("en-US");
				settings.UseSystemCulture = true;
				settings.ColorMode = settingsData.ColorMode;
				// Player types are accepted only when the array has the same length as
				// DefaultPlayerTypes, which is four. WriteSettings reads slots 0 to 3 by index.
				if (settingsData.DefaultPlayerTypes != null && settingsData.DefaultPlayerTypes.Length == PlayerRepositorySharedUtilities.DefaultPlayerTypes.Length)
				{
					settings.DefaultPlayerTypes = settingsData.DefaultPlayerTypes;
					settings.DefaultPlayerTypesVersion = Constants.Now();
				}
				settings.CurrentSelectedWorld = settingsData.SelectedWorld;
				settings.CurrentSelectedWorldVersion = Constants.Now();
				settings.CurrentSelectedLevelId = settingsData.SelectedLevel;
				settings.CurrentSelectedLevelIdVersion = Constants.Now();
				// Unlock fields are copied without version stamps, which matches the packed
				// format; it stores them without a version word.
				settings.UnlockableSettings.UnlockedAvatars = settingsData.UnlockedAvatars;
				settings.UnlockableSettings.UnlockedModifiersForPersistance = settingsData.UnlockedModifiers;
				settings.UnlockableSettings.MaxNumberOfConcurrentModifiersForPersistence = settingsData.MaxConcurrentModifiers;
				// Each legacy level overwrites any existing entry with the same Id. After that,
				// pending deltas are seeded from the level's totals.
				if (settingsData.Levels != null)
				{
					for (int i = 0; i < settingsData.Levels.Count; i++)
					{
						settings.Levels[settingsData.Levels[i].Id] = settingsData.Levels[i];
						LevelStatus levelStatus = settings.Levels[settingsData.Levels[i].Id];
						// A type above 1000000 seeds both deltas and restarts ReplayStartDate at
						// now. An attempted level below 1000000 seeds only the deltas. A type of
						// exactly 1000000, or an unattempted lower type, is left alone.
						if (levelStatus.Type > 1000000)
						{
							levelStatus.DeltaAttempts = new int?(levelStatus.NumberOfAttempts());
							levelStatus.DeltaTimeSpent = new int?(levelStatus.TimeSpent);
							levelStatus.ReplayStartDate = Constants.Now();
						}
						else if (levelStatus.IsAttempted() && levelStatus.Type < 1000000)
						{
							levelStatus.DeltaAttempts = new int?(levelStatus.NumberOfAttempts());
							levelStatus.DeltaTimeSpent = new int?(levelStatus.TimeSpent);
						}
					}
				}
				// Marks the settings as coming from the legacy format.
				settings.IsLegacySave = true;
			}
		}

		/// <summary>
		/// Returns a tracker for the profile. Exceptions are swallowed, so a corrupt file yields
		/// the stats read before the failure, or an empty tracker.
		/// </summary>
		public static IStatTracker LoadStats(string directory, IPlayerProfile profile)
		{
			StatTracker statTracker = new StatTracker(profile);
			try
			{
				string filePath = PlayerRepositorySharedUtilities.GetStatsFileName(directory);
				PlayerRepositorySharedUtilities.LoadStatsFromFile(statTracker, filePath);
			}
			catch (Exception)
			{
			}
			return statTracker;
		}

		/// <summary>
		/// Parses the legacy stats XML directly, rather than through BinaryXmlReader. It picks out
		/// key/value elements, keeps those whose key is a known StatType name, and applies them to
		/// the tracker.
		/// </summary>
		public static void LoadStatsFromFile(StatTracker statsTracker, string filePath)
		{
			if (System.IO.File.Exists(filePath))
			{
				// Maps each StatType name to its position in the Enum.GetNames list, cast to
				// StatType.
				Dictionary<string, StatType> statTypesByName = new Dictionary<string, StatType>();
				string[] names = Enum.GetNames(typeof(StatType));
				for (int i = 0; i < names.Length; i++)
				{
					statTypesByName[names[i]] = (StatType)i;
				}
				StatsData statsData = new StatsData();
				using (System.IO.FileStream fileStream = System.IO.File.OpenRead(filePath))
				{
					System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
					// With XmlResolver set to null, loading does not fetch any external resource
					// the document refers to.
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(fileStream);
					// GetElementsByTagName matches the qualified name, prefix included, so only
					// elements written with the d2p1 prefix are found.
					System.Xml.XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("d2p1:KeyValueOfStatTypeint");
					foreach (object node in elementsByTagName)
					{
						System.Xml.XmlElement xmlElement = (System.Xml.XmlElement)node;
						// The first child holds the stat name and the second its value; each
						// element is assumed to have both.
						string statName = xmlElement.ChildNodes[0].InnerText;
						string statValueText = xmlElement.ChildNodes[1].InnerText;
						if (statTypesByName.ContainsKey(statName))
						{
							StatType key = statTypesByName[statName];
							int statValue;
							// If a stat appears twice, the first occurrence wins. Values that do
							// not parse as int are skipped rather than failing the load.
							if (!statsData.Stats.ContainsKey(key) && int.TryParse(statValueText, out statValue))
							{
								statsData.Stats.Add(key, statValue);
							}
						}
					}
				}
				foreach (KeyValuePair<StatType, int> keyValuePair in statsData.Stats)
				{
					// Both the value and its delta are set to the loaded number, so the whole
					// legacy total is treated as pending change.
					statsTracker.Set(keyValuePair.Key, keyValuePair.Value);
					statsTracker.SetDelta(keyValuePair.Key, keyValuePair.Value);
				}
			}
		}

		/// <summary>
		/// Any exception produces an empty ChallengeData, so the method never returns null. The
		/// profile and playerId arguments do not affect the result.
		/// </summary>
		public static ChallengeData LoadChallenges(IPlayerProfile profile, string directory, string playerId)
		{
			ChallengeData challengeData = null;
			try
			{
				string filePath = PlayerRepositorySharedUtilities.GetChallengesFileName(directory);
				challengeData = PlayerRepositorySharedUtilities.LoadChallengesFromFile(filePath);
			}
			catch (Exception)
			{
				challengeData = new ChallengeData();
			}
			return challengeData;
		}

		/// <summary>
		/// Returns an empty ChallengeData when the file is missing. Otherwise it returns whatever
		/// BinaryXmlReader produces for the file's bytes.
		/// </summary>
		public static ChallengeData LoadChallengesFromFile(string filePath)
		{
			ChallengeData challengeData = new ChallengeData();
			if (System.IO.File.Exists(filePath))
			{
				BinaryXmlReader<ChallengeData> binaryXmlReader = new BinaryXmlReader<ChallengeData>();
				byte[] data = PlayerRepositorySharedUtilities.ReadAllBytes(filePath);
				challengeData = binaryXmlReader.Read(data);
			}
			return challengeData;
		}

		/// <summary>
		/// The existing file is deleted first because File.OpenWrite does not truncate. Without the
		/// delete, a shorter payload would leave the tail of the previous, longer file in place.
		/// </summary>
		private static void WriteAllBytes(string path, byte[] serializedData)
		{
			if (System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}
			using (BinaryWriter binaryWriter = new System.IO.BinaryWriter(System.IO.File.OpenWrite(path)))
			{
				binaryWriter.Write(serializedData);
			}
		}

		/// <summary>
		/// Reads the whole file in one call. The cast to int limits this to files under 2 GB.
		/// </summary>
		private static byte[] ReadAllBytes(string path)
		{
			byte[] result = null;
			using (BinaryReader binaryReader = new System.IO.BinaryReader(System.IO.File.OpenRead(path)))
			{
				result = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
			}
			return result;
		}

		/// <summary>
		/// The three legacy files live in the same directory under these fixed names, independent
		/// of the player.
		/// </summary>
		private static string GetSettingsFileName(string directory)
		{
			return System.IO.Path.Combine(directory, "Settings6.sav");
		}

		private static string GetStatsFileName(string directory)
		{
			return System.IO.Path.Combine(directory, "Stats6.sav");
		}

		private static string GetChallengesFileName(string directory)
		{
			return System.IO.Path.Combine(directory, "Challenges6.sav");
		}

		/// <summary>
		/// Writes the main settings section. Most values are followed by a 32-bit version stamp,
		/// and ReadSettings must take the fields in exactly this order and width.
		/// </summary>
		private static void WriteSettings(IPlayerSettings settings, SaveFileBitWriter writer)
		{
			// A null character index is written as 0 and reads back as 0, not null. Four bits hold
			// values 0 to 15.
			writer.WriteLSB(settings.CharacterIndex ?? 0, 4);
			writer.WriteUInt(settings.CharacterIndexVersion, 32);
			writer.WriteLSB(settings.NumberOfFailedNetworkReads, 2);
			writer.WriteLSB(settings.CurrentHandicap, 2);
			writer.WriteUInt(settings.CurrentHandicapVersion, 32);
			// Writes the four default player slots in 3 bits each: codes 1 to 5 for the robot
			// levels, 0 for anything else. The array must have at least four entries.
			for (int i = 0; i < 4; i++)
			{
				int playerTypeValue = 0;
				switch (settings.DefaultPlayerTypes[i])
				{
				case PlayerType.RobotBeginner:
					playerTypeValue = 1;
					break;
				case PlayerType.RobotEasy:
					playerTypeValue = 2;
					break;
				case PlayerType.RobotMedium:
					playerTypeValue = 3;
					break;
				case PlayerType.RobotHard:
					playerTypeValue = 4;
					break;
				case PlayerType.RobotNightmare:
					playerTypeValue = 5;
					break;
				default:
					playerTypeValue = 0;
					break;
				}
				writer.WriteLSB(playerTypeValue, 3);
			}
			writer.WriteUInt(settings.DefaultPlayerTypesVersion, 32);
			writer.WriteLSB(settings.CurrentSelectedWorld ?? 0, 4);
			writer.WriteUInt(settings.CurrentSelectedWorldVersion, 32);
			// The selected level id gets 11 bits, so values 0 to 2047 survive; a null id is
			// written as 0.
			writer.WriteLSB(settings.CurrentSelectedLevelId ?? 0, 11);
			writer.WriteUInt(settings.CurrentSelectedLevelIdVersion, 32);
			writer.WriteBit(settings.HasMoved);
			writer.WriteBit(settings.HasFired);
			writer.WriteBit(settings.HasSnapped);
			writer.WriteBit(settings.HasRaisedMarathonGlass);
			writer.WriteBit(settings.HasShownMatchExactlyThreeNote);
			writer.WriteBit(settings.ShouldAnimateBlocks);
			writer.WriteUInt(settings.ShouldAnimateBlocksVersion, 32);
			writer.WriteBit(settings.ShouldVibrate);
			writer.WriteUInt(settings.ShouldVibrateVersion, 32);
			writer.WriteBit(settings.ShouldHoldToPause);
			writer.WriteUInt(settings.ShouldHoldToPauseVersion, 32);
			writer.WriteBit(settings.ShowSimulationsOnLeft);
			writer.WriteUInt(settings.ShowSimulationsOnLeftVersion, 32);
			// Sound and music volume take 4 bits each. Voice volume is written later, in
			// WriteSettings3.
			writer.WriteLSB(settings.SoundVolume, 4);
			writer.WriteLSB(settings.MusicVolume, 4);
			writer.WriteLSB(settings.UnlockableSettings.UnlockedAvatars, 12);
			// The unlock fields have no version words; the modifier mask is cast to int and keeps
			// its low 11 bits.
			writer.WriteLSB((int)settings.UnlockableSettings.UnlockedModifiersForPersistance, 11);
			writer.WriteLSB(settings.UnlockableSettings.MaxNumberOfConcurrentModifiersForPersistence, 2);
			writer.WriteLSB((int)settings.ColorMode, 2);
			writer.WriteUInt(settings.ColorModeVersion, 32);
			// Six limit-settings blocks, in this mode order. ReadSettings reads them back in the
			// same order.
			PlayerRepositorySharedUtilities.WriteLimitSettings(settings.FreeplaySettings, settings.FreeplaySettingsVersion, writer);
			PlayerRepositorySharedUtilities.WriteLimitSettings(settings.EliminationSettings, settings.EliminationSettingsVersion, writer);
			PlayerRepositorySharedUtilities.WriteLimitSettings(settings.TugOfWarSettings, settings.TugOfWarSettingsVersion, writer);
			PlayerRepositorySharedUtilities.WriteLimitSettings(settings.PuzzleRaceSettings, settings.PuzzleRaceSettingsVersion, writer);
			PlayerRepositorySharedUtilities.WriteLimitSettings(settings.InfinipuzzleSettings, settings.InfinipuzzleSettingsVersion, writer);
			PlayerRepositorySharedUtilities.WriteLimitSettings(settings.PracticePuzzleSettings, settings.PracticePuzzleSettingsVersion, writer);
			// With no multiplayer settings, mode code 0 and a true flag are still written, so the
			// field layout does not depend on null.
			int defaultModeValue = 0;
			bool lastBattleWasElimination = true;
			if (settings.MultiplayerSettings != null)
			{
				switch (settings.MultiplayerSettings.DefaultModeType)
				{
				case ModeType.Freeplay:
					defaultModeValue = 1;
					break;
				case ModeType.Elimination:
					defaultModeValue = 2;
					break;
				case ModeType.TugOfWar:
					defaultModeValue = 3;
					break;
				default:
					defaultModeValue = 0;
					break;
				}
				// Only Elimination is kept as true. Any other last-played mode, including
				// TugOfWar, is written as false and reads back as Freeplay.
				lastBattleWasElimination = (settings.MultiplayerSettings.BattleModeLastPlayed == ModeType.Elimination);
			}
			writer.WriteLSB(defaultModeValue, 2);
			writer.WriteBool(lastBattleWasElimination);
			writer.WriteUInt(settings.MultiplayerSettingsVersion, 32);
			// Culture index 0 means use the system culture. Otherwise the value is the position in
			// Constants.SupportedCultures plus one; for example, the culture at position 2 is
			// written as 3. If the culture is not in the list, 0 is written. Five bits allow up to
			// 31.
			int cultureIndex = 0;
			if (!settings.UseSystemCulture)
			{
				for (int j = 0; j < Constants.SupportedCultures.Length; j++)
				{
					if (Constants.SupportedCultures[j].Equals(settings.CultureInfo))
					{
						cultureIndex = j + 1;
						break;
					}
				}
			}
			writer.WriteLSB(cultureIndex, 5);
			// Level data is variable length and closes the settings section; the next section
			// starts right after its terminator bit.
			PlayerRepositorySharedUtilities.WriteLevelData(settings.Levels, writer);
		}

		/// <summary>
		/// Settings part 3 is read only from format version 3 on.
		/// </summary>
		private static void WriteSettings3(IPlayerSettings settings, SaveFileBitWriter writer)
		{
			writer.WriteLSB(settings.VoiceVolume, 4);
			writer.WriteBool(settings.ShouldMute);
			writer.WriteLSB((int)settings.MultiplayerGamesRemaining, 4);
			writer.WriteUInt(settings.MultiplayerGamesRemainingVersion, 32);
			// DateLastPlayed is written as a 32-bit field, followed by its version stamp.
			writer.WriteLSB(settings.DateLastPlayed, 32);
			writer.WriteUInt(settings.DateLastPlayedVersion, 32);
		}

		/// <summary>
		/// Settings part 4 is a single bit, read only from format version 5 on.
		/// </summary>
		private static void WriteSettings4(IPlayerSettings settings, SaveFileBitWriter writer)
		{
			writer.WriteBool(settings.HasShownRateGamePopup);
		}

		/// <summary>
		/// For each entry in StatTracker.PersistedStats, writes a presence bit. A present stat then
		/// gets a 2-bit size code, the value at that width, a delta flag and, if the flag is set,
		/// the delta at the same width.
		/// </summary>
		private static void WriteStats(IStatTracker stats, SaveFileBitWriter writer)
		{
			for (int i = 0; i < StatTracker.PersistedStats.Length; i++)
			{
				StatType statType = StatTracker.PersistedStats[i];
				int value;
				int delta;
				if (stats.TryGet(statType, out value, out delta))
				{
					writer.WriteBit(true);
					int bitCount;
					int sizeCode;
					// The width is chosen from the value: under 8 uses code 0 and 3 bits, under 32
					// code 1 and 5 bits, under 1024 code 2 and 10 bits, anything else code 3 and
					// 32 bits. For example, a value of 20 is written as code 1 followed by 5 bits.
					if (value < 8)
					{
						sizeCode = 0;
						bitCount = 3;
					}
					else if (value < 32)
					{
						sizeCode = 1;
						bitCount = 5;
					}
					else if (value < 1024)
					{
						sizeCode = 2;
						bitCount = 10;
					}
					else
					{
						sizeCode = 3;
						bitCount = 32;
					}
					writer.WriteLSB(sizeCode, 2);
					writer.WriteLSB(value, bitCount);
					// A delta is written only when it is positive and the tracker allows it for
					// this stat. It reuses the value's width, so a value of 20 with a delta of 3
					// costs 2+5+1+5 bits after the presence bit.
					bool includeDelta = delta > 0 && stats.ShouldIncludeDelta(statType);
					writer.WriteBit(includeDelta);
					if (includeDelta)
					{
						writer.WriteLSB(delta, bitCount);
					}
				}
				else
				{
					writer.WriteBit(false);
				}
			}
		}

		/// <summary>
		/// Same encoding as WriteStats, over PersistedStats2. Invalid entries always get a false
		/// presence bit, so ReadStats2, which does not check for Invalid, never assigns them.
		/// </summary>
		private static void WriteStats2(IStatTracker stats, SaveFileBitWriter writer)
		{
			for (int i = 0; i < StatTracker.PersistedStats2.Length; i++)
			{
				StatType statType = StatTracker.PersistedStats2[i];
				int value;
				int delta;
				if (statType != StatType.Invalid && stats.TryGet(statType, out value, out delta))
				{
					writer.WriteBit(true);
					int bitCount;
					int sizeCode;
					if (value < 8)
					{
						sizeCode = 0;
						bitCount = 3;
					}
					else if (value < 32)
					{
						sizeCode = 1;
						bitCount = 5;
					}
					else if (value < 1024)
					{
						sizeCode = 2;
						bitCount = 10;
					}
					else
					{
						sizeCode = 3;
						bitCount = 32;
					}
					writer.WriteLSB(sizeCode, 2);
					writer.WriteLSB(value, bitCount);
					bool includeDelta = delta > 0 && stats.ShouldIncludeDelta(statType);
					writer.WriteBit(includeDelta);
					if (includeDelta)
					{
						writer.WriteLSB(delta, bitCount);
					}
				}
				else
				{
					writer.WriteBit(false);
				}
			}
		}

		/// <summary>
		/// Free-to-play block: 5 bits, two 32-bit times converted with Constants.ConvertTimeToUint,
		/// 16 bits, then four 24-bit counters. That totals 181 bits, read back in the same order by
		/// ReadFreeToPlaySettings.
		/// </summary>
		private static void WriteFreeToPlaySettings(IPlayerSettings settings, SaveFileBitWriter writer)
		{
			writer.WriteLSB(settings.LivesManager.LivesRemaining, 5);
			writer.WriteUInt(Constants.ConvertTimeToUint(settings.LivesManager.TimeOfLastLifeRechargeStart), 32);
			writer.WriteUInt(Constants.ConvertTimeToUint(settings.LivesManager.TimeOfInfiniteLivesExpire), 32);
			writer.WriteLSB(settings.LivesManager.MaxLifeCount, 16);
			writer.WriteLSB(settings.LivesManager.NumberOfTimesRefilledLives, 24);
			writer.WriteLSB(settings.LivesManager.NumberOfTimesRanOutOfLives, 24);
			writer.WriteLSB(settings.LivesManager.NumberOfTimesUserPaidForAnything, 24);
			writer.WriteLSB(settings.LivesManager.NumberOfTimesUserWatchedAdForLives, 24);
		}

		/// <summary>
		/// A null block is just a single false bit. Otherwise it is a true bit, a 2-bit option
		/// index, four flags, a 32-bit modifier packet and a 32-bit version.
		/// </summary>
		private static void WriteLimitSettings(LimitSettings settings, uint version, SaveFileBitWriter writer)
		{
			if (settings == null)
			{
				writer.WriteBit(false);
				return;
			}
			writer.WriteBit(true);
			writer.WriteLSB(settings.SelectedOptionIndex, 2);
			writer.WriteBit(settings.IsRubberBandingEnabled);
			writer.WriteBit(settings.UseSameBoards);
			writer.WriteBit(settings.BlockBadMoves);
			writer.WriteBit(settings.SlowDownFinalShot);
			writer.WriteLSB(settings.ConfigurationModifierSettingsPacket, 32);
			writer.WriteUInt(version, 32);
		}

		/// <summary>
		/// Writes levels grouped by world. Each group starts with a true bit, a 4-bit world and a
		/// 5-bit level count; each level follows without its world. A final false bit ends the
		/// list.
		/// </summary>
		private static void WriteLevelData(Dictionary<int, LevelStatus> levels, SaveFileBitWriter writer)
		{
			int currentWorld = -1;
			List<LevelStatus> sortedLevels = new List<LevelStatus>(levels.Values);
			sortedLevels.Sort();
			for (int i = 0; i < sortedLevels.Count; i++)
			{
				LevelStatus levelStatus = sortedLevels[i];
				// Ids group into worlds by id / 100. For example, id 412 belongs to world 4, index
				// 12. A header is written only when the world changes, so the list must be sorted
				// by id first, which is why sortedLevels.Sort() runs above.
				if (currentWorld != levelStatus.Id / 100)
				{
					currentWorld = levelStatus.Id / 100;
					// Counts the consecutive levels that share the current world. This relies on
					// the sort, and the count is written in 5 bits.
					int levelsInWorld = 1;
					for (int j = i + 1; j < sortedLevels.Count; j++)
					{
						if (currentWorld != sortedLevels[j].Id / 100)
						{
							break;
						}
						levelsInWorld++;
					}
					writer.WriteBool(true);
					writer.WriteLSB(currentWorld, 4);
					writer.WriteLSB(levelsInWorld, 5);
				}
				PlayerRepositorySharedUtilities.WriteLevelId(levelStatus.Id, writer);
				writer.WriteBit(levelStatus.IsSkipped);
				writer.WriteBit(levelStatus.HasSeenCutscene);
				// Type values of 1000000 or more are split into a flag bit and the remainder in 10
				// bits. For example, 1000005 is written as flag 1 and then 5, and ReadLevelData
				// adds 1000000 back.
				writer.WriteBit(levelStatus.Type >= 1000000);
				int typeValue = levelStatus.Type;
				if (levelStatus.Type >= 1000000)
				{
					typeValue -= 1000000;
				}
				writer.WriteLSB(typeValue, 10);
				// Only a positive attempt delta is stored. A null or zero delta is written as a
				// single false bit.
				if (levelStatus.DeltaAttempts != null && levelStatus.DeltaAttempts.Value > 0)
				{
					writer.WriteBool(true);
					writer.WriteLSB(levelStatus.DeltaAttempts.Value, 10);
				}
				else
				{
					writer.WriteBool(false);
				}
				// Time spent and the replay start date are stored only for types other than 0, 3,
				// 4 and 1000000, and only when TimeSpent is positive.
				bool storesTimeSpent = levelStatus.Type != 3 && levelStatus.Type != 4 && levelStatus.Type != 0 && levelStatus.Type != 1000000 && levelStatus.TimeSpent > 0;
				writer.WriteBit(storesTimeSpent);
				if (storesTimeSpent)
				{
					writer.WriteLSB(levelStatus.TimeSpent, 32);
					writer.WriteUInt(levelStatus.ReplayStartDate, 32);
				}
			}
			// The terminator bit that ReadLevelData stops on when it expects a new world header.
			writer.WriteBool(false);
		}

		/// <summary>
		/// Writes only the index within the world, in 5 bits. Index 99 does not fit in 5 bits, so
		/// it is stored as 30; for example, id 499 is written as 30 under the world-4 header.
		/// </summary>
		private static void WriteLevelId(int levelId, SaveFileBitWriter writer)
		{
			int levelIndex = levelId % 100;
			if (levelIndex == PlayerRepositorySharedUtilities.RealPracticeLevelId)
			{
				levelIndex = PlayerRepositorySharedUtilities.AdjustedPracticeLevelId;
			}
			writer.WriteLSB(levelIndex, 5);
		}

		/// <summary>
		/// Writes one bit for each challenge id from 1 to 1953, then four active-challenge slots.
		/// </summary>
		private static void WriteChallenges(IChallengeMaker challenges, SaveFileBitWriter writer)
		{
			// The completed ids are put in a set so that each of the 1953 membership checks is a
			// lookup rather than a list scan.
			HashSet<ChallengeAndMedalId> completedIds = new HashSet<ChallengeAndMedalId>(ChallengeAndMedalIdComparer.Instance);
			for (int i = 0; i < challenges.CompletedChallengeIds.Count; i++)
			{
				completedIds.Add(challenges.CompletedChallengeIds[i]);
			}
			for (int j = 1; j < 1954; j++)
			{
				ChallengeAndMedalId challengeId = (ChallengeAndMedalId)j;
				writer.WriteBit(completedIds.Contains(challengeId));
			}
			// There are always exactly four slots. Positions past the end of ActiveChallenges, or
			// null entries, are written as a false bit; a filled slot has an 11-bit id and a
			// 32-bit starting value.
			for (int k = 0; k < 4; k++)
			{
				Challenge challenge = (challenges.ActiveChallenges.Length <= k) ? null : challenges.ActiveChallenges[k];
				if (challenge == null)
				{
					writer.WriteBit(false);
				}
				else
				{
					writer.WriteBit(true);
					writer.WriteLSB((int)challenge.Id, 11);
					writer.WriteLSB(challenge.StartingValue, 32);
				}
			}
		}

		/// <summary>
		/// Mirror of WriteSettings. settingsRead counts the logical settings recovered; for
		/// example, each limit-settings block that is present adds 6 and the four player slots add
		/// 4. levelsRead comes from ReadLevelData.
		/// </summary>
		private static void ReadSettings(PlayerSettings binaryPlayerSettings, SaveFileBitReader reader, out int settingsRead, out int levelsRead)
		{
			settingsRead = 0;
			binaryPlayerSettings.CharacterIndex = new int?(reader.ReadLSB(4));
			binaryPlayerSettings.CharacterIndexVersion = reader.ReadUInt(32);
			settingsRead++;
			binaryPlayerSettings.NumberOfFailedNetworkReads = reader.ReadLSB(2);
			settingsRead++;
			binaryPlayerSettings.CurrentHandicap = reader.ReadLSB(2);
			binaryPlayerSettings.CurrentHandicapVersion = reader.ReadUInt(32);
			settingsRead++;
			// A new four-element array replaces whatever the constructor set, so all four slots
			// come from the save.
			binaryPlayerSettings.DefaultPlayerTypes = new PlayerType[4];
			for (int i = 0; i < 4; i++)
			{
				settingsRead++;
				int value = reader.ReadLSB(3);
				switch (value)
				{
				case 1:
					binaryPlayerSettings.DefaultPlayerTypes[i] = PlayerType.RobotBeginner;
					continue;
				case 2:
					binaryPlayerSettings.DefaultPlayerTypes[i] = PlayerType.RobotEasy;
					continue;
				case 3:
					binaryPlayerSettings.DefaultPlayerTypes[i] = PlayerType.RobotMedium;
					continue;
				case 4:
					binaryPlayerSettings.DefaultPlayerTypes[i] = PlayerType.RobotHard;
					continue;
				case 5:
					binaryPlayerSettings.DefaultPlayerTypes[i] = PlayerType.RobotNightmare;
					continue;
				}
				// Codes 0, 6 and 7 fall through to PlayerType.None.
				binaryPlayerSettings.DefaultPlayerTypes[i] = PlayerType.None;
			}
			binaryPlayerSettings.DefaultPlayerTypesVersion = reader.ReadUInt(32);
			binaryPlayerSettings.CurrentSelectedWorld = new int?(reader.ReadLSB(4));
			binaryPlayerSettings.CurrentSelectedWorldVersion = reader.ReadUInt(32);
			settingsRead++;
			binaryPlayerSettings.CurrentSelectedLevelId = new int?(reader.ReadLSB(11));
			binaryPlayerSettings.CurrentSelectedLevelIdVersion = reader.ReadUInt(32);
			settingsRead++;
			binaryPlayerSettings.HasMoved = reader.ReadBit();
			binaryPlayerSettings.HasFired = reader.ReadBit();
			binaryPlayerSettings.HasSnapped = reader.ReadBit();
			binaryPlayerSettings.HasRaisedMarathonGlass = reader.ReadBit();
			binaryPlayerSettings.HasShownMatchExactlyThreeNote = reader.ReadBit();
			settingsRead += 5;
			binaryPlayerSettings.ShouldAnimateBlocks = reader.ReadBit();
			binaryPlayerSettings.ShouldAnimateBlocksVersion = reader.ReadUInt(32);
			binaryPlayerSettings.ShouldVibrate = reader.ReadBit();
			binaryPlayerSettings.ShouldVibrateVersion = reader.ReadUInt(32);
			binaryPlayerSettings.ShouldHoldToPause = reader.ReadBit();
			binaryPlayerSettings.ShouldHoldToPauseVersion = reader.ReadUInt(32);
			binaryPlayerSettings.ShowSimulationsOnLeft = reader.ReadBit();
			binaryPlayerSettings.ShowSimulationsOnLeftVersion = reader.ReadUInt(32);
			settingsRead += 4;
			binaryPlayerSettings.SoundVolume = reader.ReadLSB(4);
			binaryPlayerSettings.MusicVolume = reader.ReadLSB(4);
			// Voice volume and mute are not stored in this section. They get the defaults 7 and
			// off here, and ReadSettings3 overwrites them when the save has that section.
			binaryPlayerSettings.VoiceVolume = 7;
			binaryPlayerSettings.ShouldMute = false;
			settingsRead += 2;
			binaryPlayerSettings.UnlockableSettings.UnlockedAvatars = reader.ReadLSB(12);
			settingsRead++;
			binaryPlayerSettings.UnlockableSettings.UnlockedModifiersForPersistance = (uint)reader.ReadLSB(11);
			settingsRead++;
			binaryPlayerSettings.UnlockableSettings.MaxNumberOfConcurrentModifiersForPersistence = reader.ReadLSB(2);
			settingsRead++;
			binaryPlayerSettings.ColorMode = (ColorMode)reader.ReadLSB(2);
			binaryPlayerSettings.ColorModeVersion = reader.ReadUInt(32);
			settingsRead++;
			uint freeplayVersion;
			// A missing block leaves the setting null and does not touch its version property;
			// ReadLimitSettings then reports version 0, which is discarded.
			binaryPlayerSettings.FreeplaySettings = PlayerRepositorySharedUtilities.ReadLimitSettings(reader, out freeplayVersion);
			if (binaryPlayerSettings.FreeplaySettings != null)
			{
				binaryPlayerSettings.FreeplaySettingsVersion = freeplayVersion;
				settingsRead += 6;
			}
			uint eliminationVersion;
			binaryPlayerSettings.EliminationSettings = PlayerRepositorySharedUtilities.ReadLimitSettings(reader, out eliminationVersion);
			if (binaryPlayerSettings.EliminationSettings != null)
			{
				binaryPlayerSettings.EliminationSettingsVersion = eliminationVersion;
				settingsRead += 6;
			}
			uint tugOfWarVersion;
			binaryPlayerSettings.TugOfWarSettings = PlayerRepositorySharedUtilities.ReadLimitSettings(reader, out tugOfWarVersion);
			if (binaryPlayerSettings.TugOfWarSettings != null)
			{
				binaryPlayerSettings.TugOfWarSettingsVersion = tugOfWarVersion;
				settingsRead += 6;
			}
			uint puzzleRaceVersion;
			binaryPlayerSettings.PuzzleRaceSettings = PlayerRepositorySharedUtilities.ReadLimitSettings(reader, out puzzleRaceVersion);
			if (binaryPlayerSettings.PuzzleRaceSettings != null)
			{
				binaryPlayerSettings.PuzzleRaceSettingsVersion = puzzleRaceVersion;
				settingsRead += 6;
			}
			uint infinipuzzleVersion;
			binaryPlayerSettings.InfinipuzzleSettings = PlayerRepositorySharedUtilities.ReadLimitSettings(reader, out infinipuzzleVersion);
			if (binaryPlayerSettings.InfinipuzzleSettings != null)
			{
				binaryPlayerSettings.InfinipuzzleSettingsVersion = infinipuzzleVersion;
				settingsRead += 6;
			}
			uint practicePuzzleVersion;
			binaryPlayerSettings.PracticePuzzleSettings = PlayerRepositorySharedUtilities.ReadLimitSettings(reader, out practicePuzzleVersion);
			if (binaryPlayerSettings.PracticePuzzleSettings != null)
			{
				binaryPlayerSettings.PracticePuzzleSettingsVersion = practicePuzzleVersion;
				settingsRead += 6;
			}
			// Mode code 0 means there are no multiplayer settings. Codes 1 to 3 create them with
			// the matching default mode.
			int defaultModeValue = reader.ReadLSB(2);
			switch (defaultModeValue)
			{
			case 1:
				settingsRead++;
				binaryPlayerSettings.MultiplayerSettings = new MultiplayerSettings
				{
					DefaultModeType = ModeType.Freeplay
				};
				break;
			case 2:
				settingsRead++;
				binaryPlayerSettings.MultiplayerSettings = new MultiplayerSettings
				{
					DefaultModeType = ModeType.Elimination
				};
				break;
			case 3:
				settingsRead++;
				binaryPlayerSettings.MultiplayerSettings = new MultiplayerSettings
				{
					DefaultModeType = ModeType.TugOfWar
				};
				break;
			default:
				binaryPlayerSettings.MultiplayerSettings = null;
				break;
			}
			// The last-battle bit is always consumed to stay in step with the writer, but it is
			// only applied when multiplayer settings exist.
			bool lastBattleWasElimination = reader.ReadBool();
			if (binaryPlayerSettings.MultiplayerSettings != null)
			{
				settingsRead++;
				binaryPlayerSettings.MultiplayerSettings.BattleModeLastPlayed = ((!lastBattleWasElimination) ? ModeType.Freeplay : ModeType.Elimination);
			}
			binaryPlayerSettings.MultiplayerSettingsVersion = reader.ReadUInt(32);
			// Culture index 0, or a value beyond the supported list, means use the system culture.
			// Otherwise the value minus one indexes Constants.SupportedCultures; for example, 3
			// selects the entry at position 2.
			int cultureIndex = reader.ReadLSB(5);
			settingsRead++;
			if (cultureIndex == 0)
			{
				binaryPlayerSettings.UseSystemCulture = true;
			}
			else if (cultureIndex > Constants.SupportedCultures.Length)
			{
				cultureIndex = 0;
				binaryPlayerSettings.UseSystemCulture = true;
			}
			else
			{
				cultureIndex--;
				binaryPlayerSettings.UseSystemCulture = false;
			}
			if (binaryPlayerSettings.UseSystemCulture)
			{
				// When the system culture is used, Constants.DefaultCulture is preferred and
				// CultureInfo.CurrentCulture is the fallback if it is null.
				binaryPlayerSettings.CultureInfo = (Constants.DefaultCulture ?? CultureInfo.CurrentCulture);
			}
			else
			{
				binaryPlayerSettings.CultureInfo = Constants.SupportedCultures[cultureIndex];
			}
			binaryPlayerSettings.Levels = PlayerRepositorySharedUtilities.ReadLevelData(reader, out levelsRead);
		}

		/// <summary>
		/// Reads settings part 3, which is present from format version 3 on, and adds one to
		/// settingsRead for each of its four settings.
		/// </summary>
		private static void ReadSettings3(PlayerSettings binaryPlayerSettings, SaveFileBitReader reader, ref int settingsRead)
		{
			binaryPlayerSettings.VoiceVolume = reader.ReadLSB(4);
			settingsRead++;
			binaryPlayerSettings.ShouldMute = reader.ReadBool();
			settingsRead++;
			binaryPlayerSettings.MultiplayerGamesRemaining = (byte)reader.ReadLSB(4);
			binaryPlayerSettings.MultiplayerGamesRemainingVersion = reader.ReadUInt(32);
			settingsRead++;
			// DateLastPlayed is read as a 32-bit field, followed by its version stamp.
			binaryPlayerSettings.DateLastPlayed = reader.ReadLSB(32);
			binaryPlayerSettings.DateLastPlayedVersion = reader.ReadUInt(32);
			settingsRead++;
		}

		private static void ReadSettings4(PlayerSettings binaryPlayerSettings, SaveFileBitReader reader, ref int settingsRead)
		{
			binaryPlayerSettings.HasShownRateGamePopup = reader.ReadBool();
			settingsRead++;
		}

		/// <summary>
		/// Mirror of WriteStats. For each persisted stat it reads a presence bit; a present stat
		/// then gets its width from the size code, its value, and an optional delta at the same
		/// width. statsRead counts values, not deltas.
		/// </summary>
		private static void ReadStats(StatTracker binaryStats, SaveFileBitReader reader, out int statsRead)
		{
			// IsMerging is set for the duration of the Set and SetDelta calls and cleared once the
			// loop ends.
			binaryStats.IsMerging = true;
			statsRead = 0;
			for (int i = 0; i < StatTracker.PersistedStats.Length; i++)
			{
				StatType statType = StatTracker.PersistedStats[i];
				if (reader.ReadBit())
				{
					int bitCount;
					// Maps the size code to a width: 0 to 3 bits, 1 to 5, 2 to 10, 3 to 32.
					switch (reader.ReadLSB(2))
					{
					case 0:
						bitCount = 3;
						break;
					case 1:
						bitCount = 5;
						break;
					case 2:
						bitCount = 10;
						break;
					default:
						bitCount = 32;
						break;
					}
					int value = reader.ReadLSB(bitCount);
					binaryStats.Set(statType, value);
					statsRead++;
					if (reader.ReadBit())
					{
						int delta = reader.ReadLSB(bitCount);
						binaryStats.SetDelta(statType, delta);
					}
				}
			}
			binaryStats.IsMerging = false;
		}

		/// <summary>
		/// Same decoding as ReadStats, over PersistedStats2. The out count replaces the one
		/// ReadStats returned.
		/// </summary>
		private static void ReadStats2(StatTracker binaryStats, SaveFileBitReader reader, out int statsRead)
		{
			binaryStats.IsMerging = true;
			statsRead = 0;
			for (int i = 0; i < StatTracker.PersistedStats2.Length; i++)
			{
				StatType statType = StatTracker.PersistedStats2[i];
				if (reader.ReadBit())
				{
					int bitCount;
					switch (reader.ReadLSB(2))
					{
					case 0:
						bitCount = 3;
						break;
					case 1:
						bitCount = 5;
						break;
					case 2:
						bitCount = 10;
						break;
					default:
						bitCount = 32;
						break;
					}
					int value = reader.ReadLSB(bitCount);
					binaryStats.Set(statType, value);
					statsRead++;
					if (reader.ReadBit())
					{
						int delta = reader.ReadLSB(bitCount);
						binaryStats.SetDelta(statType, delta);
					}
				}
			}
			binaryStats.IsMerging = false;
		}

		/// <summary>
		/// Reads the 181-bit free-to-play block in the writer's field order and hands all eight
		/// values to LivesManager.OverwriteProperties in one call. The two times are converted back
		/// with Constants.ConvertUintToDateTime.
		/// </summary>
		private static void ReadFreeToPlaySettings(PlayerSettings binaryPlayerSettings, SaveFileBitReader reader, ref int settingsRead)
		{
			int timesCLientHasBeenLaunched = reader.ReadLSB(5);
			DateTime timeOfLastLifeRefillParam = Constants.ConvertUintToDateTime(reader.ReadUInt(32));
			DateTime timeOfInfiniteLivesExpireParam = Constants.ConvertUintToDateTime(reader.ReadUInt(32));
			int maxLifeCountParam = reader.ReadLSB(16);
			int numberOfTimesRefilledLives = reader.ReadLSB(24);
			int numberOfTimesRanOutOfLives = reader.ReadLSB(24);
			int numberOfTimesUserPaidForAnything = reader.ReadLSB(24);
			int numberOfTimesUserWatchedAdForLives = reader.ReadLSB(24);
			binaryPlayerSettings.LivesManager.OverwriteProperties(timesCLientHasBeenLaunched, timeOfLastLifeRefillParam, timeOfInfiniteLivesExpireParam, maxLifeCountParam, numberOfTimesRefilledLives, numberOfTimesRanOutOfLives, numberOfTimesUserPaidForAnything, numberOfTimesUserWatchedAdForLives);
			settingsRead++;
		}

		/// <summary>
		/// Mirror of WriteChallenges. Reads 1953 completion bits for ids 1 to 1953, then four
		/// active slots. challengesRead counts only the filled slots.
		/// </summary>
		private static void ReadChallenges(SaveFileBitReader reader, out ChallengeData challengeData, out int challengesRead)
		{
			challengesRead = 0;
			List<ChallengeAndMedalId> completedIds = new List<ChallengeAndMedalId>();
			for (int i = 1; i < 1954; i++)
			{
				if (reader.ReadBit())
				{
					completedIds.Add((ChallengeAndMedalId)i);
				}
			}
			List<ChallengeAndMedalId> activeIds = new List<ChallengeAndMedalId>();
			List<int> startingValues = new List<int>();
			for (int j = 0; j < 4; j++)
			{
				if (reader.ReadBit())
				{
					ChallengeAndMedalId activeId = (ChallengeAndMedalId)reader.ReadLSB(11);
					int startingValue = reader.ReadLSB(32);
					activeIds.Add(activeId);
					startingValues.Add(startingValue);
					challengesRead++;
				}
				else
				{
					// An empty slot becomes ChallengeAndMedalId.Null with a starting value of 0.
					// The id and value arrays therefore always have four entries, aligned by slot
					// position.
					activeIds.Add(ChallengeAndMedalId.Null);
					startingValues.Add(0);
				}
			}
			challengeData = new ChallengeData();
			challengeData.CompletedChallengeIds = completedIds.ToArray();
			challengeData.ActiveChallengeIds = activeIds.ToArray();
			challengeData.ActiveChallengeStartingValues = startingValues.ToArray();
		}

		/// <summary>
		/// Reads world groups until it meets a false header bit or the iteration cap is reached.
		/// Each level's id is rebuilt from the group's world and its 5-bit index.
		/// </summary>
		private static Dictionary<int, LevelStatus> ReadLevelData(SaveFileBitReader reader, out int levelsRead)
		{
			levelsRead = 0;
			Dictionary<int, LevelStatus> levels = new Dictionary<int, LevelStatus>();
			// The counter is decremented before the check, so at most 719 levels are read even if
			// no terminator bit is found.
			int remainingIterations = 720;
			int world = -1;
			int levelsLeftInWorld = 0;
			for (;;)
			{
				remainingIterations--;
				if (remainingIterations <= 0)
				{
					break;
				}
				// A new world header is expected only when the previous group is used up. A group
				// with a count of 0 still yields one level, because the count then goes negative
				// and the next header is never read.
				if (levelsLeftInWorld == 0)
				{
					if (!reader.ReadBit())
					{
						break;
					}
					world = reader.ReadLSB(4);
					levelsLeftInWorld = reader.ReadLSB(5);
				}
				LevelStatus levelStatus = new LevelStatus();
				levelStatus.Id = PlayerRepositorySharedUtilities.ReadLevelId(world, reader);
				levelStatus.IsSkipped = reader.ReadBit();
				levelStatus.HasSeenCutscene = reader.ReadBit();
				// The flag restores the 1000000 offset that WriteLevelData removed.
				bool isChallengeMode = reader.ReadBit();
				int typeValue = reader.ReadLSB(10);
				if (isChallengeMode)
				{
					typeValue += 1000000;
				}
				levelStatus.Type = typeValue;
				if (reader.ReadBit())
				{
					levelStatus.DeltaAttempts = new int?(reader.ReadLSB(10));
				}
				if (reader.ReadBit())
				{
					levelStatus.TimeSpent = reader.ReadLSB(32);
					levelStatus.ReplayStartDate = reader.ReadUInt(32);
				}
				// Dictionary.Add throws if an id appears twice, and that exception propagates out
				// of LoadFromSaveBinary.
				levels.Add(levelStatus.Id, levelStatus);
				levelsLeftInWorld--;
				levelsRead++;
			}
			return levels;
		}

		/// <summary>
		/// Rebuilds an id as world * 100 + index, turning the stored 30 back into 99. For example,
		/// world 4 with a stored index of 30 gives 499.
		/// </summary>
		private static int ReadLevelId(int world, SaveFileBitReader reader)
		{
			int levelIndex = reader.ReadLSB(5);
			if (levelIndex == PlayerRepositorySharedUtilities.AdjustedPracticeLevelId)
			{
				levelIndex = PlayerRepositorySharedUtilities.RealPracticeLevelId;
			}
			return world * 100 + levelIndex;
		}

		/// <summary>
		/// Returns null with version 0 when the presence bit is false. Otherwise the object
		/// initializer reads the fields in the writer's order, followed by the 32-bit version.
		/// </summary>
		private static LimitSettings ReadLimitSettings(SaveFileBitReader reader, out uint version)
		{
			version = 0u;
			if (!reader.ReadBit())
			{
				return null;
			}
			LimitSettings limitSettings = new LimitSettings
			{
				SelectedOptionIndex = reader.ReadLSB(2),
				IsRubberBandingEnabled = reader.ReadBit(),
				UseSameBoards = reader.ReadBit(),
				BlockBadMoves = reader.ReadBit(),
				SlowDownFinalShot = reader.ReadBit(),
				ConfigurationModifierSettingsPacket = reader.ReadLSB(32)
			};
			version = reader.ReadUInt(32);
			return limitSettings;
		}

		/// <summary>
		/// Format versions from which LoadFromSaveBinary reads settings part 3 (version 3), stats
		/// part 2 (version 4) and settings part 4 (version 5).
		/// </summary>
		public const int VoiceVolumeMinVersion = 3;

		public const int NewStatsVersion = 4;

		public const int RateGamePromptVersion = 5;

		/// <summary>
		/// Used by LoadSettingsFromFile as the expected length, four, for legacy default player
		/// types.
		/// </summary>
		public static readonly PlayerType[] DefaultPlayerTypes = new PlayerType[]
		{
			PlayerType.RobotBeginner,
			PlayerType.RobotBeginner,
			PlayerType.RobotBeginner,
			PlayerType.RobotBeginner
		};

		public const int DefaultUnlockedAvatars = 105;

		public const uint DefaultUnlockedModifiers = 0u;

		private const int MaxBitsPerField = 32;

		/// <summary>
		/// WriteLevelId and ReadLevelId swap these two indexes, because a level index of 99 cannot
		/// be held in the 5-bit field.
		/// </summary>
		private const int AdjustedPracticeLevelId = 30;

		private const int RealPracticeLevelId = 99;
	}
}
