/*
 * Drives the game's state machine directly, with no host process. The test builds a Game on the
 * title state from a TitleSetup, and Choose runs one menu option by its id and advances a frame.
 * It then checks that ViewExtras leads to SelectExtra, and that GoBack returns to the same title
 * object rather than a new one.
 */
using System.Linq;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Resources;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class GameTests
    {
        /// <summary>
        /// The cast throws unless the current state is a menu, and Single throws unless exactly one
        /// option has that id. The option gets NullController before Execute. States are read only
        /// after the following 1/60 s update.
        /// </summary>
        private static void Choose(Game game, StringId option)
        {
            var menu = (Bellalin.Common.Models.Games.States.MenuGameStateBase)game.CurrentMainState;
            var command = menu.Options.Single(o => o.Id == option);
            command.SetController(NullController.Instance);
            command.Execute();
            game.Update(1f / 60f);
        }

        [Fact]
        public void AMenuChoiceMovesTheGameToTheNextStateAndBackReentersTheTitle()
        {
            var setup = new TitleSetup(new PaidEntitlements());
            var presence = new PresenceManager(PresenceDetailLevel.None, 0f, 0f, null, new NetworkMessageFactory(), null, setup.Profiles);
            var game = new Game(setup.Profiles, null, null, setup.Title, setup.Input, setup.Versus, setup.Settings, setup.Sessions, null, presence, null, new SilentSoundPlayer());
            Assert.Same(setup.Title, game.CurrentMainState);

            Choose(game, StringId.ViewExtras);
            Assert.Equal(GameStateType.SelectExtra, game.CurrentMainState.GameStateType);

            Choose(game, StringId.GoBack);
            Assert.Same(setup.Title, game.CurrentMainState);
        }
    }
}
