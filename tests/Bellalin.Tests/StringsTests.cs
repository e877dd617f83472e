/*
 * Checks the localized string table. Each test starts from the English CSV, found relative to this
 * source file's location. The tests check that Localize picks platform-specific text and zero,
 * single or plural count forms. They check that every culture the options offer loads a table with
 * exactly the English ids, and that an id missing from the table gives an empty string. Switching
 * locales goes through a coroutine, which RunToEnd drains along with every enumerator it yields.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.UI.ModernUI;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class StringsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this reloads the shared static table even
        /// after a test has replaced it.
        /// </summary>
        public StringsTests()
        {
            Strings.LocalizedStrings = new LocalizedStrings(File.ReadAllText(TablePath()));
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time. From its folder, two
        /// ".." steps up lead to the folder that holds 001_Bellalin.
        /// </summary>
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
        public void EveryLanguageTheOptionsOfferLoadsATableWithEveryEnglishText()
        {
            Engine.Reset();
            // Two GetDirectoryName calls on the CSV path strip the file and then LocaleSpecific,
            // which leaves ResourceRoot at 001_Bellalin/Resources.
            Engine.ResourceRoot = Path.GetDirectoryName(Path.GetDirectoryName(TablePath()));
            new GameObject("Fonts", typeof(Fonts));
            // The English ids are captured before the loop, because each SetLocaleAsync replaces
            // Strings.LocalizedStrings.
            var english = Strings.LocalizedStrings.Strings.Keys.OrderBy(id => id).ToList();

            foreach (var culture in Constants.SupportedCultures)
            {
                RunToEnd(Strings.SetLocaleAsync(culture));

                Assert.Equal(culture, Strings.CurrentCulture);
                // The ids are sorted on both sides, so table order does not matter; only the set
                // of ids must match.
                Assert.Equal(english, Strings.LocalizedStrings.Strings.Keys.OrderBy(id => id).ToList());
            }

            // Arabic has no translation of its own: the code gives it the English table.
            RunToEnd(Strings.SetLocaleAsync(Constants.SupportedCultures.Single(culture => culture.Name == "ar-AE")));
            Assert.Equal("Settings", StringId.ViewSettings.Localize());
        }

        /// <summary>Runs a coroutine and the ones it waits for; the stand-in's loads are done when made.</summary>
        private static void RunToEnd(IEnumerator routine)
        {
            // The walk is depth first: a yielded enumerator runs to its end before the outer
            // routine moves on. Any other yielded value, such as null, is stepped past.
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator inner)
                {
                    RunToEnd(inner);
                }
            }
        }

        [Fact]
        public void AnIdMissingFromTheTableGivesAnEmptyText()
        {
            // A minimal table in the Id,Form,Text layout, holding only SignIn.
            Strings.LocalizedStrings = new LocalizedStrings("Id,Form,Text\nSignIn,,Sign In\n");

            Assert.Equal(string.Empty, StringId.PressToContinue.Localize());
            Assert.Equal("Sign In", StringId.SignIn.Localize());
        }
    }
}
