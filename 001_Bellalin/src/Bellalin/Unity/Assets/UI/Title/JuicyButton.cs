using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bellalin.Unity.Assets.UI.Title
{
    /// <summary>
    /// Press feedback for a touch button: a press squashes the object to 90% of its scale and it
    /// springs back over 0.3 s.
    /// </summary>
    public class JuicyButton : MonoBehaviour, IPointerDownHandler
    {
        private const float PressedScale = 0.9f;
        private const float ReleaseDuration = 0.3f;

        private Vector3 restingScale;

        public void Awake()
        {
            this.restingScale = this.transform.localScale;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A press during the spring-back starts again from the squashed scale.
            this.transform.DOKill();
            this.transform.localScale = this.restingScale * PressedScale;
            this.transform.DOScale(this.restingScale.x, ReleaseDuration).SetEase(Ease.OutBack);
        }
    }
}
