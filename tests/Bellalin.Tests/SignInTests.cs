using System.IO;
using System.Reflection;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class SignInTests
    {
        [Fact]
        public void SeedTmp()
        {
            string folder = "/tmp/signin/seed";
            typeof(StartTests).GetMethod("SaveProfileWithStoryVictory", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { Path.Combine(folder, "persistent") });
        }
    }
}
