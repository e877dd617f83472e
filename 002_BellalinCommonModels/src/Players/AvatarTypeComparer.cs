/*
 * Compares AvatarType values with == and hashes each one as its integer value; the shared Instance
 * can be passed to any collection that needs one.
 */
using System.Collections.Generic;

namespace Bellalin.Common.Models.Players
{
    public class AvatarTypeComparer : IEqualityComparer<AvatarType>
    {
        #region IEqualityComparer<AvatarType>

        public bool Equals(AvatarType x, AvatarType y)
        {
            return x == y;
        }

        public int GetHashCode(AvatarType obj)
        {
            return (int)obj;
        }

        #endregion

        public static readonly AvatarTypeComparer Instance = new AvatarTypeComparer();
    }
}
