/*
 * Popup menu for an options state that, each frame after the base update, calls
 * ResourceLoader.UnloadUnusedResources whenever the state's IsComplete flag changes in either
 * direction.
 */
namespace Bellalin.Unity.Assets.Games
{
    using Bellalin.Unity.Assets.Games.States;
    public class OptionsMenuView : PopupMenu
    {
        public OptionsMenuView()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        private bool isComplete = false;
        public override void Update()
        {
            base.Update();
            if (this.isComplete != this.DataContext.IsComplete)
            {
                this.isComplete = this.DataContext.IsComplete;
                ResourceLoader.UnloadUnusedResources();
            }
        }
    }
}
