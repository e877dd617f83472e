using UnityEngine;

namespace Bellalin.Unity.Assets
{
    /// <summary>
    /// Unity's Start calls ViewFactory.Initialize and then pre-builds a pool for each non-null
    /// prefab, treating each prefab's array index as its ViewType value.
    /// </summary>
    public class ViewPoolRootManager : MonoBehaviour
    {
        public GameObject[] Prefabs;

        public ViewPoolRootManager()
        {
        }

        private void Start()
        {
            ViewFactory.Initialize();

            for (int i = 0; i < this.Prefabs.Length; i++)
            {
                if (this.Prefabs[i] == null)
                {
                    continue;
                }

                ViewFactory.TryToCreateViewPool(i, this.Prefabs[i]);
            }
        }
    }
}
