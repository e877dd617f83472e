/*
 * Drives the title screen in two ways and checks where it leads. The first test runs the host from
 * a data folder holding a saved story victory and reads its screen dumps: idle time on the title
 * switches to attract mode, and a touch brings the title back. The second builds a Game in process
 * around a Title whose settings offer Exit, then picks menu options by id. Choose runs one
 * option's command and then a single frame, so the state change shows in CurrentMainState before
 * each assertion.
 */
using System.Linq;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Unity.Assets.Games;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>Sign in, exit and attract mode, from the title menu.</summary>
    [Collection("Host")]
    public class SignInTests
    {
        [Fact]
        public void IdleTimeOnTheTitleStartsAttractModeAndInputEndsIt()
        {
            string folder = HostRun.NewDataFolder();
            // A player with a story victory stays on the title.
            HostRun.SaveStoryVictory(folder);

            // Splitting on "> screen" leaves the output from before the first dump in element 0,
            // so elements 1 to 3 are the dumps after 600 frames, after 3700 more idle frames and
            // after the touch.
            string[] screens = HostRun.Run(folder, "frames 600", "screen", "frames 3700", "screen", "touch SetReady", "frames 5", "screen").Split("> screen");

            Assert.Contains("main: Title", screens[1]);
            Assert.Contains("main: Attracting", screens[2]);
            Assert.Contains("main: Title", screens[3]);
        }

        [Fact]
        public void ExitAsksForConfirmationBeforeQuitting()
        {
            // The engine is reset first because Engine.QuitRequested is read at the end of the
            // test.
            Engine.Reset();
            var setup = new TitleSetup(ModelSetup.AndroidEntitlements());
            // Android hides Exit; a platform whose settings offer it.
            typeof(GameServiceSettings).GetProperty("ExitGameAvailable").SetValue(setup.Settings.GameServiceSettings, true);
            var title = new Title(new UnityApplication(), setup.Input, setup.Versus, setup.Settings, new SilentSoundPlayer(), setup.Profiles, null, null, null);
            var presence = new PresenceManager(PresenceDetailLevel.None, 0f, 0f, null, new NetworkMessageFactory(), null, setup.Profiles);
            var game = new Game(setup.Profiles, null, null, title, setup.Input, setup.Versus, setup.Settings, setup.Sessions, null, presence, null, new SilentSoundPlayer());

            Choose(game, StringId.ExitGame);
            Assert.IsType<ConfirmationMenu>(game.CurrentMainState);
            // Cancel must return to the very same Title instance, and it must not request a quit.
            Choose(game, StringId.Cancel);
            Assert.Same(title, game.CurrentMainState);
            Assert.False(Engine.QuitRequested);

            // After a second ExitGame, only the confirmation's exit option requests the quit.
            Choose(game, StringId.ExitGame);
            Choose(game, StringId.ButtonInteraction_Exit);
            Assert.True(Engine.QuitRequested);
        }

        private static void Choose(Game game, StringId option)
        {
            // Single throws if the option is absent or listed twice, so either case fails the test
            // here. The cast assumes the current main state is a menu.
            var command = ((MenuGameStateBase)game.CurrentMainState).Options.Single(o => o.Id == option);
            command.SetController(NullController.Instance);
            command.Execute();
            // One sixtieth of a second of update lets the game apply the state the command asked
            // for.
            game.Update(1f / 60f);
        }
    }
}
