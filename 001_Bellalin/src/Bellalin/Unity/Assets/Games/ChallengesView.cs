/*
 * Shows the lobby's challenge screens one at a time, swapping between them with a panel animation.
 * Start builds one view for each entry in DataContext.Slots, using GetPrefabFor to pick the prefab
 * and CreateSlotView to create it, and keeps their transforms in positions. Update checks
 * DataContext.SelectedIndex every frame; when it changes, it hides the old slot, shows the new one
 * and runs the transition. OnInitialize binds the menu entries, and the static Register and
 * Unregister helpers connect UI buttons so that each click adds an ActionType input to
 * TouchController.Instance. Running tweens are killed on disable and on soft destroy.
 */
using System;
using Bellalin.Common.Models.Lobby;
using Bellalin.Unity.Assets.Layout;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Lobby;
using Bellalin.Unity.Assets.Leaderboards;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Unity.Assets.Games
{
    

	public class ChallengesView : ViewBase<Common.Models.Games.States.Challenges>
	{
        /// <summary>
        /// Duration passed to every AnimateIn and AnimateOut call in this class.
        /// </summary>
        public const float CHALLENGES_ANIMATION_TRANSITIONS = 0.1f;

        public GameObject AvatarSelectPrefab;

		public GameObject ActiveChallengesPrefab; 
        /// <summary>
        /// Each landscape prefab below that has a Portrait twin is chosen by GetPrefabFor according
        /// to LayoutManager's orientation.
        /// </summary>
        public GameObject ActiveChallengesPortraitPrefab;

		public GameObject EarnedMedalsPrefab;
        public GameObject EarnedMedalsPortraitPrefab;

		public GameObject StatsPrefab;
        public GameObject StatsPortraitPrefab;

		public GameObject OptionsPrefab;

		public GameObject LeaderboardPrefab;
        public GameObject LeaderboardPortraitPrefab;

		[Header("Non Slot Based")]
		public UIPanelAnimation TransitionAnimation;
		/// <summary>
		/// Parent for the created slot views whenever slotBasedView is false.
		/// </summary>
		public Transform nonSlotParent;





		float snapBackTimer;
		int selectedIndex;
		Transform[] positions;



		Vector3 cameraTarget;
		Vector3 cameraPosition;
      
        float leftBound;
        float rightBound;
        float bottomBound;
        float topBound;

        private bool slotBasedView;


		/// <summary>
		/// Index of the slot Update last switched to; it is compared with DataContext.SelectedIndex
		/// each frame.
		/// </summary>
		int previousSelectedIndex;
            
        
        public void Update()
        {
            // Unity calls Start before the first Update, so positions is filled before it is
            // indexed here.
            if (previousSelectedIndex != this.DataContext.SelectedIndex)
            {

                // Both indices are copied into locals because the field is overwritten below,
                // before the AnimateOut callback runs.
                int previousIndex = this.previousSelectedIndex;
                int currentIndex = this.DataContext.SelectedIndex;

                // Example with four slots: 0 to 3 (a wrap to the end) and 2 to 1 play in reverse,
                // while 1 to 2 and 3 to 0 play forward.
                bool reverse = (previousSelectedIndex == 0 && this.DataContext.SelectedIndex == positions.Length - 1) ||
                                        ((this.previousSelectedIndex - this.DataContext.SelectedIndex) == 1);

                // The slot swap waits until the out animation finishes, so the old slot stays
                // visible while it animates out.
                this.TransitionAnimation.AnimateOut(reverse, CHALLENGES_ANIMATION_TRANSITIONS, () =>
                {
                    
                    positions[previousIndex].gameObject.SetActive(false);
                    positions[currentIndex].gameObject.SetActive(true);

                    this.TransitionAnimation.AnimateIn(reverse, CHALLENGES_ANIMATION_TRANSITIONS);
                });

                // This is set right away, not in the callback, so the same change is not seen
                // again on the next frame.
                this.previousSelectedIndex = this.DataContext.SelectedIndex;
            }
        }

        public void OnDisable()
        {
            // Stops tweens targeting this transform so they do not keep running on a disabled
            // view.
            transform.DOKill();
        }

		/// <summary>
		/// Only the Challenges, EarnedMedals, Stats and Scoreboard slot types are handled. Any
		/// other type throws ArgumentOutOfRangeException with the type name as the message. The
		/// slot is cast to the model type that goes with its SlotType.
		/// </summary>
		public static GameObject CreateSlotView(ILobbySlot slot, GameObject slotPrefab, int i, Transform parent)
		{
			GameObject retval;
			ISlotView view;
			switch (slot.SlotType)
			{
				case LobbySlotType.Challenges:
					retval = ViewFactory.Create<ChallengesSlot, ChallengesSlotView>((ChallengesSlot)slot, slotPrefab, parent);
					view = retval.GetComponent<ChallengesSlotView>();
					break;
				case LobbySlotType.EarnedMedals:
					retval = ViewFactory.Create<EarnedMedalsSlot, EarnedMedalsSlotView>((EarnedMedalsSlot)slot, slotPrefab, parent);
					view = retval.GetComponent<EarnedMedalsSlotView>();
					break;
				case LobbySlotType.Stats:
					retval = ViewFactory.Create<StatsSlot, StatsSlotView>((StatsSlot)slot, slotPrefab, parent);
					view = retval.GetComponent<StatsSlotView>();
					break;
				case LobbySlotType.Scoreboard:
                retval = ViewFactory.Create<Scoreboard, LeaderboardSlotView>((Scoreboard)slot, slotPrefab, parent);

					view = retval.GetComponent<LeaderboardSlotView>();
					break;
				default:
					throw new ArgumentOutOfRangeException(slot.SlotType.ToString());
			}

			// Every slot view starts at the origin; Start later hides the extra views instead of
			// moving them.
			view.SetPosition(new Vector3(0, 0, 0));
			return retval;
		}

        protected override void OnInitialize() {
            MenuItemView.BindActionToMenu(this.gameObject, "Home", true, () => {
                GoBack(null);
            });

            // Back and Right are bound the same way in both branches; only the Awards state adds a
            // Leaderboard entry.
            if (this.DataContext.CurrentLobbyState == Bellalin.Common.Models.Lobby.LobbyState.Awards) {
                MenuItemView.BindActionToMenu(null, "Back", true, OnLeftArrowClicked);
                MenuItemView.BindActionToMenu(null, "Right", true, OnRightArrowClicked);

                MenuItemView.BindActionToMenu(this.gameObject, "Leaderboard", true, () => {
                    TouchController.Instance.AddInput(ActionType.OpenLeaderboardsStateB);
                });
            } else {
                MenuItemView.BindActionToMenu(null, "Back", true, OnLeftArrowClicked);
                MenuItemView.BindActionToMenu(null, "Right", true, OnRightArrowClicked);
            }
           
        }

        /// <summary>
        /// The controller argument is ignored; this behaves like the parameterless GoBack below.
        /// </summary>
        private void GoBack(IController controller) {
            this.DataContext.OnInput(TouchController.Instance, Bellalin.Common.Models.Input.ActionType.OpenHomeState);
        }

		public void Start()
		{
			this.positions = new Transform[this.DataContext.Slots.Count];
			for (int i = 0; i < this.DataContext.Slots.Count; i++)
			{
				ILobbySlot slot = this.DataContext.Slots[i];
                // The parent is picked before the lobby-state check below assigns slotBasedView.
                // slotBasedView is only ever set to false in this class, so the views go under
                // nonSlotParent.
                GameObject screen = CreateSlotView(slot, GetPrefabFor(slot.SlotType), i, (this.slotBasedView ? this.transform : this.nonSlotParent));
				this.positions[i] = screen.transform;
			}


			if (this.DataContext.Slots.Count > 0)
			{
                // In these two states only slot 0 stays visible, and Update's SelectedIndex
                // tracking starts from 0. In other states every created view stays active.
                if (this.DataContext.CurrentLobbyState == LobbyState.Awards || this.DataContext.CurrentLobbyState == LobbyState.Leaderboard) {
                    this.slotBasedView = false;
                    this.previousSelectedIndex = 0;
                    
                    for (int i = 1;i <  this.positions.Length;i++)
                    {
                        // The hidden slots are reset to local zero so that each one appears in the
                        // same spot when Update activates it.
                        this.positions[i].localPosition = Vector3.zero;
                        this.positions[i].gameObject.SetActive(false);
                        
                    }


                    this.TransitionAnimation.AnimateIn(false, CHALLENGES_ANIMATION_TRANSITIONS);


                }
			}
		}



        public override void SoftDestroyChildren()
        {
            base.SoftDestroyChildren();

            // Kills this view's own tweens and the panel animations after the base cleanup, so no
            // callback can toggle slots on destroyed children.
            this.transform.DOKill();
            TransitionAnimation.KillAnimations();
        }

		/// <summary>
		/// Avatar and Options have one prefab for both orientations. Any type not listed throws
		/// ArgumentException.
		/// </summary>
		private GameObject GetPrefabFor(Common.Models.Lobby.LobbySlotType lobbySlotType)
		{
            switch (lobbySlotType)
			{
				case Common.Models.Lobby.LobbySlotType.Avatar:
					return AvatarSelectPrefab;
				case Common.Models.Lobby.LobbySlotType.Challenges:
                    return LayoutManager.Instance.IsInPortraitMode() ? ActiveChallengesPortraitPrefab : ActiveChallengesPrefab;
				case Common.Models.Lobby.LobbySlotType.EarnedMedals:
                    return LayoutManager.Instance.IsInPortraitMode() ? EarnedMedalsPortraitPrefab : EarnedMedalsPrefab;
				case Common.Models.Lobby.LobbySlotType.Stats:
                    return LayoutManager.Instance.IsInPortraitMode() ? StatsPortraitPrefab : StatsPrefab;
				case Common.Models.Lobby.LobbySlotType.Scoreboard:
                    return LayoutManager.Instance.IsInPortraitMode() ? LeaderboardPortraitPrefab : LeaderboardPrefab;
				case Common.Models.Lobby.LobbySlotType.Options:
					return OptionsPrefab;
				default:
					throw new ArgumentException("Cannot convert lobby slot type to prefab:" + lobbySlotType);
			}
		}

		private void GoBack()
		{
			DataContext.OnInput(TouchController.Instance,ActionType.OpenHomeState);
		}

		/// <summary>
		/// Each arrow argument may be null and is then skipped. In portrait mode the arrows are
		/// hidden and get no listener. In landscape each one needs a Button component. The right
		/// arrow comes before the left in the argument order.
		/// </summary>
		public static void RegisterArrows(GameObject upArrow,GameObject downArrow,GameObject rightArrow,GameObject leftArrow)
		{
            bool isPortraitMode = LayoutManager.Instance.IsInPortraitMode();

			if(upArrow != null)
			{
                if (isPortraitMode) {
                    upArrow.gameObject.SetActive(false);
                } else {
                    upArrow.GetComponent<Button>().onClick.AddListener(OnUpClicked);
                }
			}

			if(downArrow != null)
			{
                if (isPortraitMode) {
                    downArrow.gameObject.SetActive(false);
                } else {
                    downArrow.GetComponent<Button>().onClick.AddListener(OnDownClicked);
                }
				
			}

			if(leftArrow != null)
			{
                if (isPortraitMode) {
                    leftArrow.gameObject.SetActive(false);
                } else {
                    leftArrow.GetComponent<Button>().onClick.AddListener(OnLeftArrowClicked);
                }
				
			}

			if(rightArrow != null)
			{
                if (isPortraitMode) {
                    rightArrow.gameObject.SetActive(false);
                } else {
                    rightArrow.GetComponent<Button>().onClick.AddListener(OnRightArrowClicked);
                }
				
				
			}
		}

		/// <summary>
		/// Removes the same static handlers without checking orientation. Arrows hidden in portrait
		/// mode are not shown again here.
		/// </summary>
		public static void UnregisterArrows(GameObject upArrow,GameObject downArrow,GameObject rightArrow,GameObject leftArrow)
		{
			if(upArrow != null)
			{
				upArrow.GetComponent<Button>().onClick.RemoveListener(OnUpClicked);
			}

			if(downArrow != null)
			{
				downArrow.GetComponent<Button>().onClick.RemoveListener(OnDownClicked);
			}

			if(leftArrow != null)
			{
				leftArrow.GetComponent<Button>().onClick.RemoveListener(OnLeftArrowClicked);
			}

			if(rightArrow != null)
			{
				rightArrow.GetComponent<Button>().onClick.RemoveListener(OnRightArrowClicked);
			}
		}

		/// <summary>
		/// buttons[i] is paired with actions[i], so actions must be at least as long as buttons or
		/// an IndexOutOfRangeException is thrown.
		/// </summary>
		public static void RegisterButtons(GameObject[] buttons,ActionType[] actions)
		{
			for(int i = 0;i < buttons.Length;i++)
			{
				if(buttons[i] != null)
				{
					// The action is copied into a local so that each lambda keeps its own value
					// rather than reading actions through the shared loop variable i.
					ActionType action = actions[i];
					buttons[i].GetComponent<Button>().onClick.AddListener(() => {
						TouchController.Instance.AddInput(action);
					});
				
				}
			}
		}

		public static void UnregisterButtons(params GameObject[] buttons)
		{
			for(int i = 0;i < buttons.Length;i++)
			{
				if(buttons[i] != null)
				{
					// This removes every listener added from code, including any not added by
					// RegisterButtons.
					buttons[i].GetComponent<Button>().onClick.RemoveAllListeners();
				}
			}
		}

		/// <summary>
		/// Each static handler below adds a single navigation or state input to
		/// TouchController.Instance.
		/// </summary>
		private static void OnDownClicked()
		{
			TouchController.Instance.AddInput(ActionType.NavDown);
		}

		private static void OnUpClicked()
		{
			TouchController.Instance.AddInput(ActionType.NavUp);
		}

		private static void OnRightArrowClicked()
		{
			TouchController.Instance.AddInput(ActionType.NavRight);
		}

		private static void OnLeftArrowClicked()
		{
			TouchController.Instance.AddInput(ActionType.NavLeft);
		}

		private static void OnBackClicked()
		{
			TouchController.Instance.AddInput(ActionType.OpenHomeState);
		}
    }
}
