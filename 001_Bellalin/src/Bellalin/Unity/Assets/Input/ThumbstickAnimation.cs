/*
 * Animates a sprite by stepping back and forth through Frames. Each time the wait given by
 * TimePerFrame has passed since the last step, it swaps the SpriteRenderer's sprite.
 */
using UnityEngine;

namespace Bellalin.Unity.Assets.Input
{
    public class ThumbstickAnimation : MonoBehaviour
    {
        public float FramesPerSecond = 48f;
        public Sprite[] Frames;
        public bool YoYos = false;

        private float tick;
        private int frameIndex;
        private int direction;
        private SpriteRenderer spriteRenderer;

        public float TimePerFrame
        {
            // Evaluates as (1 / FramesPerSecond) * Frames.Length, so with 48 and 12 frames a step
            // happens every 0.25 seconds.
            get { return 1f / FramesPerSecond * Frames.Length; }
        }

        public void Start()
        {
            this.direction = 1;
            this.frameIndex = 0;
            this.tick = Time.time;
            this.spriteRenderer = ((SpriteRenderer)GetComponent<Renderer>());
        }

        public void Update()
        {
            if (Time.time - tick > TimePerFrame)
            {
                tick = Time.time;
                AdvanceFrame();
            }
        }

        private void AdvanceFrame()
        {
            var nextFrame = frameIndex + direction;
            // Bounces at either end: with three frames the index runs 0, 1, 2, 1, 0, 1.
            if (nextFrame < 0 || nextFrame > Frames.Length - 1)
            {
                direction *= -1;
                nextFrame = frameIndex + direction;
            }
            frameIndex = nextFrame;
            spriteRenderer.sprite = Frames[frameIndex];
        }
    }
}
