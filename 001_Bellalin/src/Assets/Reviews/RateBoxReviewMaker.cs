/*
 * Implements IReviewMaker by showing the RateBox review prompt with five localized strings, the
 * message texts followed by the yes, later and no labels, in the order Show takes them.
 */
using UnityEngine;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;

namespace Assets.Reviews {
    public class RateBoxReviewMaker : IReviewMaker {
        public RateBoxReviewMaker() {

        }

        public void PromptUserForReview() {
            PaperPlaneTools.RateBox.Instance.Show (Strings.Localize(StringId.UI_GENERIC_REVIEW_US_LIKE_THIS), Strings.Localize(StringId.UI_GENERIC_REVIEW_US_HELP), Strings.Localize(StringId.UI_GENERIC_REVIEW_US_YEAH),Strings.Localize(StringId.UI_GENERIC_REVIEW_US_LATER),Strings.Localize(StringId.UI_GENERIC_REVIEW_US_NO));
		}
	} 
}
