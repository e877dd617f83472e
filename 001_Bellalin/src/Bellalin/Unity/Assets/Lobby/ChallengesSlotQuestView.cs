/*
 * Fills one challenge row. SetQuestInformation writes the localized description and XP text, then
 * looks up three sprites (background, base and icon) in the shared Atlases dictionaries. Each
 * sprite is keyed by the thumbnail path that ChallengeFactory derives from the challenge's texture
 * name, and each image is sized to its sprite.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.UI.ModernUI;

namespace Bellalin.Unity.Assets.Lobby
{
    public class ChallengesSlotQuestView
        : MonoBehaviour
    {
        public TMP_Text descriptionText;
        public TMP_Text experienceText;
        public Image questBackgroundImage;
        public Image questForegroundImage;
        public Image questIconImage;

        public void SetQuestInformation(Challenge quest)
        {
            descriptionText.text = Strings.Localize(quest);
            experienceText.text = Strings.Localize(StringId.TASKS_COMPLETED_XP_FORMAT, quest.Xp);
            questBackgroundImage.sprite = Atlases.Instance.ChallengeBackgroundSprites[ChallengeFactory.GetImageThumbnailFilePath(quest.IconBackgroundBigTexture)];
            // SetNativeSize resizes the image to the new sprite's pixel size, so it has to follow
            // every sprite assignment.
            questBackgroundImage.SetNativeSize();
            questForegroundImage.sprite = Atlases.Instance.ChallengeBaseSprites[ChallengeFactory.GetImageThumbnailFilePath(quest.IconForegroudSmallTexture)];
            questForegroundImage.SetNativeSize();
            questIconImage.sprite = Atlases.Instance.ChallengeIconSprites[ChallengeFactory.GetImageThumbnailFilePath(quest.IconForegroundTexture)];
            questIconImage.SetNativeSize();
        }
    }
}
