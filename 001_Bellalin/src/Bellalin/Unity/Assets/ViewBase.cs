/*
 * Base for pooled Unity views bound to a typed data context. A view is bound through Initialize,
 * runs OnInitialize, and is later soft-destroyed: cleared, reparented under the pool root and
 * deactivated so the pool can hand it out again.
 */
using UnityEngine;
namespace Bellalin.Unity.Assets
{
    public abstract class ViewBase<T> : MonoBehaviour
    {
        protected abstract void OnInitialize();

        private T defaultT = default(T);
        private bool hasDoneSoftDestroy = false;

        protected ViewBase()
        {
        }

        protected T DataContext { get; private set;  }
        protected bool SupportsReset { get; set; }
        protected bool IsDestroyed { get { return hasDoneSoftDestroy; } }
        protected GameObjectPlus GameObjectPlus { get; private set; }

        public void Initialize(object dataContext)
        {
            // A context of any other type, or null, is ignored and leaves the view unbound.
            if (dataContext is T)
            {
                this.Initialize((T)dataContext);
            }
            else
            {

            }
        }

        public void Initialize(T dataContext)
        {
            // These two steps run before the early return, so even a view that refuses a rebind is
            // marked live again and gets a fresh wrapper.
            this.hasDoneSoftDestroy = false;
            this.GameObjectPlus = new GameObjectPlus(this.gameObject);
            
            // A view that already has a context keeps it unless SupportsReset is set; with a
            // value-type T the context is never null, so the check always passes.
            if (this.DataContext != null && !this.SupportsReset)
            {
                return;
            }

            this.DataContext = dataContext;
            this.OnInitialize();
        }

        public virtual void SoftDestroy()
        {
            // Repeated calls do nothing until the view is initialized again.
            if (this.hasDoneSoftDestroy)
            {
                return;
            }

            this.DataContext = this.defaultT;

            this.MoveToViewPool();
            // Deactivation is what marks the object as free, since ViewPool.GetNext only returns
            // objects that are inactive.
            this.gameObject.SetActive(false);
            this.hasDoneSoftDestroy = true;
        }

		public virtual void SoftDestroyChildren()
		{
		}

        protected virtual void MoveToViewPool()
        {
            this.transform.SetParent(ViewFactory.ViewPoolRoot, false);
            this.transform.localPosition = Vector3.zero;
        }
    }
}
