namespace Bellalin.Common.Models.Resources
{
    using System.Globalization;

    /// <summary>
    /// The texts that name languages.
    /// </summary>
    public static class CultureInfoExtensions
    {
        /// <summary>
        /// The name of a language in the language option. Only Portuguese has a text of its own
        /// in the string tables; the other languages give Unknown, which shows no name.
        /// </summary>
        public static StringId ToStringId(this CultureInfo cultureInfo)
        {
            return cultureInfo.TwoLetterISOLanguageName == "pt" ? StringId.LanguageOptionPortuguese : StringId.Unknown;
        }
    }
}
