/*
 * Shows a simulation as a small thumbnail. It is placed from Position and the context's Z, fades
 * with the context's Opacity, and shows a localized score for the stat chosen in StatToShow.
 * OnInitialize finds the "Board" child, hands it the board and simulation, and broadcasts
 * Initialize. Update then refreshes position, score and opacity each frame. Once the context is no
 * longer active, Update soft-destroys the board view and destroys this object, and the
 * hasSoftDestroyedChildren flag stops all later work.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Resources;
using TMPro;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Simulations;
using Bellalin.Unity.Assets.Boards;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Stats;
using Bellalin.Unity;
using Bellalin.Common.Models.Players;

namespace Bellalin.Unity.Assets.Simulations
{
    public class SimulationThumbnailView : ViewBase<ISimulation>
    {
        private GameObject boardGameObject;
        /// <summary>
        /// Set once SoftDestroyChildren has run; Update and SoftDestroyChildren both return at once
        /// afterwards.
        /// </summary>
        private bool hasSoftDestroyedChildren;
        private TextMeshPro playerScoreText;
        private float opacity = 1f;
        private bool scoreHidden;
        private bool isShowingStat;
        private StatType? statToShow;
        /// <summary>
        /// Null until a score is drawn, so the first comparison with a real score differs and the
        /// text gets written.
        /// </summary>
        private int? previousPlayerScore;
        private int scoresToWin;

        public StatType? StatToShow
        {
            get { return this.statToShow; }
            set { this.statToShow = value; }
        }

        public Vector3 Position { get; private set; }

        public void SetPosition(Vector3 position)
        {
            this.Position = position;
            this.UpdatePosition();
        }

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
            this.UpdatePlayerScore();
            this.UpdateOpacity();
        }

        public override void SoftDestroyChildren()
        {
            if (hasSoftDestroyedChildren)
            {
                return;
            }
            this.boardGameObject.GetComponent<BoardThumbnailView>().SoftDestroyChildren();
            hasSoftDestroyedChildren = true;
        }

        protected override void OnInitialize()
        {
            LayoutManager.Instance.ResetCamera();

            this.boardGameObject = transform.FindChild("Board").gameObject;

            BoardThumbnailView boardView = this.boardGameObject.GetComponent<BoardThumbnailView>();
            boardView.Initialize(DataContext.Board);
            boardView.SetSimulation(DataContext);

            playerScoreText = boardGameObject.transform.FindChild("Score").gameObject.GetComponent<TextMeshPro>();
            // Starts true to match the score object's active state, so the first UpdatePlayerScore
            // hides it if no stat is chosen.
            isShowingStat = true;

            previousPlayerScore = null;

            hasSoftDestroyedChildren = false;

            // Sends the simulation to every component on this object or its children that has an
            // Initialize method taking it.
            BroadcastMessage("Initialize", DataContext);

            this.UpdateOpacity();
            this.UpdatePlayerScore();
            this.UpdatePosition();
        }

        private void UpdatePlayerScore()
        {
            // scoreHidden starts false; when HideScore flips, the score object is shown or hidden
            // and isShowingStat follows, so the stat checks below stay in step.
            if (DataContext.HideScore != scoreHidden)
            {
                scoreHidden = DataContext.HideScore;
                playerScoreText.gameObject.SetActive(!scoreHidden);
                isShowingStat = !scoreHidden;
            }

            if (scoreHidden)
            {
                return;
            }

            if (!StatToShow.HasValue)
            {
                if (isShowingStat)
                {
                    playerScoreText.gameObject.SetActive(false);
                    isShowingStat = false;
                }
                return;
            }
            if (!isShowingStat)
            {
                playerScoreText.gameObject.SetActive(true);
                isShowingStat = true;
            }

            var score = DataContext.Player.Stats.Get(StatToShow.Value);
            // The text is rebuilt only when the score or ScoreToWin changed; going from 3 of 10 to
            // 4 of 10 rewrites it, while an unchanged 4 of 10 does not.
            if (score != previousPlayerScore || scoresToWin != DataContext.ScoreToWin)
            {
                var playerScoreString = Strings.Localize(DataContext.ScoreStringId, score, DataContext.ScoreToWin);
                this.playerScoreText.text = playerScoreString;
                previousPlayerScore = score;
                scoresToWin = DataContext.ScoreToWin;
            }
        }

        private void UpdatePosition()
        {
            // Y is negated, so a larger Position.y places the thumbnail lower; Z is negated for
            // depth.
            transform.localPosition = new Vector3(Position.x, -Position.y, -DataContext.Z);
        }

        private void UpdateOpacity()
        {
            // Differences up to 0.005 are ignored, so SetOpacity is not called every frame for
            // tiny changes.
            if (Math.Abs(opacity - DataContext.Opacity) > 0.005f)
            {
                opacity = DataContext.Opacity;
                GameObjectPlus.SetOpacity(DataContext.Opacity);
            }
        }

        /// <summary>
        /// Lowers opacity by 0.1 once per frame, about ten frames, and destroys the wrapped object
        /// when the loop ends.
        /// </summary>
        private IEnumerator FadeOut(GameObjectPlus gameObjectPlus)
        {
            for (var opacity=1f; opacity>=0f; opacity-=0.1f)
            {
                gameObjectPlus.SetOpacity(opacity);
                yield return null;
            }
            Destroy(gameObjectPlus.GameObject);
        }

        /// <summary>
        /// Raises opacity by 0.1 per frame, then sets exactly 1 because the loop stops below 1.
        /// </summary>
        private IEnumerator FadeIn(GameObjectPlus gameObjectPlus)
        {
            for (var opacity = 0f; opacity < 1f; opacity += 0.1f)
            {
                gameObjectPlus.SetOpacity(opacity);
                yield return null;
            }
            gameObjectPlus.SetOpacity(1f);
        }
    }
}
