/*
 * Shows one leaderboard row. SetScore fills in the picture, the "rank. name" line and the
 * localized score, then switches between the active and inactive backgrounds. Awake starts the row
 * in its inactive look.
 */
namespace Bellalin.Unity.Assets.Leaderboards
{
    using Common.Models.Players;
    using Common.Models.Resources;
    using Common.Models.Stats;

    using Graphics;

    using Resources;
    using UI.ModernUI;

    using UnityEngine;
    using UnityEngine.UI;

    using TMPro;

    public class ArcadeLeaderboardEntry : MonoBehaviour
    {
        public const string
            RANK_AND_NAME_FORMAT = "{0}. {1}";

        public Image ProfilePicture;
        public TMP_Text PositionAndName;

        public GameObject ActiveBackground;
        public GameObject InactiveBackground;
        public GameObject ActiveScoreBackground;
        public GameObject InactiveScoreBackground;

        public TMP_Text ScoreText;

        public uint PictureId { get; private set; }

        private void Awake()
        {
            this.InactiveBackground.SetActive(true);
            this.InactiveScoreBackground.SetActive(true);
            this.ActiveBackground.SetActive(false);
            this.ActiveScoreBackground.SetActive(false);
        }

        public void SetScore(IScore score, bool isActive, StringId scoreLabel)
        {
            // The player's picture is used only when it is a Unity picture with a sprite, and
            // PictureId is updated only in that case. Otherwise PictureId keeps its previous
            // value.
            var pic = score.ProfilePicture as IUnityPicture;
            if (null != pic && pic.Sprite != null)
            {
                this.ProfilePicture.sprite = pic.Sprite;
                this.PictureId = score.ProfilePicture.Id;
            }
            else
            {
                // The fallback avatar is the absolute hash of the player's name modulo 12, an
                // index from 0 to 11. The same name therefore maps to the same avatar within a
                // run.
                AvatarType avatar = (AvatarType)(Mathf.Abs(score.PlayerProfile.Name.GetHashCode()) % 12);

                this.ProfilePicture.sprite = ProfileSpriteFactory.Instance.GetProfileSpriteForAvatarType(avatar);
            }

            // The localized rank string fills {0} and the player's name fills {1}, giving "<rank>.
            // <name>".
            this.PositionAndName.text = string.Format(
                ArcadeLeaderboardEntry.RANK_AND_NAME_FORMAT,
                    Strings.Localize(StringId.Position, score.Rank),
                    score.PlayerName);

            this.ScoreText.text = Strings.Localize(scoreLabel, score.Value);

            this.InactiveBackground.SetActive(!isActive);
            this.InactiveScoreBackground.SetActive(!isActive);
            this.ActiveBackground.SetActive(isActive);
            this.ActiveScoreBackground.SetActive(isActive);
        }
    }
}
