/*
 * Answers LocalController's queries from the keyboard. GetAxisRaw turns a key pair into -1, 0 or
 * 1, or a single key into 0 or 1. GetButtonDown reports whether the mapped key is held at the
 * moment it is called. GetControllerConnected reports the keyboard as connected every time it is
 * asked.
 */
namespace Bellalin.Unity.Assets.Input
{
    using System;
    using Common.Models.Input;
    using UnityEngine;

    /// <summary>
    /// The keyboard as a controller: arrows move, Space fires, Return starts, Escape goes back,
    /// Backspace cancels, Shift changes, Tab opens the settings, Page Up and Page Down are the
    /// bumper and trigger. A keyboard is always connected.
    /// </summary>
    public class KeyboardController : LocalController
    {
        public KeyboardController()
            : base(ControllerId.Keyboard)
        {
        }

        public override PlatformType PlatformInputType
        {
            get { return PlatformType.Keyboard; }
        }

        protected override bool GetControllerConnected()
        {
            // No device check is made, so this is true on every call.
            return true;
        }

        protected override float GetAxisRaw(InputType inputType)
        {
            switch (inputType)
            {
                case InputType.MoveLeftRight:
                case InputType.AimLeftRight:
                    // The left arrow gives -1 and the right arrow +1, and holding both gives 0.
                    // Moving and aiming read the same keys.
                    return Axis(KeyCode.LeftArrow, KeyCode.RightArrow);
                case InputType.MoveUpDown:
                case InputType.AimUpDown:
                    // Up is positive.
                    return Axis(KeyCode.DownArrow, KeyCode.UpArrow);
                case InputType.Trigger:
                case InputType.TriggerHeld:
                    // An input and its held form give the same value here: 1 while Page Down is
                    // held, otherwise 0.
                    return UnityEngine.Input.GetKey(KeyCode.PageDown) ? 1f : 0f;
                case InputType.Bumper:
                case InputType.BumperHeld:
                    return UnityEngine.Input.GetKey(KeyCode.PageUp) ? 1f : 0f;
                default:
                    // Any other input has no axis on the keyboard, so asking for one throws rather
                    // than returning 0.
                    throw new ArgumentOutOfRangeException("inputType", "InputType is not a valid axis input");
            }
        }

        protected override bool GetButtonDown(InputType inputType)
        {
            switch (inputType)
            {
                case InputType.Fire:
                    return UnityEngine.Input.GetKey(KeyCode.Space);
                case InputType.StartGame:
                    return UnityEngine.Input.GetKey(KeyCode.Return);
                case InputType.BackGame:
                    return UnityEngine.Input.GetKey(KeyCode.Escape);
                case InputType.Cancel:
                    return UnityEngine.Input.GetKey(KeyCode.Backspace);
                case InputType.Change:
                    // Either Shift key counts.
                    return UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift);
                case InputType.Settings:
                    return UnityEngine.Input.GetKey(KeyCode.Tab);
                default:
                    // Inputs with no key here, the axis inputs among them, always read as not
                    // pressed.
                    return false;
            }
        }

        /// <summary>
        /// Adds the two keys together, so the result is only ever -1, 0 or 1. For example, only the
        /// positive key held gives 0 + 1 = 1, and both keys held give -1 + 1 = 0.
        /// </summary>
        private static float Axis(KeyCode negative, KeyCode positive)
        {
            float value = 0f;
            if (UnityEngine.Input.GetKey(negative))
            {
                value -= 1f;
            }
            if (UnityEngine.Input.GetKey(positive))
            {
                value += 1f;
            }
            return value;
        }
    }
}
