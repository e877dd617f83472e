/*
 * Keeps an ordered list of player profiles, treats the first one as primary and raises
 * ProfilesChanged after each add, remove or effective replace. The most recently constructed
 * manager becomes the static Instance. A failsafe field remembers a profile so that PrimaryProfile
 * can still return one after the list empties. Removing, replacing or disposing the manager
 * disposes the profiles it drops.
 */
using System;
using System.Collections.Generic;

namespace Bellalin.Common.Models.Players.Profiles
{
    public class PlayerProfileManager : IPlayerProfileManager, IDisposable
    {
        public static IPlayerProfileManager Instance { get; private set; }

        private IPlayerProfile primaryProfileFailsafe;
        private List<IPlayerProfile> profiles;

        public PlayerProfileManager()
        {
            profiles = new List<IPlayerProfile>();
            Instance = this;
            primaryProfileFailsafe = null;
        }

        public bool PartyMode { get; set; }

        public IEnumerable<IPlayerProfile> Profiles
        {
            get { return profiles; }
        }

        public IPlayerProfile PrimaryProfile
        {
            get
            {
                // With entries, the first profile is returned and remembered. With an empty list,
                // the remembered one is returned: either the last primary read or the latest
                // added. For example, after adding A and B and then removing both, the getter
                // still returns B.
                var profile = profiles.Count > 0 ? profiles[0] : null;

                if (profile == null)
                    profile = this.primaryProfileFailsafe;
                else
                    this.primaryProfileFailsafe = profile;

                return profile;
            }
        }

        public event EventHandler ProfilesChanged;

        public void AddProfile(IPlayerProfile profile)
        {
            profiles.Add(profile);
            this.primaryProfileFailsafe = profile;

            FireProfilesChanged();
        }

        public void RemoveProfile(IPlayerProfile profile)
        {
            profiles.Remove(profile);
            profile.Dispose();

            FireProfilesChanged();
        }

        public void ReplaceProfile(IPlayerProfile oldProfile, IPlayerProfile newProfile)
        {
            if (oldProfile != newProfile)
            {
                if (oldProfile != null)
                {
                    profiles.Remove(oldProfile);
                    oldProfile.Dispose();
                }
                if (newProfile != null)
                {
                    // The new profile is appended rather than put in the old one's position, so
                    // replacing the first of several profiles makes the second one primary.
                    profiles.Add(newProfile);
                    primaryProfileFailsafe = newProfile;
                }
                FireProfilesChanged();
            }
        }

        public bool Contains(IPlayerProfile profile)
        {
            return profiles.Contains(profile);
        }

        /// <summary>
        /// Disposes and drops every profile without raising ProfilesChanged and without clearing
        /// Instance or the failsafe.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var profile in profiles)
            {
                profile.Dispose();
            }
            profiles.Clear();
        }

        private void FireProfilesChanged()
        {
            if (this.ProfilesChanged != null)
                this.ProfilesChanged(this, EventArgs.Empty);
        }
    }
}
