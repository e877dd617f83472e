/*
 * Reads one player's input from Unity's named input axes and buttons. Every name is this
 * controller's name plus a fixed suffix, built once in the constructor. GetAxisRaw and
 * GetButtonDown map an InputType to those names and query UnityEngine.Input on each call; each
 * throws for input types outside its own set. Update advances the Rumbler before running the base
 * update, and the connection state comes from an optional ControllerConnection. The cheat-code
 * input is reported only while four specific inputs are held together.
 */
namespace Bellalin.Unity.Assets.Input
{
    using System;
    using Common.Models.Input;

    public class UnityController : LocalController
    {
        private readonly string
            horizontal1AxisName;

        private readonly string
            horizontal2AxisName;

        private readonly string
            horizontal3AxisName;

        private readonly string
            vertical1AxisName;

        private readonly string
            vertical2AxisName;

        private readonly string
            vertical3AxisName;

        private readonly string
            startGameAxisName;

        private readonly string
            backGameAxisName;

        private readonly string
            fireAxisName;

        private readonly string
            changeAxisName;

        private readonly string
            cancelAxisName;

        private readonly string
            triggerAxisName;

        private readonly string
            bumperAxisName;

        private readonly PlatformType
            platformType;

        private string
            settingsAxisName;

        public UnityController(ControllerId id, string name, PlatformType platformType)
            : base(id)
        {
            this.platformType = platformType;
            // Names take the form "<name>-<suffix>", so a controller named "P1" reads
            // "P1-Horizontal1", "P1-Fire" and so on. These must match axes defined in Unity's
            // input settings, because Unity reports an error for an axis name it does not know.
            this.horizontal1AxisName = string.Format("{0}-Horizontal1", name);
            this.horizontal2AxisName = string.Format("{0}-Horizontal2", name);
            this.horizontal3AxisName = string.Format("{0}-Horizontal3", name);
            this.vertical1AxisName = string.Format("{0}-Vertical1", name);
            this.vertical2AxisName = string.Format("{0}-Vertical2", name);
            this.vertical3AxisName = string.Format("{0}-Vertical3", name);
            this.startGameAxisName = string.Format("{0}-Start", name);
            this.backGameAxisName = string.Format("{0}-Back", name);
            this.fireAxisName = string.Format("{0}-Fire", name);
            this.changeAxisName = string.Format("{0}-Change", name);
            this.settingsAxisName = string.Format("{0}-Settings", name);
            this.cancelAxisName = string.Format("{0}-Cancel", name);
            this.triggerAxisName = string.Format("{0}-Trigger", name);
            this.bumperAxisName = string.Format("{0}-Bumper", name);
        }

        public override PlatformType PlatformInputType
        {
            get { return this.platformType; }
        }

        /// <summary>
        /// Rumble state is advanced first, and then the base class update runs with the same
        /// elapsed time.
        /// </summary>
        public override void Update(float elapsedTime)
        {
            Rumbler.Update(elapsedTime);
            base.Update(elapsedTime);
        }

        protected override bool GetControllerConnected()
        {
            // A null connection counts as connected, so a controller built without a connection
            // object is always treated as present.
            return ControllerConnection == null || ControllerConnection.IsConnected;
        }

        protected override float GetAxisRaw(InputType inputType)
        {
            bool invert = false;
            string axis1;
            string axis2;
            string axis3;

            switch (inputType)
            {
                // Move and aim share the same physical axes, so MoveLeftRight and AimLeftRight
                // always return the same reading on a given frame.
                case InputType.MoveLeftRight:
                case InputType.AimLeftRight:
                    axis1 = this.horizontal1AxisName;
                    axis2 = this.horizontal2AxisName;
                    axis3 = this.horizontal3AxisName;
                    break;
                case InputType.MoveUpDown:
                case InputType.AimUpDown:
                    axis1 = this.vertical1AxisName;
                    axis2 = this.vertical2AxisName;
                    axis3 = this.vertical3AxisName;
                    break;
                // The trigger and bumper each have a single axis. Leaving axis2 null means the
                // fallback below never runs for them, whatever the first reading is.
                case InputType.Trigger:
                case InputType.TriggerHeld:
                    axis1 = this.triggerAxisName;
                    axis2 = null;
                    axis3 = null;
                    break;
                case InputType.Bumper:
                case InputType.BumperHeld:
                    axis1 = this.bumperAxisName;
                    axis2 = null;
                    axis3 = null;
                    break;
                default:
                    // Button input types land here and throw, because they have to be read through
                    // GetButtonDown instead.
                    throw new ArgumentOutOfRangeException("inputType", "InputType is not a valid axis input");
            }

            // A later axis is read only when the earlier reading is below 0.7 in magnitude, and
            // the third only for gamepads. A later axis replaces the reading only when it is
            // further from zero: readings 0.5, 0.3, 0.1 on a gamepad return 0.5.
            float value = UnityEngine.Input.GetAxisRaw(axis1);
            if (Math.Abs(value) < 0.7f && axis2 != null)
            {
                float value2 = UnityEngine.Input.GetAxisRaw(axis2) * (invert ? -1 : 1);
                value = Math.Abs(value2) > Math.Abs(value) ? value2 : value;
                // The third axis also depends on the controller Id being a gamepad. For any other
                // controller only two axes are ever compared.
                if (ControllerIdHelpers.IsGamepad(Id) && Math.Abs(value) < 0.7f && axis3 != null)
                {
                    float value3 = UnityEngine.Input.GetAxisRaw(axis3);
                    value = Math.Abs(value3) > Math.Abs(value) ? value3 : value;
                }
            }

            return value;
        }

        /// <summary>
        /// Unity's GetButton is true on every frame that the button is held, not only on the frame
        /// it goes down. A held Fire button therefore reports true repeatedly.
        /// </summary>
        protected override bool GetButtonDown(InputType inputType)
        {
            string axis;
            switch (inputType)
            {
                case InputType.StartGame:
                    axis = this.startGameAxisName;
                    break;
                case InputType.BackGame:
                    axis = this.backGameAxisName;
                    break;
                case InputType.Fire:
                    axis = this.fireAxisName;
                    break;
                case InputType.Change:
                    axis = this.changeAxisName;
                    break;
                case InputType.Settings:
                    axis = this.settingsAxisName;
                    break;
                case InputType.Cancel:
                    axis = this.cancelAxisName;
                    break;
                case InputType.CheatCode:
                    // CheatCode has no axis name of its own and is worked out from a combination
                    // of other inputs.
                    return this.TestForCheatCode();
                default:
                    throw new ArgumentOutOfRangeException("inputType", "InputType is not a valid button input");
            }

            return UnityEngine.Input.GetButton(axis);
        }// GetButtonDown

        /// <summary>
        /// Returns true only when four conditions hold: the bumper axis is beyond 0.9 in magnitude,
        /// Settings and Change are both held, and the first vertical axis is beyond 0.9 in either
        /// direction. For example, bumper 0.95 with vertical -1.0 qualifies, but vertical 0.85 does
        /// not. The &amp;&amp; operator short-circuits, so later inputs are not read once an
        /// earlier test fails.
        /// </summary>
        private bool TestForCheatCode()
        {
            if (Math.Abs(UnityEngine.Input.GetAxisRaw(this.bumperAxisName)) > 0.9f
                && UnityEngine.Input.GetButton(this.settingsAxisName)
                && UnityEngine.Input.GetButton(this.changeAxisName)
                && Math.Abs(UnityEngine.Input.GetAxisRaw(this.vertical1AxisName)) > 0.9f
                )
            {
                return true;
            }

            return false;
        }
    }// UnityController
}
