/*
 * Binds global menu buttons for the world map as the model's selection changes. Once the model
 * stops transitioning, it binds Home a single time if allowed. After that, each change of selected
 * level may sweep resources, preloads the first panel of the level's first cutscene and toggles
 * the Play button. It then rebinds the directional buttons to the world arrows that lead backward
 * or, once the world's last level is cleared, forward. Button callbacks send menu or puzzle
 * actions into the model through the touch controller.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Common.Models.PuzzleMode.Cutscenes;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.PuzzleMode;
using System;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games.States
{
    public class OverworldView : ViewBase<Overworld>
    {
        /// <summary>
        /// Guards the one-time Home binding; it is never reset while this view lives.
        /// </summary>
        private bool hasSetupGlobalButtons;

        /// <summary>
        /// -1 matches no level id, so the first selection seen always runs the refresh block.
        /// </summary>
        private int selectedLevel = -1;

        public OverworldView()
        {
        }

        /// <summary>
        /// Sends MenuUI1 into the model, the action bound to Home.
        /// </summary>
        private void GoBack()
        {
            base.DataContext.OnInput(TouchController.Instance, ActionType.MenuUI1);
        }

        /// <summary>
        /// OnNextWorld and OnPreviousWorld send PuzzleUI11 and PuzzleUI10 respectively into the
        /// model.
        /// </summary>
        private void OnNextWorld()
        {
            base.DataContext.OnInput(TouchController.Instance, ActionType.PuzzleUI11);
        }

        private void OnPreviousWorld()
        {
            base.DataContext.OnInput(TouchController.Instance, ActionType.PuzzleUI10);
        }

        protected override void OnInitialize()
        {
            // Removes buttons bound by a previous state so only this view's bindings remain.
            MenuItemView.ClearGlobalButtons();
        }

        public override void SoftDestroyChildren()
        {
            base.SoftDestroyChildren();
        }

        public void Update()
        {
            if (base.DataContext != null && !base.DataContext.IsTransitioning && !this.hasSetupGlobalButtons)
            {
                this.hasSetupGlobalButtons = true;
                if (base.DataContext.ShouldShowHome)
                {
                    MenuItemView.BindActionToMenu(base.gameObject, "Home", base.DataContext.IsTouch, new Action(this.GoBack));
                }
            }
            if (base.DataContext != null && !base.DataContext.IsTransitioning && base.DataContext.SelectedLevelId != this.selectedLevel)
            {
                // Levels are grouped by hundreds with integer division: id 203 is group 2, and the
                // starting -1 gives group 0 because C# division truncates toward zero.
                int selectedGroup = base.DataContext.SelectedLevelId / 100;
                int previousGroup = this.selectedLevel / 100;
                this.selectedLevel = base.DataContext.SelectedLevelId;
                // The absolute difference is zero only when both groups are equal. So the sweep
                // runs when the selection stays within one group, such as 203 to 205, and not from
                // 199 to 203.
                if (Mathf.Abs(selectedGroup - previousGroup) == 0)
                {
                    ResourceLoader.Sweep(GameView.Game);
                }
                if (base.DataContext.SelectedLevel.Cutscenes.Length > 0 && base.DataContext.SupportsCutscenes)
                {
                    // Only the first panel of the first cutscene is loaded, with true as the final
                    // flag and a scope built from the model and the panel name.
                    Cutscene cutscene = base.DataContext.SelectedLevel.Cutscenes[0];
                    PanelId panelId = cutscene.Panels[0].Id;
                    string panelName = PanelViewHelper.PanelIdToName(panelId);
                    string panelPath = PanelViewHelper.ToPath(cutscene.Id, panelId);
                    ResourceLoader.LoadResource<Sprite>(panelName, panelPath, new SelectedLevelResourceScope(base.DataContext, panelName), true);
                }
                // Play needs the level to have a cutscene, cutscene support and the level cleared.
                // Otherwise the button is cleared so a binding from the previously selected level
                // does not stay.
                if (base.DataContext.SelectedLevel.Cutscenes.Length > 0 && base.DataContext.SupportsCutscenes && base.DataContext.IsCleared(base.DataContext.SelectedLevel.Id))
                {
                    MenuItemView.BindActionToMenu(base.gameObject, "Play", base.DataContext.IsTouch, () => TouchController.Instance.AddInput(ActionType.PuzzleUI23));
                }
                else
                {
                    MenuItemView.ClearGlobalButton("Play");
                }
                // The direction buttons are cleared on every refresh; only those matching the
                // current world's arrows are rebound below.
                MenuItemView.ClearGlobalButton("Back");
                MenuItemView.ClearGlobalButton("Right");
                MenuItemView.ClearGlobalButton("Up");
                MenuItemView.ClearGlobalButton("Down");
                // At world index 0 no backward binding is made.
                if (base.DataContext.SelectedWorldIndex > 0)
                {
                    WorldTransitionArrow[] worldTransitionArrows = base.DataContext.SelectedWorld.WorldTransitionArrows;
                    for (int i = 0; i < worldTransitionArrows.Length; i++)
                    {
                        WorldTransitionArrow worldTransitionArrow = worldTransitionArrows[i];
                        // Only the first backward arrow found is bound, because the break after
                        // the switch ends the loop. Its direction picks the button, with Left
                        // mapping to the button named Back.
                        if (!worldTransitionArrow.LeadsToNextWorld)
                        {
                            switch (worldTransitionArrow.Orientation)
                            {
                                case WorldTransitionArrow.Direction.Left:
                                    {
                                        MenuItemView.BindActionToMenu(base.gameObject, "Back", base.DataContext.IsTouch, new Action(this.OnPreviousWorld));
                                        break;
                                    }
                                case WorldTransitionArrow.Direction.Right:
                                    {
                                        MenuItemView.BindActionToMenu(base.gameObject, "Right", base.DataContext.IsTouch, new Action(this.OnPreviousWorld));
                                        break;
                                    }
                                case WorldTransitionArrow.Direction.Down:
                                    {
                                        MenuItemView.BindActionToMenu(base.gameObject, "Down", base.DataContext.IsTouch, new Action(this.OnPreviousWorld));
                                        break;
                                    }
                                case WorldTransitionArrow.Direction.Up:
                                    {
                                        MenuItemView.BindActionToMenu(base.gameObject, "Up", base.DataContext.IsTouch, new Action(this.OnPreviousWorld));
                                        break;
                                    }
                            }
                            break;
                        }
                    }
                }
                // A forward binding needs an index below 11 and the last level in the world's list
                // cleared; at index 11, for example, no forward arrow is bound even when that
                // level is cleared.
                if (base.DataContext.SelectedWorldIndex < 11 && base.DataContext.IsCleared(base.DataContext.SelectedWorld.Levels[base.DataContext.SelectedWorld.Levels.Length - 1].Id))
                {
                    WorldTransitionArrow[] worldTransitionArrows = base.DataContext.SelectedWorld.WorldTransitionArrows;
                    for (int j = 0; j < worldTransitionArrows.Length; j++)
                    {
                        WorldTransitionArrow worldTransitionArrow = worldTransitionArrows[j];
                        // As with the backward arrows, the first forward arrow found is bound to
                        // OnNextWorld and the loop stops.
                        if (worldTransitionArrow.LeadsToNextWorld)
                        {
                            switch (worldTransitionArrow.Orientation)
                            {
                                case WorldTransitionArrow.Direction.Left:
                                    {
                                        MenuItemView.BindActionToMenu(base.gameObject, "Back", base.DataContext.IsTouch, new Action(this.OnNextWorld));
                                        break;
                                    }
                                case WorldTransitionArrow.Direction.Right:
                                    {
                                        MenuItemView.BindActionToMenu(base.gameObject, "Right", base.DataContext.IsTouch, new Action(this.OnNextWorld));
                                        break;
                                    }
                                case WorldTransitionArrow.Direction.Down:
                                    {
                                        MenuItemView.BindActionToMenu(base.gameObject, "Down", base.DataContext.IsTouch, new Action(this.OnNextWorld));
                                        break;
                                    }
                                case WorldTransitionArrow.Direction.Up:
                                    {
                                        MenuItemView.BindActionToMenu(base.gameObject, "Up", base.DataContext.IsTouch, new Action(this.OnNextWorld));
                                        break;
                                    }
                            }
                            break;
                        }
                    }
                }
            }
        }
    }
}
