using System.Collections;
using UnityEngine;

namespace Bellalin.Unity.Assets.Challenges
{
    /// <summary>
    /// A status block (pending, error, no results) that pops in when shown: Animate grows it from
    /// half size to full size over PopDuration.
    /// </summary>
    public class AnimateBlock : MonoBehaviour
    {
        /// <summary>
        /// Seconds the pop-in takes
        /// </summary>
        public float PopDuration = 0.3f;

        /// <summary>
        /// Starts the pop-in again from the beginning
        /// </summary>
        public void Animate()
        {
            this.StopAllCoroutines();
            this.StartCoroutine(this.PopIn());
        }

        private IEnumerator PopIn()
        {
            float elapsed = 0f;
            while (elapsed < this.PopDuration)
            {
                // Ease out: fast at first, settling at full size.
                float t = elapsed / this.PopDuration;
                float scale = 0.5f + 0.5f * (1f - (1f - t) * (1f - t));
                this.transform.localScale = new Vector3(scale, scale, 1f);
                yield return null;
                elapsed += Time.deltaTime;
            }

            this.transform.localScale = Vector3.one;
        }
    }
}
