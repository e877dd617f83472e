/*
 * Inspector-assigned sprites for a character's body parts, shadow and frame sequences;
 * CharacterAnimationAssistant plays ShootingFrames from it.
 */
using UnityEngine;

namespace Bellalin.Unity.Assets.AnimationManagement
{
    public class CharacterAnimationView : MonoBehaviour
    {
        public Sprite RightFootSprite;
        public Sprite LeftFootSprite;
        public Sprite RightHandSprite;
        public Sprite LeftHandSprite;
        public Sprite[] ShootingFrames;
        public Sprite ShadowSprite;
        public Sprite[] CharacterBaseFrames;
    }
}
