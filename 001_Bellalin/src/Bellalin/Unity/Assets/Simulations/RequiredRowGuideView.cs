using Bellalin.Common.Models.Simulations;
using Bellalin.Unity.Assets.BoardPieces;
using UnityEngine;

namespace Bellalin.Unity.Assets.Simulations
{
    /// <summary>
    /// Draws the marathon glass across the board: a copy of the shared Glass object, shown while
    /// the guide is visible and placed at the guide's drawn row from the top of the board.
    /// </summary>
    public class RequiredRowGuideView : ViewBase<IRequiredRowGuide>
    {
        /// <summary>
        /// The glass every board copies, made once by GameView from its sprite and material.
        /// </summary>
        public static GameObject Glass;

        private GameObject glass;

        /// <summary>
        /// An inactive object drawing the sprite with the material, kept as the template for the
        /// boards' glasses.
        /// </summary>
        public static GameObject CreateGlass(Sprite sprite, Material material)
        {
            var glass = new GameObject("Glass");
            var renderer = glass.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            renderer.material = material;
            glass.SetActive(false);
            return glass;
        }

        protected override void OnInitialize()
        {
            this.SupportsReset = true;
            if (this.glass == null && Glass != null)
            {
                this.glass = (GameObject)Instantiate(Glass);
                this.glass.transform.SetParent(this.transform, false);
            }
            this.Refresh();
        }

        public void Update()
        {
            if (this.DataContext != null && !this.IsDestroyed)
            {
                this.Refresh();
            }
        }

        public override void SoftDestroyChildren()
        {
            if (this.glass != null)
            {
                this.glass.SetActive(false);
            }
            base.SoftDestroyChildren();
        }

        private void Refresh()
        {
            if (this.glass == null)
            {
                return;
            }
            bool isVisible = this.DataContext.IsVisible;
            if (this.glass.activeSelf != isVisible)
            {
                this.glass.SetActive(isVisible);
            }
            if (isVisible)
            {
                Vector3 position = this.glass.transform.localPosition;
                this.glass.transform.localPosition = new Vector3(position.x, -this.DataContext.Y * BlockView.CellSize, position.z);
            }
        }
    }
}
