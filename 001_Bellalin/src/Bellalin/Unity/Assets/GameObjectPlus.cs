using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
    /// <summary>
    /// A game object with helpers for the whole tree under it: opacity, layers and sorting layers.
    /// Opacity multiplies each sprite's and graphic's own alpha, remembered the first time that
    /// renderer is seen, so setting 1 again restores the original look. A value type: a field
    /// never assigned holds no object.
    /// </summary>
    public struct GameObjectPlus
    {
        private readonly Dictionary<Component, float> baseAlphas = new Dictionary<Component, float>();

        public GameObjectPlus(GameObject gameObject)
        {
            this.GameObject = gameObject;
        }

        public GameObject GameObject { get; private set; }

        /// <summary>
        /// The TextMeshPro text on the object itself.
        /// </summary>
        public TextMeshPro TextMeshPro
        {
            get { return this.GameObject.GetComponent<TextMeshPro>(); }
        }

        /// <summary>
        /// Sets the opacity of every sprite and graphic under the object (0 transparent, 1 as
        /// authored).
        /// </summary>
        public void SetOpacity(float opacity)
        {
            if (this.GameObject == null)
            {
                return;
            }

            foreach (SpriteRenderer sprite in this.GameObject.GetComponentsInChildren<SpriteRenderer>(true))
            {
                Color color = sprite.color;
                color.a = this.GetBaseAlpha(sprite, color.a) * opacity;
                sprite.color = color;
            }

            foreach (UnityEngine.UI.Graphic graphic in this.GameObject.GetComponentsInChildren<UnityEngine.UI.Graphic>(true))
            {
                Color color = graphic.color;
                color.a = this.GetBaseAlpha(graphic, color.a) * opacity;
                graphic.color = color;
            }
        }

        /// <summary>
        /// Lets go of the object, e.g. once it has been destroyed.
        /// </summary>
        public void Nullify()
        {
            this.GameObject = null;
            this.baseAlphas?.Clear();
        }

        public static void SetLayerRecursively(GameObject gameObject, string layerName)
        {
            SetLayerRecursively(gameObject, LayerMask.NameToLayer(layerName));
        }

        public static void SetLayerRecursively(GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                SetLayerRecursively(child.gameObject, layer);
            }
        }

        /// <summary>
        /// Puts every renderer under the object on the named sorting layer; with updateCanvas the
        /// canvases too.
        /// </summary>
        public static void SetSortLayerRecursively(GameObject gameObject, string sortingLayerName, bool updateCanvas = false)
        {
            int sortingLayerId = SortingLayer.NameToID(sortingLayerName);
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingLayerID = sortingLayerId;
            }

            if (updateCanvas)
            {
                foreach (Canvas canvas in gameObject.GetComponentsInChildren<Canvas>(true))
                {
                    canvas.sortingLayerID = sortingLayerId;
                }
            }
        }

        private float GetBaseAlpha(Component component, float currentAlpha)
        {
            float alpha;
            if (!this.baseAlphas.TryGetValue(component, out alpha))
            {
                alpha = currentAlpha;
                this.baseAlphas[component] = alpha;
            }

            return alpha;
        }
    }
}
