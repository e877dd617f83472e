/*
 * Holds the TextMeshPro font assets used by the UI and installs a locale-specific priority font in
 * TMP_Settings. SetLocaleAsync is a coroutine: for Korean, Simplified and Hong Kong Chinese, Thai
 * and Japanese, it loads "LocaleSpecific/<culture>_MainFont" from Resources, waits for it,
 * installs it as the priority font and clears SupportsBold. Any other culture removes the priority
 * font and sets SupportsBold. ForceLoadSimplifiedChinese does the same for zh-CN synchronously.
 */
using Bellalin.Common.Models.Resources;
using System.Collections;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    public class Fonts : MonoBehaviour
    {
        public const int DefaultCharacter = 63;
        public bool SupportsBold { get; private set; }
    
        public TMP_FontAsset MainTMPFont;
        public TMP_FontAsset TitleTMPFont;
        public TMP_FontAsset DefaultMainTMPFont;
        public TMP_FontAsset DefaultTitleTMPFont;
        public TMP_FontAsset PopUpTitleTMPFont;

        public static void ForceLoadSimplifiedChinese()
        {
            TMP_FontAsset mainFontAsset = UnityEngine.Resources.Load<TMP_FontAsset>(string.Format("LocaleSpecific/{0}_MainFont", "zh-CN"));
            TMP_Settings.instance.priorityFontAsset = mainFontAsset;
            Instance.SupportsBold = false;
        }

        /// <summary>
        /// The first access to Instance looks up the scene object named "Fonts" and caches its
        /// Fonts component. Later accesses return the cached one, so that object must exist when
        /// Instance is first read.
        /// </summary>
        private static Fonts instance;
        public static Fonts Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject fontsObject = GameObject.Find("Fonts");
                    instance = fontsObject.GetComponent<Fonts>();
                }
                return instance;
            }
        }

        public static IEnumerator SetLocaleAsync(CultureInfo cultureInfo)
        {
            if (cultureInfo.Name == "ko-KR" ||
                cultureInfo.Name == "zh-CN" ||
                cultureInfo.Name == "zh-HK" ||
                cultureInfo.Name == "th-TH" || 
                cultureInfo.Name == "ja-JP")
            {
              
                // Load alternative fonts
                string fontName = string.Empty;
                // Every listed culture maps to MainFont, so for ja-JP the path becomes
                // "LocaleSpecific/ja-JP_MainFont".
                if (cultureInfo.Name == "ko-KR")
                    fontName = "MainFont";
                if (cultureInfo.Name == "zh-CN")
                    fontName = "MainFont";
                if (cultureInfo.Name == "zh-HK")
                    fontName = "MainFont";
                if (cultureInfo.Name == "th-TH")
                    fontName = "MainFont";
                if (cultureInfo.Name == "ja-JP")
                    fontName = "MainFont";
                if (cultureInfo.Name == "zh-HK")
                    fontName = "MainFont";

                ResourceRequest fallbackMainLoader = UnityEngine.Resources.LoadAsync<TMP_FontAsset>(string.Format("LocaleSpecific/{0}_{1}", cultureInfo.Name, fontName));
                // Yielding the request suspends the coroutine until the asset has finished
                // loading.
                yield return fallbackMainLoader;
                TMP_FontAsset fallbackMain = fallbackMainLoader.asset as TMP_FontAsset;

                // A failed load is only logged; the null result is still assigned as the priority
                // font below.
                if (fallbackMain == null)
                    Log.Exception("Failed to load the {0} fonts! This means portions of the game will not be localized.", cultureInfo);

                // We are setting the priority so these fonts will render any characters before falling back to the main font which is underlying.
                TMP_Settings.instance.priorityFontAsset = fallbackMain;
                Instance.SupportsBold = false;
            }
            else
            {
                TMP_Settings.instance.priorityFontAsset = null;
                Instance.SupportsBold = true;
            }
        }
    }
}
