/*
 * Creates views either fresh from a prefab or from fixed-size pools, one pool per ViewType.
 * Initialize must run first: it finds the scene object named "ViewPoolRoot" and sets the per-type
 * sizes. Each pool is built lazily on the first request for its type, using whichever prefab that
 * first request passes, and later prefabs for that type are ignored. Pooled objects return through
 * ViewBase.SoftDestroy, which deactivates them so the pool can reuse them.
 */
using UnityEngine;
namespace Bellalin.Unity.Assets
{
    public enum ViewType
    {
        BoardParticle,
        Match3Particle,
        SequenceCountParticle,
        AfterImageParticle,
        ShockWaveDust,
        PatternCompleteParticle,
        PatternBrokenParticle,
        CelebrationParticle,
        ColorIdentifierParticle,

        Block,
        Ship,
        Missile,
        ChainLink1,
        ChainLink2,
        ChainLink3,
        ChainLink4,
        ChainLink5,
        ChainLink6,

        StandardParticle,
        ShipGuide,
        LevelType,
        HandicapWeight,
        NotificationToast,
        SparkleParticle,
        PlayerProfileView,

        /// <summary>
        /// Not a view type; its integer value is the number of types and sizes the pool arrays.
        /// </summary>
        TotalNumberOfViewTypes
    }

    public static class ViewFactory
    {
        private static int[] viewTypeAllocationCounts;
        private static ViewPool[] viewPools;
        private static Transform viewPoolRoot;

        public static Transform ViewPoolRoot
        {
            get
            {
                return viewPoolRoot;
            }
        }

        public static void Initialize()
        {
            viewPools = new ViewPool[(int)ViewType.TotalNumberOfViewTypes];
            viewPoolRoot = GameObject.Find("ViewPoolRoot").transform;

            // When noncritical particles are disabled, these types get zero-sized pools, so
            // requests for them get null instead of an object.
            bool disableNoncriticalParticles = PlatformServicesView.Instance.GameServiceSettings.DisableNoncriticalParticles;
            int boardParticleAllocationCount = disableNoncriticalParticles ? 0 : 600;
            int match3ParticleAllocationCount = disableNoncriticalParticles ? 0 : 20;
            int sequenceCountParticleAllocationCount = disableNoncriticalParticles ? 0 : 120;
            int afterImageParticleAllocationCount = disableNoncriticalParticles ? 0 : 500;
            int shockWaveDustAllocationCount = disableNoncriticalParticles ? 0 : 20;
            int patternCompleteParticleAllocationCount = disableNoncriticalParticles ? 0 : 25;
            int patternBrokenParticleAllocationCount = disableNoncriticalParticles ? 0 : 165;
            int sparkleParticleAllocationCount = disableNoncriticalParticles ? 0 : 5000;
            int playerProfileViewAllocation = disableNoncriticalParticles ? 0 : 200;

            // Entries are read by position as a ViewType's integer value, so the array must keep
            // one entry for each of the 25 indices from 0 to 24; the variable names do not decide
            // which type a value lands on.
            viewTypeAllocationCounts = new int[] {
                boardParticleAllocationCount, match3ParticleAllocationCount, sequenceCountParticleAllocationCount, afterImageParticleAllocationCount, shockWaveDustAllocationCount, patternCompleteParticleAllocationCount, patternBrokenParticleAllocationCount, 120, 12, 460, 90, 20, 5, 10, 10, 5, 5, 5, sparkleParticleAllocationCount, 20, 92, 16, 5, playerProfileViewAllocation, 5
            };
        }

        public static GameObject Create<TVm, TV>(TVm viewModel, GameObject prefab, Transform parentTransform) where TV : ViewBase<TVm>
        {
            // Each call makes a new instance that no pool tracks.
            GameObject go = (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(parentTransform, false);
            // The view takes its parent's layer, so it is drawn by whatever camera culling mask
            // the parent uses.
            go.layer = parentTransform.gameObject.layer;

            TV view = go.GetComponent<TV>();

            // Prefabs that do not already carry the view component get one added here.
            if (view == null)
            {
                view = go.AddComponent<TV>();
            }

            view.enabled = true;
            view.Initialize(viewModel);

            return go;
        }

        public static GameObject CreateFromPool<TVm, TV>(TVm viewModel, GameObject prefab, ViewType viewType, Transform parentTransform) where TV : ViewBase<TVm>
        {
            // Same as the full overload, with the object activated immediately.
            return CreateFromPool<TVm, TV>(viewModel, prefab, viewType, parentTransform, true);
        }

        public static GameObject CreateFromPool<TVm, TV>(TVm viewModel, GameObject prefab, ViewType viewType, Transform parentTransform, bool setActiveImmediately) where TV : ViewBase<TVm>
        {
            int viewTypeAsInt = (int)viewType;

            TryToCreateViewPool(viewTypeAsInt, prefab);
            
            // May be null when the type's pool has size zero, and then null is returned to the
            // caller.
            GameObject go = viewPools[viewTypeAsInt].GetNext();

            if (go != null)
            {
                go.transform.SetParent(parentTransform, false);
                go.layer = parentTransform.gameObject.layer;

                // A caller that passes false must activate the object soon, because while it stays
                // inactive GetNext can hand the same object to another request.
                if (setActiveImmediately)
                {
                    go.SetActive(true);
                }

                // Unlike Create, nothing is added here, so the pooled prefab must already carry a
                // TV component.
                TV view = go.GetComponent<TV>();
                view.Initialize(viewModel);
            }
            
            return go;
        }

        public static void TryToCreateViewPool(int viewTypeAsInt, GameObject prefab)
        {
            // Throws if Initialize has not run, because viewPools is still null, or if the index
            // is outside 0 to 24.
            if (viewPools[viewTypeAsInt] == null)
            {
                viewPools[viewTypeAsInt] = new ViewPool(viewTypeAllocationCounts[viewTypeAsInt], prefab);
            }
        }
    }
}
