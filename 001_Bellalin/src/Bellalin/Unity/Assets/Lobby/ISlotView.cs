/*
 * A lobby slot view that can be moved to a world position.
 */
using UnityEngine;

namespace Bellalin.Unity.Assets.Lobby
{
    public interface ISlotView 
    {
        void SetPosition(Vector3 position);
    }
}
