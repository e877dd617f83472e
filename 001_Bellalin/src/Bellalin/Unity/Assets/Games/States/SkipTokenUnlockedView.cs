/*
 * Plays the reward scene for an unlocked skip token: a lock drops in while spinning into place, a
 * key shrinks in, the group shakes, the key turns and a token rises out with an overshoot.
 * OnInitialize starts that sequence as a coroutine, fills the ticker from the DataContext's
 * localized description and plays the reward sound. Update turns any touch contact into a Back
 * action, so a tap leaves the view. SoftDestroy stops the DOTween tweens on the tick container.
 */
using System.Collections;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Tweens.Easings;
using Bellalin.Common.Models.Utilities;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Resources;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games.States
{
    public class SkipTokenUnlockedView : ViewBase<Bellalin.Common.Models.Games.States.SkipTokenUnlockedMenu>
    {
        /// <summary>
        /// Kills DOTween tweens that target the TickContainer transform so they stop running while
        /// the view is torn down.
        /// </summary>
        public override void SoftDestroy()
        {
            base.SoftDestroy();

            var iconTransform = this.transform.FindChild("TickContainer");
            iconTransform.DOKill();
        }

        public void Update()
        {
            // any input will exit this view.
            var touchController = TouchController.Instance;
            // Any recorded contact point counts, wherever it landed.
            if (touchController.PointsOfLastContact.Count > 0)
            {
                TouchController.Instance.AddInput(
                    TouchController.Instance, ActionType.Back);
            }
        }

        protected override void OnInitialize()
        {
            var coinAndBox = this.transform.FindChild("CoinAndBox");
            StartCoroutine(AnimateInCoinAndBox(coinAndBox));

            var tickerContainer = this.transform.FindChild("TickerContainer");
            var tickerText = tickerContainer.FindChild("TickerText")
                .GetComponent<TextMeshPro>();
            // The description's arguments are substituted into its localized string before it is
            // shown.
            tickerText.text = BuildTickerText(DataContext.Description.StringId.Localize(DataContext.Description.Arguments));

            GameView.SoundPlayer.Play(SoundEffect.SkipTokenReward);
        }

        private string BuildTickerText(string text)
        {
            return text;
        }

        private IEnumerator AnimateInCoinAndBox(Transform coinAndBox)
        {
            // Kept hidden for one second, so the group appears only when the animation starts.
            coinAndBox.gameObject.SetActive(false);

            yield return new WaitForSeconds(1f);

            coinAndBox.gameObject.SetActive(true);

            var box = coinAndBox.transform.FindChild("Lock");
            var key = coinAndBox.transform.FindChild("Key");
            var token = coinAndBox.transform.FindChild("Token");
            // The token stays hidden until the key has turned.
            token.gameObject.SetActive(false);

            #region Bounce In BOX

            // box is jumping down into place
            var boxTargetPosition = box.transform.localPosition;
            // Starts 8 units above the target; the delta is negative, so easing from 0 to 1 moves
            // the box down onto its place.
            var boxStartPosition = boxTargetPosition + new UnityEngine.Vector3(0f, 8f);
            var boxDeltaPosition = boxTargetPosition - boxStartPosition;

            var boxTargetRotation = box.transform.localEulerAngles;
            // Starts half a turn off, so the box spins back 180 degrees as it falls.
            var boxStartRotation = boxTargetRotation + new UnityEngine.Vector3(0f, 0f, 180);
            var boxDeltaRotation = boxTargetRotation - boxStartRotation;

            var keyTargetScale = key.transform.localScale;
            // The key starts 4 units larger on x and y; a scale of 1 begins at 5 and shrinks to 1,
            // and z is unchanged.
            var keyStartScale = keyTargetScale + new UnityEngine.Vector3(4, 4);
            var keyDeltaScale = keyTargetScale - keyStartScale;

            box.transform.localPosition = boxStartRotation;
            key.transform.localScale = keyStartScale;
            // The key stays hidden until the box has landed.
            key.gameObject.SetActive(false);

            var runtime = 2f;
            // Position uses an overshooting back-out easing and rotation a cubic easing, both over
            // the same two seconds.
            for (var t = 0f; t < runtime; t += Time.deltaTime)
            {
                box.transform.localPosition = boxStartPosition +
                                              ElasticEasing.BackOut(0f, 1f, runtime, t)*boxDeltaPosition;
                box.transform.localEulerAngles = boxStartRotation +
                                                 CubicEasing.Ease(0f, 1f, runtime, t)*boxDeltaRotation;
                yield return null;
            }

            // Snaps to the exact targets, because the loop exits before t reaches runtime.
            box.transform.localPosition = boxTargetPosition;
            box.transform.localEulerAngles = boxTargetRotation;

            #endregion

            #region Key In

            key.gameObject.SetActive(true);

            // Stepping by deltaTime*2 makes the key shrink over about half a second.
            for (var t = 0f; t < 1; t += (Time.deltaTime*2f))
            {
                key.transform.localScale = UnityEngine.Vector3.Lerp(keyStartScale, keyTargetScale, t);
                yield return null;
            }
            key.transform.localScale = keyTargetScale;

            #endregion

            #region Shake It

            var coinAndBoxPosition = coinAndBox.transform.localPosition;
            // For 0.2 s the whole group jitters by up to 0.05 units on x and y each frame, then
            // returns to its saved position.
            for (var t = 0f; t < .2f; t += Time.deltaTime)
            {
                var position = coinAndBoxPosition;
                position.x += RandomHelper.RandomBetween(-.05f, .05f);
                position.y += RandomHelper.RandomBetween(-.05f, .05f);
                coinAndBox.transform.localPosition = position;
                yield return null;
            }
            coinAndBox.transform.localPosition = coinAndBoxPosition;

            #endregion

            #region Key Turn

            var keyStartRotation = key.transform.localEulerAngles;
            var keyTargetRotation = keyStartRotation + new UnityEngine.Vector3(0f, 0f, -90);
            // Stepping by deltaTime*5 makes the quarter turn take about 0.2 s.
            for (var t = 0f; t < 1; t += (Time.deltaTime*5f))
            {
                key.transform.localEulerAngles = UnityEngine.Vector3.Lerp(keyStartRotation, keyTargetRotation, t);
                yield return null;
            }
            key.transform.localEulerAngles = keyTargetRotation;

            #endregion

            #region Token Up

            token.gameObject.SetActive(true);

            var tokenTargetPosition = token.transform.localPosition;
            // The token starts at the group's local origin and rises to its authored position.
            var tokenStartPosition = UnityEngine.Vector3.zero;
            var tokenDeltaPosition = tokenTargetPosition - tokenStartPosition;
            runtime = 2f;
            for (var t = 0f; t < runtime; t += Time.deltaTime)
            {
                token.transform.localPosition =
                    tokenStartPosition + tokenDeltaPosition*ElasticEasing.BackOut(0f, 1f, runtime, t);
                yield return null;
            }

            token.transform.localPosition = tokenTargetPosition;

            #endregion
        }

        private IEnumerator AnimateTickerIn(TextMeshPro tickerText)
        {
            tickerText.gameObject.SetActive(false);

            yield return new WaitForSeconds(4);

            var targetPosition = tickerText.transform.localPosition;
            var startPosition = targetPosition + new UnityEngine.Vector3(0f, -2f);

            tickerText.gameObject.SetActive(true);
            tickerText.transform.localPosition = startPosition;
            for (var t = 0f; t < 1f; t += Time.deltaTime * 2f)
            {
                var position = UnityEngine.Vector3.Lerp(startPosition, targetPosition, t);
                tickerText.transform.localPosition = position;
                yield return null;
            }
            tickerText.transform.localPosition = targetPosition;
        }
    }
}
