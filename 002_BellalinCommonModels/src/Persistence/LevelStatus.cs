using System;
using System.Runtime.Serialization;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// A player's record of one level. Type is 0 for an untouched level; a started story level counts
	/// from Started (100) plus its attempts, and completing it adds Cleared (1000000), so
	/// Type >= 1000000 means cleared. DeltaAttempts and DeltaTimeSpent hold what is not yet synced to
	/// the network save. Sorts by Id.
	/// </summary>
	[DataContract]
	public class LevelStatus : IComparable<LevelStatus>
	{
		public const int Started = 100;
		public const int Cleared = 1000000;

		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public int Type { get; set; }

		[DataMember]
		public bool IsSkipped { get; set; }

		[DataMember]
		public bool HasSeenCutscene { get; set; }

		[DataMember]
		public int TimeSpent { get; set; }

		[DataMember]
		public uint ReplayStartDate { get; set; }

		[DataMember]
		public int? DeltaAttempts { get; set; }

		[DataMember]
		public int? DeltaTimeSpent { get; set; }

		public bool IsCleared()
		{
			return Type >= Cleared;
		}

		public int NumberOfAttempts()
		{
			return System.Math.Max(0, Type % Cleared - Started);
		}

		public bool IsAttempted()
		{
			return NumberOfAttempts() > 0;
		}

		public int CompareTo(LevelStatus other)
		{
			return Id.CompareTo(other.Id);
		}
	}
}
