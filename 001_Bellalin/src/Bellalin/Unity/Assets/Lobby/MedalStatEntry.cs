/*
 * Fills one medal row with the localized long description, a sprite chosen from the medal id, and
 * either the earned or the unearned panel with the times-earned text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Medals;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.UI.ModernUI;

namespace Bellalin.Unity.Assets.Lobby
{
	public class MedalStatEntry : MonoBehaviour
	{
		public Image MedalImage;
		public TMP_Text DescriptionText;

		[Header("Earned")]
		public GameObject EarnedDescriptionBackground;
		public GameObject EarnedObj;
		public TMP_Text EarnedAmountText;

		[Header("Unearned")]
		public GameObject UnearnedDescriptionBackground;
		public GameObject UnearnedObj;
		public TMP_Text UnearnedAmountText;

		public void CreateMedalEntry(IMedal medal, int timesEarned)
		{
			DescriptionText.text = Strings.Localize(MedalMaker.ToLongDescription(medal), new object[0]);
			// The sprite index is the id minus 1954; for example, id 1960 gives 6. Ids 1975 and
			// 1976 are mapped to 18 and 20 instead. An index outside the atlas array leaves the
			// current sprite unchanged.
			int spriteIndex = (int)medal.Id - 1954;
			if((int)medal.Id == 1975)
			{
				spriteIndex = 18;
			} else if((int)medal.Id == 1976)
			{
				spriteIndex = 20;
			}
			if(spriteIndex < Atlases.Instance.MedalSprites.Length && spriteIndex >= 0)
			{
				MedalImage.sprite = Atlases.Instance.MedalSprites[spriteIndex];
			}
			// Exactly one panel pair is visible for counts of 0 and above; a negative count hides
			// both.
			EarnedDescriptionBackground.SetActive(timesEarned > 0);
			EarnedObj.SetActive(timesEarned > 0);
			UnearnedDescriptionBackground.SetActive(timesEarned == 0);
			UnearnedObj.SetActive(timesEarned == 0);
			if(timesEarned > 0)
			{
				EarnedAmountText.text = Strings.Localize(StringId.MEDAL_VIEW_MEDAL_TIMES_EARNED_FORMAT, timesEarned);
			} else
			{
				UnearnedAmountText.text = Strings.Localize(StringId.MEDAL_VIEW_MEDAL_TIMES_EARNED_FORMAT, new object[]
				{
					timesEarned
				});
			}
		}
	}
}
