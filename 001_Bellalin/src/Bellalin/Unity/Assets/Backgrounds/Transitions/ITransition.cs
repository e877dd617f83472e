/*
 * Defines the contract for a background's enter and exit animations, written as coroutines that
 * receive the neighbouring background, the game and a game state; leaving also takes a completion
 * callback.
 */
using System.Collections;

using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Unity.Assets.UI.ModernUI;

namespace Bellalin.Unity.Assets.Backgrounds.Transitions
{
    public interface ITransition
    {
        bool CancelTransitionIn { get; set; }

        bool StaggerTransitions { get; }

        IEnumerator TransitionIn(GameObjectPlus gameObject, IGameState gameState, GameObjectPlus previousBackground, Game game);

        IEnumerator TransitionOut(GameObjectPlus gameObject, System.Action onComplete, GameObjectPlus nextBackground, Game game, IGameState currentState);
    }
}
