/*
 * Builds a vertical list of MenuItemView clones, one per command in the menu state's Options, plus
 * an optional back button, and keeps focus in step with the state's selected index. OnInitialize
 * clones and labels the template for each option and initializes each clone with its command. Then
 * Update compares the cached index with the state's index every frame, and UpdateSelection moves
 * focus and, when enabled, mutes colours while nothing is selected.
 */
namespace Bellalin.Unity.Assets.Games
{
    using UnityEngine;
    using Common.Models.Games.States;
    using Common.Models.Commands;
    using Bellalin.Unity.Assets.Resources;
    using Bellalin.Common.Models.Games;

    public class MenuViewBase<T> : ViewBase<T>
        where T : MenuGameStateBase
    {
        public bool MuteColorWhenNotSelected;
        public Vector3 PressedOptionOffset;
        public Vector3 SelectedOptionOffset;

        /// <summary>
        /// Indexed like DataContext.Options; RefreshCommands relies on the count being unchanged
        /// since OnInitialize.
        /// </summary>
        private MenuItemView[] options;
        private MenuItemView backView;
        /// <summary>
        /// -1 means no selection; starting there makes the first Update focus the state's initial
        /// choice.
        /// </summary>
        private int selectedOptionIndex = -1;

        

        public virtual void Update()
        {
            if (this.selectedOptionIndex != this.DataContext.SelectedOptionsIndex)
            {
                this.UpdateSelection();
            }            
        }

        protected override void OnInitialize()
        {
            Transform menuPool = base.gameObject.transform.Find("Menu");
            GameObject menuItem = menuPool.transform.Find("MenuItem").gameObject;
            MenuItemView menuItemView = menuItem.GetComponent<MenuItemView>();

            options = new MenuItemView[this.DataContext.Options.Length];
            for (var i = 0; i < this.DataContext.Options.Length; i++)
            {
                // Clone i sits DistanceBetweenMenuItems times i below the template; with spacing 1
                // and template y 0, the items land at 0, -1 and -2.
                GameObject option = (GameObject)GameObject.Instantiate(menuItem, Vector3.zero, Quaternion.identity);
                option.transform.SetParent(menuPool, false);
                Vector3 pos = menuItem.transform.localPosition;
                pos.y -= i * menuItemView.DistanceBetweenMenuItems;
                option.transform.localPosition = pos;

                option.GetComponent<TMPro.TextMeshPro>().text = this.GetLabelFor(this.DataContext.Options[i]);

                MenuItemView itemView = option.GetComponent<MenuItemView>();
                // The offsets come from this view's fields and replace the item's own defaults.
                itemView.PressedOptionOffset = PressedOptionOffset;
                itemView.SelectedOptionOffset = SelectedOptionOffset;
                itemView.Initialize(this.DataContext.Options[i]);


                this.options[i] = itemView;
            }

            ICommand backCommand = DataContext.Back;
            Transform back = base.gameObject.transform.Find("Back");
            // The back button is wired only when the state has a Back command and the view has a
            // Back child, and it receives only the pressed offset.
            if (backCommand != null && back != null)
            {
                Transform backButton = back.transform.Find("BackButton");
                backView = backButton.GetComponent<MenuItemView>();
                backView.PressedOptionOffset = PressedOptionOffset;
                backView.Initialize(backCommand);
            }

            // The template is hidden only after cloning, so the clones stay shown and the template
            // does not.
            menuItem.SetActive(false);

            // Applies the initial selection right away.
            this.Update();
        }

        protected void RefreshCommands()
        {
            for (var i = 0; i < this.DataContext.Options.Length; i++)
            {
                this.options[i].gameObject.GetComponent<TMPro.TextMeshPro>().text = this.GetLabelFor(this.DataContext.Options[i]);
            }
        }

        protected virtual string GetLabelFor(ICommand command)
        {
            return Strings.Localize(command.Id);
        }

        private void UpdateSelection()
        {
            if (this.selectedOptionIndex >= 0)
            {
                this.options[this.selectedOptionIndex].HasFocus = false;
            }

            // Muting applies while nothing is selected, and it is pushed to the items only when
            // that changes; for example, an index change from -1 to 2 unmutes every item.
            bool displayTransparent = MuteColorWhenNotSelected && -1 == this.selectedOptionIndex;
            this.selectedOptionIndex = this.DataContext.SelectedOptionsIndex;
            bool newTransparency = MuteColorWhenNotSelected && -1 == this.selectedOptionIndex;
            if (this.selectedOptionIndex >= 0)
            {
                this.options[this.selectedOptionIndex].HasFocus = true;
            }

            if (newTransparency != displayTransparent)
            {
                foreach (MenuItemView o in options)
                {
                    o.ShouldMuteColor = newTransparency;
                }
                displayTransparent = newTransparency;
            }        
        }
    }
}
