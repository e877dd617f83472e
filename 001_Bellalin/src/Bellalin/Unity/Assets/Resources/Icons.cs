using System.Globalization;
using Bellalin.Common.Models.Resources;
using UnityEngine;

namespace Bellalin.Unity.Assets.Resources
{
    /// <summary>
    /// Icon sprites, some of which carry text and so come per language: an icon is
    /// "LocaleSpecific/{culture}/Icons/{id}" in the current language, or "Icons/{id}" as the
    /// language-neutral fallback.
    /// </summary>
    public static class Icons
    {
        private static string cultureName = "en-US";

        /// <summary>
        /// Called by Strings once a language has loaded.
        /// </summary>
        public static void SetLocale(CultureInfo cultureInfo)
        {
            cultureName = cultureInfo.Name;
        }

        public static ResourceRequest LocalizeAsync(IconId icon, bool useFallback)
        {
            string path = useFallback
                ? string.Format("Icons/{0}", icon)
                : string.Format("LocaleSpecific/{0}/Icons/{1}", cultureName, icon);
            return UnityEngine.Resources.LoadAsync<Sprite>(path);
        }
    }
}
