/*
 * Passes each call unchanged to the GameObjectPlus helper of the same name, so the layer changes
 * can be written as calls on the GameObject itself; nothing is stored here.
 */
using UnityEngine;

namespace Bellalin.Unity.Assets
{
    /// <summary>
    /// The GameObjectPlus layer helpers as extension methods on GameObject.
    /// </summary>
    public static class GameObjectExtensions
    {
        public static void SetLayerRecursively(this GameObject gameObject, string layerName)
        {
            GameObjectPlus.SetLayerRecursively(gameObject, layerName);
        }

        public static void SetLayerRecursively(this GameObject gameObject, int layer)
        {
            GameObjectPlus.SetLayerRecursively(gameObject, layer);
        }

        /// <summary>
        /// With updateCanvas left false, only renderers change sorting layer and canvases keep
        /// theirs.
        /// </summary>
        public static void SetSortLayerRecursively(this GameObject gameObject, string sortingLayerName, bool updateCanvas = false)
        {
            GameObjectPlus.SetSortLayerRecursively(gameObject, sortingLayerName, updateCanvas);
        }
    }
}
