/*
 * Shows one cutscene caption for a CutscenePlayer data context. OnInitialize stores the current
 * caption, fills the label with localized text, and takes one of two paths: a landscape
 * introduction banner shown at once, or a coroutine that fades in the background and speaker
 * portraits and types the text one letter at a time. Optional effects run alongside the typing: a
 * screen flash, zooms, shakes, bumps and a nag wobble. Progress is gated through
 * DataContext.CanAdvance, which is cleared on initialize and set, with ShouldUnload, once the text
 * is done. All coroutines read currentCaption, and the destroy paths kill DOTween tweens on the
 * hand pointer.
 */
using System;
using System.Collections;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.PuzzleMode.Cutscenes;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Tweens;
using Bellalin.Common.Models.Tweens.Easings;
using Bellalin.Unity.Assets.Backgrounds;
using static Bellalin.Unity.Assets.Games.GameView;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.UI.ModernUI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Random = Bellalin.Common.Models.Utilities.RandomHelper;

namespace Bellalin.Unity.Assets.PuzzleMode
{
    /// <summary>
    /// OnInitialize must run before any coroutine here, because they all read the currentCaption
    /// field it sets. The effect coroutines move the "Background" child of transform.parent.parent,
    /// and the shakes move transform.parent.
    /// </summary>
    public class CaptionView : ViewBase<CutscenePlayer>
    {
        /// <summary>
        /// In portrait mode Speaker0 is the single speaker image. Speaker1 and Speaker2 are the
        /// left and right images for two-speaker captions. Every non-introduction caption fades all
        /// three, so they are referenced even when hidden.
        /// </summary>
        public Image Speaker0;
        public Image Speaker1;
        public Image Speaker2;
        public TextMeshProUGUI Label;
        /// <summary>
        /// An optional pointer; every use checks it for null, so it can be left unassigned.
        /// </summary>
        public GameObject Hand;
        
        /// <summary>
        /// Set once in OnInitialize and read by AnimateCaptionLabel, SetSpeakerColor and the zoom
        /// coroutines to pick effects and sounds.
        /// </summary>
        private Caption currentCaption;
        /// <summary>
        /// Set in AnimateCaptionLabel: Speaker0 in portrait, otherwise the "Speaker" child of the
        /// background. It is then read by SetDualSpeakers and SetSpeakerColor.
        /// </summary>
        private Image speaker;
        /// <summary>
        /// Stays null when the caption view has no "Continue" child; the end of AnimateCaptionLabel
        /// checks for this.
        /// </summary>
        private TextMeshProUGUI continuePrompt;

        /// <summary>
        /// Kills Hand tweens before the base teardown, so the endless yoyo move started in
        /// OnInitialize stops animating the hand.
        /// </summary>
        public override void SoftDestroyChildren()
        {
            if (Hand != null)
            {
                Hand.transform.DOKill();
            }
            base.SoftDestroyChildren();
        }

        /// <summary>
        /// Kills tweens on both this transform and the hand before the base soft destroy runs.
        /// </summary>
        public override void SoftDestroy()
        {
            transform.DOKill();

            if (Hand != null)
            {
                Hand.transform.DOKill();
            }
            
            base.SoftDestroy();
        }

        /// <summary>
        /// A Unity destroy message. It covers the case where the object is destroyed without going
        /// through SoftDestroy, so the looping hand tween is still killed.
        /// </summary>
        public void OnDestroy()
        {
            if (Hand != null)
            {
                Hand.transform.DOKill();
            }
        }

        public void Update()
        {
            if (DataContext == null)
                return;
        }

        /// <summary>
        /// CanAdvance is cleared first, so the player cannot skip the caption while it animates.
        /// Only the landscape introduction path sets it back to true right away; the other path
        /// leaves that to the end of AnimateCaptionLabel.
        /// </summary>
        protected override void OnInitialize()
        {
            DataContext.CanAdvance = false;
            
            currentCaption = DataContext.CurrentCaption;

            // A landscape introduction is a static banner with no typing coroutine. The prefab
            // needs children named "Label" and "Introducing", because FindChild returning null
            // would make GetComponent throw here.
            if (currentCaption.Speaker == Speaker.Introduction && !LayoutManager.Instance.IsInPortraitMode() )
            {
                var text = transform.FindChild("Label").GetComponent<TextMeshProUGUI>();
                text.text = Strings.Localize(currentCaption.Text);

                var textIntro = transform.FindChild("Introducing").GetComponent<TextMeshProUGUI>();

                textIntro.text = Strings.Localize(StringId.Introducing);
                

                // The banner plays only the beginning sound; no end sound or per-letter sound is
                // played on this path.
                DataContext.PlayCurrentSoundBeginning();

                var backgroundRect = gameObject.GetComponent<RectTransform>();
                // This is the same resting position that AnimateIntroductionLabel slides to, so
                // the banner appears already in its final place.
                var targetPosition = new Vector2(0, 160);
                backgroundRect.anchoredPosition = targetPosition;

                DataContext.CanAdvance = true;
                DataContext.ShouldUnload = true;
            }
            else
            {
				var speakerText = this.Label;
				// The default empty string is passed as the format argument for every caption not
				// listed in the switch below.
				object arguments = string.Empty;

				// Caption15 and Caption18 are formatted with the localized Caption17 string built
				// from the platform and service type. Caption2017 is formatted with the
				// TotalMonstersCrushed stat.
				switch (currentCaption.Text)
                {
                    case StringId.Caption15:
                    case StringId.Caption18:
                        arguments = Strings.Localize(StringId.Caption17, DataContext.PlatformType, DataContext.PlatformServiceType);
                        break;
                    case StringId.Caption2017:
                        arguments = DataContext.Stats.Get(StatType.TotalMonstersCrushed);
                        break;
                }

                // An introduction reaching this branch is in portrait mode. The localized
                // Introducing string goes on the first line and the caption text on the second,
                // both in the shared Label. The arguments are not used here.
                if (currentCaption.Speaker == Speaker.Introduction)
                {    
					speakerText.text = string.Format("{0}\n{1}", Strings.Localize(StringId.Introducing), Strings.Localize(currentCaption.Text));
                }
                else
                {               
					speakerText.text = Strings.Localize(currentCaption.Text, arguments);
                }

				// gameObject is passed as captionView, and the coroutine looks up its "Label",
				// "Background" and "Continue" children by name.
				StartCoroutine(AnimateCaptionLabel(gameObject));
            }

            if (this.Hand != null)
            {
                // The hand shows only for free-to-play settings, on the first panel, at caption
                // index 1. Every other case hides it.
                if (DataContext.Settings.GameServiceSettings.IsFreeToPlay && DataContext.CurrentPanelId == PanelId.First && DataContext.CurrentCaptionIndex == 1)
                {
                    this.Hand.transform.localScale = Vector3.zero;
                    // The hand starts at zero scale and, after a 1.5 s delay, grows to 1.5 over
                    // 0.5 s with an OutBack overshoot.
                    this.Hand.transform.DOScale(1.5F, 0.5F).SetDelay(1.5F).SetEase(Ease.OutBack);
                    // SetRelative with Yoyo and -1 loops moves the hand 33 units right and back
                    // every 0.35 s until the tween is killed in one of the destroy methods.
                    this.Hand.transform.DOLocalMove(new Vector3(33F, 0F), 0.35F).SetLoops(-1, LoopType.Yoyo).SetRelative(true);
                }
                else
                {
                    this.Hand.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Runs only when camera shaders are supported; otherwise it ends at once. In that case the
        /// check before the typing loop in AnimateCaptionLabel plays the beginning sound instead.
        /// Camera.main must carry a ScreenOverlay component.
        /// </summary>
        private IEnumerator FlashScreen()
        {
            if (PlatformServicesView.Instance.GameServiceSettings.SupportsCameraShaders)
            {
                // Held true for the whole flash and reset at the end. The overlay's original
                // intensity is likewise saved and restored.
                BackgroundManager.OverrideScreenOverlay = true;
                
                var screenOverlay = Camera.main.GetComponent<ScreenOverlay>();
                var originalIntensity = screenOverlay.intensity;
                
                screenOverlay.intensity = 0;
                screenOverlay.enabled = true;
                
                // The rate is 16 per second, so the ramp up lasts about 1/16 s. The value is
                // written before t advances, so the last value written stays just below 1.
                for (var t=0f; t<1f; )
                {
                    screenOverlay.intensity = t;
                    yield return null;
                    t += Time.deltaTime * 16;
                }
                            
                // The beginning sound is timed to the peak of the flash, before the fade out.
                DataContext.PlayCurrentSoundBeginning();
                
                // Fades out at 8 per second, about 1/8 s, which is twice as long as the ramp up.
                for (var t=0f; t<1f; )
                {
                    screenOverlay.intensity = 1 - t;
                    yield return null;
                    t += Time.deltaTime * 8;
                }
                
                screenOverlay.enabled = false;
                screenOverlay.intensity = originalIntensity;
                
                BackgroundManager.OverrideScreenOverlay = false;
            }
        }
                
        /// <summary>
        /// Scales the panel background by 0.2 on x and y over about 1/8 s, then back over the same
        /// time. For example, a scale of (1,1,1) with zoomIn goes to (1.2,1.2,1) and returns. Its
        /// only caller passes true, since it has just checked for ZoomInAndOut.
        /// </summary>
        private IEnumerator AnimateZoomInAndOut(bool zoomIn)
        {
            var panelSprite = transform.parent.parent.transform.FindChild("Background");
            var scale = panelSprite.transform.localScale;
            var targetScale = scale;
            var delta = new Vector3(0.2f, 0.2f);
            
            if (zoomIn)
            {
                targetScale += delta;
            }
            else
            {
                targetScale -= delta;
            }
                        
            for (var t=0f; t<1f; )
            {
                panelSprite.transform.localScale = Vector3.Lerp(scale, targetScale, t);
                yield return null;
                t += Time.deltaTime * 8;
            }

            for (var t=0f; t<1f; )
            {
                panelSprite.transform.localScale = Vector3.Lerp(targetScale, scale, t);
                yield return null;
                t += Time.deltaTime * 8;
            }
        }

        /// <summary>
        /// An introduction banner with typing: after 0.5 s the Loading sound plays, then the banner
        /// fades in while sliding down. After a further 0.25 s the label types out, and CanAdvance
        /// and ShouldUnload are set at the end.
        /// </summary>
        private IEnumerator AnimateIntroductionLabel(GameObject introView)
        {
            TextMeshProUGUI label = LayoutManager.Instance.IsInPortraitMode() ? this.Label : introView.transform.FindChild("Label").GetComponent<TextMeshProUGUI>();
            var background = introView.transform.FindChild("Background").GetComponent<Image>();

            var captionColor = Color.white;
            background.color = captionColor;

            label.color = Color.black;
            label.gameObject.SetActive(false);

            const float targetColor = 1f;
            const int startColor = 0;

            // Animate in background
            var backgroundRect = introView.GetComponent<RectTransform>();

            var targetPosition = new Vector2(0, 160);
            // Starts 50 units above the rest position, at (0,210), and slides down to (0,160) in
            // about 0.2 s at a rate of 5.
            var startPosition = targetPosition + new Vector2(0, 50);

            background.SetOpacity(Mathf.Lerp(startColor, targetColor, 0));
            backgroundRect.anchoredPosition = Vector3.Lerp(startPosition, targetPosition, 0);

            yield return new WaitForSeconds(0.5f);
            SoundPlayer.Play(SoundEffect.Loading);
            
            for (float t = 0; t < 1; )
            {
                background.SetOpacity(Mathf.Lerp(startColor, targetColor, t));
                backgroundRect.anchoredPosition = Vector3.Lerp(startPosition, targetPosition, t);
                yield return null;
                t += (Time.deltaTime * 5);
            }

            // Snaps to the exact end values, because the loop's last write used a t just below 1.
            backgroundRect.anchoredPosition = targetPosition;
            background.SetOpacity(targetColor);

            yield return new WaitForSeconds(0.25f);

            // Animate in label; typing out text
            label.gameObject.SetActive(true);
            // The label has just been activated with new text; forcing the mesh update makes
            // textInfo.characterCount match that text before it is read.
            label.ForceMeshUpdate();

            var numChars = label.textInfo.characterCount;
            label.maxVisibleCharacters = 0;

            var timeBetweenCharacters = currentCaption.TimeBetweenLetters;
            var zoomIn = false;
            switch (currentCaption.Effect)
            {
                case CaptionEffect.Zoom:
                case CaptionEffect.BigZoom:
                    zoomIn = true;
                    // Zoom and BigZoom triple the font size and raise the label by 0.4 local
                    // units. The mesh is rebuilt again, and the character count read above is
                    // unchanged.
                    label.fontSize *= 3;
                    
                    var dudePosition = label.transform.localPosition;
                    dudePosition.y += 0.4f;
                    label.transform.localPosition = dudePosition;
                    label.ForceMeshUpdate();
                    break;

                case CaptionEffect.ZoomFast:
                    zoomIn = true;
                    break;
            }

            // ShowInFlash skips the beginning sound on this path.
            if (currentCaption.Effect != CaptionEffect.ShowInFlash)
            {
                DataContext.PlayCurrentSoundBeginning();
            }

            var elapsedTime = 0f;

            while (label.maxVisibleCharacters < numChars)
            {    
                label.maxVisibleCharacters += 1;

                // maxVisibleCharacters - 1 is the index of the letter just revealed; whitespace
                // gets no character sound.
                if (!char.IsWhiteSpace(label.text[label.maxVisibleCharacters - 1]))
                {
                    DataContext.PlayCharacterSound();
                }
                

                // The delay per letter is fixed, so typing takes about numChars times
                // TimeBetweenLetters. For example, 40 letters at 0.05 s take 2 s.
                var timeToWait = timeBetweenCharacters;                

                elapsedTime += timeToWait;

                yield return new WaitForSeconds(timeToWait);
            }

            DataContext.PlayCurrentSoundEnd();

            // Set only after every letter is shown and the end sound has been started.
            DataContext.CanAdvance = true;
            DataContext.ShouldUnload = true;
        }
        
        /// <summary>
        /// The main caption sequence. Portrait mode uses this view's own Label and Speaker0 fields;
        /// landscape looks the label and speaker up under the passed view.
        /// </summary>
        private IEnumerator AnimateCaptionLabel(GameObject captionView)
        {
            TextMeshProUGUI label = LayoutManager.Instance.IsInPortraitMode() ? this.Label : captionView.transform.FindChild("Label").GetComponent<TextMeshProUGUI>();
            var background = captionView.transform.FindChild("Background").GetComponent<Image>();
            speaker = LayoutManager.Instance.IsInPortraitMode() ? this.Speaker0 : background.transform.FindChild("Speaker").GetComponent<Image>();           

            var continueGameObject = captionView.transform.FindChild("Continue");

            if (continueGameObject != null)
            {
                continuePrompt = continueGameObject.GetComponent<TextMeshProUGUI>();
                continuePrompt.gameObject.SetActive(false);
            }
            
            // Gem and Introduction hide the portrait, and the four combined speakers go through
            // SetDualSpeakers. Any other speaker resolves to one resource name, which is looked up
            // in the speaker atlas and then darkened if it is a silhouette.
            switch (currentCaption.Speaker)
            {
                case Speaker.Gem:
                case Speaker.Introduction:
                    speaker.gameObject.SetActive(false);
                    break;
                
                case Speaker.Felix10Ezio30:
                case Speaker.Zahra20Lilac10:
                case Speaker.Temple5Giorgio20:
                case Speaker.Mishka5Giorgio5:
                    SetDualSpeakers(currentCaption.Speaker);
                    break;
                
                default:
                    string speakerName,
                           speakerPath = CaptionSpeakerToImageHelper.GetResourceFor(currentCaption.Speaker, out speakerName);

                    speaker.sprite = ToSprite(speakerName);
                    SetSpeakerColor();
                    break;
            }

            // The background is white, and the label is black and hidden until the typing begins.
            var captionColor = Color.white;
            background.color = captionColor;

            label.color = Color.black;
            label.gameObject.SetActive(false);

            const float targetColor = 1f;
            const int startColor = 0;

            // Animate in background
            background.SetOpacity(Mathf.Lerp(startColor, targetColor, 0));
            // All three speaker images start transparent together, so any that are active fade in
            // step with the background.
            speaker.SetOpacity(Mathf.Lerp(startColor, targetColor, 0));
            Speaker1.SetOpacity(Mathf.Lerp(startColor, targetColor, 0));
            Speaker2.SetOpacity(Mathf.Lerp(startColor, targetColor, 0));

            yield return new WaitForSeconds(0.5f);
            
            // A landscape flash runs as its own coroutine, and the fade waits a further 0.5 s. The
            // fade therefore starts 1 s after the coroutine begins instead of 0.5 s.
            if (currentCaption.Effect == CaptionEffect.ShowInFlash && !LayoutManager.Instance.IsInPortraitMode() )
            {
                StartCoroutine(FlashScreen());
                yield return new WaitForSeconds(0.5f);
            }

            SoundPlayer.Play(SoundEffect.Loading);
            
            // At a rate of 5 the fade takes about 0.2 s. The loop exits with the last write below
            // 1, hence the snap to full opacity below.
            for (float t = 0; t < 1; )
            {
                background.SetOpacity(Mathf.Lerp(startColor, targetColor, t));
                speaker.SetOpacity(Mathf.Lerp(startColor, targetColor, t));
                Speaker1.SetOpacity(Mathf.Lerp(startColor, targetColor, t));
                Speaker2.SetOpacity(Mathf.Lerp(startColor, targetColor, t));
                yield return null;
                t += (Time.deltaTime * 5);
            }

            background.SetOpacity(targetColor);
            speaker.SetOpacity(targetColor);
            Speaker1.SetOpacity(targetColor);
            Speaker2.SetOpacity(targetColor);

            yield return new WaitForSeconds(0.25f);

            // At most one panel effect starts here, only in landscape, and it runs at the same
            // time as the typing below.
            if (!LayoutManager.Instance.IsInPortraitMode() )
            {
                if (currentCaption.Effect == CaptionEffect.ZoomInAndOut)
                {
                    StartCoroutine(AnimateZoomInAndOut(currentCaption.Effect == CaptionEffect.ZoomInAndOut));
                }
                else if (currentCaption.Effect == CaptionEffect.ZoomStep)
                {
                    StartCoroutine(AnimateZoomStep());
                }
                else if (currentCaption.Effect == CaptionEffect.MoveUp || currentCaption.Effect == CaptionEffect.MoveDown)
                {
                    StartCoroutine(AnimateUpAndDown(currentCaption.Effect == CaptionEffect.MoveUp));
                }
                else if (currentCaption.Effect == CaptionEffect.Nag)
                {
                    StartCoroutine(AnimateLeftAndRight());
                }
            }

            // Animate in label; typing out text
            label.gameObject.SetActive(true);
            label.ForceMeshUpdate();

            var numChars = label.textInfo.characterCount;
            label.maxVisibleCharacters = 0;

            // Portrait ignores the caption's own timing and types at 0.025 s per letter, 40
            // letters per second.
            var timeBetweenCharacters = LayoutManager.Instance.IsInPortraitMode() ? 0.025f : currentCaption.TimeBetweenLetters;
            var zoomIn = false;

            // zoomIn marks Zoom, BigZoom and ZoomFast. It both starts a zoom coroutine and moves
            // the end sound into that coroutine.
            switch (currentCaption.Effect)
            {
                case CaptionEffect.Zoom:
                case CaptionEffect.BigZoom:
                    zoomIn = true;
                    label.fontSize *= 3;

                    var dudePosition = label.transform.localPosition;
                    dudePosition.y += 0.4f;
                    label.transform.localPosition = dudePosition;
                    label.ForceMeshUpdate();
                    break;

                case CaptionEffect.ZoomFast:
                    zoomIn = true;
                    break;
            }

            // ShowInFlash plays its beginning sound inside FlashScreen, at the peak of the flash,
            // so it is not played here as well when the flash runs.
            if (currentCaption.Effect != CaptionEffect.ShowInFlash || LayoutManager.Instance.IsInPortraitMode() || !PlatformServicesView.Instance.GameServiceSettings.SupportsCameraShaders)
            {
                DataContext.PlayCurrentSoundBeginning();
            }

            // The parent's position is captured before any shake, so both shake paths can restore
            // it exactly.
            var offset = Vector3.zero;            
            var position = transform.parent.transform.localPosition;

            var characterIndexToStartShaking = Mathf.Max(numChars - 5, 0);
            
            // Shake jitters during the typing; ShakeShort and ShakeLong shake once after the last
            // letter.
            var shouldShake = currentCaption.Effect == CaptionEffect.ShakeShort 
                || currentCaption.Effect == CaptionEffect.ShakeLong 
                || currentCaption.Effect == CaptionEffect.Shake;
            
            // ZoomFast gets the elastic AnimateZoomIn, while Zoom and BigZoom get the stepped
            // AnimateDramaticZoom.
            if (zoomIn && !LayoutManager.Instance.IsInPortraitMode() )
            {
                if (currentCaption.Effect == CaptionEffect.ZoomFast)
                {
                    StartCoroutine(AnimateZoomIn());
                }
                else
                {
                    StartCoroutine(AnimateDramaticZoom());
                }
            }

            var elapsedTime = 0f;

            while (label.maxVisibleCharacters < numChars)
            {    
                label.maxVisibleCharacters += 1;

                // With a non-Silence beginning sound, every letter plays the character sound,
                // including spaces. With Silence, only letters that are not whitespace do.
                if (currentCaption.SoundBeginning != SoundEffect.Silence || !char.IsWhiteSpace(label.text[label.maxVisibleCharacters - 1]))
                {
                    DataContext.PlayCharacterSound();
                }
                
                // elapsedTime grows after this check, so only the letters typed in the first 0.1 s
                // jitter. At 0.05 s per letter, letters 1 and 2 jitter, and letter 3 puts the
                // parent back. Offsets are random in ±0.05 on both axes.
                if (shouldShake && currentCaption.Effect == CaptionEffect.Shake)
                {
                    if (elapsedTime < 0.1f)
                    {
                        const float delta = 0.05f;
                        offset.x = Random.RandomBetween(-delta, delta);
                        offset.y = Random.RandomBetween(-delta, delta);
                        transform.parent.transform.localPosition = position + offset;
                    }
                    else
                    {
                        transform.parent.transform.localPosition = position;
                    }
                }

                var timeToWait = timeBetweenCharacters;                

                elapsedTime += timeToWait;

                yield return new WaitForSeconds(timeToWait);
            }

            // In landscape, zoom effects play the end sound from their own coroutines (AnimateZoomIn,
            // AnimateDramaticZoom) so it lines up with the zoom rather than the last letter.
            if (!zoomIn || LayoutManager.Instance.IsInPortraitMode())
            {
                DataContext.PlayCurrentSoundEnd();
            }
           
            // Ten steps 0.01 s apart. ShakeLong keeps the default 0.2 and moves on both axes;
            // ShakeShort uses 0.1 on x only. The position is restored afterwards.
            if (shouldShake && currentCaption.Effect != CaptionEffect.Shake)
            {
                var shakes = 10;                
            
                var delta = 0.2f;

                switch (currentCaption.Effect)
                {
                    case CaptionEffect.ShakeLong:
                        break;
                    case CaptionEffect.ShakeShort:
                        delta = 0.1f;
                        break;
                }

                while (shakes > 0)
                {
                    shakes--;

                    offset.x = Random.RandomBetween(-delta, delta);

                    if (currentCaption.Effect == CaptionEffect.ShakeLong)
                    {
                        offset.y = Random.RandomBetween(-delta, delta);
                    }

                    transform.parent.transform.localPosition = position + offset;

                    yield return new WaitForSeconds(0.01f);
                }

                transform.parent.transform.localPosition = position;
            }

            // Advancing is allowed before the 2 s wait, so the player can move on before the
            // continue prompt appears.
            DataContext.CanAdvance = true;
            DataContext.ShouldUnload = true;

            yield return new WaitForSeconds(2);

            // After 2 s the prompt gets localized platform text and fades in over about 0.1 s at a
            // rate of 10, then snaps to full opacity.
            if (continuePrompt != null)
            {
                continuePrompt.text = Strings.Localize(StringId.PressToContinue, DataContext.PlatformType, DataContext.PlatformServiceType);
                continuePrompt.SetOpacity(0);
                continuePrompt.gameObject.SetActive(true);

                for (float t = 0; t < 1;)
                {
                    continuePrompt.SetOpacity(t);
                    yield return null;
                    t += Time.deltaTime * 10;
                }

                continuePrompt.SetOpacity(1);
            }
        }

        /// <summary>
        /// The parameter shadows the speaker field, hence this.speaker for the single image, which
        /// is hidden. The left image takes the second name in the enum value, for example Lilac10
        /// for Zahra20Lilac10. Felix10Ezio30, and any other value, falls to the default pair.
        /// </summary>
        private void SetDualSpeakers(Speaker speaker)
        { 
            this.speaker.gameObject.SetActive(false);
            string left, right;

            switch (speaker)
            {
                case Speaker.Zahra20Lilac10:
                    CaptionSpeakerToImageHelper.GetResourceFor(Speaker.Lilac10, out left);
                    CaptionSpeakerToImageHelper.GetResourceFor(Speaker.Zahra20, out right);
                    break;
                
                case Speaker.Mishka5Giorgio5:
                    CaptionSpeakerToImageHelper.GetResourceFor(Speaker.Giorgio5, out left);
                    CaptionSpeakerToImageHelper.GetResourceFor(Speaker.Mishka5, out right);
                    break;
                
                case Speaker.Temple5Giorgio20:
                    CaptionSpeakerToImageHelper.GetResourceFor(Speaker.Giorgio20, out left);
                    CaptionSpeakerToImageHelper.GetResourceFor(Speaker.Temple5, out right);
                    break;
                
                default:
                    CaptionSpeakerToImageHelper.GetResourceFor(Speaker.Ezio30, out left);
                    CaptionSpeakerToImageHelper.GetResourceFor(Speaker.Felix10, out right);
                    break;
            }

            // Both side images are activated even if ToSprite found no sprite and returned null.
            Speaker1.sprite = ToSprite(left);
            Speaker1.gameObject.SetActive(true);
            
            Speaker2.sprite = ToSprite(right);
            Speaker2.gameObject.SetActive(true);

            // Mishka5Giorgio5 is in SetSpeakerColor's silhouette list, so that pair is drawn
            // black.
            SetSpeakerColor();
        }

        /// <summary>
        /// A linear scan of the speaker atlas in array order. It returns the first sprite whose
        /// name contains the given text as a case-sensitive substring, or null when none does.
        /// </summary>
        private Sprite ToSprite(string name)
        {
            for (var i = 0; i < Atlases.Instance.Speakers.Length; i++)
            {
                if (Atlases.Instance.Speakers[i].name.Contains(name))
                { 
                    return Atlases.Instance.Speakers[i];
                }
            }

            return null;
        }
        
        /// <summary>
        /// Silhouette speakers, and the Mishka5Giorgio5 pair, get red, green and blue set to zero
        /// on all three images while alpha is kept, so the opacity fades still work. Other speakers
        /// keep their current color.
        /// </summary>
        private void SetSpeakerColor()
        {
            switch (currentCaption.Speaker)
            {
                case Speaker.LilacSilhouette:
                case Speaker.EzioSilhouette:
                case Speaker.FelixSilhouette:
                case Speaker.ZahraSilhouette:
                case Speaker.Mishka5Giorgio5:
                    var color = speaker.color;
                    color.b = 0;
                    color.r = 0;
                    color.g = 0;
                    speaker.color = color;
                    this.Speaker1.color = color;
                    this.Speaker2.color = color;
                    break;
            }
        }

        /// <summary>
        /// Moves the panel 0.3 units up or down in about 0.1 s, back in about 0.1 s, then snaps it
        /// to the exact start.
        /// </summary>
        private IEnumerator AnimateUpAndDown(bool animateUp)
        {
            var panel = transform.parent.parent.transform.FindChild("Background");
            var position = panel.transform.localPosition;
            var deltaPosition = new Vector3(0, 0.3f) * (animateUp ? 1 : -1);
            var targetPosition = position + deltaPosition;

            for (var t = 0f; t < 1f;)
            {
                panel.transform.localPosition = Vector3.Lerp(position, targetPosition, t);
                yield return null;
                t += Time.deltaTime * 10;
            }

            for (var t = 0f; t < 1f;)
            {
                panel.transform.localPosition = Vector3.Lerp(targetPosition, position, t);
                yield return null;
                t += Time.deltaTime * 10;
            }
            
            panel.transform.localPosition = position;
        }

        /// <summary>
        /// Moves right 0.05 in about 0.4 s, across to left 0.05 in about 0.8 s at half the speed
        /// over twice the distance, and back to centre in about 0.4 s: about 1.6 s in total.
        /// </summary>
        private IEnumerator AnimateLeftAndRight()
        {
            var panel = transform.parent.parent.transform.FindChild("Background");
            var position = panel.transform.localPosition;
            var delta = new Vector3(0.05f, 0);

            // Right
            for (var t = 0f; t < 1f;)
            {
                panel.transform.localPosition = Vector3.Lerp(position, position + delta, t);
                yield return null;
                t += Time.deltaTime * 2.5f;
            }

            // Left
            for (var t = 0f; t < 1f;)
            {
                panel.transform.localPosition = Vector3.Lerp(position + delta, position - delta, t);
                yield return null;
                t += Time.deltaTime * 1.25f;
            }

            for (var t = 0f; t < 1f;)
            {
                panel.transform.localPosition = Vector3.Lerp(position - delta, position, t);
                yield return null;
                t += Time.deltaTime * 2.5f;
            }
            
            panel.transform.localPosition = position;
        }

        /// <summary>
        /// Three zoom steps of +0.15, each about 0.2 s, with 0.8 s pauses between them, for example
        /// a scale of 1 to 1.15, 1.3 and 1.45. Its caller starts it only for Zoom and BigZoom, so
        /// animateAngles is true there and the tilt goes to 3, then -5, then close to 0 degrees.
        /// </summary>
        private IEnumerator AnimateDramaticZoom()
        {
            var panel = transform.parent.parent.transform.FindChild("Background");
            var scale = panel.transform.localScale;
            var deltaScale = new Vector3(0.15f, 0.15f);
            var targetScale = scale + deltaScale;

            var angles = panel.transform.eulerAngles;
            var targetAngles = new Vector3(0, 0, 3);

            var animateAngles = currentCaption.Effect == CaptionEffect.Zoom || 
                                currentCaption.Effect == CaptionEffect.BigZoom;

            for (var t = 0f; t < 1f;)
            {
                panel.transform.localScale = Vector3.Lerp(scale, targetScale, t);
                
                if (animateAngles)
                {
                    panel.transform.localEulerAngles = Vector3.Lerp(angles, targetAngles, t);
                }
                
                yield return null;
                t += Time.deltaTime * 5;
            }

            yield return new WaitForSeconds(0.8f);

            scale = targetScale;
            targetScale = scale + deltaScale;

            angles = targetAngles;
            targetAngles = new Vector3(0, 0, -5);

            for (var t = 0f; t < 1f;)
            {
                panel.transform.localScale = Vector3.Lerp(scale, targetScale, t);
                
                if (animateAngles)
                {
                    panel.transform.localEulerAngles = Vector3.Lerp(angles, targetAngles, t);
                }
                
                yield return null;
                t += Time.deltaTime * 5;
            }

            yield return new WaitForSeconds(0.8f);

            scale = targetScale;
            targetScale = scale + deltaScale;

            angles = targetAngles;
            targetAngles = new Vector3(0, 0, -0.001f);

            for (var t = 0f; t < 1f;)
            {
                panel.transform.localScale = Vector3.Lerp(scale, targetScale, t);
                
                if (animateAngles)
                {
                    panel.transform.localEulerAngles = Vector3.Lerp(angles, targetAngles, t);
                }
                
                yield return null;
                t += Time.deltaTime * 5;
            }

            // The rotation is cleared exactly after the last tilt step.
            panel.transform.localEulerAngles = Vector3.zero;

            if (animateAngles)
            {
                // After a final 0.8 s hold the end sound plays, and the panel returns to unit
                // scale, not to the captured start scale, in about 0.1 s.
                yield return new WaitForSeconds(0.8f);

                DataContext.PlayCurrentSoundEnd();

                scale = targetScale;
                targetScale = Vector3.one;

                for (var t = 0f; t < 1f;)
                {
                    panel.transform.localScale = Vector3.Lerp(scale, targetScale, t);
                    yield return null;
                    t += Time.deltaTime * 10;
                }
            }
            else
            {
                DataContext.PlayCurrentSoundEnd();
            }

            // Snaps to the final target scale, since the last loop write used a t below 1.
            panel.transform.localScale = targetScale;
        }

        /// <summary>
        /// The end sound plays at the start of the zoom. t advances before each sample, so the zoom
        /// lasts about 2 s at a rate of 0.5. The panel is then snapped to its start scale plus 0.45
        /// on x and y.
        /// </summary>
        private IEnumerator AnimateZoomIn()
        {
            var panel = transform.parent.parent.transform.FindChild("Background");
            var scale = panel.transform.localScale;
            var deltaScale = new Vector3(0.45f, 0.45f);
            var targetScale = scale + deltaScale;
            
            DataContext.PlayCurrentSoundEnd();
            
            for (var t=0f; t<1f;)
            {
                t += Time.deltaTime * 0.5f;
                
                panel.transform.localScale = scale + deltaScale * ElasticEasing.Ease(0, 1, 1, t);
                yield return null;
            }
            
            panel.transform.localScale = targetScale;
        }
        
        /// <summary>
        /// Grows the panel by 0.1 on x and y over about 1 s. Unlike the other effects it does not
        /// return, so the panel stays at the larger scale.
        /// </summary>
        private IEnumerator AnimateZoomStep()
        {
            var panel = transform.parent.parent.transform.FindChild("Background");
            var scale = panel.transform.localScale;
            var deltaScale = new Vector3(0.1f, 0.1f);
            var targetScale = scale + deltaScale;
                
            for (var t=0f; t<1f;)
            {
                t += Time.deltaTime;
                panel.transform.localScale = Vector3.Lerp(scale, targetScale, t);
                yield return null;
            }
            
            panel.transform.localScale = targetScale;
        }
    }
}
