/*
 * Wraps a ulong network id as a comparable value type, with ulong.MaxValue reserved as Empty.
 * Equality, hashing and ToString all use NetworkId.
 */
using System;

namespace Bellalin.Common.Models.Sessions
{
    public struct SessionId : IEquatable<SessionId>
    {
        /// <summary>
        /// default(SessionId) holds 0, not ulong.MaxValue, so IsValid returns true for it.
        /// </summary>
        public static readonly SessionId Empty = new SessionId(ulong.MaxValue);

        public readonly ulong NetworkId;

        public SessionId(ulong networkId = ulong.MaxValue)
        {
            NetworkId = networkId;
        }

        public static bool operator ==(SessionId x, SessionId y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(SessionId x, SessionId y)
        {
            return !(x == y);
        }

        public static explicit operator ulong(SessionId other)
        {
            return other.NetworkId;
        }

        public bool IsValid()
        {
            return !(NetworkId == Empty.NetworkId);
        }

        public override int GetHashCode()
        {
            return NetworkId.GetHashCode();
        }

        #region Equals

        public bool Equals(SessionId other)
        {
            return NetworkId == other.NetworkId;
        }

        public override bool Equals(object other)
        {
            // A boxed SessionId compares by NetworkId, and null or any other type gives false.
            return other is SessionId && Equals((SessionId) other);
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            return NetworkId.ToString();
        }

        #endregion
    }
}
