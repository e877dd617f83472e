/*
 * Shows a localized signing-in status while two coroutines animate it: a sprite that fades in,
 * then tumbles in 90-degree steps with a small hop, and text that reveals itself one character at
 * a time. Both coroutines poll the DataContext's GotSigninCallback flag on each cycle. Once it is
 * set, the text shows in full and its loop ends, and the sprite switches to higher hops with
 * longer pauses. OnInitialize sets and measures the text before starting the text coroutine,
 * because the reveal reads the character count that measurement produced.
 */
using System.Collections;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games.States
{
    public class SigningInView : ViewBase<SigningIn>
    {
        private TextMeshPro statusText;
        private SpriteRenderer sprite;

        /// <summary>
        /// Fills and measures the status text first, then hides the sprite so it appears only after
        /// the coroutine's half-second delay.
        /// </summary>
        protected override void OnInitialize()
        {
            statusText = this.transform.FindChild("Status").gameObject.GetComponent<TextMeshPro>();

            UpdateStatus();

            sprite = this.transform.FindChild("Sprite").GetComponent<SpriteRenderer>();
            sprite.gameObject.SetActive(false);

            StartCoroutine(AnimateSprite());
            StartCoroutine(AnimateText());
        }

        private IEnumerator AnimateSprite()
        {
            // One random block face is picked per view, and every later pass of the loop reuses
            // it.
            sprite.sprite = UI.ModernUI.Atlases.Instance.GetRandomBlockFace();

            yield return new WaitForSeconds(.5f);

            sprite.gameObject.SetActive(true);

            var isFirstRun = true;
            // Alpha starts at zero so the first pass of the loop can fade the sprite in.
            var color = sprite.color;
            color.a = 0f;
            sprite.color = color;
            // Each pass re-reads the current rotation and position, so the 90-degree steps add up
            // from turn to turn.
            while (sprite.gameObject.activeSelf)
            {
                var startRotation = sprite.transform.localEulerAngles;
                var rotation = startRotation;

                var startPosition = sprite.transform.localPosition;
                var position = startPosition;

                if (DataContext.GotSigninCallback)
                {
                    // Stepping t by deltaTime*2 makes each hop last about half a second; sin(t*pi)
                    // peaks at 0.5 units when t is 0.5 and falls back to zero.
                    for (var t = 0f; t < 1f; t += (Time.deltaTime*2f))
                    {
                        position.y = startPosition.y + Mathf.Sin(t*Mathf.PI)*0.5f;
                        sprite.transform.localPosition = position;
                        yield return null;
                    }
                }
                else
                {
                    for (var t = 0f; t < 1f; t += Time.deltaTime*2f)
                    {
                        // The first pass only fades in; every later pass turns 90 degrees
                        // clockwise.
                        if (isFirstRun) // fade in
                        {
                            color.a = t;
                            sprite.color = color;
                        }
                        else // rotate 90
                        {
                            var theta = Mathf.Lerp(0f, 90f, t);
                            rotation.z = startRotation.z - theta;
                            sprite.transform.localEulerAngles = rotation;
                        }

                        position.y = startPosition.y + Mathf.Sin(t*Mathf.PI)*0.2f;
                        sprite.transform.localPosition = position;

                        yield return null;
                    }

                    if (isFirstRun == false)
                    {
                        // Snaps to an exact -90 step, since the loop stops before t reaches 1 and
                        // the lerp alone would fall slightly short.
                        sprite.transform.localEulerAngles = startRotation + new Vector3(0f, 0f, -90);
                    }

                    isFirstRun = false;
                }

                // Restores the resting height so the last frame's partial hop does not leave the
                // sprite raised.
                sprite.transform.localPosition = startPosition;
                // After sign-in the pause between hops grows from a quarter second to one second.
                var timeToWait = DataContext.GotSigninCallback ? 1f : .25f;
                yield return new WaitForSeconds(timeToWait);
            }
        }

        private IEnumerator AnimateText()
        {
            statusText.gameObject.SetActive(false);

            yield return new WaitForSeconds(.5f);

            statusText.gameObject.SetActive(true);

            // Uses the count measured in UpdateStatus; the reveal begins with every character
            // hidden.
            var maxCharacters = statusText.textInfo.characterCount;

            var charactersToHide = maxCharacters;
            statusText.maxVisibleCharacters = maxCharacters - charactersToHide;

            while (statusText.gameObject.activeSelf)
            {
                // are we there? return.
                if (DataContext.GotSigninCallback)
                {
                    statusText.maxVisibleCharacters = statusText.textInfo.characterCount;
                    break;
                }

                // remove a character. if empty, refill.
                charactersToHide--;
                // Example with 10 characters: the hidden count runs 9, 8 … 0, showing 1 to 10
                // characters, then wraps to 10 so nothing shows and the cycle restarts.
                if (charactersToHide < 0)
                {
                    charactersToHide = maxCharacters;
                }

                // show focus.
                statusText.maxVisibleCharacters = maxCharacters - charactersToHide;

                // Holds the full text for half a second before wrapping; otherwise each new
                // character appears after 0.1 s.
                var timeToWait = charactersToHide == 0 ? .5f : .1f;
                yield return new WaitForSeconds(timeToWait);
            }
        }

        private void UpdateStatus()
        {
            var text = Strings.Localize(StringId.SigningIn);
            statusText.text = text;
            // ForceMeshUpdate fills textInfo immediately rather than at render time, so
            // characterCount is valid on the next line.
            statusText.ForceMeshUpdate();
            statusText.maxVisibleCharacters = statusText.textInfo.characterCount;
        }
    }
}
