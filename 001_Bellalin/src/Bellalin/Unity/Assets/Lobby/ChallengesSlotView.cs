/*
 * Shows the challenges lobby slot in two parts: active challenges are instantiated once under
 * their own parent during OnInitialize, while completed challenges are the scrollable entries that
 * the ScrollableSlotView base fills through the overridden hooks. The data context supplies the
 * counts, the offset and the arrow visibility. The layout mode picks between the portrait and
 * landscape prefab for both lists. The back prompt is registered with ChallengesView on initialize
 * and unregistered in SoftDestroy, so the two must stay paired.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Bellalin.Unity.Assets.UI.ModernUI;
using Bellalin.Unity.Assets.Challenges;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Challenges;


namespace Bellalin.Unity.Assets.Lobby
{
    public class ChallengesSlotView : ScrollableSlotView<ChallengesSlot>
    {
        public GameObject QuestPrefab;
        public GameObject QuestPortraitPrefab;

        [Header("Links")]
        public GameObject ActiveQuestsHeader;
        public Transform ActiveQuestsParent;

        public GameObject CompletedQuestsHeader;
        public Transform CompletedQuestsParent;
        public TMP_Text Header;

        public TMP_Text ActiveSubheaderText;
        public TMP_Text CompletedSubheaderText;
        public TMP_Text BackOptionText;

        public override void SoftDestroy()
        {
            // This null check mirrors OnInitialize, which registers the back prompt only when the
            // text is assigned.
            if(BackOptionText != null)
            {
                ChallengesView.UnregisterButtons(BackOptionText.gameObject);
            }
        }

        protected override void OnInitialize()
        {
            MenuItemView.ClearGlobalButton("Back");
            MenuItemView.ClearGlobalButton("Right");

            // Each header and its container are hidden when their list is empty. For example, zero
            // active challenges hides ActiveQuestsHeader and ActiveQuestsParent, and no rows are
            // created.
            ActiveQuestsHeader.SetActive((DataContext.ActiveChallenges.Length > 0));
            ActiveQuestsParent.gameObject.SetActive((DataContext.ActiveChallenges.Length > 0));
            for (int i = 0; i < DataContext.ActiveChallenges.Length; i++)
            {
                CreateQuest(DataContext.ActiveChallenges[i], ActiveQuestsParent);
            }

            CompletedQuestsHeader.SetActive((DataContext.NumberOfCompletedChallenges > 0));
            CompletedQuestsParent.gameObject.SetActive((DataContext.NumberOfCompletedChallenges > 0));
            Header.text = Strings.Localize(StringId.TASKS, new object[0]);

            ActiveSubheaderText.text = Strings.Localize(StringId.ACTIVE_TASKS, new object[0]);
            CompletedSubheaderText.text = Strings.Localize(StringId.COMPLETED_TASKS, new object[0]);
            if(BackOptionText != null)
            {
                BackOptionText.text = Strings.Localize(StringId.GENERIC_GENERAL_INSTRUCTIONS_EXIT_FORMAT, DataContext.Controller.PlatformInputType, DataContext.Profile.PlatformServicesType);
                ChallengesView.RegisterButtons(new GameObject[] { BackOptionText.gameObject }, new ActionType[] { ActionType.menu_back });
            }
            base.OnInitialize();
        }

        protected override bool ShouldShowUpArrow()
        {
            return DataContext.ShowUpArrow;
        }

        protected override bool ShouldShowDownArrow()
        {
            return DataContext.ShowDownArrow;
        }

        /// <summary>
        /// Must agree with GetEntryPrefab: both check portrait mode, so the height used for
        /// scrolling is the preferred height of the prefab that is actually instantiated.
        /// </summary>
        protected override float GetEntryHeight()
        {
            return LayoutManager.Instance.IsInPortraitMode() ? QuestPortraitPrefab.GetComponent<LayoutElement>().preferredHeight : QuestPrefab.GetComponent<LayoutElement>().preferredHeight;
        }

        /// <summary>
        /// Only completed challenges scroll; active ones are not counted here because CreateQuest
        /// places them outside the scrolled entries.
        /// </summary>
        protected override int GetNumberOfEntries()
        {
            return DataContext.NumberOfCompletedChallenges;
        }

        protected override int GetEntryIndex()
        {
            return DataContext.Offset;
        }

        protected override GameObject GetEntryPrefab()
        {
            return LayoutManager.Instance.IsInPortraitMode() ? QuestPortraitPrefab : QuestPrefab;
        }

        protected override void SetEntryData(GameObject entry, int entryNumber)
        {
        // Walks CompletedChallenges in order to the item at entryNumber, counting from zero; for
        // example, entryNumber 2 stops on the third challenge. If the sequence has fewer items,
        // challengeToSetUp stays null and that null is what SetQuestInformation receives.
        ChallengesSlotQuestView questView = entry.GetComponent<ChallengesSlotQuestView>();

        int challengeCounter = 0;
        Challenge challengeToSetUp = null;
        foreach(Challenge completedChallenge in DataContext.CompletedChallenges)
        {
            if(challengeCounter == entryNumber)
            {
                challengeToSetUp = completedChallenge;
                break;
            }
            challengeCounter++;
        }
        questView.SetQuestInformation(challengeToSetUp);
        }


        void CreateQuest(Challenge questToCreate, Transform parent)
        {
            // Uses the same layout-dependent prefab as the scrolled entries. Parenting with
            // worldPositionStays false and then resetting position, rotation and scale places the
            // row at the parent's origin at unit size, whatever the prefab's own transform is.
            ChallengesSlotQuestView questView = Instantiate(GetEntryPrefab()).GetComponent<ChallengesSlotQuestView>();
            questView.transform.SetParent(parent, false);
            questView.transform.localPosition = Vector3.zero;
            questView.transform.localRotation = Quaternion.identity;
            questView.transform.localScale = Vector3.one;
            questView.SetQuestInformation(questToCreate);
        }
    }
}
