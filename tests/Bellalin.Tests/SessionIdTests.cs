/*
 * Checks SessionId validity and equality: Empty is invalid while an id of 0 is valid, and two ids
 * compare by their value.
 */
using Bellalin.Common.Models.Sessions;
using Xunit;

namespace Bellalin.Tests
{
    public class SessionIdTests
    {
        [Fact]
        public void EmptyIsInvalidAndEqualityUsesTheNetworkId()
        {
            Assert.False(SessionId.Empty.IsValid());
            Assert.True(new SessionId(0).IsValid());
            Assert.Equal(new SessionId(7), new SessionId(7));
            Assert.True(new SessionId(7) != new SessionId(8));
        }
    }
}
