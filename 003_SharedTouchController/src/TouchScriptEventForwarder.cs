/*
 * Converts TouchScript touch events into TumbleTouchEventArgs and raises them again through the
 * base forwarder's OnTouches methods. The constructor makes itself the shared Instance. It then
 * fills a fixed ring of 30 reusable argument objects and subscribes four handlers to
 * TouchManager.Instance. Each handler passes its event through ConvertTouchEventArgs, which fills
 * the next pooled object, and then raises the matching base event.
 */
namespace SharedTouchController {
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Utilities;
    using TouchScript;

    public class TouchScriptEventForwarder : TumbleTouchEventForwarder {
        public TouchScriptEventForwarder() {
            // Each new instance replaces the shared Instance, so the one constructed last is the
            // one kept.
            TumbleTouchEventForwarder.Instance = this;

            this.PoolIndex = 0;
            this.TumbleTouchEventArgsPool = new TumbleTouchEventArgs[30];

            for(int index = 0; index < this.TumbleTouchEventArgsPool.Length; index++) {
                this.TumbleTouchEventArgsPool[index] = new TumbleTouchEventArgs();
            }

            // TouchManager.Instance must be non-null when this constructor runs, or subscribing
            // throws.
            TouchManager.Instance.TouchesBegan += this.EnvokeTouchesBegan;
            TouchManager.Instance.TouchesCancelled += this.EnvokeTouchesCancelled;
            TouchManager.Instance.TouchesEnded += this.EnvokeTouchesEnded;
            TouchManager.Instance.TouchesMoved += this.EnvokeTouchesMoved;
        }

        protected TumbleTouchEventArgs ConvertTouchEventArgs(TouchEventArgs e) {
            // Pooled objects are reused in rotation, so listeners must not keep the args object
            // they receive: the same object is overwritten 30 conversions later. For example, with
            // PoolIndex at 29 this returns slot 29 and wraps the index back to 0.
            TumbleTouchEventArgs convertedArgs = this.TumbleTouchEventArgsPool[this.PoolIndex];

            this.PoolIndex += 1;
            if (this.PoolIndex >= this.TumbleTouchEventArgsPool.Length) {
                this.PoolIndex = 0;
            }

            convertedArgs.NumberOfTouches = e.Touches.Count;

            int touchIndex = 0;
            // Array slots past this event's touches keep data from earlier uses. Copying stops
            // once the position array is full.
            foreach(TouchScript.ITouch touch in e.Touches) {

                convertedArgs.TouchPositions[touchIndex] = new Vector2(touch.Position.x, touch.Position.y);
                convertedArgs.TouchIds[touchIndex] = touch.Id;

                ++touchIndex;

                if(touchIndex >= convertedArgs.TouchPositions.Length) {
                    break;
                }
            }
            return convertedArgs;
        }

        protected void EnvokeTouchesBegan(object sender, TouchEventArgs e) {
            this.OnTouchesBegan(sender, ConvertTouchEventArgs(e));
        }

        protected void EnvokeTouchesCancelled(object sender, TouchEventArgs e) {
            this.OnTouchesCancelled(sender, ConvertTouchEventArgs(e));
        }

        protected void EnvokeTouchesEnded(object sender, TouchEventArgs e) {
            this.OnTouchesEnded(sender, ConvertTouchEventArgs(e));
        }

        protected void EnvokeTouchesMoved(object sender, TouchEventArgs e) {
            this.OnTouchesMoved(sender, ConvertTouchEventArgs(e));
        }
    }
}
