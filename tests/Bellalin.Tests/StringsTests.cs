using System.IO;
using System.Runtime.CompilerServices;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class StringsTests
    {
        public StringsTests()
        {
            Strings.LocalizedStrings = new LocalizedStrings(File.ReadAllText(TablePath()));
        }

        private static string TablePath([CallerFilePath] string path = null)
        {
            return Path.Combine(Path.GetDirectoryName(path), "..", "..", "001_Bellalin", "Resources", "LocaleSpecific", "EnUSLocalizedStrings.csv");
        }

        [Fact]
        public void PlatformArgumentsPickTheTextAndAreNotFormatted()
        {
            Assert.Equal("Tap to continue", StringId.PressToContinue.Localize(PlatformType.Touch, PlatformServicesType.GooglePlayGames));
            Assert.Equal("Press Fire to continue", StringId.PressToContinue.Localize(PlatformType.Gamepad, PlatformServicesType.GooglePlayGames));
            Assert.Equal("Sign In with Google Play", StringId.SignIn.Localize(PlatformType.Touch, PlatformServicesType.GooglePlayGames));
        }

        [Fact]
        public void ACountTakesItsZeroSingleOrPluralForm()
        {
            Assert.Equal("No trial games left", StringId.DemoModePlayGamesRemaining.Localize(0));
            Assert.Equal("1 trial game left", StringId.DemoModePlayGamesRemaining.Localize(1));
            Assert.Equal("3 trial games left", StringId.DemoModePlayGamesRemaining.Localize(3));
        }

        [Fact]
        public void AnIdMissingFromTheTableGivesAnEmptyText()
        {
            Strings.LocalizedStrings = new LocalizedStrings("Id,Form,Text\nSignIn,,Sign In\n");

            Assert.Equal(string.Empty, StringId.PressToContinue.Localize());
            Assert.Equal("Sign In", StringId.SignIn.Localize());
        }
    }
}
