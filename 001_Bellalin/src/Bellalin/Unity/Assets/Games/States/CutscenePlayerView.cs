/*
 * Shows cutscene panels one at a time. It asynchronously loads the sprite for the model's current
 * panel and replaces the displayed panel once the load completes. When the model asks for it and
 * the loader supports it, it also preloads the next panel so that request can be taken over when
 * the panel changes. Each frame, Update also sweeps resources, turns touch releases and first
 * touches into PuzzleUI0 input, and, outside portrait mode, binds the Close menu action once after
 * initialization.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PuzzleMode.Cutscenes;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.PuzzleMode;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games.States
{
    public class CutscenePlayerView : ViewBase<CutscenePlayer>
    {
        public GameObject PanelPrefab;

        public GameObject PanelPortraitPrefab;

        /// <summary>
        /// The last next-panel id seen from the model; null means there is no next panel, and any
        /// change starts a new preload.
        /// </summary>
        private PanelId? nextPanel;

        private PanelId currentPanel;

        private PanelView currentPanelSprite;

        /// <summary>
        /// The load for the panel to show; it is consumed and cleared once it reports done.
        /// </summary>
        private AsyncResource pendingPanelRequest;

        private AsyncResource pendingNextPanelRequest;

        /// <summary>
        /// Set in OnInitialize and consumed on the first Update, so the Close binding happens from
        /// Update rather than during initialization.
        /// </summary>
        private bool bindToGlobalMenu;

        public CutscenePlayerView()
        {
        }

        public void Update()
        {
            if (this.bindToGlobalMenu)
            {
                this.bindToGlobalMenu = false;
                MenuItemView.BindActionToMenu(base.gameObject, "Close", base.DataContext.IsTouch, () => TouchController.Instance.AddInput(ActionType.MenuUI1));
            }
            ResourceLoader.Sweep(GameView.Game);
            if (this.pendingPanelRequest != null && this.pendingPanelRequest.IsDone)
            {
                if (this.currentPanelSprite != null)
                {
                    // Remove runs as a coroutine, so the old panel can finish removing over later
                    // frames while the new one is created now.
                    base.StartCoroutine(this.currentPanelSprite.Remove());
                }
                this.currentPanelSprite = this.CreatePanel((Sprite)this.pendingPanelRequest.Asset);
                this.pendingPanelRequest = null;
            }
            if (this.currentPanel != base.DataContext.CurrentPanelId)
            {
                // Blocks touch-release advancing until CanAdvance is set true again.
                base.DataContext.CanAdvance = false;
                this.currentPanel = base.DataContext.CurrentPanelId;
                if (!base.DataContext.PreloadNextPanel || !ResourceLoader.SupportsPreloading)
                {
                    this.pendingPanelRequest = ResourceLoader.LoadResource<Sprite>(PanelViewHelper.PanelIdToName(base.DataContext.CurrentPanelId), PanelViewHelper.ToPath(base.DataContext.Cutscene.Id, base.DataContext.CurrentPanelId), new PanelResourceScope(base.DataContext.CurrentPanelId), false);
                }
                else
                {
                    // Takes over the preload started while this panel was the next one, instead of
                    // issuing a second load for it.
                    this.pendingPanelRequest = this.pendingNextPanelRequest;
                    this.pendingNextPanelRequest = null;
                }
            }
            if (this.nextPanel != base.DataContext.NextPanelId && base.DataContext.PreloadNextPanel)
            {
                this.nextPanel = base.DataContext.NextPanelId;
                if (this.nextPanel.HasValue)
                {
                    this.pendingNextPanelRequest = ResourceLoader.LoadResource<Sprite>(PanelViewHelper.PanelIdToName(this.nextPanel.Value), PanelViewHelper.ToPath(base.DataContext.Cutscene.Id, this.nextPanel.Value), new PanelResourceScope(this.nextPanel.Value), true);
                }
                else
                {
                    this.pendingNextPanelRequest = null;
                }
            }
            // A touch that ended this frame counts as an advance request only while the model
            // allows advancing.
            if (TouchController.Instance.PointsOfLastContact.Count > 0 && base.DataContext.CanAdvance)
            {
                TouchController.Instance.AddInput(TouchController.Instance, ActionType.PuzzleUI0);
            }
            if (ResourceLoader.ResourcesPendingUnload > 0 && base.DataContext.ShouldUnload)
            {
                base.DataContext.ShouldUnload = false;
            }
            // First contacts go straight to the model with the null controller, not through the
            // touch controller's queue.
            if (TouchController.Instance.PointsOfFirstContact.Count > 0)
            {
                base.DataContext.OnInput(Bellalin.Common.Models.Input.NullController.Instance, ActionType.PuzzleUI0);
            }
        }

        public override void SoftDestroyChildren()
        {
            base.gameObject.BroadcastMessage("SoftDestroy", SendMessageOptions.DontRequireReceiver);
        }

        protected override void OnInitialize()
        {
            this.currentPanel = base.DataContext.CurrentPanelId;
            this.pendingPanelRequest = ResourceLoader.LoadResource<Sprite>(PanelViewHelper.PanelIdToName(this.currentPanel), PanelViewHelper.ToPath(base.DataContext.Cutscene.Id, this.currentPanel), new PanelResourceScope(this.currentPanel), false);
            if (!LayoutManager.Instance.IsInPortraitMode())
            {
                this.bindToGlobalMenu = true;
            }
        }

        private PanelView CreatePanel(Sprite sprite)
        {
            // Portrait mode picks the portrait prefab. The panel is parented to this view, placed
            // at its origin and named "Panel" followed by the current panel id.
            GameObject panelObject = ViewFactory.Create<CutscenePlayer, PanelView>(base.DataContext, (!LayoutManager.Instance.IsInPortraitMode() ? this.PanelPrefab : this.PanelPortraitPrefab), base.transform);
            panelObject.name = string.Concat("Panel", base.DataContext.CurrentPanelId);
            panelObject.transform.localPosition = Vector3.zero;
            PanelView panel = panelObject.GetComponent<PanelView>();
            panel.SetSprite(sprite);
            return panel;
        }
    }
}
