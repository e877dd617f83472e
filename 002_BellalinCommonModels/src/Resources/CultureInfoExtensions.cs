/*
 * Maps a culture to the string id that names its language in the language option, choosing by the
 * two-letter ISO language code. Languages not listed get StringId.Unknown, and Chinese alone is
 * split further by the full culture name.
 */
namespace Bellalin.Common.Models.Resources
{
    using System.Globalization;

    /// <summary>
    /// The texts that name languages.
    /// </summary>
    public static class CultureInfoExtensions
    {
        /// <summary>
        /// The name of a language in the language option, written in that language. Chinese is
        /// named by script: zh-HK is Traditional, every other Chinese culture Simplified.
        /// </summary>
        public static StringId ToStringId(this CultureInfo cultureInfo)
        {
            // Switching on the two-letter code lets every regional culture share its language's
            // entry, so "pt-BR" and "pt-PT" both give Portuguese. A null culture throws here.
            switch (cultureInfo.TwoLetterISOLanguageName)
            {
                case "ar": return StringId.LanguageOptionArabic;
                case "cs": return StringId.LanguageOptionCzech;
                case "da": return StringId.LanguageOptionDanish;
                case "de": return StringId.LanguageOptionGerman;
                case "en": return StringId.LanguageOptionEnglish;
                case "es": return StringId.LanguageOptionSpanish;
                case "fi": return StringId.LanguageOptionFinnish;
                case "fr": return StringId.LanguageOptionFrench;
                case "hu": return StringId.LanguageOptionHungarian;
                case "it": return StringId.LanguageOptionItalian;
                case "ja": return StringId.LanguageOptionJapanese;
                case "ko": return StringId.LanguageOptionKorean;
                case "nl": return StringId.LanguageOptionDutch;
                // Both written forms of Norwegian, "nb" and "nn", give the one Norwegian entry.
                case "nb": return StringId.LanguageOptionNorwegian;
                case "nn": return StringId.LanguageOptionNorwegian;
                case "pl": return StringId.LanguageOptionPolish;
                case "pt": return StringId.LanguageOptionPortuguese;
                case "ro": return StringId.LanguageOptionRomanian;
                case "ru": return StringId.LanguageOptionRussian;
                case "sv": return StringId.LanguageOptionSwedish;
                case "th": return StringId.LanguageOptionThai;
                case "tr": return StringId.LanguageOptionTurkish;
                case "uk": return StringId.LanguageOptionUkrainian;
                // Only the exact name "zh-HK" gives Traditional, so "zh-CN" and "zh-TW" both give
                // Simplified.
                case "zh": return cultureInfo.Name == "zh-HK" ? StringId.LanguageOptionChineseTraditional : StringId.LanguageOptionChineseSimplified;
                // Any other code, including the invariant culture's "iv", gives Unknown.
                default: return StringId.Unknown;
            }
        }
    }
}
