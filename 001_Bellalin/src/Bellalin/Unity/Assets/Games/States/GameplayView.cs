/*
 * Base for gameplay state views. It looks up the MatchView on the "Match(Clone)" child of the
 * "Versus" object, retrying every frame until it is found, and then calls TryCreateSimulations
 * each frame.
 */
using Bellalin.Unity.Assets.Matches;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games.States
{
    public abstract class GameplayView<T> : ViewBase<T>
    {
        private MatchView matchView;

        protected GameplayView()
        {
        }

        protected override void OnInitialize()
        {
            this.GetMatch();
        }

        public virtual void Update()
        {
            if (this.matchView == null)
            {
                this.GetMatch();
                // Returning here means simulations are first tried on the frame after the match is
                // found.
                return;
            }
            this.matchView.TryCreateSimulations();
        }

        private void GetMatch()
        {
            Transform matchTransform = GameObject.Find("Versus").transform.FindChild("Match(Clone)");
            if (matchTransform != null)
            {
                this.matchView = matchTransform.GetComponent<MatchView>();
            }
        }
    }
}
