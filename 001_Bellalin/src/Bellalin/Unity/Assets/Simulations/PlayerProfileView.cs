/*
 * Fills a player card's name, level and experience texts from the lobby slot's profile. It
 * refreshes once on initialize and then every frame while the view has data and is not destroyed.
 */
using System.Globalization;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Players.Profiles;
using TMPro;

namespace Bellalin.Unity.Assets.Simulations
{
    /// <summary>
    /// A player's card: name, rank and the experience shown so far (which rises while earned
    /// experience is animated in). Reads the slot's profile every frame.
    /// </summary>
    public class PlayerProfileView : ViewBase<ILobbySlot>
    {
        public TMP_Text NameText;
        public TMP_Text LevelText;
        public TMP_Text ExperienceText;

        protected override void OnInitialize()
        {
            this.SupportsReset = true;
            this.Refresh();
        }

        public void Update()
        {
            if (this.DataContext != null && !this.IsDestroyed)
            {
                this.Refresh();
            }
        }

        private void Refresh()
        {
            IPlayerProfile profile = this.DataContext.Profile;
            // A slot with no profile leaves all three texts as they were.
            if (profile == null)
            {
                return;
            }

            this.NameText.text = profile.Name;
            // Without challenges or progress, only the name is set and the level and experience
            // texts keep their last values.
            IProgress progress = profile.Challenges != null ? profile.Challenges.Progress : null;
            if (progress != null)
            {
                this.LevelText.text = progress.Level.ToString(CultureInfo.CurrentCulture);
                // Only the concrete Progress type exposes DisplayedExperience; any other IProgress
                // falls back to ExperienceImmediate.
                var shown = progress as Progress;
                int experience = shown != null ? shown.DisplayedExperience : progress.ExperienceImmediate;
                this.ExperienceText.text = experience.ToString(CultureInfo.CurrentCulture);
            }
        }
    }
}
