/*
 * Sets the SpriteRenderer on the same object to a countdown sprite chosen by StringId.
 */
using Bellalin.Common.Models.Resources;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    public class CountdownSpriteLoader : MonoBehaviour
    {
        public void Setup(StringId id)
        {
             Sprite sprite;
            // CountdownPropaganda maps to CountdownBlocks[0], COUNTDOWN to [1], and any other id
            // to [2], so the array needs three entries.
            switch (id)
            {
                case StringId.CountdownPropaganda:
                    sprite = Atlases.Instance.CountdownBlocks[0];
                    break;
                case StringId.COUNTDOWN:
                    sprite = Atlases.Instance.CountdownBlocks[1];
                    break;
                default:
                    sprite = Atlases.Instance.CountdownBlocks[2];
                    break;
            }

            GetComponent<SpriteRenderer>().sprite = sprite;
        }
    }
}
