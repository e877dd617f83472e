using UnityEngine;
namespace Bellalin.Unity.Assets
{
    /// <summary>
    /// A fixed ring of pre-built, inactive copies of one prefab, all parented under the view pool
    /// root. GetNext scans round-robin from just after the last slot it returned and picks the
    /// first inactive object. When every slot is active it returns an unpooled clone instead, so
    /// the ring never grows.
    /// </summary>
    internal class ViewPool
    {
        private GameObject[] pool;
        private int index;
        private string debugString;

        public ViewPool(int size, GameObject prefab)
        {
            this.pool = new GameObject[size];
            this.index = 0;
            this.debugString = prefab.ToString();

            for (int i = 0; i < size; i++)
            {
                this.pool[i] = (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                this.pool[i].SetActive(false);
                this.pool[i].transform.SetParent(ViewFactory.ViewPoolRoot, false);
                this.pool[i].transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// The returned object is still inactive and parented under the pool root; the caller
        /// reparents and activates it.
        /// </summary>
        public GameObject GetNext()
        {
            if (this.pool.Length == 0)
            {
                return null;
            }

            int trials = this.pool.Length;

            do
            {
                this.index++;

                if (this.index >= this.pool.Length)
                {
                    this.index = 0;
                }

                trials--;

                // Size 3 with all active and index 0: the scan visits 1, 2 and 0 with trials 2, 1
                // and 0, then 1 makes trials -1 and a clone is returned.
                if (trials < 0)
                {
                    // The clone copies slot 0 in its current state and is not stored, so it is
                    // never reused.
                    return (GameObject)Object.Instantiate(this.pool[0], Vector3.zero, Quaternion.identity); 
                }
            }
            while (this.pool[this.index].activeSelf == true);

            return this.pool[this.index];
        }
    }
}
