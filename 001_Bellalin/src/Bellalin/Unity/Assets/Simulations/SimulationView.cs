/*
 * Draws one player's full board and turns touches on it into column taps. OnInitialize finds the
 * named child objects, initializes the board, row guide and voice view, broadcasts Initialize and
 * sets sort layers from the player slot. Each Update then moves and fades the view, shows the
 * disconnect alert and board, refreshes the score, tints the background from the ship guide,
 * handles touches and toggles the vertical column lines. Once the context is inactive, it
 * soft-destroys its child views and destroys itself, and the hasSoftDestroyedChildren flag halts
 * all later updates.
 */
using UnityEngine;
using System;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Resources;
using TMPro;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Unity.Assets.Boards;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Common.Models.Input;
using System.Linq;
using Bellalin.Common.Models.Stats;
using Bellalin.Unity;
using Bellalin.Common.Models.Players;

namespace Bellalin.Unity.Assets.Simulations
{
    public class SimulationView : ViewBase<ISimulation>
    {
        /// <summary>
        /// Only Position.x is used; the vertical place comes from the context's Y.
        /// </summary>
        public Vector3 Position { get; set; }

        public GameObject BoardColumnPrefab;

        private GameObject boardGameObject;
        private BoardView boardView;
        private TextMeshPro playerScoreText;
        private TextMeshPro playerScoreDefeatedText;
        private float opacity = 1f;
        /// <summary>
        /// These previous values cache what was last drawn, so text and colors are rebuilt only on
        /// change.
        /// </summary>
        private int? previousPlayerScore;
        private ContentString? previousAdditionalStatText;
        /// <summary>
        /// Set to 0xff in OnInitialize, the same value SetBoardBackgroundColor uses when there is
        /// no ship guide.
        /// </summary>
        private byte previousGuideColorMask;
        /// <summary>
        /// Compared with the column container's child count in OnInitialize; UpdateBoardColumns is
        /// called only if they differ.
        /// </summary>
        private int previousNumberOfColumns = 5;
        private GameObject columnContainer;
        private StatType? statToShow;
        private bool isShowingStat;
        private GameObject backgroundVerticalLines5;
        private GameObject backgroundVerticalLines7;
        private Renderer[] activeVerticalLineRenderers;
        /// <summary>
        /// The last SimulationState seen by UpdateVerticalBackgroundLines; the lines are
        /// reconsidered only when the state changes.
        /// </summary>
        private SimulationState lastSimStateForVerticalLinesCheck;
        private bool isUsingVerticalLines;
        private int scoresToWin;
        /// <summary>
        /// Set to -1 in OnInitialize, so any other CurrentBlocksShotInSequence on the first check
        /// triggers a background redraw.
        /// </summary>
        private int previousBlocksShotInSequence;

        /// <summary>
        /// One highlight per column of a seven-column board, found as Column1 to Column7 in
        /// OnInitialize; DetectBoardTouches turns on at most one.
        /// </summary>
        private GameObject[] columnHighlights;

        private bool hasSoftDestroyedChildren;
        private bool isDefeated;
        private Transform playerScoreMask;
        private RequiredRowGuideView requiredRowGuideView;
        private Transform disconnectGameObject;


        public void Update()
        {
            if (hasSoftDestroyedChildren)
            {
                return;
            }

            if (!DataContext.IsActive)
            {
                SoftDestroyChildren();
                Destroy(gameObject);
                return;
            }

            this.UpdatePosition();
            this.UpdateOpacity();
            this.UpdateLabels();
            this.UpdatePlayerScore();
            this.SetBoardBackgroundColor();
            this.DetectBoardTouches();
            this.UpdateVerticalBackgroundLines();
        }

        public override void SoftDestroyChildren()
        {
            if (hasSoftDestroyedChildren)
            {
                return;
            }
            // The row guide is soft-destroyed before the board, and the flag then makes later
            // calls do nothing.
            requiredRowGuideView.SoftDestroyChildren();
            this.boardGameObject.GetComponent<BoardView>().SoftDestroyChildren();
            hasSoftDestroyedChildren = true;
        }

        protected override void OnInitialize()
        {
            LayoutManager.Instance.ResetCamera();

            this.boardGameObject = transform.FindChild("Board").gameObject;

            BoardView boardView = this.boardGameObject.GetComponent<BoardView>();
            boardView.Initialize(DataContext.Board);
            boardView.SetSimulation(DataContext);
            // Kept so SetBoardBackgroundColor can set the board's background color.
            this.boardView = boardView;

            var rowGuideView = boardView.GetComponent<RequiredRowGuideView>();
            rowGuideView.Initialize(DataContext.RowGuide);
            this.requiredRowGuideView = rowGuideView;

            columnContainer = boardGameObject.transform.FindChild("ColumnContainer").gameObject;

            var blocksGameObject = boardGameObject.transform.FindChild("BlocksContainer");
            var voiceStateView = blocksGameObject.GetComponent<VoiceStateView>();
            // Passed with as, so a context that is not an IPlayerHost arrives as null.
            voiceStateView.Initialize(DataContext as IPlayerHost);

            playerScoreText = boardGameObject.transform.FindChild("PlayerScore").FindChild("Normal").gameObject.GetComponent<TextMeshPro>();
            playerScoreDefeatedText = boardGameObject.transform.FindChild("PlayerScore").FindChild("Defeated").gameObject.GetComponent<TextMeshPro>();
            playerScoreMask = boardGameObject.transform.FindChild("PlayerScore").FindChild("Mask").transform;
            isShowingStat = true;

            disconnectGameObject = boardGameObject.transform.FindChild("ControllerDisconnected");
            disconnectGameObject.FindChild("Alert").GetComponent<TextMeshPro>().text = Strings.Localize(StringId.ControllerDisconnected_FullName);

            previousGuideColorMask = 0xff;
            previousPlayerScore = null;
            previousAdditionalStatText = null;

            backgroundVerticalLines5 = boardGameObject.transform.FindChild("ColumnLines5").gameObject;
            backgroundVerticalLines7 = boardGameObject.transform.FindChild("ColumnLines7").gameObject;
            // Resetting to 0 makes the first UpdateVerticalBackgroundLines run its setup whenever
            // the current state is not the enum's zero value.
            lastSimStateForVerticalLinesCheck = 0;
            isUsingVerticalLines = false;
            previousBlocksShotInSequence = -1;

            hasSoftDestroyedChildren = false;

            // Seven entries cover a seven-column board; five-column boards use Column2 to Column6
            // through the +1 shift in DetectBoardTouches.
            columnHighlights = new GameObject[7];
            var columnHighlightRoot = boardGameObject.transform.FindChild("ColumnHighlights").transform;
            for (int i = 0; i < columnHighlights.Length; i++)
            {
                columnHighlights[i] = columnHighlightRoot.FindChild("Column" + (i + 1)).gameObject;
            }

            BroadcastMessage("Initialize", DataContext);

            this.UpdateOpacity();
            this.UpdatePosition();
            this.UpdateLabels();
            this.UpdatePlayerScore();
            if (columnContainer.transform.childCount != previousNumberOfColumns)
            {
                this.UpdateBoardColumns();
            }
            // Sort layers are named from the slot, so slot 0 draws on Player1 and its mask and
            // lines on GuideMask1.
            base.gameObject.SetSortLayerRecursively("Player" + (DataContext.Slot + 1));
            playerScoreMask.gameObject.SetSortLayerRecursively("GuideMask" + (DataContext.Slot + 1), true);
            backgroundVerticalLines5.SetSortLayerRecursively("GuideMask" + (DataContext.Slot + 1), true);
            backgroundVerticalLines7.SetSortLayerRecursively("GuideMask" + (DataContext.Slot + 1), true);
        }

        private void UpdateVerticalBackgroundLines()
        {
            if (DataContext.SimulationState != this.lastSimStateForVerticalLinesCheck)
            {
                this.lastSimStateForVerticalLinesCheck = DataContext.SimulationState;
                // Lines are shown only for a local controller with id SensorControllerL1 while the
                // state is Cruising.
                this.isUsingVerticalLines = DataContext.Player.LocalController.Id == ControllerId.SensorControllerL1 && DataContext.SimulationState == SimulationState.Cruising;

                if (DataContext.Board.NumberOfColumns == 5)
                {
                    this.backgroundVerticalLines5.SetActive(this.isUsingVerticalLines);
                    this.backgroundVerticalLines7.SetActive(false);
                }
                else
                {
                    this.backgroundVerticalLines5.SetActive(false);
                    this.backgroundVerticalLines7.SetActive(this.isUsingVerticalLines);
                }

                // Renderers are collected once, from whichever line set (five or seven columns)
                // matches the board width at that time.
                if (this.activeVerticalLineRenderers == null)
                {
                    var backgroundGameObject = DataContext.Board.NumberOfColumns == 5 ? this.backgroundVerticalLines5 : this.backgroundVerticalLines7;
                    this.activeVerticalLineRenderers = new Renderer[backgroundGameObject.transform.childCount];
                    for (var ci=0; ci<activeVerticalLineRenderers.Length; ci++)
                    {
                        this.activeVerticalLineRenderers[ci] = backgroundGameObject.transform.GetChild(ci).gameObject.GetComponent<Renderer>();
                    }
                }
            }
        }

        private void DetectBoardTouches()
        {
            // Touches are ignored outside Cruising, while paused, or when HasRecentlyPaused is
            // true; the highlights then keep their last state.
            if (DataContext.SimulationState != SimulationState.Cruising || DataContext.IsPaused || DataContext.HasRecentlyPaused())
            {
                return;
            }

            var localController = DataContext.Player.LocalController;

            var touchController = TouchController.Instance;
            // Handles only the player whose controller is the touch controller itself or the
            // controller linked to it.
            var isTouchController =
                localController.Equals(TouchController.Instance) ||
                (touchController.LinkedController != null && touchController.LinkedController.Equals(localController));

            if (!isTouchController)
            {
                return;
            }

            // Each cell is 0.6 units, so a 5-column, 12-row board spans 3 by 7.2 units centered on
            // the view.
            var boardWidth = (DataContext.Board.NumberOfColumns * 60) / 100f;
            var boardHeight = (DataContext.Board.NumberOfRows * 60) / 100f;

            var halfBoardWidth = boardWidth / 2f;
            var halfBoardHeight = boardHeight / 2f;

            var boardBounds = new Rect(-halfBoardWidth, -halfBoardHeight, boardWidth, boardHeight);
            // The padded rect adds 0.3 units at each side, so touches just outside the edge
            // columns still count.
            var boardBoundsWithPadding = new Rect(-halfBoardWidth - 0.3f, -halfBoardHeight, boardWidth + 0.6f, boardHeight);

            var viewPosition = (Vector2)transform.localPosition;

            var bestTouchColumn = -1;
            // If several contacts qualify, the last one wins the highlight.
            foreach (var positionAndDiff in touchController.PointsOfCurrentContact)
            {
                // Touch points are made relative to the view's local position, to match the board
                // rect centered at the origin.
                var realTouchPosition = positionAndDiff.Position - viewPosition;

                if (boardBoundsWithPadding.Contains(realTouchPosition))
                {
                    // This gives us the column assuming the offset is always 0
                    var offsetXRealTouchPosition = (realTouchPosition.x - boardBounds.xMin) / boardBounds.width;
                    var offsetX = GetBestTouchColumnBasedOnBoardState(offsetXRealTouchPosition);
                    offsetX = Mathf.Clamp(offsetX, 0, DataContext.Board.NumberOfColumns - 1);

                    // Translate from the cartesian coordinate system to a numbered row system
                    var rowFromBottom = DataContext.Board.NumberOfRows * ((realTouchPosition.y - boardBounds.yMin) / boardBounds.height);
                    // Converts to a row index counted from the top: with 12 rows, a touch a
                    // quarter of the way up gives 12 - 3 - 1 = 8, clamped to 0..11.
                    rowFromBottom = Mathf.Clamp(DataContext.Board.NumberOfRows - rowFromBottom - 1, 0, DataContext.Board.NumberOfRows - 1);
                    var lowestRowThatCanAccept = DataContext.GetLowestRowOfColumnThatCanBeTouched(offsetX);

                    // The touch counts if its row is at least the column's lowest touchable row
                    // minus 1.7, so a lowest row of 5 accepts values from 3.3.
                    var isTouchInBounds = rowFromBottom >= lowestRowThatCanAccept - 1.7f;
                    if (isTouchInBounds)
                    {
                        // Highlight index: on a seven-column board column c maps to highlight c,
                        // and on a five-column board to c + 1.
                        bestTouchColumn = offsetX + (DataContext.Board.NumberOfColumns == 7 ? 0 : 1);
                    }
                }
            }

            for (var ci=0; ci<columnHighlights.Length; ci++)
            {
                columnHighlights[ci].SetActive(ci == bestTouchColumn);
            }

            // Last contacts go through the same mapping, and only the first one that lands in
            // bounds sends a tap.
            foreach (var pointOfContact in touchController.PointsOfLastContact)
            {
                var realTouchPosition = pointOfContact - viewPosition;
                if (boardBoundsWithPadding.Contains(realTouchPosition))
                {
                    // This gives us the column assuming the offset is always 0
                    var offsetXRealTouchPosition = (realTouchPosition.x - boardBounds.xMin) / boardBounds.width;
                    var offsetX = GetBestTouchColumnBasedOnBoardState(offsetXRealTouchPosition);
                    offsetX = Mathf.Clamp(offsetX, 0, DataContext.Board.NumberOfColumns - 1);

                    // Translate from the cartesian coordinate system to a numbered row system
                    var rowFromBottom = DataContext.Board.NumberOfRows * ((realTouchPosition.y - boardBounds.yMin) / boardBounds.height);
                    rowFromBottom = Mathf.Clamp(DataContext.Board.NumberOfRows - rowFromBottom - 1, 0, DataContext.Board.NumberOfRows - 1);
                    var lowestRowThatCanAccept = DataContext.GetLowestRowOfColumnThatCanBeTouched(offsetX);

                    var isTouchInBounds = rowFromBottom >= lowestRowThatCanAccept - 1.7f;
                    if (isTouchInBounds)
                    {
                        ClickOnColumn(offsetX);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a horizontal fraction of the board, clamped to 0..1, to a column, snapping near
        /// borders toward a column that helps a triplet. A touch keeps its column if it is in the
        /// middle 60% of that column, or in the outer 20% of an edge column. Otherwise the column
        /// is kept if the current pattern can start or complete a triplet there; failing that, the
        /// nearer neighbour is used if it can, and else the touched column. With 5 columns, 0.38
        /// gives 1.9, which is column 1 at 0.9, so column 2 is tried. Callers clamp the result.
        /// </summary>
        private int GetBestTouchColumnBasedOnBoardState(float offsetXRealTouchPosition)
        {
            offsetXRealTouchPosition = Math.Max(0, Math.Min(1, offsetXRealTouchPosition));

            // This gives us the column assuming the offset is always 0
            int offsetX = (int)(DataContext.Board.NumberOfColumns * offsetXRealTouchPosition);
            float offsetXLocationInColumn = (offsetXRealTouchPosition * DataContext.Board.NumberOfColumns) % 1;

            if (offsetXLocationInColumn >= 0.2f && offsetXLocationInColumn <= 0.8f)
            {
                return offsetX;
            }

            if (((offsetXLocationInColumn < 0.2f && offsetX == 0) || (offsetXLocationInColumn > 0.8f && offsetX == DataContext.Board.NumberOfColumns - 1)))
            {
                return offsetX;
            }

            if (DataContext.CanStartOrCompleteTriplet(DataContext.Pattern.GetRepresentativeBlockTypeCollisionMask(), offsetX))
            {
                return offsetX;
            }
            int adjustOffsetX;
            if (offsetXLocationInColumn < 0.2f)
            {
                adjustOffsetX = offsetX - 1;
            }
            else
            {
                adjustOffsetX = offsetX + 1;
            }
            if (DataContext.CanStartOrCompleteTriplet(DataContext.Pattern.GetRepresentativeBlockTypeCollisionMask(), adjustOffsetX))
            {
                return adjustOffsetX;
            }

            return offsetX;
        }

        private void SetBoardBackgroundColor()
        {
            // With no ship or no guide, the mask is 0xff and the opacity is 0.
            var guideColorMask = DataContext.Ship != null && DataContext.Ship.ShipGuide != null ? DataContext.Ship.ShipGuide.GuideColorMask : (byte)0xff;
            // Redraws when the mask or the sequence count changed, and also every frame while the
            // mask is not 0xff and does not match exactly one color.
            if (guideColorMask != previousGuideColorMask || (guideColorMask != 0xff && !Bellalin.Common.Models.BoardPieces.BlockTypeCollisionMaskHelper.CollidesWithExactlyOneColor(guideColorMask) || DataContext.CurrentBlocksShotInSequence != previousBlocksShotInSequence))
            {
                var opacity = DataContext.Ship != null && DataContext.Ship.ShipGuide != null ? DataContext.Ship.ShipGuide.Opacity : 0f;
                var color = ColorFactory.BlockTypeMaskToColor(guideColorMask, opacity);
                previousGuideColorMask = guideColorMask;
                previousBlocksShotInSequence = DataContext.CurrentBlocksShotInSequence;


                // The background is black at 0 shots in sequence, and blends 20% and 60% toward
                // the guide color at 1 and 2; other counts leave it as it was.
                switch (DataContext.CurrentBlocksShotInSequence)
                {
                    case 0:
                        boardView.SolidBackgroundColor = Color.black;
                        break;
                    case 1:
                        boardView.SolidBackgroundColor = Color.Lerp(Color.black, color, 0.2f);
                        break;
                    case 2:
                        boardView.SolidBackgroundColor = Color.Lerp(Color.black, color, 0.6f);
                        break;
                }

                // The vertical lines take the full guide color while they are in use.
                if (this.isUsingVerticalLines && this.activeVerticalLineRenderers != null)
                {
                    for (var ri = 0; ri < this.activeVerticalLineRenderers.Length; ri++)
                    {
                        if (activeVerticalLineRenderers[ri] != null)
                        {
                            activeVerticalLineRenderers[ri].material.color = color;
                        }
                    }
                }
            }
        }

        private void UpdateBoardColumns()
        {
        }

        private void ClickOnColumn(int column)
        {
            if (DataContext.Player.PlayerType == PlayerType.Local)
            {
                // Sends input only for local players. The column is encoded as a bit, TouchColumn1
                // shifted left by the column and combined with Touch, so column 2 sends
                // TouchColumn1 << 2.
                TouchController.Instance.AddInput(DataContext.Player.LocalController, ActionType.Touch | (ActionType)((int)ActionType.TouchColumn1 << column));
            }
        }

        private void UpdatePosition()
        {
            // Vertical place is the context's Y times 0.6, the same cell size used for touches,
            // and is negated so a larger Y sits lower.
            transform.localPosition = new Vector3(Position.x, -DataContext.Y * 0.6f, -DataContext.Z);
        }

        private void UpdateOpacity()
        {
            if (Math.Abs(opacity - DataContext.Opacity) > 0.005f)
            {
                opacity = DataContext.Opacity;
                GameObjectPlus.SetOpacity(DataContext.Opacity);
            }
        }

        private void UpdateLabels()
        {
            disconnectGameObject.gameObject.SetActive(DataContext.Player.IsControllerDisconnected);
            // The board is hidden during PreBegin or when ShowBoard is false.
            this.boardGameObject.SetActive(DataContext.ShowBoard && DataContext.SimulationState != SimulationState.PreBegin);
        }

        private void UpdatePlayerScore()
        {
            // The score area is shown when the score is not hidden and there is a stat or extra
            // text; otherwise the texts and mask are hidden once and the method returns.
            if (!DataContext.HideScore && (DataContext.StatToShow.HasValue || DataContext.AdditionalStatText.HasValue))
            {
                statToShow = DataContext.StatToShow;
                if (!isShowingStat)
                {
                    playerScoreText.gameObject.SetActive(!isDefeated);
                    playerScoreDefeatedText.gameObject.SetActive(isDefeated);
                    playerScoreMask.gameObject.SetActive(true);
                    isShowingStat = true;
                }
            }
            else
            {
                if (isShowingStat)
                {
                    playerScoreText.gameObject.SetActive(false);
                    playerScoreDefeatedText.gameObject.SetActive(false);
                    playerScoreMask.gameObject.SetActive(false);
                    isShowingStat = false;
                }
                return;
            }

            // During PreEnd the text and the defeated styling are left as they are.
            if (DataContext.SimulationState == SimulationState.PreEnd)
            {
                return;
            }

            // -1 marks that only the additional text is shown.
            var score = statToShow.HasValue ? DataContext.Player.Stats.Get(statToShow.Value) : -1;
            if (score != previousPlayerScore || (!DataContext.AdditionalStatText.Equals(previousAdditionalStatText) || scoresToWin != DataContext.ScoreToWin))
            {
                previousAdditionalStatText = DataContext.AdditionalStatText;
                string playerScoreString;
                if (statToShow.HasValue)
                {
                    if (!DataContext.AdditionalStatText.HasValue)
                    {
                        playerScoreString = Strings.Localize(DataContext.ScoreStringId, score, DataContext.ScoreToWin);
                    }
                    else
                    {
                        // Stat and extra text are joined with four spaces.
                        playerScoreString = Strings.Localize(DataContext.ScoreStringId, score, DataContext.ScoreToWin) + "    " + Strings.Localize(DataContext.AdditionalStatText.Value);
                    }
                }
                else 
                {
                    playerScoreString = Strings.Localize(DataContext.AdditionalStatText.Value);
                }
                playerScoreText.text = playerScoreString;
                playerScoreDefeatedText.text = playerScoreString;
                previousPlayerScore = score;
                scoresToWin = DataContext.ScoreToWin;
            }

            // The defeated text style is used only in Campaign mode; in other modes a defeated
            // player keeps the normal text, and the mask shows whenever either text does.
            if (DataContext.SimulationState == SimulationState.Defeated)
            {
                isDefeated = true;
                playerScoreText.gameObject.SetActive(!isDefeated || DataContext.ModeType != ModeType.Campaign);
                playerScoreDefeatedText.gameObject.SetActive(isDefeated && DataContext.ModeType == ModeType.Campaign);
                playerScoreMask.gameObject.SetActive(playerScoreText.gameObject.activeSelf || playerScoreDefeatedText.gameObject.activeSelf);
            }
            else
            {
                isDefeated = false;
                playerScoreText.gameObject.SetActive(!isDefeated);
                playerScoreDefeatedText.gameObject.SetActive(isDefeated);
                playerScoreMask.gameObject.SetActive(playerScoreText.gameObject.activeSelf || playerScoreDefeatedText.gameObject.activeSelf);
            }
        }
    }
}
