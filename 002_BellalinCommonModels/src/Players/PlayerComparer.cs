/*
 * Treats two profiles, or two player ids, as equal when their PlayerId values are equal. Hash
 * codes come from that same PlayerId, so both interfaces agree, and profiles passed in must not be
 * null.
 */
namespace Bellalin.Common.Models.Players {
    using Players.Profiles;
    using System.Collections.Generic;
    
    public class PlayerComparer : 
        IEqualityComparer<IPlayerProfile>,
        IEqualityComparer<PlayerId>
    {
        public static readonly PlayerComparer Instance = new PlayerComparer();

        public bool Equals(IPlayerProfile x, IPlayerProfile y) {
            return x.PlayerId.Equals(y.PlayerId);
        }

        public int GetHashCode(IPlayerProfile obj) {
            return obj.PlayerId.GetHashCode();
        }

        public bool Equals(PlayerId x, PlayerId y) {
            return x.Equals(y);
        }

        public int GetHashCode(PlayerId obj) {
            return obj.GetHashCode();
        }
    }
}
