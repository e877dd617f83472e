/*
 * Turns the left mouse button into one emulated touch with id 0 each frame and raises began, moved
 * or ended events through the base forwarder. Each Update sorts the button state into a phase,
 * fills the next event-args object from a fixed pool, dispatches the event, then calls the base
 * update. mouseWasDown and lastMousePosition carry state between frames so that a release and
 * movement can be detected.
 */
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Utilities;
using UnityEngine;

namespace SharedTouchController
{
    public class TouchScriptEventForwarder : TumbleTouchEventForwarder
    {
        public TouchScriptEventForwarder()
        {
            Instance = this;

            // Thirty args objects are reused round-robin, so an args object a handler keeps is
            // overwritten 30 Update calls later.
            TumbleTouchEventArgsPool = new TumbleTouchEventArgs[30];

            for (int i = 0; i < TumbleTouchEventArgsPool.Length; ++i)
            {
                TumbleTouchEventArgsPool[i] = new TumbleTouchEventArgs();
            }            
        }

        public override void Update()
        {
            // The phase stays Canceled when the button is up and was not down last frame; that
            // phase, like Stationary, raises no event.
            TouchPhase phase = TouchPhase.Canceled;

            if (Input.GetMouseButtonDown(0))
            {
                phase = TouchPhase.Began;
                lastMousePosition = Input.mousePosition;
                mouseWasDown = true;
            }
            else if (Input.GetMouseButton(0))
            {
                Vector3 delta = lastMousePosition - Input.mousePosition;

                if (Mathf.Approximately(delta.sqrMagnitude, 0f))
                {
                    phase = TouchPhase.Stationary;
                }
                else
                {
                    phase = TouchPhase.Moved;
                }

                lastMousePosition = Input.mousePosition;
            }
            else if (mouseWasDown)
            {
                phase = TouchPhase.Ended;
                mouseWasDown = false;
            }

            // The pool slot advances on every frame, even when no event fires; after index 29 it
            // wraps to 0.
            TumbleTouchEventArgs args = TumbleTouchEventArgsPool[PoolIndex];
            PoolIndex++;
            if (PoolIndex >= TumbleTouchEventArgsPool.Length) PoolIndex = 0;

            args.NumberOfTouches = 1;
            args.TouchPositions[0] = new Bellalin.Common.Models.Utilities.Vector2(Input.mousePosition.x, Input.mousePosition.y);
            args.TouchIds[0] = 0;

            switch (phase)
            {
                case TouchPhase.Began:
                    OnTouchesBegan(this, args);
                    break;

                case TouchPhase.Ended:
                    OnTouchesEnded(this, args);
                    break;

                case TouchPhase.Moved:
                    OnTouchesMoved(this, args);
                    break;

                case TouchPhase.Canceled:
                    break;
            }

            base.Update();
        }
    }
}
