/*
 * Displays an ArcadeLeaderboard through a LeaderboardSlotView. On initialize it creates the slot
 * view once, passes it the scoreboard, hides the board arrows and animates the panel in. Each
 * frame it checks whether the data context is complete and animates out once. In portrait mode it
 * also binds a Back menu action that adds a Cancel input.
 */
namespace Bellalin.Unity.Assets.Leaderboards
{
    using Assets.Lobby;

    using Common.Models.Games;
    using Common.Models.Games.States;
    using Common.Models.Input;
    using Common.Models.Resources;
    using Common.Models.Stats;

    using DG.Tweening;

    using Games;

    using Graphics;

    using Input;

    using Layout;

    using UI.ModernUI;

    using UnityEngine;

    public class ArcadeLeaderboardView : ViewBase<ArcadeLeaderboard>
    {
        public GameObject LeaderboardSlotViewPrefab;

        public UIPanelAnimation TransitionAnimation;

        public Transform leaderboardParent;

        private bool playingExitAnimation;

        private LeaderboardSlotView leaderboardSlotView;

        protected override void OnInitialize()
        {
            // The slot view is created only on the first initialization. Later initializations
            // reuse it and just feed it the new scoreboard.
            if (this.leaderboardSlotView == null)
            {
                this.leaderboardSlotView = GameObject.Instantiate(this.LeaderboardSlotViewPrefab).GetComponent<LeaderboardSlotView>();
                this.leaderboardSlotView.transform.SetParent(this.leaderboardParent, false);
                this.leaderboardSlotView.transform.localPosition = Vector3.zero;
                this.leaderboardSlotView.transform.localScale = Vector3.one;
            }
            this.leaderboardSlotView.Initialize(this.DataContext.Scoreboard);
            this.leaderboardSlotView.DisableBoardArrows();
            // Resetting the flag lets a reused view animate out again after this initialization.
            this.playingExitAnimation = false;
            this.TransitionAnimation.AnimateIn(false, 0.25f);

            if (LayoutManager.Instance.IsInPortraitMode())
            {
                // The binding is added only in portrait mode and the lambda adds a Cancel input to
                // the TouchController instance.
                MenuItemView.BindActionToMenu(gameObject, "Back", true, () => TouchController.Instance.AddInput(ActionType.Cancel));
            }
        }

        public void OnDisable()
        {
            // Kills any DOTween tweens still running on this transform when the view is disabled.
            this.transform.DOKill();
        }

        private void Update()
        {
            // The flag makes AnimateOut start once per initialization, even though completion
            // stays true on later frames.
            if (this.DataContext.IsComplete && !this.playingExitAnimation)
            {
                this.playingExitAnimation = true;
                this.TransitionAnimation.AnimateOut(false, 0.25f);
            }
        }
    }
}
