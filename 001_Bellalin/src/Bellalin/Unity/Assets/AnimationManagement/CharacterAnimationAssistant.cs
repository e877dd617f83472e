/*
 * Animates a player character built from separate planes. While idle, the hands bob in a
 * triangular wave of scaled game time, and the feet bob in every state except for the Seagull
 * avatar. Any other state plays ShootingFrames at sixteen frames per second on the shooting plane.
 * The caller passes the state by ref each frame. The method writes back Idle when a shot's frames
 * run out and BootUpComplete after a boot-up update, and it toggles plane visibility when the
 * state changes. All plane positions are multiplied by Scale.
 */
using UnityEngine;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Players;

namespace Bellalin.Unity.Assets.AnimationManagement
{
    public class CharacterAnimationAssistant
    {
        private const float InverseFramesPerSecond = 1f / 16f;
        private CharacterAnimationState previousAnimationState;
        private float nextAnimationSwitchTime;
        private float elapsedTime;
        private int currentFrame;

        public CharacterAnimationAssistant()
        {
            // Starting at Idle means a first update in Idle does not toggle planes, while any
            // other starting state does.
            this.previousAnimationState = CharacterAnimationState.Idle;
            this.nextAnimationSwitchTime = 0f;
            this.elapsedTime = 0f;
            this.currentFrame = 0;
            this.Scale = 1f;
        }

        public float Scale { get; set; }

        /// <summary>
        /// Only rewinds the frame and hides the given plane; previousAnimationState is untouched,
        /// so a later update sees no state change unless the caller's state differs.
        /// </summary>
        public void SetToIdle(GameObject texturePlane, CharacterAnimationView characterAnimationView)
        {
            this.currentFrame = 0;
            texturePlane.SetActive(false);
        }

        public void UpdateAnimation (
            int gameSpeed,
            AvatarType avatarType,
            GameObject shootingAnimationPlane,
            GameObject rightFootPlane,
            GameObject leftFootPlane,
            GameObject rightHandPlane,
            GameObject leftHandPlane,
            ref CharacterAnimationState characterAnimationState,
            CharacterAnimationView characterAnimationView)
        {
            var deltaTime = Time.deltaTime;
            this.elapsedTime += deltaTime * gameSpeed;

            bool mustUpdateSprite = false;
            
            // A state change restarts the sequence at frame 0 and schedules the first advance one
            // frame interval later.
            if (this.previousAnimationState != characterAnimationState)
            {
                this.currentFrame = 0;
                this.nextAnimationSwitchTime = this.elapsedTime + InverseFramesPerSecond;
                this.previousAnimationState = characterAnimationState;
                mustUpdateSprite = true;

                this.SetTexturesActive(characterAnimationState == CharacterAnimationState.Idle, avatarType, shootingAnimationPlane, rightFootPlane, leftFootPlane, rightHandPlane, leftHandPlane);
            }

            // Maps time onto 0 to 4 with a 0.5 s period, since elapsedTime times 8 wraps every 4.
            // The rf ramp rises and falls over 0 to 2 and lf over 2 to 4, so one side is raised at
            // a time; for example, 0.3 s gives 2.4, so lf is 0.4 and rf is 0.
            var delta = (this.elapsedTime * 8) % 4;

            float rf = 0;
            float lf = 0;

            if (delta < 1)
                rf = delta;
            else if (delta < 2)
                rf = 1 - (delta - 1);
            else if (delta < 3)
                lf = delta - 2;
            else
                lf = 1 - (delta - 3);


            if (characterAnimationState == CharacterAnimationState.Idle)
            {
                // The right hand lifts with rf and the left with lf, each by up to 0.041 before
                // scaling.
                rightHandPlane.transform.transform.localPosition = new Vector3(-0.215f, -0.215f + rf * 0.041f, rightHandPlane.transform.transform.localPosition.z) * this.Scale;
                leftHandPlane.transform.transform.localPosition = new Vector3(0.215f, -0.201f + lf * 0.041f, leftHandPlane.transform.transform.localPosition.z) * this.Scale;
            }

            if (avatarType != AvatarType.Seagull)
            {
                // The feet use the opposite phase to the hands (right foot with lf, left foot with
                // rf) and move up to 0.026.
                rightFootPlane.transform.transform.localPosition = new Vector3(-0.096f, -0.264f + lf * 0.026f, rightFootPlane.transform.transform.localPosition.z) * this.Scale;
                leftFootPlane.transform.transform.localPosition = new Vector3(0.096f, -0.264f + rf * 0.026f, leftFootPlane.transform.transform.localPosition.z) * this.Scale;
            }
            
            if (characterAnimationState != CharacterAnimationState.Idle)
            {
                // Catches up on missed frame intervals. Any state but BootUp ends once the frame
                // count reaches ShootingFrames.Length: the ref state becomes Idle, the idle planes
                // return and the sprite write is skipped. previousAnimationState keeps the old
                // value, so the next update takes the state-change path into Idle.
                while (this.elapsedTime >= this.nextAnimationSwitchTime)
                {
                    this.nextAnimationSwitchTime += InverseFramesPerSecond;
                    this.currentFrame++;
                    mustUpdateSprite = true;

                    if (characterAnimationState != CharacterAnimationState.BootUp && this.currentFrame >= characterAnimationView.ShootingFrames.Length)
                    {
                        characterAnimationState = CharacterAnimationState.Idle;
                        mustUpdateSprite = false;

                        this.SetTexturesActive(true, avatarType, shootingAnimationPlane, rightFootPlane, leftFootPlane, rightHandPlane, leftHandPlane);

                        break;
                    }
                }

                if (mustUpdateSprite)
                {
                    // Get the frame
                    var frame = this.currentFrame % characterAnimationView.ShootingFrames.Length;
                    shootingAnimationPlane.GetComponent<SpriteRenderer>().sprite = characterAnimationView.ShootingFrames[frame];
                }

                // BootUp lasts a single update. Setting previousAnimationState as well stops
                // BootUpComplete from counting as a state change, so the sequence carries on and
                // ends like any other non-idle state.
                if (characterAnimationState == CharacterAnimationState.BootUp)
                {
                    characterAnimationState = CharacterAnimationState.BootUpComplete;
                    this.previousAnimationState = CharacterAnimationState.BootUpComplete;
                }
                
            }
        }

        private void SetTexturesActive(bool forIdle, AvatarType avatarType, GameObject shootingAnimationPlane, GameObject rightFootPlane, GameObject leftFootPlane, GameObject rightHandPlane, GameObject leftHandPlane)
        {
            // Only the shooting and hand planes toggle; the foot planes keep their current
            // visibility.
            shootingAnimationPlane.SetActive(!forIdle);

            rightHandPlane.SetActive(forIdle);
            leftHandPlane.SetActive(forIdle);
        }
    }
}
