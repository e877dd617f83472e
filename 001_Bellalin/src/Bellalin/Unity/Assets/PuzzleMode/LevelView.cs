using Bellalin.Common.Models.Games.States;
using Bellalin.Unity.Assets.UI.ModernUI;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.PuzzleMode
{
    /// <summary>
    /// One level marker on the overworld map: its platform sprite shows whether the level is
    /// cleared (in the platforms of the world shown), the child "Label" shows the level's number,
    /// and the marker is enlarged while it is the latest level to play.
    /// </summary>
    public class LevelView : ViewBase<Overworld>
    {
        /// <summary>
        /// How much larger the latest level's marker is drawn
        /// </summary>
        private const float LatestLevelScale = 1.2f;

        /// <summary>
        /// The map the marker is on
        /// </summary>
        public LevelsView Container { get; set; }

        public int LevelId { get; set; }

        /// <summary>
        /// The id the level's progress is kept under, or -1 to use LevelId
        /// </summary>
        public int LevelIdOverride { get; set; }

        private SpriteRenderer platform;
        private TextMeshPro label;

        private int LevelIdWithOverride
        {
            get { return this.LevelIdOverride == -1 ? this.LevelId : this.LevelIdOverride; }
        }

        protected override void OnInitialize()
        {
            this.SupportsReset = true;
            this.platform = this.GetComponent<SpriteRenderer>();
            Transform labelChild = this.transform.FindChild("Label");
            this.label = labelChild != null ? labelChild.GetComponent<TextMeshPro>() : null;
        }

        public void Update()
        {
            if (this.DataContext == null || this.IsDestroyed)
            {
                return;
            }

            // Levels are numbered from 1 within a world: id 1204 is level 5.
            if (this.label != null)
            {
                this.label.text = ((this.LevelId % 100) + 1).ToString();
            }

            int worldIndex = this.DataContext.SelectedWorld.Index;
            Sprite[] platforms = this.DataContext.IsCleared(this.LevelIdWithOverride) ? Atlases.Instance.ClearedPlatforms : Atlases.Instance.NormalPlatforms;
            if (this.platform != null && platforms != null && worldIndex < platforms.Length)
            {
                this.platform.sprite = platforms[worldIndex];
            }

            float scale = this.DataContext.IsLatestLevel(this.LevelIdWithOverride) ? LatestLevelScale : 1f;
            this.transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
