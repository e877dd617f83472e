/*
 * Shows a scrollable list of medals with the earned ones first. OnInitialize splits medal
 * positions into earned and unearned index lists using each medal's stat count. SetEntryData then
 * maps a scroll entry number onto those lists before handing the medal and its count to a
 * MedalStatEntry. Counts, offset and arrow visibility come from the data context; the prefab and
 * row height come from the layout mode. The back control is registered after base initialization
 * and unregistered in SoftDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using System.Collections.Generic;
using Bellalin.Common.Models.Medals;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Input;
using Bellalin.Unity.Assets.Layout;

namespace Bellalin.Unity.Assets.Lobby
{

	public class EarnedMedalsSlotView : ScrollableSlotView<Bellalin.Common.Models.Lobby.EarnedMedalsSlot>
	{
        public GameObject MedalPrefab;
        public GameObject MedalPortraitPrefab;

        [Header("Links")]
		public TMP_Text Header;
        public TMP_Text BackOption;
        public GameObject BackButton;

        /// <summary>
        /// These hold positions into DataContext.Medals, kept in their original order within each
        /// group; together they cover every medal once.
        /// </summary>
        private List<int> earnedMedalsIndexes;
        private List<int> unearnedMedalsIndexes;


        public override void SoftDestroy()
        {
            base.SoftDestroy();          
            if(BackButton != null || BackOption != null)
            {
                // Unregisters the same object that OnInitialize registered: BackButton when it is
                // set, otherwise BackOption's game object.
                ChallengesView.UnregisterButtons(BackButton ?? BackOption.gameObject);
            }
        }



    protected override void OnInitialize()
		{
            Header.text = Strings.Localize(DataContext.Title, new object[0]);
            if(BackOption != null)
            {
                BackOption.text = Strings.Localize(StringId.GENERIC_GENERAL_INSTRUCTIONS_EXIT_FORMAT, DataContext.Controller.PlatformInputType, DataContext.Profile.PlatformServicesType);
            }
            earnedMedalsIndexes = new List<int>();
            unearnedMedalsIndexes = new List<int>();
            for(int i = 0; i < DataContext.Medals.Length; i++)
			{
                var medal = DataContext.Medals[i];
                // A medal counts as earned when its stat is above zero; a count of zero or less
                // places it in the unearned list.
                var timesEarned = DataContext.Stats.Get(MedalMaker.GetStatForMedal(medal));
                if(timesEarned > 0)
				{
                    earnedMedalsIndexes.Add(i);
				} else
				{
                    unearnedMedalsIndexes.Add(i);
				}
                
			}
            base.OnInitialize();
            if(BackButton != null || BackOption != null)
            {
                ChallengesView.RegisterButtons(new GameObject[] { BackButton ?? BackOption.gameObject }, new ActionType[] { ActionType.menu_back });
            }
            // The condensed layout pulls the scroll arrows in to 40 units from each side by
            // rewriting only the x of their anchored positions.
            if(DataContext.ShouldCondense && LeftArrow != null)
			{
                var leftRect = LeftArrow.GetComponent<RectTransform>();
                var leftPosition = leftRect.anchoredPosition;
                leftPosition.x = 40f;
                leftRect.anchoredPosition = leftPosition;

                var rightRect = RightArrow.GetComponent<RectTransform>();
                var rightPosition = rightRect.anchoredPosition;
                rightPosition.x = -40f;
                rightRect.anchoredPosition = rightPosition;
			}
        }

        protected override bool ShouldShowUpArrow()
        {
            return DataContext.ShowUpArrow;
        }

        protected override bool ShouldShowDownArrow()
        {
            return DataContext.ShowDownArrow;
        }

        protected override float GetEntryHeight()
        {
            return LayoutManager.Instance.IsInPortraitMode() ? MedalPortraitPrefab.GetComponent<LayoutElement>().preferredHeight : MedalPrefab.GetComponent<LayoutElement>().preferredHeight;
        }

        protected override int GetNumberOfEntries()
        {
            return DataContext.Medals.Length;
        }

        protected override int GetEntryIndex()
        {
            return (int)DataContext.Offset;
        }

        protected override GameObject GetEntryPrefab()
        {
            return LayoutManager.Instance.IsInPortraitMode() ? MedalPortraitPrefab : MedalPrefab;
        }

        protected override void SetEntryData(GameObject entry, int entryNumber)
        {
            var medalStatEntry = entry.GetComponent<MedalStatEntry>();
            int medalIndex;
            // Entry numbers below the earned count read the earned list; the rest are offset into
            // the unearned list. For example, counts [0, 2, 0, 1] give earned [1, 3] and unearned
            // [0, 2], so entry 2 becomes 2 - 2 = 0 in the unearned list and shows medal 0.
            if(entryNumber < earnedMedalsIndexes.Count)
			{
                medalIndex = earnedMedalsIndexes[entryNumber];
			} else
			{
                medalIndex = unearnedMedalsIndexes[entryNumber - earnedMedalsIndexes.Count];
			}

            medalStatEntry.CreateMedalEntry(DataContext.Medals[medalIndex], DataContext.Stats.Get(MedalMaker.GetStatForMedal(DataContext.Medals[medalIndex])));
        }
    }
}
