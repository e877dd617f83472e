/*
 * Holds a flat snapshot of player settings for saving through data contract serialization. Create
 * copies each value from an IPlayerSettings, reads the unlock values from its UnlockableSettings,
 * flattens the level map into a list and stamps the current version. A data contract serializer
 * writes only the members marked DataMember. The culture members are therefore carried in memory
 * but are not saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Persistence
{
	[DataContract]
	public class SettingsData
	{
		/// <summary>
		/// The parameterless constructor leaves every member at its default, and Create fills them
		/// in.
		/// </summary>
		public SettingsData()
		{
		}

		/// <summary>
		/// Create sets this to CurrentVersion, so a saved copy records which CurrentVersion wrote
		/// it.
		/// </summary>
		[DataMember]
		public string Version { get; set; }

		[DataMember]
		public int? CharacterIndex { get; set; }

		[DataMember]
		public int CurrentHandicap { get; set; }

		[DataMember]
		public PlayerType[] DefaultPlayerTypes { get; set; }

		[DataMember]
		public int? SelectedWorld { get; set; }

		[DataMember]
		public int? SelectedLevel { get; set; }

		[DataMember]
		public List<LevelStatus> Levels { get; set; }

		[DataMember]
		public LimitSettings TugOfWarSettings { get; set; }

		[DataMember]
		public LimitSettings PuzzleRaceSettings { get; set; }

		[DataMember]
		public LimitSettings EliminationSettings { get; set; }

		[DataMember]
		public LimitSettings FreeplaySettings { get; set; }

		[DataMember]
		public LimitSettings InfinipuzzleSettings { get; set; }

		[DataMember]
		public LimitSettings PracticePuzzleSettings { get; set; }
		
		[DataMember]
		public bool HasMoved { get; set; }
		
		[DataMember]
		public bool HasFired { get; set; }
		
		[DataMember]
		public bool HasSnapped { get; set; }
		
		[DataMember]
		public bool HasRaisedMarathonGlass { get; set; }
		
		[DataMember]
		public bool HasShownMatchExactlyThreeNote { get; set; }

		[DataMember]
		public MultiplayerSettings MultiplayerSettings { get; set; }
		
		[DataMember]
		public int UnlockedAvatars { get; set; }
		
		[DataMember]
		public uint UnlockedModifiers { get; set; }
		
		[DataMember]
		public int MaxConcurrentModifiers { get; set; }
		
		[DataMember]
		public int? NumberOfAvailableSkips { get; set; }

		[DataMember]
		public int? SoundVolume { get; set; }

		[DataMember]
		public int? MusicVolume { get; set; }

		[DataMember]
		public int? VoiceVolume { get; set; }

		[DataMember]
		public bool? ShouldMute { get; set; }

		[DataMember]
		public bool? ShouldAnimateBlocks { get; set; }

		[DataMember]
		public bool? ShouldVibrate { get; set; }

		[DataMember]
		public bool ShouldHoldToPause { get; set; }

		[DataMember]
		public bool ShowSimulationsOnLeft { get; set; }

		/// <summary>
		/// This member has no DataMember attribute, so a data contract serializer neither writes
		/// nor reads it, and a deserialized instance has it null.
		/// </summary>
		public CultureInfo CultureInfo { get; set; }

		/// <summary>
		/// Like CultureInfo, this is not a data member, so it is not saved and reads back as false.
		/// </summary>
		public bool UseSystemCulture { get; set; }

		[DataMember]
		public ColorMode ColorMode { get; set; }

		public const string CurrentVersion = "1.3";

		/// <summary>
		/// Create reads settings and its UnlockableSettings without null checks, so a null
		/// argument, or a null UnlockableSettings, throws NullReferenceException.
		/// </summary>
		public static SettingsData Create(IPlayerSettings settings)
		{
			SettingsData data = new SettingsData();

			data.CharacterIndex = settings.CharacterIndex;
			data.CurrentHandicap = settings.CurrentHandicap;
			data.DefaultPlayerTypes = settings.DefaultPlayerTypes;
			data.SelectedWorld = settings.CurrentSelectedWorld;
			data.SelectedLevel = settings.CurrentSelectedLevelId;
			data.HasMoved = settings.HasMoved;
			data.HasFired = settings.HasFired;
			data.HasSnapped = settings.HasSnapped;
			data.HasRaisedMarathonGlass = settings.HasRaisedMarathonGlass;
			data.HasShownMatchExactlyThreeNote = settings.HasShownMatchExactlyThreeNote;
			data.ShouldAnimateBlocks = settings.ShouldAnimateBlocks;
			data.ShouldVibrate = settings.ShouldVibrate;
			data.ShouldHoldToPause = settings.ShouldHoldToPause;
			data.ShowSimulationsOnLeft = settings.ShowSimulationsOnLeft;
			data.SoundVolume = settings.SoundVolume;
			data.MusicVolume = settings.MusicVolume;
			data.VoiceVolume = settings.VoiceVolume;
			data.ShouldMute = settings.ShouldMute;
			// Unlock state comes from the nested UnlockableSettings object, which is read three
			// times here.
			data.UnlockedAvatars = settings.UnlockableSettings.UnlockedAvatars;
			data.UnlockedModifiers = settings.UnlockableSettings.UnlockedModifiersForPersistance;
			data.MaxConcurrentModifiers = settings.UnlockableSettings.MaxNumberOfConcurrentModifiersForPersistence;
			data.NumberOfAvailableSkips = settings.NumberOfAvailableSkips;
			data.ColorMode = settings.ColorMode;
			data.FreeplaySettings = settings.FreeplaySettings;
			data.EliminationSettings = settings.EliminationSettings;
			data.TugOfWarSettings = settings.TugOfWarSettings;
			data.PuzzleRaceSettings = settings.PuzzleRaceSettings;
			data.InfinipuzzleSettings = settings.InfinipuzzleSettings;
			data.PracticePuzzleSettings = settings.PracticePuzzleSettings;
			data.MultiplayerSettings = settings.MultiplayerSettings;
			// Version is always CurrentVersion, whatever the source holds.
			data.Version = CurrentVersion;
			data.CultureInfo = settings.CultureInfo;
			data.UseSystemCulture = settings.UseSystemCulture;

			// Levels is always a new list, left empty when the source has no level map, so a saved
			// copy never has a null Levels.
			data.Levels = new List<LevelStatus>();
			if (settings.Levels != null)
			{
				// Only the map's values are kept and its keys are dropped, so the list follows the
				// map's enumeration order.
				foreach (LevelStatus levelStatus in settings.Levels.Values)
				{
					data.Levels.Add(levelStatus);
				}
			}
			
			return data;
		}
	}
}
