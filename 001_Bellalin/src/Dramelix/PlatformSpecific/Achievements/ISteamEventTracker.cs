using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Players;

namespace Dramelix.PlatformSpecific.Achievements
{
    /// <summary>
    /// An Event Tracker that will update achievements on Steam/
    /// </summary>
    interface ISteamEventTracker : IEventTracker
    {
        /// <summary>
        /// Marks the given player's achievement as completed on Steam.
        /// </summary>
        void AchievementComplete(PlayerId playerId, AchievementId achievementId);
        /// <summary>
        /// Advances the tracker by the elapsed time.
        /// </summary>
        void Update(float elapsedTime);
    }
}
