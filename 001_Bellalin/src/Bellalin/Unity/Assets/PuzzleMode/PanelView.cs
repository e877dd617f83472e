/*
 * Shows one cutscene panel. OnInitialize takes the player's current panel id, sets both canvases
 * to the main camera on the Overlay sorting layer, builds the first caption and hooks the skip
 * button. Update swaps the caption view when the current caption's text changes while this panel
 * is current, and hides it once the cutscene completes. SetSprite places the art, fading UI images
 * in after a delay. Remove is a coroutine that slides and tilts the panel (or, in portrait, only
 * its background) off to one side, then tears down the caption, listeners and the object.
 */
using System.Collections;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.PuzzleMode.Cutscenes;
using Bellalin.Common.Models.Sounds;
using static Bellalin.Unity.Assets.Games.GameView;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Layout;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.PuzzleMode
{
    public class PanelView : ViewBase<CutscenePlayer>
    {
        public GameObject CaptionPrefab;
        public GameObject CaptionPortraitPrefab;
        public GameObject IntroductionPrefab;
        public GameObject Background;

        public Transform CaptionContainer;

        public Button SkipCutsceneButton;

        private PanelId panelId;
        private Caption currentCaption;
        private GameObject currentCaptionView;
        private Sprite sprite;
        private GameObject canvas;
        /// <summary>
        /// Limits the background off/on toggle in Remove to one time per panel, and skips it in
        /// portrait.
        /// </summary>
        private bool hasDoneRemoveToggle;

        public PanelView()
        {
            
        }

        public IEnumerator Remove()
        {
            if (!hasDoneRemoveToggle && !LayoutManager.Instance.IsInPortraitMode())
            {
                Background.SetActive(false);
                Background.SetActive(true);
                hasDoneRemoveToggle = true;
            }

            Transform targetTransform = transform;

            var deltaMultiplier = 1f;

            // In portrait only the background flies off; the canvas sorting order is raised to 10,
            // the caption is hidden and the offset is 25 times larger.
            if (LayoutManager.Instance.IsInPortraitMode())
            {
                targetTransform = Background.transform;
                var canvas = this.canvas.GetComponent<Canvas>();
                canvas.sortingOrder = 10;
                currentCaptionView.SetActive(false);
                deltaMultiplier = 25;
            }

            var position = targetTransform.localPosition;
            position.z = -1;

            // Direction alternates by panel id parity: even ids move 20 units left and turn +15
            // degrees, odd ids move right and turn -15, with 2.5 units upward either way.
            var delta = ((int)panelId % 2) == 0 ? -20 : 20;
            var deltaRotation = 15 * (delta < 0 ? 1 : -1);

            var target = position + new Vector3(delta * deltaMultiplier, 2.5f);
            var rotation = targetTransform.localEulerAngles;
            var targetRotation = rotation + new Vector3(0, 0, deltaRotation);

            if (LayoutManager.Instance.IsInPortraitMode())
            {
                Background.GetComponent<Image>().DOFade(0, 0.4f);
            }

            var t = 0f;

            // t grows 2.5 per second, so the flight takes about 0.4 s.
            while (t < 1)
            {
                targetTransform.localPosition = Vector3.Slerp(position, target, t);
                targetTransform.localEulerAngles = Vector3.Slerp(rotation, targetRotation, t);
                yield return null;
                t += Time.deltaTime * 2.5f;
            }

            // SoftDestroy goes to every component under the caption before the panel is destroyed;
            // components without it are skipped.
            if (currentCaptionView != null)
            {
                currentCaptionView.BroadcastMessage("SoftDestroy", SendMessageOptions.DontRequireReceiver);
            }

            if (this.SkipCutsceneButton != null)
            {
                this.SkipCutsceneButton.onClick.RemoveAllListeners();
            }

            Destroy(this.gameObject);
            sprite = null;
        }

        /// <summary>
        /// A SpriteRenderer gets the sprite at once; otherwise the Image is hidden and faded in by
        /// ShowBackgroundAfterDelay, so Background must carry one of the two.
        /// </summary>
        public void SetSprite(Sprite sprite)
        {
            this.sprite = sprite;
            
            var sr = Background.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.sprite = sprite;
            }
            else
            {
                var panelImage = Background.GetComponent<Image>();
                panelImage.sprite = sprite;
                panelImage.gameObject.SetActive(false);
                StartCoroutine(ShowBackgroundAfterDelay(panelImage));
            }
        }

        /// <summary>
        /// Alpha is zeroed before reactivating, so after the 0.5 s wait the image fades from
        /// invisible to opaque over 1 s.
        /// </summary>
        private IEnumerator ShowBackgroundAfterDelay(Image panelImage)
        {
            yield return new WaitForSeconds(0.5f);

            var color = panelImage.color;
            color.a = 0;
            panelImage.color = color;
            panelImage.DOFade(1, 1);
            panelImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// The completion check runs for every panel, but the caption swap runs only for the panel
        /// whose id is current. Captions are compared by text, so a new caption with identical text
        /// keeps the old view.
        /// </summary>
        public void Update()
        {
            if (DataContext.IsComplete && this.currentCaptionView.activeSelf)
            {
                this.currentCaptionView.SetActive(false);

                if (LayoutManager.Instance.IsInPortraitMode())
                {
                    this.gameObject.SetActive(false);
                }
            }

            if (DataContext.CurrentPanelId != panelId)
            {
                return;
            }

            if (DataContext.CurrentCaption.Text != this.currentCaption.Text)
            {
                SoundPlayer.Play(SoundEffect.CaptionChange);
                this.currentCaptionView.BroadcastMessage("SoftDestroy", SendMessageOptions.DontRequireReceiver);
                Destroy(this.currentCaptionView);

                this.currentCaption = DataContext.CurrentCaption;
                this.currentCaptionView = CreateCaption();
            }
        }

        /// <summary>
        /// panelId is fixed here, which ties this view to the panel that was current when it was
        /// created.
        /// </summary>
        protected override void OnInitialize()
        {
            panelId = DataContext.CurrentPanelId;

            this.canvas = transform.FindChild("Canvas").gameObject;
            var canvas = this.canvas.GetComponent<Canvas>();
            canvas.worldCamera = Camera.main;
            canvas.sortingLayerID = SortingLayer.NameToID("Overlay");
            
            var curtainCanvas = transform.FindChild("Curtain Canvas").GetComponent<Canvas>();
            curtainCanvas.worldCamera = Camera.main;
            curtainCanvas.sortingLayerID = SortingLayer.NameToID("Overlay");
            
            currentCaption = DataContext.CurrentCaption;
            currentCaptionView = this.CreateCaption();

            if (this.SkipCutsceneButton != null)
            {
                this.SkipCutsceneButton.onClick.AddListener(OnSkipCutscene);
            }
        }

        /// <summary>
        /// Skipping is queued as an input action instead of being handled here.
        /// </summary>
        private void OnSkipCutscene()
        {
            TouchController.Instance.AddInput(Common.Models.Input.ActionType.SkipCutSceneIndex);
        }

        /// <summary>
        /// CaptionContainer, when assigned, takes the place of the canvas as parent.
        /// </summary>
        private GameObject CreateCaption()
        {
            var parentTransform = this.CaptionContainer ?? canvas.transform;

            var captionPrefab = LayoutManager.Instance.IsInPortraitMode() ? CaptionPortraitPrefab : CaptionPrefab;

            // The introduction prefab is used only in landscape; portrait always uses the portrait
            // caption prefab.
            var captionObjectPrefab = (currentCaption.Speaker == Speaker.Introduction && !LayoutManager.Instance.IsInPortraitMode()) ? IntroductionPrefab : captionPrefab;

            var captionObject = ViewFactory.Create<CutscenePlayer, CaptionView>(DataContext, captionObjectPrefab, parentTransform);
            captionObject.transform.localScale = Vector3.one;

            captionObject.name = "Caption" + DataContext.CurrentPanelId + "_" + currentCaption.Text;
            return captionObject;
        }
    }
}
