using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.Simulations
{
    /// <summary>
    /// An option button at the side of a lobby slot; its label says what the button does
    /// </summary>
    public class SlotButtonView : MonoBehaviour
    {
        public TMP_Text Label;
    }
}
