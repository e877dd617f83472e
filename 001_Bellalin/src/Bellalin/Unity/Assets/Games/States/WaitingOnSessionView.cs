/*
 * Shows a waiting screen for a session: a status line, an error line and a hopping block-face
 * sprite. Each frame, Update calls UpdateStatus, which reads the model's HideStatus, SessionState
 * and ErrorMessage. It keeps the last values it saw in fields, so text is only rewritten when they
 * change. OnInitialize finds the child objects, runs UpdateStatus once, and starts the
 * AnimateSprite and AnimateText coroutines. After a half-second delay, each coroutine loops while
 * its object stays active, so UpdateStatus deactivating those objects ends them. The Home menu
 * item calls GoBack, which hands a Back action to the model.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;
using Bellalin.Unity.Assets.Resources;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
namespace Bellalin.Unity.Assets.Games.States
{
    /// <summary>
    /// View over the WaitingOnSession model. The child objects "Status", "ErrorMessage" and
    /// "Sprite" must exist, because OnInitialize dereferences each lookup without a null check.
    /// </summary>
    public class WaitingOnSessionView : ViewBase<WaitingOnSession>
    {
        private TextMeshPro statusText;
        private TextMeshPro errorMessageText;
        /// <summary>
        /// Last session state applied to the status text. It starts null, so the first UpdateStatus
        /// call always differs from the model and sets the text.
        /// </summary>
        private SessionState? sessionState;
        /// <summary>
        /// Last error message copied to the error text. It starts null, so a model error that is
        /// still null never triggers a write.
        /// </summary>
        private string errorMessage;
        private SpriteRenderer sprite;
        private ResourceRequest spriteRequest;
        /// <summary>
        /// Latched to true the first time the model asks to hide the status; nothing shown here
        /// sets it back to false. Both coroutines read it when deciding whether to show their
        /// objects.
        /// </summary>
        private bool hideStatus;

        public WaitingOnSessionView()
            : base()
        { }

        public void Update()
        {
            // Polls the model every frame rather than reacting to events, so all changes show up
            // through UpdateStatus.
            this.UpdateStatus();
        }

        protected override void OnInitialize()
        {
            // Binds the "Home" menu entry on this object to GoBack.
            MenuItemView.BindActionToMenu(this.gameObject, "Home", true, this.GoBack);

            // FindChild returns null for a missing child, so the .gameObject access would throw if
            // "Status" is absent.
            GameObject status = this.transform.FindChild("Status").gameObject;
            this.statusText = status.GetComponent<TextMeshPro>();

            GameObject errorMessage = this.transform.FindChild("ErrorMessage").gameObject;
            this.errorMessageText = errorMessage.GetComponent<TextMeshPro>();

            // UpdateStatus hides the sprite when the status is already hidden, so it is found first.
            this.sprite = this.transform.FindChild("Sprite").GetComponent<SpriteRenderer>();

            // Runs before the Loading check below so that sessionState already holds the model's
            // current state.
            this.UpdateStatus();

            // Outside Loading, the sprite starts turned by -90 degrees about z. The non-loading
            // animation branch never rotates it, so it stays at that angle.
            if (this.sessionState != SessionState.Loading)
            {
                this.sprite.transform.localEulerAngles += new Vector3(0, 0, -90);
            }
            // Kept hidden until AnimateSprite turns it on after its half-second delay.
            this.sprite.gameObject.SetActive(false);

            this.StartCoroutine(this.AnimateSprite());
            this.StartCoroutine(this.AnimateText());
        }

        private IEnumerator AnimateSprite()
        {
            // Picks one random block face for the whole life of this view; the loop below never
            // changes it.
            this.sprite.sprite = UI.ModernUI.Atlases.Instance.GetRandomBlockFace();

            yield return new WaitForSeconds(0.5f);

            // If the status is already hidden, the sprite stays inactive, the while loop never
            // runs and the coroutine ends.
            this.sprite.gameObject.SetActive(this.hideStatus == false);
            bool isFirstRun = true;
            // Alpha starts at zero so the first hop can fade the sprite in.
            Color color = this.sprite.color;
            color.a = 0;
            this.sprite.color = color;

            // The loop runs until UpdateStatus deactivates the sprite because the status has been
            // hidden.
            while (this.sprite.gameObject.activeSelf)
            {
                Vector3 startRotation = this.sprite.transform.localEulerAngles;
                Vector3 rotation = startRotation;

                Vector3 startPosition = this.sprite.transform.localPosition;
                Vector3 position = startPosition;

                // While loading, each cycle is a small hop with a quarter turn; in other states it
                // is a taller hop with no turn.
                if (this.sessionState == SessionState.Loading)
                {
                    // t advances at twice the frame time, so one hop lasts about half a second.
                    float t = 0;
                    while (t < 1f)
                    {
                        // The first hop fades in instead of rotating; every later hop rotates.
                        if (isFirstRun)
                        {
                            color.a = t;
                            this.sprite.color = color;
                        }
                        else
                        {
                            float theta = Mathf.Lerp(0, 90, t);
                            rotation.z = startRotation.z - theta;
                            this.sprite.transform.localEulerAngles = rotation;
                        }

                        // Vertical offset follows sin(t·π) scaled by 0.2, so it is 0 at the start
                        // and end and peaks at 0.2 when t is 0.5.
                        position.y = startPosition.y + (Mathf.Sin(t * Mathf.PI) * 0.2f);
                        this.sprite.transform.localPosition = position;

                        yield return null;
                        t += (Time.deltaTime * 2);
                    }

                    // t stops just short of 1, so the rotation is snapped to exactly -90 degrees
                    // from the start. This keeps the quarter turns from drifting.
                    if (!isFirstRun)
                    {
                        this.sprite.transform.localEulerAngles = startRotation + new Vector3(0f, 0f, -90);
                    }
                    isFirstRun = false;
                }
                else
                {
                    float t = 0;
                    while (t < 1f)
                    {

                        if (isFirstRun)
                        {
                            color.a = t;
                            this.sprite.color = color;
                        }

                        // Same half-sine hop as the loading branch but with 0.5 height, e.g. 0.5
                        // above start at t = 0.5.
                        position.y = startPosition.y + (Mathf.Sin(t * Mathf.PI) * 0.5f);
                        this.sprite.transform.localPosition = position;

                        yield return null;
                        t += (Time.deltaTime * 2);
                    }
                    isFirstRun = false;
                }

                // Puts the sprite back at its resting height so the next cycle's offsets start
                // from the same point.
                this.sprite.transform.localPosition = startPosition;
                // Rests 0.25 s between hops while the model is loading and 1 s otherwise.
                float timeToWait = DataContext.SessionState == SessionState.Loading ? 0.25f : 1f;
                yield return new WaitForSeconds(timeToWait);
            }
        }

        private IEnumerator AnimateText()
        {
            // Both texts stay hidden during the same half-second delay the sprite uses.
            this.statusText.gameObject.SetActive(false);
            this.errorMessageText.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.5f);

            this.statusText.gameObject.SetActive(this.hideStatus == false);
            this.errorMessageText.gameObject.SetActive(true);

            // characterCount comes from the text's mesh info, which UpdateStatus refreshes with
            // ForceMeshUpdate. It is read once, here.
            int maxCharacters = this.statusText.textInfo.characterCount;
            int charactersToHide = maxCharacters;
            // Begins with no characters visible: all maxCharacters are hidden.
            this.statusText.maxVisibleCharacters = maxCharacters - charactersToHide;

            while (this.statusText.gameObject.activeSelf)
            {
                // While loading, one more character is revealed per step. Once the whole line
                // shows, it pauses, then empties and starts again.
                if (this.sessionState == SessionState.Loading)
                {
                    charactersToHide--;
                    // After reaching zero, the next step would go to -1, so the count wraps back
                    // to hiding everything. With 10 characters, the visible count runs 1, 2, …, 10
                    // and then 0.
                    if (charactersToHide < 0)
                    {
                        charactersToHide = maxCharacters;
                    }

                    this.statusText.maxVisibleCharacters = maxCharacters - charactersToHide;
                }
                else
                {
                    // In any non-loading state, the full text is shown and the coroutine ends. The
                    // larger of characterCount and the string length is used so the limit covers
                    // the whole string.
                    this.statusText.maxVisibleCharacters = Math.Max(this.statusText.textInfo.characterCount, this.statusText.text.Length);
                    break;
                }

                // Lingers 0.5 s when the full text is visible and 0.1 s between single-character
                // steps.
                float timeToWait = charactersToHide == 0 ? 0.5f : 0.1f;
                yield return new WaitForSeconds(timeToWait);
            }
        }

        private void GoBack()
        {
            // Sends Back to the model as an input action, with NullController.Instance as the
            // source.
            this.DataContext.OnInput(NullController.Instance, ActionType.Back);
        }

        private void UpdateStatus()
        {
            // Once the model asks to hide the status, the session-state branch below is skipped,
            // so the status text stops updating.
            if (this.DataContext.HideStatus == true)
            {
                // The hide is done only on the first such frame; later frames find the flag
                // already set and do nothing.
                if (this.hideStatus == false)
                {
                    this.hideStatus = true;
                    this.statusText.gameObject.SetActive(false);
                    this.sprite.gameObject.SetActive(false);
                }
            }
            else
            {
                // The status text is recomputed only when the model's state differs from the
                // cached one.
                if (this.sessionState != this.DataContext.SessionState)
                {
                    this.sessionState = this.DataContext.SessionState;

                    StringId statusStringId;
                    switch (this.sessionState)
                    {
                        // Several setup and play states share the generic Loading text.
                        case SessionState.None:
                        case SessionState.Loading:
                        case SessionState.SearchingForBoard:
                        case SessionState.Collecting:
                        case SessionState.Competing:
                            statusStringId = StringId.Loading;
                            break;
                        case SessionState.WaitingOnOpponent:
                            statusStringId = StringId.WaitingForOpponent;
                            break;
                        case SessionState.AgreeToStartRematch:
                            statusStringId = StringId.AgreeToRematch;
                            break;
                        case SessionState.MakingRematchRequest:
                            statusStringId = StringId.MakingRematchRequest;
                            break;
                        case SessionState.VerifyingRematchRequest:
                            statusStringId = StringId.VerifyingRematchRequest;
                            break;
                        case SessionState.RematchPending:
                        case SessionState.RematchFinding:
                            statusStringId = StringId.RematchFinding;
                            break;
                        // Any state not listed falls through to the searching-for-opponent text.
                        default:
                        case SessionState.SearchingForOpponent:
                            statusStringId = StringId.SearchingForOpponent;
                            break;
                    }

                    string old = this.statusText.text;
                    string newText = Strings.Localize(statusStringId);
                    // Consecutive states that map to the same string, such as Loading then
                    // Collecting, leave the text and its mesh untouched.
                    if (newText != old)
                    {
                        this.statusText.text = newText;
                        // Rebuilds the mesh now so textInfo.characterCount matches the new string
                        // this frame instead of after the next render.
                        this.statusText.ForceMeshUpdate();

                        // Set the max that will be used in AnimateText iterations.
                        this.statusText.maxVisibleCharacters = Math.Max(this.statusText.textInfo.characterCount, this.statusText.text.Length);
                    }
                }
            }

            // The error text is only written when the model's message changes. This runs even
            // while the status is hidden.
            if (errorMessage != this.DataContext.ErrorMessage)
            {
                errorMessage = this.DataContext.ErrorMessage;
                // A null message clears the visible error text.
                if (errorMessage == null)
                {
                    this.errorMessageText.text = string.Empty;
                }
                else
                {
                    this.errorMessageText.text = errorMessage;
                }
            }
        }
    }
}
