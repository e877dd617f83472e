namespace Bellalin.Common.Models.Resources
{
    /// <summary>
    /// Identifies an icon image shown beside menu and popup text.
    /// </summary>
    public enum IconId
    {
        None,
        DogPawPrints,
        FacebookIcon,
        PaperClipIcon,
        QuickPlayDefault,
        RankedPawsRightAlt,
        TrialBenefitBig,
        TrialBenefitBonusMoves,
        TrialBenefitEquations,
        TrialBenefitMatchTypes,
        TrialBenefitProfile,
        TrialBenefitTime,
        TwitterIcon,
        UpsellArcade,
        UpsellCharacters,
        UpsellExtras,
        UpsellModifiers,
        UpsellNoLimit,
        UpsellStory
    }
}
