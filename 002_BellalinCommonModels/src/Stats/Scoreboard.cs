/*
 * Lobby slot that shows a page of leaderboard rows. Left and right switch between scoreboard ids,
 * Change switches between scoreboard types, and a selection cursor moves over the visible rows.
 * Scores come from the service's cached FetchScores and arrive asynchronously, so Update and the
 * State getter compare the result's state with previousState and recompute the selected row and
 * viewport whenever it changes. CalculateSelectedScore puts the cursor on the local player's row
 * and sets minimumItem, the first selectable row, which input handling uses to keep the cursor
 * within a window of PageSize rows.
 */
namespace Bellalin.Common.Models.Stats
{
   using System;
   using System.Collections.Generic;
   using Bellalin.Common.Models.Challenges;
   using Bellalin.Common.Models.Entitlements;
   using Bellalin.Common.Models.Input;
   using Bellalin.Common.Models.Lobby;
   using Bellalin.Common.Models.Players.Profiles;
   using Bellalin.Common.Models.PlatformServices;
   using Bellalin.Common.Models.Resources;
   using Bellalin.Common.Models.Settings;
   using Bellalin.Common.Models.Sounds;
   
   public class Scoreboard : LobbySlotBase, IScoreboard, ILobbySlot, IDisposable
   {
      /// <summary>
      /// Rows per visible page; also the page size requested from the service and the window the
      /// cursor moves within.
      /// </summary>
      private static readonly int PageSize = 6;
      /// <summary>
      /// Shared empty list returned while no result is held, so Scores never returns null.
      /// </summary>
      private static readonly List<IScore> EmptyScores = new List<IScore>();
      private readonly IScoreboardService service;
      private readonly IPlatformOverlay platformOverlay;
      private readonly ISettings settings;
      private readonly ISoundPlayer soundPlayer;
      private IScoreboardGetResult currentResult;
      private ScoreboardResultState previousState;
      private ScoreboardType[] supportedScoreboard;
      private ScoreboardId[] scoreboardIds;
      private int selectedScoreboardId;
      private int selectedScoreboardType;
      /// <summary>
      /// Index of the first row the cursor may select; CalculateSelectedScore keeps it equal to
      /// ViewportOffset.
      /// </summary>
      private int minimumItem;

      /// <summary>
      /// Same as the other constructor, then replaces the default StatValue label with statValue.
      /// </summary>
      public Scoreboard(IScoreboardService service, StringId modeName, ScoreboardId[] scoreboardIds, ScoreboardType[] supportedTypes, IPlatformOverlay platformOverlay, IController controller, IPlayerProfile player, IChallengeMaker challenges, int slot, StringId statValue, ISettings settings, ISoundPlayer soundPlayer)
         : this(service, modeName, scoreboardIds, supportedTypes, platformOverlay, controller, player, challenges, slot, settings, soundPlayer)
      {
         this.ScoreValue = statValue;
      }

      /// <summary>
      /// supportedTypes must be non-empty, because setting Subtitle reads SelectedScoreboardType at
      /// index 0; scoreboardIds must likewise hold at least one id before any fetch.
      /// </summary>
      public Scoreboard(IScoreboardService service, StringId modeName, ScoreboardId[] scoreboardIds, ScoreboardType[] supportedTypes, IPlatformOverlay platformOverlay, IController controller, IPlayerProfile player, IChallengeMaker challenges, int slot, ISettings settings, ISoundPlayer soundPlayer)
         : base(LobbySlotType.Leaderboard, modeName, player, controller, challenges, settings, 0)
      {
         this.service = service;
         this.settings = settings;
         this.platformOverlay = platformOverlay;
         this.CurrentMode = modeName;
         this.scoreboardIds = scoreboardIds;
         this.supportedScoreboard = supportedTypes;
         this.Slot = slot;
         this.previousState = ScoreboardResultState.Pending;
         this.Subtitle = StringIdHelper.ToStringId(this.SelectedScoreboardType);
         this.ScoreValue = StringId.StatValue;
         this.soundPlayer = soundPlayer;
         this.ShouldCondense = settings.GameServiceSettings.ShouldZoomInMenus;
      }

      public StringId CurrentMode { get; set; }

      public ScoreboardType SelectedScoreboardType
      {
         get { return this.supportedScoreboard[this.selectedScoreboardType]; }
      }

      public List<IScore> Scores
      {
         get
         {
            if (this.currentResult == null)
               return EmptyScores;
            return this.currentResult.Scores;
         }
      }

      /// <summary>
      /// Reading this property can recompute the selection as a side effect when the result's state
      /// has changed since the last check; with no result it reports Pending.
      /// </summary>
      public ScoreboardResultState State
      {
         get
         {
            if (this.currentResult != null)
            {
               ScoreboardResultState scoreboardResultState = this.currentResult.ScoreboardResultState;
               if (scoreboardResultState != this.previousState)
               {
                  this.previousState = scoreboardResultState;
                  this.CalculateSelectedScore();
               }
               return scoreboardResultState;
            }
            return ScoreboardResultState.Pending;
         }
      }

      public StringId ScoreValue { get; private set; }

      public int SelectedScoreIndex { get; set; }

      public int ViewportOffset { get; private set; }

      public StringId ModifierName { get; set; }

      public bool ShouldCondense { get; set; }

      /// <summary>
      /// Entering the slot from the left selects the first scoreboard id, and entering from the
      /// right selects the last one.
      /// </summary>
      public bool SelectedFromLeft
      {
         set
         {
            if (value)
            {
               this.selectedScoreboardId = 0;
            }
            else
            {
               this.selectedScoreboardId = this.scoreboardIds.Length - 1;
            }
         }
      }

      public ScoreboardId SelectedScoreboardId
      {
         get { return this.scoreboardIds[this.selectedScoreboardId]; }
      }

      public int SelectedScoreboardIndex
      {
         get { return this.selectedScoreboardId; }
      }

      public int NumberOfScoreboards
      {
         get { return this.scoreboardIds.Length; }
      }

      /// <summary>
      /// True only when the profile's entitlement is unlocked and the game service setting also
      /// allows leaderboards.
      /// </summary>
      public bool SupportsLeaderboard
      {
         get { return this.Profile.Entitlement.CanViewLeaderboards == FeatureAvailability.Unlocked && this.settings.GameServiceSettings.AllowLeaderboardsDynamicallyPlumbed; }
      }

      /// <summary>
      /// The type argument does not affect the title; every id without its own case, including all
      /// modifier variants, gets the Infinipuzzle title.
      /// </summary>
      public static StringId ScoreboardIdToTitle(ScoreboardId scoreboardId, ScoreboardType scoreboardType)
      {
         switch (scoreboardId)
         {
            case ScoreboardId.Heartbeat:
               return StringId.Heartbeat;
            case ScoreboardId.Quests:
               return StringId.CompletedQuests;            
            case ScoreboardId.Marathon:
               return StringId.Marathon;
            case ScoreboardId.OverallXp:
               return StringId.Overall;
            default:
               return StringId.Infinipuzzle;
         }
      }

      /// <summary>
      /// Base modes have no modifier subtitle and return StringId.Null, while modifier variants map
      /// to their modifier name. An id with no case throws, so every selectable ScoreboardId needs
      /// a case here.
      /// </summary>
      public static StringId ScoreboardIdAndModifierToSubtitle(ScoreboardId scoreboardId)
      {
         switch (scoreboardId)
         {
            case ScoreboardId.Infinipuzzle:
               return StringId.Null;
            case ScoreboardId.Heartbeat:
               return StringId.Null;
            case ScoreboardId.Marathon:
               return StringId.Null;
            case ScoreboardId.OverallXp:
               return StringId.Null;
            case ScoreboardId.Quests:
               return StringId.Null;
            case ScoreboardId.InfinipuzzleWildcards:
               return StringId.ConfigurationModifierWildcards;
            case ScoreboardId.InfinipuzzleShotBlockers:
               return StringId.ConfigurationModifierShotBlockers;
            case ScoreboardId.InfinipuzzleFloatingBlockers:
               return StringId.ConfigurationModifierTogglingBlockers;
            case ScoreboardId.InfinipuzzleDoubleShot:
               return StringId.ConfigurationModifierDoubleShot;
            case ScoreboardId.InfinipuzzleRepeatedColorLock:
               return StringId.ConfigurationModifierRepeatedColorLock;
            case ScoreboardId.InfinipuzzleSprouts:
               return StringId.ConfigurationModifierSprouts;
            case ScoreboardId.InfinipuzzleStaggeredBlockLock:
               return StringId.ConfigurationModifierStaggeredBlockLock;
            case ScoreboardId.InfinipuzzleColumnFlip:
               return StringId.ConfigurationModifierColumnFlip;
            case ScoreboardId.InfinipuzzleSecondShotPassThrough:
               return StringId.ConfigurationModifierSecondShotPassThrough;
            case ScoreboardId.InfinipuzzleNoRepeatedColumns3:
               return StringId.ConfigurationModifierNoRepeatedColumns3;
            case ScoreboardId.InfinipuzzleRowShift:
               return StringId.ConfigurationModifierRowShift;
            default:
               throw new ArgumentException("No StringId found for given scoreboard: " + scoreboardId);
         }
      }

      public void Dispose()
      {
         this.RemoveScoreboardResults();
      }

      /// <summary>
      /// The service may return the same cached object as before; the old result is cancelled only
      /// when the object differs, since cancelling the same object would cancel the result about to
      /// be shown. Reading State here also syncs previousState before the selection is
      /// recalculated.
      /// </summary>
      public void FetchScores()
      {
         if (this.service != null)
         {
            IScoreboardGetResult scores = this.service.FetchScores(this.SelectedScoreboardId, this.SelectedScoreboardType, Scoreboard.PageSize, this.Profile);
            if (!object.ReferenceEquals(this.currentResult, scores))
            {
               this.RemoveScoreboardResults();
            }
            this.currentResult = scores;
            this.previousState = this.State;
            this.CalculateSelectedScore();
         }
      }

      /// <summary>
      /// A SelectedScoreIndex of -1 means no row is selected, so nothing opens.
      /// </summary>
      public void OpenSelectedProfile()
      {
         if (this.SelectedScoreIndex >= 0)
         {
            IScore score = this.Scores[this.SelectedScoreIndex];
            this.platformOverlay.ShowProfileUX(this.Controller, null, score.PlayerProfile);
         }
      }

      public override bool OnInput(ActionType input)
      {
         bool inputHandled = false;
         if (input.Matches(ActionType.Change))
         {
            // Cycles through the supported types: with three types, index 2 wraps to 0. The
            // viewport resets to the top before the new type is fetched.
            this.selectedScoreboardType = (this.selectedScoreboardType + 1) % this.supportedScoreboard.Length;
            this.minimumItem = 0;
            this.ViewportOffset = 0;
            this.FetchScores();
            this.IsTitleDirty = true;
            this.Title = Scoreboard.ScoreboardIdToTitle(this.SelectedScoreboardId, this.SelectedScoreboardType);
            this.Subtitle = StringIdHelper.ToStringId(this.SelectedScoreboardType);
            this.soundPlayer.Play(SoundEffect.ChangePlayerDown);
         }
         // Left and right stop at the ends of scoreboardIds rather than wrapping; a press at an
         // end plays no sound and changes nothing.
         bool scoreboardChanged = false;
         if (input.Matches(ActionType.MenuLeft))
         {
            if (this.selectedScoreboardId != 0)
            {
               this.soundPlayer.Play(SoundEffect.MenuUp);
               this.selectedScoreboardId--;
               scoreboardChanged = true;
            }
         }
         else if (input.Matches(ActionType.MenuRight) && this.selectedScoreboardId != this.scoreboardIds.Length - 1)
         {
            this.soundPlayer.Play(SoundEffect.SelectOption);
            this.selectedScoreboardId++;
            scoreboardChanged = true;
         }
         if (scoreboardChanged)
         {
            inputHandled = true;
            this.FetchScores();
            this.IsTitleDirty = true;
            this.Title = Scoreboard.ScoreboardIdToTitle(this.SelectedScoreboardId, this.SelectedScoreboardType);
            this.ModifierName = Scoreboard.ScoreboardIdAndModifierToSubtitle(this.SelectedScoreboardId);
         }
         // Row navigation only runs when there is at least one row and remote profile viewing is
         // allowed in settings.
         if (this.Scores.Count > 0 && this.settings.GameServiceSettings.AllowRemotePlayerProfileViewing)
         {
            if (input.Matches(ActionType.MenuDown))
            {
               this.SelectedScoreIndex += 1;
               // Wraps to the top of the window: with minimumItem 0, moving down from row 5 gives
               // 6, which reaches PageSize, so the cursor returns to 0; with only 4 rows, moving
               // down from row 3 wraps at 4.
               if (this.SelectedScoreIndex - this.minimumItem >= Scoreboard.PageSize || this.SelectedScoreIndex >= this.Scores.Count)
               {
                  this.SelectedScoreIndex = this.minimumItem;
               }
               this.soundPlayer.Play(SoundEffect.MenuUp);
               inputHandled = true;
            }
            else if (input.Matches(ActionType.PageDown | ActionType.PageEnd))
            {
               // Last selectable row of the window: minimumItem + PageSize - 1, capped at the last
               // row and never below minimumItem. With minimumItem 6 and 9 rows this is min(8, 11)
               // = 8.
               this.SelectedScoreIndex = Math.Max(this.minimumItem, Math.Min(this.Scores.Count - 1, this.minimumItem + Scoreboard.PageSize - 1));
               this.soundPlayer.Play(SoundEffect.MenuUp);
               inputHandled = true;
            }
            else if (input.Matches(ActionType.MenuUp))
            {
               this.SelectedScoreIndex -= 1;
               // Moving up past the top of the window wraps to its last row, using the same bound
               // as PageDown.
               if (this.SelectedScoreIndex < this.minimumItem)
               {
                  this.SelectedScoreIndex = Math.Max(this.minimumItem, Math.Min(this.Scores.Count - 1, this.minimumItem + Scoreboard.PageSize - 1));
               }
               this.soundPlayer.Play(SoundEffect.MenuUp);
               inputHandled = true;
            }
            else if (input.Matches(ActionType.PageUp | ActionType.PageHome))
            {
               this.SelectedScoreIndex = this.minimumItem;
               this.soundPlayer.Play(SoundEffect.MenuUp);
               inputHandled = true;
            }
            else if (input.Matches(ActionType.SelectOption))
            {
               this.OpenSelectedProfile();
               this.soundPlayer.Play(SoundEffect.SelectOption);
               inputHandled = true;
            }
         }
         return inputHandled;
      }

      public override void Update(float elapsedTime)
      {
         base.Update(elapsedTime);
         // Polled every frame so the selection follows the asynchronous result once its state
         // moves to Success or Error.
         if (this.currentResult != null && this.currentResult.ScoreboardResultState != this.previousState)
         {
            this.previousState = this.currentResult.ScoreboardResultState;
            this.CalculateSelectedScore();
         }
      }

      /// <summary>
      /// Cancels rather than disposes, because the result may still be held in the service's cache,
      /// which disposes entries when it evicts them.
      /// </summary>
      private void RemoveScoreboardResults()
      {
         if (this.currentResult != null)
         {
            this.currentResult.TryCancel();
            this.currentResult = null;
         }
      }

      private void CalculateSelectedScore()
      {
         // Anything but a successful result leaves no row selected and the view at the top.
         if (this.currentResult == null || this.currentResult.ScoreboardResultState != ScoreboardResultState.Success)
         {
            this.SelectedScoreIndex = -1;
            this.ViewportOffset = 0;
            this.minimumItem = 0;
         }
         else
         {
            bool playerFound = false;
            this.ViewportOffset = 0;
            this.minimumItem = 0;
            for (int index = 0; index < this.currentResult.Scores.Count; ++index)
            {
               IScore score = this.currentResult.Scores[index];
               if (score.PlayerProfile != null && score.PlayerProfile.PlayerId == this.Profile.PlayerId)
               {
                  // On a Global board, the player's own row is selected only when it falls on the
                  // first page; otherwise the search stops and the selection is cleared below.
                  if (index >= Scoreboard.PageSize && this.currentResult.ScoreboardType == ScoreboardType.Global)
                     break;
                  playerFound = true;
                  this.SelectedScoreIndex = index;
                  if (this.SelectedScoreIndex >= Scoreboard.PageSize)
                  {
                     // Scrolls so the player's row shows as the fourth visible row: index 9 gives
                     // ViewportOffset and minimumItem 6, making rows 6 to 11 the window.
                     this.ViewportOffset = this.SelectedScoreIndex - 3;
                     this.minimumItem = this.ViewportOffset;
                     break;
                  }
                  break;
               }
            }
            if (playerFound)
               return;
            this.SelectedScoreIndex = -1;
            this.ViewportOffset = 0;
            this.minimumItem = 0;
         }
      }
   }
}
