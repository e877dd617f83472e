/*
 * Builds a stack of copies of its own sprite when it starts, then slides the stack up into place.
 * Each copy shares the base sprite's sorting layer and order and sits 0.1 higher and slightly
 * further forward in z than the one below it. The coroutine then eases the whole object in from
 * six units below its position over one second, with an overshoot.
 */
using System.Collections;
using Bellalin.Common.Models.Tweens.Easings;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games.States
{
    public class TokenStackView : MonoBehaviour 
    {
        public int NumberOfTokens = 5;

        public void Start()
        {
            var baseSprite = gameObject.GetComponent<SpriteRenderer>();
            for (var i = 0; i < NumberOfTokens; i++)
            {
                var child = new GameObject();
                var childSprite = child.AddComponent<SpriteRenderer>();
                childSprite.sprite = baseSprite.sprite;
                childSprite.sortingLayerID = baseSprite.sortingLayerID;
                childSprite.sortingOrder = baseSprite.sortingOrder;
                child.transform.SetParent(transform, false);
                var position = Vector3.zero;
                // Example: with 5 tokens the copies sit at y 0, 0.1, 0.2, 0.3 and 0.4.
                position.y += i*.1f;
                // All copies have equal sorting values, so this small z step is left to separate
                // them.
                position.z += i*-.001f;
                child.transform.localPosition = position;
            }

            StartCoroutine(AnimateIn());
        }

        private IEnumerator AnimateIn()
        {
            var targetPosition = this.transform.localPosition;
            var startPosition = targetPosition + new Vector3(0f, -6f);
            var deltaPosition = targetPosition - startPosition;

            this.transform.localPosition = startPosition;
            var runtime = 1f;
            for (var t = 0f; t < runtime; t += Time.deltaTime)
            {
                this.transform.localPosition = startPosition +
                                               deltaPosition*ElasticEasing.BackOut(0f, 1f, runtime, t);
                yield return null;
            }

            // Snaps to the target, since the loop ends before t reaches runtime.
            this.transform.localPosition = targetPosition;
        }
    }
}
