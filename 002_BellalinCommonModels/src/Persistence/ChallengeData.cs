/*
 * Snapshot of challenge progress in a DataContract form. Create reads an IChallengeMaker into a
 * version, experience, parallel arrays of active challenge ids and starting values, and completed
 * ids as strings. CopyFrom copies another snapshot's data into this one. Only members marked
 * DataMember are serialized, so the two ChallengeAndMedalId arrays exist only in memory.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Bellalin.Common.Models.Challenges;

namespace Bellalin.Common.Models.Persistence
{
    [DataContract]
    public class ChallengeData
    {
        /// <summary>
        /// Create writes this into Version.
        /// </summary>
        public const string CurrentVersion = "1.2";
        
        public ChallengeData()
        {
            CompletedChallenges = null;
        }

        [DataMember]
        public string Version { get; set; }
        [DataMember] 
        public int Experience { get; set; }
        [DataMember]
        public string[] ActiveChallenges { get; set; }
        public Bellalin.Common.Models.Challenges.ChallengeAndMedalId[] ActiveChallengeIds { get; set; }
        [DataMember] 
        public int[] ActiveChallengeStartingValues { get; set; }
        [DataMember(IsRequired = false)]
        public string[] CompletedChallenges { get; set; }
        public Bellalin.Common.Models.Challenges.ChallengeAndMedalId[] CompletedChallengeIds { get; set; }

        public static ChallengeData Create(IChallengeMaker challengeMaker)
        {
            var local = new ChallengeData
            {
                Version = CurrentVersion,
                Experience = challengeMaker.Progress.ExperienceImmediate
            };

            // With no active challenges, both active arrays stay null rather than empty.
            if (challengeMaker.ActiveChallenges.Length > 0)
            {
                local.ActiveChallenges = new string[challengeMaker.ActiveChallenges.Length];
                local.ActiveChallengeStartingValues = new int[challengeMaker.ActiveChallenges.Length];
                for (var i = 0; i < challengeMaker.ActiveChallenges.Length; i++)
                {
                    var challenge = challengeMaker.ActiveChallenges[i];
                    // A null slot becomes an empty id with starting value 0, so both arrays keep
                    // the same indexes as the maker's list.
                    if (challenge != null)
                    {
                        local.ActiveChallenges[i] = challenge.Id.ToString();
                        local.ActiveChallengeStartingValues[i] = challenge.StartingValue;
                    }
                    else
                    {
                        local.ActiveChallenges[i] = string.Empty;
                        local.ActiveChallengeStartingValues[i] = 0;
                    }
                }
            }
            
            local.CompletedChallenges = null;
            // CompletedChallenges stays null when nothing is completed; otherwise each id is
            // stored in its ToString form.
            if (challengeMaker.CompletedChallengeIds.Count > 0)
            {
                var allCompletedIds = new List<string>();
                foreach(var completedChallenge in challengeMaker.CompletedChallengeIds)
                {
                    allCompletedIds.Add(completedChallenge.ToString());
                }
                local.CompletedChallenges = allCompletedIds.ToArray();
            }


            return local;
        }

        /// <summary>
        /// Copies array references rather than their contents and leaves Version as it was; a null
        /// source changes nothing.
        /// </summary>
        public void CopyFrom(ChallengeData from)
        {
            if (from == null)
            {
                return;
            }

            Experience = from.Experience;
            ActiveChallenges = from.ActiveChallenges;
            ActiveChallengeStartingValues = from.ActiveChallengeStartingValues;
            CompletedChallenges = from.CompletedChallenges;
            ActiveChallengeIds = from.ActiveChallengeIds;
            CompletedChallengeIds = from.CompletedChallengeIds;
        }
    }
}
