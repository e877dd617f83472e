/*
 * Displays one game mode's scoreboard from a Scoreboard data context. A fixed pool of six row
 * views is created once, and each frame OnUpdate compares the data's state, board type, selected
 * score and board index against cached copies. When any of these differ, or after the view is
 * re-enabled, UpdateVisual rebuilds the display, sliding boards with TransitionAnimation when the
 * board index changes. Otherwise, the rows are refreshed only when profile pictures or player
 * profiles change. Animation key events call BoardMidFlip and DisableBoardArrows during the
 * board-type flip tweens, and prompts and arrows are registered with ChallengesView on initialize
 * and unregistered in SoftDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Bellalin.Unity.Assets.UI.ModernUI;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Stats;
using Bellalin.Unity.Assets.Challenges;
using Bellalin.Unity.Assets.Leaderboards;
using Bellalin.Unity.Assets.Resources;
using DG.Tweening;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;

namespace Bellalin.Unity.Assets.Lobby
{
    public class LeaderboardSlotView : SlotViewBase<Scoreboard>
    {
        /// <summary>
        /// This is the size of the entries pool; scores beyond the sixth are never given a row.
        /// </summary>
        private const int MAX_NUMBER_SHOWN = 6;
        /// <summary>
        /// Holds the profile picture id last shown for each score index, or 0 when the row has no
        /// picture or lies past the pool; OnUpdate compares it to spot new pictures.
        /// </summary>
        private List<uint> pictureIds = new List<uint>();
        private const string TEXT_CHILD_NAME = "Label";
        private ArcadeLeaderboardEntry[] entries = new ArcadeLeaderboardEntry[MAX_NUMBER_SHOWN];

        [Header("Animations")]
        public string BoardFlipPreId;
        public string BoardFlipPostId;

        [Header("Prefabs")]
        public GameObject LeaderboardEntryPrefab;
        public GameObject PendingPrefab;
        public GameObject ErrorPrefab;
        public GameObject NoResultsPrefab;

        [Header("Links")]
        public GameObject LeaderboardObj;
        public TMP_Text HeaderText;
        public TMP_Text SubheaderText;
        public GameObject ModifiersObj;
        public TMP_Text ModifiersText;
        public TMP_Text BackText;
        public TMP_Text SelectText;
        public TMP_Text ChangeBoardText;
        public Transform ObjParent;
        public GameObject ChangeBoardArrows;
        public GameObject LeftArrow;
        public GameObject RightArrow;

        [Header("Multiple Scoreboard Ids Transition")]
        public UIPanelAnimation TransitionAnimation;

        /// <summary>
        /// These are cached copies of the data context values last rendered; OnUpdate redraws when
        /// any of them differs from the current data.
        /// </summary>
        private ScoreboardResultState? previousScoreboardState;
        private ScoreboardType? leaderboardType;
        private int? selectedScoreIndex;
        private int? selectedScoreboardIndex;
        private AnimateBlock pendingObj;
        private AnimateBlock errorObj;
        private AnimateBlock noResultsObj;

        /// <summary>
        /// Set when the component is enabled, so the next OnUpdate redraws even if none of the
        /// cached values changed.
        /// </summary>
        private bool isDirty;

        public override void SoftDestroy()
        {
            ChallengesView.UnregisterArrows(null, null, RightArrow, LeftArrow);
            ChallengesView.UnregisterButtons(BackText.gameObject, SelectText.gameObject, ChangeBoardText.transform.parent.gameObject);
        }


        protected override void OnInitialize()
        {
            HeaderText.text = Strings.Localize(DataContext.CurrentMode, new object[0]);
            SubheaderText.text = Strings.Localize(DataContext.SelectedScoreboardType.ToStringId(), new object[0]);
            string selectBackPrefix = Strings.Localize(StringId.GENERIC_GENERAL_INSTRUCTIONS_EXIT_FORMAT, DataContext.Controller.PlatformInputType, DataContext.Profile.PlatformServicesType);
            if (PlatformServicesView.Instance.GameServiceSettings.AllowRemotePlayerProfileViewing)
            {
                BackText.text = Strings.Localize(StringId.ARCADE_LEADERBOARD_GO_TO_PROFILE_FORMAT, DataContext.Controller.PlatformInputType, DataContext.Profile.PlatformServicesType);
                SelectText.text = selectBackPrefix;
                ChallengesView.RegisterButtons(new GameObject[]
                {
                        BackText.gameObject,
                        SelectText.gameObject
                }, new ActionType[]
                {
                        ActionType.menu_reset,
                        ActionType.menu_back
                });
            }
            else
            {
                BackText.text = selectBackPrefix;
                SelectText.text = string.Empty;
                ChallengesView.RegisterButtons(new GameObject[]
                {
                    BackText.gameObject
                }, new ActionType[]
                {
                    ActionType.menu_back
                });
            }
            ChangeBoardText.text = Strings.Localize(StringId.GENERIC_CHANGE_MENU_FORMAT, DataContext.Controller.PlatformInputType, DataContext.Profile.PlatformServicesType);
            leaderboardType = DataContext.SelectedScoreboardType;
            // Clearing the cached state guarantees that the first OnUpdate redraws. Board index
            // and type are copied from the data, so that first redraw runs without the slide or
            // flip animations.
            previousScoreboardState = null;
            selectedScoreIndex = null;
            selectedScoreboardIndex = DataContext.SelectedScoreboardIndex;
            pictureIds.Clear();
            // Rows are created only once and kept across initializations; each start hides them
            // all until UpdateLeaderboard shows the ones that have scores.
            for (int i = 0; i < entries.Length; i++)
            {
                if(entries[i] == null)
                {
                    entries[i] = Instantiate(LeaderboardEntryPrefab).GetComponent<ArcadeLeaderboardEntry>();
                    entries[i].transform.SetParent(LeaderboardObj.transform);
                    entries[i].transform.localScale = Vector3.one;
                }
                entries[i].gameObject.SetActive(false);
            }
            isDirty = false;
            ChallengesView.RegisterArrows(null, null, RightArrow, LeftArrow);
            ChallengesView.RegisterButtons(new GameObject[]
            {
                ChangeBoardText.transform.parent.gameObject
            }, new ActionType[]
            {
                ActionType.secondary_input
            });
            // The condensed layout moves the board arrows in to 40 units from each side, changing
            // only the x of their anchored positions.
            if(DataContext.ShouldCondense)
            {
                var leftArrowRect = LeftArrow.GetComponent<RectTransform>();
                var leftPosition = leftArrowRect.anchoredPosition;
                leftPosition.x = 40f;
                leftArrowRect.anchoredPosition = leftPosition;

                var rightRect = RightArrow.GetComponent<RectTransform>();
                var rightPosition = rightRect.anchoredPosition;
                rightPosition.x = -40f;
                rightRect.anchoredPosition = rightPosition;
            }
        }

        private void OnEnable()
        {
            isDirty = true;
        }

        public void OnDisable()
        {
            // Kills the tweens still running on this view and its arrows without completing them,
            // so none of them keeps running while the view is disabled.
            transform.DOKill(false);
            LeftArrow.transform.DOKill(false);
            RightArrow.transform.DOKill(false);
        }

        // animation key event
        public void BoardMidFlip()
        {
            // Reached partway through the pre-flip tween, after UpdateVisual wrote the old board
            // type. The subheader therefore switches to the new type while the board is turned,
            // and then the post-flip tween starts.
            SubheaderText.text = Strings.Localize(DataContext.SelectedScoreboardType.ToStringId(), new object[0]);
            DOTween.Restart(BoardFlipPostId, true);
        }

        // animation key event
        public void DisableBoardArrows()
        {
            ChangeBoardArrows.SetActive(false);
        }

        // checks to see if a new state has been set has come in
        // if so, then setup the visual representation correctly
        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (previousScoreboardState != DataContext.State
            || leaderboardType != DataContext.SelectedScoreboardType
            || selectedScoreIndex != DataContext.SelectedScoreIndex
            || selectedScoreboardIndex != DataContext.SelectedScoreboardIndex
            || isDirty)
            {
                // The slide is used only when a previous board index exists, so the first redraw
                // after initialization is immediate.
                if(selectedScoreboardIndex != DataContext.SelectedScoreboardIndex && selectedScoreboardIndex.HasValue)
                {
                    // determine if we should reverse the animation
                    bool reverse = false;
                    int oldIndex = selectedScoreboardIndex.Value;
                    int newIndex = DataContext.SelectedScoreboardIndex;
                    // Moving back one board, or from the first board to the last, plays the slide
                    // reversed. For example, with 4 boards, 2 to 1 and 0 to 3 are reversed, while
                    // 1 to 2 and 3 to 0 are not.
                    bool wrapAround = oldIndex == 0 && newIndex == DataContext.NumberOfScoreboards -1;
                    reverse = (wrapAround || (oldIndex - newIndex) == 1);
                    // The board is redrawn inside the completion callback of the outgoing
                    // animation, then slides back in with the same direction.
                    TransitionAnimation.AnimateOut(reverse, 0.1f, delegate {
                        UpdateVisual(DataContext);
                        TransitionAnimation.AnimateIn(reverse, 0.1f);
                    });
                }
                else
                {
                    UpdateVisual(DataContext);
                }

                // The cached values are updated after the redraw is triggered, so a directly
                // called UpdateVisual still sees the previous board type.
                previousScoreboardState = DataContext.State;
                leaderboardType = DataContext.SelectedScoreboardType;
                selectedScoreIndex = DataContext.SelectedScoreIndex;
                selectedScoreboardIndex = DataContext.SelectedScoreboardIndex;
                isDirty = false;
            }
            else
            {
                // A different score count, or any picture that needs a refresh or has an id
                // different from the stored one, triggers a row refresh.
                bool updateLeaderboardDueToPicsChanged = pictureIds.Count != DataContext.Scores.Count;
                if (!updateLeaderboardDueToPicsChanged)
                {
                    
                    for (int i = 0; i < DataContext.Scores.Count; i++)
                    {
                        var score = DataContext.Scores[i];
                        if (score.ProfilePicture != null && (score.ProfilePicture.NeedsRefreshedSinceLastQuery() || pictureIds[i] != score.ProfilePicture.Id))
                        {
                            updateLeaderboardDueToPicsChanged = true;
                            break;
                        }
                    }
                }

                bool updateLeaderboardDueToBadgesChanged = false;
                // Only the first profile found with HasUpdated is reset per frame; any others are
                // found on later frames, and each one causes another refresh.
                for(int i = 0; i < DataContext.Scores.Count; ++i)
                {
                    var score = DataContext.Scores[i];
                    if(score.PlayerProfile.HasUpdated)
                    {
                        score.PlayerProfile.HasUpdated = false;
                        updateLeaderboardDueToBadgesChanged = true;
                        break;
                    }
                }

                if (updateLeaderboardDueToPicsChanged || updateLeaderboardDueToBadgesChanged)
                {
                    UpdateLeaderboard(DataContext);
                }
            }
        }

        private void UpdateVisual(IScoreboard scoreboard)
        {
            // Every panel is hidden first, so states not handled below leave the board empty.
            DisableSubViews();

            LeaderboardObj.gameObject.SetActive(false);
            var subtitle = Scoreboard.ScoreboardIdAndModifierToSubtitle(DataContext.SelectedScoreboardId);
            if (subtitle == StringId.ARCADE_EMPTY_FIELD)
            {
                ModifiersObj.SetActive(false);
            }
            else
            {
                ModifiersObj.SetActive(true);
                ModifiersText.text = Strings.Localize(subtitle,new object[0]);
            }
            // When called directly from OnUpdate, leaderboardType still holds the previously shown
            // type. A change completes any running flip tweens, shows the old type, and restarts
            // the pre-flip tween, whose key event swaps in the new type.
            if (this.leaderboardType != DataContext.SelectedScoreboardType)
            {
                DOTween.Complete(BoardFlipPreId, false);
                DOTween.Complete(BoardFlipPostId, false);
                SubheaderText.text = Strings.Localize(leaderboardType.Value.ToStringId(), new object[0]);
                DOTween.Restart(BoardFlipPreId, true);
            }
            // Success with no scores shows the no-results panel, and Success with scores shows the
            // rows. WRITING_VALUE shows the pending panel, while WRITE_FAILED or UNSUPPORTED show
            // the error panel with a submit-failure or a general message.
            if (scoreboard.State == ScoreboardResultState.Success)
            {
                if (scoreboard.Scores.Count == 0)
                {
                    ShowAnimatedPrefabWithText(ref this.noResultsObj, NoResultsPrefab, Strings.Localize(StringId.LEADER_BOARD_NO_RESULTS_FORMAT, new object[0]));
                }
                else
                {
                    LeaderboardObj.gameObject.SetActive(true);
                    UpdateLeaderboard(scoreboard);
                }
            }
            else if (scoreboard.State == ScoreboardResultState.WRITING_VALUE)
            {
                ShowAnimatedPrefabWithText(ref pendingObj, PendingPrefab, Strings.Localize(StringId.LEADER_BOARD_SUBMITTING_FORMAT, new object[0]));
            }
            else if (scoreboard.State == ScoreboardResultState.WRITE_FAILED || scoreboard.State == ScoreboardResultState.UNSUPPORTED)
            {
                ShowAnimatedPrefabWithText(ref errorObj, ErrorPrefab, scoreboard.State == ScoreboardResultState.WRITE_FAILED ?
                    Strings.Localize(StringId.LEADER_BOARD_SUBMIT_ERROR_FORMAT, scoreboard.Controller.PlatformInputType, scoreboard.Profile.PlatformServicesType) : Strings.Localize(StringId.LEADER_BOARD_ERROR_FORMAT, new object[0]));
            }
        }

        private void UpdateLeaderboard(IScoreboard scoreboard)
        {
            // pictureIds is resized to one zero per score, then filled only for rows that are
            // shown and have a picture.
            pictureIds.Clear();
            while (pictureIds.Count < scoreboard.Scores.Count)
            {
                pictureIds.Add(0);
            }
            for (int i = 0; i < entries.Length; i++)
            {
                if (i < scoreboard.Scores.Count)
                {
                    entries[i].gameObject.SetActive(true);
                    // The selected row is highlighted only in landscape layout.
                    entries[i].SetScore(scoreboard.Scores[i], scoreboard.SelectedScoreIndex == i && !LayoutManager.Instance.IsInPortraitMode(), scoreboard.ScoreValue);
                    if (scoreboard.Scores[i].ProfilePicture != null)
                    {
                        pictureIds[i] = scoreboard.Scores[i].ProfilePicture.Id;
                    }
                } else
                {
                    entries[i].gameObject.SetActive(false); 
                }
            }
        }

        /// <summary>
        /// Creates the panel from its prefab on first use and stores it through the ref field for
        /// reuse; later calls just reactivate it. The text goes into the child named Label, then
        /// the panel is animated and placed at the parent's origin.
        /// </summary>
        private void ShowAnimatedPrefabWithText(ref AnimateBlock objToAnimate, GameObject prefabToUse, string textToDisplay)
        {
            if(objToAnimate == null)
            {
                objToAnimate = Instantiate(prefabToUse).GetComponent<AnimateBlock>();
                objToAnimate.transform.SetParent(ObjParent.transform);
                objToAnimate.transform.localScale = Vector3.one;
            }
            else
            {
                objToAnimate.gameObject.SetActive(true);
            }
            objToAnimate.transform.FindChild(TEXT_CHILD_NAME).GetComponent<TMP_Text>().text = textToDisplay;
            objToAnimate.Animate();
            objToAnimate.transform.localPosition = Vector3.zero;
        }

        private void DisableSubViews()
        {
            if(pendingObj != null) pendingObj.gameObject.SetActive(false);
            if(errorObj != null) errorObj.gameObject.SetActive(false);
            if(noResultsObj != null) noResultsObj.gameObject.SetActive(false);

            LeaderboardObj.SetActive(false);
        }
    }
}
