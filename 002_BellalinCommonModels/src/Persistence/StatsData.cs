/*
 * Snapshot of tracked stats in a DataContract form, keyed by StatType through StatTypeComparer;
 * Create fills it from an IStatTracker and stamps CurrentVersion.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Persistence
{
    [DataContract]
    public class StatsData
    {
        public const string CurrentVersion = "1";

        public StatsData()
        {
            Stats = new Dictionary<StatType, int>(StatTypeComparer.Instance);
        }

        [DataMember]
        public Dictionary<StatType, int> Stats { get; set; }
        
        [DataMember]
        public string Version { get; set; }

        public static StatsData Create(IStatTracker statTracker)
        {
            var local = new StatsData();
            // Reads each stat index from 0 up to 943, casting it to StatType, so a stat outside
            // that range is not saved.
            var lastStat = 944;
            for (var i = 0; i < lastStat; ++i)
            {
                var stat = (StatType) i;
                local.Stats[stat] = statTracker.Get(stat);
            }
            
            local.Version = CurrentVersion;
            return local;
        }

    }
}
