using System;

namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// Relays the touches of the platform's touch source as TumbleTouchEventArgs, so the models
    /// can listen to touches without knowing the touch library. The platform creates one
    /// forwarder, which registers itself as Instance.
    /// </summary>
    public abstract class TumbleTouchEventForwarder
    {
        /// <summary>
        /// The forwarder created last; null while the platform has no touch source.
        /// </summary>
        public static TumbleTouchEventForwarder Instance { get; protected set; }

        public event EventHandler<TumbleTouchEventArgs> TouchesBegan;

        public event EventHandler<TumbleTouchEventArgs> TouchesMoved;

        public event EventHandler<TumbleTouchEventArgs> TouchesEnded;

        public event EventHandler<TumbleTouchEventArgs> TouchesCancelled;

        /// <summary>
        /// Args objects handed out round-robin, so converting touches allocates nothing.
        /// </summary>
        protected TumbleTouchEventArgs[] TumbleTouchEventArgsPool;

        /// <summary>
        /// The pool entry handed out next.
        /// </summary>
        protected int PoolIndex;

        /// <summary>
        /// Called once a frame. Forwarders fed by events of their touch library need nothing here;
        /// forwarders that poll their source override it.
        /// </summary>
        public virtual void Update()
        {
        }

        protected void OnTouchesBegan(object sender, TumbleTouchEventArgs e)
        {
            var handler = this.TouchesBegan;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void OnTouchesMoved(object sender, TumbleTouchEventArgs e)
        {
            var handler = this.TouchesMoved;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void OnTouchesEnded(object sender, TumbleTouchEventArgs e)
        {
            var handler = this.TouchesEnded;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void OnTouchesCancelled(object sender, TumbleTouchEventArgs e)
        {
            var handler = this.TouchesCancelled;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
