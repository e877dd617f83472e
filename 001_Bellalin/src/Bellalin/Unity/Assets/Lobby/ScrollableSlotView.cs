using System.Collections.Generic;
using Bellalin.Common.Models.Lobby;
using UnityEngine;

namespace Bellalin.Unity.Assets.Lobby
{
    /// <summary>
    /// A slot view showing a scrolling list: VisibleEntries rows made from the entry prefab, one
    /// entry height apart, filled from the slot's entry index on. The rows are refilled whenever
    /// that index or the number of entries changes, and the up and down arrows follow the slot.
    /// </summary>
    public abstract class ScrollableSlotView<T> : SlotViewBase<T> where T : class, ILobbySlot
    {
        /// <summary>
        /// Rows on screen at once (the slots keep their last four entries on screen)
        /// </summary>
        public int VisibleEntries = 4;

        [Header("Scrolling")]
        public Transform EntriesParent;
        public GameObject UpArrow;
        public GameObject DownArrow;
        public GameObject LeftArrow;
        public GameObject RightArrow;

        private readonly List<GameObject> rows = new List<GameObject>();
        private int shownEntryIndex = -1;
        private int shownNumberOfEntries = -1;

        protected abstract bool ShouldShowUpArrow();

        protected abstract bool ShouldShowDownArrow();

        protected abstract float GetEntryHeight();

        protected abstract int GetNumberOfEntries();

        protected abstract int GetEntryIndex();

        protected abstract GameObject GetEntryPrefab();

        protected abstract void SetEntryData(GameObject entry, int entryNumber);

        protected override void OnInitialize()
        {
            Transform parent = this.EntriesParent != null ? this.EntriesParent : this.transform;
            float height = this.GetEntryHeight();
            while (this.rows.Count < this.VisibleEntries)
            {
                GameObject row = Instantiate(this.GetEntryPrefab());
                row.transform.SetParent(parent, false);
                row.transform.localPosition = new Vector3(0f, -height * this.rows.Count, 0f);
                row.transform.localScale = Vector3.one;
                this.rows.Add(row);
            }

            this.shownEntryIndex = -1;
            this.shownNumberOfEntries = -1;
            this.Refresh();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            this.Refresh();
        }

        private void Refresh()
        {
            if (this.UpArrow != null)
            {
                this.UpArrow.SetActive(this.ShouldShowUpArrow());
            }

            if (this.DownArrow != null)
            {
                this.DownArrow.SetActive(this.ShouldShowDownArrow());
            }

            int entryIndex = this.GetEntryIndex();
            int numberOfEntries = this.GetNumberOfEntries();
            if (entryIndex == this.shownEntryIndex && numberOfEntries == this.shownNumberOfEntries)
            {
                return;
            }

            this.shownEntryIndex = entryIndex;
            this.shownNumberOfEntries = numberOfEntries;
            for (int i = 0; i < this.rows.Count; i++)
            {
                int entryNumber = entryIndex + i;
                bool hasEntry = entryNumber >= 0 && entryNumber < numberOfEntries;
                this.rows[i].SetActive(hasEntry);
                if (hasEntry)
                {
                    this.SetEntryData(this.rows[i], entryNumber);
                }
            }
        }
    }
}
