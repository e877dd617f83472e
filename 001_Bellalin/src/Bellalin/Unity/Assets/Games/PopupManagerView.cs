using System.Collections;
using System.Collections.Generic;
using Bellalin.Common.Models.Games.States;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games
{
    /// <summary>
    /// The strip that popup menus (states that use the strip) slide along. A shown view slides in
    /// from the right; a view handed back with Hide becomes the strip's, slides out to the left
    /// and is then destroyed.
    /// </summary>
    public class PopupManagerView : MonoBehaviour
    {
        /// <summary>
        /// Seconds a view takes to slide in or out.
        /// </summary>
        private const float SlideDuration = 0.25f;

        /// <summary>
        /// How far, in the strip's units, a view starts or ends beside its place.
        /// </summary>
        private const float SlideDistance = 1920f;

        private readonly List<GameObject> hidingViews = new List<GameObject>();

        public void Show(IGameState state, GameObject view, IGameState previousState)
        {
            view.SetActive(true);
            Vector3 target = view.transform.localPosition;
            this.StartCoroutine(this.Slide(view, target + new Vector3(SlideDistance, 0f, 0f), target, false));
        }

        public void Hide(IGameState state, GameObject view, IGameState nextState)
        {
            this.hidingViews.Add(view);
            Vector3 start = view.transform.localPosition;
            this.StartCoroutine(this.Slide(view, start, start - new Vector3(SlideDistance, 0f, 0f), true));
        }

        private IEnumerator Slide(GameObject view, Vector3 from, Vector3 to, bool destroyWhenDone)
        {
            for (float t = 0f; t < SlideDuration; t += Time.deltaTime)
            {
                // A view handed back while still sliding in stops here; its slide out takes over.
                if (view == null || (!destroyWhenDone && this.hidingViews.Contains(view)))
                {
                    yield break;
                }
                view.transform.localPosition = Vector3.Lerp(from, to, t / SlideDuration);
                yield return null;
            }

            if (view == null || (!destroyWhenDone && this.hidingViews.Contains(view)))
            {
                yield break;
            }
            view.transform.localPosition = to;

            if (destroyWhenDone)
            {
                this.hidingViews.Remove(view);
                view.SendMessage("SoftDestroyChildren", SendMessageOptions.DontRequireReceiver);
                Destroy(view);
            }
        }
    }
}
