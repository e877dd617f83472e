/*
 * Static trace hooks that mark a game's start and end; both hand the settings, privacy and players
 * to one shared logging method with a state label of "Started" or "Ended".
 */
namespace Bellalin.Common.Models.Sessions
{
    using System;
    using System.Diagnostics;

    using Bellalin.Common.Models.Matches;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Settings;

    internal sealed class SessionAnalytics
    {
        /// <summary>
        /// With the Conditional attribute, calls to this method are compiled in only where the
        /// caller defines TRACE; otherwise the call and its argument evaluation disappear.
        /// </summary>
        [Conditional("TRACE")]
        public static void LogGameStart(ISettings settings, SessionPrivacy sessionPrivacy, System.Collections.Generic.IEnumerable<IPlayer> players, bool isLocalPlayerHost, bool joinInProgress)
        {
            SessionAnalytics.LogGameInfo(settings, "Started", sessionPrivacy, players);
        }

        [Conditional("TRACE")]
        public static void LogGameEnd(ISettings settings, SessionPrivacy sessionPrivacy, System.Collections.Generic.IEnumerable<IPlayer> players)
        {
            SessionAnalytics.LogGameInfo(settings, "Ended", sessionPrivacy, players);
        }

        private static void LogGameInfo(ISettings settings, string gameState, SessionPrivacy sessionPrivacy, System.Collections.Generic.IEnumerable<IPlayer> players)
        {
        }

        /// <summary>
        /// Maps each defined privacy value to one letter, for example Public to 'p'.
        /// </summary>
        private static char GetCharacterForSessionPrivacy(SessionPrivacy sessionPrivacy)
        {
            switch (sessionPrivacy)
            {
                case SessionPrivacy.FriendsOnly:
                    return 'f';
                case SessionPrivacy.Public:
                    return 'p';
                case SessionPrivacy.Private:
                    return 'l';
            }

            // Any value outside the three cases, such as an integer cast to the enum, reaches
            // here.
            throw new ArgumentException("sessionPrivacy");
        }
    }
}
