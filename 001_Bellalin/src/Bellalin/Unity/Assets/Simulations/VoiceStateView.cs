/*
 * Shows a muted or talking icon for a player, following the player profile's VoiceState. Each
 * Update compares the state with the last one. On a change, the current icon fades out and is
 * destroyed, while a new one is built from the matching prefab and fades in. Between changes, only
 * the icon's x position follows the host's HelpXOffset. Nothing happens until DataContext, its
 * Player and the Profile are set.
 */
using UnityEngine;
using System.Collections;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Simulations;
using System.Collections.Generic;

namespace Bellalin.Unity.Assets.Simulations
{
    public class VoiceStateView : ViewBase<IPlayerHost>
    {
        public GameObject MutedPrefab;
        public GameObject TalkingPrefab;

        /// <summary>
        /// Local position of a new icon; its x is shifted further by HelpXOffset * 0.6.
        /// </summary>
        public Vector3 Offset;

        public float Scale = 1f;

        /// <summary>
        /// The icon now shown; it is replaced rather than reused when the voice state changes, and
        /// Nullify clears it when no icon applies.
        /// </summary>
        private GameObjectPlus activeSpeechBubble;

        private VoiceState? voiceState;

        public void Update()
        {
            if (DataContext == null)
            {
                return;
            }

            this.UpdateSpeechBubble();
        }

        protected override void OnInitialize()
        {

        }

        /// <summary>
        /// The HelpXOffset last applied to the icon, so the position is rewritten only when it
        /// changes.
        /// </summary>
        private float xOffset;

        private void UpdateSpeechBubble()
        {
            var hasChange = false;
            GameObject newSpeechPrefab = null;

            if (DataContext.Player == null || DataContext.Player.Profile == null)
            {
                return;
            }

            var newVoiceState = DataContext.Player.Profile.VoiceState;
            // voiceState starts null, so a first state of null counts as no change. Only Muted and
            // Talking have icons; any other state removes the current one.
            if (voiceState != newVoiceState)
            {
                voiceState = newVoiceState;
                hasChange = true;
                if (voiceState != null)
                {
                    switch (voiceState)
                    {
                        case VoiceState.Muted:
                            newSpeechPrefab = MutedPrefab;
                            break;
                        case VoiceState.Talking:
                            newSpeechPrefab = TalkingPrefab;
                            break;
                    }
                }
            }
            else
            {
                // With Offset.x 0.2 and HelpXOffset 2, the icon moves to x = 0.2 + 1.2 = 1.4.
                if (activeSpeechBubble.GameObject != null &&
                    xOffset != DataContext.HelpXOffset)
                {
                    xOffset = DataContext.HelpXOffset;
                    var tempVector = activeSpeechBubble.GameObject.transform.localPosition;
                    tempVector.x = Offset.x + xOffset * 0.6f;
                    activeSpeechBubble.GameObject.transform.localPosition = tempVector;
                }
            }

            if (hasChange)
            {
                if (activeSpeechBubble.GameObject != null)
                {
                    // The old icon keeps fading on its own coroutine while the field moves on to
                    // the new one.
                    StartCoroutine(FadeOut(activeSpeechBubble));
                }

                if (null != newSpeechPrefab)
                {
                    // The new icon is built and parented first, then faded in from 0 over about
                    // ten frames.
                    activeSpeechBubble = new GameObjectPlus(CreateSpeechPrefab(newSpeechPrefab));
                    StartCoroutine(FadeIn(activeSpeechBubble));
                }
                else
                {
                    activeSpeechBubble.Nullify();
                }
            }
        }

        private GameObject CreateSpeechPrefab(GameObject prefab)
        {
            // Created at the origin, then parented with worldPositionStays false and placed by
            // local position, so Offset is relative to this view.
            var newSpeechPrefab = (GameObject)(Instantiate(prefab, Vector3.zero, Quaternion.identity));
            // this method is optional
            newSpeechPrefab.SendMessage("SetPlatform", DataContext.Player.LocalController.PlatformInputType, SendMessageOptions.DontRequireReceiver);
            // Initialize is optional too through DontRequireReceiver, and it receives the player
            // host.
            newSpeechPrefab.SendMessage("Initialize", DataContext, SendMessageOptions.DontRequireReceiver);
            var newSpeechPrefabLocalPosition = Offset;
            xOffset = DataContext.HelpXOffset;
            newSpeechPrefabLocalPosition.x += xOffset * 0.6f;
            newSpeechPrefab.transform.SetParent(gameObject.transform, false);
            newSpeechPrefab.transform.localPosition = newSpeechPrefabLocalPosition;
            newSpeechPrefab.transform.localScale = new Vector3(Scale, Scale, Scale);
            return newSpeechPrefab;
        }

        /// <summary>
        /// The reverse of FadeIn: opacity drops by 0.1 per frame, then the object is destroyed.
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
