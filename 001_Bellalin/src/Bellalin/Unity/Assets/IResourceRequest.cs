/*
 * Describes a resource load that can be polled until its asset is ready.
 */
using UnityEngine;
namespace Bellalin.Unity.Assets
{
    public interface IResourceRequest 
    {
        bool IsDone { get;  }

        bool IsAssetBundleRequest { get; }

        Object Asset { get; }
    }
}
