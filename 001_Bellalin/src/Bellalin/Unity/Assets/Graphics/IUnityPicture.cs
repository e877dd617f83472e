/*
 * Extends a picture with the Unity Sprite that displays it.
 */
using Bellalin.Common.Models.Network.Graphics;

using UnityEngine;
namespace Bellalin.Unity.Assets.Graphics
{
    public interface IUnityPicture : IPicture
    {
        Sprite Sprite { get; }
    }
}
